/*
 * Turns a list of CHFSSRegionComputeResource values into a block named
 * HFSSRegionsParallelSimConfig, with one child per region recording that region's ID and compute
 * resource percentage. The list block builds its children in its constructor and attaches them in
 * list order through InjectFieldsInto.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using System.Collections.Generic;

namespace Melmedex.Prireza.SimSetupData.IO
{

    public class CParallelHFSSRegionSimConfigBlock : Block
    {
        List<CHFSSRegionComputeResourceBlock> m_parallelHFSSRegionsSimCfg;

        public CParallelHFSSRegionSimConfigBlock(List<CHFSSRegionComputeResource> theList) : base("HFSSRegionsParallelSimConfig")
        {
            m_parallelHFSSRegionsSimCfg = new List<CHFSSRegionComputeResourceBlock>();
            // An empty list gives a block with no children. Duplicate region IDs are kept as
            // separate children, since nothing here checks them.
            foreach (var item in theList)
            {
                this.m_parallelHFSSRegionsSimCfg.Add(new CHFSSRegionComputeResourceBlock(item, "HFSSRegionComputeResource"));
            }
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            foreach (var entry in this.m_parallelHFSSRegionsSimCfg)
                block.Add(entry);
        }
    }

    public class CHFSSRegionComputeResourceBlock : AdvancedBlock
    {
        private CHFSSRegionComputeResource m_cr;

        public CHFSSRegionComputeResourceBlock(CHFSSRegionComputeResource cr,
                                               string name = "HFSSRegionComputeResource") : base(name)
        {
            this.m_cr = cr;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            // Requires an AdvancedBlock; any other block makes b null, and the first Add throws.
            var b = block as AdvancedBlock;
            b.Add("RegionID", this.m_cr.RegionID);
            b.Add("ComputeResourcePercentage", this.m_cr.ComputeResourcePercentage);
        }

        public CHFSSRegionComputeResource HFSSRegionComputeResource
        {
            get { return this.m_cr; }
        }
    }
}
