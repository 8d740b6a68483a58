/*
 * Holds the DC IR settings of an SIwave DC IR setup: thermal import and export switches, report
 * and file paths, per-pin report options and a name-to-integer map. SIWDCIRSimulationSettings owns
 * one instance and writes it after the shared SIwave settings. ToXML emits the scalar values first
 * and the map last, as Name/Value Data entries inside SourceTermsToGround.
 */
using System.Collections.Generic;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.SIwave
{
	public class SIWDCIRSettings
	{
		private string m_IcepakTempFile;

		/// <summary>
		/// Maps a name to an integer. Dictionary keys are unique, so adding a name that is already
		/// present replaces its number rather than adding a second entry.
		/// </summary>
		private Dictionary<string, int> m_SourceTermsToGround;

		private bool m_ExportDCThermalData;

		private bool m_ImportThermalData;

		private string m_FullDCReportPath;

		private string m_ViaReportPath;

		private string m_PerPinResPath;

		private string m_DCReportConfigFile;

		private bool m_DCReportShowActiveDevices;

		private bool m_PerPinUsePinFormat;

		private bool m_UseLoopResForPerPin;

		public string IcepakTempFile
		{
			get
			{
				return m_IcepakTempFile;
			}
			set
			{
				m_IcepakTempFile = value;
			}
		}

		public bool ExportDCThermalData
		{
			get
			{
				return m_ExportDCThermalData;
			}
			set
			{
				m_ExportDCThermalData = value;
			}
		}

		public bool ImportThermalData
		{
			get
			{
				return m_ImportThermalData;
			}
			set
			{
				m_ImportThermalData = value;
			}
		}

		public string FullDCReportPath
		{
			get
			{
				return m_FullDCReportPath;
			}
			set
			{
				m_FullDCReportPath = value;
			}
		}

		public string ViaReportPath
		{
			get
			{
				return m_ViaReportPath;
			}
			set
			{
				m_ViaReportPath = value;
			}
		}

		public string PerPinResPath
		{
			get
			{
				return m_PerPinResPath;
			}
			set
			{
				m_PerPinResPath = value;
			}
		}

		public string DCReportConfigFile
		{
			get
			{
				return m_DCReportConfigFile;
			}
			set
			{
				m_DCReportConfigFile = value;
			}
		}

		public bool DCReportShowActiveDevices
		{
			get
			{
				return m_DCReportShowActiveDevices;
			}
			set
			{
				m_DCReportShowActiveDevices = value;
			}
		}

		public bool PerPinUsePinFormat
		{
			get
			{
				return m_PerPinUsePinFormat;
			}
			set
			{
				m_PerPinUsePinFormat = value;
			}
		}

		public bool UseLoopResForPerPin
		{
			get
			{
				return m_UseLoopResForPerPin;
			}
			set
			{
				m_UseLoopResForPerPin = value;
			}
		}

		public Dictionary<string, int> SourceTermsToGround
		{
			get
			{
				return m_SourceTermsToGround;
			}
			set
			{
				m_SourceTermsToGround = value;
			}
		}

		public SIWDCIRSettings()
		{
			// Paths and the temp file name start as empty strings and are written as given; no
			// path is checked here.
			m_IcepakTempFile = "";
			m_SourceTermsToGround = new Dictionary<string, int>();
			m_ExportDCThermalData = false;
			m_ImportThermalData = false;
			m_FullDCReportPath = "";
			m_ViaReportPath = "";
			m_PerPinResPath = "";
			m_DCReportConfigFile = "";
			m_DCReportShowActiveDevices = false;
			m_PerPinUsePinFormat = false;
			// UseLoopResForPerPin is the only flag in this class that defaults to true.
			m_UseLoopResForPerPin = true;
		}

		/// <summary>
		/// Virtual, so a subclass can change this element's content.
		/// </summary>
		public virtual void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SIWDCIRSettings");
			writer.WriteElementString("IcepakTempFile", m_IcepakTempFile);
			writer.WriteElementString("ExportDCThermalData", m_ExportDCThermalData.ToString());
			writer.WriteElementString("ImportThermalData", m_ImportThermalData.ToString());
			writer.WriteElementString("FullDCReportPath", m_FullDCReportPath);
			writer.WriteElementString("ViaReportPath", m_ViaReportPath);
			writer.WriteElementString("PerPinResPath", m_PerPinResPath);
			writer.WriteElementString("DCReportConfigFile", m_DCReportConfigFile);
			writer.WriteElementString("DCReportShowActiveDevices", m_DCReportShowActiveDevices.ToString());
			writer.WriteElementString("PerPinUsePinFormat", m_PerPinUsePinFormat.ToString());
			writer.WriteElementString("UseLoopResForPerPin", m_UseLoopResForPerPin.ToString());
			// The map is written after all scalar elements, whatever order the properties are
			// declared in. It is enumerated in Dictionary order, and an empty map still yields an
			// empty SourceTermsToGround element.
			writer.WriteStartElement("SourceTermsToGround");
			foreach (KeyValuePair<string, int> item in m_SourceTermsToGround)
			{
				writer.WriteStartElement("Data");
				writer.WriteElementString("Name", item.Key);
				writer.WriteElementString("Value", item.Value.ToString());
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			// Two closing calls: the first ends SourceTermsToGround, the second ends
			// SIWDCIRSettings.
			writer.WriteEndElement();
		}
	}
}
