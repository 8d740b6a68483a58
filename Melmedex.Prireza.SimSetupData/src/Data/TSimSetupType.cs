/*
 * Lists the setup kinds that each settings class reports through SetupType.
 */
namespace Melmedex.Prireza.SimSetupData.Data
{
    /// <summary>
    /// kNumSetupTypes comes last, so its value (12) is the count of real kinds.
    /// </summary>
    public enum TSimSetupType { kHFSS, kPEM, kSIwave, kLNA, kTransient, kQEye, kVEye, kAMI, kAnalysisOption, kSIwaveDCIR, kSIwaveEMI, kHFSSPI, kNumSetupTypes};

}
