/*
 * Extends AdaptiveSettings, built with the kHFSS type, with a refinement cap, a convergence-matrix
 * switch and a MatrixConvData block. All of these are written inside one HFSSAdaptiveSettings
 * element.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class HFSSAdaptiveSettings : AdaptiveSettings
    {

        /// <summary>
        /// Sets the inherited m_DoAdaptive to true and starts with the cap switched off at 1000000
        /// and a MatrixConvData whose entry list is empty.
        /// </summary>
        public HFSSAdaptiveSettings() : base(TSimSetupType.kHFSS)
        {
            m_DoAdaptive = true;
            m_UseMaxRefinement = false;
            m_MaxRefinement = 1000000;
            m_UseConvergenceMatrix = false;
            m_MatrixConvData = new MatrixConvData();
        }

        /// <summary>
        /// Read-only here; the value comes from the inherited field set in the constructor.
        /// </summary>
        public override bool DoAdaptive
        {
            get => m_DoAdaptive;
        }
        public bool UseMaxRefinement
        {
            get => m_UseMaxRefinement;
            set => m_UseMaxRefinement = value;
        }
        public int MaxRefinement
        {
            get => m_MaxRefinement;
            set => m_MaxRefinement = value;
        }
        public bool UseConvergenceMatrix
        {
            get => m_UseConvergenceMatrix;
            set => m_UseConvergenceMatrix = value;
        }

        public MatrixConvData MatrixConvData
        {
            get => m_MatrixConvData;
            set => m_MatrixConvData = value;
        }

        /// <summary>
        /// Order inside the wrapper: own fields first, then the MatrixConvData element, then
        /// whatever the base class writes, all before the wrapper is closed.
        /// </summary>
        public override void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("HFSSAdaptiveSettings");
            writer.WriteElementString("UseMaxRefinement", m_UseMaxRefinement.ToString());
            writer.WriteElementString("MaxRefinement", m_MaxRefinement.ToString());
            writer.WriteElementString("UseConvergenceMatrix", m_UseConvergenceMatrix.ToString());
            m_MatrixConvData.ToXML(writer);
            base.ToXML(writer);
            writer.WriteEndElement();
        }

        private bool m_UseMaxRefinement;
        private int m_MaxRefinement;
        private bool m_UseConvergenceMatrix;
        private MatrixConvData m_MatrixConvData;
    }
}
