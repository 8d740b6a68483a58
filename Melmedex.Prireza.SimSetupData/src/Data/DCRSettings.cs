/*
 * Holds pass counts and two double limits for a conduction run and serializes them as one
 * DCRSettings XML element. Setters store values as given; nothing here relates the minimum and
 * maximum pass counts.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class DCRSettings
    {
        /// <summary>
        /// Defaults: 10 maximum passes, 1 minimum pass, 1 minimum converged pass, an error value of
        /// 1.0 and a refine value of 30.0.
        /// </summary>
        public DCRSettings()
        {
            m_ConductionMaxPasses = 10;
            m_ConductionMinPasses = 1;
            m_ConductionMinConvergedPasses = 1;
            m_ConductionPerError = 1.0;
            m_ConductionPerRefine = 30.0;
        }
        public int ConductionMaxPasses
        {
            get
            {
                return m_ConductionMaxPasses;
            }
            set
            {
                m_ConductionMaxPasses = value;
            }
        }
        public int ConductionMinPasses
        {
            get
            {
                return m_ConductionMinPasses;
            }
            set
            {
                m_ConductionMinPasses = value;
            }
        }
        public int ConductionMinConvergedPasses
        {
            get
            {
                return m_ConductionMinConvergedPasses;
            }
            set
            {
                m_ConductionMinConvergedPasses = value;
            }
        }
        public double ConductionPerError
        {
            get
            {
                return m_ConductionPerError;
            }
            set
            {
                m_ConductionPerError = value;
            }
        }
        public double ConductionPerRefine
        {
            get
            {
                return m_ConductionPerRefine;
            }
            set
            {
                m_ConductionPerRefine = value;
            }
        }
        /// <summary>
        /// Emits the three pass counts as plain integers, then the two doubles, all inside one
        /// DCRSettings element that is closed before returning.
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("DCRSettings");
            // Integers go through the parameterless ToString, so the default 10 is written as
            // "10".
            writer.WriteElementString("ConductionMaxPasses", m_ConductionMaxPasses.ToString());
            writer.WriteElementString("ConductionMinPasses", m_ConductionMinPasses.ToString());
            writer.WriteElementString("ConductionMinConvergedPasses", m_ConductionMinConvergedPasses.ToString());
            // Doubles are written with the invariant culture, so 1.0 appears as "1", and decimals
            // use a dot.
            writer.WriteElementString("ConductionPerError", m_ConductionPerError.ToString(CultureInfo.InvariantCulture));
            // With the default 30.0 this writes "30", not "30.0" or a comma form.
            writer.WriteElementString("ConductionPerRefine", m_ConductionPerRefine.ToString(CultureInfo.InvariantCulture));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Fields hold exactly what the setters received; ToXML reads them directly rather than
        /// through the properties.
        /// </summary>
        private int m_ConductionMaxPasses;
        private int m_ConductionMinPasses;
        private int m_ConductionMinConvergedPasses;
        private double m_ConductionPerError;
        private double m_ConductionPerRefine;
    }
}
