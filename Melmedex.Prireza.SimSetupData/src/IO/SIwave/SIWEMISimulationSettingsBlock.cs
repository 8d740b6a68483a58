/*
 * Serializes SIwave EMI simulation settings under a caller-chosen block name. It adds the enabled
 * flag, the RulesXml and TagsXml values and the Settings value.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using Melmedex.Prireza.SimSetupData.Data.SIwave;

namespace Melmedex.Prireza.SimSetupData.IO.SIwave
{
    public class SIWEMISimulationSettingsBlock : Block
    {
        public SIWEMISimulationSettingsBlock ( BaseSimulationSettings settings, string name = "SimulationSettings" ) : base ( name )
        {
            // The as cast yields null for any other settings class, so InjectFieldsInto then
            // throws on the first property read. SimSetupInfoBlock passes this block only
            // kSIwaveEMI setups.
            m_Settings = settings as SIWEMISimulationSettings;
            InjectFieldsInto ( this );
        }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "Enabled", m_Settings.Enabled );
            block.Add ( "RulesXml", m_Settings.RulesXml );
            block.Add ( "TagsXml", m_Settings.TagsXml );
            block.Add ( "Settings", m_Settings.Settings );
        }

        public SIWEMISimulationSettings SimulationSettings { get { return m_Settings; } }

        protected SIWEMISimulationSettings m_Settings;
    }
}
