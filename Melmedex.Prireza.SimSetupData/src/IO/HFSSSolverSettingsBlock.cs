/*
 * Puts an HFSSSolverSettings object into a block named HFSSSolverSettings and adds its basis
 * order, solver type, residual and low-frequency accuracy flag as named fields when constructed.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class HFSSSolverSettingsBlock : Block
    {
        private HFSSSolverSettings m_Settings;

        public HFSSSolverSettingsBlock(HFSSSolverSettings settings)
            : base("HFSSSolverSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        /// <summary>
        /// It can also be called on another block, which then receives the same four fields from
        /// this block's settings.
        /// </summary>
        public override void InjectFieldsInto(Block block)
        {
            block.Add("OrderBasis", m_Settings.OrderBasis);
            block.Add("SolverType", m_Settings.SolverType);
            block.Add("RelativeResidual", m_Settings.RelativeResidual);
            block.Add("EnhancedLowFreqAccuracy", m_Settings.EnhancedLowFreqAccuracy);
        }

        public HFSSSolverSettings HFSSSolverSettings
        {
            get { return m_Settings; }
        }
    }
}
