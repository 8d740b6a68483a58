/*
 * A mesh operation of type kMeshSetupLength that adds a maximum length and a maximum element
 * count, each with its own restrict switch. It serializes itself as a MeshOperation element.
 */
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{
    public class LengthMeshOperation : MeshOperation
    {
        /// <summary>
        /// Defaults: length "1mm" with its restriction on, element count "1000" with its
        /// restriction off.
        /// </summary>
        public LengthMeshOperation()
            : base(TMeshOpType.kMeshSetupLength)
        {
            mMaxLength = "1mm";
            mRestrictLength = true;
            mMaxElems = "1000";
            mRestrictMaxElem = false;
        }

        public bool RestrictMaxElem
        {
            get { return mRestrictMaxElem; }
            set { mRestrictMaxElem = value; }
        }
        public bool RestrictLength
        {
            get { return mRestrictLength; }
            set { mRestrictLength = value; }
        }


        /// <summary>
        /// Kept as a string, like the length, so it is written exactly as set.
        /// </summary>
        public string MaxElems
        {
            get { return mMaxElems; }
            set { mMaxElems = value; }
        }

        public string MaxLength
        {
            get { return mMaxLength; }
            set { mMaxLength = value; }
        }

        /// <summary>
        /// Opens the MeshOperation wrapper itself, since the base writes only loose child elements,
        /// then appends the switches and the two strings verbatim.
        /// </summary>
        public override void ToXML(XmlWriter writer)
        {
            writer.WriteStartElement("MeshOperation");
            base.ToXML(writer);
            writer.WriteElementString("RestrictMaxElem", mRestrictMaxElem.ToString());
            writer.WriteElementString("RestrictLength", mRestrictLength.ToString());
            writer.WriteElementString("MaxLength", mMaxLength);
            writer.WriteElementString("MaxElems", mMaxElems);

            writer.WriteEndElement();
        }

        private bool mRestrictMaxElem;
        private bool mRestrictLength;
        private string mMaxLength;
        private string mMaxElems;
    }
}
