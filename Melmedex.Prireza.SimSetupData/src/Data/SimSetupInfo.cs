/*
 * Wraps one setup: a name, a position, a settings object of type T and a list of sweeps, and turns
 * them into an indented XML fragment. ToXML opens a SimSetupInfo element and writes Name, Position
 * and the setup type read from the settings. It then lets the settings object, and after it each
 * SweepData, write their own elements into the same writer, and returns the buffered text.
 */
using System.Collections.Generic;
using System.Xml;
using System.Text;

namespace Melmedex.Prireza.SimSetupData.Data
{
    /// <summary>
    /// Simulation setup and sweep information
    /// </summary>
    public class SimSetupInfo<T> where T : BaseSimulationSettings, new()
    {
        #region Member_Variables
        private string m_Name;
        private int m_Position;
        private T m_Settings;
        private List<SweepData> m_SweepData;
        #endregion

        /// <summary>
        /// the remained attributes will be deserialized
        /// </summary>
        public SimSetupInfo()
        {
            m_Name = string.Empty;
            m_Position = 0;
            // The new() constraint lets a fresh settings object be made here, so the settings
            // start out non-null.
            m_Settings = new T();
            m_SweepData = new List<SweepData>();
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                m_Name = value;
            }
        }
        public int Position
        {
            get
            {
                return m_Position;
            }
            set
            {
                m_Position = value;
            }
        }
        /// <summary>
        /// Read-only and taken from the current settings object, so assigning SimulationSettings
        /// changes it.
        /// </summary>
        public TSimSetupType SimSetupType
        {
            get
            {
                return m_Settings.SetupType;
            }
        }

        public T SimulationSettings
        {
            get
            {
                return m_Settings;
            }
            set
            {
                m_Settings = value;
            }
        }
        public List<SweepData> SweepDataList
        {
            get
            {
                return m_SweepData;
            }
            set
            {
                m_SweepData = value;
            }
        }

        /// <summary>
        /// Serialize to an XML.
        /// </summary>
        /// <returns>The XML string</returns>
        public string ToXML()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // With no declaration, the returned string starts directly at the SimSetupInfo
            // element.
            settings.OmitXmlDeclaration = true;
            settings.NewLineOnAttributes= true;
            StringBuilder stringBuilder = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(stringBuilder, settings);

            writer.WriteStartElement("SimSetupInfo");

            writer.WriteElementString("Name", m_Name.ToString());
            writer.WriteElementString("Position", m_Position.ToString());
            writer.WriteElementString("SimSetupType", m_Settings.SetupType.ToString());
            m_Settings.ToXML(writer);
            // Written even when there are no sweeps, which gives an empty SweepDataList element.
            writer.WriteStartElement("SweepDataList");
            foreach (SweepData sweepData in m_SweepData)
            {
                sweepData.ToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            // Flush pushes the writer's buffered output into the StringBuilder; without it the
            // returned text could be cut short.
            writer.Flush();
            return stringBuilder.ToString();
        }
    }
}
