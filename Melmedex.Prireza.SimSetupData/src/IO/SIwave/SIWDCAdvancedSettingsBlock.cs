/*
 * Serializes the SIwave DC advanced settings as an "SIWDCAdvancedSettings" block of fourteen named
 * entries, added once in the constructor. The entries are the mesh area limits, the initial edge
 * length, the adaptive refinement pass counts and error target, and the mesh and refine switches
 * with their side counts.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data.SIwave;

namespace Melmedex.Prireza.SimSetupData.IO.SIwave
{
    public class SIWDCAdvancedSettingsBlock : Block
    {
        /// <summary>
        /// The settings are stored first because the block reads all of them during construction.
        /// </summary>
        public SIWDCAdvancedSettingsBlock ( SIWDCAdvancedSettings settings ) : base ( "SIWDCAdvancedSettings" ) { m_Settings = settings; InjectFieldsInto ( this ); }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "DcMinPlaneAreaToMesh", m_Settings.DcMinPlaneAreaToMesh );
            block.Add ( "DcMinVoidAreaToMesh", m_Settings.DcMinVoidAreaToMesh );
            block.Add ( "MaxInitMeshEdgeLength", m_Settings.MaxInitMeshEdgeLength );
            block.Add ( "PerformAdaptiveRefinement", m_Settings.PerformAdaptiveRefinement );
            // The pass counts are copied as set, with no range check between the maximum and the
            // minimum.
            block.Add ( "MaxNumPasses", m_Settings.MaxNumPasses );
            block.Add ( "MinNumPasses", m_Settings.MinNumPasses );
            block.Add ( "PercentLocalRefinement", m_Settings.PercentLocalRefinement );
            block.Add ( "EnergyError", m_Settings.EnergyError );
            block.Add ( "MeshBws", m_Settings.MeshBws );
            block.Add ( "RefineBws", m_Settings.RefineBws );
            block.Add ( "MeshVias", m_Settings.MeshVias);
            block.Add ( "RefineVias", m_Settings.RefineVias);
            block.Add ( "NumBwSides", m_Settings.NumBwSides);
            block.Add ( "NumViaSides", m_Settings.NumViaSides );
        }

        public SIWDCAdvancedSettings DCAdvancedSettings { get { return m_Settings; } }

        private SIWDCAdvancedSettings m_Settings;
    }
}
