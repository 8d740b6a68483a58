/*
 * Wraps InitialMeshSettings in a block named InitialMeshSettings and adds its lambda refinement,
 * mesh size factor and default-lambda flag as named fields from the constructor.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class InitialMeshSettingsBlock : Block
    {
        private InitialMeshSettings m_Settings;
        public InitialMeshSettingsBlock(InitialMeshSettings settings)
            : base("InitialMeshSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("LambdaRefine", m_Settings.LambdaRefine);
            // The key keeps the lower-case f of the property name, MeshSizefactor.
            block.Add("MeshSizefactor", m_Settings.MeshSizefactor);
            block.Add("UseDefaultLambda", m_Settings.UseDefaultLambda);
        }

        public InitialMeshSettings InitialMeshSettings
        {
            get { return m_Settings; }
        }
    }
}
