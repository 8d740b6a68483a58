/*
 * Holds the settings of a QEye simulation setup and writes them as one SimulationSettings XML
 * element. ToXML opens the wrapper and lets the base class write its children inside it. It then
 * appends seven elements in a fixed order and closes the wrapper. Delay is kept and written as
 * text, such as "1e-9", and is never parsed as a number. Properties assign their fields with no
 * checks.
 */
using System.Xml;

using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
    public class QEyeSimulationSettings : BaseSimulationSettings
    {
        private string       m_Delay;
        private bool         m_RunMissingStepResponses;
        private string       m_RepeatBitPattern;
        private string       m_EyeProbeName;
        private bool         m_Use_PD_Results;
        private string       m_AdditionalOptions;
        private string       m_OptionName;

        /// <summary>
        /// RepeatBitPattern and EyeProbeName are not assigned here and start null, and
        /// Use_PD_Results starts false; only the delay, the step-response flag and the two option
        /// strings get explicit defaults.
        /// </summary>
        public QEyeSimulationSettings()
        {
            // Stored as a string, so "1e-9" is written exactly as given and its format is never
            // checked.
            m_Delay                         = "1e-9";
            m_RunMissingStepResponses       = true;
            m_AdditionalOptions             = "";
            m_OptionName                    = "";
        }

        public override TSimSetupType SetupType
        {
            get {return TSimSetupType.kQEye;}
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

        public string RepeatBitPattern
        {
            get{return m_RepeatBitPattern;}
            set{m_RepeatBitPattern = value;}
        }

        public string EyeProbeName
        {
            get{return m_EyeProbeName;}
            set{m_EyeProbeName = value;}
        }

        public bool Use_PD_Results
        {
            get{return m_Use_PD_Results;}
            set{m_Use_PD_Results = value;}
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

            // Must come after the wrapper opens so the base class's elements nest inside
            // SimulationSettings.
            base.ToXML(writer);

            writer.WriteElementString("Delay",                          m_Delay);
            // bool.ToString writes "True" or "False".
            writer.WriteElementString("RunMissingStepResponses",        m_RunMissingStepResponses.ToString());
            writer.WriteElementString("RepeatBitPattern",               m_RepeatBitPattern);
            writer.WriteElementString("EyeProbeName",                   m_EyeProbeName);
            // The element name UsePDResults drops the underscores of the property Use_PD_Results,
            // so anything reading this XML must use this spelling.
            writer.WriteElementString("UsePDResults",                   m_Use_PD_Results.ToString());
            writer.WriteElementString("AdditionalOptions",              m_AdditionalOptions);
            writer.WriteElementString("BaseOptionName",                 m_OptionName);

            // Closes the wrapper opened at the start of the method.
            writer.WriteEndElement();
        }
    }
}
