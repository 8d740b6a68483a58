/*
 * Holds two port strings with magnitude and phase limits, all as strings, and writes them as one
 * MatrixConvEntry XML element. Nothing here parses or checks any of the four values.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{

    public class MatrixConvEntry
    {

        /// <summary>
        /// Sets nothing, so all four strings start null until assigned.
        /// </summary>
        public MatrixConvEntry()
        {
        }

        public string Port1
        {
            get => m_Port1;
            set => m_Port1 = value;
        }

        public string Port2
        {
            get => m_Port2;
            set => m_Port2 = value;
        }

        /// <summary>
        /// MagLimit and PhaseLimit start null, which is written as an empty element.
        /// </summary>
        public string MagLimit
        {
            get => m_MagLimit;
            set => m_MagLimit = value;
        }

        public string PhaseLimit
        {
            get => m_PhaseLimit;
            set => m_PhaseLimit = value;
        }

        /// <summary>
        /// Strings go out verbatim, Port1 first; an unassigned port name, like an unset limit,
        /// comes out as an empty element.
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("MatrixConvEntry");
            writer.WriteElementString("Port1", m_Port1);
            writer.WriteElementString("Port2", m_Port2);
            writer.WriteElementString("MagLimit", m_MagLimit);
            writer.WriteElementString("PhaseLimit", m_PhaseLimit);
            writer.WriteEndElement();
        }

        private string m_Port1;
        private string m_Port2;
        private string m_MagLimit;
        private string m_PhaseLimit;
    }
}
