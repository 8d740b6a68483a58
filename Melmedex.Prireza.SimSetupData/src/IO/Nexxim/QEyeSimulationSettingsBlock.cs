/*
 * Copies the fields of a QEyeSimulationSettings object into a block, named SimulationSettings by
 * default, as seven named entries that run from Delay through BaseOptions.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

using Melmedex.Prireza.SimSetupData.Data.Nexxim;

namespace Melmedex.Prireza.SimSetupData.IO.Nexxim
{
    public class QEyeSimulationSettingsBlock : Block
    {
        private QEyeSimulationSettings m_Settings;

        /// <summary>
        /// settings must be a QEyeSimulationSettings, since the as cast yields null otherwise;
        /// m_Settings is set before InjectFieldsInto because that method reads it.
        /// </summary>
        public QEyeSimulationSettingsBlock( BaseSimulationSettings settings, string name = "SimulationSettings" )
            : base( name )
        {
            m_Settings = settings as QEyeSimulationSettings;

            InjectFieldsInto( this );
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("Delay", m_Settings.Delay);
            block.Add("RunMissingStepResponses", m_Settings.RunMissingStepResponses);
            block.Add("RepeatBitPattern", m_Settings.RepeatBitPattern);
            block.Add("EyeProbeName", m_Settings.EyeProbeName);
            // The key UsePDResults drops the underscores found in the Use_PD_Results property
            // name.
            block.Add("UsePDResults", m_Settings.Use_PD_Results);
            block.Add("AdditionalOptions", m_Settings.AdditionalOptions);
            block.Add("BaseOptions", m_Settings.BaseOptionName);
        }

        public QEyeSimulationSettings QEyeSimulationSettings
        {
            get { return m_Settings; }
        }
    }
}
