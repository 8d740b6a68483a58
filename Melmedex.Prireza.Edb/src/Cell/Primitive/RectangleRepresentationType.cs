namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Layout rectangle representation
    /// </summary>
    public enum RectangleRepresentationType
    {
        /// <summary>
        /// Invalid rectangle type
        /// </summary>
        InvalidRectType = 0,
        /// <summary>
        /// Rectangle defined by its center, its width and its height.
        /// </summary>
        CenterWidthHeight = 1,
        /// <summary>
        /// Rectangle defined by the coordinates of its lower left and upper right corners.
        /// </summary>
        LowerLeftUpperRight = 2
    }
}
