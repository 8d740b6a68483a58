/*
 * Pairs a polygon with an arbitrary object; both can be set after construction.
 */
namespace Melmedex.Prireza.Edb.Geometry
{
    public class RTreeObj
    {
        public RTreeObj(PolygonData poly, object obj)
        {
            Poly = poly;
            Obj = obj;
        }

        public PolygonData Poly { get; set; }

        public object Obj { get; set; }
    }
}
