using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    /// <summary>
    /// Represent the quality refinement settings of the mesh.
    /// </summary>
    public class QualityRefineSettings
    {
        #region Member_variables
        /// <summary>
        /// Each default set in the constructor below is what ToXML writes if no setter is called.
        /// </summary>
        private bool m_QualityRefine;           // Quality Refine
        private bool m_UniformityRefine;     // Target Uniformity Refine
        /// <summary>
        /// Stored and written as text, so a value such as "15" goes into the XML without being
        /// parsed or range-checked.
        /// </summary>
        private string m_MinAngle;             // MinAngle
        private double m_MaxRatio;              // MaxRatio
        /// <summary>
        /// Also kept as text and written verbatim; the default is "0".
        /// </summary>
        private string m_LayerProjectThickness; // Layer Projection Thickness (For RF SetupType ONLY).
        #endregion
        public QualityRefineSettings()
        {
            m_QualityRefine = true; // Quality Refine automatically on For 2016.2
            m_UniformityRefine = false;
            m_MinAngle = "15";
            // Double, so ToXML formats it with the invariant culture, unlike the text fields beside
            // it.
            m_MaxRatio = 2;
            m_LayerProjectThickness = "0";
        }

        public bool QualityRefine
        {
            get
            {
                return m_QualityRefine;
            }
            set
            {
                m_QualityRefine = value;
            }
        }

        public bool UniformityRefine
        {
            get
            {
                return m_UniformityRefine;
            }
            set
            {
                m_UniformityRefine = value;
            }
        }

        public string MinAngle
        {
            get
            {
                return m_MinAngle;
            }
            set
            {
                m_MinAngle = value;
            }
        }

        public double MaxRatio
        {
            get
            {
                return m_MaxRatio;
            }
            set
            {
                m_MaxRatio = value;
            }
        }

        public string LayerProjectThickness
        {
            get
            {
                return m_LayerProjectThickness;
            }
            set
            {
                m_LayerProjectThickness = value;
            }
        }

        /// <summary>
        /// Serialize to an XML.
        /// </summary>
        /// <param name="writer">XML writer to write.</param>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("QualityRefineSettings");
            writer.WriteElementString("QualityRefine", m_QualityRefine.ToString());
            writer.WriteElementString("UniformityRefine", m_UniformityRefine.ToString());
            // WriteElementString with a null value writes an empty element.
            writer.WriteElementString("MinAngle", m_MinAngle);
            // Written with the invariant culture, so the decimal separator is a dot on every
            // machine.
            writer.WriteElementString("MaxRatio", m_MaxRatio.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("LayerProjectThickness", m_LayerProjectThickness);
            writer.WriteEndElement();
        }
    }
}
