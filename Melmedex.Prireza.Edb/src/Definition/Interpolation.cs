/*
 * Interpolation choices in two overlapping families: HSpiceStep equals NxmStep, and HSpiceSpline
 * equals NxmLinear.
 */
namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Interpolation Enumeration
    /// </summary>
    public enum Interpolation
    {
        Invalid = -1,
        NxmStep = 0, NxmLinear = 1,
        HSpiceStep = 0, HSpiceSpline = 1, HSpiceLinear = 2, HSpiceHybrid = 3
    }
}
