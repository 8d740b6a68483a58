using System;
using System.Linq;

using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.Nexxim;
using Melmedex.Prireza.SimSetupData.Data.SIwave;
using Melmedex.Prireza.SimSetupData.IO;
using Melmedex.Prireza.SimSetupData.Util;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// SIWave Simulation Setup Definition
    /// </summary>
    public class SIWaveSimulationSetup : SimulationSetup
    {
        /// <summary>
        /// This field stays null when the constructor rejects its argument. IsNull reports that
        /// state, and the other members dereference the field without checking it.
        /// </summary>
        internal SimSetupInfo<SIWSimulationSettings> SimSetupInfo;

        /// <summary>
        /// Create an SIWave Simulation Setup
        /// </summary>
        /// <param name="simSetupInfo">Simulation Setup Info</param>
        public SIWaveSimulationSetup(SimSetupInfo<SIWSimulationSettings> simSetupInfo) : base(simSetupInfo.Name)
        {
            // The base constructor has already read simSetupInfo.Name, so a null argument throws
            // there. The null test below never sees a null argument.
            SimSetupInfo = null;
            // A setup info with an empty name, or with a type other than the SIwave setup type, is
            // ignored. The object is still built but reports IsNull.
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kSIwave)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // The return value is always true whatever the parser does. Parsing writes into the
            // existing SimSetupInfo instance, so that instance must be non-null.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            // This throws NullReferenceException when the constructor rejected its argument. Check
            // IsNull first.
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<SIWSimulationSettings>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            // True when construction rejected the setup info because it was empty-named or the
            // wrong type.
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            // This hides object.GetType(). Calls through an object reference still get the runtime
            // Type, not this enum value.
            return SimulationSetupType.kSIWave;
        }
    }

    /// <summary>
    /// SIWave DCIR Simulation Setup Definition
    /// </summary>
    public class SIWaveDCIRSimulationSetup : SimulationSetup
    {
        internal SimSetupInfo<SIWDCIRSimulationSettings> SimSetupInfo;

        /// <summary>
        /// Create an SIWave DCIR Simulation Setup
        /// </summary>
        public SIWaveDCIRSimulationSetup(SimSetupInfo<SIWDCIRSimulationSettings> simSetupInfo) : base(simSetupInfo.Name)
        {
            // Only setup info of the DCIR type with a non-empty name is accepted. Anything else
            // leaves the field null.
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kSIwaveDCIR)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // Always returns true. The parse fills the existing SimSetupInfo instance in place.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            // This throws when construction rejected its argument. Check IsNull first.
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<SIWDCIRSimulationSettings>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kSIWaveDCIR;
        }
    }

    /// <summary>
    /// LNA Simulation Setup Definition
    /// </summary>
    public class LNASimulationSetup : SimulationSetup
    {
        internal SimSetupInfo<LNASimulationSettings> SimSetupInfo;

        /// <summary>
        /// Create LNA Simulation Setup
        /// </summary>
        public LNASimulationSetup(SimSetupInfo<LNASimulationSettings> simSetupInfo) : base(simSetupInfo.Name)
        {
            // Accepts only setup info of the LNA type with a non-empty name. A null argument has
            // already thrown in the base constructor.
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kLNA)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // Always returns true. The parse mutates the held SimSetupInfo.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<LNASimulationSettings>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kLNA;
        }
    }

    /// <summary>
    /// Transient Simulation Setup Definition
    /// </summary>
    public class TransientSimulationSetup : SimulationSetup
    {
        internal SimSetupInfo<TransientSimulationSettings> SimSetupInfo;

        /// <summary>
        /// Create Transient Simulation Setup
        /// </summary>
        public TransientSimulationSetup(SimSetupInfo<TransientSimulationSettings> simSetupInfo) : base(simSetupInfo.Name)
        {
            // Accepts only setup info of the transient type with a non-empty name.
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kTransient)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // Always returns true. The held SimSetupInfo is filled in place.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<TransientSimulationSettings>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kTransient;
        }
    }

    /// <summary>
    /// QEye Simulation Setup Definition
    /// </summary>
    public class QEyeSimulationSetup : SimulationSetup
    {
        internal SimSetupInfo<QEyeSimulationSettings> SimSetupInfo;

        /// <summary>
        /// Create QEye Simulation Setup
        /// </summary>
        public QEyeSimulationSetup(SimSetupInfo<QEyeSimulationSettings> simSetupInfo) : base(simSetupInfo.Name)
        {
            // Accepts only setup info of the QEye type with a non-empty name.
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kQEye)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // Always returns true. The held SimSetupInfo is filled in place.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<QEyeSimulationSettings>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kQEye;
        }
    }

    /// <summary>
    /// VEye Simulation Setup Definition
    /// </summary>
    public class VEyeSimulationSetup : SimulationSetup
    {
        internal SimSetupInfo<VEyeSimulationSettings> SimSetupInfo;

        /// <summary>
        /// Create VEye Simulation Setup
        /// </summary>
        public VEyeSimulationSetup(SimSetupInfo<VEyeSimulationSettings> simSetupInfo) : base(simSetupInfo.Name)
        {
            // Accepts only setup info of the VEye type with a non-empty name.
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kVEye)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // Always returns true. The held SimSetupInfo is filled in place.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<VEyeSimulationSettings>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kVEye;
        }
    }

    /// <summary>
    /// AMI Simulation Setup Definition
    /// </summary>
    public class AMISimulationSetup : SimulationSetup
    {
        internal SimSetupInfo<AMISimulationSettings> SimSetupInfo;

        /// <summary>
        /// Create AMI Simulation Setup
        /// </summary>
        public AMISimulationSetup(SimSetupInfo<AMISimulationSettings> simSetupInfo) : base(simSetupInfo.Name)
        {
            // Accepts only setup info of the AMI type with a non-empty name.
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kAMI)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // Always returns true. The held SimSetupInfo is filled in place.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<AMISimulationSettings>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            return SimulationSetupType.kAMI;
        }
    }

    /// <summary>
    /// Base Options Simulation Setup Definition
    /// </summary>
    public class BaseOptionsSetup : SimulationSetup
    {
        internal SimSetupInfo<BaseOptions> SimSetupInfo;

        /// <summary>
        /// Create Base Options Simulation Setup
        /// </summary>
        public BaseOptionsSetup(SimSetupInfo<BaseOptions> simSetupInfo) : base(simSetupInfo.Name)
        {
            // Accepts only setup info of the base-options type with a non-empty name.
            SimSetupInfo = null;
            if (simSetupInfo != null && simSetupInfo.Name != "" &&
                simSetupInfo.SimSetupType == TSimSetupType.kAnalysisOption)
            {
                SimSetupInfo = simSetupInfo;
            }
        }

        /// <summary>
        /// Import from XML format string
        /// </summary>
        /// <param name="xmlString">xml string</param>
        /// <returns>true</returns>
        public override bool ImportFromXML(string xmlString)
        {
            // Always returns true. The held SimSetupInfo is filled in place.
            SSXmlUtil.GetSetupInfoFromXml(xmlString, SimSetupInfo);
            return true;
        }

        /// <summary>
        /// convert to XML String
        /// </summary>
        /// <returns> string </returns>
        public override string ToXML()
        {
            return SimSetupInfo.ToXML();
        }

        /// <summary>
        /// Return a string which represents the tree
        /// </summary>
        /// <returns>the string</returns>
        public override string ToString()
        {
            return new SimSetupInfoBlock<BaseOptions>(SimSetupInfo).ToString();
        }

        /// <summary>
        /// Null object instance
        /// </summary>
        /// <returns>null object instance or not</returns>
        public override bool IsNull()
        {
            return SimSetupInfo == null;
        }

        /// <summary>
        /// Get Type of this class
        /// </summary>
        /// <returns>SimulationSetupType</returns>
        public override SimulationSetupType GetType()
        {
            // This reports kAnalysisOption, a name that differs from the setup type checked in the
            // constructor. Keep the two in step if either changes.
            return SimulationSetupType.kAnalysisOption;
        }
    }
}
