namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Pad Geometry Type
    /// </summary>
    public enum PadGeometryType
    {
        /// <summary>
        /// Members number 0 to 12 in order; InvalidGeometry comes last, so new shapes belong before
        /// it.
        /// </summary>
        NoGeometry = 0,             // no geometry/regardless of geometry
        Circle,
        Square,
        Rectangle,
        Oval,
        Bullet,
        NSidedPolygon,
        Polygon,
        Round45,
        Round90,
        Square45,
        Square90,
        InvalidGeometry             // Invalid geometry error
    }
}
