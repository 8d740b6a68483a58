/*
 * Writes an AdaptiveSettings object into a block as three child list blocks, one per adapt type,
 * followed by eight scalar settings. Each GetAdaptiveFrequencyDataList call returns the list for
 * one TAdaptType. The child list block turns that list into its own entries, as
 * AdaptiveFrequencyDataListBlock does.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class AdaptiveSettingsBlock : AdvancedBlock
    {
        private AdaptiveSettings m_Settings;

        public AdaptiveSettingsBlock(AdaptiveSettings settings, string name = "AdaptiveSettings")
            : base(name)
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        /// <summary>
        /// Runs from the constructor, so a new block already holds the single, broadband and
        /// multi-frequency lists, in that order, ahead of the scalar values. Calling it on another
        /// block adds a fresh set of children built from the same settings.
        /// </summary>
        public override void InjectFieldsInto(Block block)
        {
            // create block for SingleFrequencyDataList
            var block1 = new AdaptiveFrequencyDataListBlock(m_Settings.GetAdaptiveFrequencyDataList(AdaptiveSettings.TAdaptType.kSingle), "SingleFrequencyDataList");
            block.Add(block1);
            // create block for BroadbandFrequencyDataList
            var block2 = new AdaptiveFrequencyDataListBlock(m_Settings.GetAdaptiveFrequencyDataList(AdaptiveSettings.TAdaptType.kBroadband), "BroadbandFrequencyDataList");
            block.Add(block2);
            // create block for MultiFrequencyDataList
            var block3 = new AdaptiveFrequencyDataListBlock(m_Settings.GetAdaptiveFrequencyDataList(AdaptiveSettings.TAdaptType.kMultiFrequencies), "MultiFrequencyDataList");
            block.Add(block3);
            block.Add("DoAdaptive", m_Settings.DoAdaptive);
            block.Add("SaveFields", m_Settings.SaveFields);
            block.Add("SaveRadFieldsOnly", m_Settings.SaveRadFieldsOnly);
            block.Add("MaxRefinePerPass", m_Settings.MaxRefinePerPass);
            block.Add("MinPasses", m_Settings.MinPasses);
            block.Add("MinConvergedPasses", m_Settings.MinConvergedPasses);
            block.Add("AdaptType", m_Settings.AdaptType);
            block.Add("Basic", m_Settings.Basic);
        }

        public AdaptiveSettings AdaptiveSettings
        {
            get { return m_Settings; }
        }
    }
}
