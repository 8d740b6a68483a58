/*
 * Wraps a native layout object instance handle and exposes its layers, per-layer geometries,
 * context strings, layout instance context, referenced layout object and bounding box through
 * P/Invoke calls into EDBCWrapper. Every public method calls a native function with the handle
 * held in EDBHandle. It turns the raw reply (a captured vector of handle values, an ASCII string,
 * a returned handle or out doubles) into managed wrapper objects and passes the result through
 * EDBExceptionThrowingClass.HandleErrors before returning it. The finalizer frees the native
 * instance only when the wrapper was created as its owner.
 */
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.SimSetupData.Data;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.LayoutInstance
{
    /// <summary>
    /// Layout Obj instance containing a refernce to the layout object
    /// and a transform
    /// </summary>
    public class LayoutObjInstance : ObjBase
    {
        #region PINVOKE EXTERNAL API

        /// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutObjInstance_Delete(IntPtr loihdl);

        /// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper",
                CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutObjInstance_GetLayers(IntPtr lioHdl,
          CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

		/// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper",
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutObjInstance_GetGeometry(IntPtr loiHdl, IntPtr lyr, bool getpos, bool applyNeg,
          CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue geoms);

		/// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper",
                CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstance_GetLayoutInstanceGeometry(IntPtr loiHdl, IntPtr lyr);

		/// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper",
                CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstance_GetLayoutObj(IntPtr loihdl);

		/// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper",
                CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutObjInstance_GetContext(IntPtr loihdl,
            CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        /// <summary>
		/// PINVOKE API implemented in EDBCWrapper library
		/// </summary>
        [DllImport("EDBCWrapper",
                CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObjInstance_GetLayoutInstanceContext(IntPtr loiHdl);

        /// <summary>
        /// Gets the bounding box of the layout object instance
        /// local reports (Local = true) the BBOX in the local coordinate space of layout instance
        /// global reports (Local = false) the BBOX in the global coordinate space of layout instance
        /// </summary>
        [DllImport("EDBCWrapper",
                CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutObjInstance_GetBBox(IntPtr loihdl, bool local, ref double llx, ref double lly, ref double urx, ref double ury);
        #endregion

        /// <summary>
        /// The isOwner flag decides whether the finalizer deletes the native instance;
        /// LayoutObjInstanceIterator.MoveNext always creates its wrappers with isOwner true.
        /// </summary>
        internal LayoutObjInstance(IntPtr hdl, bool isOwner) : base(hdl)
        {
            IsOwner = isOwner;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Runs on the garbage collector's finalizer thread; wrappers built with isOwner false
        /// never delete the native object, so its lifetime is governed by whoever created it.
        /// </summary>
        ~LayoutObjInstance()
        {
            if (IsOwner)
            {
                EDBLayoutObjInstance_Delete(this.EDBHandle);
            }
        }
        /// <summary>
        /// PUBLIC API METHODS
        /// </summary>
        public IEnumerable<ILayerReadOnly> GetLayers()
        {
            List<ILayerReadOnly> layers = new List<ILayerReadOnly>();
            // The native side hands back the layer list through a callback rather than a return
            // value, and the capturer stores it as a vector of longs.
            NonNullReturnValueCapturer retCap = new NonNullReturnValueCapturer();
            // Binds the capturer's SetLongVector as the callback that
            // EDBLayoutObjInstance_GetLayers invokes to deliver the vector.
            CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue retFunc = new CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue(retCap.SetLongVector);
            LayoutObjInstance.EDBLayoutObjInstance_GetLayers(this.EDBHandle, retFunc);
            foreach (long lyrVal in retCap.LongVectorAsObjectList)
            {
                // Each long is reinterpreted as a native layer pointer; in a 32-bit process, new
                // IntPtr(long) throws OverflowException for a value outside the int range.
                IntPtr lyrHdl = new IntPtr(lyrVal);
                layers.Add(Cell.Layer.Create(lyrHdl));
            }
            return EDBExceptionThrowingClass.HandleErrors(layers);
        }

        public IEnumerable<LayoutObjInstanceGeometry> GetGeometries(ILayerReadOnly layer)
        {
            // A null layer is sent as IntPtr.Zero. The same layer handle and this instance's
            // handle are stored in the collection so that every geometry it yields can later query
            // material and color for this instance on this layer.
            IntPtr col = LayoutObjInstance.EDBLayoutObjInstance_GetLayoutInstanceGeometry(this.EDBHandle, layer == null ? IntPtr.Zero : layer.EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstanceGeometryCollection(this.EDBHandle, col, layer == null ? IntPtr.Zero : layer.EDBHandle));
        }

        public IList<string> GetContext()
        {
            NonNullReturnValueCapturer retCap = new NonNullReturnValueCapturer();
            // On success the native side writes an XML string through the ASCII setter, and
            // XMLStringToNonNullList turns it into a list; when the call returns false, an empty
            // list is returned instead.
            if (LayoutObjInstance.EDBLayoutObjInstance_GetContext(this.EDBHandle, retCap.AsciiStringSetter()))
            {
                return EDBExceptionThrowingClass.HandleErrors(ObjBase.XMLStringToNonNullList(retCap.StringReturnValue));
            }
            return EDBExceptionThrowingClass.HandleErrors(new List<string>());
        }
        public LayoutInstanceContext GetLayoutInstanceContext()
        {
            // The context wrapper is created with its owner flag set to true.
            IntPtr lic = LayoutObjInstance.EDBLayoutObjInstance_GetLayoutInstanceContext(this.EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(new LayoutInstanceContext(lic, true));
        }

        public LayoutObj GetLayoutObj()
        {
            IntPtr loHdl = LayoutObjInstance.EDBLayoutObjInstance_GetLayoutObj(this.EDBHandle);
            // Connectable.Create builds the managed wrapper for the returned layout object handle.
            return EDBExceptionThrowingClass.HandleErrors(Connectable.Create(loHdl));
        }

        public Tuple<PointData, PointData> GetBBox(bool local = false)
        {
            // The seeds put lower-left above upper-right, so if the native call leaves them
            // untouched the result is the inverted box (1,1)-(0,0), whose lower-left corner lies
            // beyond its upper-right corner.
            double llx = 1, lly = 1, urx = 0, ury = 0;
            EDBLayoutObjInstance_GetBBox(EDBHandle, local, ref llx, ref lly, ref urx, ref ury);
            PointData lowerLeft = new PointData(llx, lly);
            PointData upperRight = new PointData(urx, ury);
            return EDBExceptionThrowingClass.HandleErrors(new Tuple<PointData, PointData>(lowerLeft, upperRight));
        }

        public PointData GetCenter(bool local = false)
        {
            double llx = 1, lly = 1, urx = 0, ury = 0;
            // The center is the midpoint of the box corners; for example, (0,0)-(4,2) gives (2,1),
            // and untouched seeds give (0.5,0.5).
            LayoutObjInstance.EDBLayoutObjInstance_GetBBox(this.EDBHandle, local, ref llx, ref lly, ref urx, ref ury);
            return EDBExceptionThrowingClass.HandleErrors(new PointData((llx + urx) / 2, (lly + ury) / 2));
        }

    }//class LayoutObjInstance
}//namespace Melmedex.Prireza.Edb.LayoutInstance
