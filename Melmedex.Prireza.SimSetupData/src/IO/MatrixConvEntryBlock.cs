/*
 * Stores one MatrixConvEntry as a block holding its Port1 and Port2 values, filled once in the
 * constructor.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class MatrixConvEntryBlock : AdvancedBlock
    {
        private MatrixConvEntry m_Settings;

        public MatrixConvEntryBlock(MatrixConvEntry settings, string name = "MatrixConvEntry")
            : base(name)
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            // This needs an AdvancedBlock argument; for any other block the cast gives null and
            // the first Add throws.
            var b = block as AdvancedBlock;
            b.Add("Port1", m_Settings.Port1);
            b.Add("Port2", m_Settings.Port2);
        }

        public MatrixConvEntry MatrixConvEntry
        {
            get { return m_Settings; }
        }
    }
}
