/*
 * Serializes one simulation setup as a "SimSetupInfo" block holding its position and setup type,
 * then one settings child chosen by that type, then the list of sweeps. The constructor fills the
 * block at once. The settings child and the sweep list block each fill themselves in their own
 * constructors before being added. The generic parameter only fixes the settings class held by
 * SimSetupInfo, while the choice of child block depends on SimSetupType alone.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class SimSetupInfoBlock<T> : Block where T : BaseSimulationSettings, new()
    {
        public SimSetupInfoBlock ( SimSetupInfo<T> setupInfo ) : base ( "SimSetupInfo" ) { m_SetupInfo = setupInfo; InjectFieldsInto(this); }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "Position", m_SetupInfo.Position );
            block.Add ( "SimSetupType", m_SetupInfo.SimSetupType );

            // The chain picks exactly one settings block per setup type, and each receives the
            // settings as BaseSimulationSettings. For example, a kSIwaveDCIR setup gets an
            // SIWDCIRSimulationSettingsBlock. A type that matches none of the listed values falls
            // through to HFSSSimulationSettingsBlock.
            if ( m_SetupInfo.SimSetupType == TSimSetupType.kLNA )
            {
                var sb = new Nexxim.LNASimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kSIwave )
            {
                var sb = new SIwave.SIWSimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kSIwaveDCIR )
            {
                var sb = new SIwave.SIWDCIRSimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kPEM )
            {
                var sb = new PEMSimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kTransient )
            {
                var sb = new Nexxim.TransientSimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kQEye )
            {
                var sb = new Nexxim.QEyeSimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kVEye )
            {
                var sb = new Nexxim.VEyeSimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kAMI )
            {
                var sb = new Nexxim.AMISimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kSIwaveEMI )
            {
                var sb = new SIwave.SIWEMISimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kHFSSPI )
            {
                var sb = new HFSSPISimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings" );
                block.Add ( sb );
            }
            else if ( m_SetupInfo.SimSetupType == TSimSetupType.kAnalysisOption )
            {
                // Analysis options are the one case written under "ModifiedOptions" rather than
                // "SimulationSettings".
                var sb = new Nexxim.BaseOptionsBlock(m_SetupInfo.SimulationSettings, "ModifiedOptions" );
                block.Add ( sb );
            }
            else
            {
                var sb = new HFSSSimulationSettingsBlock(m_SetupInfo.SimulationSettings, "SimulationSettings");
                block.Add(sb);
            }

            // The sweep list is added after the settings child for every setup type. A null
            // SweepDataList throws in the SweepDataListBlock constructor.
            SweepDataListBlock sdb = new SweepDataListBlock ( m_SetupInfo.SweepDataList );
            block.Add ( sdb );
        }

        public SimSetupInfo<T> SetupInfo { get { return m_SetupInfo; } }

        private SimSetupInfo<T> m_SetupInfo;
    }
}
