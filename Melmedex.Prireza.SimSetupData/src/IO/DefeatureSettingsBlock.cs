/*
 * Records the defeaturing settings in a block named DefeatureSettings. When the block is built,
 * InjectFieldsInto copies nine values into named fields: the flags first, then the lengths, ratio,
 * area and options.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class DefeatureSettingsBlock : Block
    {
        private DefeatureSettings m_Settings;

        public DefeatureSettingsBlock(DefeatureSettings settings)
            : base("DefeatureSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("UnionPolygons", m_Settings.UnionPolygons);
            // Each Use flag is stored next to the value it governs, not in place of it, so the
            // absolute length and the ratio are always both written.
            block.Add("UseDefeature", m_Settings.UseDefeature);
            block.Add("UseDefeatureAbsLength", m_Settings.UseDefeatureAbsLength);
            block.Add("RemoveFloatingGeometry", m_Settings.RemoveFloatingGeometry);
            block.Add("DefeatureAbsLength", m_Settings.DefeatureAbsLength);
            block.Add("DefeatureRatio", m_Settings.DefeatureRatio);
            block.Add("SmallVoidArea", m_Settings.SmallVoidArea);
            block.Add("HealingOption", m_Settings.HealingOption);
            block.Add("ModelType", m_Settings.ModelType);
        }

        public DefeatureSettings DefeatureSettings
        {
            get { return m_Settings; }
        }
    }
}
