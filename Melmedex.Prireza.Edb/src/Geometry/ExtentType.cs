namespace Melmedex.Prireza.Edb.Geometry
{
    /// <summary>
    /// Enumerates the different ways of expressing an extent.
    /// </summary>
    public enum ExtentType
    {
        /// <summary>
        /// Specifies a bounding box.
        /// </summary>
        BoundingBox = 0,
        /// <summary>
        /// Specifies a conforming area.
        /// </summary>
        Conforming
    };
}
