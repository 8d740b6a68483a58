/*
 * Stores a DCRSettings object in a block named DCRSettings and adds its five conduction pass and
 * error values as named fields from the constructor.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class DCRSettingsBlock : Block
    {
        private DCRSettings m_Settings;

        /// <summary>
        /// Requires a non-null settings object, because the constructor reads it at once through
        /// InjectFieldsInto.
        /// </summary>
        public DCRSettingsBlock(DCRSettings settings)
            : base("DCRSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("ConductionMaxPasses", m_Settings.ConductionMaxPasses);
            block.Add("ConductionMinPasses", m_Settings.ConductionMinPasses);
            block.Add("ConductionMinConvergedPasses", m_Settings.ConductionMinConvergedPasses);
            block.Add("ConductionPerError", m_Settings.ConductionPerError);
            block.Add("ConductionPerRefine", m_Settings.ConductionPerRefine);
        }

        public DCRSettings DCRSettings
        {
            get { return m_Settings; }
        }
    }
}
