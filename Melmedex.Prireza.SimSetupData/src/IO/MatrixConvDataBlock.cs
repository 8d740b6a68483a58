/*
 * Stores matrix convergence data as four scalar constant and threshold fields, followed by a
 * MatrixConvEntryList child that holds one block per entry.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class MatrixConvDataBlock : AdvancedBlock
    {
        private MatrixConvData m_Settings;

        public MatrixConvDataBlock(MatrixConvData settings, string name = "MatrixConvData")
            : base(name)
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("AllConstant", m_Settings.AllConstant);
            block.Add("AllDiagConstant", m_Settings.AllDiagConstant);
            block.Add("AllOffDiagConstant", m_Settings.AllOffDiagConstant);
            block.Add("MagMinThreshold", m_Settings.MagMinThreshold);
            // The child list is added last, after the four scalar fields, and a new one is built
            // from MatrixConvEntryList on each call.
            var block2 = new MatrixConvEntryListBlock(m_Settings.MatrixConvEntryList);
            block.Add(block2);
        }

        public MatrixConvData MatrixConvData
        {
            get { return m_Settings; }
        }
    }
}
