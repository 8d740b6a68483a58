/*
 * Holds the settings of a VEye simulation setup and writes them as one SimulationSettings XML
 * element. It keeps a subset of the QEye fields: a delay, a flag for running missing step
 * responses and two option strings. ToXML opens the wrapper and lets the base class write inside
 * it first. It then appends these four elements in a fixed order and closes the wrapper.
 */
using System.Xml;

using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
    public class VEyeSimulationSettings : BaseSimulationSettings
    {
        private string       m_Delay;
        private bool         m_RunMissingStepResponses;
        private string       m_AdditionalOptions;
        private string       m_OptionName;

        /// <summary>
        /// Same defaults as the QEye setup: a delay of "1e-9", held as text, and step-response runs
        /// switched on.
        /// </summary>
        public VEyeSimulationSettings()
        {
            m_Delay                         = "1e-9";
            m_RunMissingStepResponses       = true;
            m_AdditionalOptions             = "";
            m_OptionName                    = "";
        }

        public override TSimSetupType SetupType
        {
            get {return TSimSetupType.kVEye;}
        }

        public string Delay
        {
            get{return m_Delay;}
            set{m_Delay = value;}
        }

        public bool RunMissingStepResponses
        {
            get{return m_RunMissingStepResponses;}
            set{m_RunMissingStepResponses = value;}
        }


        public string AdditionalOptions
        {
            get{return m_AdditionalOptions;}
            set{m_AdditionalOptions = value;}
        }

        public string BaseOptionName
        {
            get{return m_OptionName;}
            set{m_OptionName = value;}
        }

        public override void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("SimulationSettings");

            // Called after the wrapper opens so the base class's elements sit inside
            // SimulationSettings, ahead of the four below.
            base.ToXML(writer);

            writer.WriteElementString("Delay",                          m_Delay);
            writer.WriteElementString("RunMissingStepResponses",        m_RunMissingStepResponses.ToString());
            writer.WriteElementString("AdditionalOptions",              m_AdditionalOptions);
            writer.WriteElementString("BaseOptionName",                 m_OptionName);

            writer.WriteEndElement();
        }
    }
}
