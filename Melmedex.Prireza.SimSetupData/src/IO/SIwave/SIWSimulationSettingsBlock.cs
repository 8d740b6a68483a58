/*
 * Builds the SIwave simulation settings block from an SIWSimulationSettings object. It first adds
 * five scalar entries, from Enabled through PISliderPos, then three child blocks built from the
 * advanced, DC and DC advanced settings, added in that order.
 */
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.SIwave;
using Melmedex.Prireza.CoreDotNet.IO;

namespace Melmedex.Prireza.SimSetupData.IO.SIwave
{
    public class SIWSimulationSettingsBlock : Block
    {
        /// <summary>
        /// Protected, so a derived block can read the settings directly.
        /// </summary>
        protected SIWSimulationSettings m_Settings;

        /// <summary>
        /// settings must be an SIWSimulationSettings, because the as cast gives null otherwise;
        /// m_Settings is set before InjectFieldsInto because that method reads it.
        /// </summary>
        public SIWSimulationSettingsBlock( BaseSimulationSettings settings, string name = "SimulationSettings" )
            : base( name )
        {
            m_Settings = settings as SIWSimulationSettings;

            InjectFieldsInto( this );
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("Enabled", m_Settings.Enabled);
            block.Add("UseSISettings", m_Settings.UseSISettings);
            block.Add("UseCustomSettings", m_Settings.UseCustomSettings);
            block.Add("SISliderPos", m_Settings.SISliderPos);
            block.Add("PISliderPos", m_Settings.PISliderPos);

            // Each child block is built from its own sub-settings object and added whole to the
            // target block, after the scalar entries.
            SIWAdvancedSettingsBlock ab = new SIWAdvancedSettingsBlock(m_Settings.AdvancedSettings);
            block.Add(ab);

            SIWDCSettingsBlock db = new SIWDCSettingsBlock(m_Settings.DCSettings);
            block.Add(db);

            SIWDCAdvancedSettingsBlock dcb = new SIWDCAdvancedSettingsBlock(m_Settings.DCAdvancedSettings);
            block.Add(dcb);
        }

        public SIWSimulationSettings SimulationSettings
        {
            get { return m_Settings; }
        }
    }
}
