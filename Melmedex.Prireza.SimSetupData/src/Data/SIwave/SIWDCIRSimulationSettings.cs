/*
 * Extends the SIwave setup with DC IR settings and reports its own setup type. ToXML reuses the
 * parent's content writer inside one SimulationSettings element. It then appends the
 * SIWDCIRSettings element, so the DC IR data is the last child.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.SIwave
{
	public class SIWDCIRSimulationSettings : SIWSimulationSettings
	{
		private SIWDCIRSettings m_DCIRSettings;

		public override TSimSetupType SetupType
		{
			get
			{
				return TSimSetupType.kSIwaveDCIR;
			}
		}

		public SIWDCIRSettings DCIRSettings
		{
			get
			{
				return m_DCIRSettings;
			}
			set
			{
				m_DCIRSettings = value;
			}
		}

		public SIWDCIRSimulationSettings()
		{
			m_DCIRSettings = new SIWDCIRSettings();
		}

		public override void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SimulationSettings");
			SIWSimulationSettingsToXML(writer);
			m_DCIRSettings.ToXML(writer);
			writer.WriteEndElement();
		}
	}
}
