/*
 * Turns a list of AdaptiveFrequencyData settings into a named block with one child block per
 * entry, each child carrying the frequency, delta, pass limit and expressions of its item. The
 * list block builds all child blocks in its constructor and keeps them in
 * m_AdaptiveFrequencyDataList. It then attaches them to itself through InjectFieldsInto, and each
 * child fills itself from its settings object as it is constructed.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;
using System.Collections.Generic;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class AdaptiveFrequencyDataListBlock : Block
    {
        List<AdaptiveFrequencyDataBlock> m_AdaptiveFrequencyDataList;

        public AdaptiveFrequencyDataListBlock(List<AdaptiveFrequencyData> theList, string name)
            : base(name)
        {
            m_AdaptiveFrequencyDataList = new List<AdaptiveFrequencyDataBlock>();
            AdaptiveFrequencyDataBlock AdaptiveFrequencyDataBlock;
            // Children are created in list order with the fixed name AdaptiveFrequencyData, so an
            // empty list yields a block with no children.
            foreach (var item in theList)
            {
                AdaptiveFrequencyDataBlock = new AdaptiveFrequencyDataBlock(item, "AdaptiveFrequencyData");
                m_AdaptiveFrequencyDataList.Add(AdaptiveFrequencyDataBlock);
            }
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            foreach (var entry in m_AdaptiveFrequencyDataList)
            {
                block.Add(entry);
            }
        }
    }

    public class AdaptiveFrequencyDataBlock : AdvancedBlock
    {
        private AdaptiveFrequencyData m_Settings;

        public AdaptiveFrequencyDataBlock(AdaptiveFrequencyData settings, string name = "AdaptiveFrequencyData")
            : base(name)
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            // The caller must pass an AdvancedBlock; otherwise the cast gives null and the first
            // Add throws.
            var b = block as AdvancedBlock;
            b.Add("AdaptiveFrequency", m_Settings.AdaptiveFrequency);
            b.Add("MaxDelta", m_Settings.MaxDelta);
            b.Add("MaxPasses", m_Settings.MaxPasses);
            b.AddDictionary("Expressions", m_Settings.Expressions);
        }

        public AdaptiveFrequencyData AdaptiveFrequencyData
        {
            get { return m_Settings; }
        }
    }
}
