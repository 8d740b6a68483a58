/*
 * Holds the shared settings of an SIwave setup and owns three child settings objects: advanced, DC
 * and DC advanced. Writing is split in two: ToXML opens and closes the SimulationSettings element,
 * while the protected SIWSimulationSettingsToXML writes the content. This lets a subclass such as
 * the DC IR setup call the content writer and then add its own children inside the same element.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.SIwave
{
	public class SIWSimulationSettings : BaseSimulationSettings
	{
		private bool m_UseSISettings;

		private bool m_UseCustomSettings;

		private int m_SISliderPos;

		private int m_PISliderPos;

		/// <summary>
		/// The three child objects are created in the constructor. Their setters accept any value,
		/// but each must be non-null when the content is written, because it is dereferenced there.
		/// </summary>
		private SIWAdvancedSettings m_AdvancedSettings;

		private SIWDCSettings m_DCSettings;

		private SIWDCAdvancedSettings m_DCAdvancedSettings;

		public override TSimSetupType SetupType
		{
			get
			{
				return TSimSetupType.kSIwave;
			}
		}

		public bool UseSISettings
		{
			get
			{
				return m_UseSISettings;
			}
			set
			{
				m_UseSISettings = value;
			}
		}

		public bool UseCustomSettings
		{
			get
			{
				return m_UseCustomSettings;
			}
			set
			{
				m_UseCustomSettings = value;
			}
		}

		public int SISliderPos
		{
			get
			{
				return m_SISliderPos;
			}
			set
			{
				m_SISliderPos = value;
			}
		}

		public int PISliderPos
		{
			get
			{
				return m_PISliderPos;
			}
			set
			{
				m_PISliderPos = value;
			}
		}

		public SIWAdvancedSettings AdvancedSettings
		{
			get
			{
				return m_AdvancedSettings;
			}
			set
			{
				m_AdvancedSettings = value;
			}
		}

		public SIWDCSettings DCSettings
		{
			get
			{
				return m_DCSettings;
			}
			set
			{
				m_DCSettings = value;
			}
		}

		public SIWDCAdvancedSettings DCAdvancedSettings
		{
			get
			{
				return m_DCAdvancedSettings;
			}
			set
			{
				m_DCAdvancedSettings = value;
			}
		}

		public SIWSimulationSettings()
		{
			m_UseSISettings = true;
			m_UseCustomSettings = false;
			m_SISliderPos = 1;
			m_PISliderPos = 1;
			m_AdvancedSettings = new SIWAdvancedSettings();
			m_DCSettings = new SIWDCSettings();
			m_DCAdvancedSettings = new SIWDCAdvancedSettings();
		}

		public override void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SimulationSettings");
			SIWSimulationSettingsToXML(writer);
			writer.WriteEndElement();
		}

		protected virtual void SIWSimulationSettingsToXML(XmlWriter writer)
		{
			// base.ToXML binds to BaseSimulationSettings, not to this class's ToXML, even when a
			// subclass calls this method, so no second SimulationSettings element is opened.
			base.ToXML(writer);
			writer.WriteElementString("UseSISettings", m_UseSISettings.ToString());
			writer.WriteElementString("UseCustomSettings", m_UseCustomSettings.ToString());
			writer.WriteElementString("SISliderPos", m_SISliderPos.ToString());
			writer.WriteElementString("PISliderPos", m_PISliderPos.ToString());
			m_AdvancedSettings.ToXML(writer);
			m_DCSettings.ToXML(writer);
			m_DCAdvancedSettings.ToXML(writer);
		}
	}
}
