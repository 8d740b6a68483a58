/*
 * Holds the basic DC settings of an SIwave setup and writes them as one SIWDCSettings element.
 * These are a custom-settings switch, a J-V plot switch, a contact radius, an inductance switch
 * and a slider position. SIWSimulationSettings owns one instance and writes it between its
 * advanced and DC advanced settings.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.SIwave
{
	public class SIWDCSettings
	{
		private bool m_UseDCCustomSettings;

		private bool m_PlotJV;

		private string m_ContactRadius;

		private bool m_ComputeInductance;

		private int m_DCSliderPos;

		public bool UseDCCustomSettings
		{
			get
			{
				return m_UseDCCustomSettings;
			}
			set
			{
				m_UseDCCustomSettings = value;
			}
		}

		public bool ComputeInductance
		{
			get
			{
				return m_ComputeInductance;
			}
			set
			{
				m_ComputeInductance = value;
			}
		}

		public bool PlotJV
		{
			get
			{
				return m_PlotJV;
			}
			set
			{
				m_PlotJV = value;
			}
		}

		public string ContactRadius
		{
			get
			{
				return m_ContactRadius;
			}
			set
			{
				m_ContactRadius = value;
			}
		}

		public int DCSliderPos
		{
			get
			{
				return m_DCSliderPos;
			}
			set
			{
				m_DCSliderPos = value;
			}
		}

		public SIWDCSettings()
		{
			m_UseDCCustomSettings = true;
			m_ComputeInductance = false;
			m_PlotJV = true;
			// ContactRadius is a unit-bearing string such as "0.1mm", stored and written verbatim.
			m_ContactRadius = "0.1mm";
			m_DCSliderPos = 1;
		}

		public void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SIWDCSettings");
			writer.WriteElementString("UseDCCustomSettings", m_UseDCCustomSettings.ToString());
			// The element order here is PlotJV, ContactRadius, ComputeInductance, which is not the
			// order of the property declarations.
			writer.WriteElementString("PlotJV", m_PlotJV.ToString());
			writer.WriteElementString("ContactRadius", m_ContactRadius);
			writer.WriteElementString("ComputeInductance", m_ComputeInductance.ToString());
			writer.WriteElementString("DCSliderPos", m_DCSliderPos.ToString());
			writer.WriteEndElement();
		}
	}
}
