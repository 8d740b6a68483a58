/*
 * Copies the fields of an LNASimulationSettings object into a block, named SimulationSettings by
 * default, as eight named entries that run from Enabled through FilterText.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

using Melmedex.Prireza.SimSetupData.Data.Nexxim;

namespace Melmedex.Prireza.SimSetupData.IO.Nexxim
{
    public class LNASimulationSettingsBlock : Block
    {
        private LNASimulationSettings m_Settings;

        /// <summary>
        /// settings must be an LNASimulationSettings, since the as cast yields null otherwise;
        /// m_Settings is set before InjectFieldsInto because that method reads it.
        /// </summary>
        public LNASimulationSettingsBlock( BaseSimulationSettings settings, string name = "SimulationSettings" )
            : base( name )
        {
            m_Settings = settings as LNASimulationSettings;

            InjectFieldsInto( this );
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("Enabled", m_Settings.Enabled);
            block.Add("GroupDelay", m_Settings.GroupDelay);
            block.Add("Perturbation", m_Settings.Perturbation);
            block.Add("Noise", m_Settings.Noise);
            block.Add("Skip_DC", m_Settings.Skip_DC);
            block.Add("AdditionalOptions", m_Settings.AdditionalOptions);
            // The key is BaseOptions, while the value comes from BaseOptionName.
            block.Add("BaseOptions", m_Settings.BaseOptionName);
            block.Add("FilterText", m_Settings.FilterText);
        }

        public LNASimulationSettings LNASimulationSettings
        {
            get { return m_Settings; }
        }
    }
}
