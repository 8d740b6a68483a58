using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    /// <summary>
    /// Thin-layer modelling flags, stored under "ModellingSettings".
    /// </summary>
    public class ModellingSettingsBlock : Block
    {
        private ModellingSettings m_Settings;

        public ModellingSettingsBlock(ModellingSettings settings)
            : base("ModellingSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("ZeroMetalLayerThickness", m_Settings.ZeroMetalLayerThickness);
            block.Add("ThinDielectric", m_Settings.ThinDielectric);
        }

        public ModellingSettings ModellingSettings
        {
            get { return m_Settings; }
        }
    }
}
