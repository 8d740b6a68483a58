/*
 * Holds the settings of an SIwave EMI setup as three strings and writes them, after the base
 * class's elements, inside one SimulationSettings element.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.SIwave
{
	public class SIWEMISimulationSettings : BaseSimulationSettings
	{
		private string m_RulesXml;

		private string m_TagsXml;

		private string m_Settings;

		public override TSimSetupType SetupType
		{
			get
			{
				return TSimSetupType.kSIwaveEMI;
			}
		}

		public string RulesXml
		{
			get
			{
				return m_RulesXml;
			}
			set
			{
				m_RulesXml = value;
			}
		}

		public string TagsXml
		{
			get
			{
				return m_TagsXml;
			}
			set
			{
				m_TagsXml = value;
			}
		}

		public string Settings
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

		public SIWEMISimulationSettings()
		{
			m_RulesXml = "";
			m_TagsXml = "";
			m_Settings = "";
		}

		public override void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SimulationSettings");
			base.ToXML(writer);
			// WriteElementString writes text content, so any markup held in RulesXml or TagsXml is
			// escaped (for example "<" becomes "&lt;") rather than nested as child elements.
			writer.WriteElementString("RulesXml", m_RulesXml);
			writer.WriteElementString("TagsXml", m_TagsXml);
			writer.WriteElementString("Settings", m_Settings);
			writer.WriteEndElement();
		}
	}
}
