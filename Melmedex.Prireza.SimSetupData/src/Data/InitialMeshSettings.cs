/*
 * Holds the starting-mesh options (a lambda-refine switch, a mesh size factor and a default-lambda
 * switch) and writes them as one InitialMeshSettings XML element.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class InitialMeshSettings
    {
        /// <summary>
        /// Always uses the 1.5 factor; callers wanting the kPEM value must use the typed
        /// constructor.
        /// </summary>
        public InitialMeshSettings()
        {
            m_LambdaRefine = true;
            m_MeshSizefactor = 1.5;
            m_UseDefaultLambda = true;
        }
        /// <summary>
        /// Same defaults as the parameterless constructor, except that kPEM raises the size factor
        /// from 1.5 to 10; every other type keeps 1.5.
        /// </summary>
        public InitialMeshSettings(TSimSetupType type)
        {
            m_LambdaRefine = true;
            m_MeshSizefactor = 1.5;
            if (type == TSimSetupType.kPEM)
            {
                m_MeshSizefactor = 10;
            }
            m_UseDefaultLambda = true;
        }

        public bool LambdaRefine
        {
            get => m_LambdaRefine;
            set => m_LambdaRefine = value;
        }
        public double MeshSizefactor
        {
            get => m_MeshSizefactor;
            set => m_MeshSizefactor = value;
        }
        public bool UseDefaultLambda
        {
            get => m_UseDefaultLambda;
            set => m_UseDefaultLambda = value;
        }

        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("InitialMeshSettings");
            // Switches are written as "True" or "False"; a kPEM instance writes its factor as
            // "10".
            writer.WriteElementString("LambdaRefine", m_LambdaRefine.ToString());
            // 1.5 is written with the invariant culture, so it comes out as "1.5".
            writer.WriteElementString("MeshSizefactor", m_MeshSizefactor.ToString(CultureInfo.InvariantCulture));
            writer.WriteElementString("UseDefaultLambda", m_UseDefaultLambda.ToString());
            writer.WriteEndElement();
        }

        private bool m_LambdaRefine;
        private double m_MeshSizefactor;
        private bool m_UseDefaultLambda;
    }
}
