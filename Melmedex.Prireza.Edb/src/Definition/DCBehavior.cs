/*
 * DC behavior choices in two families, Nxm and HSpice, plus -1 for invalid.
 */
namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// DC Behavior Enumeration
    /// </summary>
    public enum DCBehavior
    {
        Invalid = -1,
        NxmDCZeroPadding = 0,
        NxmDCSameAsLastPoint,
        NxmDCLinearFromLast2Points,
        NxmDCConstantMagnitudeLinearPhase,
        NxmDCOpenSignal,
        NxmDCShortSignalTogether,
        NxmDCShortSignalToGround,
        /// <summary>
        /// HSpice values restart at 0, so each HSpice member shares a number with an Nxm one; an
        /// int alone cannot tell them apart.
        /// </summary>
        HSpiceDCCutOff = 0,
        HSpiceUseSMatrixOfLowestFreqPoint,
        HSpiceDCLinearFromLast2Points,
        HSpiceDCRationalApprox
    }
}
