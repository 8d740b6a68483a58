/*
 * Base for mesh operations: holds a name, enabled flag, operation type, refine-inside switch,
 * region and a list of net, layer and sheet-flag triples, and writes them as loose child elements.
 * The subclasses shown open a MeshOperation element, call this ToXML, then append their own
 * fields, so the base output lands inside their wrapper.
 */
using System.Collections.Generic;
using System.Xml;

namespace Melmedex.Prireza.SimSetupData.Data
{



    public class MeshOperation
    {
        /// <summary>
        /// Values are fixed at 0, 1 and 2, and kNumMeshOpTypes follows as 3, the count of operation
        /// types before it.
        /// </summary>
        public enum TMeshOpType
        {
            kMeshSetupBase = 0,
            kMeshSetupLength = 1,
            kMeshSetupSkinDepth = 2,
            kNumMeshOpTypes
        }

        public MeshOperation()
        {
            mNetLayerInfo = new List<System.Tuple<string, string, bool>>();
            mEnabled = true;
            mMeshOpType = TMeshOpType.kMeshSetupBase;
            mRefineInside = false;
        }
		 
        /// <summary>
        /// Same as the parameterless constructor but takes the type, which LengthMeshOperation and
        /// SkinDepthMeshOperation pass to set their own kind; Name and MeshRegion stay null in
        /// both.
        /// </summary>
        public MeshOperation(TMeshOpType type)
        {
            mNetLayerInfo = new List<System.Tuple<string, string, bool>>();
            mEnabled = true;
            mMeshOpType = type;
            mRefineInside = false;
        }

        public virtual bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }
        public TMeshOpType MeshOpType
        {
            get { return mMeshOpType; }
            set { mMeshOpType = value; }
        }
        public bool RefineInside
        {
            get { return mRefineInside; }
            set { mRefineInside = value; }
        }
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }
        public string MeshRegion
        {
            get { return mMeshRegion; }
            set { mMeshRegion = value; }
        }
        public List<System.Tuple<string, string, bool>> NetsLayersList
        {
            get { return mNetLayerInfo; }
            set { mNetLayerInfo = value; }
        }
        
        /// <summary>
        /// Type is written by enum name, for example "kMeshSetupLength"; a null Name or MeshRegion
        /// becomes an empty element.
        /// </summary>
        public virtual void ToXML(XmlWriter writer)
        {
            writer.WriteElementString("Name", mName);
            writer.WriteElementString("Enabled", mEnabled.ToString());
            writer.WriteElementString("Type", mMeshOpType.ToString());
            writer.WriteElementString("RefineInside", mRefineInside.ToString());
            writer.WriteElementString("Region", mMeshRegion);
            writer.WriteStartElement("NetsLayers");
            // Each tuple becomes one Data element with Item1 as Net, Item2 as Layer and Item3 as
            // IsSheet, "True" or "False"; an empty list leaves NetsLayers empty.
            foreach (var item in mNetLayerInfo)
            {
                writer.WriteStartElement("Data");
                writer.WriteElementString("Net", item.Item1);
                writer.WriteElementString("Layer", item.Item2);
                writer.WriteElementString("IsSheet", item.Item3.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        
        

        private TMeshOpType mMeshOpType;
        private bool mEnabled;
        private string mName;
        private bool mRefineInside;
        private string mMeshRegion;
        private List<System.Tuple<string, string, bool>> mNetLayerInfo;

    }



}
