/*
 * Holds the port options (a MaxDeltaZ0 double, a switch, and a minimum and maximum triangle count)
 * and writes them as one HFSSPortSettings XML element.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class HFSSPortSettings
    {
        /// <summary>
        /// Defaults: MaxDeltaZ0 2, switch off, triangle range 100 to 500. Setters do not check that
        /// the minimum stays below the maximum.
        /// </summary>
        public HFSSPortSettings()
        {
            m_MaxDeltaZ0 = 2;
            m_SetTrianglesWavePort = false;
            m_MinTrianglesWavePort = 100;
            m_MaxTrianglesWavePort = 500;
        }

        public double MaxDeltaZ0
        {
            get => m_MaxDeltaZ0;
            set => m_MaxDeltaZ0 = value;
        }

        public bool SetTrianglesWavePort
        {
            get => m_SetTrianglesWavePort;
            set => m_SetTrianglesWavePort = value;
        }

        public int MinTrianglesWavePort
        {
            get => m_MinTrianglesWavePort;
            set => m_MinTrianglesWavePort = value;
        }

        public int MaxTrianglesWavePort
        {
            get => m_MaxTrianglesWavePort;
            set => m_MaxTrianglesWavePort = value;
        }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("HFSSPortSettings");
            // The double uses invariant formatting, so the default 2 is written as "2".
            writer.WriteElementString("MaxDeltaZ0", m_MaxDeltaZ0.ToString(CultureInfo.InvariantCulture));
            // The bool comes out as "True" or "False"; the two counts follow as plain integers, so
            // the defaults give "100" and "500".
            writer.WriteElementString("SetTrianglesWavePort", m_SetTrianglesWavePort.ToString());
            writer.WriteElementString("MinTrianglesWavePort", m_MinTrianglesWavePort.ToString());
            writer.WriteElementString("MaxTrianglesWavePort", m_MaxTrianglesWavePort.ToString());
            writer.WriteEndElement();
        }

        private double m_MaxDeltaZ0;
        private bool m_SetTrianglesWavePort;
        private int m_MinTrianglesWavePort;
        private int m_MaxTrianglesWavePort;
    }
}
