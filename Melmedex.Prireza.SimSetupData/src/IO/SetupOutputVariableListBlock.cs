/*
 * Writes a list of SetupOutputVariable objects as a block named SetupOutputVariableList, whose
 * children each hold one variable's name, expression and domain. The list block first creates
 * every child block and stores it in mOutputVariableList, then attaches them to itself in list
 * order. Each child fills its three fields from its own constructor.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using System.Collections.Generic;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class SetupOutputVariableListBlock : Block
    {
        List<SetupOutputVariableBlock> mOutputVariableList;

        public SetupOutputVariableListBlock(List<SetupOutputVariable> theList)
            : base("SetupOutputVariableList")
        {
            this.mOutputVariableList = new List<SetupOutputVariableBlock>();
            SetupOutputVariableBlock ovBlock;
            // An empty list leaves the block without children.
            foreach (var item in theList)
            {
                ovBlock = new SetupOutputVariableBlock(item);
                this.mOutputVariableList.Add(ovBlock);
            }
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            foreach (var entry in this.mOutputVariableList)
            {
                block.Add(entry);
            }
        }
    }

    public class SetupOutputVariableBlock : AdvancedBlock
    {
        private SetupOutputVariable mOutputVariable;

        public SetupOutputVariableBlock(SetupOutputVariable ov)
            : base("SetupOutputVariable")
        {
            this.mOutputVariable = ov;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            // The cast needs an AdvancedBlock; otherwise b is null and the first Add throws.
            var b = block as AdvancedBlock;
            b.Add("Name", this.mOutputVariable.Name);
            b.Add("Expression", this.mOutputVariable.Expression);
            b.Add("Domain", this.mOutputVariable.Domain);
        }

        public SetupOutputVariable OutputVariable
        {
            get { return this.mOutputVariable; }
        }
    }
}
