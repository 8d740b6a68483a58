/*
 * Copies the fields of a TransientSimulationSettings object into a block, named SimulationSettings
 * by default, as thirteen named entries. These cover time steps, accuracy, transient noise,
 * multiple runs and the shared options entries.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

using Melmedex.Prireza.SimSetupData.Data.Nexxim;

namespace Melmedex.Prireza.SimSetupData.IO.Nexxim
{
    public class TransientSimulationSettingsBlock : Block
    {
        private TransientSimulationSettings m_Settings;

        /// <summary>
        /// settings must be a TransientSimulationSettings, because the as cast gives null for any
        /// other type; m_Settings is set before InjectFieldsInto because that method reads it.
        /// </summary>
        public TransientSimulationSettingsBlock( BaseSimulationSettings settings, string name = "SimulationSettings" )
            : base( name )
        {
            m_Settings = settings as TransientSimulationSettings;

            InjectFieldsInto( this );
        }

        public override void InjectFieldsInto(Block block)
        {
            // TimeSteps is the one value passed through AddDictionary<string> rather than Add, and
            // it is added before all the other entries.
            block.AddDictionary<string>( "TimeSteps", m_Settings.TimeSteps);
            block.Add("Accuracy", m_Settings.Accuracy);
            block.Add("EnableTransientNoise", m_Settings.EnableTransientNoise);
            block.Add("NoiseFmax", m_Settings.NoiseFmax);
            block.Add("NoiseFmin", m_Settings.NoiseFmin);
            block.Add("NoiseTmin", m_Settings.NoiseTmin);
            block.Add("NoiseScale", m_Settings.NoiseScale);
            block.Add("NoiseSeed", m_Settings.NoiseSeed);
            block.Add("EnableMultipleRuns", m_Settings.EnableMultipleRuns);
            block.Add("MultipleRuns", m_Settings.MultipleRuns);
            block.Add("AdditionalOptions", m_Settings.AdditionalOptions);
            block.Add("BaseOptions", m_Settings.BaseOptionName);
            block.Add("FilterText", m_Settings.FilterText);
        }

        public TransientSimulationSettings TransientSimulationSettings
        {
            get { return m_Settings; }
        }
    }
}
