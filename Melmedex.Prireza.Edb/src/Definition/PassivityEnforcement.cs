/*
 * Passivity enforcement choices in two families, Nxm and HSpice, plus -1 for invalid.
 */
namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Passivity Enforcement Enumeration
    /// </summary>
    public enum PassivityEnforcement
    {
        Invalid = -1,
        NxmNone = 0,
        NxmIFPV,
        NxmConvexOptimization,
        NxmByPerturbation,
        /// <summary>
        /// HSpice members pair one-to-one with Nxm members, taking the same values 0 to 3.
        /// </summary>
        HSpiceNone = 0,
        HSpiceIFPV,
        HSpiceConvexOptimization,
        HSpiceByPerturbation
    }
}
