/*
 * Exercises the component-property, model and simulation-settings wrappers. Each test builds
 * editable objects, hands them to a component, property, model or component definition, and checks
 * what comes back. The rules checked again and again are these. Setters keep a copy, so later
 * edits to the original do not show. Getters return read-only objects that throw
 * ReadOnlyModificationAttemptException when changed, while Clone gives an editable, separate copy.
 * Text with units, expressions or variables resolves to SI numbers, and bad input raises
 * EDBErrorException. Tests that need a database use TestDb, disposed by using, and DbWithVariables
 * adds two variables and a part definition to it.
 */
using System;
using System.Linq;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class ComponentModelTests
    {
        /// <summary>
        /// Lets the theories pick a property class by text: "RLC" and "IC" map to their own
        /// classes, and any other text gives an IO property.
        /// </summary>
        static ComponentProperty NewProperty(string kind) => kind switch
        {
            "RLC" => new RLCComponentProperty(),
            "IC" => new ICComponentProperty(),
            _ => new IOComponentProperty(),
        };

        [Fact]
        public void ComponentKeepsACopyOfItsProperty()
        {
            using var t = new TestDb();
            // A component needs a component definition, which is built on a footprint cell;
            // Component.Create then names that definition, "CAP0402".
            var fp = Cell.Create(t.Db, CellType.FootprintCell, "fp0402");
            ComponentDef.Create(t.Db, "CAP0402", fp);
            var comp = Component.Create(t.Layout, "C1", "CAP0402");

            var prop = new RLCComponentProperty();
            Assert.True(prop.SetPackageMountingOffset("0.05mm"));
            Assert.True(prop.SetEnabled(true));
            Assert.True(prop.SetPackageDef(PackageDef.Create(t.Db, "pkg0402")));
            var model = new PinPairModel();
            // The Rlc arguments run R, R enabled, L, L enabled, C, C enabled, parallel, so this
            // sets only C, to 100nF, which is 1e-7 F.
            model.SetPinPairRlc(new PinPair("1", "2"), new Rlc(0, false, 0, false, "100nF", true, false));
            Assert.True(prop.SetModel(model));
            Assert.True(comp.SetComponentProperty(prop));
            // Disabling the original after it was set must not reach the component, because the
            // component keeps its own copy; the next lines read back true.
            prop.SetEnabled(false);

            var got = Assert.IsType<RLCComponentProperty>(comp.GetComponentProperty());
            Assert.True(got.IsEnabled());
            Assert.Equal("0.05mm", got.GetPackageMountingOffset().ToString());
            Assert.Equal("pkg0402", got.GetPackageDef().GetName());
            var gotModel = Assert.IsType<PinPairModel>(got.GetModel());
            // 100nF resolves to 1e-7, compared to 15 decimal places.
            Assert.Equal(1e-7, gotModel.GetPinPairRlc(new PinPair("1", "2")).C.ToDouble(), 15);
            // The property that comes back is read-only, so even replacing its model throws.
            Assert.Throws<ReadOnlyModificationAttemptException>(() => got.SetModel(new NetlistModel()));
        }

        [Theory]
        [InlineData("RLC")]
        [InlineData("IC")]
        [InlineData("IO")]
        public void CloneKeepsTheKindAndIsSeparate(string kind)
        {
            ComponentProperty prop = NewProperty(kind);
            prop.SetPackageMountingOffset("0.2mm");
            // The clone is taken at 0.2mm; Assert.IsType checks the exact type, so the clone must
            // be the same subclass, not just some ComponentProperty.
            ComponentProperty copy = prop.Clone();
            Assert.IsType(prop.GetType(), copy);
            prop.SetPackageMountingOffset("1mm");
            // The original was moved to 1mm after cloning, yet the copy still reads 0.2mm, which
            // is 2e-4 m.
            Assert.Equal("0.2mm", copy.GetPackageMountingOffset().ToString());
            Assert.Equal(2e-4, copy.GetPackageMountingOffset().ToDouble(), 12);
        }

        [Fact]
        public void IcPropertyHoldsCopiesOfDieSolderBallAndPortProperties()
        {
            var ic = new ICComponentProperty();
            // GetType here is DieProperty's own method returning a DieType, not object.GetType; a
            // new IC property starts with no die.
            Assert.Equal(DieType.NoDie, ic.GetDieProperty().GetType());

            var die = new DieProperty();
            die.SetType(DieType.WireBond);
            die.SetOrientation(DieOrientation.ChipDown);
            die.SetHeight("0.1mm");
            var ball = new SolderBallProperty();
            ball.SetShape(SolderballShape.Spheroid);
            ball.SetPlacement(SolderballPlacement.BelowPadstack);
            // Both diameters are given as text with units: 0.3mm and 0.35mm come back as 3e-4 and
            // 3.5e-4.
            ball.SetDiameter("0.3mm", "0.35mm");
            ball.SetHeight(2e-4);
            ball.SetMaterialName("solder");
            var port = new PortProperty();
            port.SetReferenceHeight("0.05mm");
            port.SetReferenceSizeAuto(true);
            port.SetReferenceSize(1e-3, 2e-3);
            Assert.True(ic.SetDieProperty(die));
            Assert.True(ic.SetSolderBallProperty(ball));
            Assert.True(ic.SetPortProperty(port));
            // These edits come after the properties were set on the IC property, so the values
            // read back below are still WireBond and "solder".
            die.SetType(DieType.FlipChip);
            ball.SetMaterialName("copper");

            var gotDie = ic.GetDieProperty();
            Assert.Equal(DieType.WireBond, gotDie.GetType());
            Assert.Equal(DieOrientation.ChipDown, gotDie.GetOrientation());
            // 0.1mm reads back as 1e-4 m, while GetHeightValue keeps the text as it was given.
            Assert.Equal(1e-4, gotDie.GetHeight(), 12);
            Assert.Equal("0.1mm", gotDie.GetHeightValue().ToString());
            var gotBall = ic.GetSolderBallProperty();
            Assert.Equal(SolderballShape.Spheroid, gotBall.GetShape());
            Assert.Equal(SolderballPlacement.BelowPadstack, gotBall.GetPlacement());
            Assert.True(gotBall.GetDiameter(out double d1, out double d2));
            Assert.Equal(3e-4, d1, 12);
            Assert.Equal(3.5e-4, d2, 12);
            Assert.True(gotBall.GetDiameterValue(out Value v1, out _));
            Assert.Equal("0.3mm", v1.ToString());
            Assert.Equal(2e-4, gotBall.GetHeight(), 12);
            Assert.Equal("solder", gotBall.GetMaterialName());
            // A spheroid with a nonzero diameter counts as using a solder ball; see the
            // UsesSolderball theory below.
            Assert.True(gotBall.UsesSolderball());
            var gotPort = ic.GetPortProperty();
            Assert.Equal(5e-5, gotPort.GetReferenceHeight(), 12);
            Assert.True(gotPort.GetReferenceSizeAuto());
            Assert.True(gotPort.GetReferenceSize(out double x, out double y));
            Assert.Equal((1e-3, 2e-3), (x, y));

            // What comes back is read-only; its Clone is an editable, separate copy.
            Assert.Throws<ReadOnlyModificationAttemptException>(() => ((DieProperty)gotDie).SetType(DieType.NoDie));
            Assert.Throws<ReadOnlyModificationAttemptException>(() => ((PortProperty)gotPort).SetReferenceSizeAuto(false));
            var editable = gotBall.Clone();
            Assert.True(editable.SetShape(SolderballShape.Cylinder));
            // Changing the clone leaves the read-only original at Spheroid.
            Assert.Equal(SolderballShape.Spheroid, gotBall.GetShape());
            Assert.True(gotDie.Clone().SetType(DieType.NoDie));
            Assert.True(gotPort.Clone().SetReferenceSizeAuto(false));
            // The clones of the die and the port were edited, yet the read-only originals still
            // report WireBond and auto size.
            Assert.Equal((DieType.WireBond, true), (gotDie.GetType(), gotPort.GetReferenceSizeAuto()));
        }

        [Fact]
        public void IoPropertyHoldsSolderBallAndPortProperties()
        {
            var io = new IOComponentProperty();
            // A new IO property's solder ball is not in use until a shape and a diameter are set.
            Assert.False(io.GetSolderBallProperty().UsesSolderball());
            var ball = new SolderBallProperty();
            ball.SetShape(SolderballShape.Cylinder);
            ball.SetDiameter(2e-4, 2e-4);
            var port = new PortProperty();
            port.SetReferenceSize("1mm", "w");
            Assert.True(io.SetSolderBallProperty(ball));
            Assert.True(io.SetPortProperty(port));
            Assert.Equal(SolderballShape.Cylinder, io.GetSolderBallProperty().GetShape());
            // The Value getters give back both sizes as the texts they were set with.
            Assert.True(io.GetPortProperty().GetReferenceSizeValue(out Value x, out Value y));
            Assert.Equal(("1mm", "w"), (x.ToString(), y.ToString()));
        }

        // $dh is a database variable, rval a variable of the cell.
        static TestDb DbWithVariables()
        {
            var t = new TestDb();
            // $dh is 0.25mm, which is 2.5e-4 m, and rval is 4.7kOhm. The footprint cell "fp"
            // carries the definition "PART" that components use below.
            t.Db.GetVariableServer().AddVariable("$dh", new Value("0.25mm"), true);
            t.Cell.GetVariableServer().AddVariable("rval", new Value("4.7kOhm"));
            ComponentDef.Create(t.Db, "PART", Cell.Create(t.Db, CellType.FootprintCell, "fp"));
            return t;
        }

        [Fact]
        public void ComponentPropertyReadsAndFollowsTheVariables()
        {
            using var t = DbWithVariables();
            var ic = new ICComponentProperty();
            var die = new DieProperty();
            die.SetHeight("$dh");
            var ball = new SolderBallProperty();
            ball.SetShape(SolderballShape.Cylinder);
            // "$dh/2" gives 1.25e-4, as checked against d2 further down.
            ball.SetDiameter("$dh", "$dh/2");
            var port = new PortProperty();
            port.SetReferenceHeight("$dh");
            var model = new PinPairModel();
            // R is "$dh*1e6": 2.5e-4 times 1e6 gives 250, as read back further down.
            model.SetPinPairRlc(new PinPair("1", "2"), new Rlc("$dh*1e6", true, 0, false, 0, false, false));
            // With &&, a setter that returns false stops the ones after it, and the assert then
            // fails.
            Assert.True(ic.SetDieProperty(die) && ic.SetSolderBallProperty(ball) && ic.SetPortProperty(port));
            Assert.True(ic.SetPackageMountingOffset("$dh") && ic.SetModel(model));
            var u1 = Component.Create(t.Layout, "U1", "PART");
            Assert.True(u1.SetComponentProperty(ic));

            var got = Assert.IsType<ICComponentProperty>(u1.GetComponentProperty());
            var gotDie = got.GetDieProperty();
            Assert.Equal(2.5e-4, gotDie.GetHeightValue().ToDouble(), 12);
            Assert.True(got.GetSolderBallProperty().GetDiameter(out double d1, out double d2));
            // The tuples are compared exactly, so each diameter is rounded to 12 places first.
            Assert.Equal((2.5e-4, 1.25e-4), (Math.Round(d1, 12), Math.Round(d2, 12)));
            Assert.True(got.GetSolderBallProperty().UsesSolderball());
            Assert.Equal(2.5e-4, got.GetPortProperty().GetReferenceHeight(), 12);
            Assert.Equal(2.5e-4, got.GetPackageMountingOffset().ToDouble(), 12);
            Assert.Equal(250, ((PinPairModel)got.GetModel()).GetPinPairRlc(new PinPair("1", "2")).R.ToDouble(), 9);
            // $dh becomes 0.5mm after gotDie was read, and gotDie now reports 5e-4, so the die
            // follows the variable instead of keeping the number from when it was set.
            Assert.True(t.Db.GetVariableServer().SetVariableValue("$dh", new Value("0.5mm")));
            Assert.Equal(5e-4, gotDie.GetHeight(), 12);
        }

        [Fact]
        public void ComponentValueAndFreeDieReadTheVariables()
        {
            using var t = DbWithVariables();
            var rlc = new RLCComponentProperty();
            var model = new PinPairModel();
            model.SetPinPairRlc(new PinPair("1", "2"), new Rlc("rval", true, 0, false, 0, false, false));
            Assert.True(rlc.SetModel(model));
            var r1 = Component.Create(t.Layout, "R1", "PART");
            Assert.True(r1.SetComponentProperty(rlc));
            var got = (PinPairModel)r1.GetComponentProperty().GetModel();
            // rval, at 4.7kOhm, resolves to 4700 ohms on the component's model.
            Assert.Equal(4700, got.GetPinPairRlc(new PinPair("1", "2")).R.ToDouble(), 9);

            var die = new DieProperty();
            // A die that is on no component still resolves $dh when the Value is built with the
            // database's variable server: 0.25mm gives 2.5e-4.
            Assert.True(die.SetHeight(new Value("$dh", t.Db.GetVariableServer())));
            Assert.Equal(2.5e-4, die.GetHeight(), 12);
        }

        // A plain number takes the double entry points, anything else the Value ones.
        [Theory]
        [InlineData("0.0001")]
        [InlineData("0.1mm")]
        [InlineData("(0.05+0.05)*1mm")]
        public void HeightsAndDiametersTakeNumbersAndExpressions(string text)
        {
            var die = new DieProperty();
            // Each of the three texts evaluates to 1e-4 m: a bare 0.0001, 0.1mm, and
            // (0.05+0.05)*1mm.
            Assert.True(die.SetHeight(text));
            Assert.Equal(1e-4, die.GetHeight(), 12);
            var ball = new SolderBallProperty();
            // One call takes a text and a double together; the second diameter reads back as 2e-4.
            Assert.True(ball.SetDiameter(text, 2e-4));
            Assert.True(ball.GetDiameter(out double d1, out double d2));
            Assert.Equal((1e-4, 2e-4), (Math.Round(d1, 12), Math.Round(d2, 12)));
            var port = new PortProperty();
            Assert.True(port.SetReferenceHeight(text));
            Assert.Equal(1e-4, port.GetReferenceHeight(), 12);
        }

        [Theory]
        [InlineData(SolderballShape.Cylinder, 3e-4, true)]
        [InlineData(SolderballShape.Spheroid, 0.0, false)]
        [InlineData(SolderballShape.NoSolderball, 3e-4, false)]
        [InlineData(SolderballShape.UnknownSolderballShape, 3e-4, false)]
        public void UsesSolderballNeedsAShapeAndADiameter(SolderballShape shape, double diameter, bool uses)
        {
            // Only Cylinder with 3e-4 counts as in use. A spheroid with diameter zero does not,
            // and NoSolderball and UnknownSolderballShape do not, despite the nonzero diameter.
            var ball = new SolderBallProperty();
            ball.SetShape(shape);
            ball.SetDiameter(diameter, diameter);
            Assert.Equal(uses, ball.UsesSolderball());
        }

        [Fact]
        public void SolderBallRefusesAnUnknownShape()
        {
            // For this cast value SetShape throws EDBErrorException instead of returning false.
            Assert.Throws<EDBErrorException>(() => new SolderBallProperty().SetShape((SolderballShape)9));
        }

        [Fact]
        public void PinPairModelKeepsOneRlcPerPinPair()
        {
            var model = new PinPairModel();
            var p12 = new PinPair("1", "2");
            var p23 = new PinPair("2", "3");
            Assert.True(model.SetPinPairRlc(p12, new Rlc("50ohm", true, "1nH", true, 0, false, false)));
            Assert.True(model.SetPinPairRlc(p23, new Rlc(10, true, 0, false, "1pF", true, true)));
            // Setting 1-2 again replaces its Rlc in place: the pair list still reads 1-2, 2-3, in
            // that order.
            Assert.True(model.SetPinPairRlc(p12, new Rlc("75ohm", true, "1nH", false, 0, false, true)));
            Assert.Equal(new[] { "1-2", "2-3" }, model.PinPairs.Select(p => p.FirstPin + "-" + p.SecondPin));

            Rlc rlc = model.GetPinPairRlc(p12);
            Assert.Equal("75ohm", rlc.R.ToString());
            Assert.Equal(75, rlc.R.ToDouble());
            // The second Rlc for 1-2 enabled only R and was parallel, and that is what is read
            // back.
            Assert.Equal((true, false, false, true), (rlc.REnabled, rlc.LEnabled, rlc.CEnabled, rlc.IsParallel));
            // The capacitance "1pF" is 1e-12 F, which times 1e12 gives 1.0 to 9 places.
            Assert.Equal(1.0, model.GetPinPairRlc(p23).C.ToDouble() * 1e12, 9);

            // The pair is ordered: 2-1 is not 1-2.
            Assert.Null(model.GetPinPairRlc(new PinPair("2", "1")));
            Assert.True(model.DeletePinPairRlc(p23));
            // Deleting a pair that is not there returns false instead of throwing; only 1-2 is
            // left.
            Assert.False(model.DeletePinPairRlc(p23));
            Assert.Null(model.GetPinPairRlc(p23));
            Assert.Single(model.PinPairs);
        }

        [Theory]
        [InlineData("1", "1")]
        [InlineData("", "2")]
        public void PinPairNeedsTwoDifferentPins(string first, string second)
        {
            var model = new PinPairModel();
            // The same pin twice, or an empty first pin, throws, and nothing is added.
            Assert.Throws<EDBErrorException>(() => model.SetPinPairRlc(new PinPair(first, second), new Rlc()));
            Assert.Empty(model.PinPairs);
        }

        /// <summary>
        /// Builds one model of each type with content that tells them apart; any other type gives a
        /// PinPairModel with pair A-B and a default Rlc.
        /// </summary>
        static Model NewModel(ModelType type)
        {
            switch (type)
            {
                case ModelType.NetlistModel:
                    var n = new NetlistModel();
                    n.SetNetlist("R1 1 2 50");
                    return n;
                case ModelType.SParameterModel:
                    var s = new SParameterModel();
                    s.SetComponentModelName("sp4");
                    s.SetReferenceNet("GND");
                    return s;
                case ModelType.SPICEModel:
                    var sp = new SPICEModel();
                    sp.SetModelName("buf");
                    sp.SetModelPath("/lib/buf.sp");
                    return sp;
                default:
                    var pp = new PinPairModel();
                    pp.SetPinPairRlc(new PinPair("A", "B"), new Rlc());
                    return pp;
            }
        }

        /// <summary>
        /// Sums up each model kind as one string. Pin names are joined without a separator, so pair
        /// A-B gives "AB"; a kind not listed gives null.
        /// </summary>
        static string Content(IModelReadOnly m) => m switch
        {
            NetlistModel n => n.GetNetlist(),
            SParameterModel s => s.GetComponentModelName() + "/" + s.GetReferenceNet(),
            SPICEModel sp => sp.GetSPICEName() + "@" + sp.GetSPICEFilePath(),
            PinPairModel pp => string.Join(",", pp.PinPairs.Select(p => p.FirstPin + p.SecondPin)),
            _ => null,
        };

        [Theory]
        [InlineData(ModelType.PinPairModel, "AB")]
        [InlineData(ModelType.NetlistModel, "R1 1 2 50")]
        [InlineData(ModelType.SParameterModel, "sp4/GND")]
        [InlineData(ModelType.SPICEModel, "buf@/lib/buf.sp")]
        public void ModelComesBackAsItsOwnKind(ModelType type, string content)
        {
            Model model = NewModel(type);
            Assert.Equal(type, model.GetModelType());
            var prop = new ICComponentProperty();
            Assert.True(prop.SetModel(model));
            IModelReadOnly got = prop.GetModel();
            // GetModel hands back the same concrete class that was set, with its content intact.
            Assert.Equal(model.GetType(), got.GetType());
            Assert.Equal(content, Content(got));
            // Clone of the read-only model gives an editable Model of the same type and content.
            Model copy = got.Clone();
            Assert.Equal(type, copy.GetModelType());
            Assert.Equal(content, Content(copy));
        }

        [Fact]
        public void RlcPropertyStartsWithAnEmptyPinPairModel()
        {
            // A new RLC property starts with an empty PinPairModel, while an IO property has no
            // model to get and throws.
            var rlc = Assert.IsType<PinPairModel>(new RLCComponentProperty().GetModel());
            Assert.Empty(rlc.PinPairs);
            Assert.Throws<EDBErrorException>(() => new IOComponentProperty().GetModel());
        }

        [Fact]
        public void SpiceModelMapsTerminalsToPins()
        {
            var model = new SPICEModel();
            Assert.True(model.SetSubCkt("BUF_X1"));
            Assert.True(model.AddTerminalPinPair("in", "1"));
            // A second mapping for the same terminal also returns true, and an empty pin throws.
            Assert.True(model.AddTerminalPinPair("in", "3"));
            Assert.Throws<EDBErrorException>(() => model.AddTerminalPinPair("out", ""));
            Assert.True(model.RemoveTerminalPinPair("in"));
            // After the one removal, no mapping for "in" is left: a second removal returns false.
            Assert.False(model.RemoveTerminalPinPair("in"));
        }

        [Fact]
        public void SimulationSettingsKeepTheirChoices()
        {
            var s = new SimulationSettings(SolverType.Nexxim, Interpolation.NxmLinear, Extrapolation.NxmLinearFromLast2Points,
                DCBehavior.NxmDCShortSignalToGround, Convolution.NxmIFFT, PassivityEnforcement.NxmConvexOptimization, true);
            Assert.Equal(SolverType.Nexxim, s.GetSolverType());
            // The getters return ints, here the values of the enum members passed to the
            // constructor.
            Assert.Equal(new[] { 1, 2, 6, 2, 2 },
                new[] { s.GetInterpolation(), s.GetExtrapolation(), s.GetDCBehavior(), s.GetConvolution(), s.GetPassivityEnforcement() });
            Assert.True(s.GetUseReciprocal());

            var copy = s.Clone();
            Assert.True(copy.SetUseReciprocal(false));
            Assert.True(copy.SetSolverType(SolverType.HSpice));
            Assert.Equal(SolverType.HSpice, copy.GetSolverType());
            Assert.True(s.GetUseReciprocal());
            Assert.Equal(SolverType.Nexxim, s.GetSolverType());
            // The clone was switched to HSpice, yet it keeps DC behavior 6, while the original
            // keeps Nexxim and reciprocal true.
            Assert.Equal(6, copy.GetDCBehavior());

            var plain = new SimulationSettings(SolverType.HSpice);
            // The one-argument constructor leaves interpolation at Invalid and reciprocal off.
            Assert.Equal((int)Interpolation.Invalid, plain.GetInterpolation());
            Assert.False(plain.GetUseReciprocal());
        }

        // Nexxim interpolates by step or linear (0, 1); HSpice also by spline and hybrid (2, 3).
        [Theory]
        [InlineData(SolverType.Nexxim, 1, true)]
        [InlineData(SolverType.Nexxim, 2, false)]
        [InlineData(SolverType.HSpice, 3, true)]
        [InlineData(SolverType.HSpice, 4, false)]
        public void InterpolationFollowsTheSolver(SolverType solver, int interpolation, bool ok)
        {
            var s = new SimulationSettings(solver);
            if (ok)
                Assert.True(s.SetInterpolation((Interpolation)interpolation));
            else
                Assert.Throws<EDBErrorException>(() => s.SetInterpolation((Interpolation)interpolation));
            // A refused value leaves the setting at its default, -1, which is
            // Interpolation.Invalid as the default in SimulationSettingsKeepTheirChoices shows.
            Assert.Equal(ok ? interpolation : -1, s.GetInterpolation());
        }

        [Fact]
        public void SimulationSettingsNeedAKnownSolver()
        {
            // The constructor throws for this solver value.
            Assert.Throws<EDBErrorException>(() => new SimulationSettings((SolverType)1));
        }

        [Fact]
        public void ComponentModelsKeepFileDesignAndSettings()
        {
            // An empty name gives a null wrapper instead of an exception.
            Assert.True(NPortComponentModel.Create("").IsNull());
            var nport = NPortComponentModel.Create("sparam");
            Assert.Equal("sparam", nport.GetName());
            Assert.True(nport.SetReferenceFile("/data/part.s4p"));
            Assert.Equal("/data/part.s4p", nport.GetReferenceFile());
            Assert.True(nport.SetSimulationSettings(new SimulationSettings(SolverType.HSpice, Interpolation.HSpiceSpline,
                Extrapolation.HSpiceCutOff, DCBehavior.HSpiceDCRationalApprox, Convolution.Invalid, PassivityEnforcement.HSpiceIFPV, true)));
            var hspice = nport.GetSimulationSettings(SolverType.HSpice);
            Assert.Equal((int)Interpolation.HSpiceSpline, hspice.GetInterpolation());
            Assert.Equal((int)DCBehavior.HSpiceDCRationalApprox, hspice.GetDCBehavior());
            // Settings read back per solver are read-only.
            Assert.Throws<ReadOnlyModificationAttemptException>(() => ((SimulationSettings)hspice).SetUseReciprocal(false));
            // No Nexxim settings stored: the defaults of that solver.
            var nexxim = nport.GetSimulationSettings(SolverType.Nexxim);
            Assert.Equal(SolverType.Nexxim, nexxim.GetSolverType());
            Assert.Equal((int)Interpolation.Invalid, nexxim.GetInterpolation());

            var link = DynamicLinkComponentModel.Create("link");
            Assert.Equal(ComponentModelType.DynamicLinkComponentModel, link.GetComponentModelType());
            Assert.True(link.SetReferenceFile("/data/board.aedt"));
            Assert.True(link.SetDesignName("package"));
            // An empty design name is refused with false, and the earlier name "package" is kept.
            Assert.False(link.SetDesignName(""));
            Assert.Equal(("/data/board.aedt", "package"), (link.GetReferenceFile(), link.GetDesignName()));
            Assert.True(link.IsSameAs(link));
            // IsSameAs is true for the same model and false across two different models.
            Assert.False(link.IsSameAs(nport));
        }

        [Fact]
        public void ComponentDefHoldsItsModels()
        {
            using var t = new TestDb();
            var def = ComponentDef.Create(t.Db, "IC1", Cell.Create(t.Db, CellType.FootprintCell, "fp"));
            var nport = NPortComponentModel.Create("sparam");
            var link = DynamicLinkComponentModel.Create("link");
            Assert.True(def.AddComponentModel(nport));
            Assert.True(def.AddComponentModel(link));
            // Names are unique within a definition: a second "link" throws even though it is of
            // another model type.
            Assert.Throws<EDBErrorException>(() => def.AddComponentModel(NPortComponentModel.Create("link")));

            var models = def.GetComponentModels();
            // GetComponentModels lists the models in the order they were added, each as its own
            // subclass.
            Assert.IsType<NPortComponentModel>(models[0]);
            Assert.IsType<DynamicLinkComponentModel>(models[1]);
            Assert.True(ComponentModel.FindByName(def, "link").IsSameAs(link));
            Assert.Equal(ComponentModelType.DynamicLinkComponentModel, ComponentModel.FindByName(def, "link").GetComponentModelType());
            Assert.True(ComponentModel.FindById(def, link.GetId()).IsSameAs(link));
            Assert.True(NPortComponentModel.FindByName(def, "sparam").IsSameAs(nport));
            // NPortComponentModel.FindByName finds only n-port models, so the dynamic link model
            // "link" gives a null wrapper.
            Assert.True(NPortComponentModel.FindByName(def, "link").IsNull());
            Assert.True(DynamicLinkComponentModel.FindById(def, link.GetId()).IsSameAs(link));

            Assert.True(def.RemoveComponentModel(nport));
            // Removing a model twice throws, unlike DeletePinPairRlc, which returns false.
            Assert.Throws<EDBErrorException>(() => def.RemoveComponentModel(nport));
            Assert.Equal(new[] { "link" }, def.GetComponentModels().Select(m => m.GetName()));
            Assert.True(ComponentModel.FindByName(def, "sparam").IsNull());
        }
    }
}
