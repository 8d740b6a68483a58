/*
 * Tests the layout-instance view of a layout: how primitives, vias and the contents of placed
 * cells are flattened into object instances, area and point queries, connectivity, per-layer
 * geometries, placement contexts, cut-outs, automatic regions and database scaling. Each test
 * opens a fresh TestDb, gives its layout the three-layer stackup from Stackup, and adds shapes
 * through Rect, Via and Placed. Those helpers take millimetres and convert them to metres with mm.
 * A layout instance taken from the layout keeps its contents until Refresh is called, so the tests
 * take it only after the objects exist. AssertBox, Objs and Has compare boxes by value and objects
 * by handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.LayoutInstance;
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class LayoutInstanceTests
    {
        /// <summary>
        /// Factor from millimetres to metres. Every helper multiplies its arguments by it, so 2
        /// becomes 0.002.
        /// </summary>
        const double mm = 1e-3;

        // TOP (35um at 0.235mm), DIE, BOT (35um at 0).
        static void Stackup(Layout layout)
        {
            // Each layer is added at the bottom in turn, so the order ends as TOP, DIE, BOT. TOP
            // then runs from 0.235 to 0.270 mm, which the geometry, context and scaling tests
            // check.
            var lc = new LayerCollection();
            var top = new StackupLayer("TOP", LayerType.SignalLayer, new Value("35um"), new Value("0.235mm"), "copper");
            // This colour is the value GetColor is expected to return for a TOP 2D geometry.
            top.SetColor(0x99, 0x66, 0x33);
            top.SetFillMaterial("FR4");
            lc.AddLayerBottom(top);
            lc.AddLayerBottom(new StackupLayer("DIE", LayerType.DielectricLayer, new Value("0.2mm"), new Value("35um"), "FR4"));
            lc.AddLayerBottom(new StackupLayer("BOT", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            // Every later lookup of a layer by name depends on this collection being accepted.
            Assert.True(layout.SetLayerCollection(lc));
        }

        /// <summary>
        /// Searches layers of every type for an exact name. Single throws if the name is missing or
        /// repeated.
        /// </summary>
        static ILayerReadOnly Layer(Layout layout, string name) =>
            layout.GetLayerCollection().Layers(LayerTypeSet.AllLayerSet).Single(l => l.GetName() == name);

        /// <summary>
        /// Corners are lower-left and upper-right in millimetres. For example, Rect(..., 0, 0, 2,
        /// 1) spans (0, 0) to (0.002, 0.001) m.
        /// </summary>
        static Rectangle Rect(Layout layout, string layer, Net net, double x0, double y0, double x1, double y1) =>
            Rectangle.Create(layout, layer, net, RectangleRepresentationType.LowerLeftUpperRight, x0 * mm, y0 * mm, x1 * mm, y1 * mm, 0, 0);

        // A through via with round 0.5 mm pads on TOP and BOT.
        static PadstackInstance Via(TestDb t, Net net, string name, double x, double y)
        {
            // The definition is created only on the first call for a database, and later vias
            // reuse it.
            var def = PadstackDef.FindByName(t.Db, "via");
            if (def.IsNull())
            {
                def = PadstackDef.Create(t.Db, "via");
                var data = PadstackDefData.Create();
                data.AddLayers(new List<string> { "TOP", "BOT" });
                data.SetMaterial("copper");
                foreach (var l in new[] { "TOP", "BOT" })
                    data.SetPadParameters(l, PadType.RegularPad, PadGeometryType.Circle, new List<Value> { 0.5 * mm }, 0, 0, 0);
                def.SetData(data);
            }
            // The via runs from TOP to BOT with zero rotation, and its centre is converted to
            // metres.
            return PadstackInstance.Create(t.Layout, net, name, def, new PointData(x * mm, y * mm), new Value(0),
                Layer(t.Layout, "TOP"), Layer(t.Layout, "BOT"), null, null);
        }

        /// <summary>
        /// Compares a lower-left/upper-right pair with millimetre values to 9 decimal places of
        /// metres.
        /// </summary>
        static void AssertBox(double llx, double lly, double urx, double ury, Tuple<PointData, PointData> box)
        {
            Assert.Equal(llx * mm, box.Item1.X.ToDouble(), 9);
            Assert.Equal(lly * mm, box.Item1.Y.ToDouble(), 9);
            Assert.Equal(urx * mm, box.Item2.X.ToDouble(), 9);
            Assert.Equal(ury * mm, box.Item2.Y.ToDouble(), 9);
        }

        /// <summary>
        /// Unwraps each instance in the collection to its layout object.
        /// </summary>
        static List<LayoutObj> Objs(LayoutObjInstanceCollection c) => c.Items.Select(i => i.GetLayoutObj()).ToList();

        /// <summary>
        /// Matches by EDBHandle rather than by object reference.
        /// </summary>
        static bool Has(List<LayoutObj> objs, LayoutObj o) => objs.Any(x => x.EDBHandle == o.EDBHandle);

        // A cell "sub" with a 1 x 1 mm rectangle on TOP, net N2, placed in the top layout as U1 at (10, 0) mm on TOP.
        static (CellInstance u1, Rectangle subRect, Cell sub) Placed(TestDb t, double rotation = 0)
        {
            Cell sub = Cell.Create(t.Db, CellType.CircuitCell, "sub");
            Layout subLayout = sub.GetLayout();
            Stackup(subLayout);
            Rectangle subRect = Rect(subLayout, "TOP", Net.Create(subLayout, "N2"), 0, 0, 1, 1);
            // U1 places the layout of sub, not the cell object itself.
            CellInstance u1 = CellInstance.Create(t.Layout, "U1", subLayout);
            // Scale 1, rotation in radians, no mirror, and a 10 mm shift in x. With a rotation of
            // pi/2, sub's 0..1 mm square turns to x -1..0 and y 0..1, then shifts to x 9..10.
            Assert.True(u1.SetTransform(new Transform(1, rotation, false, 10 * mm, 0)));
            Assert.True(u1.SetPlacementLayer(Layer(t.Layout, "TOP")));
            return (u1, subRect, sub);
        }

        [Fact]
        public void LayoutInstanceFlattensPrimitivesViasAndPlacedCells()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            Net n1 = Net.Create(t.Layout, "N1"), n2 = Net.Create(t.Layout, "N2");
            Rect(t.Layout, "TOP", n1, 0, 0, 2, 1);
            PadstackInstance via = Via(t, n1, "V1", 3, 0.5);
            var (_, subRect, _) = Placed(t, Math.PI / 2);

            LayoutInstance li = t.Layout.GetLayoutInstance();
            // Three instances: the N1 rectangle, the via and sub's rectangle as placed by U1. The
            // cell instance itself adds no entry.
            Assert.Equal(3, li.GetAllLayoutObjInstances().Items.Count());
            // the filters: BOT holds only the via; N2 is the placed rectangle's net by name
            Assert.Equal("V1", ((PadstackInstance)li.GetLayoutObjInstance(Layer(t.Layout, "BOT"), null).Items.Single().GetLayoutObj()).GetName());
            // The filter uses the top layout's N2, yet it finds a rectangle whose net belongs to
            // sub's layout.
            Assert.Equal(subRect.EDBHandle, li.GetLayoutObjInstance(null, new List<Net> { n2 }).Items.Single().GetLayoutObj().EDBHandle);

            // A list of cell-instance names picks the copy placed through U1.
            LayoutObjInstance placed = li.GetLayoutObjInstance(subRect, new List<string> { "U1" });
            Assert.Equal(new[] { "U1" }, placed.GetContext());
            // With true the box is in sub's own coordinates. Without the argument it is in the top
            // layout's coordinates.
            AssertBox(0, 0, 1, 1, placed.GetBBox(true));
            AssertBox(9, 0, 10, 1, placed.GetBBox());            // turned by 90 degrees, moved by 10 mm
            // The centre of x 9..10 is 9.5 mm.
            Assert.Equal(9.5 * mm, placed.GetCenter().X.ToDouble(), 9);
            Assert.True(li.GetLayoutObjInstance(subRect, null).IsNull()); // not an object of the top layout
            // Layers are reported from the via's start layer to its stop layer.
            Assert.Equal(new[] { "TOP", "BOT" }, li.GetLayoutObjInstance(via, null).GetLayers().Select(l => l.GetName()));

            // A rectangle added after the instance was taken is not seen until Refresh, so the
            // count goes from 3 to 4 only after the refresh.
            Rect(t.Layout, "BOT", n2, 5, 5, 6, 6);
            Assert.Equal(3, li.GetAllLayoutObjInstances().Items.Count());
            li.Refresh();
            Assert.Equal(4, li.GetAllLayoutObjInstances().Items.Count());
            via.Delete();                                          // a deleted object's instance is skipped
            // Four minus the deleted via gives 3, with no further Refresh needed.
            Assert.Equal(3, li.GetAllLayoutObjInstances().Items.Count());
        }

        [Fact]
        public void FindSplitsWhollyFromPartlyInsideAndFiltersByLayerAndNet()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            Net n1 = Net.Create(t.Layout, "N1"), n2 = Net.Create(t.Layout, "N2");
            Rectangle a = Rect(t.Layout, "TOP", n1, 0, 0, 1, 1);
            Rectangle b = Rect(t.Layout, "TOP", n1, 0.5, 0, 3, 1);
            Rectangle c = Rect(t.Layout, "BOT", n2, 5, 5, 6, 6);
            LayoutInstance li = t.Layout.GetLayoutInstance();
            // The window spans -1..2 mm. Rectangle a (0..1) lies wholly inside it, b (0.5..3)
            // crosses its right edge, and c (5..6) lies outside.
            var window = new PolygonData(-1 * mm, -1 * mm, 2 * mm, 2 * mm);

            // Item1 holds instances wholly inside the window and Item2 those partly inside. An
            // empty net list applies no net filter.
            var found = li.FindLayoutObjInstance(window, null, new List<Net>());
            Assert.Equal(new[] { a.EDBHandle }, Objs(found.Item1).Select(o => o.EDBHandle));
            Assert.Equal(new[] { b.EDBHandle }, Objs(found.Item2).Select(o => o.EDBHandle));
            Assert.False(found.Item1.IsNull());

            // Restricted to BOT, nothing inside the window qualifies. The result is an empty
            // collection, not a null one.
            var onBot = li.FindLayoutObjInstance(window, Layer(t.Layout, "BOT"), new List<Net>());
            Assert.Empty(onBot.Item1.Items);
            Assert.False(onBot.Item1.IsNull());
            var all = new PolygonData(-1 * mm, -1 * mm, 10 * mm, 10 * mm);
            // The -1..10 mm window covers all three rectangles, and the N2 filter keeps only c.
            Assert.Equal(new[] { c.EDBHandle }, Objs(li.FindLayoutObjInstance(all, null, new List<Net> { n2 }).Item1).Select(o => o.EDBHandle));

            // a point query takes everything under the point, without the split
            var under = Objs(li.FindLayoutObjInstance(new PointData(0.75 * mm, 0.5 * mm), null, new List<Net>()));
            // The point (0.75, 0.5) mm lies where a (0..1) and b (0.5..3) overlap.
            Assert.True(under.Count == 2 && Has(under, a) && Has(under, b));
            // No rectangle covers (4, 4) mm, so the result is empty.
            Assert.Empty(li.FindLayoutObjInstance(new PointData(4 * mm, 4 * mm), null, new List<Net>()).Items);
        }

        [Fact]
        public void ConnectedFollowsTheNetThroughViasWhileTouchingIgnoresNets()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            Net n1 = Net.Create(t.Layout, "N1"), n2 = Net.Create(t.Layout, "N2");
            Rectangle a = Rect(t.Layout, "TOP", n1, 0, 0, 1, 1);
            // The via's 0.25 mm pad around (1, 0.5) crosses a's right edge on TOP and d's left
            // edge on BOT.
            PadstackInstance via = Via(t, n1, "V1", 1, 0.5);
            Rectangle d = Rect(t.Layout, "BOT", n1, 1, 0, 2, 1);     // reached through the via
            Rectangle e = Rect(t.Layout, "TOP", n2, 1, -1, 2, 0.5);  // touches a, another net
            Rect(t.Layout, "TOP", n1, 5, 5, 6, 6);                    // same net, apart
            LayoutInstance li = t.Layout.GetLayoutInstance();
            LayoutObjInstance ia = li.GetLayoutObjInstance(a, null);

            // Connectivity keeps to N1. The via leads to d on BOT, while the distant N1 rectangle
            // is not reached and e is on another net.
            var connected = Objs(li.GetConnectedObjects(ia));
            Assert.True(connected.Count == 2 && Has(connected, via) && Has(connected, d));
            // Only objects in direct contact with a count here. The via and e qualify, but d on
            // BOT does not.
            var touching = Objs(li.GetTouchingObjects(ia));
            Assert.True(touching.Count == 2 && Has(touching, via) && Has(touching, e));
        }

        [Fact]
        public void GeometriesGiveOutlinesWithAndWithoutVoidsAndTheExtrudedBody()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            Net n1 = Net.Create(t.Layout, "N1");
            Rectangle plane = Rect(t.Layout, "TOP", n1, 0, 0, 4, 4);
            // A 1 x 1 mm void is cut into the 4 x 4 mm plane.
            Assert.True(plane.AddVoid(Rect(t.Layout, "TOP", n1, 1, 1, 2, 2)));
            LayoutInstance li = t.Layout.GetLayoutInstance();

            // On TOP the plane gives its 2D outline first and its 3D body second.
            var geoms = li.GetLayoutObjInstance(plane, null).GetGeometries(Layer(t.Layout, "TOP")).ToList();
            var flat = Assert.IsType<LayoutObjInstance2DGeometry>(geoms[0]);
            Assert.False(flat.IsNegative());
            Assert.Equal("copper", flat.GetMaterial());
            Assert.Equal(Tuple.Create(0x99u, 0x66u, 0x33u), flat.GetColor());
            // With false the outline ignores the void (16 mm²). With true the void is subtracted
            // (16 - 1 = 15 mm²).
            Assert.Equal(16 * mm * mm, flat.GetPolygonData(false).Area(), 12);
            Assert.Equal(15 * mm * mm, flat.GetPolygonData(true).Area(), 12);

            var body = Assert.IsType<LayoutObjInstance3DGeometry>(geoms[1]);
            // Gathers the z value of every vertex of every triangle in the body's tessellation.
            var z = body.GetTesselationData().Triangles.SelectMany(tr => new[] { tr.Point1, tr.Point2, tr.Point3 }).Select(p => p.Z.ToDouble()).ToList();
            // The body spans TOP's lower elevation, 0.235 mm, up to 0.235 + 0.035 = 0.270 mm.
            Assert.Equal(0.235 * mm, z.Min(), 9);
            Assert.Equal(0.270 * mm, z.Max(), 9);
            Assert.Equal(2, geoms.Count);
            // A plane on TOP gives no geometry when asked for BOT.
            Assert.Empty(li.GetLayoutObjInstance(plane, null).GetGeometries(Layer(t.Layout, "BOT")));

            // The void's own instance, queried with no layer, gives exactly one 2D geometry. It is
            // marked negative and reports FR4, TOP's fill material.
            var hole = li.GetLayoutObjInstance(plane.Voids.Single(), null).GetGeometries(null).OfType<LayoutObjInstance2DGeometry>().Single();
            Assert.True(hole.IsNegative());
            Assert.Equal("FR4", hole.GetMaterial());
        }

        [Fact]
        public void ContextsPlaceTheCellInstanceOnItsLayer()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            var (u1, subRect, sub) = Placed(t);
            LayoutInstance li = t.Layout.GetLayoutInstance();
            LayoutInstanceContext ctx = li.GetLayoutObjInstance(subRect, new List<string> { "U1" }).GetLayoutInstanceContext();
            // The top-level context, reached from the U1 context.
            LayoutInstanceContext top = ctx.GetTopOrBlackBox();

            Assert.Equal("sub", ctx.GetLayout().GetCell().GetName());
            Assert.False(ctx.IsTopOrBlackBox());
            Assert.True(top.IsTopOrBlackBox());
            // With no rotation, sub's 0..1 mm square moves by 10 mm to 10..11 in the top layout.
            AssertBox(0, 0, 1, 1, ctx.GetBBox(true));
            AssertBox(10, 0, 11, 1, ctx.GetBBox(false));
            // TOP's lower elevation plus its thickness: 0.235 + 0.035 = 0.27 mm.
            Assert.Equal(0.27 * mm, ctx.GetPlacementElevation(), 12);   // the top of TOP
            Assert.Equal(0, top.GetPlacementElevation());

            // The point (1, 0, 0) mm in sub maps to x = 1 + 10 = 11 mm and is lifted to z = 0.27
            // mm.
            Point3DData p = ctx.GetTransformation().TransformPoint(new Point3DData(1 * mm, 0, 0));
            Assert.Equal(11 * mm, p.X.ToDouble(), 12);
            Assert.Equal(0.27 * mm, p.Z.ToDouble(), 12);
            // The transform from the top context back to ctx undoes that mapping: 11 mm returns to
            // 1 mm.
            Assert.True(top.GetTransformationBetweenContexts(ctx, out Transform3D back));
            Assert.Equal(1 * mm, back.TransformPoint(new Point3DData(11 * mm, 0, 0.27 * mm)).X.ToDouble(), 12);

            Assert.False(ctx.Is3DPlacement(false));
            Assert.True(u1.SetIs3DPlacement(true));
            Assert.True(ctx.Is3DPlacement(true));
            Assert.False(top.Is3DPlacement(false));
            // Marking sub as a black box makes its context report as top-or-black-box.
            Assert.True(sub.SetBlackBox(true));
            Assert.True(ctx.IsTopOrBlackBox());
        }

        [Fact]
        public void CutOutCopiesIncludedNetsAndClipsClippedNetsToThePolygon()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            Net n1 = Net.Create(t.Layout, "N1"), n2 = Net.Create(t.Layout, "N2");
            // N1 rectangle 0..1, N2 rectangle 0..4 x 0..1, an N1 rectangle on BOT at 5..6 outside
            // the polygon, and an N1 via inside it.
            Rect(t.Layout, "TOP", n1, 0, 0, 1, 1);
            Rect(t.Layout, "TOP", n2, 0, 0, 4, 1);
            Rect(t.Layout, "BOT", n1, 5, 5, 6, 6);
            Via(t, n1, "V1", 0.5, 0.5);

            // The first list names nets to copy and the second nets to clip, within the -1..2 mm
            // polygon.
            Cell cut = t.Cell.CutOut(new List<Net> { n1 }, new List<Net> { n2 }, new PolygonData(-1 * mm, -1 * mm, 2 * mm, 2 * mm));
            Layout lo = cut.GetLayout();
            Assert.Equal("top_cutout", cut.GetName());
            Assert.Equal(new[] { "TOP", "DIE", "BOT" }, lo.GetLayerCollection().Layers(LayerTypeSet.AllLayerSet).Select(l => l.GetName()));
            var prims = lo.Primitives.ToList();
            // Only the N1 rectangle inside the polygon and the clipped N2 shape are copied. The N1
            // rectangle on BOT lies outside the polygon and is left out.
            Assert.Equal(2, prims.Count);
            Assert.Equal("N1", prims.OfType<Rectangle>().Single().GetNet().GetName());
            var clipped = prims.OfType<Polygon>().Single();
            Assert.Equal("N2", clipped.GetNet().GetName());
            // The N2 rectangle is cut at x = 2 mm, leaving 2 x 1 = 2 mm².
            Assert.Equal(2 * mm * mm, clipped.GetPolygonData().Area(), 12);
            Assert.Equal("V1", lo.PadstackInstances.Single().GetName());

            // without a polygon everything of the nets is taken
            Cell whole = t.Cell.CutOut(new List<Net> { n1 }, null, null);
            // A second cut-out of the same cell gets a numbered name.
            Assert.Equal("top_cutout2", whole.GetName());
            // Without a polygon both N1 rectangles are taken, and no net is clipped.
            Assert.Equal(2, whole.GetLayout().Primitives.Count());
            Assert.True(cut.Delete());
            // Once the cell is deleted, its layout throws on use.
            Assert.Throws<EDBErrorException>(() => lo.GetLayoutInstance());
        }

        [Fact]
        public void HfssRegionsSurroundConnectedGroupsAndSmartBoxesTheNetsVias()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            Net n1 = Net.Create(t.Layout, "N1"), n2 = Net.Create(t.Layout, "N2");
            Rect(t.Layout, "TOP", n1, 0, 0, 1, 1);
            Via(t, n1, "V1", 1, 0.5);
            Rect(t.Layout, "BOT", n2, 5, 5, 6, 6);

            // Regions are added as rectangles on no net, one for each connected group.
            Assert.True(t.Cell.GenerateAutoHFSSRegions());
            var regions = t.Layout.Primitives.OfType<Rectangle>().Where(r => r.GetNet().IsNull()).ToList();
            Assert.Equal(2, regions.Count);
            Assert.True(regions[0].GetParameters(out _, out double x0, out double y0, out double x1, out double y1, out _, out _));
            // The N1 rectangle 0..1 joined with the via pad, which reaches 1 + 0.25 = 1.25 mm. The
            // pad's y range of 0.25..0.75 stays inside 0..1.
            Assert.Equal(new[] { 0, 0, 1.25 * mm, 1 * mm }, new[] { x0, y0, x1, y1 }.Select(v => Math.Round(v, 12)));
            Assert.Equal("TOP", regions[0].GetLayer().GetName());
            // The second region surrounds the N2 rectangle on BOT.
            Assert.Equal("BOT", regions[1].GetLayer().GetName());

            // The box is the via pad's extent, (1, 0.5) ± 0.25 mm.
            AssertBox(0.75, 0.25, 1.25, 0.75, t.Cell.GenerateViaSmartBox("N1").Single().GetBBox());
            // N2 has no vias, so it gets no box.
            Assert.Empty(t.Cell.GenerateViaSmartBox("N2"));
        }

        [Fact]
        public void ScaleMultipliesGeometryPositionsAndTheStackup()
        {
            using var t = new TestDb();
            Stackup(t.Layout);
            Net n1 = Net.Create(t.Layout, "N1");
            Rectangle r = Rect(t.Layout, "TOP", n1, 0, 0, 1, 1);
            PadstackInstance via = Via(t, n1, "V1", 3, 0);
            var (u1, _, _) = Placed(t);
            // The last argument gives U1 a 1 mm offset in z.
            Assert.True(u1.Set3DTransformation(new Point3DData(0, 0, 0), new Point3DData(0, 0, 0), new Point3DData(0, 0, 1), new Value(0), new Point3DData(0, 0, 1 * mm)));
            var can = Structure3D.Create(t.Layout, "can");
            Assert.True(can.SetThickness(new Value("0.1mm")));
            // The MCAD model needs a file, which is removed after scaling.
            string file = System.IO.Path.GetTempFileName();
            var mcad = McadModel.CreateStride(t.Layout, file);
            Assert.True(mcad.SetOrigin(1 * mm, 0, 0));

            Assert.True(t.Db.Scale(2));
            System.IO.File.Delete(file);
            // cell instance location and 3D offset, 3D structure thickness, MCAD origin
            Assert.True(u1.GetLocation(out double ux, out _));
            Assert.True(u1.Get3DTransformation(out _, out _, out _, out _, out Point3DData loc));
            // U1's 10 mm location doubles to 20 mm, and its 1 mm z offset doubles to 2 mm.
            Assert.Equal((20 * mm, 2 * mm), (ux, Math.Round(loc.Z.ToDouble(), 12)));
            // The 0.1 mm thickness becomes 0.2 mm, and the 1 mm origin becomes 2 mm.
            Assert.Equal((0.2 * mm, 2 * mm), (Math.Round(can.GetThickness(), 12), (double)mcad.GetOrigin().X));
            Assert.True(r.GetParameters(out _, out _, out _, out double x1, out double y1, out _, out _));
            // The rectangle's upper-right x doubles from 1 mm to 2 mm.
            Assert.Equal(2 * mm, x1, 12);
            Assert.True(via.GetPositionAndRotation(out PointData at, out _));
            // The via at 3 mm moves to 6 mm.
            Assert.Equal(6 * mm, at.X.ToDouble(), 12);
            var top = (StackupLayer)Layer(t.Layout, "TOP");
            // The stackup scales too: TOP's 0.235 mm elevation becomes 0.47 mm and its 0.035 mm
            // thickness becomes 0.07 mm.
            Assert.Equal(0.47 * mm, top.GetLowerElevation(), 12);
            Assert.Equal(0.07 * mm, top.GetThickness(), 12);
            // A scale factor of zero is refused.
            Assert.False(t.Db.Scale(0));
        }
    }
}
