namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Die orientation selection
    /// </summary>
    public enum DieOrientation
    {
        /// <summary>
        /// Chip is facing out of the package
        /// </summary>
        ChipUp,
        /// <summary>
        /// Chip is facing inward to the package
        /// </summary>
        ChipDown
    }
}
