/*
 * Aggregates an HFSS setup on top of the common SimulationSettings base: auto flag, solve slider,
 * adaptive, port, solver and DCR sections, and a list of mesh operations. ToXML opens a
 * SimulationSettings element and lets the base write its part. It then appends each owned section
 * in turn, so one call yields the whole nested tree. Each section is created in the constructor
 * and replaced only through its setter.
 */
using System.Collections.Generic;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class HFSSSimulationSettings : SimulationSettings
    {

        /// <summary>
        /// kNumSliderTypes comes last, so its value, 3, equals the number of slider choices before
        /// it.
        /// </summary>
        public enum TSolveSliderType
        {
            kFast,
            kMedium,
            kAccurate,
            kNumSliderTypes
        }

        /// <summary>
        /// Starts manual, on the medium slider, with fresh default sections and an empty
        /// mesh-operation list.
        /// </summary>
        public HFSSSimulationSettings() : base(TSimSetupType.kHFSS)
        {
            m_IsAutoSetup = false;
            m_SliderType = TSolveSliderType.kMedium;
            m_AdaptiveSettings = new HFSSAdaptiveSettings();
            m_HFSSPortSettings = new HFSSPortSettings();
            m_SolverSettings = new HFSSSolverSettings();
            m_DCRSettings = new DCRSettings();
            m_MeshOperations = new List<MeshOperation>();
        }

        public override TSimSetupType SetupType
        {
            get => TSimSetupType.kHFSS;
        }
        public virtual bool IsAutoSetup
        {
            get { return m_IsAutoSetup; }
            set { m_IsAutoSetup = value; }
        }

        public virtual TSolveSliderType SolveSliderType
        {
            get { return m_SliderType; }
            set { m_SliderType = value; }
        }

        public HFSSAdaptiveSettings AdaptiveSettings
        {
            get => m_AdaptiveSettings;
            set => m_AdaptiveSettings = value;
        }

        public HFSSPortSettings HFSSPortSettings
        {
            get => m_HFSSPortSettings;
            set => m_HFSSPortSettings = value;
        }

        public HFSSSolverSettings HFSSSolverSettings
        {
            get => m_SolverSettings;
            set => m_SolverSettings = value;
        }

        public DCRSettings DCRSettings
        {
            get => m_DCRSettings;
            set => m_DCRSettings = value;
        }

        public List<MeshOperation> MeshOperations
        {
            get => m_MeshOperations;
            set => m_MeshOperations = value;
        }

        /// <summary>
        /// Sections are dereferenced without checks, so a property set to null makes this throw a
        /// NullReferenceException partway through writing.
        /// </summary>
        public override void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("SimulationSettings");
            base.ToXML(writer);
            writer.WriteElementString("Auto", m_IsAutoSetup.ToString());
            // The enum is written by name, so the default gives "kMedium".
            writer.WriteElementString("SolveSliderType", m_SliderType.ToString());
            m_AdaptiveSettings.ToXML(writer);
            m_HFSSPortSettings.ToXML(writer);
            m_SolverSettings.ToXML(writer);
            m_DCRSettings.ToXML(writer);
            // An empty list still produces an empty MeshOperations element. LengthMeshOperation
            // and SkinDepthMeshOperation each write their own MeshOperation wrapper, while a plain
            // MeshOperation adds its fields directly here.
            writer.WriteStartElement("MeshOperations");
            foreach (var meshOperation in m_MeshOperations)
            {
                meshOperation.ToXML(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        private bool m_IsAutoSetup;
        private TSolveSliderType m_SliderType;
        private HFSSAdaptiveSettings m_AdaptiveSettings;
        private HFSSPortSettings m_HFSSPortSettings;
        private HFSSSolverSettings m_SolverSettings;
        private DCRSettings m_DCRSettings;
        private List<MeshOperation> m_MeshOperations;
    }
}
