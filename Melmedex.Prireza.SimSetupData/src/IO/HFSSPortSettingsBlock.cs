/*
 * Serializes an HFSSPortSettings object as a "HFSSPortSettings" block. The block holds four named
 * entries, copied from the settings while the block is constructed.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class HFSSPortSettingsBlock : Block
    {
        /// <summary>
        /// The settings must be stored before InjectFieldsInto runs, because every entry is read
        /// from m_Settings. A null settings object makes the constructor throw.
        /// </summary>
        public HFSSPortSettingsBlock( HFSSPortSettings settings ) : base ( "HFSSPortSettings" ) { m_Settings = settings; InjectFieldsInto(this); }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "MaxDeltaZ0", m_Settings.MaxDeltaZ0 );
            block.Add ( "SetTrianglesWavePort", m_Settings.SetTrianglesWavePort );
            block.Add ( "MinTrianglesWavePort", m_Settings.MinTrianglesWavePort );
            block.Add ( "MaxTrianglesWavePort", m_Settings.MaxTrianglesWavePort );
        }

        public HFSSPortSettings HFSSPortSettings {get {return m_Settings;}}

        private HFSSPortSettings m_Settings;
    }
}
