/*
 * Holds the settings of an AMI simulation setup as plain mutable values and writes them out as
 * XML. The constructor fills in defaults, and the properties read and write the backing fields
 * with no checks. ToXML emits one SimulationSettings element: the base class's children come
 * first, then this class's own values in a fixed order.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
	public class AMISimulationSettings : BaseSimulationSettings
	{
		private bool m_UseTimeStep;

		private string m_TimeStep;

		private bool m_RevToLegacy;

		private int m_SamplesPerBit;

		private double m_DataBlockSize;

		private string m_AdditionalOptions;

		private string m_OptionName;

		public override TSimSetupType SetupType
		{
			get
			{
				return TSimSetupType.kAMI;
			}
		}

		public bool UseTimeStep
		{
			get
			{
				return m_UseTimeStep;
			}
			set
			{
				m_UseTimeStep = value;
			}
		}

		public string TimeStep
		{
			get
			{
				return m_TimeStep;
			}
			set
			{
				m_TimeStep = value;
			}
		}

		public bool RevToLegacy
		{
			get
			{
				return m_RevToLegacy;
			}
			set
			{
				m_RevToLegacy = value;
			}
		}

		public int SamplesPerBit
		{
			get
			{
				return m_SamplesPerBit;
			}
			set
			{
				m_SamplesPerBit = value;
			}
		}

		public double DataBlockSize
		{
			get
			{
				return m_DataBlockSize;
			}
			set
			{
				m_DataBlockSize = value;
			}
		}

		public string AdditionalOptions
		{
			get
			{
				return m_AdditionalOptions;
			}
			set
			{
				m_AdditionalOptions = value;
			}
		}

		public string BaseOptionName
		{
			get
			{
				return m_OptionName;
			}
			set
			{
				m_OptionName = value;
			}
		}

		public AMISimulationSettings()
		{
			m_UseTimeStep = false;
			m_RevToLegacy = false;
			// The time step is kept as text and written unchanged, so "5e-10" reaches the XML
			// exactly as typed; it is not parsed here.
			m_TimeStep = "5e-10";
			m_SamplesPerBit = 32;
			m_DataBlockSize = 10000.0;
			m_AdditionalOptions = "";
			m_OptionName = "";
		}

		public override void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SimulationSettings");
			// The base class's elements go inside the same SimulationSettings element and ahead of
			// the AMI-specific ones, so the order of these calls fixes the child order.
			base.ToXML(writer);
			writer.WriteElementString("UseTimeStep", m_UseTimeStep.ToString());
			writer.WriteElementString("TimeStep", m_TimeStep);
			writer.WriteElementString("RevToLegacy", m_RevToLegacy.ToString());
			writer.WriteElementString("SamplesPerBit", m_SamplesPerBit.ToString());
			// DataBlockSize uses the invariant culture, so the default 10000.0 is written as
			// "10000"; the booleans come out as "True" or "False".
			writer.WriteElementString("DataBlockSize", m_DataBlockSize.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("AdditionalOptions", m_AdditionalOptions);
			writer.WriteElementString("BaseOptionName", m_OptionName);
			writer.WriteEndElement();
		}
	}
}
