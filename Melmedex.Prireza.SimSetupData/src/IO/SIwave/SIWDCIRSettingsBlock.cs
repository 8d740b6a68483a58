/*
 * Serializes the SIwave DC IR settings as an "SIWDCIRSettings" block. It holds the thermal file
 * and switches, the report paths and the report options as scalar entries, followed by the
 * SourceTermsToGround mapping.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data.SIwave;

namespace Melmedex.Prireza.SimSetupData.IO.SIwave
{
    public class SIWDCIRSettingsBlock : Block
    {
        /// <summary>
        /// SIWDCIRSimulationSettingsBlock nests one of these blocks, built from its DCIRSettings,
        /// under its simulation settings.
        /// </summary>
        public SIWDCIRSettingsBlock ( SIWDCIRSettings settings ) : base ( "SIWDCIRSettings" ) { m_Settings = settings; InjectFieldsInto ( this ); }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "IcepakTempFile", m_Settings.IcepakTempFile );
            block.Add ( "ExportDCThermalData", m_Settings.ExportDCThermalData );
            block.Add ( "ImportThermalData", m_Settings.ImportThermalData );
            block.Add ( "FullDCReportPath", m_Settings.FullDCReportPath );
            block.Add ( "ViaReportPath", m_Settings.ViaReportPath );
            block.Add ( "PerPinResPath", m_Settings.PerPinResPath );
            block.Add ( "DCReportConfigFile", m_Settings.DCReportConfigFile );
            block.Add ( "DCReportShowActiveDevices", m_Settings.DCReportShowActiveDevices );
            block.Add ( "PerPinUsePinFormat", m_Settings.PerPinUsePinFormat );
            block.Add ( "UseLoopResForPerPin", m_Settings.UseLoopResForPerPin );
            // The mapping goes through AddDictionary rather than Add, and it is the last entry,
            // after all scalar settings.
            block.AddDictionary ( "SourceTermsToGround", m_Settings.SourceTermsToGround );
        }

        public SIWDCIRSettings DCIRSettings { get { return m_Settings; } }

        private SIWDCIRSettings m_Settings;
    }
}
