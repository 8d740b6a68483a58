/*
 * Serializes via settings as a "ViaSettings" block of four named entries, ViaStyle, ViaNumSides,
 * ViaDensity and ViaMaterial, filled in the constructor.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class ViaSettingsBlock : Block
    {
        /// <summary>
        /// The settings are stored before InjectFieldsInto runs, because every entry is read from
        /// them.
        /// </summary>
        public ViaSettingsBlock ( ViaSettings settings ) : base ( "ViaSettings" ) { m_Settings = settings; InjectFieldsInto ( this ); }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "ViaStyle", m_Settings.ViaStyle );
            block.Add ( "ViaNumSides", m_Settings.ViaNumSides );
            block.Add ( "ViaDensity", m_Settings.ViaDensity );
            block.Add ( "ViaMaterial", m_Settings.ViaMaterial );
        }

        public ViaSettings ViaSettings { get { return m_Settings; } }

        private ViaSettings m_Settings;
    }
}
