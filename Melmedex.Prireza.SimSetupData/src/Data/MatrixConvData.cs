/*
 * Holds the convergence-matrix criteria: three all-entries switches, a magnitude threshold and a
 * list of MatrixConvEntry items. It writes them as one MatrixConvData XML element, with the
 * entries nested in a MatrixConvEntryList child.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{

    public class MatrixConvData
    {
        /// <summary>
        /// Starts with AllConstant on, the diagonal and off-diagonal switches off, threshold 0.01
        /// and an empty entry list.
        /// </summary>
        public MatrixConvData()
        {
            m_MatrixConvEntryList = new List<MatrixConvEntry>();
            m_AllConstant = true;
            m_AllDiagConstant = false;
            m_AllOffDiagConstant = false;
            m_MagMinThreshold = 0.01;
        }
        /// <summary>
        /// The setter replaces the whole list; ToXML iterates whichever list is held at call time.
        /// </summary>
        public List<MatrixConvEntry> MatrixConvEntryList
        {
            get => m_MatrixConvEntryList;
            set => m_MatrixConvEntryList = value;
        }

        public bool AllConstant
        {
            get => m_AllConstant;
            set => m_AllConstant = value;
        }

        public bool AllDiagConstant
        {
            get => m_AllDiagConstant;
            set => m_AllDiagConstant = value;
        }

        public bool AllOffDiagConstant
        {
            get => m_AllOffDiagConstant;
            set => m_AllOffDiagConstant = value;
        }

        public double MagMinThreshold
        {
            get => m_MagMinThreshold;
            set => m_MagMinThreshold = value;
        }

        /// <summary>
        /// Switches and threshold come before the list, and each entry writes its own
        /// MatrixConvEntry element inside the list wrapper.
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("MatrixConvData");
            writer.WriteElementString("AllConstant", m_AllConstant.ToString());
            writer.WriteElementString("AllDiagConstant", m_AllDiagConstant.ToString());
            writer.WriteElementString("AllOffDiagConstant", m_AllOffDiagConstant.ToString());
            // Written with the invariant culture, so 0.01 is "0.01" on every machine.
            writer.WriteElementString("MagMinThreshold", m_MagMinThreshold.ToString(CultureInfo.InvariantCulture));
            // An empty list still writes the MatrixConvEntryList element with no children, while a
            // null list would throw here.
            writer.WriteStartElement("MatrixConvEntryList");
            foreach (var matrixConvEntry in m_MatrixConvEntryList)
            {
                matrixConvEntry.ToXML(writer);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        private List<MatrixConvEntry> m_MatrixConvEntryList;
        private bool m_AllConstant;
        private bool m_AllDiagConstant;
        private bool m_AllOffDiagConstant;
        private double m_MagMinThreshold;
    }
}
