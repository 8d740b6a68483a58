/*
 * Holds four solver options with defaults set in the constructor and writes them through ToXML as
 * one PEMSolverSettings element, with a child per field in a fixed order. Each value is turned to
 * text with ToString, so the bool comes out as True or False and the design type as its member
 * name.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class PEMSolverSettings
    {
        #region Member_variables
        private bool m_UseLoopTree;
        private int m_AccuracyLevel;      // 0 to 10
        private TDesignType m_DesignType;
        private int m_StartFastSolverAt;
        #endregion
        /// <summary>
        /// ToXML writes the member name, such as kGeneric, rather than its number, so renaming a
        /// member changes the XML.
        /// </summary>
        public enum TDesignType
        {
            kGeneric = 0,    // New generic type)
            kSpiralInductor, // "Spiral Inductor / Induction Heating"
            kNumDesignTypes
        }
        public PEMSolverSettings()
        {
            m_UseLoopTree = true;
            m_AccuracyLevel = 2;
            m_DesignType = TDesignType.kGeneric;
            // The fast-solver threshold defaults to 3000 and is written as a plain integer.
            m_StartFastSolverAt = 3000;
        }

        public bool UseLoopTree
        {
            get
            {
                return m_UseLoopTree;
            }
            set
            {
                m_UseLoopTree = value;
            }
        }

        public int AccuracyLevel
        {
            get
            {
                return m_AccuracyLevel;
            }
            set
            {
                m_AccuracyLevel = value;
            }
        }

        public TDesignType DesignType
        {
            get
            {
                return m_DesignType;
            }
            set
            {
                m_DesignType = value;
            }
        }
        public int StartFastSolverAt
        {
            get
            {
                return m_StartFastSolverAt;
            }
            set
            {
                m_StartFastSolverAt = value;
            }
        }
        /// <summary>
        /// Serialize to an XML.
        /// </summary>
        /// <param name="writer">XML writer to write.</param>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("PEMSolverSettings");

            writer.WriteElementString("UseLoopTree", m_UseLoopTree.ToString());
            writer.WriteElementString("AccuracyLevel", m_AccuracyLevel.ToString());
            writer.WriteElementString("DesignType", m_DesignType.ToString());
            writer.WriteElementString("StartFastSolverAt", m_StartFastSolverAt.ToString());

            // Closes PEMSolverSettings only; the caller supplies the writer and any element that
            // encloses this one.
            writer.WriteEndElement();
        }
    }
}
