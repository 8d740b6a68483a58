namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Specifies how to override cell layer color/visibility.
    /// </summary>
    public enum DrawOverride
    {
        /// <summary>
        /// Turns on wireframe mode for layer.
        /// </summary>
        Wireframe = -1,
        /// <summary>
        /// Does not override layer color/visibility.
        /// </summary>
        NoOverride = 0,
        /// <summary>
        /// Uses solid color to fill layer.
        /// </summary>
        Fill = 1
    }
}
