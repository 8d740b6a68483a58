namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Path end cap style definition.
    /// </summary>
    public enum PathEndCapStyle
    {
        /// <summary>
        /// Invalid end cap style.
        /// </summary>
        InvalidEndCapStyle = -1,
        /// <summary>
        /// Round end point style.
        /// </summary>
        Round,
        /// <summary>
        /// Flat end style.
        /// </summary>
        Flat,
        /// <summary>
        /// Extended end style.
        /// </summary>
        Extended,
        /// <summary>
        /// Clipped end style.
        /// </summary>
        Clipped,
    }
}
