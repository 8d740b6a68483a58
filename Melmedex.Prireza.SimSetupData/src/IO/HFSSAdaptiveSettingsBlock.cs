/*
 * Builds the HFSS adaptive block from the constructor: four scalar flags and limits, then a
 * MatrixConvData child and an AdaptiveSettings child.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class HFSSAdaptiveSettingsBlock : AdvancedBlock
    {
        private HFSSAdaptiveSettings m_Settings;

        public HFSSAdaptiveSettingsBlock(HFSSAdaptiveSettings settings, string name = "HFSSAdaptiveSettings")
            : base(name)
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("DoAdaptive", m_Settings.DoAdaptive);
            block.Add("UseMaxRefinement", m_Settings.UseMaxRefinement);
            block.Add("MaxRefinement", m_Settings.MaxRefinement);
            block.Add("UseConvergenceMatrix", m_Settings.UseConvergenceMatrix);
            // MatrixConv block
            var block1 = new MatrixConvDataBlock(m_Settings.MatrixConvData, "MatrixConvData");
            block.Add(block1);
            // AdaptiveSettings block
            var block2 = new AdaptiveSettingsBlock(m_Settings, "AdaptiveSettings");
            block.Add(block2);
        }

        public HFSSAdaptiveSettings HFSSAdaptiveSettings
        {
            get { return m_Settings; }
        }
    }
}
