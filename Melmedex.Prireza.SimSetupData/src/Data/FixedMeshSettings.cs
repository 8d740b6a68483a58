/*
 * Holds the edge-mesh switches and sizes and writes them as one FixedMeshSettings XML element,
 * with the ratio as a double and the absolute length as a string.
 */
using System.Globalization;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class FixedMeshSettings
    {
        /// <summary>
        /// Defaults: edge meshing and the absolute-length switch off, ratio 0.1, length "1".
        /// </summary>
        public FixedMeshSettings()
        {
            m_UseEdgeMesh = false;
            m_UseEdgeMeshAbsLength = false;
            m_EdgeMeshRatio = 0.1;
            m_EdgeMeshAbsLength = "1";
        }


        public bool UseEdgeMesh
        {
            get => m_UseEdgeMesh;
            set => m_UseEdgeMesh = value;
        }

        public bool UseEdgeMeshAbsLength
        {
            get => m_UseEdgeMeshAbsLength;
            set => m_UseEdgeMeshAbsLength = value;
        }

        public double EdgeMeshRatio
        {
            get => m_EdgeMeshRatio;
            set => m_EdgeMeshRatio = value;
        }

        public string EdgeMeshAbsLength
        {
            get => m_EdgeMeshAbsLength;
            set => m_EdgeMeshAbsLength = value;
        }
        /// <summary>
        /// The ratio uses invariant formatting, so 0.1 is written as "0.1" everywhere; bools come
        /// out as "True" or "False".
        /// </summary>
        public void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("FixedMeshSettings");
            writer.WriteElementString("UseEdgeMesh", m_UseEdgeMesh.ToString());
            writer.WriteElementString("UseEdgeMeshAbsLength", m_UseEdgeMeshAbsLength.ToString());
            writer.WriteElementString("EdgeMeshRatio", m_EdgeMeshRatio.ToString(CultureInfo.InvariantCulture));
            // The length is written through its own ToString, which for a string returns the same
            // text.
            writer.WriteElementString("EdgeMeshAbsLength", m_EdgeMeshAbsLength.ToString());
            writer.WriteEndElement();
        }

        private bool m_UseEdgeMesh;
        private bool m_UseEdgeMeshAbsLength;
        private double m_EdgeMeshRatio;
        private string m_EdgeMeshAbsLength;
    }
}
