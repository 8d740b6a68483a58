/*
 * Turns a list of MatrixConvEntry objects into a block named MatrixConvEntryList, with one
 * MatrixConvEntry child per item in list order.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using System.Collections.Generic;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class MatrixConvEntryListBlock : Block
    {
        List<MatrixConvEntryBlock> m_MatrixConvEntryList;

        public MatrixConvEntryListBlock(List<MatrixConvEntry> theList)
            : base("MatrixConvEntryList")
        {
            m_MatrixConvEntryList = new List<MatrixConvEntryBlock>();
            MatrixConvEntryBlock MatrixConvEntryBlock;
            // All children are built before InjectFieldsInto attaches them. An empty list leaves
            // the block with no children, and a null list throws here.
            foreach (var item in theList)
            {
                MatrixConvEntryBlock = new MatrixConvEntryBlock(item, "MatrixConvEntry");
                m_MatrixConvEntryList.Add(MatrixConvEntryBlock);
            }
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            foreach (var entry in m_MatrixConvEntryList)
            {
                block.Add(entry);
            }
        }
    }
}
