/*
 * Holds the DC meshing and adaptive-refinement settings of an SIwave setup and writes them as one
 * SIWDCAdvancedSettings element. SIWSimulationSettings owns an instance and calls its ToXML last
 * among its child settings. Area and length limits are unit-bearing strings written verbatim, and
 * pass and side counts are ints. The refinement percentage and energy error are doubles formatted
 * with the invariant culture.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data.SIwave
{
	public class SIWDCAdvancedSettings
	{
		private string m_DcMinPlaneAreaToMesh;

		private string m_DcMinVoidAreaToMesh;

		private string m_MaxInitMeshEdgeLength;

		private bool m_PerformAdaptiveRefinement;

		/// <summary>
		/// The max and min pass counts are independent ints. Nothing here checks that MinNumPasses
		/// stays at or below MaxNumPasses, so both are written exactly as set.
		/// </summary>
		private int m_MaxNumPasses;

		private int m_MinNumPasses;

		/// <summary>
		/// These are doubles, so the defaults 20.0 and 3.0 are written as "20" and "3" rather than
		/// with a trailing ".0".
		/// </summary>
		private double m_PercentLocalRefinement;

		private double m_EnergyError;

		/// <summary>
		/// Mesh and refine flags are kept separately for each object kind, and the class stores any
		/// combination of them unchecked.
		/// </summary>
		private bool m_MeshBws;

		private bool m_RefineBws;

		private bool m_MeshVias;

		private bool m_RefineVias;

		/// <summary>
		/// NumBwSides and NumViaSides default to 8 each and are written as plain integers.
		/// </summary>
		private int m_NumBwSides;

		private int m_NumViaSides;

		public string DcMinPlaneAreaToMesh
		{
			get
			{
				return m_DcMinPlaneAreaToMesh;
			}
			set
			{
				m_DcMinPlaneAreaToMesh = value;
			}
		}

		public string DcMinVoidAreaToMesh
		{
			get
			{
				return m_DcMinVoidAreaToMesh;
			}
			set
			{
				m_DcMinVoidAreaToMesh = value;
			}
		}

		public string MaxInitMeshEdgeLength
		{
			get
			{
				return m_MaxInitMeshEdgeLength;
			}
			set
			{
				m_MaxInitMeshEdgeLength = value;
			}
		}

		public bool PerformAdaptiveRefinement
		{
			get
			{
				return m_PerformAdaptiveRefinement;
			}
			set
			{
				m_PerformAdaptiveRefinement = value;
			}
		}

		public int MaxNumPasses
		{
			get
			{
				return m_MaxNumPasses;
			}
			set
			{
				m_MaxNumPasses = value;
			}
		}

		public int MinNumPasses
		{
			get
			{
				return m_MinNumPasses;
			}
			set
			{
				m_MinNumPasses = value;
			}
		}

		public double PercentLocalRefinement
		{
			get
			{
				return m_PercentLocalRefinement;
			}
			set
			{
				m_PercentLocalRefinement = value;
			}
		}

		public double EnergyError
		{
			get
			{
				return m_EnergyError;
			}
			set
			{
				m_EnergyError = value;
			}
		}

		public bool MeshBws
		{
			get
			{
				return m_MeshBws;
			}
			set
			{
				m_MeshBws = value;
			}
		}

		public bool RefineBws
		{
			get
			{
				return m_RefineBws;
			}
			set
			{
				m_RefineBws = value;
			}
		}

		public bool MeshVias
		{
			get
			{
				return m_MeshVias;
			}
			set
			{
				m_MeshVias = value;
			}
		}

		public bool RefineVias
		{
			get
			{
				return m_RefineVias;
			}
			set
			{
				m_RefineVias = value;
			}
		}

		public int NumBwSides
		{
			get
			{
				return m_NumBwSides;
			}
			set
			{
				m_NumBwSides = value;
			}
		}

		public int NumViaSides
		{
			get
			{
				return m_NumViaSides;
			}
			set
			{
				m_NumViaSides = value;
			}
		}

		public SIWDCAdvancedSettings()
		{
			// Defaults: adaptive refinement is on, with 1 to 5 passes and 20 percent local
			// refinement; Bws and vias are meshed but not refined.
			m_DcMinPlaneAreaToMesh = "0.25mm2";
			m_DcMinVoidAreaToMesh = "0.01mm2";
			m_MaxInitMeshEdgeLength = "2.5mm";
			m_PerformAdaptiveRefinement = true;
			m_MaxNumPasses = 5;
			m_MinNumPasses = 1;
			m_PercentLocalRefinement = 20.0;
			m_EnergyError = 3.0;
			m_MeshBws = true;
			m_RefineBws = false;
			m_MeshVias = true;
			m_RefineVias = false;
			m_NumBwSides = 8;
			m_NumViaSides = 8;
		}

		/// <summary>
		/// Virtual, unlike SIWAdvancedSettings.ToXML, so a subclass can replace how this element is
		/// written.
		/// </summary>
		public virtual void ToXML(XmlWriter writer)
		{
			writer.WriteStartElement("SIWDCAdvancedSettings");
			writer.WriteElementString("DcMinPlaneAreaToMesh", m_DcMinPlaneAreaToMesh);
			writer.WriteElementString("DcMinVoidAreaToMesh", m_DcMinVoidAreaToMesh);
			writer.WriteElementString("MaxInitMeshEdgeLength", m_MaxInitMeshEdgeLength);
			writer.WriteElementString("PerformAdaptiveRefinement", m_PerformAdaptiveRefinement.ToString());
			writer.WriteElementString("MaxNumPasses", m_MaxNumPasses.ToString());
			writer.WriteElementString("MinNumPasses", m_MinNumPasses.ToString());
			// Doubles go through ToString with the invariant culture, so the decimal separator in
			// the output is a dot.
			writer.WriteElementString("PercentLocalRefinement", m_PercentLocalRefinement.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("EnergyError", m_EnergyError.ToString(CultureInfo.InvariantCulture));
			writer.WriteElementString("MeshBws", m_MeshBws.ToString());
			writer.WriteElementString("RefineBws", m_RefineBws.ToString());
			writer.WriteElementString("MeshVias", m_MeshVias.ToString());
			writer.WriteElementString("RefineVias", m_RefineVias.ToString());
			writer.WriteElementString("NumBwSides", m_NumBwSides.ToString());
			writer.WriteElementString("NumViaSides", m_NumViaSides.ToString());
			writer.WriteEndElement();
		}
	}
}
