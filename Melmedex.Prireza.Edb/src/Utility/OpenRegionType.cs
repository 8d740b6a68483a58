namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// OpenRegion Type
    /// </summary>
    public enum OpenRegionType
    {
        /// <summary>
        /// Radiation Open Region
        /// </summary>
        Radiation,
        /// <summary>
        /// PML (Perfect Matched Layer) Open Region
        /// </summary>
        PML
    }
}
