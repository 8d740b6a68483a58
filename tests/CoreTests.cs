/*
 * Tests the database lifecycle and core services. These cover saving, opening, copying and
 * deleting database folders; the active database and Command; copying cells within and across
 * databases; how native failures surface through ErrorManager; cell settings; simulation setups;
 * Value expressions; variable servers; and Locale. Databases obtained with Database.Open are not
 * owned by a TestDb, so each test closes them itself. The ErrorManager test changes static
 * settings and restores the throwing defaults in a finally block, so the tests after it still see
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.SIwave;
using Xunit;
using PadstackInstance = Melmedex.Prireza.Edb.Cell.Primitive.PadstackInstance;

namespace Melmedex.Prireza.Tests
{
    public class CoreTests
    {
        [Fact]
        public void DatabaseSavesOpensCopiesAndDeletes()
        {
            // The copy goes to a fresh temp folder with a GUID in its name, so runs never share a
            // folder.
            string copyFolder = Path.Combine(Path.GetTempPath(), "edbtest-" + Guid.NewGuid().ToString("N"));
            string folder;
            using (var t = new TestDb("main"))
            {
                folder = t.Folder;
                Assert.True(Directory.Exists(t.Folder));
                Cell.Create(t.Db, CellType.FootprintCell, "fp");
                t.Db.SetSource("src");
                t.Db.SetSourceVersion("9.1");
                t.Db.SetProductProperty(ProductId.Designer, 7, "seven");
                Assert.Equal(t.Folder, t.Db.GetDirectory());
                Assert.True(t.Db.Save());
                // The second argument false opens a writable handle next to the one the TestDb
                // holds.
                Database saved = Database.Open(t.Folder, false);
                Assert.Equal(new[] { "main" }, saved.CircuitCells.Select(c => c.GetName()));
                Assert.False(saved.IsReadOnly());
                Assert.True(saved.Close());
                // SaveAs writes the database to the new folder and makes that folder its
                // directory.
                Assert.True(t.Db.SaveAs(copyFolder));
                Assert.Equal(copyFolder, t.Db.GetDirectory());
            }
            // Once the TestDb is disposed, the original folder no longer exists, while the copy
            // remains.
            Assert.False(Directory.Exists(folder));

            Database db = Database.Open(copyFolder, true);
            Assert.True(db.IsReadOnly());
            Assert.Equal(new[] { "main" }, db.CircuitCells.Select(c => c.GetName()));
            Assert.Equal(new[] { "fp" }, db.FootprintCells.Select(c => c.GetName()));
            Assert.Equal(("src", "9.1"), (db.GetSource(), db.GetSourceVersion()));
            Assert.True(db.GetProductProperty(ProductId.Designer, 7, out string prop));
            Assert.Equal("seven", prop);
            Assert.Equal(new[] { 7 }, db.GetProductPropertyIds(ProductId.Designer));
            db.GetVersion(out int major, out int minor);
            // The opened database reports version 1.0.
            Assert.Equal("1.0", major + "." + minor);
            // GetVersionByRelease returns "2.1" for the release "2.1".
            Assert.Equal("2.1", Database.GetVersionByRelease("2.1"));
            Database.SetRunAsStandAlone(true);
            Assert.True(Database.FindById(db.GetId()).IsSameAs(db));
            // Attaching by the raw handle value yields the same database as the open one.
            Assert.True(Database.Attach((ulong)db.EDBHandle.ToInt64()).IsSameAs(db));
            Assert.True(db.Close());
            Assert.True(Database.Delete(copyFolder));
            Assert.False(Directory.Exists(copyFolder));
        }

        [Fact]
        public void ActiveDatabaseAndCommand()
        {
            using var t = new TestDb("first");
            // SetActiveDatabase makes t.Db the database that Command reports as active.
            Database.SetActiveDatabase(t.Db);
            Assert.True(Database.GetActiveDatabase().IsSameAs(t.Db));
            var command = new Command();
            Layout seen = null;
            // Execute calls the delegate with the command itself, so GetActiveLayout inside it
            // gives the layout of the circuit cell named first.
            command.Execute(cmd => seen = cmd.GetActiveLayout());
            Assert.True(seen.GetCell().GetName() == "first");
            Assert.True(command.GetActiveDatabase().IsSameAs(t.Db));

            // An exception of the executor reaches the caller as it was thrown, and the command runs again.
            var ex = Assert.Throws<EDBErrorException>(() => command.Execute(cmd => Cell.Create(t.Db, CellType.CircuitCell, "")));
            // The stack trace still holds the failing Cell.Create frame.
            Assert.Contains("Cell.Create", ex.StackTrace);
            seen = null;
            command.Execute(cmd => seen = cmd.GetActiveLayout());
            Assert.NotNull(seen);
        }

        [Fact]
        public void CopyCellsGivesFreeNamesAndSkipsEmptyInput()
        {
            using var t = new TestDb("a");
            t.Cell.GetVariableServer().AddVariable("w", new Value("1mm"));
            // A copy within the same database gets a name other than the source's. It carries the
            // cell's variables: w = 1mm = 0.001.
            var copies = t.Db.CopyCells(new List<Cell> { t.Cell });
            Assert.Single(copies);
            Assert.NotEqual("a", copies[0].GetName());
            Assert.True(copies[0].GetVariableServer().GetVariableValue("w", out Value w));
            Assert.Equal(0.001, w.ToDouble(), 12);
            // An empty list or null returns null, not an empty list.
            Assert.Null(t.Db.CopyCells(new List<Cell>()));
            Assert.Null(t.Db.CopyCells(null));
            // The database now holds two top circuit cells, the original and its copy.
            Assert.Equal(2, t.Db.TopCircuitCells.Count());
        }

        [Fact]
        public void CopyCellsBringsPlacedCellsAlongAsOneSet()
        {
            using var a = new TestDb("top");
            using var b = new TestDb("other");
            Cell mid = Cell.Create(a.Db, CellType.CircuitCell, "mid");
            // The hierarchy runs top, then U1 placing mid, then U2 placing sub. Only top is passed
            // to CopyCells.
            CellInstance.Create(a.Layout, "U1", mid.GetLayout());
            CellInstance.Create(mid.GetLayout(), "U2", Cell.Create(a.Db, CellType.CircuitCell, "sub").GetLayout());
            var copies = b.Db.CopyCells(new List<Cell> { a.Cell });
            // The placed cells are copied along with it, and the result lists the parents before
            // their children.
            Assert.Equal(new[] { "top", "mid", "sub" }, copies.Select(c => c.GetName()));
            // mid and sub are placed inside top, so in b only top joins the existing top cell
            // other.
            Assert.Equal(new[] { "other", "top" }, b.Db.TopCircuitCells.Select(c => c.GetName()));
            Assert.True(b.Db.Save());
            a.Db.Close();
            // The copy's instance still resolves to the copied mid after the source database is
            // closed.
            Assert.Equal("mid", CellInstance.FindByName(copies[0].GetLayout(), "U1").GetReferenceLayout().GetCell().GetName());
            Database reopened = Database.Open(b.Folder, true);
            Layout midLayout = Cell.FindByName(reopened, CellType.CircuitCell, "mid").GetLayout();
            Assert.Equal("sub", CellInstance.FindByName(midLayout, "U2").GetReferenceLayout().GetCell().GetName());
            reopened.Close();
        }

        [Fact]
        public void CopyCellsIntoAnotherDatabaseBringsTheDefinitionsAlong()
        {
            using var a = new TestDb("brd");
            using var b = new TestDb("other");
            // The stackup below refers to these materials by name.
            MaterialDef.Create(a.Db, "copper");
            MaterialDef.Create(a.Db, "FR4");
            var lc = new LayerCollection();
            lc.AddLayerBottom(new StackupLayer("top", LayerType.SignalLayer, new Value("35um"), new Value("0.235mm"), "copper"));
            lc.AddLayerBottom(new StackupLayer("diel", LayerType.DielectricLayer, new Value("0.2mm"), new Value("35um"), "FR4"));
            lc.AddLayerBottom(new StackupLayer("bot", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            Assert.True(a.Layout.SetLayerCollection(lc));
            var top = a.Layout.GetLayerCollection().Layers(LayerTypeSet.SignalLayerSet).First();
            Net n1 = Net.Create(a.Layout, "N1");
            foreach (var (name, def) in new[] { ("v1", "via10"), ("v2", "via20") })
                PadstackInstance.Create(a.Layout, n1, name, PadstackDef.Create(a.Db, def), new PointData(0, 0), new Value(0), top, top, null, null);
            ComponentDef.Create(a.Db, "RES0402", Cell.Create(a.Db, CellType.FootprintCell, "fp"));
            Component.Create(a.Layout, "R1", "RES0402");
            // b already holds a definition named via20, so the copy must not add a second one.
            PadstackDef.Create(b.Db, "via20");
            Cell copy = b.Db.CopyCells(new List<Cell> { a.Cell })[0];
            a.Db.Close();
            // Check runs on the live copy and again after saving and reopening, so both the copy
            // and its saved form are tested.
            void Check(Database db, Layout layout)
            {
                var defs = layout.PadstackInstances.Select(p => p.GetPadstackDef()).ToList();
                Assert.Equal(new[] { "via10", "via20" }, defs.Select(d => d.GetName()));
                // Each instance's definition is the one found by name in the target database.
                // Together with the list below, this shows via20 was reused and via10 was added
                // once.
                Assert.True(defs.All(d => d.IsSameAs(PadstackDef.FindByName(db, d.GetName()))));
                Assert.Equal(new[] { "via10", "via20" }, db.PadstackDefs.Select(d => d.GetName()).OrderBy(n => n));
                Assert.Equal(new[] { "RES0402" }, db.ComponentDefs.Select(d => d.GetName()));
                Assert.Equal("RES0402", Component.FindByName(layout, "R1").GetComponentDef().GetName());
                Assert.Equal("fp", db.ComponentDefs.Single().GetFootprintCell().GetName());
                // The ordinal sort puts "FR4" before "copper" because uppercase letters come
                // first.
                Assert.Equal(new[] { "FR4", "copper" }, db.MaterialDefs.Select(m => m.GetName()).OrderBy(n => n, StringComparer.Ordinal));
            }
            Check(b.Db, copy.GetLayout());
            Assert.True(b.Db.Save());
            Database reopened = Database.Open(b.Folder, true);
            Check(reopened, Cell.FindByName(reopened, CellType.CircuitCell, "brd").GetLayout());
            reopened.Close();
        }

        [Fact]
        public void NativeErrorsSurfaceAsExceptions()
        {
            using var t = new TestDb("dup");
            // An empty cell name throws.
            Assert.Throws<EDBErrorException>(() => Cell.Create(t.Db, CellType.CircuitCell, ""));
            // The TestDb's cell is already named dup, so a second cell of that name throws, and
            // the message names it.
            var ex = Assert.Throws<EDBErrorException>(() => Cell.Create(t.Db, CellType.CircuitCell, "dup"));
            Assert.Contains("dup", ex.Message);
            Cell gone = Cell.Create(t.Db, CellType.CircuitCell, "gone");
            Assert.True(gone.Delete());
            Assert.False(gone.Delete());                                            // a second delete is silent
            // Calls on a deleted cell throw.
            Assert.Throws<EDBErrorException>(() => gone.GetName());
            string empty = Path.Combine(Path.GetTempPath(), "edbtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(empty);
            // An empty directory is not a database, so opening it throws.
            Assert.Throws<EDBErrorException>(() => Database.Open(empty, false));
            Directory.Delete(empty);
            Assert.Throws<EDBErrorException>(() => t.Db.SaveAs(""));
            // A refused SaveAs leaves the database's directory unchanged.
            Assert.Equal(t.Folder, t.Db.GetDirectory());
        }

        [Fact]
        public void ARefusalReportedOnlyByItsResultLeavesNoMessage()
        {
            using var t = new TestDb();
            // Scale on a closed database returns false.
            Assert.True(t.Db.Close());
            Assert.False(t.Db.Scale(2));                                            // Scale collects no messages
            using var next = new TestDb();                                          // so Database.Create runs clean
        }

        [Fact]
        public void RaisedThrowSeverityLogsInsteadOfThrowing()
        {
            using var t = new TestDb();
            var logged = new List<string>();
            var stacks = new List<string>();
            // With the throw threshold at Fatal, an Error-level failure is logged instead of
            // thrown. Cell.Create then returns a null cell.
            ErrorManager.ThrowSeverity = Severity.Fatal;
            // Each log entry is built as severity, colon, message, which is why the entry must
            // start with "Error:".
            ErrorManager.Logger = (s, m) => logged.Add(s + ":" + m);
            ErrorManager.LoggerWithStack = (s, m, st) => stacks.Add(st);
            ErrorManager.DisableLoggedErrorDialog();
            try
            {
                Cell cell = Cell.Create(t.Db, CellType.CircuitCell, "");
                Assert.True(cell.IsNull());
                Assert.Single(logged);
                Assert.StartsWith("Error:", logged[0]);
                // The stack logger receives one entry for the one failure.
                Assert.Single(stacks);
            }
            finally
            {
                // Restores the throwing defaults and clears the loggers, so later tests again get
                // exceptions.
                ErrorManager.ThrowSeverity = Severity.Error;
                ErrorManager.Logger = null;
                ErrorManager.LoggerWithStack = null;
                ErrorManager.EnableLoggedErrorDialog();
            }
        }

        [Fact]
        public void CellPropertiesAndSettingsComeBack()
        {
            using var t = new TestDb("c");
            // FindByName returns the very handle of the TestDb's cell.
            Assert.Equal(t.Cell.EDBHandle, Cell.FindByName(t.Db, CellType.CircuitCell, "c").EDBHandle);
            // A negative id and a lookup under the wrong cell type both find nothing.
            Assert.True(Cell.FindById(t.Db, CellType.CircuitCell, -5).IsNull());
            Assert.True(Cell.FindByName(t.Db, CellType.FootprintCell, "c").IsNull());
            Assert.True(t.Cell.SetName("renamed"));
            Assert.Equal("renamed", t.Cell.GetName());
            t.Cell.SetBlackBox(true);
            t.Cell.SetSuppressPads(true);
            t.Cell.SetDesignMode(2);
            // Anti-pads are off by default, while the two flags set above read back as set.
            Assert.True(t.Cell.IsBlackBox() && t.Cell.GetSuppressPads() && !t.Cell.GetAntiPadsAlwaysOn());
            Assert.True(t.Cell.SetAntiPadsAlwaysOn(true) && t.Cell.GetAntiPadsAlwaysOn());
            Assert.True(t.Cell.SetProductProperty(ProductId.Designer, 3, "three"));
            Assert.True(t.Cell.GetProductProperty(ProductId.Designer, 3, out string prop) && prop == "three");
            Assert.Equal(new[] { 3 }, t.Cell.GetProductPropertyIds(ProductId.Designer));
            Assert.False(t.Cell.IsFootprint() || t.Cell.IsSymbolicFootprint());
            // The design mode 2 is returned as set.
            Assert.Equal(2, t.Cell.GetDesignMode());
            Assert.True(t.Cell.GetDatabase().IsSameAs(t.Db));
            // The flattened layout belongs to the same, renamed cell.
            Assert.Equal("renamed", t.Cell.GetFlattenedLayout().GetCell().GetName());
            // The first flag is IncludeTempDependence, as the check below reads it. The
            // temperature keeps its text "25cel".
            t.Cell.SetTemperatureSettings(new TemperatureSettings(true, false, new Value("25cel")));
            TemperatureSettings temp = t.Cell.GetTemperatureSettings();
            Assert.True(temp.IncludeTempDependence);
            Assert.Equal("25cel", temp.Temperature.ToString());
            // HFSSExtentInfo is read, changed and written back whole. 5GHz reads back as 5e9.
            HFSSExtentInfo info = t.Cell.GetHFSSExtentInfo();
            info.AirBoxHorizontalExtent = new Tuple<double, bool>(0.25, false);
            info.OperatingFreq = new Value("5GHz");
            t.Cell.SetHFSSExtentInfo(info);
            HFSSExtentInfo back = t.Cell.GetHFSSExtentInfo();
            Assert.Equal(new Tuple<double, bool>(0.25, false), back.AirBoxHorizontalExtent);
            Assert.Equal(5e9, back.OperatingFreq.ToDouble());
        }

        [Fact]
        public void SimulationSetupsRoundTripOnACell()
        {
            using var t = new TestDb();
            // h1 is disabled before it is added, to check that settings survive storage on the
            // cell.
            var hfss = new HFSSSimulationSetup(new SimSetupInfo<HFSSSimulationSettings> { Name = "h1" });
            hfss.GetSimSetupInfo().SimulationSettings.Enabled = false;
            var dcir = new SIWaveDCIRSimulationSetup(new SimSetupInfo<SIWDCIRSimulationSettings> { Name = "d1" });
            Assert.True(t.Cell.AddSimulationSetup(hfss));
            Assert.True(t.Cell.AddSimulationSetup(dcir));
            var setups = t.Cell.SimulationSetups.ToList();
            // Setups come back in the order added, with their setup types.
            Assert.Equal(new[] { "h1", "d1" }, setups.Select(s => s.GetName()));
            Assert.Equal(new[] { SimulationSetupType.kHFSS, SimulationSetupType.kSIWaveDCIR }, setups.Select(s => s.GetType()));
            Assert.False(((HFSSSimulationSetup)setups[0]).GetSimSetupInfo().SimulationSettings.Enabled);
            Assert.False(t.Cell.Validate("h1"));                                    // no layers, no nets
            var lc = new LayerCollection();
            lc.AddLayerTop(new StackupLayer("top", LayerType.SignalLayer, new Value("35um"), new Value(0), "copper"));
            Assert.True(t.Layout.SetLayerCollection(lc));
            Net.Create(t.Layout, "n");
            // After a layer and a net exist, h1 validates. A setup name that does not exist fails
            // validation.
            Assert.True(t.Cell.Validate("h1") && !t.Cell.Validate("none"));
            Assert.True(t.Cell.DeleteSimulationSetup("h1"));
            Assert.Equal(new[] { "d1" }, t.Cell.SimulationSetups.Select(s => s.GetName()));
            // A setup with an empty name is refused by returning false, not by throwing.
            Assert.False(t.Cell.AddSimulationSetup(new HFSSSimulationSetup(new SimSetupInfo<HFSSSimulationSettings> { Name = "" })));
        }

        [Fact]
        public void ValuesEvaluateUnitsVariablesAndComplexNumbers()
        {
            using var t = new TestDb();
            Assert.Equal(2.5, new Value(2.5).ToDouble());
            // Lengths evaluate in meters: 2mm + 3mm = 0.005.
            Assert.Equal(0.005, new Value("2mm+3mm").ToDouble(), 12);
            // -(2+3)×2^2+6 = -5×4+6 = -14, so ^ is a power that binds tighter than *.
            Assert.Equal(-14.0, new Value("-(2+3)*2^2+6").ToDouble(), 12);
            // 1000mil is one inch, 0.0254 m.
            Assert.Equal(0.0254, new Value("1000mil").ToDouble(), 12);
            VariableServer dbServer = t.Db.GetVariableServer();
            VariableServer cellServer = t.Cell.GetVariableServer();
            dbServer.AddVariable("$w", new Value("1mm"), true);
            cellServer.AddVariable("h", new Value("$w*3"));
            // h = $w×3 = 3mm, so $w×2 + h = 2mm + 3mm = 0.005. The database variable $w is reached
            // through the cell's server.
            var v = new Value("$w*2+h", cellServer);
            Assert.Equal(0.005, v.ToDouble(), 12);
            // The value is parametric because it refers to variables. A plain quantity with a unit
            // is not.
            Assert.True(v.IsParametric());
            Assert.False(new Value("3um").IsParametric());
            Assert.Equal(new Tuple<double, double>(1, 2), new Value(new Tuple<double, double>(1, 2)).ToComplex());
            Assert.Equal(new Tuple<double, double>(1.5, -2), new Value(new Tuple<double, double>(1.5, -2)).ToComplex());
            Assert.True(new Value("1mm").IsEqual(0.001));
            Assert.Equal(new[] { 1.5, 2.0 }, Value.ToDoubleArray(Value.FromDoubleArray(new[] { 1.5, 2.0 })));
            // An undefined variable throws when the value is evaluated.
            Assert.Throws<EDBErrorException>(() => new Value("nosuchvar*2").ToDouble());
            // Inside the CommaDecimalCulture scope, text with a decimal point still evaluates as
            // before, both through the implicit string conversion and in the unit comparison.
            using (new CommaDecimalCulture())
            {
                Assert.Equal(1.5, ((Value)"1.5").ToDouble());
                Assert.True(new Value("1mm").IsEqual(0.001));
            }
        }

        [Fact]
        public void VariableServersKeepVariables()
        {
            using var t = new TestDb();
            VariableServer vs = t.Cell.GetVariableServer();
            // A variable added with true reports as a parameter. The menu variable does not.
            Assert.True(vs.AddVariable("a", new Value("1mm"), true));
            // Menu index 1 selects the second choice, so m reads 2um.
            Assert.True(vs.AddMenuVariable("m", 1, new List<Value> { new Value("1um"), new Value("2um") }));
            Assert.True(vs.IsVariableParameter("a"));
            Assert.False(vs.IsVariableParameter("m"));
            Assert.True(vs.GetVariableValue("m", out Value m));
            Assert.Equal("2um", m.ToString());
            // a becomes m×2 = 2um × 2 = 4e-6.
            Assert.True(vs.SetVariableValue("a", new Value("m*2")));
            Assert.True(vs.GetVariableValue("a", out Value a));
            Assert.Equal(4e-6, a.ToDouble(), 15);
            Assert.True(vs.SetVariableDescription("a", "width"));
            Assert.Equal("width", vs.GetVariableDescription("a"));
            // Names are listed in the order the variables were added.
            Assert.Equal(new[] { "a", "m" }, vs.GetAllVariableNames());
            Assert.True(vs.DeleteVariable("m"));
            Assert.False(vs.GetVariableValue("m", out _));
            // Adding an existing name throws, and so does deleting a name that is gone.
            Assert.Throws<EDBErrorException>(() => vs.AddVariable("a", new Value(1)));
            Assert.Throws<EDBErrorException>(() => vs.DeleteVariable("m"));
        }

        [Fact]
        public void LocaleIsSetAndRead()
        {
            // SetLocale returns the locale now in effect, and GetLocale reads the same value back.
            Assert.Equal("C", Locale.SetLocale(1, "C"));
            Assert.Equal("C", Locale.GetLocale(1));
            // ConfigThreadLocale(true) returns 1.
            Assert.Equal(1, Locale.ConfigThreadLocale(true));
            // An unknown locale name throws.
            Assert.Throws<EDBErrorException>(() => Locale.SetLocale(1, "no_such_locale"));
        }
    }
}
