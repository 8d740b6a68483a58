/*
 * Checks the geometry types through xUnit facts: polygons with arcs and holes, arcs, points,
 * boolean and offset operations, the R-tree, tesselation, and 2D and 3D transforms. The helpers
 * Box, BBox, Near and Xy turn library values into plain double arrays, so expected shapes can be
 * written as number lists and compared to a chosen precision. Most facts build values in memory.
 * The parametric, tesselation and 2D-transform facts open a TestDb inside a using block, because
 * variables and layouts need a database. Within a fact the asserts run in order on mutated
 * objects, so each one depends on the steps before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.LayoutInstance;
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class GeometryTests
    {
        /// <summary>
        /// The four-double constructor is used as a rectangle from corner (x0,y0) to corner
        /// (x1,y1). For example, Box(0, 0, 2, 1) moved by (1,1) later reports the box [1,1,3,2].
        /// </summary>
        private static PolygonData Box(double x0, double y0, double x1, double y1) => new PolygonData(x0, y0, x1, y1);

        /// <summary>
        /// Flattens the corner tuple into [minX, minY, maxX, maxY], with Item1 as the lower-left
        /// corner and Item2 as the upper-right. Every expected box in this file is written in that
        /// order.
        /// </summary>
        private static double[] BBox(PolygonData p)
        {
            var b = p.GetBBox();
            return new[] { (double)b.Item1.X, (double)b.Item1.Y, (double)b.Item2.X, (double)b.Item2.Y };
        }

        /// <summary>
        /// Compares element by element with xUnit's Equal(double, double, int). That overload
        /// rounds both values to the given number of decimal places, 9 by default, so a lower
        /// digits argument loosens the check.
        /// </summary>
        private static void Near(double[] expected, double[] actual, int digits = 9)
        {
            Assert.Equal(expected.Length, actual.Length);
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], actual[i], digits);
        }

        private static double[] Xy(PointData p) => new[] { (double)p.X, (double)p.Y };

        [Fact]
        public void PolygonDataHoldsPointsArcsAndHoles()
        {
            // Points given clockwise come back counter-clockwise as NormalizedPoints.
            var box = new PolygonData(new List<PointData> { new PointData(0, 0), new PointData(0, 2), new PointData(2, 2), new PointData(2, 0) });
            Assert.True(box.IsClosed() && box.IsBox() && box.IsConvex() && !box.HasArcs());
            Assert.Equal(4, box.Count);
            // The points were given as (0,0),(0,2),(2,2),(2,0). NormalizedPoints reads
            // (0,0),(2,0),(2,2),(0,2), which is the same ring in reverse order.
            Assert.Equal(new[] { 0.0, 0, 2, 0, 2, 2, 0, 2 }, box.NormalizedPoints.SelectMany(Xy));
            box.AddHole(Box(0.5, 0.5, 1.5, 1.5));
            Assert.True(box.HasHoles() && box.Holes.Single().IsHole());
            // The area subtracts the hole: 2·2 − 1·1 = 3.
            Assert.Equal(3, box.Area(), 12);
            // (1,1) lies inside the hole, so it counts as outside. (0.25,1) lies between the hole
            // and the outer edge, and (2,1) lies on the outer edge; both count as inside.
            Assert.False(box.PointInPolygon(new PointData(1, 1)));
            Assert.True(box.PointInPolygon(new PointData(0.25, 1)));
            Assert.True(box.PointInPolygon(new PointData(2, 1)));

            // A circle is two half arcs whose heights ride in arc-height points.
            var circle = new PolygonData(0, 0, 2);
            // The constructor (cx, cy, r) builds a circle of radius 2, so the expected area is
            // π·2² = 4π.
            Assert.True(circle.IsCircle() && circle.HasArcs() && !circle.IsBox());
            Assert.Equal(4 * Math.PI, circle.Area(), 12);
            Assert.True(circle.PointInPolygon(new PointData(0, 0))); // on the chords under the arcs
            // Index 1 is the arc-height entry that follows the first vertex, so vertices and
            // heights alternate in the point list.
            Assert.True(circle.GetPoint(1).IsArc());
            Near(new[] { -2.0, -2, 2, 2 }, BBox(circle));
            var arcs = circle.GetArcData();
            Assert.Equal(2, arcs.Count);
            Near(new[] { 0.0, 0 }, Xy(arcs[0].GetCenter()));
            Near(new[] { 0.0, 0 }, Xy(circle.GetBoundingCircleCenter()));
            Assert.Equal(2, circle.GetBoundingCircleRadius(), 9);
            var flat = circle.GetPolygonWithoutArcs();
            // Flattening replaces the two half arcs with straight edges. Only the point count, 12,
            // is fixed here.
            Assert.Equal(12, flat.Count);
            Assert.False(flat.HasArcs());

            // A half disc from a segment and an arc through (0,1).
            var half = PolygonData.CreateFromArcs(new List<ArcData>
            {
                new ArcData(new PointData(-1, 0), new PointData(1, 0)),
                new ArcData(new PointData(1, 0), new PointData(0, 1), new PointData(-1, 0))
            }, true);
            // A unit half disc has area π·1²/2 = π/2.
            Assert.Equal(Math.PI / 2, half.Area(), 12);
            Assert.True(half.PointInPolygon(new PointData(0, 0.99)));
            // (0.9,0.9) is about 1.27 from the centre, which is beyond radius 1, so it is outside.
            Assert.False(half.PointInPolygon(new PointData(0.9, 0.9)));

            // A closed ring from segments does not repeat its first point at the end.
            var corners = new[] { new PointData(0, 0), new PointData(3, 0), new PointData(3, 1), new PointData(0, 1) };
            // Pairs each corner with the next one, and the modulo closes the ring with
            // (0,1)→(0,0). The result has four points, not five, and still gives one arc per edge.
            var closedBox = PolygonData.CreateFromArcs(corners.Select((c, i) => new ArcData(c, corners[(i + 1) % 4])).ToList(), true);
            Assert.True(closedBox.Count == 4 && closedBox.IsBox());
            Assert.Equal(4, closedBox.GetArcData().Count);

            var pts = Box(0, 0, 1, 1);
            // Index 2 is the corner (1,1) of the unit box, which is replaced by (3,3). AddPoint
            // appends after the last corner.
            Assert.True(pts.SetPoint(2, new PointData(3, 3)));
            Assert.True(pts.AddPoint(new PointData(-1, 0.5)));
            Assert.Equal(new[] { 0.0, 0, 1, 0, 3, 3, 0, 1, -1, 0.5 }, pts.Points.SelectMany(Xy));
            Assert.False(pts.IsBox() || pts.IsConvex());
            // Index 9 is past the five points, so SetPoint throws instead of returning false.
            Assert.Throws<EDBErrorException>(() => pts.SetPoint(9, new PointData(0, 0)));
            pts.Clear();
            Assert.Equal(0, pts.Count);
        }

        [Fact]
        public void ParametricPointsKeepTheirExpressions()
        {
            // The variable server belongs to the test cell, so the variables exist only while the
            // TestDb is open.
            using (var t = new TestDb())
            {
                var vs = t.Cell.GetVariableServer();
                vs.AddVariable("w", new Value("2mm"));
                var poly = new PolygonData(new List<PointData>
                {
                    new PointData(0, 0), new PointData(new Value("w", vs), 0), new PointData(new Value("w", vs), new Value("w/2", vs))
                });
                Assert.True(poly.IsParametric());
                // The point keeps its expression text, "w", rather than the number it evaluates
                // to.
                Assert.Equal("w", poly.GetPoint(1).X.ToString());
                // The triangle has base w = 2mm and height w/2 = 1mm, so its area is 0.002·0.001/2
                // = 1e-6 m².
                Assert.Equal(0.002 * 0.001 / 2, poly.Area(), 15);
                vs.SetVariableValue("w", new Value("4mm"));
                // After w changes to 4mm, point 2 reads 0.004, so parametric coordinates are
                // evaluated against the server when read.
                Assert.Equal(0.004, (double)poly.GetPoint(2).X, 12);
                // Assert.Throws passes only for the exact type System.Exception, not for a
                // subclass such as EDBErrorException.
                Assert.Throws<Exception>(() => poly.GetArcData());
            }
        }

        [Fact]
        public void PolygonDataMeasuresAndSearches()
        {
            var box = Box(0, 0, 2, 2);
            // The nearest point of the 2×2 box to (3,1) is the foot on the edge x = 2.
            Near(new[] { 2.0, 1 }, Xy(box.GetClosestPoint(new PointData(3, 1))));
            Assert.True(box.GetClosestPoints(Box(3, 0.5, 4, 1), out var p1, out var p2));
            // The second box starts at x = 3, one unit beyond the edge x = 2, so the closest pair
            // is 1 apart.
            Assert.Equal(1, p1.Distance(p2), 12);
            // A circle of radius 1 at (3,1) reaches the edge x = 2. At (3,3), the nearest corner
            // (2,2) is √2 away, which is more than 1, so there is no intersection.
            Assert.True(box.CircleIntersectsPolygon(new PointData(3, 1), 1));
            Assert.False(box.CircleIntersectsPolygon(new PointData(3, 3), 1));

            var all = PolygonData.GetBBoxOfPolygons(new List<PolygonData> { box, new PolygonData(5, 0, 1) });
            // The circle at (5,0) with radius 1 widens the box to x = 6 and lowers it to y = −1.
            Near(new[] { 0.0, -1, 6, 2 }, new[] { (double)all.Item1.X, (double)all.Item1.Y, (double)all.Item2.X, (double)all.Item2.Y });
            // The circle at (−2,0) adds [−3,−1,−1,1], giving [−3,−1,6,2]. The box polygon made
            // from that is 9 × 3 = 27.
            Assert.Equal(27, PolygonData.CreateFromBBox(PolygonData.GetBBoxOfBoxes(new List<Tuple<PointData, PointData>> { all, new PolygonData(-2, 0, 1).GetBBox() })).Area(), 12);
            var hull = PolygonData.GetConvexHull(new List<PointData> { new PointData(0, 0), new PointData(2, 0), new PointData(1, 0.5), new PointData(1, 2) });
            // (1,0.5) lies inside the triangle (0,0),(2,0),(1,2), so the hull drops it. The
            // triangle's area is 2·2/2 = 2.
            Assert.Equal(3, hull.Count);
            Assert.Equal(2, hull.Area(), 12);
            var hull2 = PolygonData.GetConvexHullOfPolygons(new List<PolygonData> { Box(0, 0, 1, 1), new PolygonData(3, 0.5, 0.5) });
            Assert.True(hull2.IsConvex());
            // The circle at (3,0.5) with radius 0.5 reaches x = 3.5, and the unit box gives the
            // rest of the extent.
            Near(new[] { 0.0, 0, 3.5, 1 }, BBox(hull2));

            var bowtie = new PolygonData(new List<PointData> { new PointData(0, 0), new PointData(2, 2), new PointData(2, 0), new PointData(0, 2) });
            // The edges (0,0)–(2,2) and (2,0)–(0,2) cross at (1,1).
            Assert.True(bowtie.HasSelfIntersections());
            Assert.False(box.HasSelfIntersections());
            var parts = bowtie.RemoveSelfIntersections();
            Assert.Equal(2, parts.Count);
            // Each piece is a triangle with a base of 2 and a height of 1 up to the crossing, so
            // each has area 1.
            Assert.All(parts, p => Assert.Equal(1, p.Area(), 12));

            var notched = new PolygonData(new List<PointData> { new PointData(0, 0), new PointData(1, 0.001), new PointData(2, 0), new PointData(2, 2), new PointData(0, 2) });
            // The vertex (1,0.001) is 0.001 off the line y = 0, which is inside the 0.01
            // tolerance, so the result has 4 points. The next assert shows that notched itself
            // still has 5.
            Assert.Equal(4, notched.Defeature(0.01).Count);
            Assert.Equal(5, notched.Count);

            var grid = new List<PointData>();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    grid.Add(new PointData(i, j));
            var shape = PolygonData.Get2DAlphaShape(grid, 1);
            // With alpha 1, the 3×3 unit grid yields one shape covering the 2×2 square. With alpha
            // 0.5 it yields nothing.
            Assert.Equal(4, shape.Single().Area(), 1e-6);
            Assert.Empty(PolygonData.Get2DAlphaShape(grid, 0.5));
        }

        [Theory]
        [InlineData(5, 0, 0)] // apart
        [InlineData(2, 0, 1)] // sharing an edge only
        [InlineData(-1, -1, 2)] // inside the other
        [InlineData(0.5, 0.5, 3)] // containing the other
        [InlineData(0, 0, 4)] // the same
        [InlineData(1, 1, 5)] // overlapping in part
        public void IntersectionTypeTellsHowTwoPolygonsMeet(double x, double y, int expected)
        {
            // Picks the second box's side length. It is 4 in case 2, so Box(−1,−1,3,3) encloses
            // the base box. It is 1 in case 3, so Box(0.5,0.5,1.5,1.5) sits inside. In every other
            // case it is 2, matching the base box.
            double size = expected == 2 ? 4 : expected == 3 ? 1 : 2;
            var other = Box(x, y, x + size, y + size);
            // The result codes, 0 to 5, are the ones named in the InlineData comments. For
            // example, Box(2,0,4,2) shares only the edge x = 2 with the base box, which gives 1.
            Assert.Equal(expected, Box(0, 0, 2, 2).GetIntersectionType(other));
        }

        [Fact]
        public void PolygonDataMovesRotatesScalesAndMirrors()
        {
            var box = Box(0, 0, 2, 1);
            box.Move(new PointData(1, 1));
            Near(new[] { 1.0, 1, 3, 2 }, BBox(box));
            // Rotating π/2 about (1,1) turns the corner (3,2), offset (2,1), into offset (−1,2),
            // which is (0,3). The new box is therefore [0,1,1,3].
            box.Rotate(Math.PI / 2, new PointData(1, 1));
            Near(new[] { 0.0, 1, 1, 3 }, BBox(box));
            // Scaling by 2 about (0,1) doubles the distances from that point: [0,1]–[1,3] becomes
            // [0,1]–[2,5].
            box.Scale(2, new PointData(0, 1));
            Near(new[] { 0.0, 1, 2, 5 }, BBox(box));
            // MirrorX(v) reflects across the vertical line x = v, mapping x to 2v − x, so x = 0
            // leaves [−2,0].
            box.MirrorX(0);
            Near(new[] { -2.0, 1, 0, 5 }, BBox(box));

            // A mirrored arc still bulges outward: the area is kept.
            var half = PolygonData.CreateFromArcs(new List<ArcData>
            {
                new ArcData(new PointData(0, 0), new PointData(2, 0)),
                new ArcData(new PointData(2, 0), new PointData(0, 0), RotationDirection.CCW, new PointData(1, 0))
            }, true);
            // The half disc has centre (1,0) and box [0,0,2,1]. Mirroring at x = 5 maps x to 10 −
            // x, which gives [8,10].
            half.MirrorX(5);
            Assert.Equal(Math.PI / 2, half.Area(), 12);
            Near(new[] { 8.0, 0, 10, 1 }, BBox(half));
        }

        [Fact]
        public void BooleanOperationsAndExpandGoThroughBoostGeometry()
        {
            var a = Box(0, 0, 1, 1);
            var b = Box(0.5, 0.5, 1.5, 1.5);
            // Clipping keeps the cut edge in its place: a 155 x 300 mm plane cut at x = 4.56789 mm.
            var cut = Box(0, 0, 0.155, 0.3).Intersect(Box(-0.001, -0.001, 0.00456789, 0.01)).Single();
            // This overload takes an absolute tolerance. Here it is one part in 1e9 of the
            // expected area.
            Assert.Equal(4.56789e-5, cut.Area(), 1e-9 * 4.56789e-5);
            // The boxes overlap in a 0.5 × 0.5 square. The union is 1 + 1 − 0.25, the difference
            // is 1 − 0.25, and the intersection is 0.25.
            Assert.Equal(1.75, a.Unite(b).Single().Area(), 1e-6);
            Assert.Equal(0.75, a.Subtract(b).Single().Area(), 1e-6);
            Assert.Equal(0.25, a.Intersect(b).Single().Area(), 1e-6);
            var xor = a.Xor(b);
            // The xor leaves two L-shaped pieces of 0.75 each.
            Assert.Equal(2, xor.Count);
            Assert.Equal(1.5, xor.Sum(p => p.Area()), 1e-6);
            // The boxes do not touch, so the union keeps them as two polygons.
            Assert.Equal(2, a.Unite(Box(3, 0, 4, 1)).Count);
            Assert.Null(PolygonData.Unite(new List<PolygonData>()));
            // Outlines of arcs alone (two vertices) take part too, as chords.
            Assert.Equal(2 * Math.PI, new PolygonData(0, 0, 1).Unite(new PolygonData(3, 0, 1)).Sum(p => p.Area()), 1e-3);
            var ring = Box(0, 0, 3, 3).Subtract(Box(1, 1, 2, 2)).Single();
            // The inner square lies strictly inside, so it becomes a hole rather than a cut.
            Assert.Single(ring.Holes);
            Assert.Equal(8, ring.Area(), 1e-6);

            var square = Box(0, 0, 2, 2);
            // The arguments are the distance, a tolerance, a flag for round corners and a final 0.
            // With sharp corners, the 2×2 square grows to 3×3 = 9.
            var sharp = square.Expand(0.5, 1e-4, false, 0).Single();
            Near(new[] { -0.5, -0.5, 2.5, 2.5 }, BBox(sharp));
            Assert.Equal(9, sharp.Area(), 1e-6);
            var round = square.Expand(0.5, 1e-4, true, 0).Single();
            Near(new[] { -0.5, -0.5, 2.5, 2.5 }, BBox(round), 6);
            // With round corners, the area is the square (4), plus four 2 × 0.5 side strips (4),
            // plus four quarter circles of radius 0.5 (π/4).
            Assert.Equal(8 + Math.PI / 4, round.Area(), 1e-3);
            // A negative distance shrinks the square by 0.5 on each side, leaving 1×1.
            Assert.Equal(1, square.Expand(-0.5, 1e-4, false, 0).Single().Area(), 1e-6);
            // An L-shape grown by 0.15 keeps its inner corner exact.
            var ell = new PolygonData(new List<PointData> { new PointData(0, 0), new PointData(2.7, 0), new PointData(2.7, 0.7), new PointData(0.9, 0.7), new PointData(0.9, 2.7), new PointData(0, 2.7) });
            // The grown outline has a 3.0 × 1.0 bottom bar and a 1.2 × 2.0 upright above it: 3.0 +
            // 2.4 = 5.4. The inner corner moves to (1.05,0.85).
            Assert.Equal(5.4, ell.Expand(0.15, 1e-4, false, 0).Single().Area(), 1e-9 * 5.4);
        }

        [Fact]
        public void ArcsComputeTheirCircle()
        {
            PointData s = new PointData(1, 0), e = new PointData(-1, 0);
            var ccw = new ArcData(s, new PointData(0, 1), e);
            // For the arc through (0,1), running counter-clockwise from (1,0) to (−1,0), the
            // stored height is −1, a negative sign.
            Assert.Equal(-1, ccw.Height, 12);
            Assert.True(ccw.IsCCW() && !ccw.IsLeft() && !ccw.IsBig());
            Assert.Equal(RotationDirection.CCW, ccw.GetRotationDirection());
            Near(new[] { 0.0, 0 }, Xy(ccw.GetCenter()));
            Near(new[] { 0.0, 1 }, Xy(ccw.GetMidPoint()));
            Assert.Equal(1, ccw.GetRadius(), 12);
            Assert.Equal(Math.PI, ccw.GetAngle(), 12);
            Assert.Equal(Math.PI, ccw.GetLength(), 12);
            // A half circle above the x-axis spans x from −1 to 1 and y from 0 to 1.
            Near(new[] { -1.0, 0, 1, 1 }, BBox(ccw.GetBBox()));
            // At (1,0), a counter-clockwise unit circle heads straight up.
            Near(new[] { 0.0, 1 }, Xy(ccw.GetTangentAtPoint(s)));
            Assert.Equal(3, ccw.GetPointData().Count);

            // The arguments after the ends are a value, a direction and a big-arc flag. Passing 1
            // clockwise puts the midpoint on the lower side, at (0,−1).
            var cw = new ArcData(s, e, 1, RotationDirection.CW, false);
            Assert.Equal(1, cw.Height, 12);
            Near(new[] { 0.0, -1 }, Xy(cw.GetMidPoint()));
            // The same quarter-circle ends with the big-arc flag set take the 270° way: 1.5π.
            Assert.Equal(1.5 * Math.PI, new ArcData(s, new PointData(0, 1), 1, RotationDirection.CCW, true).GetAngle(), 12);

            var quarter = new ArcData(s, new PointData(0, 1), RotationDirection.CCW, new PointData(0, 0));
            Assert.Equal(Math.PI / 2, quarter.GetLength(), 12);
            Near(new[] { 0.0, 0, 1, 1 }, BBox(quarter.GetBBox()));
            // Going clockwise from (1,0) to (0,1) around the origin covers three quarters of the
            // circle. The angle is negative for clockwise, and the box spans the whole circle.
            var big = new ArcData(s, new PointData(0, 1), RotationDirection.CW, new PointData(0, 0));
            Assert.True(big.IsBig() && big.IsLeft());
            Assert.Equal(-1.5 * Math.PI, big.GetAngle(), 12);
            Near(new[] { -1.0, -1, 1, 1 }, BBox(big.GetBBox()));

            var line = new ArcData(new PointData(-2, 3), new PointData(2, 3));
            Assert.True(line.IsSegment() && !line.IsPoint());
            ccw.GetClosestPoints(line, out var onArc, out var onLine);
            // The top of the arc, (0,1), lies straight below (0,3) on the line y = 3.
            Near(new[] { 0.0, 1, 0, 3 }, Xy(onArc).Concat(Xy(onLine)).ToArray(), 6);

            // The same ends with 0.5 in place of 1 give EDBErrorException. A Colinear direction
            // instead gives a plain Exception.
            Assert.Throws<EDBErrorException>(() => new ArcData(s, e, 0.5, RotationDirection.CW, false));
            Assert.Throws<Exception>(() => new ArcData(s, e, 1, RotationDirection.Colinear, false));
        }

        [Fact]
        public void PointsMeasureAndTurn()
        {
            var p = new PointData(1, 3);
            // (1,3) lies 3 above the x-axis segment, and its foot on that line is (1,0).
            Assert.Equal(3, p.DistanceFromLine(new PointData(0, 0), new PointData(2, 0)), 12);
            Near(new[] { 1.0, 0 }, Xy(p.ClosestPointOnLine(new PointData(0, 0), new PointData(2, 0))));
            // About (1,0), the offset (0,3) turns into (−3,0), which puts the point at (−2,0).
            p.Rotate(Math.PI / 2, new PointData(1, 0));
            Near(new[] { -2.0, 0 }, Xy(p));
            Assert.Equal(5, new PointData(3, 4).Magnitude(), 12);
            Assert.Equal(1, new PointData(1, 0).Cross(new PointData(0, 1)), 12);
            var v = new PointData(3, 4);
            v.Normalize();
            v.Move(new PointData(1, 1));
            // (3,4) normalizes to (0.6,0.8), and moving it by (1,1) gives (1.6,1.8).
            Near(new[] { 1.6, 1.8 }, Xy(v));

            // The one-argument constructor makes an arc-height marker rather than a vertex, and
            // Move leaves it a marker.
            var marker = new PointData(0.5);
            Assert.True(marker.IsArc());
            Assert.Equal(0.5, (double)marker.GetArcHeight());
            marker.Move(new PointData(1, 1));
            Assert.True(marker.IsArc());

            var a = new Point3DData(1, 2, 2);
            // The distance is √(1 + 4 + 4) = 3.
            Assert.Equal(3, a.Distance(new Point3DData(0, 0, 0)), 12);
            Assert.True(Point3DData.Midpoint(a, new Point3DData(3, 2, 0)) == new Point3DData(2, 2, 1));
            // For Point3DData, * is the cross product: x̂ × ŷ = ẑ.
            Assert.True(new Point3DData(1, 0, 0) * new Point3DData(0, 1, 0) == new Point3DData(0, 0, 1));
        }

        [Fact]
        public void RTreeFindsTouchesConnectsAndVisits()
        {
            var tree = new RTree();
            Assert.True(tree.Empty());
            // a, b and c form a chain: each shares an edge with the next, at x = 1 and x = 2. far
            // and tri are apart from them and from each other.
            RTreeObj a = new RTreeObj(Box(0, 0, 1, 1), "a"), b = new RTreeObj(Box(1, 0, 2, 1), "b"), c = new RTreeObj(Box(2, 0, 3, 1), "c");
            RTreeObj far = new RTreeObj(Box(5, 5, 6, 6), "far");
            RTreeObj tri = new RTreeObj(new PolygonData(new List<PointData> { new PointData(10, 0), new PointData(11, 0), new PointData(10, 1) }), "tri");
            foreach (var o in new[] { a, b, c, far, tri })
                tree.Insert(o);
            Assert.False(tree.Empty());
            var ext = tree.GetExtent();
            Near(new[] { 0.0, 0, 11, 6 }, new[] { (double)ext.Item1.X, (double)ext.Item1.Y, (double)ext.Item2.X, (double)ext.Item2.Y });

            var box = new Tuple<PointData, PointData>(new PointData(0.5, 0.2), new PointData(1.5, 0.4));
            // The query strip y 0.2–0.4, x 0.5–1.5 overlaps a and b but not c, which starts at x =
            // 2. The results come back in the order of insertion.
            Assert.Equal(new[] { "a", "b" }, tree.Find(box).Select(o => o.Obj));
            // The corner of the triangle's box that the triangle leaves empty.
            var corner = new Tuple<PointData, PointData>(new PointData(10.8, 0.8), new PointData(11, 1));
            // The triangle's hypotenuse is x + y = 11. The query corner has x + y ≥ 11.6, so only
            // the bounding box overlaps it. The default search leaves tri out, and passing true
            // returns it.
            Assert.Empty(tree.Find(corner));
            Assert.Equal(new[] { "tri" }, tree.Find(corner, true).Select(o => o.Obj));

            tree.NearestNeighbor(far, out var nearest, out var seg);
            Assert.Equal("c", nearest.Obj);
            // The nearest pair of points runs from far's corner (5,5) to c's corner (3,1).
            Near(new[] { 5.0, 5, 3, 1 }, Xy(seg.Start).Concat(Xy(seg.End)).ToArray());

            Assert.True(tree.TouchingGeometry(a, out var touching));
            Assert.Equal(new[] { "b" }, touching.Select(o => o.Obj));
            Assert.True(tree.ConnectedGeometry(a, out var connected));
            // Connectivity follows touches transitively: a touches b, and b touches c.
            Assert.Equal(new[] { "b", "c" }, connected.Select(o => o.Obj).OrderBy(n => n));
            // Without a new round, what the last search visited is not listed again.
            Assert.True(tree.TouchingGeometry(b, out touching, false));
            Assert.Empty(touching);
            var sets = tree.GetConnectedGeometrySets();
            // The sets are {a,b,c}, {far} and {tri}.
            Assert.Equal(new[] { 3, 1, 1 }, sets.Select(s => s.Count));

            int visit = tree.GetVisit();
            tree.IncrementVisit();
            Assert.Equal(visit + 1, tree.GetVisit());
            Assert.False(tree.IsVisited(far));
            // Visit marks an object for the current round only. The next IncrementVisit starts a
            // round in which nothing is marked.
            tree.Visit(far);
            Assert.True(tree.IsVisited(far));
            tree.IncrementVisit();
            Assert.False(tree.IsVisited(far));

            Assert.True(tree.Delete(b));
            // A second delete of the same object finds nothing and returns false.
            Assert.False(tree.Delete(b));
            Assert.True(tree.TouchingGeometry(a, out touching));
            // With b gone, a has no neighbour left to touch.
            Assert.Empty(touching);
        }

        [Fact]
        public void TesselationWalksEachTriangleOnce()
        {
            using var t = new TestDb();
            var lc = new LayerCollection();
            lc.AddLayerTop(new StackupLayer("L", LayerType.SignalLayer, 1, 0, "copper"));
            Assert.True(t.Layout.SetLayerCollection(lc));
            // A 4 × 2 rectangle on the single layer L, with no corner rounding.
            var r = Rectangle.Create(t.Layout, "L", Net.Create(t.Layout, "n"), RectangleRepresentationType.LowerLeftUpperRight, 0, 0, 4, 2, 0, 0);
            var tess = t.Layout.GetLayoutInstance().GetLayoutObjInstance(r, null).GetGeometries(null).OfType<LayoutObjInstance3DGeometry>().Single().GetTesselationData();
            Assert.Equal(12, tess.Triangles.Count()); // 2 on top, 2 below, 2 per side
            // Summing the z values of all 36 vertex references gives 18. That is 6 references on
            // the top face plus 12 on the sides, each at z = 1, with the rest at z = 0.
            Assert.Equal(18, tess.Triangles.Sum(tr => tr.Point1.Z.ToDouble() + tr.Point2.Z.ToDouble() + tr.Point3.Z.ToDouble()), 12);
        }

        [Fact]
        public void TransformsScaleMirrorRotateAndOffset()
        {
            // The arguments are scale, rotation, mirror, x offset and y offset. The point (1,0)
            // maps to (1,−2).
            var t = new Transform(2, Math.PI / 2, true, 1, 0);
            Assert.False(t.IsIdentity());
            Assert.True(new Transform().IsIdentity());
            Near(new[] { 1.0, -2 }, Xy(t.TransformPoint(new PointData(1, 0))));
            Assert.Equal(2, t.Scale.ToDouble());
            Assert.True(t.Mirror);
            t.Rotation = 0;
            t.Mirror = false;
            t.YOffset = 3;
            // With no rotation and no mirror, (1,0) is scaled to (2,0) and offset by (1,3), which
            // gives (3,3).
            Near(new[] { 3.0, 3 }, Xy(t.TransformPoint(new PointData(1, 0))));
            var moved = t.TransformPolygon(new PolygonData(0, 0, 1));
            Assert.Equal(4 * Math.PI, moved.Area(), 12);
            // A unit circle at the origin becomes a circle of radius 2 around (1,3), with area 4π
            // and box [−1,1,3,5].
            Near(new[] { -1.0, 1, 3, 5 }, BBox(moved));

            // a + b applies a, then b.
            var sum = new Transform(1, 0, false, 1, 0) + new Transform(1, Math.PI / 2, false, 0, 0);
            // The origin moves to (1,0) first, and turning π/2 then takes it to (0,1).
            Near(new[] { 0.0, 1 }, Xy(sum.TransformPoint(new PointData(0, 0))));

            using (var db = new TestDb())
            {
                var vs = db.Cell.GetVariableServer();
                vs.AddVariable("d", new Value("3mm"));
                var param = new Transform(1, "90deg", false, new Value("d*2", vs), 0);
                Assert.Equal("d*2", param.XOffset.ToString());
                // (0.001,0) turns 90° to (0,0.001), and the x offset d·2 = 6mm then moves it to
                // (0.006,0.001).
                Near(new[] { 0.006, 0.001 }, Xy(param.TransformPoint(new PointData(0.001, 0))));
            }
        }

        [Fact]
        public void Transforms3DComposeInvertAndDecompose()
        {
            Assert.True(new Transform3D().IsIdentity());
            var shift = new Transform3D(new Point3DData(1, 2, 3));
            Assert.True(shift.TransformPoint(new Point3DData(1, 1, 1)) == new Point3DData(2, 3, 4));
            Assert.True(new Transform3D(shift).IsEqual(shift));
            // A pure shift counts as identity when true is passed, so that flag leaves the
            // translation out.
            Assert.True(shift.IsIdentity(true));
            var scale = new Transform3D(new Point3DData(1, 1, 1), 2);
            Assert.True(scale.GetScaling() == new Point3DData(2, 2, 2));
            // A scale of 2 about (1,1,1) maps x to 2(x − 1) + 1 = 2x − 1, so the shift is −1 on
            // each axis.
            Assert.True(scale.GetShift() == new Point3DData(-1, -1, -1));

            var zyx = new Transform3D(0.3, 0.2, 0.1);
            // The constructor angles (0.3, 0.2, 0.1) come back as the ZYX rotation vector (0.1,
            // 0.2, 0.3).
            Assert.True(zyx.GetZYXRotation().IsEqual(new Point3DData(0.1, 0.2, 0.3)));
            var turn = Transform3D.CreateFromAxisAndAngle(new Point3DData(0, 0, 1), Math.PI / 2);
            Assert.True(turn.IsEqual(new Transform3D(Math.PI / 2, 0, 0)));
            // The two-vector constructor maps the first direction onto the second. Mapping x̂ to ŷ
            // is the same quarter turn about z.
            Assert.True(turn.IsEqual(new Transform3D(new Point3DData(1, 0, 0), new Point3DData(0, 1, 0))));
            // The three arguments are where the x, y and z axes go; GetAxis returns them again.
            var axes = new Transform3D(new Point3DData(0, 1, 0), new Point3DData(-1, 0, 0), new Point3DData(0, 0, 1));
            Assert.True(axes.IsEqual(turn, false, 1e-12));
            axes.GetAxis(out var x, out var y, out var z);
            Assert.True(x.IsEqual(new Point3DData(0, 1, 0)) && y.IsEqual(new Point3DData(-1, 0, 0)) && z.IsEqual(new Point3DData(0, 0, 1)));

            double x0 = 0, y0 = 0, z0 = 0, x1 = 2, y1 = 1, z1 = 0;
            turn.TransformBBox(ref x0, ref y0, ref z0, ref x1, ref y1, ref z1);
            // The values are listed as x0, x1, y0, y1. Turning [0,2]×[0,1] a quarter turn gives x
            // from −1 to 0 and y from 0 to 2.
            Near(new[] { -1.0, 0, 0, 2 }, new[] { x0, x1, y0, y1 });

            // shift + turn: shift first, then turn.
            var both = shift + turn;
            // The origin is shifted to (1,2,3), and the quarter turn about z takes that to
            // (−2,1,3).
            Assert.True(both.TransformPoint(new Point3DData(0, 0, 0)).IsEqual(new Point3DData(-2, 1, 3)));
            Assert.True((both + (-both)).IsIdentity(false, 1e-12));
            var m = both.M;
            // M[2,3] holds the z translation. The turn is about z, so the z shift from the first
            // step stays at 3.
            Assert.Equal(3, m[2, 3]);
            var copy = new Transform3D(m);
            Assert.True(copy.IsEqual(both));
            copy.Transpose();
            // Transposing inverts the rotation block, so the rotation matches −turn once
            // translation is left out of the comparison.
            Assert.True(copy.IsEqual(-turn, true, 1e-12));

            var flat = new Transform3D(new Transform(2, Math.PI / 2, false, 1, 0), 5);
            // (1,0,0) is scaled to (2,0), turned to (0,2) and offset to (1,2). The second
            // constructor argument supplies z = 5.
            Assert.True(flat.TransformPoint(new Point3DData(1, 0, 0)).IsEqual(new Point3DData(1, 2, 5)));
            var zero = new Transform3D(new double[4, 4]);
            // An all-zero matrix cannot be inverted, so Invert reports false.
            Assert.False(zero.Invert());
        }
    }
}
