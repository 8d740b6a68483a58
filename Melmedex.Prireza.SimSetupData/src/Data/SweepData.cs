/*
 * Holds the options of one frequency sweep and converts sweep descriptions between text and lists
 * of frequencies. Frequencies are kept in Hz as strings made with the invariant culture.
 * SetFrequencies(string) splits a ';'-separated description into Single Value, Linear Step, Linear
 * Count and Log Scale segments, passes each one to the matching generator and merges the results
 * without duplicates, while GetFrequency turns unit-bearing text such as 0.05GHz into Hz for all
 * of them. SetFrequencyString goes the other way, ApplyFrequencyUnit rescales a Hz value to the
 * unit of a description's start, and ToXML writes every field and the nested lists as one
 * SweepData element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    /// <summary>
    /// Existing Sweep data.
    /// </summary>
    public class SweepData
    {
        #region Member_Variables
        private string m_Name;                  // Name of the sweep.
        private bool m_Enabled;
        private TFreqSweepType m_FreqSweepType; // Frequency Sweep Type
        private bool m_UseQ3DForDC;             // Use Q3D for DC when computing DC Point
        private bool m_SaveFields;              // Save fields and Mesh 
        private bool m_SaveRadFieldsOnly;              // Save Radiated fields only
        private bool m_ComputeDCPoint;          // Compute DC point
        private bool m_SIwaveWith3DDDM;          // Using OptimetricsXyz to boost for SIwave
        private bool m_UseHFSSSolverRegions;
        private bool m_UseHFSSSolverRegionSchGen;
        private bool m_UseHFSSSolverRegionParallelSolve;
        private int m_numParallelHFSSRegions;
        private List<CHFSSRegionComputeResource> m_parallelHFSSRegionsSimCfg;
        private string m_HFSSSolverRegionsSetup;
        private string m_HFSSSolverRegionsSweep;
        private bool m_AutoSMatOnlySolve;
        /// <summary>
        /// Kept as text with a unit, such as 1MHz, and written to XML as is; no helper here
        /// converts it.
        /// </summary>
        private string m_MinFreqSMatOnlySolve;
        private double m_RelativeSError;
        private bool m_EnforceCausality;           // Enforce Causality
        private bool m_EnforcePassivity;           // Enforce Passivity
        private double m_PassivityTolerance;       // Passive Tolerance
        private int m_MaxSolutions;
        private bool m_InterpUseSMatrix;
        private bool m_InterpUsePortImpedance;
        private bool m_InterpUsePropConst;
        private bool m_InterpUseFullBasis;
        private bool m_FastSweep;
        private bool m_AdaptiveSampling;
        private bool m_EnforceDCAndCausality;
        private bool m_AdvDCExtrapolation;
        /// <summary>
        /// Also stored with its unit, 0.01GHz by default, and written verbatim.
        /// </summary>
        private string m_MinSolvedFreq;
        private List<MatrixConvEntry> m_MatrixConvEntryList;
        private string m_FrequencyString;     // Frequency sweep encoded into a string.
		/// <summary>
		/// Frequencies in Hz, kept as strings made by double.ToString with the invariant culture.
		/// </summary>
		private List<string> m_Frequencies;   // Frequency sweep values
        #endregion

        /// <summary>
        /// ToXML writes the member name. kNumSweepTypes is a count, not a sweep kind that the
        /// constructors pick.
        /// </summary>
        public enum TFreqSweepType
        {
            kInterpolatingSweep = 0, // Interpolation
            kDiscreteSweep,    // Discrete
            kBroadbandFastSweep, // Fast, old Interpolating Sweep
            kNumSweepTypes     // No of sweep types
        }

        /// <summary>
        /// Leaves Name null until it is assigned; every other field gets a fixed default.
        /// </summary>
        public SweepData()
        {
            m_Enabled = true;
            m_FreqSweepType = TFreqSweepType.kInterpolatingSweep;
            m_UseQ3DForDC = false;
            m_SaveFields = false;
            m_SaveRadFieldsOnly = false;
            m_ComputeDCPoint = false;
            m_SIwaveWith3DDDM = false;
            m_UseHFSSSolverRegions = false;
            m_UseHFSSSolverRegionSchGen = false;
            m_UseHFSSSolverRegionParallelSolve = false;
            // One parallel region by default. This count is written separately from the region
            // list, which starts empty.
            m_numParallelHFSSRegions = 1;
            m_parallelHFSSRegionsSimCfg = new List<CHFSSRegionComputeResource>();
            m_AutoSMatOnlySolve = true;
            m_MinFreqSMatOnlySolve = "1MHz";
            m_RelativeSError = 0.005;
            m_EnforceCausality = false;
            m_EnforcePassivity = true;
            m_PassivityTolerance = 0.0001;
            m_MaxSolutions = 250;
            m_InterpUseSMatrix = true;
            m_InterpUsePortImpedance = true;
            m_InterpUsePropConst = true;
            m_InterpUseFullBasis = true;
            m_FastSweep = false;
            m_AdaptiveSampling = false;
            m_EnforceDCAndCausality = false;
            m_AdvDCExtrapolation = false;
            m_MinSolvedFreq = "0.01GHz";
            m_MatrixConvEntryList = new List<MatrixConvEntry>();
            m_FrequencyString = "Linear Step: 0GHz to 20GHz, step=0.05GHz";
            // Computed from the same start, stop and step as the string above: 401 values from 0
            // to 20000000000 Hz in steps of 50000000 Hz.
            m_Frequencies = SetFrequencies("0GHz", "20GHz", "0.05GHz");			
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, plus the given name. AdvDCExtrapolation
        /// is not assigned here and keeps the field default, false.
        /// </summary>
        public SweepData(string name)
        {
            m_Name = name;
            m_Enabled = true;
            m_FreqSweepType = TFreqSweepType.kInterpolatingSweep;
            m_UseQ3DForDC = false;
            m_SaveFields = false;
            m_SaveRadFieldsOnly = false;
            m_ComputeDCPoint = false;
            m_SIwaveWith3DDDM = false;
            m_UseHFSSSolverRegions = false;
            m_UseHFSSSolverRegionSchGen = false;
            m_UseHFSSSolverRegionParallelSolve = false;
            m_numParallelHFSSRegions = 1;
            m_parallelHFSSRegionsSimCfg = new List<CHFSSRegionComputeResource>();
            m_AutoSMatOnlySolve = true;
            m_MinFreqSMatOnlySolve = "1MHz";
            m_RelativeSError = 0.005;
            m_EnforceCausality = false;
            m_EnforcePassivity = true;
            m_PassivityTolerance = 0.0001;
            m_MaxSolutions = 250;
            m_InterpUseSMatrix = true;
            m_InterpUsePortImpedance = true;
            m_InterpUsePropConst = true;
            m_InterpUseFullBasis = true;
            m_FastSweep = false;
            m_AdaptiveSampling = false;
            m_EnforceDCAndCausality = false;
            m_MinSolvedFreq = "0.01GHz";
            m_MatrixConvEntryList = new List<MatrixConvEntry>();
            m_FrequencyString = "Linear Step: 0GHz to 20GHz, step=0.05GHz";
            m_Frequencies = SetFrequencies("0GHz", "20GHz", "0.05GHz");
        }

        #region Properties
        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }

        public bool Enabled
        {
            get
            {
                return m_Enabled;
            }
            set
            {
                m_Enabled = value;
            }
        }

         public TFreqSweepType FreqSweepType
         {
             get
             {
                 return m_FreqSweepType;
             }
             set
             {
                 m_FreqSweepType = value;
             }
         }
         /// <summary>
         /// The Obsolete attribute makes each use raise a compiler warning that carries this
         /// message.
         /// </summary>
         [System.Obsolete("Method IsDiscrete is deprecated, please use FreqSweepType instead")]
         public bool IsDiscrete
        {
            get
            {
                // True only for kDiscreteSweep; kBroadbandFastSweep reads as false.
                return m_FreqSweepType == TFreqSweepType.kDiscreteSweep;
            }
            set
            {
                // Assigning false always selects kInterpolatingSweep, so a kBroadbandFastSweep
                // changes type even when false is assigned to it.
                m_FreqSweepType = value ? TFreqSweepType.kDiscreteSweep : TFreqSweepType.kInterpolatingSweep;
            }
        }

        public bool UseQ3DForDC
        {
            get
            {
                return m_UseQ3DForDC;
            }
            set
            {
                m_UseQ3DForDC = value;
            }
        }

        public bool SaveFields
        {
            get
            {
                return m_SaveFields;
            }
            set
            {
                m_SaveFields = value;
            }
        }

        public bool SaveRadFieldsOnly
        {
            get
            {
                return m_SaveRadFieldsOnly;
            }
            set
            {
                m_SaveRadFieldsOnly = value;
            }
        }

        public double RelativeSError
        {
            get
            {
                return m_RelativeSError;
            }
            set
            {
                m_RelativeSError = value;
            }
        }

        public bool EnforceCausality
        {
            get
            {
                return m_EnforceCausality;
            }
            set
            {
                m_EnforceCausality = value;
            }
        }

        public bool EnforcePassivity
        {
            get
            {
                return m_EnforcePassivity;
            }
            set
            {
                m_EnforcePassivity = value;
            }
        }

        public double PassivityTolerance
        {
            get
            {
                return m_PassivityTolerance;
            }
            set
            {
                m_PassivityTolerance = value;
            }
        }

        public bool ComputeDCPoint 
        {
            get
            {
                return m_ComputeDCPoint;
            }
            set
            {
                m_ComputeDCPoint = value;
            }
        }

        public bool SIwaveWith3DDDM
        {
            get
            {
                return m_SIwaveWith3DDDM;
            }
            set
            {
                m_SIwaveWith3DDDM = value;
            }
        }

        public bool UseHFSSSolverRegions
        {
            get
            {
                return m_UseHFSSSolverRegions;
            }
            set
            {
                m_UseHFSSSolverRegions = value;
            }
        }

        public bool UseHFSSSolverRegionSchGen
        {
            get
            {
                return m_UseHFSSSolverRegionSchGen;
            }
            set
            {
                m_UseHFSSSolverRegionSchGen = value;
            }
        }

        public bool UseHFSSSolverRegionParallelSolve
        {
            get
            {
                return m_UseHFSSSolverRegionParallelSolve;
            }
            set
            {
                m_UseHFSSSolverRegionParallelSolve = value;
            }
        }

        public int NumParallelHFSSRegions
        {
            get
            {
                return m_numParallelHFSSRegions;
            }
            set
            {
                m_numParallelHFSSRegions = value;
            }
        }

        /// <summary>
        /// ToXML writes each entry through its own ToXML inside HFSSRegionsParallelSimConfig, in
        /// list order.
        /// </summary>
        public List<CHFSSRegionComputeResource> ParallelHFSSRegionSimConfig
        {
            get
            {
                return m_parallelHFSSRegionsSimCfg;
            }
            set
            {
                m_parallelHFSSRegionsSimCfg = value;
            }
        }

        public string HFSSSolverRegionsSetupName
        {
            get
            {
                return m_HFSSSolverRegionsSetup;
            }
            set
            {
                m_HFSSSolverRegionsSetup = value;
            }
        }

        public string HFSSSolverRegionsSweepName
        {
            get
            {
                return m_HFSSSolverRegionsSweep;
            }
            set
            {
                m_HFSSSolverRegionsSweep = value;
            }
        }



        public bool AutoSMatOnlySolve
        {
            get
            {
                return m_AutoSMatOnlySolve;
            }
            set
            {
                m_AutoSMatOnlySolve = value;
            }
        }

        public string MinFreqSMatOnlySolve
        {
            get
            {
                return m_MinFreqSMatOnlySolve;
            }
            set
            {
                m_MinFreqSMatOnlySolve = value;
            }
        }

        public int MaxSolutions
        {
            get
            {
                return m_MaxSolutions;
            }
            set
            {
                m_MaxSolutions = value;
            }
        }

        public bool InterpUseSMatrix
        {
            get
            {
                return m_InterpUseSMatrix;
            }
            set
            {
                m_InterpUseSMatrix = value;
            }
        }

        public bool InterpUsePortImpedance
        {
            get
            {
                return m_InterpUsePortImpedance;
            }
            set
            {
                m_InterpUsePortImpedance = value;
            }
        }

        public bool InterpUsePropConst
        {
            get
            {
                return m_InterpUsePropConst;
            }
            set
            {
                m_InterpUsePropConst = value;
            }
        }

        public bool InterpUseFullBasis
        {
            get
            {
                return m_InterpUseFullBasis;
            }
            set
            {
                m_InterpUseFullBasis = value;
            }
        }

        public bool AdvDCExtrapolation
        {
            get
            {
                return m_AdvDCExtrapolation;
            }
            set
            {
                m_AdvDCExtrapolation = value;
            }
        }

        public string MinSolvedFreq
        {
            get
            {
                return m_MinSolvedFreq;
            }
            set
            {
                m_MinSolvedFreq = value;
            }
        }

        public List<MatrixConvEntry> MatrixConvEntryList
        {
            get
            {
                return m_MatrixConvEntryList;
            }
            set
            {
                m_MatrixConvEntryList = value;
            }
        }

        public bool FastSweep
        {
            get
            {
                return m_FastSweep;
            }
            set
            {
                m_FastSweep = value;
            }
        }

        public bool AdaptiveSampling
        {
            get
            {
                return m_AdaptiveSampling;
            }
            set
            {
                m_AdaptiveSampling = value;
            }
        }

         public bool EnforceDCAndCausality
        {
            get
            {
                return m_EnforceDCAndCausality;
            }
            set
            {
                m_EnforceDCAndCausality = value;
            }
        }

		/// <summary>
        /// Return the Frequency sweep values. """
        /// </summary>
        public List<string> Frequencies
        {
            get
            {
                return m_Frequencies;
            }

            // Setting the list does not update FrequencyString; SetFrequencyString can rebuild a
            // string from it.
            set
            {
                m_Frequencies = value;
            }
        }
        public string FrequencyString     
        {
            get
            {
                return m_FrequencyString;
            }
            // Setting the string does not recompute Frequencies; SetFrequencies(string) derives a
            // list from it.
            set
            {
                m_FrequencyString = value;
            }
        }
        #endregion

        /// <summary>
        /// Serialize to an XML.
        /// </summary>
        /// <param name="writer">XML writer to write.</param>
        public void ToXML(XmlWriter writer)
        {
            // Elements come out in a fixed order, with bools as True or False and the sweep type
            // as its member name.
            writer.WriteStartElement("SweepData");

            writer.WriteElementString("Name", m_Name);

            writer.WriteElementString("Enabled", m_Enabled.ToString());
            writer.WriteElementString("FreqSweepType", m_FreqSweepType.ToString());
            writer.WriteElementString("UseQ3DForDC", m_UseQ3DForDC.ToString());
            writer.WriteElementString("SaveFields", m_SaveFields.ToString());
            writer.WriteElementString("SaveRadFieldsOnly", m_SaveRadFieldsOnly.ToString());
            // Numbers are written with the invariant culture, so the decimal separator is a dot
            // on every machine.
            writer.WriteElementString("RelativeSError", m_RelativeSError.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("EnforceCausality", m_EnforceCausality.ToString());
            writer.WriteElementString("EnforcePassivity", m_EnforcePassivity.ToString());
            writer.WriteElementString("PassivityTolerance", m_PassivityTolerance.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("ComputeDCPoint", m_ComputeDCPoint.ToString());
            writer.WriteElementString("SIwaveWith3DDDM", m_SIwaveWith3DDDM.ToString());
            writer.WriteElementString("UseHFSSSolverRegions", m_UseHFSSSolverRegions.ToString());
            writer.WriteElementString("UseHFSSSolverRegionSchGen", m_UseHFSSSolverRegionSchGen.ToString());
            writer.WriteElementString("UseHFSSSolverRegionParallelSolve", m_UseHFSSSolverRegionParallelSolve.ToString());
            writer.WriteElementString("NumParallelHFSSRegions", m_numParallelHFSSRegions.ToString());
            // Written even when no region config exists, which gives an empty
            // HFSSRegionsParallelSimConfig element.
            writer.WriteStartElement("HFSSRegionsParallelSimConfig");
            foreach (CHFSSRegionComputeResource RegSimInfo in m_parallelHFSSRegionsSimCfg)
            {
                RegSimInfo.ToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteElementString("AutoSMatOnlySolve", m_AutoSMatOnlySolve.ToString());
            writer.WriteElementString("MinFreqSMatOnlySolve", m_MinFreqSMatOnlySolve.ToString());
            writer.WriteElementString("HFSSSolverRegionsSetupName", m_HFSSSolverRegionsSetup);
            writer.WriteElementString("HFSSSolverRegionsSweepName", m_HFSSSolverRegionsSweep);
            writer.WriteElementString("MaxSolutions", m_MaxSolutions.ToString());
            writer.WriteElementString("InterpUseSMatrix", m_InterpUseSMatrix.ToString());
            writer.WriteElementString("InterpUsePortImpedance", m_InterpUsePortImpedance.ToString());
            writer.WriteElementString("InterpUsePropConst", m_InterpUsePropConst.ToString());
            writer.WriteElementString("InterpUseFullBasis", m_InterpUseFullBasis.ToString());
            writer.WriteElementString("FastSweep", m_FastSweep.ToString());
            writer.WriteElementString("AdaptiveSampling", m_AdaptiveSampling.ToString());
            writer.WriteElementString("EnforceDCAndCausality", m_EnforceDCAndCausality.ToString());
            writer.WriteElementString("AdvDCExtrapolation", m_AdvDCExtrapolation.ToString());
            writer.WriteElementString("MinSolvedFreq", m_MinSolvedFreq);

            // Likewise always present, and possibly empty.
            writer.WriteStartElement("MatrixConvEntryList");
            foreach (MatrixConvEntry entry in m_MatrixConvEntryList)
            {
                entry.ToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteElementString("FrequencyString", m_FrequencyString);
            // Joins the frequency strings with a comma after every value, the last one included.
            // For example, ["0", "5"] gives "0,5,", and an empty list gives an empty element.
            string freqValues = "";
            foreach (string freqVal in m_Frequencies)
            {
                freqValues = freqValues + freqVal + ",";
            }
            writer.WriteElementString("FrequencyList", freqValues);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a stepped sweep from start, stop and step strings that carry units, and returns
        /// Hz values as invariant-culture strings. For example, 0GHz, 20GHz and 0.05GHz give 401
        /// values from 0 to 20000000000 in steps of 50000000. A step that points away from stop
        /// gives an empty list.
        /// </summary>
        public static List<string> SetFrequencies(string startString, string stopString, string stepString)
        {
            List<string> Frequencies = new List<string>();

            double start_hz = GetFrequency(startString);
            double stop_hz = GetFrequency(stopString);
            double step_hz = GetFrequency(stepString);
            double freq = start_hz;
            // Starts at 1 because the start value is added on the first pass, before any step is
            // taken.
            int n = 1;
            // Runs while freq has not passed stop in the step's direction. With a step of 0
            // neither test holds, so the loop never runs and the list stays empty.
            while ((step_hz > 0 && freq <= stop_hz) || (step_hz < 0 && freq >= stop_hz))
            {
                Frequencies.Add(freq.ToString(CultureInfo.InvariantCulture));
                // Each value is start plus n steps rather than a running sum, so rounding does not
                // build up over long sweeps.
                freq = start_hz + n * step_hz;
                n += 1;
            }
            return Frequencies;
        }
        /// <summary>
        /// Builds count evenly spaced values from start to stop, both ends included. For example,
        /// 1GHz, 2GHz and 3 give 1000000000, 1500000000 and 2000000000.
        /// </summary>
        public static List<string> SetFrequencies(string startString, string stopString, int count)
        {
            List<string> Frequencies = new List<string>();

            double start_hz = GetFrequency(startString);
            double stop_hz = GetFrequency(stopString);
            // A count of 1 or less, or a start above stop, yields the start value alone.
            if ((count > 1) && start_hz <= stop_hz)
            {
                // There are count - 1 gaps between count points; count is above 1 here, so there
                // is no division by zero.
                double step_hz = (stop_hz - start_hz) / (count - 1);
                double freq = start_hz;

                // Values are recomputed from start, as in the stepped helper; the last one is
                // start + (count - 1) × step, which equals stop up to rounding.
                for (int i = 0; i < count; i++)
                {
                    Frequencies.Add(freq.ToString(CultureInfo.InvariantCulture));
                    freq = start_hz + (i + 1) * step_hz;
                }
            }
            else
            {
                Frequencies.Add(start_hz.ToString(CultureInfo.InvariantCulture));
            }

            return Frequencies;
        }
        /// <summary>
        /// Builds a logarithmic sweep with samples points per decade. Each value is start times 10
        /// raised to n/samples, with the exponent negated when the magnitude must fall. For
        /// example, 1GHz to 10GHz with 2 samples gives 1000000000, about 3162277660, and
        /// 10000000000.
        /// </summary>
        public static List<string> SetLogFrequencies(string startString, string stopString, int samples)
        {
            List<string> Frequencies = new List<string>();

            // Both ends are parsed with GetFrequency, so they may use different units, such as
            // 500MHz and 2GHz.
            double fStart_Hz = GetFrequency(startString);
            double fStop_Hz = GetFrequency(stopString);

            double logDec = 10.0;

            double maxFreq = Math.Max(Math.Abs(fStart_Hz), Math.Abs(fStop_Hz));
            // Both ends zero, or ends of opposite sign, cannot be stepped on a log scale, so only
            // the start value is returned.
            if ((fStart_Hz == 0 && fStop_Hz == 0) || (fStart_Hz > 0 && fStop_Hz < 0) || (fStart_Hz < 0 && fStop_Hz > 0))
            {
                Frequencies.Add(fStart_Hz.ToString(CultureInfo.InvariantCulture));
                return Frequencies;
            }

            bool DownSweep = false;
            // DownSweep depends only on the order of the ends and NegativeSweep only on the sign
            // of the start. After the check above, both ends share a sign or one of them is zero.
            if (fStop_Hz < fStart_Hz)
                DownSweep = true;
            bool NegativeSweep = false;
            if (fStart_Hz < 0)
                NegativeSweep = true;

            bool deriveLogDownSweep = false;
            // A falling positive sweep and a rising negative sweep both shrink in magnitude, so
            // they use a negative exponent. For example, -10 to -1 with 1 sample gives -10 and
            // then -1.
            if ((DownSweep && !NegativeSweep) || (!DownSweep && NegativeSweep))
                deriveLogDownSweep = true;

            // With base 10, temp and maxExp are both 12. A zero end is then replaced by the other
            // end times 1e-12, so 0 to 1GHz starts at 0.001 Hz instead of 0.
            double temp = 12.0 / Math.Log10(logDec);
            int maxExp = (int)(Math.Floor(temp));

            //Lower Frequency is zero
            if (fStart_Hz == 0)
                fStart_Hz = fStop_Hz * Math.Pow(10, -1 * maxExp);

            //Higher Frequency is zero
            if (fStop_Hz == 0)
                fStop_Hz = fStart_Hz * Math.Pow(10, -1 * maxExp);


            int n = 0;
            double fLast = 0.0;
            // Bounds the loop at 128000 points, whatever samples is.
            const int MaxIterations = 128000;

            while (true)
            {
                double fCalc_Hz = 0.0;

                if (deriveLogDownSweep)
                {
                    double numer = -1.0 * n;
                    // The exponent runs 0, -1/samples, -2/samples and so on, so each step divides
                    // the magnitude by 10^(1/samples).
                    double arg = numer / ((double)samples);
                    double fact = Math.Pow(logDec, arg);
                    fCalc_Hz = fStart_Hz * fact;
                }
                else
                {
                    // The factor is 10^(n/samples), so every samples steps multiply the start by
                    // 10.
                    double arg = ((double)n) / ((double)samples);
                    double fact = Math.Pow(logDec, arg);
                    fCalc_Hz = fStart_Hz * fact;
                }

                // Stops at the first value beyond stop in the sweep's direction, so stop itself is
                // kept when it is hit exactly.
                if (DownSweep && fCalc_Hz < fStop_Hz)
                    break;

                if (!DownSweep && fCalc_Hz > fStop_Hz)
                    break;

                if (n >= MaxIterations)
                    break;


                double freq_hz = fCalc_Hz;
                Frequencies.Add(freq_hz.ToString(CultureInfo.InvariantCulture));


                // fLast remembers the last value added, so the end check below can tell whether
                // stop was reached.
                fLast = freq_hz;
                n++;
            }

            // Appends stop when the last point misses it by more than 1e-10 Hz. For example, 1GHz
            // to 5GHz with 1 sample gives 1000000000; 10000000000 then overshoots, so 5000000000
            // is added as the final value.
            if (Math.Abs(fLast - fStop_Hz) > 1e-10)
                Frequencies.Add(fStop_Hz.ToString(CultureInfo.InvariantCulture));


            return Frequencies;
        }

        /// <summary>
        /// Parses a ';'-separated description whose segments read like "Single Value: 5GHz",
        /// "Linear Step: 0GHz to 20GHz, step=0.05GHz", "Linear Count: 1GHz to 2GHz, count=3" or
        /// "Log Scale: 1GHz to 10GHz, samples=2", and concatenates their values in segment order. A
        /// value already produced by an earlier segment is skipped, so overlapping ranges add each
        /// frequency once.
        /// </summary>
        public static List<string> SetFrequencies(string frequencyString)
        {
            // Empty pieces, such as one after a trailing ';', are dropped.
            string[] frequencyStringList = frequencyString.Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            HashSet<string> freqSet = new HashSet<string>();
            List<string> frequencies = new List<string>();

            foreach (string frequencySweepString in frequencyStringList)
            {// For each frequency sweep string.
                string startString, stopString, stepString;
                // Splitting on these words and punctuation marks reduces a segment to a keyword
                // pair plus numbers; the Linear Step example gives Linear, Step, 0GHz, 20GHz and
                // 0.05GHz.
                string[] tokens = frequencySweepString.Split(new string[] { ":", "to", ",", " ", "step=", "count=", "samples=", "at" }, System.StringSplitOptions.RemoveEmptyEntries);
                // A segment adds nothing if its keywords match none of the four forms, or if its
                // token count is not the one expected (3 for Single Value, 5 for the others).
                if (tokens.Length > 1)
                {
                    // The test uses Contains rather than equality, so a token that holds the
                    // keyword inside a longer word also matches.
                    if (tokens[0].Contains("Single") && tokens[1].Contains("Value"))
                    {
                        if (tokens.Length == 3)
                        {
                            double freq = GetFrequency(tokens[2]);
                            // The set holds every string already emitted, which keeps the first
                            // occurrence of each value and its position.
                            if (freqSet.Add(freq.ToString(CultureInfo.InvariantCulture)))
                            {
                                frequencies.Add(freq.ToString(CultureInfo.InvariantCulture));
                            }
                        }
                    }
                    else if (tokens[0].Contains("Linear") && tokens[1].Contains("Step"))
                    {
                        if (tokens.Length == 5)
                        {
                            startString = tokens[2];
                            stopString = tokens[3];
                            stepString = tokens[4];
                            List<string> newFrequencies = SetFrequencies(startString, stopString, stepString);
                            foreach (string freq in newFrequencies)
                            {
                                // freqSet.Add returns false for a value seen before, so later
                                // segments never repeat it.
                                if (freqSet.Add(freq))
                                {
                                    frequencies.Add(freq);
                                }

                            }
                        }

                    }
                    else if (tokens[0].Contains("Linear") && tokens[1].Contains("Count"))
                    {
                        if (tokens.Length == 5)
                        {
                            startString = tokens[2];
                            stopString = tokens[3];
                            int count;
                            // If the count text does not parse, count stays 0 and the linear
                            // helper returns only the start value.
                            int.TryParse(tokens[4], out count);
                            List<string> newFrequencies = SetFrequencies(startString, stopString, count);
                            foreach (string freq in newFrequencies)
                            {
                                if (freqSet.Add(freq))
                                {
                                    frequencies.Add(freq);
                                }

                            }
                        }
                    }
                    else if (tokens[0].Contains("Log") && tokens[1].Contains("Scale"))
                    {
                        if (tokens.Length == 5)
                        {
                            startString = tokens[2];
                            stopString = tokens[3];
                            int count;
                            int.TryParse(tokens[4], out count);
                            // The third number is the per-decade sample count for the log helper.
                            List<string> newFrequencies = SetLogFrequencies(startString, stopString, count);
                            foreach (string freq in newFrequencies)
                            {
                                if (freqSet.Add(freq))
                                {
                                    frequencies.Add(freq);
                                }

                            }
                        }
                    }
                }
            }
            // An input with no recognised segment returns an empty list.
            return frequencies;
        }
        /// <summary>
        /// Rebuilds a description from a list of Hz strings. If there are at least two values and
        /// every consecutive difference equals the first one exactly, it gives "Linear Step: first
        /// to last, step=difference" with no units; for example, 0, 5 and 10 give "Linear Step: 0
        /// to 10, step=5". Otherwise only the first value is kept, as "Single Value: first", and an
        /// empty list gives an empty string.
        /// </summary>
        public static string SetFrequencyString(List<string> frequencyStrings)
        {
            List<double> frequencyDouble = new List<double>();
            foreach (string str in frequencyStrings)
            {
                double freqVal;
                // A string that does not parse counts as 0.
                double.TryParse(str, CultureInfo.InvariantCulture, out freqVal);
                // The parsed values line up index for index with the input strings.
                frequencyDouble.Add(freqVal);
            }
            bool equalSpaced = false;
            // With zero or one value, equalSpaced stays false.
            if (frequencyDouble.Count > 1)
            {
                equalSpaced = true;

                double delta = 0;
                // Compares each gap with the first one and stops at the first mismatch.
                for (int i = 0; i < frequencyDouble.Count - 1; i++)
                {
                    double diff = frequencyDouble[i + 1] - frequencyDouble[i];
                    if (i == 0)
                    {
                        delta = diff;
                    }
                    else
                    {
                        // An exact double comparison, with no tolerance.
                        if (!diff.Equals(delta))
                        {
                            equalSpaced = false;
                            break;
                        }
                    }
                }
            }
            string tFrequencyString = "";
            if (equalSpaced)
            {
                // First and last are the original strings; only the step is recomputed, from the
                // first two parsed values.
                tFrequencyString = "Linear Step: " + frequencyStrings[0] + " to " + frequencyStrings[frequencyStrings.Count -1] + ", step=" + (frequencyDouble[1] - frequencyDouble[0]).ToString(CultureInfo.InvariantCulture);
            }
            else if (frequencyStrings.Count > 0)
            {
                tFrequencyString = "Single Value: " + frequencyStrings[0];
            }
            return tFrequencyString;
        }
        /// <summary>
        /// Uses the same frequency defaults as the constructors.
        /// </summary>
        public static void GetDefaultFrequencyData(out string frequencyString, out List<string> frequencies)
        {
            // Initialize with default frequency setup
            frequencyString = "Linear Step: 0GHz to 20GHz, step=0.05GHz";
            frequencies = SweepData.SetFrequencies("0GHz", "20GHz", "0.05GHz");
        }
        /// <summary>
        /// Converts text like 0.05GHz into Hz: a recognised suffix is cut off, and the rest, parsed
        /// with the invariant culture, is multiplied by that suffix's factor, giving 50000000. Text
        /// without a suffix is taken as Hz, and text that does not parse gives 0.
        /// </summary>
        private static double GetFrequency(string frequencyString)
        {
            double frequencyFactor = 1;
            // Surrounding spaces are trimmed first, so " 5GHz " still matches its suffix.
            frequencyString = frequencyString.Trim();
            // The three-letter units are tested before plain Hz because each of them also ends in
            // Hz; testing Hz first would leave K, M, G or T in the number.
            if (frequencyString.EndsWith("KHz"))
            {
                frequencyString = frequencyString.Remove(frequencyString.Length - 3);
                frequencyFactor = 1e+3;
            }
            else if (frequencyString.EndsWith("MHz"))
            {
                frequencyString = frequencyString.Remove(frequencyString.Length - 3);
                frequencyFactor = 1e+6;
            }
            else if (frequencyString.EndsWith("GHz"))
            {
                frequencyString = frequencyString.Remove(frequencyString.Length - 3);
                frequencyFactor = 1e9;
            }
            else if (frequencyString.EndsWith("THz"))
            {
                frequencyString = frequencyString.Remove(frequencyString.Length - 3);
                frequencyFactor = 1e12;
            }
            else if (frequencyString.EndsWith("Hz"))
            {
                frequencyString = frequencyString.Remove(frequencyString.Length - 2);
                frequencyFactor = 1;
            }
            double frequency;
            // Parsing uses the invariant culture, matching the double.ToString output stored in the
            // lists.
            double.TryParse(frequencyString, CultureInfo.InvariantCulture, out frequency);
            return (frequency * frequencyFactor);
        }

        /// <summary>
        /// Expresses a Hz value in the unit of a description's start value. For example, 2000000000
        /// with "Linear Step: 0GHz to 20GHz, step=0.05GHz" gives 2GHz.
        /// </summary>
        public static string ApplyFrequencyUnit( string deffreqString, string frequencyString)
        {
            string retFreq = "";
            double freqFactor = 1.0;
            // Uses the same separators as SetFrequencies(string), except "samples=".
            string[] tokens = frequencyString.Split(new string[] { ":", "to", ",", " ", "step=", "count=", "at" }, System.StringSplitOptions.RemoveEmptyEntries);
            // Needs more than three tokens so that tokens[2] is the start value. With fewer
            // tokens, or a start without a known unit, the factor stays 1 and no unit is appended.
            if (tokens.Length > 3)
            {
                string startToken = tokens[2];
                startToken = startToken.Trim();
                // Tests the suffixes in the same order as GetFrequency, for the same reason.
                if (startToken.EndsWith("KHz"))
                {
                    retFreq = "KHz";
                    freqFactor = 1e+3;
                }
                else if (startToken.EndsWith("MHz"))
                {
                    retFreq = "MHz";
                    freqFactor = 1e+6;
                }
                else if (startToken.EndsWith("GHz"))
                {
                    retFreq = "GHz";
                    freqFactor = 1e+9;
                }
                else if (startToken.EndsWith("THz"))
                {
                    retFreq = "THz";
                    freqFactor = 1e+12;
                }
                else if (startToken.EndsWith("Hz"))
                {
                    retFreq = "Hz";
                    freqFactor = 1;
                }
            }
            double currentFreq;
            // A value that does not parse becomes 0 and is returned as 0 followed by the unit.
            double.TryParse(deffreqString, CultureInfo.InvariantCulture, out currentFreq);
            // Dividing by the factor turns Hz into the start's unit.
            currentFreq = currentFreq / freqFactor;
            return (currentFreq.ToString(CultureInfo.InvariantCulture) + retFreq);
        }
    }
}
