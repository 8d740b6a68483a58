/*
 * Holds four bool switches, a length kept as a string, two doubles and two integer codes. They are
 * stored as set and written in a fixed order inside one DefeatureSettings element. Nothing here
 * interprets the integer codes or checks that the switches and values agree.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{

    public class DefeatureSettings
    {

        /// <summary>
        /// Defaults: union and defeaturing on, absolute length and floating-geometry removal off,
        /// length "0", ratio 0.000001, void area 0.0, HealingOption 1 and ModelType 0.
        /// </summary>
        public DefeatureSettings()
        {
            m_UnionPolygons = true;
            m_UseDefeature = true;
            m_UseDefeatureAbsLength = false;
            m_RemoveFloatingGeometry = false;
            m_DefeatureAbsLength = "0";
            m_DefeatureRatio = 0.000001;
            m_SmallVoidArea = 0.0;
            m_HealingOption = 1;
            m_ModelType = 0;
        }

        public bool UnionPolygons
        {
            get
            {
                return m_UnionPolygons;
            }
            set
            {
                m_UnionPolygons = value;
            }
        }

        public bool UseDefeature
        {
            get
            {
                return m_UseDefeature;
            }
            set
            {
                m_UseDefeature = value;
            }
        }
        public bool UseDefeatureAbsLength
        {
            get
            {
                return m_UseDefeatureAbsLength;
            }
            set
            {
                m_UseDefeatureAbsLength = value;
            }
        }


        public bool RemoveFloatingGeometry
        {
            get
            {
                return m_RemoveFloatingGeometry;
            }
            set
            {
                m_RemoveFloatingGeometry = value;
            }
        }

        /// <summary>
        /// Kept as a string, so a value with a unit suffix is written exactly as given.
        /// </summary>
        public string DefeatureAbsLength
        {
            get
            {
                return m_DefeatureAbsLength;
            }
            set
            {
                m_DefeatureAbsLength = value;
            }
        }

        public double DefeatureRatio
        {
            get
            {
                return m_DefeatureRatio;
            }
            set
            {
                m_DefeatureRatio = value;
            }
        }

        public double SmallVoidArea
        {
            get
            {
                return m_SmallVoidArea;
            }
            set
            {
                m_SmallVoidArea = value;
            }
        }

        /// <summary>
        /// HealingOption and ModelType are opaque integers here; any int is accepted and written in
        /// its decimal form.
        /// </summary>
        public int HealingOption
        {
            get
            {
                return m_HealingOption;
            }
            set
            {
                m_HealingOption = value;
            }
        }

        public int ModelType
        {
            get => m_ModelType;
            set => m_ModelType = value;
        }

        /// <summary>
        /// Bools are written as "True" or "False" and the integer codes through the parameterless
        /// ToString, so the defaults give "1" and "0".
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("DefeatureSettings");
            writer.WriteElementString("UnionPolygons", m_UnionPolygons.ToString());
            writer.WriteElementString("UseDefeature", m_UseDefeature.ToString());
            writer.WriteElementString("UseDefeatureAbsLength", m_UseDefeatureAbsLength.ToString());
            writer.WriteElementString("RemoveFloatingGeometry", m_RemoveFloatingGeometry.ToString());
            // The absolute length is a string and is written verbatim; the remaining numbers use
            // invariant-culture formatting.
            writer.WriteElementString("DefeatureAbsLength", m_DefeatureAbsLength);
            // The default ratio 0.000001 has a small enough exponent that invariant formatting
            // gives "1E-06" rather than a fixed-point string, so readers of this XML must accept
            // exponent notation.
            writer.WriteElementString("DefeatureRatio", m_DefeatureRatio.ToString(CultureInfo.InvariantCulture));
            // The default 0.0 comes out as "0".
            writer.WriteElementString("SmallVoidArea", m_SmallVoidArea.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("HealingOption", m_HealingOption.ToString());
            writer.WriteElementString("ModelType", m_ModelType.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Backing fields are read directly by ToXML. The properties add no validation, so any
        /// value that is set is what gets written, and a null length becomes an empty element.
        /// </summary>
        private bool m_UnionPolygons;
        private bool m_UseDefeature;
        private bool m_UseDefeatureAbsLength;
        private bool m_RemoveFloatingGeometry;
        private string m_DefeatureAbsLength;
        private double m_DefeatureRatio;
        private double m_SmallVoidArea;
        private int m_HealingOption;
        private int m_ModelType;
    }
}
