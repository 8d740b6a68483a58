namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Primitive type.
    /// </summary>
    public enum PrimitiveType
    {
        /// <summary>
        /// Rectangle.
        /// </summary>
        Rectangle = 0,
        /// <summary>
        /// Circle
        /// </summary>
        Circle = 1,
        /// <summary>
        /// Polygon
        /// </summary>
        Polygon = 2,
        /// <summary>
        /// Path
        /// </summary>
        Path = 3,
        /// <summary>
        /// Bondwire.
        /// </summary>
        Bondwire = 4,
        /// <summary>
        /// Generic plugin primitive.
        /// </summary>
        PrimitivePlugin = 5,
        /// <summary>
        /// Text.
        /// </summary>
        Text = 6,
        /// <summary>
        /// 3D version of path.
        /// </summary>
        Path3D = 7,
        /// <summary>
        /// Board bend definition.
        /// </summary>
        BoardBendDef = 8,
        /// <summary>
        /// Invalid.
        /// </summary>
        InValidType = 9
    }
}
