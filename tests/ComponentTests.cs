/*
 * Exercises the component model of the layout database: component definitions and their numbered
 * pins, components built from a definition, general groups and pin groups. The static helpers give
 * the tests a common setup. Board installs a three-layer stackup and returns its two signal layers
 * with a net and a padstack definition. Pin places a padstack instance on that board, and Def
 * creates a definition with its own footprint cell. Each test opens its own TestDb in a using
 * declaration, so its database lasts only for that test. The assertions check both the boolean
 * results of calls and the EDBErrorException raised for refused input.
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
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class ComponentTests
    {
        // A layout with the signal layers TOP and BOT, the net N1 and the padstack definition "pad".
        static (ILayerReadOnly top, ILayerReadOnly bot, Net net, PadstackDef def) Board(TestDb t)
        {
            // AddLayerBottom appends below the layers already added, so the call order gives TOP,
            // then DIE, then BOT. The second Value of each layer equals the summed thickness of
            // the layers under it: BOT 0, DIE 35um, TOP 0.2mm + 35um = 0.235mm.
            var lc = new LayerCollection();
            lc.AddLayerBottom(new StackupLayer("TOP", LayerType.SignalLayer, new Value("35um"), new Value("0.235mm"), "copper"));
            lc.AddLayerBottom(new StackupLayer("DIE", LayerType.DielectricLayer, new Value("0.2mm"), new Value("35um"), "FR4"));
            lc.AddLayerBottom(new StackupLayer("BOT", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            Assert.True(t.Layout.SetLayerCollection(lc));
            // Only signal layers are kept, so the name lookups below pick from TOP and BOT alone.
            // Single throws if a name matches no layer or more than one.
            var layers = t.Layout.GetLayerCollection().Layers(LayerTypeSet.SignalLayerSet).ToList();
            return (layers.Single(l => l.GetName() == "TOP"), layers.Single(l => l.GetName() == "BOT"),
                Net.Create(t.Layout, "N1"), PadstackDef.Create(t.Db, "pad"));
        }

        /// <summary>
        /// The instance sits at the origin with rotation 0, and TOP is both its start and stop
        /// layer. It is marked as a layout pin unless told otherwise, which matters because a
        /// component counts only its layout pins.
        /// </summary>
        static PadstackInstance Pin(TestDb t, (ILayerReadOnly top, ILayerReadOnly bot, Net net, PadstackDef def) b, string name, bool layoutPin = true)
        {
            var inst = PadstackInstance.Create(t.Layout, b.net, name, b.def, new PointData(0, 0), new Value(0), b.top, b.top, null, null);
            // The setter's result is asserted so that a refused flag fails the test here rather
            // than in a later pin count.
            Assert.True(inst.SetIsLayoutPin(layoutPin));
            return inst;
        }

        /// <summary>
        /// Compares connectables by id rather than by reference, for the group, component and pin
        /// group lookups below. Definitions and pins are compared with IsSameAs instead.
        /// </summary>
        static bool Same(Connectable a, Connectable b) => a.GetId() == b.GetId();

        /// <summary>
        /// Each definition gets a footprint cell named "fp_" plus its name, so two definitions with
        /// different names never clash on the cell name. The default name R0402 is what
        /// Component.Create looks up in later tests.
        /// </summary>
        static ComponentDef Def(TestDb t, string name = "R0402") =>
            ComponentDef.Create(t.Db, name, Cell.Create(t.Db, CellType.FootprintCell, "fp_" + name));

        [Fact]
        public void DefinitionsAreCreatedFoundRenamedAndDeleted()
        {
            using var t = new TestDb();
            var fp = Cell.Create(t.Db, CellType.FootprintCell, "fp0402");
            var res = ComponentDef.Create(t.Db, "RES", fp);
            // A definition may be created without a footprint cell. GetFootprintCell then returns
            // an object whose IsNull is true, not a null reference.
            var cap = ComponentDef.Create(t.Db, "CAP", null);
            Assert.Equal("RES", res.GetName());
            Assert.Equal("RES", res.GetEDBName());
            Assert.Equal("fp0402", res.GetFootprintCell().GetName());
            Assert.True(cap.GetFootprintCell().IsNull());
            Assert.True(ComponentDef.FindByName(t.Db, "RES").IsSameAs(res));
            Assert.False(res.IsSameAs(cap));
            // ComponentDefs lists definitions in creation order.
            Assert.Equal(new[] { "RES", "CAP" }, t.Db.ComponentDefs.Select(d => d.GetName()));
            // A duplicate definition name throws, even with a different footprint cell.
            Assert.Throws<EDBErrorException>(() => ComponentDef.Create(t.Db, "CAP", fp));

            Assert.True(res.SetName("R"));
            // After the rename, the old name no longer finds anything.
            Assert.True(ComponentDef.FindByName(t.Db, "RES").IsNull());
            // Renaming onto a name already taken throws rather than returning false.
            Assert.Throws<EDBErrorException>(() => res.SetName("CAP"));

            // The definition's variables fall back to the database's.
            Assert.True(t.Db.GetVariableServer().AddVariable("$w", new Value("2mm")));
            VariableServer vs = res.GetVariableServer();
            // With $w = 2mm on the database's server, "$w*3" evaluates to 6mm, which is the 6e-3
            // checked below.
            Assert.True(vs.AddVariable("len", new Value("$w*3")));
            Assert.True(vs.GetVariableValue("len", out Value len));
            Assert.Equal(6e-3, new Value("len", vs).ToDouble(), 12);
            // The variable stays on the definition's own server and is not added to the
            // database's.
            Assert.False(t.Db.GetVariableServer().GetAllVariableNames().Contains("len"));

            Assert.True(res.SetProductProperty(ProductId.Designer, 7, "ohm"));
            Assert.True(res.GetProductProperty(ProductId.Designer, 7, out string unit));
            Assert.Equal("ohm", unit);
            Assert.Equal(new[] { 7 }, res.GetProductPropertyIds(ProductId.Designer));
            // Product properties are kept per definition, so id 7 set on res is not seen on cap.
            Assert.False(cap.GetProductProperty(ProductId.Designer, 7, out _));

            Assert.True(cap.Delete());
            // Deleting an already deleted definition returns false without throwing.
            Assert.False(cap.Delete());
            Assert.Equal(new[] { "R" }, t.Db.ComponentDefs.Select(d => d.GetName()));
        }

        [Fact]
        public void DefinitionPinsAreNumberedInTheirOrder()
        {
            using var t = new TestDb();
            var def = Def(t);
            var p1 = ComponentDefPin.Create(def, "A");
            var p2 = ComponentDefPin.Create(def, "B");
            var p3 = ComponentDefPin.Create(def, "C");
            // A second pin with an existing name in the same definition throws.
            Assert.Throws<EDBErrorException>(() => ComponentDefPin.Create(def, "B"));
            Assert.True(ComponentDefPin.FindByName(def, "B").IsSameAs(p2));
            Assert.True(p2.GetComponentDef().IsSameAs(def));
            // Pins are numbered from 1 in the order they were created.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { p1, p2, p3 }.Select(p => p.GetNumber()));
            Assert.True(p3.SetName("K"));
            Assert.Throws<EDBErrorException>(() => p3.SetName("A"));

            // ReorderPins renumbers the pins by their position in the list, so p3 moves from 3 to
            // 1.
            Assert.True(def.ReorderPins(new List<ComponentDefPin> { p3, p1, p2 }));
            Assert.Equal(new[] { "K", "A", "B" }, def.ComponentDefPins.Select(p => p.GetName()));
            Assert.Equal(1, p3.GetNumber());
            // The order may also be given as a list of object.
            Assert.True(def.ReorderPins(new List<object> { p1, p2, p3 }));
            Assert.Equal(new[] { "A", "B", "K" }, def.ComponentDefPins.Select(p => p.GetName()));

            // A new order must hold every pin of the definition once.
            Assert.Throws<EDBErrorException>(() => def.ReorderPins(new List<ComponentDefPin> { p2, p1 }));
            // A pin listed twice is refused, as a missing pin is above.
            Assert.Throws<EDBErrorException>(() => def.ReorderPins(new List<ComponentDefPin> { p1, p1, p2 }));
            var other = ComponentDefPin.Create(Def(t, "OTHER"), "X");
            // A pin of another definition is refused even though the count of three matches.
            Assert.Throws<EDBErrorException>(() => def.ReorderPins(new List<ComponentDefPin> { p1, p2, other }));

            Assert.True(def.RemovePin(p1));
            // RemovePin leaves the removed pin's handle null.
            Assert.True(p1.IsNull());
            // The remaining pins are renumbered: p2 was 2 after the last reorder and becomes 1.
            Assert.Equal(1, p2.GetNumber());
            Assert.Equal(new[] { "B", "K" }, def.ComponentDefPins.Select(p => p.GetName()));
        }

        [Fact]
        public void ComponentsAreMadeFromTheirDefinitionAndCountTheirLayoutPins()
        {
            using var t = new TestDb();
            var b = Board(t);
            var def = Def(t);
            // Components name their definition by string, so U1 below is created from the
            // definition's GetName.
            var r1 = Component.Create(t.Layout, "R1", "R0402");
            var r2 = Component.Create(t.Layout, "R2", "R0402");
            Component.Create(t.Layout, "U1", Def(t, "SOIC8").GetName());
            // An unknown definition name throws, as does a second component named R1.
            Assert.Throws<EDBErrorException>(() => Component.Create(t.Layout, "R3", "NOSUCH"));
            Assert.Throws<EDBErrorException>(() => Component.Create(t.Layout, "R1", "R0402"));
            Assert.True(Same(Component.FindByName(t.Layout, "R2"), r2));
            Assert.Equal(new[] { "R1", "R2" }, Component.FindByComponentDef(t.Layout, "R0402").Select(c => c.GetName()));
            // An unknown definition name yields an empty result here rather than an exception.
            Assert.Empty(Component.FindByComponentDef(t.Layout, "NOSUCH"));

            // A new component starts with type Other.
            Assert.Equal(ComponentType.Other, r1.GetComponentType());
            Assert.True(r1.SetComponentType(ComponentType.Resistor));
            Assert.Equal(ComponentType.Resistor, r1.GetComponentType());
            // An integer outside the ComponentType values is refused with an exception.
            Assert.Throws<EDBErrorException>(() => r1.SetComponentType((ComponentType)42));

            var pin1 = Pin(t, b, "R1.1");
            var pin2 = Pin(t, b, "R1.2");
            // V1 is not a layout pin, so of the three members only R1.1 and R1.2 are counted: 2.
            var via = Pin(t, b, "V1", layoutPin: false);
            foreach (var m in new[] { pin1, pin2, via })
                Assert.True(r1.AddMember(m));
            Assert.Equal(2, r1.GetNumberOfPins());
            Assert.Equal(0, r2.GetNumberOfPins());
            Assert.True(Same(pin1.GetComponent(), r1));
            // A pin that was never added to a component has a null component.
            Assert.True(Pin(t, b, "free").GetComponent().IsNull());

            var groups = t.Layout.Groups.ToList();
            // Components appear in the layout's Groups in creation order, and each is a Component
            // instance, so components are groups.
            Assert.Equal(new[] { "R1", "R2", "U1" }, groups.Select(g => g.GetName()));
            Assert.All(groups, g => Assert.IsType<Component>(g));
        }

        [Fact]
        public void ComponentsArePlaced()
        {
            using var t = new TestDb();
            var b = Board(t);
            var def = Def(t);
            var r1 = Component.Create(t.Layout, "R1", "R0402");
            // The component's definition is the one named at creation. A plain group has none.
            Assert.True(r1.GetComponentDef().IsSameAs(def));
            Assert.True(Group.Create(t.Layout, "plain").GetComponentDef().IsNull());

            var id = r1.GetTransform();
            // Without a set transform, the scale is 1.
            Assert.Equal(1.0, id.Scale.ToDouble());
            // The arguments map, as the check below shows, to scale 2, rotation π/2 in radians,
            // mirror on, x offset 1e-3 and y offset 2e-3.
            Assert.True(r1.SetTransform(new Transform(2, Math.PI / 2, true, 1e-3, 2e-3)));
            var tr = r1.GetTransform();
            Assert.Equal(new[] { 2, Math.PI / 2, 1e-3, 2e-3 }, new[] { tr.Scale, tr.Rotation, tr.XOffset, tr.YOffset }.Select(v => v.ToDouble()));
            Assert.True(tr.Mirror);
            // GetLocation reports the transform's x and y offsets.
            Assert.True(r1.GetLocation(out double x, out double y));
            Assert.Equal((1e-3, 2e-3), (x, y));
            // SetLocation rewrites the offsets, so the y offset becomes 6e-3.
            Assert.True(r1.SetLocation(5e-3, 6e-3));
            Assert.Equal(6e-3, r1.GetTransform().YOffset.ToDouble());

            // A parametric transform keeps its text and evaluates in the cell's variables.
            Assert.True(t.Cell.GetVariableServer().AddVariable("px", new Value("3mm")));
            Assert.True(r1.SetTransform(new Transform(new Value(1), new Value("90deg"), false, new Value("px+1mm"), new Value(0))));
            // GetTransformValue keeps the expression text, while GetTransform evaluates it: px =
            // 3mm plus 1mm gives 4e-3, and 90deg gives π/2.
            Assert.Equal("px+1mm", r1.GetTransformValue().XOffset.ToString());
            Assert.Equal(4e-3, r1.GetTransform().XOffset.ToDouble(), 12);
            Assert.Equal(Math.PI / 2, r1.GetTransform().Rotation.ToDouble(), 12);

            Assert.True(r1.SetName("R10"));
            Assert.Equal("R10", r1.GetName());
            Group.Create(t.Layout, "G");
            // Components and plain groups share one set of names, so renaming R10 to the group
            // name G throws.
            Assert.Throws<EDBErrorException>(() => r1.SetName("G"));

            // With no placement layer set, the result is null. The cast to Layer gives access to
            // IsNull.
            Assert.True(((Layer)r1.GetPlacementLayer()).IsNull());
            Assert.True(r1.SetPlacementLayer(b.bot));
            Assert.Equal("BOT", r1.GetPlacementLayer().GetName());
            // A layer that is not in the layout's layer collection is refused with an exception.
            Assert.Throws<EDBErrorException>(() => r1.SetPlacementLayer(new Layer("ELSEWHERE", LayerType.SignalLayer)));

            Assert.False(r1.GetSolveIndependentPreference());
            Assert.True(r1.SetSolveIndependentPreference(true));
            Assert.True(r1.GetSolveIndependentPreference());

            // The override keeps its text "px*2" and evaluates in the cell's variables: 2 × 3mm =
            // 6e-3.
            Assert.True(r1.SetParameterOverride("w", new Value("px*2")));
            Assert.Equal("px*2", r1.GetParameterOverride("w").ToString());
            Assert.Equal(6e-3, r1.GetParameterOverride("w").ToDouble(), 12);
            // Reading an override that was never set throws instead of returning a null value.
            Assert.Throws<EDBErrorException>(() => r1.GetParameterOverride("h"));
        }

        [Fact]
        public void GroupsHoldConnectables()
        {
            using var t = new TestDb();
            var b = Board(t);
            var g = Group.Create(t.Layout, "G");
            var inner = Group.Create(t.Layout, "inner");
            Assert.Throws<EDBErrorException>(() => Group.Create(t.Layout, "G"));
            Assert.True(Same(Group.FindByName(t.Layout, "inner"), inner));
            var pin = Pin(t, b, "P1");
            // A pin group may start empty.
            var pg = PinGroup.Create(t.Layout, "PG", new List<PadstackInstance>());

            Assert.True(g.AddMember(pin));
            // A pin group joins a group through its own SetGroup rather than through AddMember.
            Assert.True(pg.SetGroup(g));
            Assert.True(g.AddMember(inner));
            // The members are sorted by type name because the check is about which members are
            // present, not their order.
            Assert.Equal(new[] { typeof(Group), typeof(PadstackInstance), typeof(PinGroup) },
                g.LayoutObjs.Select(m => m.GetType()).OrderBy(ty => ty.Name));
            Assert.True(Same(pin.GetGroup(), g));
            // Group membership does not make a group the pin's component.
            Assert.True(pin.GetComponent().IsNull());
            Assert.True(Pin(t, b, "P2").GetGroup().IsNull());

            // A group cannot end up inside itself.
            Assert.Throws<EDBErrorException>(() => inner.AddMember(g));
            Assert.Throws<EDBErrorException>(() => g.AddMember(g));

            // A member is in one group at most.
            Assert.True(inner.AddMember(pin));
            Assert.True(Same(pin.GetGroup(), inner));
            Assert.False(g.RemoveMember(pin));
            Assert.True(inner.RemoveMember(pin));
            // Once removed, the pin belongs to no group.
            Assert.True(pin.GetGroup().IsNull());
        }

        /// <summary>
        /// The test runs once with non-recursive ungrouping and once with recursive ungrouping.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void UngroupFreesTheMembers(bool recursive)
        {
            using var t = new TestDb();
            var b = Board(t);
            var outer = Group.Create(t.Layout, "outer");
            var inner = Group.Create(t.Layout, "inner");
            var p1 = Pin(t, b, "P1");
            var p2 = Pin(t, b, "P2");
            Assert.True(outer.AddMember(p1));
            Assert.True(outer.AddMember(inner));
            Assert.True(inner.AddMember(p2));

            // The outer group is removed in both cases, and its direct pin p1 is freed. With
            // recursive false, inner survives as a top-level group that still holds p2. With
            // recursive true, inner is removed too and p2 is freed.
            Assert.True(outer.Ungroup(recursive));
            Assert.True(Group.FindByName(t.Layout, "outer").IsNull());
            Assert.True(p1.GetGroup().IsNull());
            Assert.Equal(recursive, Group.FindByName(t.Layout, "inner").IsNull());
            if (!recursive)
                Assert.True(inner.GetGroup().IsNull());
            Assert.Equal(recursive, p2.GetGroup().IsNull());
            // The groups left in the layout are none in the recursive run and only inner
            // otherwise.
            Assert.Equal(recursive ? new string[0] : new[] { "inner" }, t.Layout.Groups.Select(g => g.GetName()));
        }

        [Fact]
        public void PinGroupsHoldPinsOfTheirLayout()
        {
            using var t = new TestDb();
            var b = Board(t);
            var p1 = Pin(t, b, "P1");
            var p2 = Pin(t, b, "P2");
            var p3 = Pin(t, b, "P3");
            var pg = PinGroup.Create(t.Layout, "PG", new List<PadstackInstance> { p1, p2 });
            // Unlike group membership, a pin can be in several pin groups: p2 is in both PG and
            // other.
            var other = PinGroup.Create(t.Layout, "other", new List<PadstackInstance> { p2 });
            // Pin group names must be unique, even for an empty group.
            Assert.Throws<EDBErrorException>(() => PinGroup.Create(t.Layout, "PG", new List<PadstackInstance>()));
            Assert.True(Same(PinGroup.FindByName(t.Layout, "PG"), pg));
            Assert.Equal("PG", pg.GetName());
            Assert.Equal(new[] { "PG", "other" }, t.Layout.PinGroups.Select(g => g.GetName()));
            // A new pin group has no terminal.
            Assert.True(pg.GetPinGroupTerminal().IsNull());

            // Adding a pin already in the group returns false.
            Assert.False(pg.AddPin(p1));
            Assert.True(pg.AddPin(p3));
            Assert.Equal(new[] { "P1", "P2", "P3" }, pg.GetPins().Select(p => p.GetName()));
            Assert.True(pg.RemovePin(p2));
            Assert.False(pg.RemovePin(p2));
            // AddPins skips p3, which is already present, and appends only p2, yet still returns
            // true. An empty list returns false.
            Assert.True(pg.AddPins(new List<PadstackInstance> { p3, p2 }));
            Assert.False(pg.AddPins(new List<PadstackInstance>()));
            Assert.Equal(new[] { "P1", "P3", "P2" }, pg.GetPins().Select(p => p.GetName()));
            Assert.True(pg.RemovePins(new List<PadstackInstance> { p1, p3 }));
            Assert.Equal(new[] { "P2" }, pg.GetPins().Select(p => p.GetName()));

            // IsInPinGroup and GetPinGroups reflect every pin group holding the pin, not just one.
            Assert.True(p2.IsInPinGroup(other));
            Assert.False(p1.IsInPinGroup(pg));
            Assert.Equal(new[] { "PG", "other" }, p2.GetPinGroups().Select(g => g.GetName()));

            // A saved and reopened database keeps its pin groups' pins.
            Assert.True(t.Db.Save());
            // The second argument true opens the saved copy read-only. Single requires the
            // database to hold exactly one circuit cell.
            Database again = Database.Open(t.Folder, true);
            Layout reopened = again.CircuitCells.Single().GetLayout();
            Assert.Equal(new[] { "P2" }, PinGroup.FindByName(reopened, "PG").GetPins().Select(p => p.GetName()));
            again.Close();

            // Pins of another layout, or objects that are no padstack instance, are refused.
            using var t2 = new TestDb();
            // t2 is a separate database, so its pin belongs to another layout.
            var foreign = Pin(t2, Board(t2), "F1");
            Assert.Throws<EDBErrorException>(() => pg.AddPin(foreign));
            Assert.Throws<EDBErrorException>(() => PinGroup.Create(t.Layout, "bad", new List<PadstackInstance> { p1, foreign }));
            // A refused Create leaves no pin group behind under the requested name.
            Assert.True(PinGroup.FindByName(t.Layout, "bad").IsNull());

            // Deleting a pin also drops it from the pin groups that held it.
            p2.Delete();
            Assert.Empty(pg.GetPins());
        }

        /// <summary>
        /// A null prefix uses the default PinGroup_ stem, and a given prefix is followed by an
        /// underscore.
        /// </summary>
        [Theory]
        [InlineData(null, "PinGroup_")]
        [InlineData("GND", "GND_")]
        public void UniqueNamesAreFreeAmongPinGroups(string prefix, string start)
        {
            using var t = new TestDb();
            string first = prefix == null ? PinGroup.GetUniqueName(t.Layout) : PinGroup.GetUniqueName(t.Layout, prefix);
            Assert.StartsWith(start, first);
            // GetUniqueName does not reserve the name it returns. Only after the first name is
            // used by a created group does the next call return a different, still unused name.
            PinGroup.Create(t.Layout, first, new List<PadstackInstance>());
            string second = prefix == null ? PinGroup.GetUniqueName(t.Layout) : PinGroup.GetUniqueName(t.Layout, prefix);
            Assert.StartsWith(start, second);
            Assert.NotEqual(first, second);
            Assert.True(PinGroup.FindByName(t.Layout, second).IsNull());
        }
    }
}
