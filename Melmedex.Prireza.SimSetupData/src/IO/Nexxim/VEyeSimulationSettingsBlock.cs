/*
 * Copies the fields of a VEyeSimulationSettings object into a block, named SimulationSettings by
 * default, as four named entries: Delay, RunMissingStepResponses, AdditionalOptions and
 * BaseOptions.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

using Melmedex.Prireza.SimSetupData.Data.Nexxim;

namespace Melmedex.Prireza.SimSetupData.IO.Nexxim
{
    public class VEyeSimulationSettingsBlock : Block
    {
        private VEyeSimulationSettings m_Settings;

        /// <summary>
        /// settings must be a VEyeSimulationSettings, since the as cast yields null otherwise;
        /// m_Settings is set before InjectFieldsInto because that method reads it.
        /// </summary>
        public VEyeSimulationSettingsBlock( BaseSimulationSettings settings, string name = "SimulationSettings" )
            : base( name )
        {
            m_Settings = settings as VEyeSimulationSettings;

            InjectFieldsInto( this );
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("Delay", m_Settings.Delay);
            block.Add("RunMissingStepResponses", m_Settings.RunMissingStepResponses);
            block.Add("AdditionalOptions", m_Settings.AdditionalOptions);
            block.Add("BaseOptions", m_Settings.BaseOptionName);
        }

        public VEyeSimulationSettings VEyeSimulationSettings
        {
            get { return m_Settings; }
        }
    }
}
