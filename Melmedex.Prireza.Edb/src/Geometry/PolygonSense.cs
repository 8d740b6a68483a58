/*
 * Polygon winding direction; 0 is the enum's default value and means unknown.
 */
namespace Melmedex.Prireza.Edb.Geometry
{
    public enum PolygonSense
    {
        SenseUnknown = 0,
        SenseClockwise,
        SenseCounterClockwise
    }
}
