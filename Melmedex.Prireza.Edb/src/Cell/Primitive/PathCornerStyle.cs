namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Corner style.
    /// </summary>
    public enum PathCornerStyle
    {
        /// <summary>
        /// Rounded corner style.
        /// </summary>
        RoundCorner,
        /// <summary>
        /// Sharp corner.
        /// </summary>
        SharpCorner,
        /// <summary>
        /// Miter corner.
        /// </summary>
        MiterCorner
    }
}
