/*
 * Extent kinds numbered 0 to 3; the first two match ExtentType's values.
 */
namespace Melmedex.Prireza.Edb.Utility
{
    public enum HFSSExtentInfoType
    {
        BoundingBox = 0,
        Conforming,
        ConvexHull,
        Polygon
    }
}
