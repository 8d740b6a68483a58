namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Specifies layer collection type.
    /// </summary>
    public enum LayerCollectionMode
    {
        /// <summary>
        /// Collection is stacked as layers differentiate by elevation.
        /// </summary>
        Laminate,
        /// <summary>
        /// Collection is overlapping.
        /// </summary>
        Overlapping,
        /// <summary>
        ///  Collection is stacked as zones differentiate by elevation.
        /// </summary>
        MultiZone
    }
}
