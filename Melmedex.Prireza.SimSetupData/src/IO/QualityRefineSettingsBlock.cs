/*
 * Serializes a QualityRefineSettings object as a "QualityRefineSettings" block of four named
 * entries, filled during construction.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class QualityRefineSettingsBlock : Block
    {
        /// <summary>
        /// m_Settings is assigned before InjectFieldsInto so the entries can be read from it.
        /// Passing null makes construction throw.
        /// </summary>
        public QualityRefineSettingsBlock( QualityRefineSettings settings ) : base ( "QualityRefineSettings" ) { m_Settings = settings; InjectFieldsInto(this); }

        override public void InjectFieldsInto ( Block block )
        {
            block.Add ( "QualityRefine", m_Settings.QualityRefine );
            block.Add ( "MinAngle", m_Settings.MinAngle );
            block.Add ( "MaxRatio", m_Settings.MaxRatio );
            block.Add ( "LayerProjectThickness", m_Settings.LayerProjectThickness );
        }

        public QualityRefineSettings QualityRefineSettings {get {return m_Settings;}}

        private QualityRefineSettings m_Settings;
    }
}
