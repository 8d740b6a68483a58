/*
 * Exercises material and dataset definitions through xUnit facts. It covers creating, finding,
 * listing and deleting materials, and setting, reshaping, evaluating and removing their
 * properties. It also covers attaching quadratic thermal modifiers, storing the three dielectric
 * model kinds, importing materials from an XML control file, and holding dataset points. Facts
 * that need a database open their own TestDb in a using declaration, so no state passes between
 * facts. Hard faults are expected as EDBErrorException, while soft refusals show up as false
 * returns that a later read confirms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using Melmedex.Prireza.Edb;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    public class MaterialTests
    {
        [Fact]
        public void MaterialDefsAreCreatedFoundListedAndDeleted()
        {
            using var t = new TestDb();
            var fr4 = MaterialDef.Create(t.Db, "FR4");
            MaterialDef.Create(t.Db, "copper");
            Assert.Equal("FR4", fr4.GetName());
            Assert.True(MaterialDef.FindByName(t.Db, "FR4").IsSameAs(fr4));
            Assert.False(MaterialDef.FindByName(t.Db, "copper").IsSameAs(fr4));
            // MaterialDefs yields names in creation order, so FR4 comes before copper.
            Assert.Equal(new[] { "FR4", "copper" }, t.Db.MaterialDefs.Select(m => m.GetName()));
            // A second Create with a taken name throws. DatasetDef.Create in the last fact instead
            // adds no second entry.
            Assert.Throws<EDBErrorException>(() => MaterialDef.Create(t.Db, "FR4"));

            // Delete reports true, and FindByName afterwards gives a null handle rather than
            // throwing, while the list shrinks to the remaining material.
            Assert.True(fr4.Delete());
            Assert.True(MaterialDef.FindByName(t.Db, "FR4").IsNull());
            Assert.Equal(new[] { "copper" }, t.Db.MaterialDefs.Select(m => m.GetName()));
        }

        [Fact]
        public void PropertiesKeepTheirShapeAndEvaluate()
        {
            using var t = new TestDb();
            // The variable er lets the permittivity below be an expression: er+0.2 evaluates to
            // 4.2 + 0.2 = 4.4, while the Value read back keeps the original text.
            t.Db.GetVariableServer().AddVariable("er", new Value("4.2"));
            var m = MaterialDef.Create(t.Db, "laminate");

            Assert.True(m.SetProperty(MaterialPropertyId.Permittivity, new Value("er+0.2")));
            Assert.True(m.GetProperty(MaterialPropertyId.Permittivity, out double er));
            Assert.Equal(4.4, er, 12);
            Assert.True(m.GetProperty(MaterialPropertyId.Permittivity, out Value erValue));
            Assert.Equal("er+0.2", erValue.ToString());
            Assert.Equal(4.4, erValue.ToDouble(), 12);
            // A plain double is stored as a 1x1 value.
            Assert.True(m.SetProperty(MaterialPropertyId.DielectricLossTangent, 0.02));
            Assert.True(m.GetDimensions(MaterialPropertyId.DielectricLossTangent, out int rows, out int cols));
            Assert.Equal((1, 1), (rows, cols));

            // Per component: the components not given keep the relative permeability's 1.
            Assert.True(m.SetProperty(MaterialPropertyId.Permeability, 2, 1.5));
            Assert.True(m.GetDimensions(MaterialPropertyId.Permeability, out rows, out cols));
            Assert.Equal((3, 1), (rows, cols));
            // Per-component reads address the 3x1 column as (component, 0).
            Assert.True(m.GetProperty(MaterialPropertyId.Permeability, 2, 0, out double mu2));
            Assert.True(m.GetProperty(MaterialPropertyId.Permeability, 0, 0, out double mu0));
            Assert.Equal((1.5, 1.0), (mu2, mu0));

            // A simple value becomes the tensor's diagonal; entries off it start at 0.
            Assert.True(m.SetProperty(MaterialPropertyId.Conductivity, 5.8e7));
            // Writing entry (0,1) of a 1x1 value widens it to 3x3. The read at (2,2) still gives
            // 5.8e7 from the diagonal, (0,1) gives back the text 1e3 and the untouched (1,0) gives
            // 0.
            Assert.True(m.SetProperty(MaterialPropertyId.Conductivity, 0, 1, new Value("1e3")));
            Assert.True(m.GetDimensions(MaterialPropertyId.Conductivity, out rows, out cols));
            Assert.Equal((3, 3), (rows, cols));
            m.GetProperty(MaterialPropertyId.Conductivity, 2, 2, out double s22);
            m.GetProperty(MaterialPropertyId.Conductivity, 0, 1, out Value s01);
            m.GetProperty(MaterialPropertyId.Conductivity, 1, 0, out double s10);
            Assert.Equal((5.8e7, "1e3", 0.0), (s22, s01.ToString(), s10));

            // GetAllProperties lists in a fixed order that is not the order of setting: the loss
            // tangent, set second, comes last.
            Assert.Equal(new[] { MaterialPropertyId.Permittivity, MaterialPropertyId.Permeability, MaterialPropertyId.Conductivity,
                MaterialPropertyId.DielectricLossTangent }, m.GetAllProperties());
            // RemoveProperty returns true only when the property was there, so the repeat returns
            // false, and GetDimensions then reports false.
            Assert.True(m.RemoveProperty(MaterialPropertyId.Conductivity));
            Assert.False(m.RemoveProperty(MaterialPropertyId.Conductivity));
            Assert.DoesNotContain(MaterialPropertyId.Conductivity, m.GetAllProperties());
            Assert.False(m.GetDimensions(MaterialPropertyId.Conductivity, out rows, out cols));
        }

        [Fact]
        public void PropertyAccessOutsideItsShapeRecordsAnError()
        {
            using var t = new TestDb();
            var m = MaterialDef.Create(t.Db, "aniso");
            // Setting component 1 alone makes permittivity a 3x1 column. The scalar read, column
            // index 1 and component 3 then all fall outside that shape and throw.
            m.SetProperty(MaterialPropertyId.Permittivity, 1, 3.0);
            Assert.Throws<EDBErrorException>(() => m.GetProperty(MaterialPropertyId.Permittivity, out double _));
            Assert.Throws<EDBErrorException>(() => m.GetProperty(MaterialPropertyId.Permittivity, 0, 1, out double _));
            Assert.Throws<EDBErrorException>(() => m.SetProperty(MaterialPropertyId.Permittivity, 3, 3.0));
            // An unset property is not an error: the read returns false and leaves the out value
            // at 0.
            Assert.False(m.GetProperty(MaterialPropertyId.MassDensity, out double unset));
            Assert.Equal(0, unset);
            // InvalidProperty is refused with a throw even on writing.
            Assert.Throws<EDBErrorException>(() => m.SetProperty(MaterialPropertyId.InvalidProperty, 1.0));
            // An expression over an unknown variable is stored without complaint; the fault only
            // appears when the double read tries to evaluate it.
            m.SetProperty(MaterialPropertyId.Conductivity, new Value("sigma"));
            Assert.Throws<EDBErrorException>(() => m.GetProperty(MaterialPropertyId.Conductivity, out double _));
        }

        /// <summary>
        /// Builds a quadratic thermal modifier from a reference temperature and coefficients c1 and
        /// c2, with limits defaulting to -40cel and 150cel. Automatic calculation of the constant
        /// modifiers is off, with those constants fixed at 0.8 and 1.2. The next fact shows that
        /// building one with the lower limit above the upper throws.
        /// </summary>
        static MaterialPropertyThermalModifier Quadratic(string tref, double c1, double c2, string low = "-40cel", string high = "150cel") =>
            new MaterialPropertyThermalModifier(new BasicQuadraticParams(new Value(tref), c1, c2),
                new AdvancedQuadraticParams(new Value(low), new Value(high), false, 0.8, 1.2));

        [Fact]
        public void ThermalModifiersAreKeptPerPropertyAndComponent()
        {
            using var t = new TestDb();
            var m = MaterialDef.Create(t.Db, "copper");
            m.SetProperty(MaterialPropertyId.Conductivity, 5.8e7);
            // The modifier is accepted because conductivity was set first; the next fact shows the
            // throw without it.
            Assert.True(m.SetThermalModifier(MaterialPropertyId.Conductivity, Quadratic("20cel", 0.0039, 1e-6)));

            var mod = m.GetThermalModifier(MaterialPropertyId.Conductivity);
            // The modifier hands back its basic and advanced parameter sets, which keep the
            // temperature texts and numbers as given.
            Assert.True(mod.GetQuadraticModelParams(out var basic, out var adv));
            Assert.Equal(("20cel", 0.0039, 1e-6), (basic.TempRefVal.ToString(), basic.C1Val.ToDouble(), basic.C2Val.ToDouble()));
            Assert.Equal(("-40cel", "150cel", false), (adv.TempLowerLimitVal.ToString(), adv.TempUpperLimitVal.ToString(), adv.AutoCalcConstantThermalModifierVals));
            Assert.Equal((0.8, 1.2), (adv.LowerConstantThermalModifierVal.ToDouble(), adv.UpperConstantThermalModifierVal.ToDouble()));

            var vs = t.Db.GetVariableServer();
            vs.AddVariable("Temp", new Value("85cel"));
            // The expression text is re-parsed against the variable server so Temp resolves. With
            // 85cel against a 20cel reference the difference is 65, giving 1 + 0.0039*65 +
            // 1e-6*65*65 = 1 + 0.2535 + 0.004225 = 1.257725.
            var expression = new Value(mod.GetThermalModifierExpression().ToString(), vs);
            Assert.Equal(1 + 0.0039 * 65 + 1e-6 * 65 * 65, expression.ToDouble(), 12);

            // A component modifier needs a component-shaped property, so permittivity is first
            // made a 3x1 column through component 2.
            m.SetProperty(MaterialPropertyId.Permittivity, 2, 4.0);
            Assert.True(m.SetAnisotropicThermalModifier(MaterialPropertyId.Permittivity, 2, Quadratic("25cel", -0.001, 0)));
            m.GetAnisotropicThermalModifier(MaterialPropertyId.Permittivity, 2).GetQuadraticModelParams(out basic, out adv);
            Assert.Equal(-0.001, basic.C1Val.ToDouble());
            // Only component 2 got a modifier: component 1 has none, and the whole-property
            // modifier stays null as well.
            Assert.True(m.GetAnisotropicThermalModifier(MaterialPropertyId.Permittivity, 1).IsNull());
            Assert.True(m.GetThermalModifier(MaterialPropertyId.Permittivity).IsNull());

            // Removing the property drops its thermal modifier with it.
            Assert.True(m.RemoveProperty(MaterialPropertyId.Conductivity));
            Assert.True(m.GetThermalModifier(MaterialPropertyId.Conductivity).IsNull());
        }

        [Fact]
        public void ThermalModifiersNeedAMatchingProperty()
        {
            using var t = new TestDb();
            var m = MaterialDef.Create(t.Db, "m");
            m.SetProperty(MaterialPropertyId.Permittivity, 4.0);
            var mod = Quadratic("22cel", 0.001, 0);
            // Conductivity was never set, so its modifier is refused. Permittivity is a plain 1x1
            // value, so a component modifier on it is refused too.
            Assert.Throws<EDBErrorException>(() => m.SetThermalModifier(MaterialPropertyId.Conductivity, mod));
            Assert.Throws<EDBErrorException>(() => m.SetAnisotropicThermalModifier(MaterialPropertyId.Permittivity, 0, mod));
            // A lower limit of 100cel above an upper limit of 50cel throws while the modifier is
            // being built.
            Assert.Throws<EDBErrorException>(() => Quadratic("22cel", 0.001, 0, "100cel", "50cel"));
        }

        [Fact]
        public void DielectricModelsComeBackOfTheirKindWithTheirValues()
        {
            using var t = new TestDb();
            var m = MaterialDef.Create(t.Db, "dielectric");
            // A new material has no dielectric model, read as null rather than as an error.
            Assert.Null(m.GetDielectricMaterialModel());

            var debye = new DebyeModel();
            debye.SetFrequencyRange(1e6, 1e10);
            debye.SetRelativePermitivityAtHighLowFrequency(4.5, 4.1);
            debye.SetLossTangentAtHighLowFrequency(0.01, 0.02);
            debye.SetRelativePermitivityEnabledAtOpticalFrequency(true);
            debye.SetRelativePermitivityAtOpticalFrequency(3.9);
            debye.SetUseDCConductivity(true);
            debye.SetDCConductivity(1e-12);
            Assert.True(m.SetDielectricMaterialModel(debye));
            // The getter returns the model as its own concrete type, so each kind's settings can
            // be read back; setting another model replaces the previous one.
            var d = Assert.IsType<DebyeModel>(m.GetDielectricMaterialModel());
            d.GetFrequencyRange(out double fl, out double fh);
            d.GetRelativePermitivityAtHighLowFrequency(out double el, out double eh);
            d.GetLossTangentAtHighLowFrequency(out double tl, out double th);
            Assert.Equal((1e6, 1e10, 4.5, 4.1, 0.01, 0.02), (fl, fh, el, eh, tl, th));
            Assert.Equal((true, 3.9, true, 1e-12), (d.IsRelativePermitivityEnabledAtOpticalFrequency(),
                d.GetRelativePermitivityAtOpticalFrequency(), d.UseDCConductivity(), d.GetDCConductivity()));

            var multi = new MultipoleDebyeModel();
            double[] f = { 1e6, 1e7, 1e8, 1e9, 1e10, 1e11 }, e = { 4.6, 4.5, 4.4, 4.3, 4.2, 4.1 }, tan = { 0.01, 0.012, 0.014, 0.016, 0.018, 0.02 };
            // Six frequencies in rising order, each with a permittivity and a loss tangent; all
            // three arrays come back element for element.
            Assert.True(multi.SetParameters(f, e, tan));
            m.SetDielectricMaterialModel(multi);
            Assert.True(Assert.IsType<MultipoleDebyeModel>(m.GetDielectricMaterialModel()).GetParameters(out var f2, out var e2, out var tan2));
            Assert.Equal(f, f2);
            Assert.Equal(e, e2);
            Assert.Equal(tan, tan2);

            var ds = new DjordjecvicSarkarModel();
            ds.SetFrequency(1e9);
            ds.SetRelativePermitivityAtFrequency(4.0);
            ds.SetLossTangentAtFrequency(0.02);
            ds.SetUseDCRelativePermitivity(true);
            ds.SetDCRelativePermitivity(4.6);
            ds.SetDCConductivity(1e-12);
            m.SetDielectricMaterialModel(ds);
            var s = Assert.IsType<DjordjecvicSarkarModel>(m.GetDielectricMaterialModel());
            Assert.Equal((1e9, 4.0, 0.02, true, 4.6, 1e-12), (s.GetFrequency(), s.GetRelativePermitivityAtFrequency(),
                s.GetLossTangentAtFrequency(), s.UseDCRelativePermitivity(), s.GetDCRelativePermitivity(), s.GetDCConductivity()));

            // Passing null clears the model and is reported as success.
            Assert.True(m.SetDielectricMaterialModel(null));
            Assert.Null(m.GetDielectricMaterialModel());
        }

        [Fact]
        public void DjordjecvicSarkarFitsItsDCPermittivityWhenNoneIsGiven()
        {
            var ds = new DjordjecvicSarkarModel();
            // With nothing set there is neither a given nor a fittable DC permittivity, so the
            // read throws.
            Assert.Throws<EDBErrorException>(() => ds.GetDCRelativePermitivity());
            ds.SetFrequency(1e9);
            ds.SetRelativePermitivityAtFrequency(4.0);
            ds.SetLossTangentAtFrequency(0.02);
            ds.SetDCConductivity(1e-4);

            // eps(f) = epsInf + k log10((f2 + jf) / (f1 + jf)) - j sigma / (2 pi f eps0), poles from 1e4 to 1e12 Hz.
            double f = 1e9, sigmaTerm = 1e-4 / (2 * Math.PI * f * 8.8541878128e-12);
            // l is log10 of the pole ratio at f: its real part is about log10(1e12/1e9) = 3 and
            // its imaginary part about -0.68.
            Complex l = Complex.Log10(new Complex(1e12, f) / new Complex(1e4, f));
            // Matching the imaginary part to -4.0*0.02 gives k = (0.08 - 0.0018) / 0.68 ≈ 0.115.
            // Matching the real part to 4.0 gives epsInf = 4.0 - k*Re(l).
            double k = (4.0 * 0.02 - sigmaTerm) / -l.Imaginary;
            // At DC the log term tends to log10(1e12/1e4) = 8, so the expected value is epsInf +
            // 8k = 4.0 + 5k ≈ 4.57, which the next line checks lies above 4.0.
            Assert.Equal(4.0 - k * l.Real + 8 * k, ds.GetDCRelativePermitivity(), 9);
            Assert.True(ds.GetDCRelativePermitivity() > 4.0);

            // Once a DC permittivity is given and enabled it is returned as is, in place of the
            // fitted one.
            ds.SetDCRelativePermitivity(4.3);
            ds.SetUseDCRelativePermitivity(true);
            Assert.Equal(4.3, ds.GetDCRelativePermitivity());
        }

        [Fact]
        public void DielectricModelParametersAreChecked()
        {
            // A frequency range given high-to-low and a zero frequency both throw at once.
            Assert.Throws<EDBErrorException>(() => new DebyeModel().SetFrequencyRange(1e9, 1e6));
            Assert.Throws<EDBErrorException>(() => new DjordjecvicSarkarModel().SetFrequency(0));
            var multi = new MultipoleDebyeModel();
            double[] six = { 1, 2, 3, 4, 5, 6 };
            // Five points per array and arrays of unequal length are refused with false. Six
            // points with falling frequencies throw instead.
            Assert.False(multi.SetParameters(six.Take(5).ToList(), six.Take(5).ToList(), six.Take(5).ToList()));
            Assert.False(multi.SetParameters(six, six, six.Take(5).ToList()));
            Assert.Throws<EDBErrorException>(() => multi.SetParameters(six.Select(x => 7 - x).ToList(), six, six));
        }

        [Fact]
        public void ControlFileReplacesOrAppendsMaterials()
        {
            using var t = new TestDb();
            MaterialDef.Create(t.Db, "old");
            string file = Path.Combine(t.Folder, "materials.xml");
            // Properties are named either by name or by number, and the numbered one is read back
            // below as the loss tangent. Component selects an entry of a 3x1 column, and Row and
            // Col an entry of a 3x3 tensor. The XML comment and both the self-closing and
            // open-close element forms are accepted.
            File.WriteAllText(file, @"<?xml version=""1.0""?>
<!-- two materials -->
<Materials>
  <Material Name=""FR4"">
    <Property Id=""Permittivity"" Value=""4.4""/>
    <Property Id=""6"" Value=""0.02""/>
  </Material>
  <Material Name=""film"">
    <Property Id=""Permittivity"" Component=""2"" Value=""3.1""/>
    <Property Id=""Conductivity"" Row=""0"" Col=""1"" Value=""1e3""></Property>
  </Material>
</Materials>");

            // With the third argument true, existing materials stay and the file's materials are
            // added after them.
            Assert.True(t.Db.ImportMaterialFromControlFile(file, "", true));
            Assert.Equal(new[] { "old", "FR4", "film" }, t.Db.MaterialDefs.Select(m => m.GetName()));
            var fr4 = MaterialDef.FindByName(t.Db, "FR4");
            fr4.GetProperty(MaterialPropertyId.DielectricLossTangent, out double tan);
            Assert.Equal(0.02, tan);
            var film = MaterialDef.FindByName(t.Db, "film");
            film.GetProperty(MaterialPropertyId.Permittivity, 2, 0, out double e2);
            film.GetDimensions(MaterialPropertyId.Conductivity, out int rows, out int cols);
            Assert.Equal((3.1, 3, 3), (e2, rows, cols));
            Assert.True(t.Db.ImportMaterialFromControlFile(file, "", true));                // takes the place of its namesakes
            // Replacement keeps one material per name and their places in the list.
            Assert.Equal(new[] { "old", "FR4", "film" }, t.Db.MaterialDefs.Select(m => m.GetName()));

            // With false, materials not in the file are dropped, so old disappears.
            Assert.True(t.Db.ImportMaterialFromControlFile(file, "", false));
            Assert.Equal(new[] { "FR4", "film" }, t.Db.MaterialDefs.Select(m => m.GetName()));
        }

        [Fact]
        public void ControlFileFaultsRecordAnErrorAndChangeNothing()
        {
            using var t = new TestDb();
            MaterialDef.Create(t.Db, "kept");
            // A missing file throws as well.
            Assert.Throws<EDBErrorException>(() => t.Db.ImportMaterialFromControlFile(Path.Combine(t.Folder, "none.xml"), "", false));
            string file = Path.Combine(t.Folder, "bad.xml");
            // The bodies are, in turn, an unknown property name, a component outside 0..2, an
            // expression that does not parse and XML whose Material element is never closed.
            foreach (string body in new[] {
                @"<Materials><Material Name=""a""><Property Id=""Color"" Value=""1""/></Material></Materials>",
                @"<Materials><Material Name=""a""><Property Id=""Permittivity"" Component=""3"" Value=""1""/></Material></Materials>",
                @"<Materials><Material Name=""a""><Property Id=""Permittivity"" Value=""x+""/></Material></Materials>",
                @"<Materials><Material Name=""a""></Materials>" })
            {
                File.WriteAllText(file, body);
                // Each fault throws and leaves the database as it was. Nothing from the file is
                // added, and kept survives although the false flag drops absent materials on a
                // successful import.
                Assert.Throws<EDBErrorException>(() => t.Db.ImportMaterialFromControlFile(file, "", false));
                Assert.Equal(new[] { "kept" }, t.Db.MaterialDefs.Select(m => m.GetName()));
            }
        }

        [Fact]
        public void DatasetDefsHoldTheirPoints()
        {
            using var t = new TestDb();
            var a = DatasetDef.Create(t.Db, "curve");
            var b = DatasetDef.Create(t.Db, "copy");
            Assert.Equal("curve", a.GetName());
            // Creating again with a taken name adds no second entry, as the list below shows.
            Assert.True(DatasetDef.Create(t.Db, "curve").IsSameAs(a));
            Assert.Equal(new[] { "curve", "copy" }, t.Db.DatasetDefs.Select(d => d.GetName()));
            // An unknown name gives a null handle rather than a throw.
            Assert.True(DatasetDef.FindByName(t.Db, "none").IsNull());

            // Points are (x, y) pairs given as doubles and read back as Values.
            var points = new List<PointData> { new PointData(0, 1), new PointData(10, 1.5), new PointData(20, 2.25) };
            Assert.True(a.SetData(points));
            Assert.Equal(points.Select(p => (p.X.ToDouble(), p.Y.ToDouble())),
                DatasetDef.FindByName(t.Db, "curve").GetData().Select(p => (p.X.ToDouble(), p.Y.ToDouble())));
            // IsSameAs goes by the points, not the names: curve and copy differ until copy gets
            // the same three points.
            Assert.False(b.IsSameAs(a));
            b.SetData(points);
            Assert.True(b.IsSameAs(a));

            // An empty list and a list whose second x is the expression 1mm are both refused with
            // false, and the earlier three points stay.
            Assert.False(a.SetData(new List<PointData>()));
            Assert.False(a.SetData(new List<PointData> { new PointData(0, 1), new PointData(new Value("1mm"), 2) }));
            Assert.Equal(3, a.GetData().Count);
        }
    }
}
