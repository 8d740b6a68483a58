/*
 * Holds the zero metal layer thickness and thin dielectric values as strings and writes them
 * verbatim as one ModellingSettings XML element.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class ModellingSettings
    {
        /// <summary>
        /// Both values start as "0" regardless of setup type.
        /// </summary>
        public ModellingSettings()
        {
            m_ZeroMetalLayerThickness = "0";
            m_ThinDielectric = "0";
        }

        /// <summary>
        /// Like the parameterless constructor, except that kPEM sets the thickness to "4.0e-05";
        /// other types keep "0".
        /// </summary>
        public ModellingSettings (TSimSetupType type)
        {
            m_ZeroMetalLayerThickness = "0";
            if (type == TSimSetupType.kPEM)
            {
                m_ZeroMetalLayerThickness = "4.0e-05";
            }
            m_ThinDielectric = "0";
        }
        
        public string ZeroMetalLayerThickness
        {
            get => m_ZeroMetalLayerThickness;
            set => m_ZeroMetalLayerThickness = value;
        }
        public string ThinDielectric
        {
            get => m_ThinDielectric;
            set => m_ThinDielectric = value;
        }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("ModellingSettings");
            // Strings are not reformatted, so a kPEM instance writes exactly "4.0e-05".
            writer.WriteElementString("ZeroMetalLayerThickness", m_ZeroMetalLayerThickness);
            writer.WriteElementString("ThinDielectric", m_ThinDielectric);
            writer.WriteEndElement();
        }

        private string m_ZeroMetalLayerThickness;
        private string m_ThinDielectric;
    }
}
