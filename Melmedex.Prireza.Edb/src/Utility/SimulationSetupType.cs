/*
 * Simulation setup kinds, numbered from 0 in declaration order.
 */
namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Simulation Setup Type Enumeration
    /// </summary>
    public enum SimulationSetupType
    {
        kHFSS = 0,
        kPEM,
        kSIWave,
        kLNA,
        kTransient,
        kQEye,
        kVEye,
        kAMI,
        kAnalysisOption,
        kSIWaveDCIR,
        /// <summary>
        /// Equals 10, the count of setup kinds above it, just past the last valid value.
        /// </summary>
        kNumSetupTypes
    }
}
