/*
 * Tests that simulation setups of each kind survive XML and produce the expected block text. Make
 * builds one Case per TSimSetupType. Each Case holds a filled setup, a reader, an optional wrapper
 * factory, settings whose SetupType claims a different kind, optional extra checks and expected
 * text fragments. The Theory tests send each kind through those Cases. The Fact tests cover
 * unreadable or odd XML, how sweep frequency strings parse, culture-neutral decimals and how PEM
 * adaptive frequency lists depend on the adapt type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.Nexxim;
using Melmedex.Prireza.SimSetupData.Data.SIwave;
using Melmedex.Prireza.SimSetupData.IO;
using Melmedex.Prireza.SimSetupData.Util;
using Xunit;

namespace Melmedex.Prireza.Tests
{
    /// <summary>Simulation setups of every kind through XML (SSXmlUtil and the wrappers of Melmedex.Prireza.Edb) and block text.</summary>
    public class SimSetupTests
    {
        /// <summary>
        /// kNumSetupTypes is left out because Make has no case for it and would throw
        /// ArgumentOutOfRangeException, so every kind this yields has a Case.
        /// </summary>
        public static IEnumerable<object[]> Kinds() =>
            Enum.GetValues<TSimSetupType>().Where(k => k != TSimSetupType.kNumSetupTypes).Select(k => new object[] { k });

        // A named setup with non-default settings (and sweeps where the kind reads them) comes back whole.
        [Theory, MemberData(nameof(Kinds))]
        public void SetupOfEachKindComesBackFromXml(TSimSetupType kind) => Make(kind).XmlRoundTrip(kind);

        // The block text holds each value that was set, once; the wrapper writes the same text.
        [Theory, MemberData(nameof(Kinds))]
        public void BlockTextHoldsWhatWasSet(TSimSetupType kind) => Make(kind).BlockText(kind);

        /// <summary>
        /// Covers null, empty, truncated XML and XML under a root other than SimSetupInfo; each one
        /// must be ignored by both the type lookup and the setup reader.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("<SimSetupInfo><Name>cut")]
        [InlineData("<Other><SimSetupType>kPEM</SimSetupType><Name>x</Name></Other>")]
        public void UnreadableXmlLeavesTypeAndSetupAsTheyWere(string xml)
        {
            // The type lookup falls back to kHFSS when nothing readable is found, even for the
            // last input, which names kPEM under the wrong root.
            Assert.Equal(TSimSetupType.kHFSS, SSXmlUtil.GetSetupTypeFromXml(xml));
            // The same bad input is read into a filled setup of every kind, and each one's XML
            // must stay byte-for-byte the same.
            foreach (object[] kind in Kinds())
                Make((TSimSetupType)kind[0]).ReadLeavesUnchanged(xml);
        }

        /// <summary>
        /// Unknown names, the count member and a bare number all fall back to kHFSS. A valid name
        /// nested inside SimulationSettings is still found and returned.
        /// </summary>
        [Theory]
        [InlineData("<SimSetupInfo><SimSetupType>kBogus</SimSetupType></SimSetupInfo>", TSimSetupType.kHFSS)]
        [InlineData("<SimSetupInfo><SimSetupType>kNumSetupTypes</SimSetupType></SimSetupInfo>", TSimSetupType.kHFSS)]
        [InlineData("<SimSetupInfo><SimSetupType>7</SimSetupType></SimSetupInfo>", TSimSetupType.kHFSS)]
        [InlineData("<SimSetupInfo><SimulationSettings><SimSetupType>kAMI</SimSetupType></SimulationSettings></SimSetupInfo>", TSimSetupType.kAMI)]
        public void SetupTypeIsReadByMemberNameOnly(string xml, TSimSetupType expected)
        {
            Assert.Equal(expected, SSXmlUtil.GetSetupTypeFromXml(xml));
        }

        [Fact]
        public void SweepReadWithOnlyItsListDerivesAStringGivingTheSameList()
        {
            // The sweep below has an empty FrequencyString and only a FrequencyList, with a
            // trailing comma that must not produce an empty entry.
            var info = new SimSetupInfo<HFSSSimulationSettings> { Name = "h" };
            SSXmlUtil.GetSetupInfoFromXml("<SimSetupInfo><SweepDataList><SweepData><Name>s</Name>" +
                "<FrequencyString/><FrequencyList>0,10,20,</FrequencyList></SweepData></SweepDataList></SimSetupInfo>", info);
            // The reader must fill FrequencyString itself. Parsing that derived string has to give
            // back the same three points, 0, 10 and 20.
            SweepData sweep = Assert.Single(info.SweepDataList);
            Assert.Equal(new[] { "0", "10", "20" }, sweep.Frequencies);
            Assert.Equal(sweep.Frequencies, SweepData.SetFrequencies(sweep.FrequencyString));
        }

        [Fact]
        public void DefaultFrequencyDataIsThatOfANewSweep()
        {
            // The static defaults and the defaults a parameterless SweepData starts with must
            // match in both the string and the list.
            SweepData.GetDefaultFrequencyData(out string frequencyString, out List<string> frequencies);
            var sweep = new SweepData();
            Assert.Equal(sweep.FrequencyString, frequencyString);
            Assert.Equal(sweep.Frequencies, frequencies);
        }

        [Fact]
        public void SetupXmlWrittenUnderACommaCultureHoldsDotDecimalsAndReadsBack()
        {
            // MeshSizefactor is set outside the culture scope. The XML text and the parse results
            // must not depend on which culture is active when writing or reading.
            var info = new SimSetupInfo<HFSSSimulationSettings> { Name = "h" };
            info.SimulationSettings.InitialMeshSettings.MeshSizefactor = 2.5;
            var sweep = new SweepData("s") { FrequencyString = "Linear Step: 0.5GHz to 1GHz, step=0.25GHz" };
            var back = new SimSetupInfo<HFSSSimulationSettings>();
            using (new CommaDecimalCulture())
            {
                // Frequencies are parsed inside the scope, so "0.5GHz" and "0.25GHz" must still
                // read as dot decimals.
                sweep.Frequencies = SweepData.SetFrequencies(sweep.FrequencyString);
                info.SweepDataList.Add(sweep);
                string xml = info.ToXML();
                // The double must be written as 2.5, not 2,5, even under the comma culture.
                Assert.Contains("<MeshSizefactor>2.5</MeshSizefactor>", xml);
                SSXmlUtil.GetSetupInfoFromXml(xml, back);
            }
            Assert.Equal(2.5, back.SimulationSettings.InitialMeshSettings.MeshSizefactor);
            // Points are held in hertz. For 0.5GHz to 1GHz with a 0.25GHz step, that gives 0.5e9,
            // 0.75e9 and 1e9, which are written out in full.
            Assert.Equal(new[] { "500000000", "750000000", "1000000000" }, Assert.Single(back.SweepDataList).Frequencies);
        }

        [Fact]
        public void PemMultiFrequencyPointIsApartFromTheBroadbandEnd()
        {
            // A new PEM setup starts with a single multi-frequency point of 10e9.
            AdaptiveSettings a = new PEMSimulationSettings().AdaptiveSettings;
            a.AdaptType = AdaptiveSettings.TAdaptType.kMultiFrequencies;
            Assert.Equal("10e9", Assert.Single(a.AdaptiveFrequencyDataList).AdaptiveFrequency);
            // The point is changed to 7e9 before switching, to show that the broadband list does
            // not take its end from the multi-frequency point: it stays 5e9 and 10e9.
            a.AdaptiveFrequencyDataList[0].AdaptiveFrequency = "7e9";
            a.AdaptType = AdaptiveSettings.TAdaptType.kBroadband;
            Assert.Equal(new[] { "5e9", "10e9" }, a.AdaptiveFrequencyDataList.Select(f => f.AdaptiveFrequency));
        }

        // ---- the cases ----

        abstract class Case
        {
            public abstract void XmlRoundTrip(TSimSetupType kind);
            public abstract void BlockText(TSimSetupType kind);
            public abstract void ReadLeavesUnchanged(string xml);
        }

        /// <summary>
        /// One setup kind under test. The fields are set once in the constructor and the three
        /// checks only read them. The checks read XML back into m_Info itself, but they assert that
        /// doing so leaves it unchanged.
        /// </summary>
        sealed class Case<T> : Case where T : BaseSimulationSettings, new()
        {
            /// <summary>
            /// The filled setup: named, at Position 4, with Enabled false, and with a sweep where
            /// the kind reads sweeps.
            /// </summary>
            readonly SimSetupInfo<T> m_Info;
            /// <summary>
            /// Reads XML into an existing SimSetupInfo. Every case in Make passes
            /// SSXmlUtil.GetSetupInfoFromXml.
            /// </summary>
            readonly Action<string, SimSetupInfo<T>> m_Read;
            /// <summary>
            /// Builds the wrapper object for a setup. It is null for kinds that have no wrapper,
            /// and then the wrapper checks are skipped.
            /// </summary>
            readonly Func<SimSetupInfo<T>, SimulationSetup> m_Wrap;
            /// <summary>
            /// Settings whose SetupType reports a kind other than the one under test. The wrapper
            /// must refuse a setup built on them.
            /// </summary>
            readonly T m_Other;
            /// <summary>
            /// Optional extra checks on the read-back setup, for values that the XML and block
            /// comparisons alone do not pin to specific content.
            /// </summary>
            readonly Action<SimSetupInfo<T>> m_Probe;
            /// <summary>
            /// Text fragments that must each appear exactly once in the block text.
            /// </summary>
            readonly string[] m_Text;

            public Case(SimSetupInfo<T> info, Action<string, SimSetupInfo<T>> read, Func<SimSetupInfo<T>, SimulationSetup> wrap,
                T other, Action<SimSetupInfo<T>> probe, params string[] text)
            {
                m_Info = info; m_Read = read; m_Wrap = wrap; m_Other = other; m_Probe = probe; m_Text = text;
            }

            /// <summary>
            /// Renders the setup as $begin/$end block text. Comparing two of these compares every
            /// written value at once.
            /// </summary>
            string Block(SimSetupInfo<T> info) => new SimSetupInfoBlock<T>(info).ToString();

            /// <summary>
            /// Goes from XML to type lookup, then to reading into a new setup, then compares XML,
            /// block text and chosen values, and finally checks the wrapper's XML round trip and
            /// its refusal of bad setups.
            /// </summary>
            public override void XmlRoundTrip(TSimSetupType kind)
            {
                Assert.Equal(kind, m_Info.SimSetupType);
                string xml = m_Info.ToXML();
                Assert.Equal(kind, SSXmlUtil.GetSetupTypeFromXml(xml));

                var back = new SimSetupInfo<T>();
                m_Read(xml, back);
                Assert.Equal(m_Info.Name, back.Name);
                // Position is read back, not left at the default of a new SimSetupInfo, because
                // Info set it to 4.
                Assert.Equal(4, back.Position);
                // Writing what was read must reproduce the XML exactly, so no value is dropped,
                // reordered or reformatted.
                Assert.Equal(xml, back.ToXML());
                Assert.Equal(Block(m_Info), Block(back));
                // The settings-level Enabled flag was set false by Info, so reading must not reset
                // it to a default.
                if (kind != TSimSetupType.kAnalysisOption)  // base options write no Enabled (BaseOptions.cs)
                    Assert.False(back.SimulationSettings.Enabled);
                m_Probe?.Invoke(back);
                // Reading must replace rather than append. If lists such as sweeps or output
                // variables were appended, they would double and the XML would differ.
                m_Read(xml, m_Info);  // its own XML read into a setup leaves it as it was
                Assert.Equal(xml, m_Info.ToXML());

                if (m_Wrap == null)
                    return;  // Melmedex.Prireza.Edb has no wrapper for this kind
                SimulationSetup setup = m_Wrap(m_Info);
                Assert.False(setup.IsNull());
                Assert.Equal(m_Info.Name, setup.GetName());
                Assert.Equal(xml, setup.ToXML());
                // The fresh setup is given a name because an unnamed setup wraps to a null setup,
                // as the checks below show.
                SimulationSetup fresh = m_Wrap(new SimSetupInfo<T> { Name = "fresh" });
                // Importing into a wrapper that already holds different content must succeed and
                // then give exactly the same XML.
                Assert.True(fresh.ImportFromXML(xml));
                Assert.Equal(xml, fresh.ToXML());

                // This shares m_Info's settings, so the empty name is the only reason for refusing
                // it.
                var unnamed = new SimSetupInfo<T> { Name = "", SimulationSettings = m_Info.SimulationSettings };
                var otherKind = new SimSetupInfo<T> { Name = "odd", SimulationSettings = m_Other };
                // Makes sure the refusal below comes from the kind mismatch and not from some
                // other difference.
                Assert.NotEqual(kind, otherKind.SimSetupType);
                Assert.True(m_Wrap(unnamed).IsNull());
                Assert.True(m_Wrap(otherKind).IsNull());
                // A refused wrapper reports a null name, not an empty one.
                Assert.Null(m_Wrap(otherKind).GetName());
                // For these two wrappers, SetSimSetupInfo must return false for the unnamed and
                // the wrong-kind setups and must keep holding the same m_Info instance. The as
                // casts succeed because T matches the wrapper's type.
                if (setup is HFSSSimulationSetup hfss)
                {
                    Assert.False(hfss.SetSimSetupInfo(unnamed as SimSetupInfo<HFSSSimulationSettings>));
                    Assert.False(hfss.SetSimSetupInfo(otherKind as SimSetupInfo<HFSSSimulationSettings>));
                    Assert.Same(m_Info, hfss.GetSimSetupInfo());
                }
                if (setup is PEMSimulationSetup pem)
                {
                    Assert.False(pem.SetSimSetupInfo(unnamed as SimSetupInfo<PEMSimulationSettings>));
                    Assert.False(pem.SetSimSetupInfo(otherKind as SimSetupInfo<PEMSimulationSettings>));
                    Assert.Same(m_Info, pem.GetSimSetupInfo());
                }
            }

            /// <summary>
            /// Checks the header lines, the footer and the single settings section, then each
            /// expected fragment. Where a wrapper exists, its ToString must give the same text.
            /// </summary>
            public override void BlockText(TSimSetupType kind)
            {
                string text = Block(m_Info);
                // The header uses a tab and \n and puts Position before SimSetupType. For example,
                // for kLNA it begins "$begin 'SimSetupInfo'\n\tPosition=4\n\tSimSetupType=kLNA\n".
                Assert.StartsWith("$begin 'SimSetupInfo'\n\tPosition=4\n\tSimSetupType=" + kind + "\n", text);
                Assert.EndsWith("$end 'SimSetupInfo'\n", text);
                // Analysis options write their settings under ModifiedOptions, and every other
                // kind uses SimulationSettings.
                string settings = kind == TSimSetupType.kAnalysisOption ? "ModifiedOptions" : "SimulationSettings";
                Assert.Equal(1, Count(text, "\t$begin '" + settings + "'\n"));
                foreach (string fragment in m_Text)
                    Assert.True(Count(text, fragment) == 1, "once in the block text: " + fragment + "\n" + text);
                if (m_Wrap != null)
                    Assert.Equal(text, m_Wrap(m_Info).ToString());
            }

            /// <summary>
            /// Reading is expected to change nothing for the unreadable inputs given in
            /// UnreadableXmlLeavesTypeAndSetupAsTheyWere.
            /// </summary>
            public override void ReadLeavesUnchanged(string xml)
            {
                string before = m_Info.ToXML();
                m_Read(xml, m_Info);
                Assert.Equal(before, m_Info.ToXML());
            }

            /// <summary>
            /// Counts overlapping ordinal matches, because the search resumes one character after
            /// each hit. For example, "aa" in "aaa" counts 2. An empty part is never passed.
            /// </summary>
            static int Count(string text, string part)
            {
                int n = 0;
                for (int at = text.IndexOf(part, StringComparison.Ordinal); at >= 0; at = text.IndexOf(part, at + 1, StringComparison.Ordinal))
                    n++;
                return n;
            }
        }

        // Settings of another kind, for the wrappers to refuse.
        sealed class HfssAsPem : HFSSSimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kPEM; }
        /// <summary>
        /// Each of these subclasses keeps the real settings of one kind but reports another kind
        /// through SetupType. This lets the refusal check hold everything equal except the reported
        /// kind.
        /// </summary>
        sealed class PemAsHfss : PEMSimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kHFSS; }
        sealed class DcirAsSiw : SIWDCIRSimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kSIwave; }
        sealed class LnaAsAmi : LNASimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kAMI; }
        sealed class TransientAsLna : TransientSimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kLNA; }
        sealed class QEyeAsVEye : QEyeSimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kVEye; }
        sealed class VEyeAsQEye : VEyeSimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kQEye; }
        sealed class AmiAsTransient : AMISimulationSettings { public override TSimSetupType SetupType => TSimSetupType.kTransient; }
        sealed class OptionsAsHfss : BaseOptions { public override TSimSetupType SetupType => TSimSetupType.kHFSS; }

        /// <summary>
        /// Builds the named setup at Position 4 with Enabled false. The fill callback runs after
        /// Enabled is set, so it could override it, though none of the callbacks does. With sweeps
        /// it adds one discrete sweep with two matrix entries and one region resource.
        /// </summary>
        static SimSetupInfo<T> Info<T>(string name, Action<T> fill, bool sweeps = false) where T : BaseSimulationSettings, new()
        {
            var info = new SimSetupInfo<T> { Name = name, Position = 4 };
            // This is set to false because a non-default value shows whether the reader restores
            // it, which XmlRoundTrip asserts.
            info.SimulationSettings.Enabled = false;
            fill(info.SimulationSettings);
            if (sweeps)
            {
                // Made with the named constructor, which must give the same defaults (MinSolvedFreq) as the other.
                var sweep = new SweepData("sweep1")
                {
                    FreqSweepType = SweepData.TFreqSweepType.kDiscreteSweep, MaxSolutions = 77, Enabled = false,
                    HFSSSolverRegionsSetupName = "regSetup", HFSSSolverRegionsSweepName = "regSweep",
                    FrequencyString = "Linear Step: 1GHz to 3GHz, step=1GHz",
                };
                // Linear Step from 1GHz to 3GHz with a 1GHz step gives three points. They are
                // parsed here because the constructor does not fill Frequencies from
                // FrequencyString.
                sweep.Frequencies = SweepData.SetFrequencies(sweep.FrequencyString);
                sweep.MatrixConvEntryList.Add(new MatrixConvEntry { Port1 = "P1", Port2 = "P2", MagLimit = "0.01", PhaseLimit = "2deg" });
                // The second entry keeps its default limits, so the limits written for it are
                // defaults.
                sweep.MatrixConvEntryList.Add(new MatrixConvEntry { Port1 = "P3", Port2 = "P4" });
                sweep.ParallelHFSSRegionSimConfig.Add(new CHFSSRegionComputeResource { RegionID = 2, ComputeResourcePercentage = 40 });
                info.SweepDataList.Add(sweep);
            }
            return info;
        }

        /// <summary>
        /// Sets non-default values across the meshing groups of SimulationSettings, which both the
        /// HFSS and PEM cases use. Both output variables come back in order, and only the second
        /// sets Domain.
        /// </summary>
        static void Meshing(SimulationSettings s)
        {
            s.InitialMeshSettings.MeshSizefactor = 2.5;
            s.DefeatureSettings.DefeatureAbsLength = "3um";
            s.ViaSettings.ViaStyle = ViaSettings.T25DViaStyle.k25DViaField;
            s.CurveApproxSettings.ArcAngle = "15deg";
            s.AdvancedMeshSettings.LayerSnapTol = "2e-5";
            s.ModellingSettings.ThinDielectric = "1um";
            s.OutputVariables.Add(new SetupOutputVariable { Name = "v1", Expression = "S(1,1)" });
            s.OutputVariables.Add(new SetupOutputVariable { Name = "v2", Expression = "S(2,1)", Domain = "Time" });
        }

        /// <summary>
        /// Probe shared by the sweep kinds. MinSolvedFreq is never set in Info, so "0.01GHz" checks
        /// the default that the named constructor gives.
        /// </summary>
        static void Sweeps<T>(SimSetupInfo<T> back) where T : BaseSimulationSettings, new()
        {
            SweepData sweep = Assert.Single(back.SweepDataList);
            Assert.Equal("0.01GHz", sweep.MinSolvedFreq);
            Assert.Equal(new[] { "P1", "P3" }, sweep.MatrixConvEntryList.Select(e => e.Port1));
            Assert.Equal(new[] { "0.01", "2deg" }, new[] { sweep.MatrixConvEntryList[0].MagLimit, sweep.MatrixConvEntryList[0].PhaseLimit });
        }

        /// <summary>
        /// Probe for the values that Meshing set, checked after the settings are read back.
        /// </summary>
        static void OutputVariables(SimulationSettings s)
        {
            Assert.Equal(new[] { "v1", "v2" }, s.OutputVariables.Select(v => v.Name));
            Assert.Equal("Time", s.OutputVariables[1].Domain);
            Assert.Equal(2.5, s.InitialMeshSettings.MeshSizefactor);
        }

        /// <summary>
        /// Each adaptive frequency point uses MaxPasses 6, so only the frequency tells the points
        /// apart.
        /// </summary>
        static AdaptiveFrequencyData Freq(string f) => new AdaptiveFrequencyData { AdaptiveFrequency = f, MaxPasses = 6 };

        /// <summary>
        /// Returns the Case for one kind. The arguments are: the filled setup, the reader, the
        /// wrapper factory (or null), the wrong-kind settings (or null), the probe (or null) and
        /// then the expected fragments. Kinds with no branch fall through to the throw.
        /// </summary>
        static Case Make(TSimSetupType kind)
        {
            switch (kind)
            {
                case TSimSetupType.kHFSS:
                    return new Case<HFSSSimulationSettings>(Info<HFSSSimulationSettings>("hfss", s =>
                    {
                        Meshing(s);
                        s.IsAutoSetup = true;
                        s.SolveSliderType = HFSSSimulationSettings.TSolveSliderType.kAccurate;
                        s.HFSSSolverSettings.UseShellElements = true;
                        s.HFSSSolverSettings.SolverType = HFSSSolverSettings.TSolverType.kIterativeSolver;
                        s.HFSSPortSettings.MaxTrianglesWavePort = 700;
                        s.DCRSettings.ConductionMaxPasses = 12;
                        var a = s.AdaptiveSettings;
                        // The multi-frequency list is set to empty first, then broadband is
                        // selected and given its own list. The probe later shows that the two
                        // lists are kept separately.
                        a.AdaptType = AdaptiveSettings.TAdaptType.kMultiFrequencies;
                        a.AdaptiveFrequencyDataList = new List<AdaptiveFrequencyData>();
                        a.AdaptType = AdaptiveSettings.TAdaptType.kBroadband;
                        a.AdaptiveFrequencyDataList = new List<AdaptiveFrequencyData> { Freq("1GHz"), Freq("9GHz") };
                        a.MaxRefinement = 5000;
                        a.MatrixConvData.MatrixConvEntryList.Add(new MatrixConvEntry { Port1 = "A", Port2 = "B" });
                        a.MatrixConvData.MatrixConvEntryList.Add(new MatrixConvEntry { Port1 = "C", Port2 = "D" });
                        var length = new LengthMeshOperation { Name = "len", MeshRegion = "r1", MaxLength = "2mm" };
                        length.NetsLayersList.Add(Tuple.Create("GND", "TOP", true));
                        s.MeshOperations.Add(length);
                        s.MeshOperations.Add(new SkinDepthMeshOperation { Name = "skin", MeshRegion = "r2", SkinDepth = "2um" });
                    }, true), SSXmlUtil.GetSetupInfoFromXml, i => new HFSSSimulationSetup(i), new HfssAsPem(), back =>
                    {
                        var s = back.SimulationSettings;
                        Assert.Equal(HFSSSimulationSettings.TSolveSliderType.kAccurate, s.SolveSliderType);
                        Assert.True(s.HFSSSolverSettings.UseShellElements);
                        Assert.Equal(AdaptiveSettings.TAdaptType.kBroadband, s.AdaptiveSettings.AdaptType);
                        Assert.Equal(new[] { "1GHz", "9GHz" }, s.AdaptiveSettings.AdaptiveFrequencyDataList.Select(f => f.AdaptiveFrequency));
                        // Switching back after the read must show the empty multi-frequency list,
                        // so the reader restored both lists, not just the active one.
                        s.AdaptiveSettings.AdaptType = AdaptiveSettings.TAdaptType.kMultiFrequencies;
                        Assert.Empty(s.AdaptiveSettings.AdaptiveFrequencyDataList);
                        Assert.Equal(new[] { "A", "C" }, s.AdaptiveSettings.MatrixConvData.MatrixConvEntryList.Select(e => e.Port1));
                        Assert.Equal(new[] { "len", "skin" }, s.MeshOperations.Select(m => m.Name));
                        OutputVariables(s);
                        Sweeps(back);
                    }, "SolveSliderType=kAccurate", "AdaptType=kBroadband", "AdaptiveFrequency='9GHz'", "Port1='C'",
                       "MaxLength='2mm'", "SkinDepth='2um'", "Name='v2'", "MaxTrianglesWavePort=700", "ConductionMaxPasses=12",
                       "MeshSizefactor=2.5", "ArcAngle='15deg'", "\n\t\tEnabled=false\n", "Name='sweep1'", "MaxSolutions=77");
                case TSimSetupType.kPEM:
                    return new Case<PEMSimulationSettings>(Info<PEMSimulationSettings>("pem", s =>
                    {
                        Meshing(s);
                        s.AdaptiveSettings.MaxRefinePerPass = 11;
                        s.FixedMeshSettings.EdgeMeshAbsLength = "7um";
                        s.QualityRefineSettings.MinAngle = "20";
                        s.PEMSolverSettings.DesignType = PEMSolverSettings.TDesignType.kSpiralInductor;
                    }, true), SSXmlUtil.GetSetupInfoFromXml, i => new PEMSimulationSetup(i), new PemAsHfss(), back =>
                    {
                        OutputVariables(back.SimulationSettings);
                        Assert.Equal("3um", back.SimulationSettings.DefeatureSettings.DefeatureAbsLength);
                        Sweeps(back);
                    }, "MeshSizefactor=2.5", "Name='v1'", "MaxRefinePerPass=11", "EdgeMeshAbsLength='7um'", "MinAngle='20'",
                       "DesignType=kSpiralInductor", "Name='sweep1'");
                // Uses the real DCIR settings as the wrong kind, because they report a kind other
                // than kSIwave.
                case TSimSetupType.kSIwave:
                    return new Case<SIWSimulationSettings>(Info<SIWSimulationSettings>("siw", s =>
                    {
                        s.UseCustomSettings = true;
                        s.SISliderPos = 2;
                        s.AdvancedSettings.MinPlaneAreaToMesh = "1mm2";
                        s.DCSettings.ContactRadius = "0.3mm";
                        s.DCAdvancedSettings.NumViaSides = 12;
                    }, true), SSXmlUtil.GetSetupInfoFromXml, i => new SIWaveSimulationSetup(i), new SIWDCIRSimulationSettings(), back =>
                    {
                        Assert.Equal("1mm2", back.SimulationSettings.AdvancedSettings.MinPlaneAreaToMesh);
                        Sweeps(back);
                    }, "UseCustomSettings=true", "SISliderPos=2", "\tMinPlaneAreaToMesh='1mm2'", "ContactRadius='0.3mm'",
                       "NumViaSides=12", "Name='sweep1'");
                case TSimSetupType.kSIwaveDCIR:
                    return new Case<SIWDCIRSimulationSettings>(Info<SIWDCIRSimulationSettings>("dcir", s =>
                    {
                        s.PISliderPos = 0;
                        s.AdvancedSettings.MinPlaneAreaToMesh = "2mm2";
                        s.DCIRSettings.IcepakTempFile = "therm.txt";
                        // A zero value is included so that a reader which skips zeros would fail
                        // the dictionary comparison.
                        s.DCIRSettings.SourceTermsToGround["V1"] = 2;
                        s.DCIRSettings.SourceTermsToGround["V2"] = 0;
                    }), SSXmlUtil.GetSetupInfoFromXml, i => new SIWaveDCIRSimulationSetup(i), new DcirAsSiw(), back =>
                    {
                        Assert.Equal(new Dictionary<string, int> { ["V1"] = 2, ["V2"] = 0 }, back.SimulationSettings.DCIRSettings.SourceTermsToGround);
                        string xml = back.ToXML();
                        // The term added after writing must be gone after the reread, which shows
                        // that reading replaces the dictionary rather than merging into it.
                        back.SimulationSettings.DCIRSettings.SourceTermsToGround["V9"] = 1;
                        SSXmlUtil.GetSetupInfoFromXml(xml, back);  // the terms read replace those held
                        Assert.Equal(xml, back.ToXML());
                        Assert.Equal("2mm2", back.SimulationSettings.AdvancedSettings.MinPlaneAreaToMesh);
                    }, "PISliderPos=0", "\tMinPlaneAreaToMesh='2mm2'", "IcepakTempFile='therm.txt'", "V1=2", "V2=0", "UseSISettings=true");
                case TSimSetupType.kSIwaveEMI:
                    // No wrapper, no wrong-kind settings and no probe, so only the XML comparison
                    // and the fragments check this kind.
                    return new Case<SIWEMISimulationSettings>(Info<SIWEMISimulationSettings>("emi", s =>
                    {
                        s.RulesXml = "<rules/>";
                        s.TagsXml = "<tags/>";
                        s.Settings = "emi-settings";
                    }), SSXmlUtil.GetSetupInfoFromXml, null, null, null,
                       "Enabled=false", "RulesXml='<rules/>'", "TagsXml='<tags/>'", "Settings='emi-settings'");
                case TSimSetupType.kHFSSPI:
                    return new Case<HFSSPISimulationSettings>(Info<HFSSPISimulationSettings>("pi", s =>
                    {
                        s.ModelType = 2;
                        s.IncludeNets = new List<string> { "GND", "VCC" };
                        s.SignalNetsErrorTolerance = "0.01";
                        s.SignalNetsIncludeImprovedLossHandling = true;
                        s.IgnoreSmallHolesMinDiameter = "1um";
                    }), SSXmlUtil.GetSetupInfoFromXml, null, null, back =>
                    {
                        Assert.Equal(new[] { "GND", "VCC" }, back.SimulationSettings.IncludeNets);
                        // A setup that never had nets must write XML that reads back as an empty
                        // list, not as a list holding one empty name.
                        var none = new SimSetupInfo<HFSSPISimulationSettings> { Name = "none" };
                        Assert.Empty(none.SimulationSettings.IncludeNets);
                        var noneBack = new SimSetupInfo<HFSSPISimulationSettings>();
                        SSXmlUtil.GetSetupInfoFromXml(none.ToXML(), noneBack);
                        Assert.Empty(noneBack.SimulationSettings.IncludeNets);
                    }, "Enabled=false", "ModelType=2", "IncludeNets='GND;VCC'", "ErrorTolerance='0.01'", "IncludeImprovedLossHandling=true",
                       "IgnoreSmallHolesMinDiameter='1um'");
                case TSimSetupType.kLNA:
                    return new Case<LNASimulationSettings>(Info<LNASimulationSettings>("lna", s =>
                    {
                        s.GroupDelay = true;
                        s.Perturbation = 0.25;
                        s.AdditionalOptions = "lna-opt";
                        s.BaseOptionName = "opts1";
                        s.FilterText = "filter";
                    }, true), SSXmlUtil.GetSetupInfoFromXml, i => new LNASimulationSetup(i), new LnaAsAmi(), Sweeps,
                       "GroupDelay=true", "Perturbation=0.25", "AdditionalOptions='lna-opt'", "BaseOptions='opts1'", "FilterText='filter'",
                       "Name='sweep1'");
                case TSimSetupType.kTransient:
                    return new Case<TransientSimulationSettings>(Info<TransientSimulationSettings>("tran", s =>
                    {
                        // Each time-step entry is written as key='value', and the probe compares
                        // the whole dictionary after reading.
                        s.TimeSteps = new Dictionary<string, string> { ["1ps"] = "2ns", ["5ps"] = "20ns" };
                        s.Accuracy = "high";
                        s.NoiseFmax = "10GHz";
                        s.NoiseFmin = "1MHz";
                        s.NoiseSeed = 9;
                        s.MultipleRuns = 3;
                        s.FilterText = "tf";
                    }), SSXmlUtil.GetSetupInfoFromXml, i => new TransientSimulationSetup(i), new TransientAsLna(), back =>
                    {
                        Assert.Equal(new Dictionary<string, string> { ["1ps"] = "2ns", ["5ps"] = "20ns" }, back.SimulationSettings.TimeSteps);
                        Assert.Equal("tf", back.SimulationSettings.FilterText);
                    }, "1ps='2ns'", "5ps='20ns'", "Accuracy='high'", "NoiseFmax='10GHz'", "NoiseSeed=9", "MultipleRuns=3", "FilterText='tf'");
                case TSimSetupType.kQEye:
                    return new Case<QEyeSimulationSettings>(Info<QEyeSimulationSettings>("qeye", s =>
                    {
                        s.Delay = "2e-9";
                        s.RepeatBitPattern = "5";
                        s.EyeProbeName = "probe1";
                        s.Use_PD_Results = true;
                    }), SSXmlUtil.GetSetupInfoFromXml, i => new QEyeSimulationSetup(i), new QEyeAsVEye(), null,
                       "Delay='2e-9'", "RepeatBitPattern='5'", "EyeProbeName='probe1'", "UsePDResults=true");
                case TSimSetupType.kVEye:
                    return new Case<VEyeSimulationSettings>(Info<VEyeSimulationSettings>("veye", s =>
                    {
                        s.Delay = "3e-9";
                        s.RunMissingStepResponses = false;
                        s.BaseOptionName = "opts2";
                    }), SSXmlUtil.GetSetupInfoFromXml, i => new VEyeSimulationSetup(i), new VEyeAsQEye(), null,
                       "Delay='3e-9'", "RunMissingStepResponses=false", "BaseOptions='opts2'");
                case TSimSetupType.kAMI:
                    return new Case<AMISimulationSettings>(Info<AMISimulationSettings>("ami", s =>
                    {
                        s.UseTimeStep = true;
                        s.TimeStep = "1e-11";
                        s.SamplesPerBit = 16;
                        // A fractional value that is not a whole number checks that the double is
                        // written as 500.5.
                        s.DataBlockSize = 500.5;
                    }), SSXmlUtil.GetSetupInfoFromXml, i => new AMISimulationSetup(i), new AmiAsTransient(), null,
                       "UseTimeStep=true", "TimeStep='1e-11'", "SamplesPerBit=16", "DataBlockSize=500.5");
                case TSimSetupType.kAnalysisOption:
                    // One option of each value type. The probe checks that names, types and value
                    // strings survive, in order.
                    return new Case<BaseOptions>(Info<BaseOptions>("opts", s => s.OptionValueList = new List<OptionValue>
                    {
                        new BoolOptionValue("gmin_stepping", true), new IntOptionValue("maxiter", 7),
                        new RealOptionValue("reltol", 2.5), new StringOptionValue("method", "gear"),
                    }), SSXmlUtil.GetSetupInfoFromXml, i => new BaseOptionsSetup(i), new OptionsAsHfss(), back =>
                    {
                        var options = back.SimulationSettings.OptionValueList;
                        Assert.Equal(new[] { "gmin_stepping", "maxiter", "reltol", "method" }, options.Select(o => o.OptionName));
                        Assert.Equal(new[] { TOptionType.kOptBool, TOptionType.kOptInt, TOptionType.kOptReal, TOptionType.kOptString },
                            options.Select(o => o.SetupType));
                        // The bool's value string is "True", while the block text writes true, as
                        // the fragment below expects.
                        Assert.Equal(new[] { "True", "7", "2.5", "gear" }, options.Select(o => o.OptionValueString));
                    }, "gmin_stepping=true", "maxiter=7", "reltol=2.5", "method='gear'");
            }
            // Reached only for kinds that have no case above, such as kNumSetupTypes, which Kinds
            // leaves out.
            throw new ArgumentOutOfRangeException(nameof(kind));
        }
    }
}
