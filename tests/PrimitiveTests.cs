/*
 * These xUnit tests build a small two-layer board with one net, create primitives on its layout
 * and check what they store, the outlines they render and the lists they appear in. Outlines are
 * checked through bounding boxes compared to six decimals and through areas, with a tolerance
 * wherever arcs are drawn as chords. Every test owns its database through a using declaration, so
 * no state passes between tests. The tests cover rectangles, paths, polygons with voids, text,
 * properties shared by all primitives, zone primitives, expanded net extents and board bend
 * definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using Xunit;
using PathPrim = Melmedex.Prireza.Edb.Cell.Primitive.Path;

namespace Melmedex.Prireza.Tests
{
    public class PrimitiveTests
    {
        // A database whose layout has the signal layers "top" and "bottom" and the net "n".
        static TestDb Board(out Net net)
        {
            var t = new TestDb();
            var lc = new LayerCollection();
            // The tests create primitives on "top" and "bottom" by name, and they expect an
            // unknown layer name to be refused, so both layers must be in the collection before it
            // is set on the layout.
            lc.AddLayerTop(new StackupLayer("bottom", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            lc.AddLayerTop(new StackupLayer("top", LayerType.SignalLayer, new Value("35um"), new Value("1mm"), "copper"));
            t.Layout.SetLayerCollection(lc);
            net = Net.Create(t.Layout, "n");
            return t;
        }

        static double[] Box(PolygonData p)
        {
            var b = p.GetBBox();
            // The result is ordered lower-left x, lower-left y, upper-right x, upper-right y,
            // which is the order every expected array passed to Near uses.
            return new[] { (double)b.Item1.X, (double)b.Item1.Y, (double)b.Item2.X, (double)b.Item2.Y };
        }

        static void Near(double[] expected, double[] actual)
        {
            // The lengths are compared first so that a short result fails here and not with an
            // index error; after that, each element must match to six decimal places.
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; ++i)
                Assert.Equal(expected[i], actual[i], 6);
        }

        static Rectangle Rect(Layout layout, Net net, double llx, double lly, double urx, double ury, string layer = "top")
            => Rectangle.Create(layout, layer, net, RectangleRepresentationType.LowerLeftUpperRight, llx, lly, urx, ury, 0, 0);

        static PolygonData Line(params double[] xy)
            => new PolygonData(Enumerable.Range(0, xy.Length / 2).Select(i => new PointData(xy[2 * i], xy[2 * i + 1])).ToList(), false);

        [Fact]
        public void RectangleKeepsItsParametersAndComputesItsOutline()
        {
            using var t = Board(out Net net);
            Rectangle r = Rect(t.Layout, net, 0, 0, 4, 2);
            Assert.True(r.GetParameters(out var rep, out double x0, out double y0, out double x1, out double y1, out double cr, out double rot));
            Assert.Equal(RectangleRepresentationType.LowerLeftUpperRight, rep);
            Assert.Equal(new[] { 0.0, 0, 4, 2, 0, 0 }, new[] { x0, y0, x1, y1, cr, rot });
            Near(new[] { 0.0, 0, 4, 2 }, Box(r.GetPolygonData()));
            // A 4 x 2 box with square corners has area 8.
            Assert.Equal(8, r.GetPolygonData().Area(), 9);

            // Centre (1,1), 4 x 2, corner radius 0.5, turned a quarter: the outline stands upright with
            // its corners rounded.
            t.Cell.GetVariableServer().AddVariable("rad", new Value("0.5"));
            // With centre (1,1), the width 4 and height 2 swap under a 90 degree turn, so x runs
            // from 1-1 to 1+1 and y from 1-2 to 1+2, which is the box (0,-1,2,3).
            Assert.True(r.SetParameters(RectangleRepresentationType.CenterWidthHeight, 1, 1, 4, 2, new Value("rad"), new Value("90deg")));
            Assert.True(r.IsParameterized());
            Assert.True(r.GetParametersValue(out rep, out _, out _, out _, out _, out Value crv, out Value rotv));
            Assert.Equal(RectangleRepresentationType.CenterWidthHeight, rep);
            // The corner radius reads back as the variable expression "rad" and not as its value
            // 0.5, while the rotation given as "90deg" reads back in radians.
            Assert.Equal("rad", crv.ToString());
            Assert.Equal(Math.PI / 2, rotv.ToDouble(), 12);
            PolygonData outline = r.GetPolygonData();
            Near(new[] { 0.0, -1, 2, 3 }, Box(outline));
            // Each rounded corner removes a square of side r less a quarter disc, r² - πr²/4. With
            // four corners and r = 0.5, that is (4 - π) * 0.25 taken from 8.
            double area = 8 - (4 - Math.PI) * 0.25;
            Assert.Equal(area, outline.Area(), 6);
            Assert.False(outline.IsHole());

            // Render needs no layout; corners given in reverse order still give the same rectangle.
            PolygonData rendered = Rectangle.Render(RectangleRepresentationType.LowerLeftUpperRight, 3, 2, -1, 0, 0.5, Math.PI / 2, true);
            Near(new[] { 0.0, -1, 2, 3 }, Box(rendered));
            Assert.Equal(area, rendered.Area(), 6);
            Assert.True(rendered.IsHole());
            // An invalid representation gives null from the static Render, but SetParameters on an
            // existing rectangle throws instead.
            Assert.Null(Rectangle.Render(RectangleRepresentationType.InvalidRectType, 0, 0, 1, 1, 0, 0, false));
            Assert.Throws<EDBErrorException>(() => r.SetParameters(RectangleRepresentationType.InvalidRectType, 0, 0, 1, 1, 0, 0));
        }

        /// <summary>
        /// The centre line is an L of two 10-long legs with width 2, so the half width is 1. Flat
        /// ends with a sharp corner give 22 + 18 = 40. Extended ends add 1 at each end, giving 44.
        /// Round ends add two half discs, giving π. A round corner swaps the outer 1 x 1 square for
        /// a quarter disc, giving 40 - 1 + π/4.
        /// </summary>
        [Theory]
        [InlineData(PathEndCapStyle.Flat, PathCornerStyle.SharpCorner, 40)]
        [InlineData(PathEndCapStyle.Extended, PathCornerStyle.SharpCorner, 44)]
        [InlineData(PathEndCapStyle.Round, PathCornerStyle.SharpCorner, 40 + Math.PI)]
        [InlineData(PathEndCapStyle.Flat, PathCornerStyle.RoundCorner, 39 + Math.PI / 4)]
        public void PathOutlineIsTheCentreLineWidened(PathEndCapStyle cap, PathCornerStyle corner, double area)
        {
            using var t = Board(out Net net);
            PolygonData line = Line(0, 0, 10, 0, 10, 10);
            PathPrim p = PathPrim.Create(t.Layout, "top", net, 2, cap, cap, corner, line);
            // Arcs become chords: a hundredth of the area is close enough.
            Assert.InRange(p.GetPolygonData().Area(), area - 0.01, area + 0.01);
            Assert.InRange(PathPrim.Render(2, cap, cap, corner, line).Area(), area - 0.01, area + 0.01);
            Assert.Equal(3, p.GetCenterLine().Count);
            Assert.True(p.GetEndCapStyle(out var c1, out var c2));
            Assert.Equal((cap, cap), (c1, c2));
            Assert.Equal(corner, p.GetCornerStyle());
        }

        [Fact]
        public void PathKeepsItsSettingsAndClipsItsClippedEnds()
        {
            using var t = Board(out Net net);
            PathPrim p = PathPrim.Create(t.Layout, "top", net, new Value("0.2mm"), PathEndCapStyle.Flat, PathEndCapStyle.Flat,
                PathCornerStyle.MiterCorner, Line(0, 0, 0.01, 0));
            // A width given as "0.2mm" reads back as 0.0002 as a number, while GetWidthValue keeps
            // the original expression.
            Assert.Equal(0.0002, p.GetWidth(), 12);
            Assert.Equal("0.2mm", p.GetWidthValue().ToString());
            Assert.True(p.SetWidth(2));
            Assert.True(p.SetMiterRatio(1.5));
            Assert.Equal(1.5, p.GetMiterRatio());
            Assert.Equal(1.5, p.GetMiterRatioValue().ToDouble());
            // A mitred corner reaches out from its vertex at most the ratio times the half width; a sharp one to its tip.
            Assert.True(p.SetMiterRatio(1) && p.SetCenterLine(Line(0, 0, 10, 0, 10, 10)));
            // With a sharp corner the full outer 1 x 1 square is filled, giving 40; a mitre ratio
            // of 1 trims it so that only √0.5 of that square stays.
            Assert.Equal(39 + Math.Sqrt(0.5), p.GetPolygonData().Area(), 6);
            Assert.True(p.SetCornerStyle(PathCornerStyle.SharpCorner));
            Assert.Equal(40, p.GetPolygonData().Area(), 6);
            // The inner corner stays exact: (5.85, 0.15) for this one.
            Assert.Equal(2.7, PathPrim.Render(0.3, PathEndCapStyle.Flat, PathEndCapStyle.Flat, PathCornerStyle.SharpCorner, Line(0, 0, 6, 0, 6, 3)).Area(), 1e-9 * 2.7);
            Assert.True(p.SetCenterLine(Line(0, 0, 10, 0)));
            // A straight 10-long line of width 2 with flat ends has area 20.
            Assert.Equal(20, p.GetPolygonData().Area(), 6);

            // Clip data counts only with a clipped end.
            Assert.True(p.SetClipInfo(new PolygonData(-5, -5, 5, 5), true));
            // Both ends are still flat at this point, so the stored clip polygon is neither
            // reported nor applied, and the area stays 20.
            Assert.False(p.GetClipInfo(out PolygonData clip, out bool keepInside));
            Assert.Null(clip);
            Assert.Equal(20, p.GetPolygonData().Area(), 6);
            Assert.True(p.SetEndCapStyle(PathEndCapStyle.Clipped, PathEndCapStyle.Flat));
            Assert.True(p.GetClipInfo(out clip, out keepInside));
            Assert.True(keepInside);
            Near(new[] { -5.0, -5, 5, 5 }, Box(clip));
            // When keepInside is true, only the part of the 0..10 path inside the -5..5 square
            // remains, which is x 0..5.
            Near(new[] { 0.0, -1, 5, 1 }, Box(p.GetPolygonData()));
            Assert.True(p.SetClipInfo(new PolygonData(-5, -5, 5, 5), false));
            // Turning keepInside to false keeps the part outside the square instead, which is x
            // 5..10.
            Near(new[] { 5.0, -1, 10, 1 }, Box(p.GetPolygonData()));
        }

        [Fact]
        public void PolygonHolesBecomeVoidsOfIt()
        {
            using var t = Board(out Net net);
            var outline = new PolygonData(0, 0, 10, 10);
            outline.AddHole(new PolygonData(2, 2, 4, 4));
            Polygon poly = Polygon.Create(t.Layout, "top", net, outline);
            // The 10 x 10 outline with a 2 x 2 hole gives 100 - 4 = 96, so the hole is subtracted
            // from the area.
            Assert.Equal(96, poly.GetPolygonData().Area(), 9);
            Assert.True(poly.HasVoids());
            Primitive hole = Assert.Single(poly.Voids);
            Assert.IsType<Polygon>(hole);
            Assert.True(hole.IsVoid() && !poly.IsVoid());
            Assert.Equal(poly.EDBHandle, Assert.IsType<Polygon>(hole.GetOwner()).EDBHandle);
            // The hole is stored as a separate Polygon void owned by poly, with its own area of 4.
            Assert.Equal(4, ((Polygon)hole).GetPolygonData().Area(), 9);
            Assert.True(poly.SetPolygonData(new PolygonData(0, 0, 3, 3)));
            Assert.Equal(9, poly.GetPolygonData().Area(), 9);
            // Replacing the outline keeps the void, and the net still counts two primitives: the
            // polygon and its void.
            Assert.Equal(2, net.Primitives.Count());

            // A void of its own, of another layer or already cutting another primitive is refused.
            Rectangle other = Rect(t.Layout, net, 0, 0, 1, 1, "bottom");
            Rectangle second = Rect(t.Layout, net, 0, 0, 1, 1);
            Assert.Throws<EDBErrorException>(() => poly.AddVoid(poly));
            Assert.Throws<EDBErrorException>(() => poly.AddVoid(other));
            // hole is already a void of poly, so second may not take it, and second is left with
            // no voids.
            Assert.Throws<EDBErrorException>(() => second.AddVoid(hole));
            Assert.False(second.HasVoids());

            // The void goes with its polygon.
            poly.Delete();
            // Deleting poly also removes its void, which leaves only the two rectangles made for
            // the refusal checks.
            Assert.Equal(new[] { PrimitiveType.Rectangle, PrimitiveType.Rectangle }, t.Layout.Primitives.Select(x => x.GetPrimitiveType()));
        }

        [Fact]
        public void TextKeepsItsPlaceAndString()
        {
            // Text is created with no net at all, so the net from Board is discarded.
            using var t = Board(out _);
            Text text = Text.Create(t.Layout, "top", new Value("1mm"), 2, "hello");
            Assert.True(text.GetTextData(out Value x, out Value y, out string s));
            // The x given as "1mm" reads back as 0.001, and the plain 2 for y reads back
            // unchanged.
            Assert.Equal(0.001, x.ToDouble(), 12);
            Assert.Equal(2, y.ToDouble());
            Assert.Equal("hello", s);
            Assert.IsType<Text>(Assert.Single(t.Layout.Primitives));
            Assert.False(text.CanBeZonePrimitive());
            Assert.False(text.MakeZonePrimitive(1));
        }

        [Fact]
        public void EveryPrimitiveHasLayerNetFlagsAndHfssProperties()
        {
            using var t = Board(out Net net);
            Rectangle r = Rect(t.Layout, net, 0, 0, 1, 1);
            PathPrim p = PathPrim.Create(t.Layout, "bottom", net, 1, PathEndCapStyle.Flat, PathEndCapStyle.Flat, PathCornerStyle.SharpCorner, Line(0, 0, 1, 0));
            // Layout.Primitives lists primitives in the order they were created, across layers.
            Assert.Equal(new[] { typeof(Rectangle), typeof(PathPrim) }, t.Layout.Primitives.Select(x => x.GetType()));
            Assert.Equal(PrimitiveType.Path, net.Primitives.Last().GetPrimitiveType());
            Assert.Equal("top", r.GetLayer().GetName());
            Assert.True(r.SetLayer(p.GetLayer()));
            Assert.Equal("bottom", r.GetLayer().GetName());
            // A layer object that does not belong to the layout's collection is refused even when
            // its type matches.
            Assert.Throws<EDBErrorException>(() => r.SetLayer(new StackupLayer("elsewhere", LayerType.SignalLayer, 1, 0, "copper")));

            Net other = Net.Create(t.Layout, "other");
            Assert.True(r.SetNet(other));
            Assert.Equal("other", r.GetNet().GetName());
            // Moving r to another net removes it from the first net's list, leaving only the path
            // there.
            Assert.Single(net.Primitives);

            Assert.False(r.GetIsNegative());
            Assert.True(r.SetIsNegative(true));
            Assert.True(r.GetIsNegative());
            Assert.False(r.IsParameterized());

            string material = null;
            bool solveInside = true;
            // With no HFSS properties set, the call returns false but still writes an empty
            // material and false, replacing the null and true given on input.
            Assert.False(r.GetHfssProp(ref material, ref solveInside));
            Assert.Equal(("", false), (material, solveInside));
            Assert.True(r.SetHfssProp("pec", true));
            Assert.True(r.GetHfssProp(ref material, ref solveInside));
            Assert.Equal(("pec", true), (material, solveInside));
            Assert.True(r.RemoveHfssProp());
            r.GetHfssProp(ref material, ref solveInside);
            Assert.Equal("", material);

            Assert.Throws<EDBErrorException>(() => Rect(t.Layout, net, 0, 0, 1, 1, "nowhere"));
            r.Delete();
            // After Delete, the object can no longer be queried; even GetPrimitiveType throws.
            Assert.Throws<EDBErrorException>(() => r.GetPrimitiveType());
        }

        [Fact]
        public void ZonePrimitivesAreListedAndOneIsFixed()
        {
            using var t = Board(out Net net);
            Rectangle a = Rect(t.Layout, net, 0, 0, 1, 1);
            Rectangle b = Rect(t.Layout, net, 2, 0, 3, 1);
            Assert.Null(t.Layout.GetFixedZonePrimitive());
            // Only a primitive that is already a zone primitive can be made the fixed one.
            Assert.Throws<EDBErrorException>(() => t.Layout.SetFixedZonePrimitive(a));
            Assert.True(b.MakeZonePrimitive(3));
            Assert.True(b.IsZonePrimitive() && !a.IsZonePrimitive());
            Assert.Equal(b.EDBHandle, Assert.Single(t.Layout.GetZonePrimitives()).EDBHandle);
            Assert.True(t.Layout.SetFixedZonePrimitive(b));
            Assert.IsType<Rectangle>(t.Layout.GetFixedZonePrimitive());
            Assert.Equal(b.EDBHandle, t.Layout.GetFixedZonePrimitive().EDBHandle);
        }

        /// <summary>
        /// The net's two squares span the box 0..10 by 0..4. Grown by 1 it is 12 x 6 = 72. Relative
        /// 0.2 of the longer side 10 grows it by 2, giving 14 x 8 = 112. Round corners give 40 +
        /// perimeter 28 × 1 + π. The conforming hull (0,0),(2,0),(10,2),(10,4),(8,4),(0,2) has area
        /// 24 by the shoelace formula.
        /// </summary>
        [Theory]
        [InlineData(ExtentType.BoundingBox, 1, false, false, 12 * 6)]         // the 10 x 4 box grown by 1
        [InlineData(ExtentType.BoundingBox, 0.2, true, false, 14 * 8)]       // grown by a fifth of its larger side
        [InlineData(ExtentType.BoundingBox, 1, false, true, 68 + Math.PI)]   // round corners
        [InlineData(ExtentType.Conforming, 0, false, false, 24)]             // the hull of the two squares
        public void ExpandedExtentCoversTheNetsPrimitives(ExtentType type, double factor, bool relative, bool round, double area)
        {
            using var t = Board(out Net net);
            Net far = Net.Create(t.Layout, "far");
            Rect(t.Layout, net, 0, 0, 2, 2);
            Rect(t.Layout, net, 8, 2, 10, 4);
            // The square on net "far" lies well outside the others, so any area above these values
            // would show it had been included.
            Rect(t.Layout, far, 50, 50, 60, 60);
            PolygonData ext = t.Layout.GetExpandedExtentFromNets(new List<Net> { net }, type, factor, relative, round, 30);
            Assert.InRange(ext.Area(), area - 0.01, area + 0.01);
        }

        [Fact]
        public void ExpandedExtentNeedsNetsWithPrimitives()
        {
            using var t = Board(out Net net);
            // An empty list of nets gives null, while a net that has no primitives throws.
            Assert.Null(t.Layout.GetExpandedExtentFromNets(new List<Net>(), ExtentType.BoundingBox, 1, false, false, 0));
            Assert.Throws<EDBErrorException>(() => t.Layout.GetExpandedExtentFromNets(new List<Net> { net }, ExtentType.BoundingBox, 1, false, false, 0));
        }

        [Fact]
        public void BoardBendSplitsItsZoneAlongTheBendLine()
        {
            using var t = Board(out Net net);
            Rectangle zone = Rect(t.Layout, net, 0, 0, 10, 4);
            // A bend can only be defined on a zone primitive, so the same call succeeds once zone
            // has been made one.
            Assert.Throws<EDBErrorException>(() => BoardBendDef.Create(t.Layout, zone, Tuple.Create(new PointData(4, 0), new PointData(4, 4)), 1, Math.PI / 2));
            zone.MakeZonePrimitive(1);
            BoardBendDef bend = BoardBendDef.Create(t.Layout, zone, Tuple.Create(new PointData(4, 0), new PointData(4, 4)), new Value("2mm"), new Value("90deg"));
            // The radius "2mm" and the angle "90deg" read back as 0.002 and π/2.
            Assert.Equal(0.002, bend.GetRadius().ToDouble(), 12);
            Assert.Equal(Math.PI / 2, bend.GetAngle().ToDouble(), 12);
            var middle = bend.GetBendMiddle();
            Assert.Equal((4.0, 0.0, 4.0, 4.0), ((double)middle.Item1.X, (double)middle.Item1.Y, (double)middle.Item2.X, (double)middle.Item2.Y));
            Assert.Equal(zone.EDBHandle, bend.GetBoundaryPrim().EDBHandle);
            // The line runs up at x = 4: the left piece first.
            Assert.Equal(new[] { 16.0, 24.0 }, bend.GetBentRegions().Select(p => Math.Round(p.Area(), 6)));
            // A bend line whose two ends are the same point is refused.
            Assert.Throws<EDBErrorException>(() => bend.SetBendMiddle(Tuple.Create(new PointData(1, 1), new PointData(1, 1))));

            Assert.Equal(bend.EDBHandle, Assert.Single(t.Layout.GetBoardBendDefs()).EDBHandle);
            Assert.Single(t.Layout.FindBoardBendDefsByZonePrim(zone));
            // A rectangle that is not a zone has no bends.
            Assert.Empty(t.Layout.FindBoardBendDefsByZonePrim(Rect(t.Layout, net, 0, 0, 1, 1)));
            // Besides being listed by the bend queries, the bend also appears among the layout's
            // primitives.
            Assert.Single(t.Layout.Primitives.OfType<BoardBendDef>());

            // Synchronizing drops the bends whose zone primitive is gone.
            Assert.True(t.Layout.SynchronizeBendManager());
            Assert.Single(t.Layout.GetBoardBendDefs());
            zone.Delete();
            // Once its zone primitive is deleted, synchronizing removes the bend.
            Assert.True(t.Layout.SynchronizeBendManager());
            Assert.Empty(t.Layout.GetBoardBendDefs());
        }
    }
}
