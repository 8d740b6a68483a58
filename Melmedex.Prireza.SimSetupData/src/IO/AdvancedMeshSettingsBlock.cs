/*
 * Wraps an AdvancedMeshSettings object in a block named AdvancedMeshSettings and, from its
 * constructor, adds its display, triangle-replacement and layer-snap values as named fields.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class AdvancedMeshSettingsBlock : Block
    {
        private AdvancedMeshSettings m_Settings;

        public AdvancedMeshSettingsBlock(AdvancedMeshSettings settings)
            : base("AdvancedMeshSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            // Keys are the literal strings given here, so renaming a property does not change the
            // stored key.
            block.Add("MeshDisplayAttributes", m_Settings.MeshDisplayAttributes);
            block.Add("Replace3DTriangles", m_Settings.Replace3DTriangles);
            block.Add("LayerSnapTol", m_Settings.LayerSnapTol);
        }

        public AdvancedMeshSettings AdvancedMeshSettings
        {
            get { return m_Settings; }
        }
    }
}
