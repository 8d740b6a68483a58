/*
 * Exercises padstack definitions and instances with xUnit. It builds PadstackDefData with pads,
 * holes and solder balls and reads it back through the read-only interface, and evaluates
 * parametric pads against the database's variables. It places instances on a board and changes
 * their position, layer range, hole override, back drill, pin groups and terminals. It also
 * converts rectangle and polygon primitives into instances and checks the definitions made for
 * them. Board builds the stackup and net that instance facts need, and Via places a plain instance
 * on it. Facts that need a database each open their own TestDb.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Cell.Terminal;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class PadstackTests
    {
        // A layout with the signal layers TOP and BOT (a dielectric between) and the net N1.
        static (ILayerReadOnly top, ILayerReadOnly bot, Net net) Board(TestDb t)
        {
            // Layers are added top first, each below the last. Each layer's second Value equals
            // the thicknesses beneath it: BOT 0, DIE 35um, TOP 35um + 0.2mm = 0.235mm.
            var lc = new LayerCollection();
            lc.AddLayerBottom(new StackupLayer("TOP", LayerType.SignalLayer, new Value("35um"), new Value("0.235mm"), "copper"));
            lc.AddLayerBottom(new StackupLayer("DIE", LayerType.DielectricLayer, new Value("0.2mm"), new Value("35um"), "FR4"));
            lc.AddLayerBottom(new StackupLayer("BOT", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            Assert.True(t.Layout.SetLayerCollection(lc));
            // The returned layers come from the layout's own collection, not from lc. Instances
            // refuse layers the layout does not hold, as the foreign-layer fact shows.
            var layers = t.Layout.GetLayerCollection().Layers(LayerTypeSet.SignalLayerSet).ToList();
            return (layers.Single(l => l.GetName() == "TOP"), layers.Single(l => l.GetName() == "BOT"), Net.Create(t.Layout, "N1"));
        }

        static PadstackInstance Via(TestDb t, ILayerReadOnly top, ILayerReadOnly bot, Net net, PadstackDef def, string name, double x = 0, double y = 0)
        {
            // The placement has rotation 0 and spans top to bot. The two trailing nulls are the
            // slots that InstancesKeepWhatTheyAreGiven fills with the solder ball layer and the
            // layer map.
            return PadstackInstance.Create(t.Layout, net, name, def, new PointData(x, y), new Value(0), top, bot, null, null);
        }

        [Fact]
        public void DefinitionsAreCreatedFoundListedAndDeleted()
        {
            using var t = new TestDb();
            PadstackDef via = PadstackDef.Create(t.Db, "via8");
            PadstackDef pin = PadstackDef.Create(t.Db, "pin20");
            Assert.Equal("via8", via.GetName());
            Assert.True(PadstackDef.FindByName(t.Db, "via8").IsSameAs(via));
            Assert.False(via.IsSameAs(pin));
            Assert.Equal(new[] { "via8", "pin20" }, t.Db.PadstackDefs.Select(d => d.GetName()));
            // A taken name and the empty name both throw.
            Assert.Throws<EDBErrorException>(() => PadstackDef.Create(t.Db, "via8"));
            Assert.Throws<EDBErrorException>(() => PadstackDef.Create(t.Db, ""));

            // Delete returns true once; the second Delete on the same handle returns false.
            Assert.True(via.Delete());
            Assert.True(PadstackDef.FindByName(t.Db, "via8").IsNull());
            Assert.Equal(new[] { "pin20" }, t.Db.PadstackDefs.Select(d => d.GetName()));
            Assert.False(via.Delete());
        }

        [Fact]
        public void DefinitionDataComesBackReadOnlyFromTheDefinition()
        {
            using var t = new TestDb();
            PadstackDefData data = PadstackDefData.Create();
            // AddLayers appends only names not yet present, so BOT is not doubled and the layers
            // end as TOP, BOT, MID with ids 0, 1, 2. An empty list is refused with false.
            Assert.True(data.AddLayers(new List<string> { "TOP", "BOT" }));
            Assert.True(data.AddLayers(new List<string> { "BOT", "MID" }));
            Assert.False(data.AddLayers(new List<string>()));
            Assert.True(data.SetMaterial("copper"));
            Assert.True(data.SetPadParameters("TOP", PadType.RegularPad, PadGeometryType.Circle, new List<Value> { new Value("0.5mm") }, 0, 0, 0));
            // Pads can be addressed by layer index as well as name: index 1 is BOT. The doubles
            // convert to Values, and the 90deg rotation is later read back in radians as pi/2.
            Assert.True(data.SetPadParameters(1, PadType.AntiPad, PadGeometryType.Rectangle, new List<Value> { 0.8e-3, 0.6e-3 }, 1e-4, 2e-4, new Value("90deg")));
            Assert.True(data.SetPadParameters("MID", PadType.ThermalPad, PadGeometryType.Round45, new List<Value> { 0.4e-3, 0.1e-3, 0.2e-3 }, 0, 0, 0));
            // A right triangle with 1 mm legs, of area 0.5 * 1e-3 * 1e-3 = 0.5e-6 square metres.
            var outline = new PolygonData(new List<PointData> { new PointData(0, 0), new PointData(1e-3, 0), new PointData(0, 1e-3) });
            Assert.True(data.SetPolygonalPadParameters("BOT", PadType.RegularPad, outline, 1e-4, 0, 0));
            Assert.True(data.SetHoleParameters(PadGeometryType.Circle, new List<Value> { 0.2e-3 }, 0, 0, 0));
            Assert.True(data.SetHoleRange(PadstackHoleRange.UpperPadToLowerPad));
            Assert.True(data.SetHolePlatingPercentage(new Value(80)));
            Assert.True(data.SetSolderBallShape(SolderballShape.Spheroid));
            Assert.True(data.SetSolderBallPlacement(SolderballPlacement.BelowPadstack));
            Assert.True(data.SetSolderBallParameter(new Value("0.3mm"), new Value("0.25mm")));
            Assert.True(data.SetSolderBallMaterial("SAC305"));

            PadstackDef def = PadstackDef.Create(t.Db, "via");
            // SetData keeps its own copy: the later SetMaterial on data does not reach the
            // definition, which still reads copper.
            Assert.True(def.SetData(data));
            data.SetMaterial("changed after SetData");
            IPadstackDefDataReadOnly ro = def.GetData();

            Assert.Equal("copper", ro.GetMaterial());
            Assert.Equal(new[] { "TOP", "BOT", "MID" }, ro.GetLayerNames());
            Assert.Equal(new[] { 0, 1, 2 }, ro.GetLayerIds());
            Assert.True(ro.GetPadParameters(0, PadType.RegularPad, out PadGeometryType g, out IList<double> p, out _, out _, out _));
            Assert.Equal(PadGeometryType.Circle, g);
            Assert.Equal(0.5e-3, p.Single(), 12);
            Assert.True(ro.GetPadParameters("BOT", PadType.AntiPad, out g, out p, out double ox, out double oy, out double rot));
            Assert.Equal((PadGeometryType.Rectangle, 0.8e-3, 0.6e-3, 1e-4, 2e-4), (g, p[0], p[1], ox, oy));
            Assert.Equal(Math.PI / 2, rot, 12);
            Assert.True(ro.GetPadParametersValue("BOT", PadType.AntiPad, out _, out IList<Value> pv, out _, out _, out Value rotv));
            Assert.Equal("90deg", rotv.ToString());
            Assert.Equal(2, pv.Count);
            Assert.True(ro.GetPadParameters("MID", PadType.ThermalPad, out g, out p, out _, out _, out _));
            Assert.Equal((PadGeometryType.Round45, 3), (g, p.Count));
            Assert.True(ro.GetPolygonalPadParameters("BOT", PadType.RegularPad, out PolygonData poly, out ox, out _, out _));
            Assert.Equal(0.5e-6, poly.Area(), 15);
            Assert.Equal(1e-4, ox);
            // TOP's regular pad is a circle, so asking for its polygon returns false.
            Assert.False(ro.GetPolygonalPadParameters("TOP", PadType.RegularPad, out poly, out _, out _, out _));
            Assert.True(ro.GetHoleParameters(out g, out p, out _, out _, out _));
            Assert.Equal((PadGeometryType.Circle, 0.2e-3), (g, p.Single()));
            // The read-only interface stops at the pads: the rest is read from the class.
            var back = (PadstackDefData)ro;
            Assert.Equal(PadstackHoleRange.UpperPadToLowerPad, back.GetHoleRange());
            Assert.Equal(80, back.GetHolePlatingPercentage());
            Assert.Equal(SolderballShape.Spheroid, back.GetSolderBallShape());
            Assert.Equal(SolderballPlacement.BelowPadstack, back.GetSolderBallPlacement());
            Assert.True(back.GetSolderBallParameter(out double d1, out double d2));
            // Solder ball sizes come back in metres and are rounded to hide floating-point noise
            // from the unit conversion.
            Assert.Equal((0.3e-3, 0.25e-3), (Math.Round(d1, 12), Math.Round(d2, 12)));
            Assert.Equal("SAC305", back.GetSolderBallMaterial());

            // The object behind the read-only interface refuses writes with
            // ReadOnlyModificationAttemptException.
            Assert.Throws<ReadOnlyModificationAttemptException>(() => back.SetMaterial("x"));
            // The copy constructor gives a writable PadstackDefData. A polygonal hole set on it
            // reports Polygon as the hole geometry, while the definition's own hole stays a
            // circle.
            var copy = new PadstackDefData(ro);
            Assert.True(copy.SetPolygonalHoleParameters(outline, 0, 0, 0));
            Assert.True(copy.GetHoleParameters(out g, out p, out _, out _, out _));
            Assert.Equal(PadGeometryType.Polygon, g);
            Assert.True(copy.GetPolygonalHoleParameters(out poly, out _, out _, out _));
            Assert.Equal(0.5e-6, poly.Area(), 15);
            Assert.True(def.GetData().GetHoleParameters(out g, out _, out _, out _, out _));
            Assert.Equal(PadGeometryType.Circle, g);
        }

        [Fact]
        public void ParametricPadsEvaluateInTheDatabaseOfTheirDefinition()
        {
            using var t = new TestDb();
            // The pad diameter refers to the database variable $d. Reading the double through the
            // definition gives 2 * 0.3mm = 0.6e-3, while the Value read keeps the text $d*2.
            t.Db.GetVariableServer().AddVariable("$d", new Value("0.3mm"), true);
            var data = PadstackDefData.Create();
            data.AddLayers(new List<string> { "TOP" });
            Assert.True(data.SetPadParameters("TOP", PadType.RegularPad, PadGeometryType.Circle, new List<Value> { new Value("$d*2") }, 0, 0, 0));
            PadstackDef def = PadstackDef.Create(t.Db, "p");
            def.SetData(data);
            Assert.True(def.GetData().GetPadParameters("TOP", PadType.RegularPad, out _, out IList<double> p, out _, out _, out _));
            Assert.Equal(0.6e-3, p.Single(), 12);
            Assert.True(def.GetData().GetPadParametersValue("TOP", PadType.RegularPad, out _, out IList<Value> pv, out _, out _, out _));
            Assert.Equal("$d*2", pv.Single().ToString());
        }

        [Fact]
        public void DefinitionDataRejectsWhatItCannotHold()
        {
            var data = PadstackDefData.Create();
            data.AddLayers(new List<string> { "TOP" });
            var one = new List<Value> { 1e-3 };
            // Too few parameters for a rectangle, a layer the data lacks, a polygon without its outline.
            Assert.Throws<EDBErrorException>(() => data.SetPadParameters("TOP", PadType.RegularPad, PadGeometryType.Rectangle, one, 0, 0, 0));
            Assert.Throws<EDBErrorException>(() => data.SetPadParameters("BOT", PadType.RegularPad, PadGeometryType.Circle, one, 0, 0, 0));
            // Index 5 is past the single layer, whose only index is 0, so it throws like the
            // unknown name BOT.
            Assert.Throws<EDBErrorException>(() => data.SetPadParameters(5, PadType.RegularPad, PadGeometryType.Circle, one, 0, 0, 0));
            Assert.Throws<EDBErrorException>(() => data.SetPadParameters("TOP", PadType.RegularPad, PadGeometryType.Polygon, one, 0, 0, 0));
            // Plating above 100 percent and the UnknownRange hole range are refused with throws.
            Assert.Throws<EDBErrorException>(() => data.SetHolePlatingPercentage(new Value(150)));
            Assert.Throws<EDBErrorException>(() => data.SetHoleRange(PadstackHoleRange.UnknownRange));

            // A pad never set has no geometry; a layer unknown by id records an error on reading too.
            Assert.True(data.GetPadParameters("TOP", PadType.ThermalPad, out PadGeometryType g, out IList<double> p, out _, out _, out _));
            Assert.Equal((PadGeometryType.NoGeometry, 0), (g, p.Count));
            // Index 1 is past the single layer, so the read throws.
            Assert.Throws<EDBErrorException>(() => data.GetPadParameters(1, PadType.RegularPad, out g, out p, out _, out _, out _));
        }

        [Fact]
        public void InstancesKeepWhatTheyAreGiven()
        {
            using var t = new TestDb();
            var (top, bot, net) = Board(t);
            PadstackDef def = PadstackDef.Create(t.Db, "via");
            // The forward-unique map sends layer 0 to TOP's id, and GetLayerMap reads that mapping
            // back further down.
            var map = new LayerMap(UniqueDirection.ForwardUnique);
            map.SetMapping(0, top.GetLayerId());
            // Position and rotation are passed as expressions. The double getters convert them
            // (1mm to 1e-3, 45deg to pi/4), while the Value getter keeps the texts.
            var inst = PadstackInstance.Create(t.Layout, net, "V1", def, new PointData(new Value("1mm"), new Value("2mm")), new Value("45deg"), top, bot, top, map);

            // The instance is listed both in the layout and in its net.
            Assert.IsType<PadstackInstance>(t.Layout.PadstackInstances.Single());
            Assert.Equal(new[] { "V1" }, t.Layout.PadstackInstances.Select(i => i.GetName()));
            Assert.Equal(new[] { "V1" }, net.PadstackInstances.Select(i => i.GetName()));
            Assert.True(inst.GetPadstackDef().IsSameAs(def));
            Assert.True(inst.GetPositionAndRotation(out PointData at, out double rot));
            Assert.Equal((1e-3, 2e-3), (Math.Round((double)at.X, 12), Math.Round((double)at.Y, 12)));
            Assert.Equal(Math.PI / 4, rot, 12);
            Assert.True(inst.GetPositionAndRotationValue(out at, out Value rotv));
            Assert.Equal(("1mm", "45deg"), (at.X.ToString(), rotv.ToString()));
            // Setting doubles replaces the expressions; the rotation 0.5 comes back unchanged in
            // the same units as the pi/4 above.
            Assert.True(inst.SetPositionAndRotation(new PointData(3e-3, 4e-3), 0.5));
            inst.GetPositionAndRotation(out at, out rot);
            Assert.Equal((3e-3, 4e-3, 0.5), ((double)at.X, (double)at.Y, rot));

            Assert.True(inst.GetLayerRange(out ILayerReadOnly from, out ILayerReadOnly to));
            Assert.Equal(("TOP", "BOT"), (from.GetName(), to.GetName()));
            // The range may be reversed, after which from reads BOT.
            Assert.True(inst.SetLayerRange(bot, top));
            inst.GetLayerRange(out from, out _);
            Assert.Equal("BOT", from.GetName());
            Assert.Equal("TOP", inst.GetSolderBallLayer().GetName());
            // Clearing the solder ball layer leaves a null Layer handle rather than a null
            // reference, hence the cast before IsNull.
            Assert.True(inst.SetSolderBallLayer(null));
            Assert.True(((Layer)inst.GetSolderBallLayer()).IsNull());
            Assert.Equal(new[] { top.GetLayerId() }, inst.GetLayerMap().GetMappingsForward(0));

            // The hole override starts off. Turning it on with 0.1mm reads back 1e-4, and turning
            // it off reports false even though a size is passed.
            Assert.False(inst.GetHoleOverride(out _));
            Assert.True(inst.SetHoleOverride(true, new Value("0.1mm")));
            Assert.True(inst.GetHoleOverride(out double hole));
            Assert.Equal(1e-4, hole, 12);
            Assert.True(inst.SetHoleOverride(false, 2e-4));
            Assert.False(inst.GetHoleOverride(out _));
            Assert.False(inst.IsLayoutPin());
            Assert.True(inst.SetIsLayoutPin(true));
            Assert.True(inst.IsLayoutPin());
            Assert.True(inst.SetName("V2"));
            Assert.Equal("V2", inst.GetName());
            Assert.True(inst.GetPadstackInstanceTerminal().IsNull());
            Assert.Empty(inst.GetPinGroups());
            // A second instance outside the pin group and without a terminal serves as the
            // contrast for the checks below.
            var other = Via(t, top, bot, net, def, "V3");
            var group = PinGroup.Create(t.Layout, "G1", new List<PadstackInstance> { inst });
            Assert.True(inst.IsInPinGroup(group));
            Assert.False(other.IsInPinGroup(group));
            Assert.Equal(new[] { "G1" }, inst.GetPinGroups().Select(g => g.GetName()));
            // Creating a terminal on the instance makes GetPadstackInstanceTerminal return it,
            // while the other instance still has none.
            PadstackInstanceTerminal.Create(t.Layout, net, "T1", inst, top);
            Assert.Equal("T1", inst.GetPadstackInstanceTerminal().GetName());
            Assert.True(other.GetPadstackInstanceTerminal().IsNull());

            // Deleting V2 leaves only V3 in the layout.
            inst.Delete();
            Assert.Equal(new[] { "V3" }, t.Layout.PadstackInstances.Select(i => i.GetName()));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BackDrillTypeFollowsWhatWasSetOnThatSide(bool fromBottom)
        {
            using var t = new TestDb();
            var (top, bot, net) = Board(t);
            var inst = Via(t, top, bot, net, PadstackDef.Create(t.Db, "via"), "V1");
            // No back drill is set on either side at first.
            Assert.Equal(BackDrillType.NoDrill, inst.GetBackDrillType(fromBottom));

            // A layer drill on one side takes the far signal layer, TOP when drilling from the
            // bottom and BOT from the top. It leaves the other side at NoDrill, and the depth
            // getter returns false while a layer drill is set.
            Assert.True(inst.SetBackDrillParameters(fromBottom ? top : bot, new Value("0.3mm"), fromBottom));
            Assert.Equal(BackDrillType.LayerDrill, inst.GetBackDrillType(fromBottom));
            Assert.Equal(BackDrillType.NoDrill, inst.GetBackDrillType(!fromBottom));
            Assert.True(inst.GetBackDrillParametersLayer(out ILayerReadOnly layer, out double dia, fromBottom));
            Assert.Equal((fromBottom ? "TOP" : "BOT", 3e-4), (layer.GetName(), Math.Round(dia, 12)));
            Assert.False(inst.GetBackDrillParameters(out double _, out _, fromBottom));

            // Setting depth and diameter turns the same side into a depth drill, replacing the
            // layer drill, whose getter now returns false.
            Assert.True(inst.SetBackDrillParameters(new Value("0.1mm"), new Value("0.25mm"), fromBottom));
            Assert.Equal(BackDrillType.DepthDrill, inst.GetBackDrillType(fromBottom));
            Assert.False(inst.GetBackDrillParametersLayer(out _, out _, fromBottom));
            Assert.True(inst.GetBackDrillParametersValue(out Value depth, out Value diameter, fromBottom));
            Assert.Equal(("0.1mm", "0.25mm"), (depth.ToString(), diameter.ToString()));

            // A null layer clears the drill back to NoDrill; the cast picks the layer overload
            // over the Value one.
            Assert.True(inst.SetBackDrillParameters((ILayerReadOnly)null, 0, fromBottom));
            Assert.Equal(BackDrillType.NoDrill, inst.GetBackDrillType(fromBottom));
        }

        [Fact]
        public void InstancesRefuseForeignLayersTakenNamesAndMissingDefinitions()
        {
            using var t = new TestDb();
            var (top, bot, net) = Board(t);
            PadstackDef def = PadstackDef.Create(t.Db, "via");
            Via(t, top, bot, net, def, "V1");
            // A StackupLayer never added to the layout is refused, as are a null definition, the
            // name V1 already taken and a definition from another database.
            var stray = new StackupLayer("NOWHERE", LayerType.SignalLayer, 0, 0, "copper");
            Assert.Throws<EDBErrorException>(() => Via(t, stray, bot, net, def, "V2"));
            Assert.Throws<EDBErrorException>(() => Via(t, top, bot, net, null, "V3"));
            Assert.Throws<EDBErrorException>(() => Via(t, top, bot, net, def, "V1"));
            using var other = new TestDb();
            Assert.Throws<EDBErrorException>(() => Via(t, top, bot, net, PadstackDef.Create(other.Db, "via"), "V4"));
        }

        [Fact]
        public void PrimitivesBecomeInstancesOfTheirShape()
        {
            using var t = new TestDb();
            var (top, bot, net) = Board(t);
            // A 2 x 1 mm rectangle on TOP, a circle centred at (5, 5) mm with radius 0.5 mm on
            // BOT, and a right triangle with 2 mm legs on TOP.
            var rect = Rectangle.Create(t.Layout, "TOP", net, RectangleRepresentationType.LowerLeftUpperRight, 0, 0, 2e-3, 1e-3, 0, 0);
            var round = Polygon.Create(t.Layout, "BOT", net, new PolygonData(5e-3, 5e-3, 0.5e-3));
            var tri = Polygon.Create(t.Layout, "TOP", net, new PolygonData(new List<PointData> { new PointData(0, 0), new PointData(2e-3, 0), new PointData(0, 2e-3) }));
            var all = new List<Primitive> { rect, round, tri };

            // With the second argument true the new instances are layout pins. The primitives are
            // removed, and one instance per primitive joins the net in input order.
            Assert.True(t.Layout.ConvertPrimitivestoVias(all, true));
            Assert.Empty(t.Layout.Primitives);
            var insts = t.Layout.PadstackInstances.ToList();
            Assert.Equal(3, net.PadstackInstances.Count());
            Assert.All(insts, i => Assert.True(i.IsLayoutPin()));
            // Each instance sits at its primitive's bounding-box centre: (1, 0.5) mm for the
            // rectangle, (5, 5) mm for the circle and (1, 1) mm for the triangle. The triangle's
            // centroid would be at (2/3, 2/3) mm.
            var centres = insts.Select(i => { i.GetPositionAndRotation(out PointData at, out _); return (Math.Round((double)at.X, 12), Math.Round((double)at.Y, 12)); });
            Assert.Equal(new[] { (1e-3, 0.5e-3), (5e-3, 5e-3), (1e-3, 1e-3) }, centres);
            // The circle lay on BOT only, so its instance spans BOT to BOT.
            insts[1].GetLayerRange(out ILayerReadOnly from, out ILayerReadOnly to);
            Assert.Equal(("BOT", "BOT"), (from.GetName(), to.GetName()));

            var pads = insts.Select(i => i.GetPadstackDef().GetData()).ToList();
            // Each definition holds the primitive's shape. That is 2e-3 by 1e-3 for the rectangle
            // and a diameter of 2 * 0.5e-3 = 1e-3 for the circle. The triangle becomes a polygon
            // of area 0.5 * 2e-3 * 2e-3 = 2e-6.
            Assert.True(pads[0].GetPadParameters("TOP", PadType.RegularPad, out PadGeometryType g, out IList<double> p, out _, out _, out _));
            Assert.Equal((PadGeometryType.Rectangle, 2e-3, 1e-3), (g, p[0], p[1]));
            Assert.True(pads[1].GetPadParameters("BOT", PadType.RegularPad, out g, out p, out _, out _, out _));
            Assert.Equal((PadGeometryType.Circle, 1e-3), (g, Math.Round(p.Single(), 12)));
            Assert.True(pads[2].GetPolygonalPadParameters("TOP", PadType.RegularPad, out PolygonData outline, out _, out _, out _));
            Assert.Equal(2e-6, outline.Area(), 15);

            // Vias are no layout pins; what is gone or no rectangle/polygon converts nothing.
            var rect2 = Rectangle.Create(t.Layout, "BOT", net, RectangleRepresentationType.CenterWidthHeight, 0, 0, 2e-3, 1e-3, 0, 0);
            Assert.True(t.Layout.ConvertPrimitivestoVias(new List<Primitive> { rect2 }));
            var via = t.Layout.PadstackInstances.Last();
            Assert.False(via.IsLayoutPin());
            // The definition name is built from the rectangle's width and height, here 0.002 by
            // 0.001, and matches the first rectangle's definition.
            Assert.Equal("Rectangle_0.002x0.001", via.GetPadstackDef().GetName());
            // The same rectangle on another layer shares the definition, which gains that layer.
            Assert.Equal(3, t.Db.PadstackDefs.Count());
            Assert.Equal(new[] { "TOP", "BOT" }, via.GetPadstackDef().GetData().GetLayerNames());
            // The first primitives are already gone, so converting them again throws. An empty
            // list and null return false, and the instance count stays at 3 + 1 = 4.
            Assert.Throws<EDBErrorException>(() => t.Layout.ConvertPrimitivestoVias(all));
            Assert.False(t.Layout.ConvertPrimitivestoVias(new List<Primitive>()));
            Assert.False(t.Layout.ConvertPrimitivestoVias(null));
            Assert.Equal(4, t.Layout.PadstackInstances.Count());

            // Equal rectangles whose sizes differ by rounding noise share one definition, named from the plain sizes.
            var equal = new[] { 1.3, 2.7, 0.0 }.Select(x => (Primitive)Rectangle.Create(t.Layout, "TOP", net, RectangleRepresentationType.LowerLeftUpperRight, x * 1e-3, 1.1e-3, (x + 0.6) * 1e-3, 1.5e-3, 0, 0)).ToList();
            Assert.True(t.Layout.ConvertPrimitivestoVias(equal));
            Assert.Equal("Rectangle_0.0006x0.0004", t.Layout.PadstackInstances.Skip(4).Select(i => i.GetPadstackDef().GetName()).Distinct().Single());
        }
    }
}
