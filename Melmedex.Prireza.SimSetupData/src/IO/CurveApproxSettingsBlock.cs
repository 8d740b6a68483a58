/*
 * Stores the curve-approximation settings in a block named CurveApproxSettings and copies five
 * values into named fields when the block is constructed.
 */
using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class CurveApproxSettingsBlock : Block
    {
        private CurveApproxSettings m_Settings;

        public CurveApproxSettingsBlock(CurveApproxSettings settings)
            : base("CurveApproxSettings")
        {
            m_Settings = settings;
            InjectFieldsInto(this);
        }

        public override void InjectFieldsInto(Block block)
        {
            block.Add("ArcAngle", m_Settings.ArcAngle);
            block.Add("StartAzimuth", m_Settings.StartAzimuth);
            block.Add("MaxArcPoints", m_Settings.MaxArcPoints);
            // The flag and the error value are both written whatever the flag says, so choosing
            // between them is left to whatever reads the block.
            block.Add("UseArcToChordError", m_Settings.UseArcToChordError);
            block.Add("ArcToChordError", m_Settings.ArcToChordError);
        }

        public CurveApproxSettings CurveApproxSettings
        {
            get { return m_Settings; }
        }
    }
}
