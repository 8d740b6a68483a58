namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
    /// <summary>
    /// Convergence methods that SSXmlUtil reads from their member names.
    /// </summary>
    public enum TConvergence { kBetaDevice, kDevice, kPsuedoTransient, kModifiedBetaDevice, kAlphaBetaDevice };
}
