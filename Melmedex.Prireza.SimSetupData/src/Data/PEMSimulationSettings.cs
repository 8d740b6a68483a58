/*
 * Aggregates a PEM setup on top of the common SimulationSettings base: adaptive settings built for
 * kPEM, plus fixed mesh, quality refine and PEM solver sections. Each is created in the
 * constructor and replaceable through its setter. ToXML wraps the base output and the four
 * sections, in that order, in one SimulationSettings element.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class PEMSimulationSettings : SimulationSettings
    {
        public PEMSimulationSettings() : base(TSimSetupType.kPEM)
        {
            // The adaptive settings receive kPEM and are a plain AdaptiveSettings, unlike the HFSS
            // setup, which uses HFSSAdaptiveSettings.
            m_AdaptiveSettings = new AdaptiveSettings(TSimSetupType.kPEM);
            m_FixedMeshSettings = new FixedMeshSettings();
            m_QualityRefineSettings = new QualityRefineSettings();
            m_SolverSettings = new PEMSolverSettings();
        }

        public override TSimSetupType SetupType
        {
            get => TSimSetupType.kPEM;
        }
        public AdaptiveSettings AdaptiveSettings
        {
            get => m_AdaptiveSettings;
            set => m_AdaptiveSettings = value;
        }

        public FixedMeshSettings FixedMeshSettings
        {
            get => m_FixedMeshSettings;
            set => m_FixedMeshSettings = value;
        }

        public QualityRefineSettings QualityRefineSettings
        {
            get => m_QualityRefineSettings;
            set => m_QualityRefineSettings = value;
        }

        public PEMSolverSettings PEMSolverSettings
        {
            get => m_SolverSettings;
            set => m_SolverSettings = value;
        }

        /// <summary>
        /// None of the sections is null-checked, so replacing one with null makes this throw after
        /// the wrapper is already open.
        /// </summary>
        public override void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("SimulationSettings");
            // The common fields and sections come first, as in the HFSS setup.
            base.ToXML(writer);
            m_AdaptiveSettings.ToXML(writer);
            m_FixedMeshSettings.ToXML(writer);
            m_QualityRefineSettings.ToXML(writer);
            m_SolverSettings.ToXML(writer);
            writer.WriteEndElement();
        }

        private AdaptiveSettings m_AdaptiveSettings;
        private FixedMeshSettings m_FixedMeshSettings;
        private QualityRefineSettings m_QualityRefineSettings;
        private PEMSolverSettings m_SolverSettings;
    }
}
