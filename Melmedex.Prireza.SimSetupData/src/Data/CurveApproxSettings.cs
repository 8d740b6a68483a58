/*
 * Holds the settings for approximating arcs and writes them as one CurveApproxSettings XML
 * element. Angle, azimuth and chord error are kept as strings, so unit suffixes such as the
 * default "30deg" pass through unchanged. The point count is an int and the chord-error switch is
 * a bool.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class CurveApproxSettings
    {


        /// <summary>
        /// Defaults: a 30deg arc angle, zero azimuth, at most 8 arc points, and chord error off
        /// with its value "0".
        /// </summary>
        public CurveApproxSettings()
        {
            m_ArcAngle = "30deg";
            m_StartAzimuth = "0";
            m_MaxArcPoints = 8;
            m_UseArcToChordError = false;
            m_ArcToChordError = "0";
        }

        public string ArcAngle
        {
            get
            {
                return m_ArcAngle;
            }
            set
            {
                m_ArcAngle = value;
            }
        }

        public string StartAzimuth
        {
            get
            {
                return m_StartAzimuth;
            }
            set
            {
                m_StartAzimuth = value;
            }
        }
        public int MaxArcPoints
        {
            get
            {
                return m_MaxArcPoints;
            }
            set
            {
                m_MaxArcPoints = value;
            }
        }

        public bool UseArcToChordError
        {
            get
            {
                return m_UseArcToChordError;
            }
            set
            {
                m_UseArcToChordError = value;
            }
        }

        public string ArcToChordError
        {
            get
            {
                return m_ArcToChordError;
            }
            set
            {
                m_ArcToChordError = value;
            }
        }

        /// <summary>
        /// Writes the child elements in a fixed order. The bool comes out as "True" or "False" and
        /// 8 as "8", while the string fields are copied exactly as stored.
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("CurveApproxSettings");
            writer.WriteElementString("ArcAngle", m_ArcAngle);
            writer.WriteElementString("StartAzimuth", m_StartAzimuth);
            writer.WriteElementString("MaxArcPoints", m_MaxArcPoints.ToString());
            writer.WriteElementString("UseArcToChordError", m_UseArcToChordError.ToString());
            writer.WriteElementString("ArcToChordError", m_ArcToChordError);
            writer.WriteEndElement();
        }

        private string m_ArcAngle;
        private string m_StartAzimuth;
        private int m_MaxArcPoints;
        private bool m_UseArcToChordError;
        private string m_ArcToChordError;
    }
}
