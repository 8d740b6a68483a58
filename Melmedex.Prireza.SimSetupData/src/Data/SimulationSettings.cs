/*
 * Gathers the mesh, defeaturing, via, curve-approximation, advanced-mesh and modelling parts of a
 * setup, plus a list of output variables, on top of BaseSimulationSettings. ToXML writes the base
 * output first, then each part through its own ToXML in a fixed order, and then the output
 * variables inside a SetupOutputVariables element. All of this goes into the element the caller
 * has open.
 */
using System.Collections.Generic;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class SimulationSettings : BaseSimulationSettings
    {
        #region Member_Variables
        /// <summary>
        /// Every part must be non-null when ToXML runs, because ToXML calls into each one without a
        /// check; the property setters accept any replacement.
        /// </summary>
        private InitialMeshSettings m_InitialMeshSettings;
        private DefeatureSettings m_DefeatureSettings;
        private ViaSettings m_ViaSettings;
        private CurveApproxSettings m_CurveApproxSettings;
        private AdvancedMeshSettings m_AdvancedMeshSettings;
        private ModellingSettings m_ModellingSettings;
        private List<SetupOutputVariable> m_OutputVariables;
        #endregion

        /// <summary>
        /// The setup type is passed only to the initial-mesh, via and modelling parts; the other
        /// three are built without it, and the output variable list starts empty.
        /// </summary>
        public SimulationSettings(TSimSetupType type)
        {
            m_InitialMeshSettings = new InitialMeshSettings(type);
            m_DefeatureSettings = new DefeatureSettings();
            m_ViaSettings = new ViaSettings(type);
            m_CurveApproxSettings = new CurveApproxSettings();
            m_AdvancedMeshSettings = new AdvancedMeshSettings();
            m_ModellingSettings = new ModellingSettings(type);
            m_OutputVariables = new List<SetupOutputVariable>();
        }

        #region Properties
        public InitialMeshSettings InitialMeshSettings
        {
            get
            {
                return m_InitialMeshSettings;
            }
            set
            {
                m_InitialMeshSettings = value;
            }
        }

        public DefeatureSettings DefeatureSettings
        {
            get
            {
                return m_DefeatureSettings;
            }
            set
            {
                m_DefeatureSettings = value;
            }
        }

        public ViaSettings ViaSettings
        {
            get
            {
                return m_ViaSettings;
            }
            set
            {
                m_ViaSettings = value;
            }
        }

        public CurveApproxSettings CurveApproxSettings
        {
            get
            {
                return m_CurveApproxSettings;
            }
            set
            {
                m_CurveApproxSettings = value;
            }
        }

        public AdvancedMeshSettings AdvancedMeshSettings
        {
            get
            {
                return m_AdvancedMeshSettings;
            }
            set
            {
                m_AdvancedMeshSettings = value;
            }
        }

        public ModellingSettings ModellingSettings
        {
            get
            {
                return m_ModellingSettings;
            }

            set
            {
                m_ModellingSettings = value;
            }
        }
        public List<SetupOutputVariable> OutputVariables
        {
            get
            {
                return m_OutputVariables;
            }
            set
            {
                m_OutputVariables = value;
            }
        }
        #endregion

        /// <summary>
        /// Writes no enclosing element of its own, so the sibling elements written here make up the
        /// settings' whole form in the XML.
        /// </summary>
        public override void ToXML(XmlWriter writer)
        {
            // The base class output comes before every part.
            base.ToXML(writer);
            m_InitialMeshSettings.ToXML(writer);
            m_DefeatureSettings.ToXML(writer);
            m_ViaSettings.ToXML(writer);
            m_CurveApproxSettings.ToXML(writer);
            m_AdvancedMeshSettings.ToXML(writer);
            m_ModellingSettings.ToXML(writer);
            // Written even when the list is empty, which gives an empty SetupOutputVariables
            // element; each item adds its own elements inside it.
            writer.WriteStartElement("SetupOutputVariables");

            foreach (SetupOutputVariable item in m_OutputVariables)
            {
                item.ToXML(writer);
            }

            writer.WriteEndElement();
        }
    }
}
