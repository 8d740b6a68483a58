/*
 * Checks the database objects that place or describe parts of a design: cell instances, via
 * groups, 3D structures, package and bondwire definitions, MCAD models, layout components and
 * voltage regulators. Each fact opens its own TestDb, disposed at the end of the method, and
 * reaches the database, top cell and layout through it. Board sets up a two-layer signal stackup
 * with a net, and Rect, Layer and P shorten the calls that need it. Lengths are written in
 * millimetres and multiplied by mm into metres. Refusals are checked with Assert.Throws, often
 * followed by a check that nothing was left half changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using Xunit;
using Path = System.IO.Path;

namespace Melmedex.Prireza.Tests
{
    public class InstanceTests
    {
        /// <summary>
        /// Converts millimetres to metres. For example, Rect(…, 1, 0, 2, 2) becomes 0.001, 0,
        /// 0.002, 0.002.
        /// </summary>
        const double mm = 1e-3;

        // The signal layers "top" and "bottom" and the net "n".
        static Net Board(Layout layout)
        {
            // The collection must be set on the layout before Layer or Rect can find "top" or
            // "bottom". The assert fails the test if the layout refuses it.
            var lc = new LayerCollection();
            lc.AddLayerTop(new StackupLayer("bottom", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            lc.AddLayerTop(new StackupLayer("top", LayerType.SignalLayer, new Value("35um"), new Value("1mm"), "copper"));
            Assert.True(layout.SetLayerCollection(lc));
            return Net.Create(layout, "n");
        }

        /// <summary>
        /// Single throws if no signal layer, or more than one, has the name.
        /// </summary>
        static ILayerReadOnly Layer(Layout layout, string name) =>
            layout.GetLayerCollection().Layers(LayerTypeSet.SignalLayerSet).Single(l => l.GetName() == name);

        static Rectangle Rect(Layout layout, string layer, Net net, double llx, double lly, double urx, double ury) =>
            Rectangle.Create(layout, layer, net, RectangleRepresentationType.LowerLeftUpperRight, llx * mm, lly * mm, urx * mm, ury * mm, 0, 0);

        static Point3DData P(double x, double y, double z) => new Point3DData(x, y, z);

        static string TempFile(string name, string text)
        {
            // A fresh GUID folder per call keeps files of the same name apart, both between calls
            // and between tests.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, name);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void CellInstancesPlaceLayoutsAndComponentDefinitions()
        {
            using var t = new TestDb();
            Board(t.Layout);
            Cell sub = Cell.Create(t.Db, CellType.CircuitCell, "sub");
            var u1 = CellInstance.Create(t.Layout, "U1", sub.GetLayout());
            Assert.Equal("sub", u1.GetReferenceLayout().GetCell().GetName());
            Assert.Equal("U1", CellInstance.FindByName(t.Layout, "U1").GetName());
            // A placed cell is no top cell any more.
            Assert.Equal(new[] { "top" }, t.Db.TopCircuitCells.Select(c => c.GetName()));

            Assert.True(u1.SetTransform(new Transform(2, Math.PI / 2, true, 1 * mm, 2 * mm)));
            Assert.True(u1.GetLocation(out double x, out double y));
            // The location read back is the x and y offset of the transform, 1mm and 2mm.
            Assert.Equal((1 * mm, 2 * mm), (x, y));
            Assert.True(u1.SetPlacementLayer(Layer(t.Layout, "top")));
            Assert.Equal("top", u1.GetPlacementLayer().GetName());

            var map = new LayerMap(UniqueDirection.ForwardUnique);
            Assert.True(map.SetMapping(1, 2));
            Assert.True(u1.SetLayerMapping(map));
            // Layer 1 is mapped forward to layer 2, and that mapping is read back from the
            // instance.
            Assert.Equal(new[] { 2 }, u1.GetLayerMapping().GetMappingsForward(1));

            Assert.False(u1.Is3DPlacement());
            Assert.True(u1.SetIs3DPlacement(true));
            Assert.True(u1.Is3DPlacement());
            Assert.True(t.Cell.GetVariableServer().AddVariable("h", new Value("1mm")));
            // The arguments are the two rotation-axis points from 0 to (1,0,0), an angle of 90°,
            // and a location whose z is the expression h·2.
            Assert.True(u1.Set3DTransformation(P(0, 0, 0), P(0, 0, 0), P(1, 0, 0), new Value("90deg"),
                new Point3DData(new Value(0), new Value(0), new Value("h*2"))));
            Assert.True(u1.Get3DTransformation(out _, out _, out Point3DData to, out Value angle, out Point3DData loc));
            // The evaluated form reads the axis end as x = 1, 90° as π/2 radians, and h·2 as 2mm.
            Assert.Equal((1.0, Math.PI / 2, 2 * mm), ((double)to.X, (double)angle, (double)loc.Z));
            Assert.True(u1.Get3DTransformationValue(out _, out _, out _, out _, out loc));
            // The Value form keeps the expression text instead of the number.
            Assert.Equal("h*2", loc.Z.ToString());
            Assert.Empty(u1.TerminalInstances);

            // An instance of a component definition places its footprint and takes one of its models.
            var def = ComponentDef.Create(t.Db, "IC", Cell.Create(t.Db, CellType.FootprintCell, "fp"));
            Assert.True(def.AddComponentModel(NPortComponentModel.Create("s4p")));
            var u2 = CellInstance.Create(t.Layout, "U2", def);
            // The instance places the definition's footprint cell. No model is picked until
            // SetComponentModel names one of those added to the definition.
            Assert.Equal("fp", u2.GetReferenceLayout().GetCell().GetName());
            Assert.Equal("IC", u2.GetComponentDef().GetName());
            Assert.True(u2.GetComponentModel().IsNull());
            Assert.True(u2.SetComponentModel("s4p"));
            Assert.Equal("s4p", u2.GetComponentModel().GetName());
            Assert.Equal(new[] { "U1", "U2" }, t.Layout.CellInstances.Select(c => c.GetName()));
        }

        [Fact]
        public void CellInstancesRefuseCyclesForeignLayoutsAndBadSettings()
        {
            using var t = new TestDb();
            using var other = new TestDb();
            Cell sub = Cell.Create(t.Db, CellType.CircuitCell, "sub");
            Cell leaf = Cell.Create(t.Db, CellType.CircuitCell, "leaf");
            var u1 = CellInstance.Create(t.Layout, "U1", sub.GetLayout());
            CellInstance.Create(sub.GetLayout(), "L1", leaf.GetLayout());

            // A layout cannot place itself.
            Assert.Throws<EDBErrorException>(() => CellInstance.Create(t.Layout, "self", t.Layout));
            // leaf is placed by top through sub: placing top in leaf would be a cycle.
            Assert.Throws<EDBErrorException>(() => CellInstance.Create(leaf.GetLayout(), "back", t.Layout));
            // A layout from another database cannot be placed.
            Assert.Throws<EDBErrorException>(() => CellInstance.Create(t.Layout, "foreign", other.Layout));
            // u1 places a plain layout, not a component definition, so there is no model to pick.
            Assert.Throws<EDBErrorException>(() => u1.SetComponentModel("s4p"));
            // An axis from (1,1,1) to (1,1,1) has no direction, so the transformation is refused.
            Assert.Throws<EDBErrorException>(() => u1.Set3DTransformation(P(0, 0, 0), P(1, 1, 1), P(1, 1, 1), 0, P(0, 0, 0)));
            var def = ComponentDef.Create(t.Db, "IC", null);
            // Creating U2 succeeds. Only the unknown model name throws, which is why U2 appears in
            // the list below.
            Assert.Throws<EDBErrorException>(() => CellInstance.Create(t.Layout, "U2", def).SetComponentModel("none"));
            // None of the refused creations left an instance behind.
            Assert.Equal(new[] { "U1", "U2" }, t.Layout.CellInstances.Select(c => c.GetName()));
        }

        [Fact]
        public void ViaGroupsAreOneClusterOfTouchingViasPerLayer()
        {
            using var t = new TestDb();
            Net n = Board(t.Layout);
            var a = Rect(t.Layout, "top", n, 0, 0, 1, 1);
            // b shares the edge x = 1 with a.
            var b = Rect(t.Layout, "top", n, 1, 0, 2, 2);      // touches a
            var c = Rect(t.Layout, "top", n, 5, 0, 6, 1);      // apart
            var d = Rect(t.Layout, "bottom", n, 0, 0, 1, 1);   // under a, on another layer
            var groups = ViaGroup.Create(t.Layout, new List<Primitive> { a, b, c, d }, true);
            // One group is made per cluster of touching primitives on the same layer: {a,b}, {c}
            // and {d}. They are numbered in sequence.
            Assert.Equal(new[] { "ViaGroup_1", "ViaGroup_2", "ViaGroup_3" }, groups.Select(g => g.GetName()));
            Assert.Equal("ViaGroup_1", b.GetGroup().GetName());
            Assert.IsType<ViaGroup>(b.GetGroup());
            // The last argument of Create sets whether the groups are persistent.
            Assert.True(groups[0].IsPersistent());

            // The outline is the hull (0,0) (2,0) (2,2) (1,2) (0,1): 3.5 mm^2, of which the vias cover 3.
            PolygonData outline = groups[0].GetOutline();
            Assert.Equal(3.5 * mm * mm, outline.Area(), 12);
            // The vias cover 1 + 2 = 3 of the 3.5 mm², so the percentage is 300/3.5 ≈ 85.7.
            Assert.Equal(300 / 3.5, groups[0].GetConductorPercentage(), 9);
            // A single via group fills its own outline, so its percentage is 100.
            Assert.Equal(100, ViaGroup.FindByName(t.Layout, "ViaGroup_2").GetConductorPercentage(), 9);

            var e = Rect(t.Layout, "top", n, 9, 9, 10, 10);
            Assert.False(ViaGroup.Create(t.Layout, new List<Primitive> { e }, false).Single().IsPersistent());
            // A primitive of another layout: nothing is grouped.
            Cell sub = Cell.Create(t.Db, CellType.CircuitCell, "sub");
            var foreign = Rect(sub.GetLayout(), "top", Board(sub.GetLayout()), 0, 0, 1, 1);
            var f = Rect(t.Layout, "top", n, 20, 20, 21, 21);
            // Because f is not grouped either, the whole list is rejected before any group is
            // made.
            Assert.Throws<EDBErrorException>(() => ViaGroup.Create(t.Layout, new List<Primitive> { f, foreign }, true));
            Assert.True(f.GetGroup() == null || f.GetGroup().IsNull());
        }

        [Fact]
        public void Structure3DKeepsMaterialThicknessAndClosure()
        {
            using var t = new TestDb();
            var s = Structure3D.Create(t.Layout, "can");
            Assert.Equal("can", Structure3D.FindByName(t.Layout, "can").GetName());
            // The variable holds a quoted string, so a material can be named through a variable.
            Assert.True(t.Cell.GetVariableServer().AddVariable("shield", new Value("\"copper\"")));
            Assert.True(s.SetMaterial("shield"));
            // GetMaterial() resolves the variable to "copper". GetMaterial(false) returns the name
            // as set.
            Assert.Equal(("copper", "shield"), (s.GetMaterial(), s.GetMaterial(false)));
            Assert.True(s.SetThickness(new Value("0.2mm")));
            Assert.Equal(0.2 * mm, s.GetThickness(), 12);
            Assert.True(t.Cell.GetVariableServer().AddVariable("th", new Value("50um")));
            Assert.True(s.SetThickness(new Value("th*2")));
            // th·2 = 2·50um = 100e-6 m. The Value keeps the expression, and the number is rounded
            // to 12 places for the comparison.
            Assert.Equal(("th*2", 100e-6), (s.GetThicknessValue().ToString(), Math.Round(s.GetThickness(), 12)));
            Assert.Equal(Structure3D.TClosure.OpenEnded, s.GetMeshClosureProp());
            Assert.True(s.SetMeshClosureProp(Structure3D.TClosure.FilledClosed));
            Assert.Equal(Structure3D.TClosure.FilledClosed, s.GetMeshClosureProp());
            // MaxTClosure is refused as a closure setting.
            Assert.Throws<EDBErrorException>(() => s.SetMeshClosureProp(Structure3D.TClosure.MaxTClosure));
            // A second structure with the same name in the same layout is refused.
            Assert.Throws<EDBErrorException>(() => Structure3D.Create(t.Layout, "can"));
        }

        [Fact]
        public void PackageDefinitionsKeepBoundaryThermalValuesAndHeatSink()
        {
            using var t = new TestDb();
            // The group ids on either side bracket the ids given to the two package definitions.
            ulong before = Group.Create(t.Layout, "g").GetId();
            var pkg = PackageDef.Create(t.Db, "BGA");
            var other = PackageDef.Create(t.Db, "QFN");
            ulong after = Group.Create(t.Layout, "g2").GetId();
            Assert.True(PackageDef.FindByName(t.Db, "BGA").IsSameAs(pkg));
            // The id before belongs to a group, not a package definition, so the lookup returns a
            // null object.
            Assert.True(PackageDef.FindById(t.Db, before).IsNull());
            // the ids made in between: exactly one finds pkg
            Assert.Single(Enumerable.Range(1, (int)(after - before)).Select(i => PackageDef.FindById(t.Db, before + (ulong)i)), p => !p.IsNull() && p.IsSameAs(pkg));
            // A package definition cannot take the name of another one.
            Assert.Throws<EDBErrorException>(() => pkg.SetName("QFN"));
            Assert.True(pkg.SetName("BGA1"));

            // The four-double constructor gives a 3mm × 2mm box, so the area is 6mm².
            Assert.True(pkg.SetExteriorBoundary(new PolygonData(0, 0, 3 * mm, 2 * mm)));
            Assert.Equal(6 * mm * mm, pkg.GetExteriorBoundary().Area(), 12);
            Assert.True(pkg.SetHeight(new Value("1.2mm")) && pkg.SetOperatingPower(new Value("2W")) && pkg.SetMaximumPower(new Value("3W")));
            Assert.True(pkg.SetTherm_Cond(new Value(12)) && pkg.SetTheta_JC(new Value(5)) && pkg.SetTheta_JB(new Value(7)));
            Assert.Equal((1.2 * mm, 2.0, 3.0), (pkg.GetHeight().ToDouble(), pkg.GetOperatingPower().ToDouble(), pkg.GetMaximumPower().ToDouble()));
            Assert.Equal((12.0, 5.0, 7.0), (pkg.GetTherm_Cond().ToDouble(), pkg.GetTheta_JC().ToDouble(), pkg.GetTheta_JB().ToDouble()));

            // There is no heat sink until one is set, so the getter reports false.
            Assert.False(pkg.GetHeatSink(out _));
            var hs = new HeatSink { FinThickness = "1mm", FinSpacing = "2mm", FinBaseHeight = "0.5mm", FinHeight = "6mm", FinOrientation = HeatSinkFinOrientation.YOriented };
            Assert.True(pkg.SetHeatSink(hs));
            Assert.True(pkg.GetHeatSink(out HeatSink got));
            Assert.Equal(("1mm", "2mm", "0.5mm", "6mm", HeatSinkFinOrientation.YOriented),
                (got.FinThickness.ToString(), got.FinSpacing.ToString(), got.FinBaseHeight.ToString(), got.FinHeight.ToString(), got.FinOrientation));
            hs.FinOrientation = (HeatSinkFinOrientation)7;
            // 7 is not a valid fin orientation, so the whole heat sink is refused.
            Assert.Throws<EDBErrorException>(() => pkg.SetHeatSink(hs));

            Assert.True(pkg.SetProductProperty(ProductId.Designer, 4, "pkg"));
            Assert.True(pkg.GetProductProperty(ProductId.Designer, 4, out string prop));
            Assert.Equal("pkg", prop);
            Assert.Equal(new[] { 4 }, pkg.GetProductPropertyIds(ProductId.Designer));
            // After the rename, BGA1 keeps its place before QFN.
            Assert.Equal(new[] { "BGA1", "QFN" }, t.Db.PackageDefs.Select(p => p.GetName()));
            Assert.True(other.Delete());
            // A deleted definition cannot be deleted again.
            Assert.False(other.Delete());
            Assert.Equal(new[] { "BGA1" }, t.Db.PackageDefs.Select(p => p.GetName()));
        }

        [Fact]
        public void BondwireDefinitionsOfEachKind()
        {
            using var t = new TestDb();
            var apd = ApdBondwireDef.Create(t.Db, "apd1", "profile 1 2 3");
            Assert.True(apd.GetParameters(out string defStr));
            Assert.Equal("profile 1 2 3", defStr);
            var j4 = Jedec4BondwireDef.Create(t.Db, "j4", new Value("0.3mm"));
            Assert.Equal(0.3 * mm, j4.GetParameters().ToDouble(), 12);
            var j5 = Jedec5BondwireDef.Create(t.Db, "j5", new Value("0.2mm"), new Value("60deg"), new Value("30deg"));
            Assert.True(j5.GetParameters(out Value ttd, out Value dpa, out Value lpa));
            Assert.Equal(("0.2mm", "60deg", "30deg"), (ttd.ToString(), dpa.ToString(), lpa.ToString()));

            Assert.Equal(new[] { "apd1" }, t.Db.APDBondwireDefs.Select(d => d.GetName()));
            Assert.Equal(new[] { "j4" }, t.Db.Jedec4BondwireDefs.Select(d => d.GetName()));
            Assert.Equal(new[] { "j5" }, t.Db.Jedec5BondwireDefs.Select(d => d.GetName()));
            Assert.True(Jedec4BondwireDef.FindByName(t.Db, "j4").IsSameAs(j4));
            // The name apd1 is already taken by an APD definition, so a JEDEC 4 definition cannot
            // use it.
            Assert.Throws<EDBErrorException>(() => Jedec4BondwireDef.Create(t.Db, "apd1", 0));

            string file = TempFile("bw.xml", "<?xml version=\"1.0\"?>\n<BondwireDefinitions>\n" +
                "  <ApdBondwireDef Name=\"apd1\" Parameters=\"profile 4\"/>\n  <ApdBondwireDef Name=\"apd2\" Parameters=\"a &amp; b\"/>\n</BondwireDefinitions>\n");
            // apd1 already exists and is updated in place: the earlier object apd now reads
            // "profile 4". apd2 is new, and its &amp; comes back as &.
            Assert.True(ApdBondwireDef.LoadDefinitionsFromFile(t.Db, file));
            Assert.True(apd.GetParameters(out defStr));
            Assert.Equal("profile 4", defStr);
            Assert.True(ApdBondwireDef.FindByName(t.Db, "apd2").GetParameters(out defStr));
            Assert.Equal("a & b", defStr);

            Assert.True(j4.Delete());
            Assert.Empty(t.Db.Jedec4BondwireDefs);
        }

        [Theory]
        [InlineData("<ApdBondwireDef Name='new'/><ApdBondwireDef Name='j5'/>")] // a JEDEC definition's name
        [InlineData("<ApdBondwireDef Name='new'/><ApdBondwireDef Name='new'/>")]
        [InlineData("<ApdBondwireDef Name='new'/><Jedec4 Name='x'/>")]
        [InlineData("<ApdBondwireDef Name='new'/")]
        [InlineData(null)] // no file
        public void BondwireFilesAreCheckedWholeBeforeAnythingChanges(string xml)
        {
            using var t = new TestDb();
            Jedec5BondwireDef.Create(t.Db, "j5", 1, 2, 3);
            // With null, the path points into a folder that is never created, so the file is
            // missing.
            string file = xml == null ? Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "none.xml")
                : TempFile("bw.xml", "<BondwireDefinitions>" + xml + "</BondwireDefinitions>");
            Assert.Throws<EDBErrorException>(() => ApdBondwireDef.LoadDefinitionsFromFile(t.Db, file));
            // In every case, even the first, well-formed entry "new" is not added.
            Assert.Empty(t.Db.APDBondwireDefs);
        }

        [Fact]
        public void McadModelsReadTheirPartsAndPlaceACellInstance()
        {
            using var t = new TestDb();
            // The file has three parts: the blank line is skipped, and "  base  " is read as
            // "base".
            string file = TempFile("housing.stp", "lid\n\n  base  \nscrew\n");
            var m = McadModel.CreateStride(t.Layout, file);
            CellInstance ci = m.GetCellInstance();
            // The instance and the model are named after the file name without its extension. A
            // Stride model has no design name.
            Assert.Equal(("housing", "housing", ""), (ci.GetName(), m.GetModelName(), m.GetDesignName()));
            Assert.True(McadModel.IsMcad(ci) && McadModel.IsMcadStride(ci) && !McadModel.IsMcadHfss(ci));
            // Wrapping the model's own cell instance gives back the same handle.
            Assert.Equal(m.EDBHandle, McadModel.CreateStride(ci).EDBHandle);
            // A Stride instance cannot be read as a 3D component.
            Assert.Throws<EDBErrorException>(() => McadModel.Create3DComp(ci));

            Assert.Equal((3, "base", 2, -1), (m.GetPartCount(), m.GetPartName(1), m.GetPartIndex("screw"), m.GetPartIndex("bolt")));
            // Past the last part, the name is empty and an unknown name's index is −1. Setting a
            // material past the last part throws instead.
            Assert.Equal("", m.GetPartName(3));
            Assert.True(m.SetMaterial(0, "aluminium") && m.SetVisible(1, false) && m.SetModeled(2, false));
            Assert.Equal(("aluminium", false, true, false), (m.GetMaterial(0), m.GetVisible(1), m.GetVisible(0), m.GetModeled(2)));
            Assert.Throws<EDBErrorException>(() => m.SetMaterial(3, "steel"));

            // The rotation is π about the y-axis, from (0,0,0) to (0,1,0).
            Assert.True(m.SetOrigin(1 * mm, 2 * mm, 3 * mm) && m.SetRotation(P(0, 0, 0), P(0, 1, 0), Math.PI) && m.SetScale(2));
            Assert.Equal((1 * mm, 3 * mm, 2.0), ((double)m.GetOrigin().X, (double)m.GetOrigin().Z, m.GetScale()));
            Assert.True(m.GetRotation(out _, out Point3DData axisTo, out double angle));
            Assert.Equal((1.0, Math.PI), ((double)axisTo.Y, angle));
            Assert.Throws<EDBErrorException>(() => m.SetScale(0));
            // Applied, the placement becomes the cell instance's 3D transformation.
            Assert.False(ci.Is3DPlacement());
            Assert.True(m.ApplyChanges());
            Assert.True(ci.Is3DPlacement());
            Assert.True(ci.Get3DTransformation(out _, out _, out _, out Value ciAngle, out Point3DData loc));
            // ApplyChanges copies the origin and rotation into the instance's 3D transformation,
            // so the origin's 2mm y and the π angle show up there.
            Assert.Equal((2 * mm, Math.PI), ((double)loc.Y, ciAngle.ToDouble()));

            var hfss = McadModel.CreateHfss(t.Layout, file, "Design1");
            // The file's name is already used by an instance, so the second instance from it is
            // numbered housing_1.
            Assert.Equal(("housing_1", "Design1"), (hfss.GetCellInstance().GetName(), hfss.GetDesignName()));
            Assert.True(McadModel.IsMcad3DComp(McadModel.Create3DComp(t.Layout, file).GetCellInstance()));
            Assert.False(McadModel.IsMcad(CellInstance.Create(t.Layout, "plain", Cell.Create(t.Db, CellType.CircuitCell, "sub").GetLayout())));
            Assert.Throws<EDBErrorException>(() => McadModel.CreateStride(t.Layout, file + ".missing"));
            // An HFSS model needs a non-empty design name.
            Assert.Throws<EDBErrorException>(() => McadModel.CreateHfss(t.Layout, file, ""));
        }

        [Fact]
        public void LayoutComponentPlacesTheSavedDatabasesFirstCircuitCell()
        {
            using var t = new TestDb();
            using (var comp = new TestDb("chip"))
            {
                Cell.Create(comp.Db, CellType.FootprintCell, "fp");
                Assert.True(comp.Db.Save());
                // The instance and the cell it places are named after the saved database, chip.
                var model = EDBModel.CreateLayoutComponent(t.Layout, comp.Folder);
                CellInstance ci = model.GetCellInstance();
                Assert.Equal(("chip", "chip"), (ci.GetName(), ci.GetReferenceLayout().GetCell().GetName()));
                // The name chip is taken, so a second component is numbered chip_1.
                Assert.Equal("chip_1", EDBModel.CreateLayoutComponent(t.Layout, comp.Folder).GetCellInstance().GetName());
            }
            // The component's layout is kept with the database that places it.
            Assert.True(t.Db.Save());
            // This reopens the database after the chip database has been disposed. The placed
            // layout is still found there.
            Database again = Database.Open(t.Folder, true);
            Layout layout = again.CircuitCells.Single().GetLayout();
            Assert.Equal("chip", CellInstance.FindByName(layout, "chip").GetReferenceLayout().GetCell().GetName());
            again.Close();
            // A folder with no saved database cannot be placed.
            Assert.Throws<EDBErrorException>(() => EDBModel.CreateLayoutComponent(t.Layout, Path.Combine(t.Folder, "none")));
        }

        [Fact]
        public void VoltageRegulatorsKeepTheirSettingsAndSensePins()
        {
            using var t = new TestDb();
            Net n = Board(t.Layout);
            var def = PadstackDef.Create(t.Db, "pad");
            // Makes a pin at the origin on the top layer, as a padstack instance of def.
            PadstackInstance Pin(Layout l, Net net, string name) =>
                PadstackInstance.Create(l, net, name, def, new PointData(0, 0), new Value(0), Layer(l, "top"), Layer(l, "top"), null, null);
            // The arguments are name, active flag, voltage, load-regulation current and
            // load-regulation percent.
            var vr = VoltageRegulator.Create(t.Layout, "VR1", true, new Value("1.8V"), new Value(2), new Value(5));
            Assert.Equal(("VR1", true, 1.8, 2.0, 5.0), (vr.GetName(), vr.IsActive(), vr.GetVoltage().ToDouble(),
                vr.GetLoadRegulationCurrent().ToDouble(), vr.GetLoadRegulationPercent().ToDouble()));
            // Plain doubles are accepted where a Value is expected.
            Assert.True(vr.SetName("VR_core") && vr.SetIsActive(false) && vr.SetVoltage(0.9) && vr.SetLoadRegulationCurrent(3) && vr.SetLoadRegulationPercent(1));
            Assert.Equal(("VR_core", false, 0.9, 3.0, 1.0), (vr.GetName(), vr.IsActive(), vr.GetVoltage().ToDouble(), vr.GetLoadRegulationCurrent().ToDouble(), vr.GetLoadRegulationPercent().ToDouble()));
            var p = Pin(t.Layout, n, "P1");
            var q = Pin(t.Layout, n, "P2");
            Assert.True(vr.SetPosRemoteSensePin(p) && vr.SetNegRemoteSensePin(q));
            Assert.Equal(("P1", "P2"), (vr.GetPosRemoteSensePin().GetName(), vr.GetNegRemoteSensePin().GetName()));
            Assert.Equal(new[] { "VR_core" }, t.Layout.VoltageRegulators.Select(v => v.GetName()));

            // A load-regulation percent of 120 is refused.
            Assert.Throws<EDBErrorException>(() => vr.SetLoadRegulationPercent(120));
            // A negative load-regulation current is refused at creation.
            Assert.Throws<EDBErrorException>(() => VoltageRegulator.Create(t.Layout, "VR2", true, 1, -1, 5));
            Cell sub = Cell.Create(t.Db, CellType.CircuitCell, "sub");
            var foreign = Pin(sub.GetLayout(), Board(sub.GetLayout()), "X");
            // A sense pin must belong to the regulator's own layout.
            Assert.Throws<EDBErrorException>(() => vr.SetPosRemoteSensePin(foreign));
        }
    }
}
