/*
 * Holds an enabled flag, true from construction, and writes it as one Enabled element.
 */
using System.Xml;




namespace Melmedex.Prireza.SimSetupData.Data
{
	public class BaseSimulationSettings
	{

		public BaseSimulationSettings()
		{
			m_Enabled = true;
		}

		public virtual TSimSetupType SetupType
		{
			get => TSimSetupType.kHFSS;
		}

		public bool Enabled
		{
			get
			{
				return m_Enabled;
			}
			set
			{
				m_Enabled = value;
			}
		}

		/// <summary>
		/// Opens no wrapper element, so the caller must already have one open.
		/// </summary>
		public virtual void ToXML(XmlWriter writer)
		{
			writer.WriteElementString("Enabled", m_Enabled.ToString());
		}

		private bool m_Enabled;
	}
}
