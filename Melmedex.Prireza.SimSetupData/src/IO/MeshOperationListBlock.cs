/*
 * Turns a list of mesh operations into a "MeshOperations" block with one "MeshOperation" child per
 * item, in list order. The list block builds every child in its constructor, and each child fills
 * itself at once from its operation. A child writes the common fields first, then the fields that
 * belong only to the length-based or the skin-depth kind, chosen by MeshOpType.
 */
using System;
using System.Collections.Generic;

using Melmedex.Prireza.CoreDotNet.IO;
using Melmedex.Prireza.SimSetupData.Data;

namespace Melmedex.Prireza.SimSetupData.IO
{
    public class MeshOperationListBlock : Block
    {
        /// <summary>
        /// An empty list gives a block with no children, and a null list makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public MeshOperationListBlock ( List<MeshOperation> theList ) : base ( "MeshOperations" )
        {
            mMeshOperationList = new List<MeshOperationBlock> ();
            MeshOperationBlock meshOpBlock;
            foreach ( MeshOperation item in theList )
            {
                meshOpBlock = new MeshOperationBlock ( item );
                mMeshOperationList.Add ( meshOpBlock );
            }

            this.InjectFieldsInto ( this );
        }

        override public void InjectFieldsInto ( Block block )
        {
            foreach ( MeshOperationBlock meshOpBlock in mMeshOperationList )
            {
                block.Add ( meshOpBlock );
            }
        }

        private List<MeshOperationBlock> mMeshOperationList;
    }

    public class MeshOperationBlock : AdvancedBlock
    {
        public MeshOperationBlock ( MeshOperation meshOp ) : base ( "MeshOperation" )
        {
            mMeshOperation = meshOp;
            InjectFieldsInto ( this );
        }

        /// <summary>
        /// The target must be an AdvancedBlock, since AddTupleList is called on the cast result.
        /// For a plain Block, asBlock is null and the first Add throws.
        /// </summary>
        override public void InjectFieldsInto ( Block block )
        {

            AdvancedBlock asBlock = block as AdvancedBlock;
            asBlock.Add ( "Name", mMeshOperation.Name );
            asBlock.Add ( "Enabled", mMeshOperation.Enabled );
            asBlock.Add ( "Type", mMeshOperation.MeshOpType );
            asBlock.Add ( "RefineInside", mMeshOperation.RefineInside );
            asBlock.Add ( "Region", mMeshOperation.MeshRegion );
            asBlock.AddTupleList ( "NetsLayers", mMeshOperation.NetsLayersList );

            // The cast below relies on MeshOpType matching the runtime class: a kMeshSetupLength
            // operation that is not a LengthMeshOperation leaves sp null, and the first Add in
            // this branch throws. The two checks are separate ifs, but one type value can match at
            // most one of them, and any other type writes only the common fields.
            if ( mMeshOperation.MeshOpType == MeshOperation.TMeshOpType.kMeshSetupLength )
            {
                LengthMeshOperation sp = mMeshOperation as LengthMeshOperation;
                asBlock.Add ( "RestrictMaxElem", sp.RestrictMaxElem );
                asBlock.Add ( "RestrictLength", sp.RestrictLength );
                asBlock.Add ( "MaxLength", sp.MaxLength );
                asBlock.Add ( "MaxElems", sp.MaxElems );
            }
            if ( mMeshOperation.MeshOpType == MeshOperation.TMeshOpType.kMeshSetupSkinDepth )
            {
                SkinDepthMeshOperation s = mMeshOperation as SkinDepthMeshOperation;
                asBlock.Add ( "SkinDepth", s.SkinDepth );
                asBlock.Add ( "SurfTriLength", s.SurfTriLength );
                asBlock.Add ( "NumLayers", s.NumLayers );
                asBlock.Add ( "RestrictMaxElem", s.RestrictMaxElem );
                asBlock.Add ( "MaxElems", s.MaxElems );
            }
        }

        public MeshOperation MeshOperation { get { return mMeshOperation; } }

        private MeshOperation mMeshOperation;
    }
}
