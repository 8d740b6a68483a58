/*
 * Serializes general simulation settings under a caller-chosen name. It writes an Enabled flag,
 * then nested blocks for the initial mesh, defeature, via, curve approximation, advanced mesh and
 * modelling settings, then the output variable list.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class SimulationSettingsBlock : Block
    {
        /// <summary>
        /// Unlike the other settings blocks here, this constructor only stores the settings, and
        /// entries appear only once InjectFieldsInto is called on a target block. A settings object
        /// that is not a SimulationSettings leaves m_Settings null, and that later call then
        /// throws.
        /// </summary>
        public SimulationSettingsBlock ( BaseSimulationSettings settings, string name = "SimulationSettings" ) : base ( name )
        {
            m_Settings = settings as SimulationSettings;
        }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "Enabled", m_Settings.Enabled );
            InitialMeshSettingsBlock imsBlock = new InitialMeshSettingsBlock ( m_Settings.InitialMeshSettings );
            block.Add ( imsBlock );
            DefeatureSettingsBlock defBlock = new DefeatureSettingsBlock ( m_Settings.DefeatureSettings );
            block.Add ( defBlock );
            ViaSettingsBlock viaBlock = new ViaSettingsBlock ( m_Settings.ViaSettings );
            block.Add ( viaBlock );
            CurveApproxSettingsBlock curBlock = new CurveApproxSettingsBlock ( m_Settings.CurveApproxSettings );
            block.Add ( curBlock );
            AdvancedMeshSettingsBlock advBlock = new AdvancedMeshSettingsBlock ( m_Settings.AdvancedMeshSettings );
            block.Add ( advBlock );
            ModellingSettingsBlock modBlock = new ModellingSettingsBlock ( m_Settings.ModellingSettings );
            block.Add ( modBlock );
            SetupOutputVariableListBlock outputVariableBlock = new SetupOutputVariableListBlock ( m_Settings.OutputVariables );
            block.Add( outputVariableBlock );
        }

        public SimulationSettings SimulationSettings { get { return m_Settings; } }

        protected SimulationSettings m_Settings;
    }
}
