/*
 * Serializes the SIwave DC settings as an "SIWDCSettings" block of five named entries, filled from
 * the settings object as soon as the block is constructed.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data.SIwave;

namespace Melmedex.Prireza.SimSetupData.IO.SIwave
{
    public class SIWDCSettingsBlock : Block
    {
        /// <summary>
        /// Because construction reads every property, a null settings object makes the constructor
        /// throw.
        /// </summary>
        public SIWDCSettingsBlock ( SIWDCSettings settings ) : base ( "SIWDCSettings" ) { m_Settings = settings; InjectFieldsInto ( this ); }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "UseDCCustomSettings", m_Settings.UseDCCustomSettings );
            block.Add ( "PlotJV", m_Settings.PlotJV );
            block.Add ( "ContactRadius", m_Settings.ContactRadius );
            block.Add ( "ComputeInductance", m_Settings.ComputeInductance );
            block.Add ( "DCSliderPos", m_Settings.DCSliderPos );
        }

        public SIWDCSettings DCSettings { get { return m_Settings; } }

        private SIWDCSettings m_Settings;
    }
}
