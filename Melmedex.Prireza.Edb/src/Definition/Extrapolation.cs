/*
 * Extrapolation choices in two families, Nxm and HSpice, plus -1 for invalid.
 */
namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Extrapolation Enumeration
    /// </summary>
    public enum Extrapolation
    {
        Invalid = -1,
        NxmZeroPadding = 0,
        NxmSameAsLastPoint,
        NxmLinearFromLast2Points,
        NxmConstantMagnitudeLinearPhase,
        /// <summary>
        /// HSpice values restart at 0 and overlap Nxm 0 to 3; only
        /// HSpiceHighestSamplingPointAndDerivatives, at 4, has no Nxm twin.
        /// </summary>
        HSpiceCutOff = 0,
        HSpiceUseHighestFrequencyPoint,
        HSpiceLinearFromLast2Points,
        HSpiceApplyWindowFunctionToApproachCutOff,
        HSpiceHighestSamplingPointAndDerivatives
    }
}
