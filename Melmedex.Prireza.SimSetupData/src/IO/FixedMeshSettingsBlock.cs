/*
 * Holds a FixedMeshSettings object in a block named FixedMeshSettings and writes its edge-mesh
 * flags, ratio and absolute length as named fields during construction.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class FixedMeshSettingsBlock : Block
    {
        private FixedMeshSettings m_Settings;

        public FixedMeshSettingsBlock(FixedMeshSettings settings)
            : base("FixedMeshSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("UseEdgeMesh", m_Settings.UseEdgeMesh);
            // The ratio and the absolute length are both written, whatever UseEdgeMeshAbsLength
            // holds.
            block.Add("UseEdgeMeshAbsLength", m_Settings.UseEdgeMeshAbsLength);
            block.Add("EdgeMeshRatio", m_Settings.EdgeMeshRatio);
            block.Add("EdgeMeshAbsLength", m_Settings.EdgeMeshAbsLength);
        }

        public FixedMeshSettings FixedMeshSettings
        {
            get { return m_Settings; }
        }
    }
}
