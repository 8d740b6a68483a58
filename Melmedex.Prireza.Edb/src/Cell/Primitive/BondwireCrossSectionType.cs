namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Cross-section type of a bondwire.
    /// </summary>
    public enum BondwireCrossSectionType
    {
        /// <summary>
        /// Invalid
        /// </summary>
        Invalid = -1,
        /// <summary>
        /// The cross-section is a circle
        /// </summary>
        BondwireRound,
        /// <summary>
        /// The cross-section is a rectangle
        /// </summary>
        BondwireRectangle
    }
}
