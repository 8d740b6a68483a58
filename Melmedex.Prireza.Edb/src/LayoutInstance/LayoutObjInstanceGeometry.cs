/*
 * Wraps the geometries of one layout object instance on one layer.
 * LayoutObjInstanceGeometryCollection holds the native graphics collection along with the instance
 * and layer handles. Its iterator starts lazily on the first MoveNext, advances natively and
 * builds each element through LayoutObjInstanceGeometry.Create, which reads a native type code to
 * choose a 2D or 3D subclass. Each geometry keeps the instance and layer handles because its
 * material, color, polygon and tesselation queries pass them alongside its own handle.
 */
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static Melmedex.Prireza.CoreDotNet.Util.MarshalUtil;

namespace Melmedex.Prireza.Edb.LayoutInstance
{
    public abstract class LayoutObjInstanceGeometry : ObjBase
    {
        #region PINVOKE
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutObjInstanceGeometry_GetMaterial(IntPtr loiHdl, IntPtr ligHdl, IntPtr lyrHdl, SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint EDBLayoutObjInstanceGeometry_GetColor(IntPtr loiHdl, IntPtr ligHdl, IntPtr lyrHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBLayoutObjInstanceGeometry_GetType(IntPtr ligHdl);
        #endregion

        #region Attributes
        /// <summary>
        /// Set by the subclass constructors, not by the base constructor; both stay zero until a
        /// subclass assigns them.
        /// </summary>
        internal IntPtr mLayoutObjInstanceHandle;
        internal IntPtr mLayerHandle;
        #endregion

        internal LayoutObjInstanceGeometry(IntPtr hdl) : base(hdl)
        {
            EDBExceptionThrowingClass.HandleErrors();
        }

        public string GetMaterial()
        {
            NonNullReturnValueCapturer retCap = new NonNullReturnValueCapturer();
            // Returns the material string the native side writes through the ASCII setter, or an
            // empty string when the call returns false.
            if (LayoutObjInstanceGeometry.EDBLayoutObjInstanceGeometry_GetMaterial(mLayoutObjInstanceHandle, EDBHandle, mLayerHandle, retCap.AsciiStringSetter()))
            {
                return EDBExceptionThrowingClass.HandleErrors(retCap.StringReturnValue);
            }
            return EDBExceptionThrowingClass.HandleErrors("");
        }

        public Tuple<uint, uint, uint> GetColor()
        {
            // The color is packed with red in the lowest byte, green in the next and blue in the
            // third, and the top byte is dropped; for example, 0x00336699 gives red 153, green 102
            // and blue 51.
            uint c = LayoutObjInstanceGeometry.EDBLayoutObjInstanceGeometry_GetColor(this.mLayoutObjInstanceHandle, this.EDBHandle, this.mLayerHandle);
            uint red = (c & 0x000000FF) >> 0;
            uint green = (c & 0x0000FF00) >> 8;
            uint blue = (c & 0x00FF0000) >> 16;
            return EDBExceptionThrowingClass.HandleErrors(new Tuple<uint, uint, uint>(red, green, blue));
        }

        /// <summary>
        /// The base returns false for both checks, and each subclass overrides exactly one of them
        /// to return true.
        /// </summary>
        public virtual bool Is2DGeometry()
        {
            return false;
        }
        public virtual bool Is3DGeometry()
        {
            return false;
        }
        /// <summary>
        /// Returns null for a zero geometry handle or for a type code other than 0 (2D) or 1 (3D);
        /// HandleErrors still runs before each null return.
        /// </summary>
        internal static LayoutObjInstanceGeometry Create(IntPtr layoutObjInstanceHandle, IntPtr geometryHandle, IntPtr layerHandle)
        {
            if (IntPtr.Zero == geometryHandle)
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }
            int type = LayoutObjInstanceGeometry.EDBLayoutObjInstanceGeometry_GetType(geometryHandle);
            if (type == 0)
            {
                return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstance2DGeometry(layoutObjInstanceHandle, geometryHandle, layerHandle));
            }
            else if (type == 1)
            {
                return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstance3DGeometry(layoutObjInstanceHandle, geometryHandle, layerHandle));
            }
            EDBExceptionThrowingClass.HandleErrors();
            return null;
        }
    }
    public class LayoutObjInstance2DGeometry : LayoutObjInstanceGeometry
    {
        #region PINVOKE
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutObjInstanceGeometry_IsNegative(IntPtr lighdl);

		/// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstanceGeometry_GetPolygonData(IntPtr loiHdl, IntPtr ligHdl, bool applyNegatives);
        #endregion

        /// <summary>
        /// Stores the instance and layer handles the base constructor leaves unset.
        /// </summary>
        internal LayoutObjInstance2DGeometry(IntPtr layoutObjInstanceHandle, IntPtr geometryHandle, IntPtr layerHandle)
                            : base(geometryHandle)
        {
            this.mLayoutObjInstanceHandle = layoutObjInstanceHandle;
            this.mLayerHandle = layerHandle;
            EDBExceptionThrowingClass.HandleErrors();
        }
        public override bool Is2DGeometry()
        {
            return true;
        }

        public bool IsNegative()
        {
            // Needs only the geometry's own handle, unlike the material and color queries.
            return EDBExceptionThrowingClass.HandleErrors(LayoutObjInstance2DGeometry.EDBLayoutObjInstanceGeometry_IsNegative(EDBHandle));
        }

        public PolygonData GetPolygonData(bool applyNegatives)
        {
            // The applyNegatives flag is passed straight to the native call, and PolygonData wraps
            // the handle it returns.
            return EDBExceptionThrowingClass.HandleErrors(new PolygonData(LayoutObjInstance2DGeometry.EDBLayoutObjInstanceGeometry_GetPolygonData(this.mLayoutObjInstanceHandle, this.EDBHandle, applyNegatives)));
        }
    }
    public class LayoutObjInstance3DGeometry : LayoutObjInstanceGeometry
    {
        #region PINVOKE
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstanceGeometry_GetTesselationData(IntPtr loiHdl, IntPtr ligHdl);
        #endregion
        /// <summary>
        /// Stores the instance and layer handles the base constructor leaves unset.
        /// </summary>
        internal LayoutObjInstance3DGeometry(IntPtr layoutObjInstanceHandle, IntPtr geometryHandle, IntPtr layerHandle) : base(geometryHandle)
        {
            this.mLayoutObjInstanceHandle = layoutObjInstanceHandle;
            this.mLayerHandle = layerHandle;
            EDBExceptionThrowingClass.HandleErrors();
        }
        public override bool Is3DGeometry()
        {
            return true;
        }

        public TesselationData GetTesselationData()
        {
            // TesselationData wraps the handle returned for this geometry within its owning
            // instance.
            return EDBExceptionThrowingClass.HandleErrors(new TesselationData(LayoutObjInstance3DGeometry.EDBLayoutObjInstanceGeometry_GetTesselationData(this.mLayoutObjInstanceHandle, this.EDBHandle)));
        }
    }
    internal class LayoutObjInstanceGeometryCollection : ObjBase, IEnumerable<LayoutObjInstanceGeometry>
    {
        #region Attributes

        /// <summary>
        /// mOwner is the layout object instance handle and mLayer the layer handle, possibly zero;
        /// the iterator reads both when building each geometry.
        /// </summary>
        internal IntPtr mOwner;
        internal IntPtr mLayer;

        #endregion

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutObjInstanceGraphics_Delete(IntPtr ligfxHdl);

        internal LayoutObjInstanceGeometryCollection(IntPtr owner, IntPtr col, IntPtr layer) : base(col)
        {
            this.mOwner = owner;
            this.mLayer = layer;
            EDBExceptionThrowingClass.HandleErrors();
        }

        ~LayoutObjInstanceGeometryCollection()
        {
            // Deletes the native graphics collection with no zero check on the handle.
            EDBLayoutObjInstanceGraphics_Delete(this.EDBHandle);
        }

        public IEnumerator<LayoutObjInstanceGeometry> GetEnumerator()
        {
            // Each call returns a new iterator in its uninitialized state, so the collection can
            // be enumerated more than once.
            return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstanceGeometryIterator(this));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return EDBExceptionThrowingClass.HandleErrors(this.GetEnumerator());
        }

    }//class

    internal class LayoutObjInstanceGeometryIterator : Iterator, IEnumerator<LayoutObjInstanceGeometry>
    {
        #region Attributes
        private LayoutObjInstanceGeometryCollection mOwner;
        /// <summary>
        /// Stays false until the first MoveNext, which obtains the begin iterator rather than
        /// advancing one.
        /// </summary>
        private bool mInitialized;
        #endregion

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutObjInstanceGeometryIter_Delete(IntPtr ligItrHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstanceGeometryIter_GetGeometry(IntPtr colHdl, IntPtr ligItrHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstanceGeometry_Begin(IntPtr colHdl, IntPtr lyrHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstanceGeometryIter_MoveNext(IntPtr colHdl, IntPtr ligItrHdl);

        /// <summary>
        /// The iterator handle stays zero until the first MoveNext, so reading Current before then
        /// queries the native side with a zero iterator.
        /// </summary>
        internal LayoutObjInstanceGeometryIterator(LayoutObjInstanceGeometryCollection owner) : base(IntPtr.Zero)
        {
            mOwner = owner;
            mInitialized = false;
            EDBExceptionThrowingClass.HandleErrors();
        }

        ~LayoutObjInstanceGeometryIterator()
        {
            // Deletes whichever native iterator handle is current when the wrapper is collected.
            LayoutObjInstanceGeometryIterator.EDBLayoutObjInstanceGeometryIter_Delete(this.EDBHandle);
        }

        public LayoutObjInstanceGeometry Current
        {
            get
            {
                // Every read makes a native call and builds a new wrapper, so two reads of Current
                // return distinct objects.
                IntPtr geomHdl = LayoutObjInstanceGeometryIterator.EDBLayoutObjInstanceGeometryIter_GetGeometry(mOwner.EDBHandle, this.EDBHandle);
                return EDBExceptionThrowingClass.HandleErrors(LayoutObjInstanceGeometry.Create(mOwner.mOwner, geomHdl, mOwner.mLayer));
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return EDBExceptionThrowingClass.HandleErrors((this.Current));
            }
        }

        public bool MoveNext()
        {
            if (!mInitialized)
            {
                // The first call positions at the collection's start for the stored layer; every
                // later call replaces the handle with the one the native MoveNext returns.
                this.EDBHandle = EDBLayoutObjInstanceGeometry_Begin(mOwner.EDBHandle, mOwner.mLayer);
                mInitialized = true;
            }
            else
            {
                this.EDBHandle = EDBLayoutObjInstanceGeometryIter_MoveNext(mOwner.EDBHandle, this.EDBHandle);
            }
            // Ends the loop when Create yields null or the geometry reports IsNull; an
            // unrecognised type code also yields null and so stops enumeration.
            return EDBExceptionThrowingClass.HandleErrors(Current != null && !Current.IsNull());
        }
        public void Reset()
        {
            // Restarting means calling GetEnumerator again on the collection.
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }

    }//class LayoutObjInstanceGeometryIterator

}//namespace Melmedex.Prireza.Edb.LayoutInstance
