/*
 * Builds the PEM simulation block on top of SimulationSettingsBlock. After the base fields it adds
 * adaptive, fixed-mesh, quality-refine and solver child blocks; PEMSolverSettingsBlock, defined
 * alongside, writes the four solver values. Each child fills itself in its constructor, so adding
 * it here attaches finished content.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class PEMSimulationSettingsBlock : SimulationSettingsBlock
    {
        public PEMSimulationSettingsBlock(BaseSimulationSettings settings, string name = "SimulationSettings")
            : base(settings, name)
        {
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            base.InjectFieldsInto(this);
            // The base class holds the settings as a general type. They must be
            // PEMSimulationSettings, or the cast yields null and the next line throws.
            var simSettings = m_Settings as PEMSimulationSettings;
            var block2 = new AdaptiveSettingsBlock(simSettings.AdaptiveSettings, "AdaptiveSettings");
            block.Add(block2);
            var block3 = new FixedMeshSettingsBlock(simSettings.FixedMeshSettings);
            block.Add(block3);

            var block4 = new QualityRefineSettingsBlock(simSettings.QualityRefineSettings);
            block.Add(block4);

            // following block intentionally added _after_ the adaptive settings, 
            // fixed mesh settings and quality refinement settings blocks.
            var block5 = new PEMSolverSettingsBlock(simSettings.PEMSolverSettings);
            block.Add(block5);
        }
    }

    public class PEMSolverSettingsBlock : Block
    {
        private PEMSolverSettings m_Settings;

        /// <summary>
        /// Fills its four fields immediately, so the settings object must not be null.
        /// </summary>
        public PEMSolverSettingsBlock(PEMSolverSettings settings)
            : base("PEMSolverSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("UseLoopTree", m_Settings.UseLoopTree);
            block.Add("AccuracyLevel", m_Settings.AccuracyLevel);
            block.Add("DesignType", m_Settings.DesignType);
            block.Add("StartFastSolverAt", m_Settings.StartFastSolverAt);
        }

        public PEMSolverSettings PEMSolverSettings
        {
            get { return m_Settings; }
        }
    }
}
