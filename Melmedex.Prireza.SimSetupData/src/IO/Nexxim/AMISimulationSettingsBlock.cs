/*
 * Copies the fields of an AMISimulationSettings object into a block, named SimulationSettings by
 * default, as seven named entries that run from UseTimeStep through BaseOptions.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

using Melmedex.Prireza.SimSetupData.Data.Nexxim;

namespace Melmedex.Prireza.SimSetupData.IO.Nexxim
{
    public class AMISimulationSettingsBlock : Block
    {
        private AMISimulationSettings m_Settings;

        /// <summary>
        /// settings must be an AMISimulationSettings, because the as cast gives null for any other
        /// type. m_Settings is assigned before InjectFieldsInto runs because that method reads it.
        /// </summary>
        public AMISimulationSettingsBlock( BaseSimulationSettings settings, string name = "SimulationSettings" )
            : base( name )
        {
            m_Settings = settings as AMISimulationSettings;

            InjectFieldsInto( this );
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("UseTimeStep", m_Settings.UseTimeStep);
            block.Add("TimeStep", m_Settings.TimeStep);
            block.Add("RevToLegacy", m_Settings.RevToLegacy);
            block.Add("SamplesPerBit", m_Settings.SamplesPerBit);
            block.Add("DataBlockSize", m_Settings.DataBlockSize);
            block.Add("AdditionalOptions", m_Settings.AdditionalOptions);

            // The key is BaseOptions, while the value comes from BaseOptionName.
            block.Add("BaseOptions", m_Settings.BaseOptionName);
        }

        public AMISimulationSettings AMISimulationSettings
        {
            get { return m_Settings; }
        }
    }
}
