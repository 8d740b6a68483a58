namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    /// <summary>
    /// Enumerates the type of edge.
    /// </summary>
    public enum EdgeType
    {
        /// <summary>
        /// The layout object primitive-edge is invalid.
        /// </summary>
        InvalidLayoutObj = -1,
        /// <summary>
        /// The layout object termianl is a primitive-edge.
        /// </summary>
        PrimitiveEdge = 0,
        /// <summary>
        /// The layout object termianl is a pad-edge.
        /// </summary>
        PadEdge = 1
    };
}
