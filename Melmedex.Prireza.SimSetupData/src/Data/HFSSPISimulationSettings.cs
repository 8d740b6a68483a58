/*
 * Holds the settings for an HFSS power-integrity simulation setup and writes them as nested XML
 * through an XmlWriter. Each ToXML here opens one element, writes its values as child elements,
 * and closes that element before it returns, so a caller can nest these calls inside an element of
 * its own. AdaptiveSettings owns three lists of AdaptiveFrequencyData, one for each adapt mode,
 * and its AdaptType chooses which list the AdaptiveFrequencyDataList property reaches. Booleans
 * are written as True or False and ints and enums through ToString. Most physical values are kept
 * as strings such as 0.25mm2 or 5e9 and are written exactly as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    /// <summary>
    /// Pairs an HFSS region ID with a compute resource percentage; a new instance is region 1 at
    /// 100 percent.
    /// </summary>
    public class CHFSSRegionComputeResource
    {
        private int m_regionID;
        private double m_computeResourcePercentage;

        public CHFSSRegionComputeResource()
        {
            m_regionID = 1;
            m_computeResourcePercentage = 100.0;
        }

        /// <summary>
        /// Gets/sets the ID of the HFSS region.
        /// </summary>
        public int RegionID
        {
            get { return m_regionID; }
            set { m_regionID = value; }
        }
        /// <summary>
        /// Gets/sets the computation resource percentage of the HFSS regions.
        /// </summary>
        public double ComputeResourcePercentage
        {
            get { return m_computeResourcePercentage; }
            set { m_computeResourcePercentage = value; }
        }
        /// <summary>
        /// Writes one HFSSRegionComputeResource element with RegionID and ComputeResourcePercentage
        /// children, so a new instance gives 1 and 100, since 100.0 formats without a fraction.
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("HFSSRegionComputeResource");
            writer.WriteElementString("RegionID", m_regionID.ToString());
            // Written with the invariant culture's number format, so the decimal separator is a
            // dot whatever the machine locale.
            writer.WriteElementString("ComputeResourcePercentage", m_computeResourcePercentage.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// One adaptive frequency point: the frequency and the convergence delta are strings written
    /// exactly as set, so forms such as 5e9 pass through unparsed, together with a pass limit and a
    /// set of named expressions.
    /// </summary>
    public class AdaptiveFrequencyData
    {
        private string m_AdaptiveFrequency;
        private string m_MaxDelta;
        private int m_MaxPasses;
        /// <summary>
        /// The getter returns the stored dictionary itself, so pairs added through it are written
        /// by ToXML, and the setter replaces the whole dictionary.
        /// </summary>
        private Dictionary<string, string> m_Expressions;

        /// <summary>
        /// Default point: frequency 5e9, delta 0.02, at most 10 passes and no expressions.
        /// </summary>
        public AdaptiveFrequencyData()
        {
            m_AdaptiveFrequency = "5e9";
            m_MaxDelta = "0.02";
            m_MaxPasses = 10;
            m_Expressions = new Dictionary<string, string>();
        }

        /// <summary>
        /// Same defaults as the parameterless constructor, except that a kPEM setup type raises the
        /// delta to 0.05; every other type keeps 0.02.
        /// </summary>
        public AdaptiveFrequencyData(TSimSetupType type)
        {
            m_AdaptiveFrequency = "5e9";
            m_MaxDelta = "0.02";
            if(type == TSimSetupType.kPEM)
            {
                m_MaxDelta = "0.05";
            }
            m_MaxPasses = 10;
            m_Expressions = new Dictionary<string, string>();
        }

        public string AdaptiveFrequency
        {
            get { return m_AdaptiveFrequency; }
            set { m_AdaptiveFrequency = value; }
        }

        public string MaxDelta
        {
            get { return m_MaxDelta; }
            set { m_MaxDelta = value; }
        }

        public int MaxPasses
        {
            get { return m_MaxPasses; }
            set { m_MaxPasses = value; }
        }

        public Dictionary<string, string> Expressions
        {
            get { return m_Expressions; }
            set { m_Expressions = value; }
        }

        /// <summary>
        /// Each dictionary pair becomes a Data element with Name and Value children, written in the
        /// dictionary's enumeration order; for example {x: 1} gives Data, Name x, Value 1, and an
        /// empty dictionary still writes an empty Expressions element.
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("AdaptiveFrequencyData");
            writer.WriteElementString("AdaptiveFrequency", m_AdaptiveFrequency);
            writer.WriteElementString("MaxDelta", m_MaxDelta);
            writer.WriteElementString("MaxPasses", m_MaxPasses.ToString());
            writer.WriteStartElement("Expressions");
            foreach (KeyValuePair<string, string> de in m_Expressions)
            {
                writer.WriteStartElement("Data");
                writer.WriteElementString("Name", de.Key);
                writer.WriteElementString("Value", de.Value);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Adaptive meshing options with a separate frequency list for each of the first three
    /// TAdaptType values. AdaptType chooses the list that AdaptiveFrequencyDataList reads and
    /// replaces, but ToXML writes all three lists.
    /// </summary>
    public class AdaptiveSettings
    {
        /// <summary>
        /// The field is protected, and DoAdaptive and ToXML are virtual, so a derived class can
        /// read the flag directly and change how it is exposed and written.
        /// </summary>
        protected bool m_DoAdaptive;
        private List<AdaptiveFrequencyData> m_SingleFrequencyDataList;
        private List<AdaptiveFrequencyData> m_BroadbandFrequencyDataList;
        private List<AdaptiveFrequencyData> m_MultiFrequencyDataList;
        private bool m_SaveFields;
        private bool m_SaveRadFieldsOnly;
        private int m_MaxRefinePerPass;
        private int m_MinPasses;
        private int m_MinConvergedPasses;
        /// <summary>
        /// kNumAdaptTypes equals 3, one past the last mode; both list accessors send it, like
        /// kSingle, to the single-frequency list.
        /// </summary>
        public enum TAdaptType : int
        {
            kSingle = 0,
            kMultiFrequencies,
            kBroadband,
            kNumAdaptTypes
        };
        private TAdaptType m_AdaptType;
        private bool m_Basic;

        /// <summary>
        /// The single list holds one 5e9 point, and the broadband list holds that same 5e9 object
        /// followed by a new 10e9 point. The multi-frequency list holds 2.5e9, 5e9 and 10e9 as
        /// three new objects. Because the 5e9 object is shared, editing it through the single list
        /// also changes the first broadband entry.
        /// </summary>
        public AdaptiveSettings()
        {
            AdaptiveFrequencyData afd = new AdaptiveFrequencyData();
            m_SingleFrequencyDataList = new List<AdaptiveFrequencyData>();
            m_SingleFrequencyDataList.Add(afd);
            m_BroadbandFrequencyDataList = new List<AdaptiveFrequencyData>();
            m_BroadbandFrequencyDataList.Add(afd);
            afd = new AdaptiveFrequencyData();
            afd.AdaptiveFrequency = "10e9";
            m_BroadbandFrequencyDataList.Add(afd);
            m_MultiFrequencyDataList = new List<AdaptiveFrequencyData>();
            afd = new AdaptiveFrequencyData();
            afd.AdaptiveFrequency = "2.5e9";
            m_MultiFrequencyDataList.Add(afd);
            afd = new AdaptiveFrequencyData();
            afd.AdaptiveFrequency = "5e9";
            m_MultiFrequencyDataList.Add(afd);
            afd = new AdaptiveFrequencyData();
            afd.AdaptiveFrequency = "10e9";
            m_MultiFrequencyDataList.Add(afd);

            m_DoAdaptive = true;
            m_SaveFields = false;
            m_SaveRadFieldsOnly = false;
            m_MaxRefinePerPass = 30;
            m_MinPasses = 1;
            m_MinConvergedPasses = 1;
            m_AdaptType = TAdaptType.kSingle;
            m_Basic = true;
        }

        /// <summary>
        /// Works like the default constructor, but each point receives the setup type, so kPEM
        /// points use delta 0.05, and kPEM also lowers MaxRefinePerPass from 30 to 25. The 5e9
        /// point is again shared by the single and broadband lists, and the multi-frequency list
        /// starts with one point, not three.
        /// </summary>
        public AdaptiveSettings(TSimSetupType type)
        {
            AdaptiveFrequencyData afd = new AdaptiveFrequencyData(type);
            m_SingleFrequencyDataList = new List<AdaptiveFrequencyData>();
            m_SingleFrequencyDataList.Add(afd);
            m_BroadbandFrequencyDataList = new List<AdaptiveFrequencyData>();
            m_BroadbandFrequencyDataList.Add(afd);
            afd = new AdaptiveFrequencyData(type);
            afd.AdaptiveFrequency = "10e9";
            m_BroadbandFrequencyDataList.Add(afd);
            m_MultiFrequencyDataList = new List<AdaptiveFrequencyData>();
            // The multi-frequency list holds its own 10e9 point, apart from the broadband list's.
            afd = new AdaptiveFrequencyData(type);
            afd.AdaptiveFrequency = "10e9";
            m_MultiFrequencyDataList.Add(afd);

            m_DoAdaptive = true;
            m_SaveFields = false;
            m_SaveRadFieldsOnly = false;
            m_MaxRefinePerPass = 30;
            if (type == TSimSetupType.kPEM)
            {
                m_MaxRefinePerPass = 25;
            }
            m_MinPasses = 1;
            m_MinConvergedPasses = 1;
            m_AdaptType = TAdaptType.kSingle;
            m_Basic = true;
        }

        /// <summary>
        /// Tests for broadband first, then multi-frequency; every other value, including kSingle,
        /// kNumAdaptTypes and any out-of-range cast, gets the single list. The stored list itself
        /// is returned, so changes made to it appear in ToXML.
        /// </summary>
        internal List<AdaptiveFrequencyData> GetAdaptiveFrequencyDataList(TAdaptType type)
        {
            if (type == TAdaptType.kBroadband)
                return m_BroadbandFrequencyDataList;
            else if (type == TAdaptType.kMultiFrequencies)
                return m_MultiFrequencyDataList;
            else
                return m_SingleFrequencyDataList;
        }

        /// <summary>
        /// Uses the same routing as GetAdaptiveFrequencyDataList, so any type other than broadband
        /// or multi-frequency replaces the single list; the list is stored as passed.
        /// </summary>
        internal void SetAdaptiveFrequencyDataList(List<AdaptiveFrequencyData> list, TAdaptType type)
        {
            if (type == TAdaptType.kBroadband)
                m_BroadbandFrequencyDataList = list;
            else if (type == TAdaptType.kMultiFrequencies)
                m_MultiFrequencyDataList = list;
            else
                m_SingleFrequencyDataList = list;
        }

        /// <summary>
        /// Set AdaptType before using this property, because after AdaptType changes the same
        /// property reaches a different list; for example, with kBroadband a new default instance
        /// returns the two-point 5e9 and 10e9 list.
        /// </summary>
        public List<AdaptiveFrequencyData> AdaptiveFrequencyDataList
        {
            get
            {
                return GetAdaptiveFrequencyDataList(m_AdaptType);
            }
            set
            {
                SetAdaptiveFrequencyDataList(value, m_AdaptType);
            }
        }
        public virtual bool DoAdaptive
        {
            get { return m_DoAdaptive; }
            set { m_DoAdaptive = value; }
        }
        public bool SaveFields
        {
            get { return m_SaveFields; }
            set { m_SaveFields = value; }
        }
        public bool SaveRadFieldsOnly
        {
            get { return m_SaveRadFieldsOnly; }
            set { m_SaveRadFieldsOnly = value; }
        }
        public int MaxRefinePerPass
        {
            get { return m_MaxRefinePerPass; }
            set { m_MaxRefinePerPass = value; }
        }
        public int MinPasses
        {
            get { return m_MinPasses; }
            set { m_MinPasses = value; }
        }
        public int MinConvergedPasses
        {
            get { return m_MinConvergedPasses; }
            set { m_MinConvergedPasses = value; }
        }
        public TAdaptType AdaptType
        {
            get { return m_AdaptType; }
            set { m_AdaptType = value; }
        }
        public bool Basic
        {
            get { return m_Basic; }
            set { m_Basic = value; }
        }

        /// <summary>
        /// Writes the scalar options first, then SingleFrequencyDataList,
        /// BroadbandFrequencyDataList and MultiFrequencyDataList in that order, whatever AdaptType
        /// is. A point held by two lists, such as the default 5e9 point, is written once in each
        /// list.
        /// </summary>
        public virtual void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("AdaptiveSettings");
            writer.WriteElementString("DoAdaptive", m_DoAdaptive.ToString());
            writer.WriteElementString("SaveFields", m_SaveFields.ToString());
            writer.WriteElementString("SaveRadFieldsOnly", m_SaveRadFieldsOnly.ToString());
            writer.WriteElementString("MaxRefinePerPass", m_MaxRefinePerPass.ToString());
            writer.WriteElementString("MinPasses", m_MinPasses.ToString());
            writer.WriteElementString("MinConvergedPasses", m_MinConvergedPasses.ToString());
            // The adapt type is written by enum name, such as kSingle.
            writer.WriteElementString("AdaptType", m_AdaptType.ToString());
            writer.WriteElementString("Basic", m_Basic.ToString());
            writer.WriteStartElement("SingleFrequencyDataList");
            foreach (AdaptiveFrequencyData singleFrequencyData in m_SingleFrequencyDataList)
            {
                singleFrequencyData.ToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("BroadbandFrequencyDataList");
            foreach (AdaptiveFrequencyData broadbandFrequencyData in m_BroadbandFrequencyDataList)
            {
                broadbandFrequencyData.ToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteStartElement("MultiFrequencyDataList");
            foreach (AdaptiveFrequencyData multiFrequencyData in m_MultiFrequencyDataList)
            {
                multiFrequencyData.ToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// Mesh display and geometry options held as two strings and a flag; a new instance uses
    /// #000000, true and 1e-5, and ToXML writes the strings unchanged and the flag as True or
    /// False.
    /// </summary>
    public class AdvancedMeshSettings
    {
        private string m_MeshDisplayAttributes;
        private bool m_Replace3DTriangles;
        private string m_LayerSnapTol;

        public AdvancedMeshSettings()
        {
            m_MeshDisplayAttributes = "#000000";
            m_Replace3DTriangles = true;
            m_LayerSnapTol = "1e-5";
        }

        /// <summary>
        /// Gets/sets the display attributes of any 3D volumes used to denote an air region.
        /// </summary>
        public string MeshDisplayAttributes
        {
            get { return m_MeshDisplayAttributes; }
            set { m_MeshDisplayAttributes = value; }
        }
        /// <summary>
        /// Gets/sets the option to new 3D triangles when modeling 3D shapes.
        /// </summary>
        public bool Replace3DTriangles
        {
            get { return m_Replace3DTriangles; }
            set { m_Replace3DTriangles = value; }
        }
        /// <summary>
        /// Gets/sets control over the tolerance used to determine when to merge layer geometry into the substrate during the solution process.
        /// </summary>
        public string LayerSnapTol
        {
            get { return m_LayerSnapTol; }
            set { m_LayerSnapTol = value; }
        }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("AdvancedMeshSettings");
            writer.WriteElementString("MeshDisplayAttributes", m_MeshDisplayAttributes);
            writer.WriteElementString("Replace3DTriangles", m_Replace3DTriangles.ToString());
            writer.WriteElementString("LayerSnapTol", m_LayerSnapTol);
            writer.WriteEndElement();
        }
    }

    /// <summary>
    /// HFSS power-integrity setup settings whose SetupType is always kHFSSPI. ToXML writes every
    /// field of this class, including those that the field comments mark as only for SIwave based
    /// or signal net setups.
    /// </summary>
    public class HFSSPISimulationSettings : BaseSimulationSettings
    {
        private string m_Settings;
        private int m_PISliderPos;
        private int m_ModelType;
        private string m_MinPlaneAreaToMesh;
        private string m_MinVoidAreaToMesh;
        private string m_SnapLengthThreshold;
        private bool m_IncludeEnhancedBondWireModeling;
        private string m_SurfaceRoughnessModel;
        private string m_RMSSurfaceRoughness;
        private bool m_PerformERC;

        // only for Siwave based setup
        private bool m_AutoSelectNetsForSimulation;
        private bool m_IgnoreDummyNetsForSelectedNets;
        /// <summary>
        /// Net names that ToXML writes as one semicolon-joined string.
        /// </summary>
        private List<string> m_IncludeNets;

        // only for signal net setup
        private string m_ImprovedLossModel;
        /// <summary>
        /// Stored and written as an int, 0 by default; IgnoreSmallHolesMinDiameter starts as an
        /// empty string.
        /// </summary>
        private int m_IgnoreSmallHoles;
        private string m_IgnoreSmallHolesMinDiameter;
        /// <summary>
        /// Exposed as SignalNetsErrorTolerance but written under the ErrorTolerance element. The
        /// conductor modeling, improved loss handling and dielectric fill fields below follow the
        /// same pattern: a SignalNets property name over a shorter element name.
        /// </summary>
        private string m_ErrorTolerance;
        private string m_ConductorModeling;
        private bool m_IncludeImprovedLossHandling;
        private bool m_IncludeImprovedDielectricFillRefinement;


        /// <summary>
        /// Defaults are an empty Settings string, slider position 0 and model type 1. The mesh
        /// thresholds start at 0.25mm2, 0.01mm2 and 2.5um, with no surface roughness. The
        /// signal-net options start at Level 1, Default and Mesh Inside.
        /// </summary>
        public HFSSPISimulationSettings()
        {
            m_Settings = "";
            m_PISliderPos = 0;
            m_ModelType = 1;
            m_SurfaceRoughnessModel = "None";
            m_MinPlaneAreaToMesh = "0.25mm2";
            m_MinVoidAreaToMesh = "0.01mm2";
            m_SnapLengthThreshold = "2.5um";
            m_RMSSurfaceRoughness = "0";
            m_IncludeEnhancedBondWireModeling = false;
            m_PerformERC = false;
            m_AutoSelectNetsForSimulation = false;
            m_IgnoreDummyNetsForSelectedNets = true;
            m_IncludeNets = new List<string>();
            m_ImprovedLossModel = "Level 1";
            m_IgnoreSmallHoles = 0;
            m_IgnoreSmallHolesMinDiameter = "";
            m_ErrorTolerance = "Default";
            m_ConductorModeling = "Mesh Inside";
            m_IncludeImprovedLossHandling = false;
            m_IncludeImprovedDielectricFillRefinement = false;
        }

        public override TSimSetupType SetupType
        {
            get { return TSimSetupType.kHFSSPI; }
        }

        public string Settings
        {
            get { return m_Settings; }
            set { m_Settings = value; }
        }
        public int PISliderPos
        {
            get { return m_PISliderPos; }
            set { m_PISliderPos = value; }
        }
        public int ModelType
        {
            get { return m_ModelType; }
            set { m_ModelType = value; }
        }
        public string MinPlaneAreaToMesh
        {
            get { return m_MinPlaneAreaToMesh; }
            set { m_MinPlaneAreaToMesh = value; }
        }
        public string MinVoidAreaToMesh
        {
            get { return m_MinVoidAreaToMesh; }
            set { m_MinVoidAreaToMesh = value; }
        }
        public string SnapLengthThreshold
        {
            get { return m_SnapLengthThreshold; }
            set { m_SnapLengthThreshold = value; }
        }
        public bool IncludeEnhancedBondWireModeling
        {
            get { return m_IncludeEnhancedBondWireModeling; }
            set { m_IncludeEnhancedBondWireModeling = value; }
        }
        public string SurfaceRoughnessModel
        {
            get { return m_SurfaceRoughnessModel; }
            set { m_SurfaceRoughnessModel = value; }
        }
        public string RMSSurfaceRoughness
        {
            get { return m_RMSSurfaceRoughness; }
            set { m_RMSSurfaceRoughness = value; }
        }
        public bool PerformERC
        {
            get { return m_PerformERC; }
            set { m_PerformERC = value; }
        }
        public bool AutoSelectNetsForSimulation
        {
            get { return m_AutoSelectNetsForSimulation; }
            set { m_AutoSelectNetsForSimulation = value; }
        }
        public bool IgnoreDummyNetsForSelectedNets
        {
            get { return m_IgnoreDummyNetsForSelectedNets; }
            set { m_IgnoreDummyNetsForSelectedNets = value; }
        }
        public List<string> IncludeNets
        {
            get { return m_IncludeNets; }
            set { m_IncludeNets = value; }
        }
        public string ImprovedLossModel
        {
            get { return m_ImprovedLossModel; }
            set { m_ImprovedLossModel = value; }
        }
        public int IgnoreSmallHoles
        {
            get { return m_IgnoreSmallHoles; }
            set { m_IgnoreSmallHoles = value; }
        }
        public string IgnoreSmallHolesMinDiameter
        {
            get { return m_IgnoreSmallHolesMinDiameter; }
            set { m_IgnoreSmallHolesMinDiameter = value; }
        }
        public string SignalNetsErrorTolerance
        {
            get { return m_ErrorTolerance; }
            set { m_ErrorTolerance = value; }
        }
        public String SignalNetsConductorModeling
        {
            get { return m_ConductorModeling; }
            set { m_ConductorModeling = value; }
        }
        public bool SignalNetsIncludeImprovedLossHandling
        {
            get { return m_IncludeImprovedLossHandling; }
            set { m_IncludeImprovedLossHandling = value; }
        }
        public bool SignalNetsIncludeImprovedDielectricFillRefinement
        {
            get { return m_IncludeImprovedDielectricFillRefinement; }
            set { m_IncludeImprovedDielectricFillRefinement = value; }
        }

        /// <summary>
        /// Opens SimulationSettings and lets the base class write its elements first, then writes
        /// these fields in a fixed order and closes the element. The base call comes after
        /// WriteStartElement so that the base elements become children of SimulationSettings.
        /// </summary>
        public override void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("SimulationSettings");
            base.ToXML(writer);
            writer.WriteElementString("Settings", m_Settings);
            writer.WriteElementString("PISliderPos", m_PISliderPos.ToString());
            writer.WriteElementString("ModelType", m_ModelType.ToString());
            writer.WriteElementString("MinPlaneAreaToMesh", m_MinPlaneAreaToMesh);
            writer.WriteElementString("MinVoidAreaToMesh", m_MinVoidAreaToMesh);
            writer.WriteElementString("SnapLengthThreshold", m_SnapLengthThreshold);
            writer.WriteElementString("IncludeEnhancedBondWireModeling", m_IncludeEnhancedBondWireModeling.ToString());
            writer.WriteElementString("SurfaceRoughnessModel", m_SurfaceRoughnessModel);
            writer.WriteElementString("RMSSurfaceRoughness", m_RMSSurfaceRoughness);
            writer.WriteElementString("PerformERC", m_PerformERC.ToString());
            writer.WriteElementString("AutoSelectNetsForSimulation", m_AutoSelectNetsForSimulation.ToString());
            writer.WriteElementString("IgnoreDummyNetsForSelectedNets", m_IgnoreDummyNetsForSelectedNets.ToString());
            // A list of GND and VCC becomes GND;VCC, while an empty list and a null list both give
            // an empty element.
            writer.WriteElementString("IncludeNets", m_IncludeNets != null ? String.Join(";", m_IncludeNets.ToArray()) : "");
            writer.WriteElementString("ImprovedLossModel", m_ImprovedLossModel);
            writer.WriteElementString("IgnoreSmallHoles", m_IgnoreSmallHoles.ToString());
            writer.WriteElementString("IgnoreSmallHolesMinDiameter", m_IgnoreSmallHolesMinDiameter);
            writer.WriteElementString("ErrorTolerance", m_ErrorTolerance.ToString());
            writer.WriteElementString("ConductorModeling", m_ConductorModeling);
            writer.WriteElementString("IncludeImprovedLossHandling", m_IncludeImprovedLossHandling.ToString());
            writer.WriteElementString("IncludeImprovedDielectricFillRefinement", m_IncludeImprovedDielectricFillRefinement.ToString());
            writer.WriteEndElement();
        }
    }
}
