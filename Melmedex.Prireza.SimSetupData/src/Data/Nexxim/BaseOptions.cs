/*
 * Keeps a list of option values for an analysis-option setup and writes them as children of one
 * ModifiedOptions element, in list order, each through its own ToXML.
 */
using System.Collections.Generic;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.Nexxim
{
	public class BaseOptions : BaseSimulationSettings
	{
		private List<OptionValue> m_Options;

		public override TSimSetupType SetupType
		{
			get
			{
				return TSimSetupType.kAnalysisOption;
			}
		}

		public List<OptionValue> OptionValueList
		{
			get
			{
				return m_Options;
			}
			set
			{
				m_Options = value;
			}
		}

		public BaseOptions()
		{
			m_Options = new List<OptionValue>();
		}

		public override void ToXML(XmlWriter writer)
		{
			// The base class's ToXML is not called here, so only the option entries appear; an
			// empty list gives an empty ModifiedOptions element.
			writer.WriteStartElement("ModifiedOptions");
			foreach (OptionValue option in m_Options)
			{
				option.ToXML(writer);
			}
			writer.WriteEndElement();
		}
	}
}
