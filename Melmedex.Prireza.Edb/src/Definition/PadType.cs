namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Pad Type
    /// </summary>
    public enum PadType
    {
        /// <summary>
        /// Hole shares this enum with pads, letting hole data pass through pad-typed parameters.
        /// </summary>
        RegularPad = 0,
        AntiPad = 1,
        ThermalPad = 2,
        Hole = 3,           //hole pad is used for drill hole parameters when setting PadstackDef parameters
        UnknownGeomType = 4 //invalid pad type
    }
}
