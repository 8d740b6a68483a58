/*
 * Holds the settings of a transient simulation setup and writes them as XML. The constructor sets
 * defaults, and the properties expose each backing field without validation. ToXML writes the base
 * class's elements and then this class's values, all inside one SimulationSettings element. Time
 * steps live in a string-to-string dictionary, so each step string appears at most once and maps
 * to one stop string.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
	public class TransientSimulationSettings : BaseSimulationSettings
	{
		/// <summary>
		/// Keyed by step text; assigning to an existing key replaces its stop value instead of
		/// adding a second pair.
		/// </summary>
		private Dictionary<string, string> m_TimeSteps;

		private string m_Accuracy;

		private bool m_EnableTransientNoise;

		private string m_NoiseFmax;

		private string m_NoiseFmin;

		private double m_NoiseTmin;

		private double m_NoiseScale;

		private int m_NoiseSeed;

		private bool m_EnableMultipleRuns;

		private int m_MultipleRuns;

		private string m_AdditionalOptions;

		private string m_OptionName;

		private string m_FilterText;

		public override TSimSetupType SetupType
		{
			get
			{
				return TSimSetupType.kTransient;
			}
		}

		public Dictionary<string, string> TimeSteps
		{
			get
			{
				return m_TimeSteps;
			}
			set
			{
				m_TimeSteps = value;
			}
		}

		public string Accuracy
		{
			get
			{
				return m_Accuracy;
			}
			set
			{
				m_Accuracy = value;
			}
		}

		public bool EnableTransientNoise
		{
			get
			{
				return m_EnableTransientNoise;
			}
			set
			{
				m_EnableTransientNoise = value;
			}
		}

		public string NoiseFmax
		{
			get
			{
				return m_NoiseFmax;
			}
			set
			{
				m_NoiseFmax = value;
			}
		}

		public string NoiseFmin
		{
			get
			{
				return m_NoiseFmin;
			}
			set
			{
				m_NoiseFmin = value;
			}
		}

		public double NoiseTmin
		{
			get
			{
				return m_NoiseTmin;
			}
			set
			{
				m_NoiseTmin = value;
			}
		}

		public double NoiseScale
		{
			get
			{
				return m_NoiseScale;
			}
			set
			{
				m_NoiseScale = value;
			}
		}

		public int NoiseSeed
		{
			get
			{
				return m_NoiseSeed;
			}
			set
			{
				m_NoiseSeed = value;
			}
		}

		public bool EnableMultipleRuns
		{
			get
			{
				return m_EnableMultipleRuns;
			}
			set
			{
				m_EnableMultipleRuns = value;
			}
		}

		public int MultipleRuns
		{
			get
			{
				return m_MultipleRuns;
			}
			set
			{
				m_MultipleRuns = value;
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

		public string FilterText
		{
			get
			{
				return m_FilterText;
			}
			set
			{
				m_FilterText = value;
			}
		}

		public TransientSimulationSettings()
		{
			m_TimeSteps = new Dictionary<string, string>();
			// The default holds a single pair, step "0.1ns" with stop "10ns", so a fresh object
			// writes exactly one Data entry.
			m_TimeSteps["0.1ns"] = "10ns";
			// Accuracy, NoiseFmax and NoiseFmin are not assigned here and stay null until a caller
			// sets them.
			m_EnableTransientNoise = false;
			m_NoiseTmin = 0.0;
			m_NoiseScale = 1.0;
			m_NoiseSeed = 0;
			m_EnableMultipleRuns = false;
			m_MultipleRuns = 1;
			m_AdditionalOptions = "";
			m_OptionName = "";
			m_FilterText = "";
		}

		public override void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SimulationSettings");
			// Base-class elements come first inside SimulationSettings, before TimeSteps.
			base.ToXML(writer);
			// Step/stop pairs go in a TimeSteps element as Data elements with Name (step) and Value
			// (stop), in dictionary enumeration order.
			writer.WriteStartElement("TimeSteps");
			// An empty dictionary still writes the TimeSteps element, just with no Data children.
			foreach (KeyValuePair<string, string> timeStep in m_TimeSteps)
			{
				writer.WriteStartElement("Data");
				writer.WriteElementString("Name", timeStep.Key);
				writer.WriteElementString("Value", timeStep.Value);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			writer.WriteElementString("Accuracy", m_Accuracy);
			writer.WriteElementString("EnableTransientNoise", m_EnableTransientNoise.ToString());
			writer.WriteElementString("NoiseFmax", m_NoiseFmax);
			writer.WriteElementString("NoiseFmin", m_NoiseFmin);
			// Written with invariant-culture ToString, so a NoiseScale of 1.0 comes out as "1".
			writer.WriteElementString("NoiseTmin", m_NoiseTmin.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("NoiseScale", m_NoiseScale.ToString(CultureInfo.InvariantCulture));
			// The seed, run count and flags are written as stored. MultipleRuns keeps its value of
			// 1 even when EnableMultipleRuns is false, because nothing here ties the two together.
			writer.WriteElementString("NoiseSeed", m_NoiseSeed.ToString());
			writer.WriteElementString("EnableMultipleRuns", m_EnableMultipleRuns.ToString());
			writer.WriteElementString("MultipleRuns", m_MultipleRuns.ToString());
			writer.WriteElementString("AdditionalOptions", m_AdditionalOptions);
			writer.WriteElementString("BaseOptionName", m_OptionName);
			writer.WriteElementString("FilterText", m_FilterText);
			writer.WriteEndElement();
		}
	}
}
