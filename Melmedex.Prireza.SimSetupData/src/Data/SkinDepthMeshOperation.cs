/*
 * A mesh operation of type kMeshSetupSkinDepth that adds skin depth, surface triangle length,
 * layer count and an element limit with its switch. It serializes itself as a MeshOperation
 * element.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class SkinDepthMeshOperation : MeshOperation
    {

        /// <summary>
        /// Defaults: skin depth "1um", triangle length "1mm", "2" layers, element limit "1000" with
        /// its restriction off.
        /// </summary>
        public SkinDepthMeshOperation()
            : base(TMeshOpType.kMeshSetupSkinDepth)
        {
            mSkinDepth = "1um";
            mSurfTriLength = "1mm";
            mNumLayers = "2";
            mMaxElems = "1000";
            mRestrictMaxElem = false;
        }

        public string SkinDepth
        {
            get { return mSkinDepth; }
            set { mSkinDepth = value; }
        }
        public string SurfTriLength
        {
            get { return mSurfTriLength; }
            set { mSurfTriLength = value; }
        }
        /// <summary>
        /// The layer count is a string, so it is written as given and never parsed here.
        /// </summary>
        public string NumLayers
        {
            get { return mNumLayers; }
            set { mNumLayers = value; }
        }
        public bool RestrictMaxElem
        {
            get { return mRestrictMaxElem; }
            set { mRestrictMaxElem = value; }
        }
        public string MaxElems
        {
            get { return mMaxElems; }
            set { mMaxElems = value; }
        }
        /// <summary>
        /// Opens the wrapper itself because the base writes only loose fields; base fields come
        /// first, then the five additions.
        /// </summary>
        public override void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("MeshOperation");
            base.ToXML(writer);
            writer.WriteElementString("SkinDepth", mSkinDepth);
            writer.WriteElementString("SurfTriLength", mSurfTriLength);
            writer.WriteElementString("NumLayers", mNumLayers);
            writer.WriteElementString("RestrictMaxElem", mRestrictMaxElem.ToString());
            writer.WriteElementString("MaxElems", mMaxElems);
            writer.WriteEndElement();
        }

        private bool mRestrictMaxElem;
        private string mMaxElems;
        private string mSkinDepth;
        private string mSurfTriLength;
        private string mNumLayers;
    }

}
