/*
 * Tests of layout terminals of each kind: edge, point, padstack instance, pin group, bundle and
 * terminal-instance terminals are created on a layout, read back through GetParameters or getters,
 * changed and looked up again. The helpers work together: Stackup hands a three-layer collection
 * to a layout and returns its signal layers as the layout holds them, Via places an instance of a
 * padstack definition shared per database, and Point creates a point terminal at (1 mm, 2 mm). The
 * tests check that a terminal comes back as its own class, that a padstack instance or pin group
 * refuses a second terminal and hands its link on when the terminal is moved, and how reference
 * terminals, reference layers, port properties, bundles and cell-instance terminals behave.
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
    public class TerminalTests
    {
        // The signal layers <prefix>TOP and <prefix>BOT (a dielectric between) on the layout.
        static (ILayerReadOnly top, ILayerReadOnly bot) Stackup(Layout layout, string prefix = "")
        {
            var lc = new LayerCollection();
            // Elevations abut: BOT 0-35 um, DIE 35-235 um, and TOP from 0.235 mm, the sum of the
            // two below.
            lc.AddLayerBottom(new StackupLayer(prefix + "TOP", LayerType.SignalLayer, new Value("35um"), new Value("0.235mm"), "copper"));
            lc.AddLayerBottom(new StackupLayer(prefix + "DIE", LayerType.DielectricLayer, new Value("0.2mm"), new Value("35um"), "FR4"));
            lc.AddLayerBottom(new StackupLayer(prefix + "BOT", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            Assert.True(layout.SetLayerCollection(lc));
            // The layers are taken from the layout's collection after hand-over, not from lc, so
            // terminals refer to layers the layout holds; a layer from outside is refused in the
            // point-terminal test.
            var layers = layout.GetLayerCollection().Layers(LayerTypeSet.SignalLayerSet).ToList();
            // Single throws unless exactly one signal layer has the name.
            return (layers.Single(l => l.GetName() == prefix + "TOP"), layers.Single(l => l.GetName() == prefix + "BOT"));
        }

        static PadstackInstance Via(TestDb t, ILayerReadOnly top, ILayerReadOnly bot, Net net, string name)
        {
            PadstackDef def = PadstackDef.FindByName(t.Db, "via");
            // FindByName gives a null object when the name is absent, so the definition is created
            // once per database and reused by every later via.
            if (def.IsNull()) def = PadstackDef.Create(t.Db, "via");
            // Each instance sits at the origin and spans from top to bot.
            return PadstackInstance.Create(t.Layout, net, name, def, new PointData(0, 0), new Value(0), top, bot, null, null);
        }

        static PointTerminal Point(TestDb t, Net net, string name, ILayerReadOnly layer, bool isRef = false)
            => PointTerminal.Create(t.Layout, net, name, new PointData(1e-3, 2e-3), layer, isRef);

        [Fact]
        public void EdgeTerminalTakesPrimitiveAndPadEdges()
        {
            using var t = new TestDb();
            var (top, bot) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1");
            // The rectangle runs from (0, 0) to (2 mm, 1 mm) on TOP, so (1 mm, 0) lies on its
            // lower edge.
            var rect = Rectangle.Create(t.Layout, "TOP", net, RectangleRepresentationType.LowerLeftUpperRight, 0, 0, 2e-3, 1e-3, 0, 0);
            PrimitiveEdge pe = PrimitiveEdge.Create(rect, new PointData(1e-3, 0));
            PadstackInstance via = Via(t, top, bot, net, "V1");
            // Two points on V1's pad at TOP; the polygon read back has Count 2.
            PadEdge pad = PadEdge.Create(via, top, new PolygonData(new List<PointData> { new PointData(0, 0), new PointData(1e-4, 0) }, false));

            // Edges come back in the order given and each as its concrete type.
            EdgeTerminal term = EdgeTerminal.Create(t.Layout, net, "E1", new List<Edge> { pe, pad });
            IList<Edge> edges = term.GetEdges();
            Assert.Equal(new[] { EdgeType.PrimitiveEdge, EdgeType.PadEdge }, edges.Select(e => e.GetEdgeType()));
            Assert.True(((PrimitiveEdge)edges[0]).GetParameters(out Primitive prim, out PointData mid));
            Assert.Equal(rect.GetId(), prim.GetId());
            Assert.Equal(new[] { 1e-3, 0 }, new[] { (double)mid.X, (double)mid.Y });
            Assert.True(((PadEdge)edges[1]).GetParameters(out PadstackInstance inst, out ILayerReadOnly layer, out PolygonData data));
            Assert.Equal("V1", inst.GetName());
            Assert.Equal("TOP", layer.GetName());
            Assert.Equal(2, data.Count);

            // SetEdges replaces the whole list, leaving only the pad edge.
            Assert.True(term.SetEdges(new List<Edge> { edges[1] }));
            Assert.Equal(new[] { EdgeType.PadEdge }, term.GetEdges().Select(e => e.GetEdgeType()));
            // A point inside the rectangle is on none of its edges; an edge terminal needs an edge.
            Assert.Throws<EDBErrorException>(() => PrimitiveEdge.Create(rect, new PointData(1e-3, 0.5e-3)));
            Assert.Throws<EDBErrorException>(() => EdgeTerminal.Create(t.Layout, net, "E2", new List<Edge>()));
        }

        [Fact]
        public void PointTerminalKeepsItsPointAndLayer()
        {
            using var t = new TestDb();
            var (top, bot) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1");
            PointTerminal p = Point(t, net, "P1", top);
            Assert.True(p.GetParameters(out PointData pt, out ILayerReadOnly layer));
            Assert.Equal(new[] { 1e-3, 2e-3 }, new[] { (double)pt.X, (double)pt.Y });
            Assert.Equal("TOP", layer.GetName());

            // px is added to the cell's variable server so the point can use it.
            t.Cell.GetVariableServer().AddVariable("px", new Value("3mm"));
            // The coordinate px*2 evaluates to 6 mm, and the layer moves to BOT in the same call.
            Assert.True(p.SetParameters(new PointData(new Value("px*2"), new Value(0)), bot));
            Assert.True(p.GetParameters(out pt, out layer));
            Assert.Equal(6e-3, (double)pt.X, 12);
            Assert.Equal("BOT", layer.GetName());
            // The net's terminal list also yields the concrete class.
            Assert.IsType<PointTerminal>(net.Terminals.Single());
            // The layout has no layer of another layout's stackup.
            Assert.Throws<EDBErrorException>(() => p.SetParameters(pt, new StackupLayer("ELSEWHERE", LayerType.SignalLayer, new Value(0), new Value(0), "copper")));
        }

        [Fact]
        public void PadstackInstanceTerminalIsTheInstancesTerminal()
        {
            using var t = new TestDb();
            var (top, bot) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1");
            PadstackInstance v1 = Via(t, top, bot, net, "V1"), v2 = Via(t, top, bot, net, "V2");
            // The link is seen from the instance side: v1 reports T1 and v2 has none.
            var term = PadstackInstanceTerminal.Create(t.Layout, net, "T1", v1, bot);
            Assert.Equal("T1", v1.GetPadstackInstanceTerminal().GetName());
            Assert.True(v2.GetPadstackInstanceTerminal().IsNull());
            Assert.True(term.GetParameters(out PadstackInstance inst, out ILayerReadOnly layer));
            Assert.Equal(("V1", "BOT"), (inst.GetName(), layer.GetName()));

            // Moving the terminal to v2 on TOP takes the link away from v1.
            Assert.True(term.SetParameters(v2, top));
            Assert.Equal("T1", v2.GetPadstackInstanceTerminal().GetName());
            Assert.True(v1.GetPadstackInstanceTerminal().IsNull());
            // One terminal per instance.
            Assert.Throws<EDBErrorException>(() => PadstackInstanceTerminal.Create(t.Layout, net, "T2", v2, top));
        }

        [Fact]
        public void PinGroupTerminalIsThePinGroupsTerminal()
        {
            using var t = new TestDb();
            var (top, bot) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1");
            // PG holds two vias; other is empty yet can still carry a terminal.
            var pg = PinGroup.Create(t.Layout, "PG", new List<PadstackInstance> { Via(t, top, bot, net, "V1"), Via(t, top, bot, net, "V2") });
            var other = PinGroup.Create(t.Layout, "other", new List<PadstackInstance>());
            var term = PinGroupTerminal.Create(t.Layout, net, "G1", pg);
            Assert.Equal("PG", term.GetPinGroup().GetName());
            Assert.Equal("G1", pg.GetPinGroupTerminal().GetName());
            // The pin group terminal's layer is set separately from its pin group.
            Assert.True(term.SetLayer(bot));
            Assert.Equal("BOT", term.GetLayer().GetName());

            // SetPinGroup moves the link as SetParameters does for padstack instances, and a
            // second terminal on other then throws.
            Assert.True(term.SetPinGroup(other));
            Assert.Equal("G1", other.GetPinGroupTerminal().GetName());
            Assert.True(pg.GetPinGroupTerminal().IsNull());
            Assert.Throws<EDBErrorException>(() => PinGroupTerminal.Create(t.Layout, net, "G2", other));
        }

        [Theory]
        [InlineData(TerminalType.EdgeTerminal, typeof(EdgeTerminal))]
        [InlineData(TerminalType.PointTerminal, typeof(PointTerminal))]
        [InlineData(TerminalType.PadstackInstanceTerminal, typeof(PadstackInstanceTerminal))]
        [InlineData(TerminalType.PinGroupTerminal, typeof(PinGroupTerminal))]
        [InlineData(TerminalType.BundleTerminal, typeof(BundleTerminal))]
        public void ListsAndFindsEachKindAsItsOwnClass(TerminalType kind, Type cls)
        {
            using var t = new TestDb();
            var (top, bot) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1");
            // Each case builds a terminal named X; the rectangle is 1 m square and (0, 0.5) lies
            // on its left edge.
            Terminal made = kind switch
            {
                TerminalType.EdgeTerminal => EdgeTerminal.Create(t.Layout, net, "X", new List<Edge> {
                    PrimitiveEdge.Create(Rectangle.Create(t.Layout, "TOP", net, RectangleRepresentationType.LowerLeftUpperRight, 0, 0, 1, 1, 0, 0), new PointData(0, 0.5)) }),
                TerminalType.PointTerminal => Point(t, net, "X", top),
                TerminalType.PadstackInstanceTerminal => PadstackInstanceTerminal.Create(t.Layout, net, "X", Via(t, top, bot, null, "V1"), top),
                TerminalType.PinGroupTerminal => PinGroupTerminal.Create(t.Layout, net, "X", PinGroup.Create(t.Layout, "PG", new List<PadstackInstance>())),
                _ => BundleTerminal.Create(new List<Terminal> { Point(t, net, "A", top), Point(t, net, "B", top) }),
            };
            // BundleTerminal.Create takes no name, so the bundle is named X afterwards.
            if (kind == TerminalType.BundleTerminal) Assert.True(made.SetName("X"));
            // FindByName, the layout's Terminals list and GetTerminalType agree on the concrete
            // class; a missing name gives a null object.
            Terminal found = Terminal.FindByName(t.Layout, "X");
            Assert.IsType(cls, found);
            Assert.Equal(kind, found.GetTerminalType());
            Assert.IsType(cls, t.Layout.Terminals.Single(x => x.GetName() == "X"));
            Assert.Equal(LayoutObjType.Terminal, found.GetObjType());
            Assert.True(Terminal.FindByName(t.Layout, "none").IsNull());
        }

        [Fact]
        public void PropertiesAreSetAndReadBack()
        {
            using var t = new TestDb();
            var (top, _) = Stackup(t.Layout);
            Terminal p = Point(t, Net.Create(t.Layout, "N1"), "P1", top);
            // P2 has no net and only occupies the name that the rename below must not take.
            Point(t, null, "P2", top);
            // A new point terminal starts as a port boundary with 50 ohm impedance.
            Assert.Equal(BoundaryType.PortBoundary, p.GetBoundaryType());
            Assert.Equal(50, p.GetImpedance().ToDouble());

            Assert.True(p.SetName("Port1"));
            Assert.Equal("Port1", p.GetName());
            Assert.Throws<EDBErrorException>(() => p.SetName("P2"));
            Assert.True(p.SetBoundaryType(BoundaryType.kVoltageSource));
            Assert.Equal(BoundaryType.kVoltageSource, p.GetBoundaryType());
            t.Cell.GetVariableServer().AddVariable("z", new Value("25ohm"));
            // Impedance can be an expression: 2*z with z = 25 ohm reads back as 50.
            Assert.True(p.SetImpedance(new Value("2*z")));
            Assert.Equal(50, p.GetImpedance().ToDouble(), 9);
            Assert.True(p.SetSourceAmplitude(new Value("3V")));
            Assert.True(p.SetSourcePhase(new Value("90deg")));
            Assert.Equal(3, p.GetSourceAmplitude().ToDouble());
            // The phase keeps its text with the unit rather than only a number.
            Assert.Equal("90deg", p.GetSourcePhase().ToString());
            Assert.True(p.SetTerminalToGround(SourceTermToGround.kPositive));
            Assert.Equal(SourceTermToGround.kPositive, p.GetTerminalToGround());
            Assert.True(p.SetHfssPIType(HfssPIType.kPILumped));
            Assert.Equal(HfssPIType.kPILumped, p.GetHfssPIType());
            Assert.True(p.SetModel("ibis:A"));
            Assert.Equal("ibis:A", p.GetModel());

            // Default RLC parameters are parallel.
            Assert.True(p.GetRlcBoundaryParameters().IsParallel);
            // Arguments in order are R, R enabled, L, L enabled, C, C enabled and parallel, as the
            // read-back tuple shows.
            Assert.True(p.SetRlcBoundaryParameters(new Rlc(new Value(10), true, new Value("1nH"), false, new Value("2pF"), true, false)));
            Rlc rlc = p.GetRlcBoundaryParameters();
            Assert.Equal((10.0, true, 1e-9, false, 2e-12, true, false), (rlc.R.ToDouble(), rlc.REnabled, rlc.L.ToDouble(), rlc.LEnabled, rlc.C.ToDouble(), rlc.CEnabled, rlc.IsParallel));

            // Arguments in order: excitation magnitude, phase, de-embed flag, de-embed length,
            // renormalise flag, renormalisation impedance and de-embed gap flag.
            Assert.True(p.SetPortPostProcessingProp(new PortPostProcessingProp(new Value(2), new Value(30), true, new Value("1mm"), false, new Value(75), true)));
            var pp = p.GetPortPostProcessingProp();
            Assert.Equal((2.0, 30.0, true, 1e-3, false, 75.0, true), (pp.ExcitationVoltageMag.ToDouble(), pp.ExcitationVoltagePhase.ToDouble(), pp.DoDeembed,
                pp.DeembedLength.ToDouble(), pp.DoRenormalize, pp.RenormalizionZ0.ToDouble(), pp.DoDeembedGapL));

            Assert.True(p.SetProductSolverOption(ProductId.SIWave, "siw", "a=1"));
            Assert.True(p.SetProductSolverOption(ProductId.SIWave, "dcir", "b=2"));
            Assert.True(p.SetProductSolverOption(ProductId.Designer, "hfss", "c"));
            Assert.Equal("a=1", p.GetProductSolverOption(ProductId.SIWave, "siw"));
            // Options are kept per product: the Designer entry is not among the SIWave names,
            // which come back as dcir then siw although siw was set first.
            Assert.Equal(new[] { "dcir", "siw" }, p.GetProductSolverNames(ProductId.SIWave));

            // The three flags are set together; circuit port is then set back to false on its own.
            Assert.True(p.SetIsAutoPort(true) && p.SetIsCircuitPort(true) && p.SetUseReferenceFromHierarchy(true));
            Assert.True(p.GetIsAutoPort() && p.GetIsCircuitPort() && p.GetUseReferenceFromHierarchy());
            Assert.True(p.SetIsCircuitPort(false));
            Assert.False(p.GetIsCircuitPort());
        }

        [Fact]
        public void ReferencesOfATerminal()
        {
            using var t = new TestDb();
            var (top, bot) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1"), gnd = Net.Create(t.Layout, "GND");
            // R is created as a reference terminal through the isRef flag; N is not.
            Terminal port = Point(t, net, "P1", top), neg = Point(t, gnd, "N", bot), r = Point(t, gnd, "R", bot, isRef: true);
            Assert.True(port.GetReferenceTerminal().IsNull());
            Assert.True(r.IsReferenceTerminal());
            Assert.False(neg.IsReferenceTerminal());
            // Before anything refers to it, N counts as an interface terminal.
            Assert.True(neg.IsInterfaceTerminal());

            Assert.True(port.SetReferenceTerminal(neg));
            Assert.IsType<PointTerminal>(port.GetReferenceTerminal());
            Assert.Equal("N", port.GetReferenceTerminal().GetName());
            // A terminal that another refers to is a reference terminal, and so no interface terminal.
            Assert.True(neg.IsReferenceTerminal());
            Assert.False(neg.IsInterfaceTerminal());
            Assert.True(port.IsInterfaceTerminal());
            // Switching the port to a PEC boundary removes it from the interface terminals.
            Assert.True(port.SetBoundaryType(BoundaryType.PecBoundary));
            Assert.False(port.IsInterfaceTerminal());
            // A terminal cannot be its own reference.
            Assert.Throws<EDBErrorException>(() => port.SetReferenceTerminal(port));

            Assert.True(port.GetReferenceLayer().IsNull());
            Assert.True(port.SetReferenceLayer(bot));
            Assert.Equal("BOT", port.GetReferenceLayer().GetName());
            // By name with a null or empty path the layer is sought in the terminal's own layout;
            // an unknown name throws.
            Assert.True(port.SetReferenceLayer("TOP", null));
            Assert.Equal("TOP", port.GetReferenceLayer().GetName());
            Assert.Throws<EDBErrorException>(() => port.SetReferenceLayer("MISSING", new List<string>()));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PortReferenceTerminalsAreConnectedWhenTheyAreOnNets(bool refOnNet)
        {
            using var t = new TestDb();
            var (top, bot) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1"), gnd = Net.Create(t.Layout, "GND");
            Terminal p1 = Point(t, net, "P1", top), p2 = Point(t, net, "P2", top);
            // Only R1's net depends on the case; R2 is always on GND.
            Assert.True(p1.SetReferenceTerminal(Point(t, refOnNet ? gnd : null, "R1", bot)));
            Assert.True(p2.SetReferenceTerminal(Point(t, gnd, "R2", bot)));
            // A source is no port; a port without a reference terminal is not checked.
            Terminal src = Point(t, net, "S", top);
            Assert.True(src.SetBoundaryType(BoundaryType.kCurrentSource));
            Assert.True(src.SetReferenceTerminal(Point(t, null, "R3", bot)));
            Point(t, net, "P3", top);

            // The list starts with a stale entry to show that the call clears it before filling in
            // the failing ports.
            IList<string> bad = new List<string> { "stale" };
            // With R1 on no net the call returns false and lists P1 alone; S is a current source
            // and P3 has no reference, so neither is listed even though R3 has no net.
            Assert.Equal(refOnNet, t.Layout.ArePortReferenceTerminalsConnected(ref bad));
            Assert.Equal(refOnNet ? new string[0] : new[] { "P1" }, bad);
        }

        [Fact]
        public void BundleGroupsTerminalsUntilUngrouped()
        {
            using var t = new TestDb();
            var (top, _) = Stackup(t.Layout);
            Net net = Net.Create(t.Layout, "N1");
            Terminal a = Point(t, net, "A", top), b = Point(t, net, "B", top);
            // Members come back in the order given, B before A, each as its own class, and each
            // member links back to the bundle.
            BundleTerminal bundle = BundleTerminal.Create(new List<Terminal> { b, a });
            Assert.Equal(new[] { "B", "A" }, bundle.GetTerminals().Select(x => x.GetName()));
            Assert.IsType<PointTerminal>(bundle.GetTerminals()[0]);
            Assert.Equal(bundle.GetId(), a.GetBundleTerminal().GetId());
            // a already belongs to a bundle, so a new bundle with it throws; after Ungroup the
            // same single-member bundle is accepted.
            Assert.Throws<EDBErrorException>(() => BundleTerminal.Create(new List<Terminal> { a }));

            Assert.True(bundle.Ungroup());
            Assert.True(a.GetBundleTerminal().IsNull());
            // After ungrouping the layout lists just A and B, in creation order.
            Assert.Equal(new[] { "A", "B" }, t.Layout.Terminals.Select(x => x.GetName()));
            Assert.Equal("A", BundleTerminal.Create(new List<Terminal> { a }).GetTerminals().Single().GetName());
        }

        [Fact]
        public void TerminalInstancesOfACellInstance()
        {
            using var t = new TestDb();
            // The main layout gets TOP, DIE and BOT while sub gets STOP, SDIE and SBOT, so STOP
            // exists only in sub's layout, which the reference-layer checks at the end rely on.
            Stackup(t.Layout);
            Cell sub = Cell.Create(t.Db, CellType.CircuitCell, "sub");
            var (subTop, _) = Stackup(sub.GetLayout(), "S");
            // D1, a point terminal without a net, and D2, a pin group terminal on net S1, are the
            // definition terminals in sub's layout.
            PointTerminal.Create(sub.GetLayout(), null, "D1", new PointData(0, 0), subTop);
            PinGroupTerminal.Create(sub.GetLayout(), Net.Create(sub.GetLayout(), "S1"), "D2", PinGroup.Create(sub.GetLayout(), "PG", new List<PadstackInstance>()));
            Net net = Net.Create(t.Layout, "N1");
            // U1 places sub's layout inside the main layout.
            CellInstance u1 = CellInstance.Create(t.Layout, "U1", sub.GetLayout());

            // A terminal instance is made from the name of a definition terminal within the cell
            // instance.
            TerminalInstance ti = TerminalInstance.Create(t.Layout, net, u1, "D1");
            Assert.Equal("U1", ti.GetOwningCellInstance().GetName());
            Assert.IsType<PointTerminal>(ti.GetDefinitionTerminal());
            Assert.Equal("D1", ti.GetDefinitionTerminalName());
            // Each definition terminal comes back as its own class.
            TerminalInstance ti2 = TerminalInstance.Create(t.Layout, Net.Create(t.Layout, "N2"), u1, "D2");
            Assert.IsType<PinGroupTerminal>(ti2.GetDefinitionTerminal());
            // U1 lists both terminal instances in creation order, while N1 holds only ti.
            Assert.Equal(new[] { ti.GetId(), ti2.GetId() }, u1.TerminalInstances.Select(x => x.GetId()));
            Assert.Equal(ti.GetId(), net.TerminalInstances.Single().GetId());
            // An unknown definition name throws, and so does a second instance of D1 on U1.
            Assert.Throws<EDBErrorException>(() => TerminalInstance.Create(t.Layout, net, u1, "D9"));
            Assert.Throws<EDBErrorException>(() => TerminalInstance.Create(t.Layout, net, u1, "D1"));

            // The terminal wraps ti, and SetTerminalInstance switches it to ti2.
            var tt = TerminalInstanceTerminal.Create(t.Layout, net, "TI1", ti);
            Assert.Equal(ti.GetId(), tt.GetTerminalInstance().GetId());
            Assert.True(tt.SetTerminalInstance(ti2));
            Assert.Equal(ti2.GetId(), tt.GetTerminalInstance().GetId());
            Assert.IsType<TerminalInstanceTerminal>(Terminal.FindByName(t.Layout, "TI1"));

            // The reference layer by name, in the layout that the cell instance U1 leads to.
            Assert.True(tt.SetReferenceLayer("STOP", new List<string> { "U1" }));
            Assert.Equal("STOP", tt.GetReferenceLayer().GetName());
            // With an empty path the name is sought in the main layout, which has no STOP; an
            // unknown instance name in the path also throws.
            Assert.Throws<EDBErrorException>(() => tt.SetReferenceLayer("STOP", new List<string>()));
            Assert.Throws<EDBErrorException>(() => tt.SetReferenceLayer("STOP", new List<string> { "U9" }));
        }
    }
}
