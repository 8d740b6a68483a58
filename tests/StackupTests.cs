/*
 * Tests of layer collections: stackups are built with top, bottom and relative inserts or at given
 * elevations, checked for order, thickness, elevation and type filtering, then handed to a layout
 * with SetLayerCollection and read back from it. The shared helpers work together: Board yields a
 * five-layer laminate, Stack lists its stackup layers top first, and Names turns any layer
 * sequence into one comma-joined string for comparison. Other tests cover variable-driven
 * thicknesses, per-layer properties, via layers, zones in multi-zone mode, validity rules,
 * dielectric merging and simplification, control-file import and layer maps. Tests that need a
 * database open a TestDb in a using declaration so it is disposed when the test ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class StackupTests
    {
        /// <summary>
        /// Metres per micrometre; every length is built as a multiple of it, and results are
        /// divided by it and rounded to six places so that values like 35e-6 compare exactly as
        /// whole micrometres.
        /// </summary>
        const double um = 1e-6;

        /// <summary>
        /// The fourth constructor argument is the lower elevation, here 0; layers added with the
        /// top, bottom, above or below calls are stacked by the collection anyway, as the
        /// elevations checked in the first test show.
        /// </summary>
        static StackupLayer Sig(string name, double t, string mat = "copper") => new StackupLayer(name, LayerType.SignalLayer, t, 0, mat);
        /// <summary>
        /// Same as Sig for a dielectric layer, with FR4 as the default material.
        /// </summary>
        static StackupLayer Diel(string name, double t, string mat = "FR4") => new StackupLayer(name, LayerType.DielectricLayer, t, 0, mat);

        // TOP 35um, PP 100um, IN 17um, CORE 800um, BOT 35um from the top down.
        static LayerCollection Board()
        {
            var lc = new LayerCollection();
            // Each insert is placed relative to what is already there: CORE alone, TOP over it,
            // BOT under it, then PP and IN placed against TOP and CORE by name, so those anchor
            // layers must be added first.
            lc.AddLayerTop(Diel("CORE", 800 * um));
            lc.AddLayerTop(Sig("TOP", 35 * um));
            lc.AddLayerBottom(Sig("BOT", 35 * um));
            lc.AddLayerBelow(Diel("PP", 100 * um, "prepreg"), "TOP");
            lc.AddLayerAbove(Sig("IN", 17 * um), "CORE");
            return lc;
        }

        /// <summary>
        /// Each member of the stackup set is cast to StackupLayer; the tests index the list with 0
        /// as the top layer.
        /// </summary>
        static List<StackupLayer> Stack(ILayerCollectionReadOnly lc) => lc.Layers(LayerTypeSet.StackupLayerSet).Cast<StackupLayer>().ToList();
        /// <summary>
        /// Each layer is cast to Layer for GetName and the names are joined with commas, so a whole
        /// order compares as one string such as "TOP,PP,IN,CORE,BOT".
        /// </summary>
        static string Names(IEnumerable<ILayerReadOnly> layers) => string.Join(",", layers.Select(l => ((Layer)l).GetName()));

        [Fact]
        public void StackupIsStackedAndHandedToTheLayout()
        {
            using var t = new TestDb();
            Assert.True(t.Layout.SetLayerCollection(Board()));
            var lc = t.Layout.GetLayerCollection();
            var layers = Stack(lc);
            Assert.Equal("TOP,PP,IN,CORE,BOT", Names(layers));
            Assert.Equal(new[] { LayerType.SignalLayer, LayerType.DielectricLayer, LayerType.SignalLayer, LayerType.DielectricLayer, LayerType.SignalLayer },
                layers.Select(l => l.GetLayerType()));
            Assert.Equal("copper,prepreg,copper,FR4,copper", string.Join(",", layers.Select(l => l.GetMaterial())));
            Assert.Equal(new[] { 35.0, 100, 17, 800, 35 }, layers.Select(l => Math.Round(l.GetThickness() / um, 6)));
            // Lower elevations stack up from BOT at 0: CORE at 35, IN at 35+800 = 835, PP at
            // 835+17 = 852, TOP at 852+100 = 952, so TOP's upper elevation is 952+35 = 987 um.
            Assert.Equal(new[] { 952.0, 852, 835, 35, 0 }, layers.Select(l => Math.Round(l.GetLowerElevation() / um, 6)));
            Assert.Equal(987 * um, layers[0].GetUpperElevation(), 12);

            // For the stackup set this yields the outer layers together with the top layer's upper
            // elevation, 987 um, and the bottom layer's lower elevation, 0.
            Assert.True(((LayerCollection)lc).GetTopBottomStackupLayers(LayerTypeSet.StackupLayerSet, out var top, out double topElev, out var bot, out double botElev));
            Assert.Equal(("TOP", "BOT", 0.0), (((Layer)top).GetName(), ((Layer)bot).GetName(), botElev));
            Assert.Equal(987 * um, topElev, 12);
            // Layers also accepts an explicit list of layer types instead of a predefined set; the
            // dielectrics come back in stack order.
            Assert.Equal("PP,CORE", Names(lc.Layers(new List<LayerType> { LayerType.DielectricLayer })));

            // The collection returned by the layout rejects changes both to one of its layers and
            // to the collection itself with ReadOnlyModificationAttemptException.
            Assert.Throws<ReadOnlyModificationAttemptException>(() => layers[0].SetThickness(1 * um));
            Assert.Throws<ReadOnlyModificationAttemptException>(() => ((LayerCollection)lc).AddLayerTop(Sig("X", um)));

            Assert.Equal("IN", ((Layer)Layer.FindByName(lc, "IN")).GetName());
            // A missing name yields a null object tested with IsNull rather than a null reference.
            Assert.True(((Layer)Layer.FindByName(lc, "NONE")).IsNull());
            Assert.Equal(5, layers.Select(l => l.GetLayerId()).Distinct().Count());
            // A clone keeps the thickness and the layer id of its source, yet renaming it leaves
            // the source still named IN.
            var copy = (StackupLayer)layers[2].Clone();
            Assert.True(copy.SetName("IN2"));
            Assert.Equal((17 * um, layers[2].GetLayerId()), (copy.GetThickness(), copy.GetLayerId()));
            Assert.Equal("IN", layers[2].GetName());
        }

        // Laminate mode stacks a layer added at an elevation onto its neighbour below; overlapping mode keeps it.
        [Theory]
        [InlineData(LayerCollectionMode.Laminate, "A,NEW,B", 100, 300)]
        [InlineData(LayerCollectionMode.Overlapping, "A,NEW,B", 50, 100)]
        public void AddStackupLayerAtElevation(LayerCollectionMode mode, string order, double newElevUm, double topElevUm)
        {
            var lc = new LayerCollection();
            Assert.True(lc.SetMode(mode));
            lc.AddStackupLayerAtElevation(new StackupLayer("B", LayerType.DielectricLayer, 100 * um, 0, "FR4"));
            lc.AddStackupLayerAtElevation(new StackupLayer("A", LayerType.SignalLayer, 20 * um, 100 * um, "copper"));
            // NEW asks for a lower elevation of 50 um while B spans 0 to 100 um and A starts at
            // 100 um. In laminate mode the returned layer sits on B at 100 um and A moves up by
            // NEW's 200 um to 300 um; in overlapping mode NEW stays at 50 um and A at 100 um. Both
            // modes give the order A, NEW, B.
            var added = lc.AddStackupLayerAtElevation(new StackupLayer("NEW", LayerType.DielectricLayer, 200 * um, 50 * um, "FR4"));
            Assert.Equal(newElevUm, Math.Round(added.GetLowerElevation() / um, 6));
            var layers = Stack(lc);
            Assert.Equal(order, Names(layers));
            Assert.Equal(topElevUm, Math.Round(layers[0].GetLowerElevation() / um, 6));
        }

        [Theory]
        [InlineData(LayerTypeSet.StackupLayerSet, "TOP,D1,PLANE", "TOP", "PLANE")]
        [InlineData(LayerTypeSet.SignalLayerSet, "TOP,PLANE", "TOP", "PLANE")]
        [InlineData(LayerTypeSet.DielectricLayerSet, "D1", "D1", "D1")]
        [InlineData(LayerTypeSet.NonStackupLayerSet, "SILK", null, null)]
        [InlineData(LayerTypeSet.AllLayerSet, "SILK,TOP,D1,PLANE", "TOP", "PLANE")]
        public void LayerFilters(LayerTypeSet set, string names, string top, string bottom)
        {
            var lc = new LayerCollection();
            lc.AddLayerBottom(new Layer("SILK", LayerType.SilkscreenLayer));
            lc.AddLayerBottom(Sig("TOP", 35 * um));
            lc.AddLayerBottom(Diel("D1", 100 * um));
            // PLANE is a conducting layer, yet the cases expect it in both the stackup and the
            // signal sets; SILK, a silkscreen layer, appears only in the non-stackup and all-layer
            // sets.
            lc.AddLayerBottom(new StackupLayer("PLANE", LayerType.ConductingLayer, 35 * um, 0, "copper"));
            Assert.Equal(names, Names(lc.Layers(set)));
            // The non-stackup set holds no stackup layer, so there is no top or bottom to ask for;
            // for the all-layer set the top and bottom are still TOP and PLANE, not SILK.
            if (top == null)
                return;
            // For the dielectric set D1 is both top and bottom because it is the only member.
            Assert.True(lc.GetTopBottomStackupLayers(set, out var t, out _, out var b, out _));
            Assert.Equal((top, bottom), (((Layer)t).GetName(), ((Layer)b).GetName()));
        }

        [Fact]
        public void LayersOfAFreeCollectionEvaluateInTheServerOfTheirVariables()
        {
            using var t = new TestDb();
            var vs = t.Cell.GetVariableServer();
            Assert.True(vs.AddVariable("hcore", new Value("0.5mm")));
            var lc = new LayerCollection();
            // CORE's thickness is the expression hcore bound to the cell's variable server, 0.5
            // mm.
            lc.AddLayerTop(new StackupLayer("CORE", LayerType.DielectricLayer, new Value("hcore", vs), 0, "FR4"));
            lc.AddLayerTop(Sig("TOP", 20 * um));
            // TOP's lower elevation equals CORE's thickness, so the free collection already
            // evaluates hcore before it is handed to the layout.
            Assert.Equal(500 * um, Stack(lc)[0].GetLowerElevation(), 12);
            Assert.True(lc.IsValid());
            Assert.True(t.Layout.SetLayerCollection(lc));
            var layers = Stack(t.Layout.GetLayerCollection());
            Assert.Equal((500 * um, 500 * um), (layers[1].GetThickness(), layers[0].GetLowerElevation()));
            Assert.True(vs.SetVariableValue("hcore", new Value("0.7mm")));
            // The layer list taken before the change reports the new value: 0.7 mm of CORE puts
            // TOP's lower elevation at 700 um.
            Assert.Equal(700 * um, layers[0].GetLowerElevation(), 12);
        }

        [Fact]
        public void LayerPropertiesAreKept()
        {
            using var t = new TestDb();
            var vs = t.Cell.GetVariableServer();
            Assert.True(vs.AddVariable("h", new Value("30um")));
            Assert.True(vs.AddVariable("core_mat", new Value("FR4")));
            // Thickness, elevation and material are given as text naming the variables h and
            // core_mat rather than as numbers.
            var l = new StackupLayer("L", LayerType.DielectricLayer, new Value("h*2"), new Value("h"), "core_mat");
            // Renamed to S1 and turned into a signal layer; the lookup after hand-over uses the
            // new name, and the type read back is signal.
            Assert.True(l.SetName("S1") && l.SetLayerType(LayerType.SignalLayer) && l.SetTopBottomAssociation(TopBottomAssociation.BottomAssociated));
            Assert.True(l.SetColor(0x99, 0x66, 0x33) && l.SetVisibilityMask(0x5) && l.SetLocked(true));
            Assert.True(l.SetTransparency(40) && l.SetDrawOverride(DrawOverride.Wireframe));
            Assert.True(l.SetProductProperty(ProductId.Designer, 3, "p3"));
            Assert.True(l.SetFillMaterial("air") && l.SetNegative(true));
            Assert.True(l.SetEtchFactorEnabled(true) && l.SetEtchFactor(2.5));
            Assert.True(l.SetRoughnessEnabled(true));
            Assert.True(l.SetRoughnessModel(RoughnessModel.Region.Top, new HurrayRoughnessModel(new Value("0.5um"), new Value("2.9"))));
            Assert.True(l.SetRoughnessModel(RoughnessModel.Region.Side, new GroissRoughnessModel(new Value("1um"))));
            Assert.True(l.SetUseSolverProperties(true));
            Assert.True(l.SetHFSSSolverProperties(new HFSSSolverProperties { SolveInside = true, DCType = HFSSSolverProperties.DCThicknessType.Manual, DCThickness = new Value("5um") }));
            var lc = new LayerCollection();
            lc.AddLayerTop(l);
            // SILK is a non-stackup layer, kept to contrast with S1 in the final stackup and
            // via-layer checks.
            lc.AddLayerTop(new Layer("SILK", LayerType.SilkscreenLayer));
            Assert.True(t.Layout.SetLayerCollection(lc));

            var got = (StackupLayer)Layer.FindByName(t.Layout.GetLayerCollection(), "S1");
            Assert.Equal((TopBottomAssociation.BottomAssociated, 0x5u, true, 40, DrawOverride.Wireframe),
                (got.GetTopBottomAssociation(), got.GetVisibilityMask(), got.GetLocked(), got.GetTransparency(), got.GetDrawOverride()));
            Assert.Equal(Tuple.Create(0x99u, 0x66u, 0x33u), got.GetColor());
            Assert.True(got.GetProductProperty(ProductId.Designer, 3, out string p3));
            Assert.Equal("p3", p3);
            // Reading a product property works on the layout's copy, but setting one throws.
            Assert.Throws<ReadOnlyModificationAttemptException>(() => got.SetProductProperty(ProductId.Designer, 3, "changed"));
            // The thickness evaluates h*2 with h = 30 um to 60 um, while the value keeps its
            // expression text.
            Assert.Equal((60 * um, "h*2"), (got.GetThickness(), got.GetThicknessValue().ToString()));
            Assert.Equal(60 * um, got.GetThicknessValue().ToDouble(), 12);
            Assert.Equal((LayerType.SignalLayer, 30 * um, "h"), (got.GetLayerType(), got.GetLowerElevation(), got.GetLowerElevationValue().ToString()));
            // GetMaterial() resolves core_mat through the variable server to FR4;
            // GetMaterial(false) returns the name as stored.
            Assert.Equal(("FR4", "core_mat", "air"), (got.GetMaterial(), got.GetMaterial(false), got.GetFillMaterial()));
            Assert.True(got.GetNegative() && got.IsEtchFactorEnabled() && got.IsRoughnessEnabled() && got.GetUseSolverProperties());
            Assert.Equal(2.5, got.GetEtchFactor().ToDouble());
            var topModel = Assert.IsType<HurrayRoughnessModel>(got.GetRoughnessModel(RoughnessModel.Region.Top));
            Assert.Equal((0.5 * um, 2.9), (topModel.NoduleRadius.ToDouble(), topModel.SurfaceRatio.ToDouble()));
            Assert.Equal(1 * um, Assert.IsType<GroissRoughnessModel>(got.GetRoughnessModel(RoughnessModel.Region.Side)).Roughness.ToDouble());
            // The bottom region was never set and reads back as a Hurray model with nodule radius
            // 0 and surface ratio 1.
            var flat = Assert.IsType<HurrayRoughnessModel>(got.GetRoughnessModel(RoughnessModel.Region.Bottom));
            Assert.Equal((0.0, 1.0), (flat.NoduleRadius.ToDouble(), flat.SurfaceRatio.ToDouble()));
            var props = got.GetHFSSSolverProperties();
            Assert.Equal((true, HFSSSolverProperties.DCThicknessType.Manual, 5 * um), (props.SolveInside, props.DCType, props.DCThickness.ToDouble()));

            var silk = (Layer)Layer.FindByName(t.Layout.GetLayerCollection(), "SILK");
            Assert.Equal((true, false, false, false), (got.IsStackupLayer(), got.IsViaLayer(), silk.IsStackupLayer(), silk.IsViaLayer()));
        }

        [Fact]
        public void ViaLayersSpanTheirReferenceLayers()
        {
            var lc = Board();
            // V spans TOP to BOT, so its lower elevation is BOT's 0 and its thickness reaches
            // TOP's upper elevation, 987 um.
            var via = (ViaLayer)lc.AddViaLayer(new ViaLayer("V", "TOP", "BOT", "copper"));
            Assert.True(via.IsViaLayer());
            Assert.Equal((0.0, 987.0), (via.GetLowerElevation(), Math.Round(via.GetThickness() / um, 6)));
            var inner = (StackupLayer)Layer.FindByName(lc, "IN");
            // The false argument selects the lower reference, as GetRefLayerName(false) shows; the
            // via then starts at IN's lower elevation, 835 um.
            Assert.True(via.SetRefLayer(inner, false));
            Assert.Equal(("TOP", "IN"), (via.GetRefLayerName(true), via.GetRefLayerName(false)));
            Assert.Equal(835.0, Math.Round(via.GetLowerElevation() / um, 6));
            // Only TOP still records the via as referencing it; BOT no longer does once the lower
            // reference has moved to IN.
            Assert.Equal(new[] { via.GetLayerId() }, ((StackupLayer)Layer.FindByName(lc, "TOP")).GetReferencingViaLayerIds());
            Assert.Empty(((StackupLayer)Layer.FindByName(lc, "BOT")).GetReferencingViaLayerIds());
            Assert.IsAssignableFrom<IViaLayerReadOnly>(Layer.FindByName(lc, "V"));

            // A reference name that matches no layer makes AddViaLayer throw.
            Assert.Throws<EDBErrorException>(() => lc.AddViaLayer(new ViaLayer("W", "TOP", "NOWHERE", "copper")));
        }

        [Fact]
        public void ZonesInMultiZoneMode()
        {
            var lc = Board();
            // InsertZone throws until the collection is switched to multi-zone mode.
            Assert.Throws<EDBErrorException>(() => lc.InsertZone());
            Assert.True(lc.SetMode(LayerCollectionMode.MultiZone));
            Assert.Equal(LayerCollectionMode.MultiZone, lc.GetMode());
            int rigid = lc.InsertZone();
            Assert.True(lc.SetZoneName(rigid, "rigid"));
            var top = Layer.FindByName(lc, "TOP");
            Assert.True(lc.AddZoneToLayer(top, rigid, true));
            // Inserting with rigid as the argument also puts the new zone on the layers of rigid,
            // since TOP then belongs to both.
            int flex = lc.InsertZone(rigid);
            Assert.Equal(new[] { rigid, flex }, lc.GetZoneIds());
            Assert.True(lc.GetZoneName(rigid, out string name));
            Assert.Equal("rigid", name);
            Assert.Equal(new[] { rigid, flex }, ((Layer)top).GetZones());
            Assert.True(lc.RemoveZone(rigid));
            // Once rigid is removed TOP remains only in flex, which GetZone then returns.
            Assert.Equal((false, true, flex), (((Layer)top).IsInZone(rigid), ((Layer)top).IsInZone(flex), ((Layer)top).GetZone()));
            var added = lc.AddLayerTop(Sig("NEW", um));
            Assert.True(added.SetIsInZone(flex, true));
            Assert.Equal(flex, added.GetZone());
            // The removed zone id is no longer accepted by SetIsInZone or GetZoneName.
            Assert.Throws<EDBErrorException>(() => added.SetIsInZone(rigid, true));
            Assert.Throws<EDBErrorException>(() => lc.GetZoneName(rigid, out _));
        }

        [Theory]
        [InlineData("good", LayerCollectionMode.Laminate, true)]
        [InlineData("same name", LayerCollectionMode.Laminate, false)]
        [InlineData("negative", LayerCollectionMode.Laminate, false)]
        [InlineData("overlap", LayerCollectionMode.Laminate, false)]
        [InlineData("overlap", LayerCollectionMode.Overlapping, true)]
        public void IsValid(string problem, LayerCollectionMode mode, bool valid)
        {
            var lc = new LayerCollection();
            // Overlapping mode lets AddLayers take both layers at their stated elevations even
            // when they clash; validity is judged only after SetMode switches to the case's mode.
            Assert.True(lc.SetMode(LayerCollectionMode.Overlapping));
            // A spans 100 to 110 um. B normally fills 0 to 100 um; the overlap case lifts it to
            // start at 50 um so it spans 50 to 150 um across A, which only laminate mode rejects.
            var layers = new List<Layer> { new StackupLayer("A", LayerType.SignalLayer, 10 * um, 100 * um, "copper"),
                new StackupLayer(problem == "same name" ? "A" : "B", LayerType.DielectricLayer, (problem == "negative" ? -100 : 100) * um,
                    problem == "overlap" ? 50 * um : 0, "FR4") };
            Assert.True(lc.AddLayers(layers));
            Assert.True(lc.SetMode(mode));
            Assert.Equal(valid, lc.IsValid());
            using var t = new TestDb();
            // An invalid collection is refused with EDBErrorException rather than a false return.
            if (valid)
                Assert.True(t.Layout.SetLayerCollection(lc));
            else
                Assert.Throws<EDBErrorException>(() => t.Layout.SetLayerCollection(lc));
        }

        [Fact]
        public void MergeAndSimplifyDielectrics()
        {
            using var t = new TestDb();
            var lc = new LayerCollection();
            // From the bottom: BOT 0-35, D4 35-335, D3 335-435, MID 435-470, D2 470-670, D1
            // 670-680, TOP 680-715 um.
            lc.AddLayers(new List<Layer> { Sig("TOP", 35 * um), Diel("D1", 10 * um), Diel("D2", 200 * um), Sig("MID", 35 * um),
                Diel("D3", 100 * um), Diel("D4", 300 * um), Sig("BOT", 35 * um) });
            // D4 and D3 are adjacent, so they merge into DM of 300+100 = 400 um at D4's lower
            // elevation of 35 um, with the given material mix, in their place in the order.
            Assert.True(lc.MergeDielectrics(t.Layout, "D4", "D3", DielectricMergingMethod.WeightedAverage, "DM", "mix"));
            Assert.Equal("TOP,D1,D2,MID,DM,BOT", Names(lc.Layers(LayerTypeSet.AllLayerSet)));
            var dm = (StackupLayer)Layer.FindByName(lc, "DM");
            Assert.Equal((400.0, 35.0, "mix"), (Math.Round(dm.GetThickness() / um, 6), Math.Round(dm.GetLowerElevation() / um, 6), dm.GetMaterial()));
            // D2 and DM are separated by MID, so merging them throws.
            Assert.Throws<EDBErrorException>(() => lc.MergeDielectrics(t.Layout, "D2", "DM", DielectricMergingMethod.WeightedAverage, "X", "mix"));

            // With a 5 um limit no dielectric is thin enough, so all six layers stay.
            Assert.True(lc.SimplifyDielectricsForPhi(t.Db, 5 * um) && Stack(lc).Count == 6);
            // With 50 um the 10 um D1 goes into its neighbour D2, which grows to 210 um at lower
            // elevation 470 um; total thickness is kept, so TOP still starts at 680 um.
            Assert.True(lc.SimplifyDielectricsForPhi(t.Db, 50 * um));
            var layers = Stack(lc);
            Assert.Equal("TOP,D2,MID,DM,BOT", Names(layers));
            Assert.Equal((210.0, 470.0, 680.0), (Math.Round(layers[1].GetThickness() / um, 6), Math.Round(layers[1].GetLowerElevation() / um, 6),
                Math.Round(layers[0].GetLowerElevation() / um, 6)));
        }

        [Fact]
        public void ImportFromControlFile()
        {
            // A fresh GUID name keeps runs from sharing a file; the finally block deletes it even
            // when an assertion fails.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<!-- top first -->\n<Stackup Mode=\"Laminate\">\n" +
                "  <Layer Name=\"TOP\" Type=\"SignalLayer\" Thickness=\"35um\" Material=\"copper\" FillMaterial=\"FR4\"/>\n" +
                "  <Layer Name=\"CORE\" Type=\"DielectricLayer\" Thickness=\"0.8mm\" Material=\"FR4\"/>\n" +
                "  <Layer Name=\"BOT\" Type=\"SignalLayer\" Thickness=\"35um\" Material=\"copper\" Elevation=\"0.1mm\"/>\n" +
                "  <ViaLayer Name=\"VIA\" Upper=\"TOP\" Lower=\"BOT\" Material=\"copper\"/>\n" +
                "  <Layer Name=\"SILK\" Type=\"SilkscreenLayer\"/>\n</Stackup>\n");
            try
            {
                var lc = new LayerCollection();
                lc.AddLayerTop(Sig("OLD", um));
                // Import replaces the existing content: OLD is gone afterwards.
                Assert.True(lc.ImportFromControlFile(file));
                Assert.Equal("TOP,CORE,BOT,VIA,SILK", Names(lc.Layers(LayerTypeSet.AllLayerSet)));
                var layers = Stack(lc);
                // BOT's Elevation attribute puts it at 100 um; CORE sits on it at 135 and TOP at
                // 135+800 = 935; the via layer, which is part of the stackup list, starts at BOT's
                // 100.
                Assert.Equal(new[] { 935.0, 135, 100, 100 }, layers.Select(l => Math.Round(l.GetLowerElevation() / um, 6)));
                // TOP keeps its fill material, and VIA's thickness runs from 100 up to TOP's upper
                // elevation 935+35 = 970, that is 870 um.
                Assert.Equal(("FR4", 870.0), (layers[0].GetFillMaterial(), Math.Round(layers[3].GetThickness() / um, 6)));
                Assert.True(lc.IsValid());
            }
            finally
            {
                File.Delete(file);
            }
            // The file no longer exists, so importing it throws.
            Assert.Throws<EDBErrorException>(() => new LayerCollection().ImportFromControlFile(file));
        }

        [Theory]
        [InlineData(UniqueDirection.ForwardUnique, "11", "1,2", "")]
        [InlineData(UniqueDirection.BackwardUnique, "10", "2", "1")]
        [InlineData(UniqueDirection.TwoWayUnique, "", "2", "")]
        [InlineData(UniqueDirection.IllegalUniqueDirection, null, null, null)]
        public void LayerMapKeepsTheUniquenessOfItsDirection(UniqueDirection direction, string from1, string to11, string to10)
        {
            if (from1 == null)
            {
                // An illegal direction is refused by the constructor itself.
                Assert.Throws<EDBErrorException>(() => new LayerMap(direction));
                return;
            }
            var map = new LayerMap(direction);
            // Three mappings, 1 to 10, 1 to 11 and 2 to 11; each call returns true even when it
            // displaces an earlier pair.
            Assert.True(map.SetMapping(1, 10));
            Assert.True(map.SetMapping(1, 11));
            Assert.True(map.SetMapping(2, 11));
            // Forward-unique keeps one target per source, so 1 to 11 displaces 1 to 10;
            // backward-unique keeps one source per target, so 2 to 11 displaces 1 to 11; two-way
            // does both and leaves only 2 to 11.
            Assert.Equal((from1, to11, to10), (string.Join(",", map.GetMappingsForward(1)), string.Join(",", map.GetMappingsBackward(11)),
                string.Join(",", map.GetMappingsBackward(10))));
        }
    }
}
