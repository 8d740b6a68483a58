/*
 * Extends SimulationSettingsBlock with HFSS content. After the base fields it adds the auto flag
 * and the slider type, then five child blocks for the adaptive, port, solver, DCR and
 * mesh-operation settings.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class HFSSSimulationSettingsBlock : SimulationSettingsBlock
    {
        public HFSSSimulationSettingsBlock(BaseSimulationSettings settings, string name = "SimulationSettings")
            : base(settings, name)
        {
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            base.InjectFieldsInto(this);
            // m_Settings comes from the base class and must hold an HFSSSimulationSettings;
            // otherwise the cast gives null and the next line throws.
            var b = m_Settings as HFSSSimulationSettings;
            block.Add("Auto", b.IsAutoSetup);
            block.Add("SolveSliderType", b.SolveSliderType);
            var block1 = new HFSSAdaptiveSettingsBlock(b.AdaptiveSettings, "HFSSAdaptiveSettings");
            block.Add(block1);
            var block2 = new HFSSPortSettingsBlock(b.HFSSPortSettings);
            block.Add(block2);
            var block3 = new HFSSSolverSettingsBlock(b.HFSSSolverSettings);
            block.Add(block3);
            var block4 = new DCRSettingsBlock(b.DCRSettings);
            block.Add(block4);
            var block5 = new MeshOperationListBlock(b.MeshOperations);
            block.Add(block5);
        }
    }
}
