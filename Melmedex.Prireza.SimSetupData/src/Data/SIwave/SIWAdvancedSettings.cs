/*
 * Holds advanced settings for an SIwave setup: coupling switches, thresholds, mesh limits and a
 * few solver flags. It has no base class and no setup type of its own; SIWSimulationSettings owns
 * one instance and calls its ToXML while writing its own element. The constructor sets every
 * field, and the properties pass values through unchecked. ToXML writes one SIWAdvancedSettings
 * element with one child per field, in declaration order.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.SIwave
{
	public class SIWAdvancedSettings
	{
		private bool m_IncludeCoPlaneCoupling;

		private bool m_IncludeInterPlaneCoupling;

		private bool m_IncludeSplitPlaneCoupling;

		private bool m_IncludeFringeCoupling;

		private bool m_IncludeTraceCoupling;

		/// <summary>
		/// Thresholds, areas, lengths and the mesh frequency are strings that carry their unit in
		/// the text, such as "2mm2" or "4GHz". This class stores and writes them verbatim, with no
		/// parsing or unit checks.
		/// </summary>
		private string m_XtalkThreshold;

		/// <summary>
		/// An int, unlike the string-valued thresholds; it is written with ToString, so the default
		/// 12 becomes "12".
		/// </summary>
		private int m_MaxCoupledLines;

		private string m_MinVoidArea;

		private string m_MinPadAreaToMesh;

		private string m_MinPlaneAreaToMesh;

		private string m_SnapLengthThreshold;

		private bool m_MeshAutoMatic;

		private string m_MeshFrequency;

		/// <summary>
		/// Backs the ReturnCurrentDistribution property and is written under that property's name,
		/// not the field's.
		/// </summary>
		private bool m_3dReturnCurrentDistribution;

		private bool m_IncludeVISources;

		private bool m_IncludeInfGnd;

		/// <summary>
		/// Kept as text; the default "0" is written as-is whether or not IncludeInfGnd is set,
		/// since nothing here ties the two.
		/// </summary>
		private string m_InfGndLocation;

		private bool m_PerformERC;

		private bool m_IgnoreNonFunctionalPads;

		public bool IncludeCoPlaneCoupling
		{
			get
			{
				return m_IncludeCoPlaneCoupling;
			}
			set
			{
				m_IncludeCoPlaneCoupling = value;
			}
		}

		public bool IncludeInterPlaneCoupling
		{
			get
			{
				return m_IncludeInterPlaneCoupling;
			}
			set
			{
				m_IncludeInterPlaneCoupling = value;
			}
		}

		public bool IncludeSplitPlaneCoupling
		{
			get
			{
				return m_IncludeSplitPlaneCoupling;
			}
			set
			{
				m_IncludeSplitPlaneCoupling = value;
			}
		}

		public bool IncludeFringeCoupling
		{
			get
			{
				return m_IncludeFringeCoupling;
			}
			set
			{
				m_IncludeFringeCoupling = value;
			}
		}

		public bool IncludeTraceCoupling
		{
			get
			{
				return m_IncludeTraceCoupling;
			}
			set
			{
				m_IncludeTraceCoupling = value;
			}
		}

		public string XtalkThreshold
		{
			get
			{
				return m_XtalkThreshold;
			}
			set
			{
				m_XtalkThreshold = value;
			}
		}

		public int MaxCoupledLines
		{
			get
			{
				return m_MaxCoupledLines;
			}
			set
			{
				m_MaxCoupledLines = value;
			}
		}

		public string MinVoidArea
		{
			get
			{
				return m_MinVoidArea;
			}
			set
			{
				m_MinVoidArea = value;
			}
		}

		public string MinPadAreaToMesh
		{
			get
			{
				return m_MinPadAreaToMesh;
			}
			set
			{
				m_MinPadAreaToMesh = value;
			}
		}

		public string MinPlaneAreaToMesh
		{
			get
			{
				return m_MinPlaneAreaToMesh;
			}
			set
			{
				m_MinPlaneAreaToMesh = value;
			}
		}

		public string SnapLengthThreshold
		{
			get
			{
				return m_SnapLengthThreshold;
			}
			set
			{
				m_SnapLengthThreshold = value;
			}
		}

		public bool MeshAutoMatic
		{
			get
			{
				return m_MeshAutoMatic;
			}
			set
			{
				m_MeshAutoMatic = value;
			}
		}

		public string MeshFrequency
		{
			get
			{
				return m_MeshFrequency;
			}
			set
			{
				m_MeshFrequency = value;
			}
		}

		public bool ReturnCurrentDistribution
		{
			get
			{
				return m_3dReturnCurrentDistribution;
			}
			set
			{
				m_3dReturnCurrentDistribution = value;
			}
		}

		public bool IncludeVISources
		{
			get
			{
				return m_IncludeVISources;
			}
			set
			{
				m_IncludeVISources = value;
			}
		}

		public bool IncludeInfGnd
		{
			get
			{
				return m_IncludeInfGnd;
			}
			set
			{
				m_IncludeInfGnd = value;
			}
		}

		public string InfGndLocation
		{
			get
			{
				return m_InfGndLocation;
			}
			set
			{
				m_InfGndLocation = value;
			}
		}

		public bool PerformERC
		{
			get
			{
				return m_PerformERC;
			}
			set
			{
				m_PerformERC = value;
			}
		}

		public bool IgnoreNonFunctionalPads
		{
			get
			{
				return m_IgnoreNonFunctionalPads;
			}
			set
			{
				m_IgnoreNonFunctionalPads = value;
			}
		}

		public SIWAdvancedSettings()
		{
			// Defaults: every coupling switch is on except inter-plane coupling, and automatic
			// meshing is on. Both ERC and ignoring non-functional pads are on, while
			// return-current distribution, VI sources and infinite ground are off.
			m_IncludeCoPlaneCoupling = true;
			m_IncludeInterPlaneCoupling = false;
			m_IncludeSplitPlaneCoupling = true;
			m_IncludeFringeCoupling = true;
			m_IncludeTraceCoupling = true;
			// The crosstalk threshold default "-34" is a signed number held as a string, so it is
			// written with its minus sign unchanged.
			m_XtalkThreshold = "-34";
			m_MaxCoupledLines = 12;
			m_MinVoidArea = "2mm2";
			m_MinPadAreaToMesh = "1mm2";
			m_MinPlaneAreaToMesh = "6.25e-6mm2";
			m_SnapLengthThreshold = "2.5um";
			// MeshFrequency "4GHz" is set even though MeshAutoMatic is true; both values are
			// stored and written independently of each other.
			m_MeshAutoMatic = true;
			m_MeshFrequency = "4GHz";
			m_3dReturnCurrentDistribution = false;
			m_IncludeVISources = false;
			m_IncludeInfGnd = false;
			m_InfGndLocation = "0";
			m_PerformERC = true;
			m_IgnoreNonFunctionalPads = true;
		}

		public void ToXML(XmlWriter writer)
		{
			// Booleans are written through bool.ToString, which gives "True" or "False"; string
			// fields go out verbatim.
			writer.WriteStartElement("SIWAdvancedSettings");
			writer.WriteElementString("IncludeCoPlaneCoupling", m_IncludeCoPlaneCoupling.ToString());
			writer.WriteElementString("IncludeInterPlaneCoupling", m_IncludeInterPlaneCoupling.ToString());
			writer.WriteElementString("IncludeSplitPlaneCoupling", m_IncludeSplitPlaneCoupling.ToString());
			writer.WriteElementString("IncludeFringeCoupling", m_IncludeFringeCoupling.ToString());
			writer.WriteElementString("IncludeTraceCoupling", m_IncludeTraceCoupling.ToString());
			writer.WriteElementString("XtalkThreshold", m_XtalkThreshold);
			writer.WriteElementString("MaxCoupledLines", m_MaxCoupledLines.ToString());
			writer.WriteElementString("MinVoidArea", m_MinVoidArea);
			writer.WriteElementString("MinPadAreaToMesh", m_MinPadAreaToMesh);
			writer.WriteElementString("MinPlaneAreaToMesh", m_MinPlaneAreaToMesh);
			writer.WriteElementString("SnapLengthThreshold", m_SnapLengthThreshold);
			writer.WriteElementString("MeshAutoMatic", m_MeshAutoMatic.ToString());
			writer.WriteElementString("MeshFrequency", m_MeshFrequency);
			writer.WriteElementString("ReturnCurrentDistribution", m_3dReturnCurrentDistribution.ToString());
			writer.WriteElementString("IncludeVISources", m_IncludeVISources.ToString());
			writer.WriteElementString("IncludeInfGnd", m_IncludeInfGnd.ToString());
			writer.WriteElementString("InfGndLocation", m_InfGndLocation);
			writer.WriteElementString("PerformERC", m_PerformERC.ToString());
			writer.WriteElementString("IgnoreNonFunctionalPads", m_IgnoreNonFunctionalPads.ToString());
			writer.WriteEndElement();
		}
	}
}
