/*
 * Wraps simulation setup data in per-solver classes that share a name, a kind tag, and XML import
 * and export. Create picks the wrapper from a SimulationSetupType, builds a new info object
 * carrying only the name, and fills it by importing the XML string. A wrapper keeps its info
 * object only when the name is not empty and the info's own type tag matches the wrapper.
 * Otherwise it holds null and IsNull reports true. The name is captured once, at construction, and
 * is not refreshed when the info object is replaced later.
 */
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.SIwave;
using Melmedex.Prireza.SimSetupData.Data.Nexxim;
using Melmedex.Prireza.SimSetupData.IO;
using Melmedex.Prireza.SimSetupData.Util;
using System.Linq;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Base class for all simulation setup (for HFSS, HFSSIOmat, '3DSolver')
    /// </summary>
    public abstract class SimulationSetup
    {
        /// <summary>
        /// Set only by the constructor; GetName returns it while the setup is not null.
        /// </summary>
        internal string m_Name;

        /// <summary>
        /// Import simulation setup from xml string.
        /// </summary>
        public abstract bool ImportFromXML(string xmlString);

        /// <summary>
        /// Export simulation setup to xml string.
        /// </summary>
        public abstract string ToXML();

        /// <summary>
        /// Returns the solver kind tag for the wrapper, not the runtime CLR type that
        /// object.GetType would give.
        /// </summary>
        public abstract SimulationSetupType GetType();

        protected SimulationSetup(string name)
        {
            m_Name = name;
        }

        /// <summary>
        /// Defaults to the XML text; subclasses may return a different form.
        /// </summary>
        public override string ToString()
        {
            return this.ToXML();
        }

        /// <summary>
        /// Returns null whenever IsNull is true, so a rejected or cleared setup hides the name it
        /// was built with.
        /// </summary>
        public virtual string GetName()
        {
            if (this.IsNull())
            {
                return null;
            }
            else
            {
                return m_Name;
            }
        }

        /// <summary>
        /// The base holds no data of its own and so counts as null; the HFSS and PEM wrappers
        /// override this to test their info object.
        /// </summary>
        public virtual bool IsNull()
        {
            return true;
        }

        /// <summary>
        /// Returns a wrapper of the matching kind, or null for a kind with no branch below; the
        /// result of ImportFromXML is not checked.
        /// </summary>
        internal static SimulationSetup Create(string name, SimulationSetupType type, string xmlString)
        {
            if (type == SimulationSetupType.kHFSS)
            {
                // Only the name is set here; the wrapper accepts this info only if the name is not
                // empty and the info's type tag is kHFSS.
                SimSetupInfo<HFSSSimulationSettings> info = new SimSetupInfo<HFSSSimulationSettings>() { Name = name };
                HFSSSimulationSetup setup = new HFSSSimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kPEM)
            {
                SimSetupInfo<PEMSimulationSettings> info = new SimSetupInfo<PEMSimulationSettings>() { Name = name };
                PEMSimulationSetup setup = new PEMSimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kSIWave)
            {
                SimSetupInfo<SIWSimulationSettings> info = new SimSetupInfo<SIWSimulationSettings>() { Name = name };
                SIWaveSimulationSetup setup = new SIWaveSimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kSIWaveDCIR)
            {
                SimSetupInfo<SIWDCIRSimulationSettings> info = new SimSetupInfo<SIWDCIRSimulationSettings>() { Name = name };
                SIWaveDCIRSimulationSetup setup = new SIWaveDCIRSimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kLNA)
            {
                SimSetupInfo<LNASimulationSettings> info = new SimSetupInfo<LNASimulationSettings>() { Name = name };
                LNASimulationSetup setup = new LNASimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kTransient)
            {
                SimSetupInfo<TransientSimulationSettings> info = new SimSetupInfo<TransientSimulationSettings>() { Name = name };
                TransientSimulationSetup setup = new TransientSimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kQEye)
            {
                SimSetupInfo<QEyeSimulationSettings> info = new SimSetupInfo<QEyeSimulationSettings>() { Name = name };
                QEyeSimulationSetup setup = new QEyeSimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kVEye)
            {
                SimSetupInfo<VEyeSimulationSettings> info = new SimSetupInfo<VEyeSimulationSettings>() { Name = name };
                VEyeSimulationSetup setup = new VEyeSimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kAMI)
            {
                SimSetupInfo<AMISimulationSettings> info = new SimSetupInfo<AMISimulationSettings>() { Name = name };
                AMISimulationSetup setup = new AMISimulationSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            if (type == SimulationSetupType.kAnalysisOption)
            {
                SimSetupInfo<BaseOptions> info = new SimSetupInfo<BaseOptions>() { Name = name };
                BaseOptionsSetup setup = new BaseOptionsSetup(info);
                setup.ImportFromXML(xmlString);
                return setup;
            }
            // Any kind not listed above gives null rather than an exception.
            return null;
        }
    }

    /// <summary>
    /// Simulation setup wrapper class for HFSS
    /// </summary>
    public class HFSSSimulationSetup : SimulationSetup
    {
        /// <summary>
        /// Null when the wrapper was given no info, an empty name, or a non-HFSS info; this null
        /// state drives IsNull and GetName.
        /// </summary>
        internal SimSetupInfo<HFSSSimulationSettings> SimSetupInfo;

        /// <summary>
        /// Simulation setup base wrapper class for HFSS
        /// </summary>
        public HFSSSimulationSetup(SimSetupInfo<HFSSSimulationSettings> simSetupInfo) : base(simSetupInfo?.Name)
        {
            SimSetupInfo = null;
            // Only an empty name is rejected, so a null name passes the != "" test. For example, a
            // name of "" with type kHFSS leaves SimSetupInfo null.
            if (simSetupInfo != null && simSetupInfo.Name != "" && simSetupInfo.SimSetupType == TSimSetupType.kHFSS)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        public override bool ImportFromXML(string xmlString)
        {
            // Fills the held info object in place from the XML; the result is true in every case,
            // so it carries no parse outcome.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, this.SimSetupInfo);
            return true;
        }

        public override string ToXML()
        {
            // Requires a non-null setup (IsNull false), because it dereferences the info object.
            return this.SimSetupInfo.ToXML();
        }

        public override string ToString()
        {
            // Gives the block text form of the info rather than the XML that the base ToString
            // uses.
            return new SimSetupInfoBlock<HFSSSimulationSettings>(SimSetupInfo).ToString();
        }

        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        public SimSetupInfo<HFSSSimulationSettings> GetSimSetupInfo()
        {
            return this.SimSetupInfo;
        }

        public bool SetSimSetupInfo(SimSetupInfo<HFSSSimulationSettings> simSetupInfo)
        {
            // Null is accepted and clears the setup. A non-null info needs a non-empty name and
            // the kHFSS tag; otherwise nothing changes and false is returned. m_Name is left as it
            // was, so if a setup built as A gets an info named B, GetName still returns A.
            if (simSetupInfo == null || (simSetupInfo.Name != "" && simSetupInfo.SimSetupType == TSimSetupType.kHFSS))
            {
                SimSetupInfo = simSetupInfo;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kHFSS;
        }
    }

    /// <summary>
    /// Simulation setup wrapper class for PEM
    /// </summary>
    public class PEMSimulationSetup : SimulationSetup
    {
        /// <summary>
        /// Same acceptance rule as the HFSS wrapper, but keyed on the kPEM type tag.
        /// </summary>
        internal SimSetupInfo<PEMSimulationSettings> SimSetupInfo;

        public PEMSimulationSetup(SimSetupInfo<PEMSimulationSettings> simSetupInfo) : base(simSetupInfo?.Name)
        {
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" && simSetupInfo.SimSetupType == TSimSetupType.kPEM)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        public override bool ImportFromXML(string xmlString)
        {
            SSXmlUtil.GetSetupInfoFromXml(xmlString, this.SimSetupInfo);
            return true;
        }

        public override string ToXML()
        {
            return this.SimSetupInfo.ToXML();
        }

        public override string ToString()
        {
            return new SimSetupInfoBlock<PEMSimulationSettings>(SimSetupInfo).ToString();
        }

        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        public SimSetupInfo<PEMSimulationSettings> GetSimSetupInfo()
        {
            return this.SimSetupInfo;
        }

        public bool SetSimSetupInfo(SimSetupInfo<PEMSimulationSettings> simSetupInfo)
        {
            // Mirrors the HFSS setter: null clears the setup, otherwise a non-empty name and kPEM
            // are required, and m_Name is not updated.
            if (simSetupInfo == null || (simSetupInfo.Name != "" && simSetupInfo.SimSetupType == TSimSetupType.kPEM))
            {
                SimSetupInfo = simSetupInfo;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kPEM;
        }
    }
}
