/*
 * Holds via modelling settings and writes them as one ViaSettings element: a style from a nested
 * enum, a side count, a density and a material name. The two constructors differ only in the
 * starting style.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
	public class ViaSettings
	{
		public enum T25DViaStyle
		{
			k25DViaWirebond,
			k25DViaRibbon,
			k25DViaMesh,
			k25DViaField,
			/// <summary>
			/// Last member, with implicit value 4, one past the four styles before it.
			/// </summary>
			kNum25DViaStyle
		}

		private T25DViaStyle m_ViaStyle;

		private int m_ViaNumSides;

		private double m_ViaDensity;

		private string m_ViaMaterial;

		public T25DViaStyle ViaStyle
		{
			get
			{
				return m_ViaStyle;
			}
			set
			{
				m_ViaStyle = value;
			}
		}

		public int ViaNumSides
		{
			get
			{
				return m_ViaNumSides;
			}
			set
			{
				m_ViaNumSides = value;
			}
		}

		public double ViaDensity
		{
			get
			{
				return m_ViaDensity;
			}
			set
			{
				m_ViaDensity = value;
			}
		}

		public string ViaMaterial
		{
			get
			{
				return m_ViaMaterial;
			}
			set
			{
				m_ViaMaterial = value;
			}
		}

		public ViaSettings()
		{
			m_ViaStyle = T25DViaStyle.k25DViaMesh;
			m_ViaNumSides = 6;
			m_ViaDensity = 0.0;
			m_ViaMaterial = "copper";
		}

		public ViaSettings(TSimSetupType type)
		{
			m_ViaStyle = T25DViaStyle.k25DViaMesh;
			// A kPEM setup type starts with the wirebond style; any other type, like the
			// parameterless constructor, starts with the mesh style.
			if (type == TSimSetupType.kPEM)
			{
				m_ViaStyle = T25DViaStyle.k25DViaWirebond;
			}
			m_ViaNumSides = 6;
			m_ViaDensity = 0.0;
			m_ViaMaterial = "copper";
		}

		public void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("ViaSettings");
			// Enum ToString writes the member name, for example "k25DViaMesh" by default.
			writer.WriteElementString("ViaStyle", m_ViaStyle.ToString());
			writer.WriteElementString("ViaNumSides", m_ViaNumSides.ToString());
			writer.WriteElementString("ViaDensity", m_ViaDensity.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("ViaMaterial", m_ViaMaterial);
			writer.WriteEndElement();
		}
	}
}
