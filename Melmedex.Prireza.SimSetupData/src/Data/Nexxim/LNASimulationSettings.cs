/*
 * Holds the options of one LNA-type simulation setup and writes them out as a single
 * SimulationSettings XML element. The constructor gives every field a default and the properties
 * read and write the fields directly, with no checks. ToXML opens the wrapper element and lets the
 * base class write its own children inside it. It then appends one child per field in a fixed
 * order and closes the wrapper, so the caller's writer must be at a point where an element may
 * start.
 */
using System.Globalization;
using System.Xml;

using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
    public class LNASimulationSettings : BaseSimulationSettings
    {
        private bool         m_GroupDelay;
        private double       m_Perturbation;
        private bool         m_Noise;
        private bool         m_Skip_DC;
        private string       m_AdditionalOptions;
        private string       m_OptionName;
        private string       m_FilterText;

        /// <summary>
        /// Booleans start false and strings empty, so ToXML has a value for every element even if
        /// no property is ever set.
        /// </summary>
        public LNASimulationSettings()
        {
            m_GroupDelay                        = false;
            // The default step of 0.1 is stored as a double and written with the invariant culture's
            // number format.
            m_Perturbation                      = 0.1;
            m_Noise                             = false;
            m_Skip_DC                           = false;
            m_AdditionalOptions                 = "";
            m_OptionName                        = "";
            m_FilterText                        = "";
        }

        /// <summary>
        /// The fixed kLNA tag lets callers holding a BaseSimulationSettings tell this subclass
        /// apart without a type test.
        /// </summary>
        public override TSimSetupType SetupType
        {
            get {return TSimSetupType.kLNA;}
        }

        public bool GroupDelay
        {
            get{return m_GroupDelay;}
            set{m_GroupDelay = value;}
        }

        public double Perturbation
        {
            get{return m_Perturbation;}
            set{m_Perturbation = value;}
        }

        public bool Noise
        {
            get{return m_Noise; }
            set{m_Noise = value; }
        }

        public bool Skip_DC
        {
            get{return m_Skip_DC; }
            set{m_Skip_DC = value; }
        }

        public string AdditionalOptions
        {
            get{return m_AdditionalOptions;}
            set{m_AdditionalOptions = value;}
        }

        /// <summary>
        /// Stored in m_OptionName but written under the element name BaseOptionName, matching this
        /// property rather than the field.
        /// </summary>
        public string BaseOptionName
        {
            get{return m_OptionName;}
            set{m_OptionName = value;}
        }

        public string FilterText
        {
            get { return m_FilterText; }
            set { m_FilterText = value; }
        }

        public override void ToXML(XmlWriter writer)
        {
            // The wrapper must open before base.ToXML so the base class's children land inside it,
            // ahead of this class's own elements.
            writer.WriteStartElement("SimulationSettings");

            base.ToXML(writer);

            // bool.ToString writes "True" or "False" with a capital letter, not the lowercase XML
            // Schema form.
            writer.WriteElementString("GroupDelay",             m_GroupDelay.ToString());
            // Written with the invariant culture, so 0.1 comes out as "0.1" on every machine,
            // including those with a comma decimal separator.
            writer.WriteElementString("Perturbation",           m_Perturbation.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("Noise",                  m_Noise.ToString());
            writer.WriteElementString("Skip_DC",                m_Skip_DC.ToString());
            writer.WriteElementString("AdditionalOptions",      m_AdditionalOptions);
            writer.WriteElementString("BaseOptionName",         m_OptionName);
            writer.WriteElementString("FilterText",             m_FilterText);

            // Closes the element opened at the start of the method; leaving it out would leave the
            // writer inside SimulationSettings.
            writer.WriteEndElement();
        }
    }
}
