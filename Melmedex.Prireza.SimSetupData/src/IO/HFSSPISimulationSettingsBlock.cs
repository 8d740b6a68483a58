/*
 * Writes an HFSSPISimulationSettings object into a block, named SimulationSettings by default, as
 * a flat list of named fields. The fields cover meshing thresholds, roughness, ERC, net selection,
 * small holes and signal-net options. The constructor accepts the general BaseSimulationSettings
 * type, narrows it, and then fills the block at once.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using System.Linq;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class HFSSPISimulationSettingsBlock : Block
    {
        protected HFSSPISimulationSettings m_Settings;

        public HFSSPISimulationSettingsBlock(BaseSimulationSettings settings, string name = "SimulationSettings")
            : base(name)
        {
            // The as cast gives null for any other settings type, and InjectFieldsInto then throws
            // on its first read, so callers must pass an HFSSPISimulationSettings.
            m_Settings = settings as HFSSPISimulationSettings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("Enabled", m_Settings.Enabled);
            block.Add("Settings", m_Settings.Settings);
            block.Add("PISliderPos", m_Settings.PISliderPos);
            block.Add("ModelType", m_Settings.ModelType);
            block.Add("MinPlaneAreaToMesh", m_Settings.MinPlaneAreaToMesh);
            block.Add("MinVoidAreaToMesh", m_Settings.MinVoidAreaToMesh);
            block.Add("SnapLengthThreshold", m_Settings.SnapLengthThreshold);
            block.Add("IncludeEnhancedBondWireModeling", m_Settings.IncludeEnhancedBondWireModeling);
            block.Add("SurfaceRoughnessModel", m_Settings.SurfaceRoughnessModel);
            block.Add("RMSSurfaceRoughness", m_Settings.RMSSurfaceRoughness);
            block.Add("PerformERC", m_Settings.PerformERC);
            block.Add("AutoSelectNetsForSimulation", m_Settings.AutoSelectNetsForSimulation);
            block.Add("IgnoreDummyNetsForSelectedNets", m_Settings.IgnoreDummyNetsForSelectedNets);
            // stores as a list of ; delimited netnames
            block.Add("IncludeNets", string.Join(";", m_Settings.IncludeNets.ToArray()));
            block.Add("ImprovedLossModel", m_Settings.ImprovedLossModel);
            block.Add("IgnoreSmallHoles", m_Settings.IgnoreSmallHoles);
            block.Add("IgnoreSmallHolesMinDiameter", m_Settings.IgnoreSmallHolesMinDiameter);
            // The last four keys drop the SignalNets prefix of their properties, so the stored
            // names differ from the property names.
            block.Add("ErrorTolerance", m_Settings.SignalNetsErrorTolerance);
            block.Add("ConductorModeling", m_Settings.SignalNetsConductorModeling);
            block.Add("IncludeImprovedLossHandling", m_Settings.SignalNetsIncludeImprovedLossHandling);
            block.Add("IncludeImprovedDielectricFillRefinement", m_Settings.SignalNetsIncludeImprovedDielectricFillRefinement);
        }

        public HFSSPISimulationSettings SimulationSettings
        {
            get { return m_Settings; }
        }
    }
}
