/*
 * Wraps a native layout instance context handle and reads its layout, bounding box,
 * top-or-black-box state, elevation, 3D placement flag and transformations. Each getter calls the
 * native wrapper and passes its result through the error check. Returned handles are wrapped in
 * new Layout, Transform3D or LayoutInstanceContext objects. Ownership is recorded per wrapper, and
 * only owning wrappers delete the native context when finalized.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.LayoutInstance
{
    public class LayoutInstanceContext : ObjBase
    {
        #region DLL IMPORT

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutInstanceContext_Delete(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutInstanceContext_GetLayout(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutInstanceContext_GetName(System.IntPtr hdl, MarshalUtil.SetAsciiStringReturnValue name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutInstanceContext_GetBBox(System.IntPtr hdl, bool local, out double llx, out double lly, out double urx, out double ury);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutInstanceContext_IsTopOrBlackBox(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutInstanceContext_GetTopOrBlackBox(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutInstanceContext_GetPlacementElevation(System.IntPtr hdl, out double el);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutInstanceContext_Is3DPlacement(System.IntPtr hdl, bool local);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutInstanceContext_GetTransformation(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutInstanceContext_GetTransformationBetweenContexts(IntPtr hdl, IntPtr other, out IntPtr trans);

        #endregion

        /// <summary>
        /// isOwner decides whether the finalizer deletes the native context; wrappers over contexts
        /// that another object owns must pass false.
        /// </summary>
        internal LayoutInstanceContext(IntPtr hdl, bool isOwner) : base(hdl)
        {
            IsOwner = isOwner;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Deletes the native context only for owning wrappers, so a non-owning wrapper leaves the
        /// context to its owner.
        /// </summary>
        ~LayoutInstanceContext()
        {
            if (IsOwner)
            {
                EDBLayoutInstanceContext_Delete(EDBHandle); 
            }
        }
        public Layout GetLayout()
        {
            // Each call wraps the returned handle in a new Layout.
            return EDBExceptionThrowingClass.HandleErrors(new Layout(EDBLayoutInstanceContext_GetLayout(EDBHandle)));
        }

        /// <param name="local">Is the bounding box of the context only (not the contained prims)</param>
        public Tuple<PointData, PointData> GetBBox(bool local)
        {
            double llx, lly, urx, ury;
            // The native call fills the four corners, and the tuple puts the lower-left point
            // first; for example, llx=0, lly=0, urx=5, ury=3 returns (0, 0) and (5, 3).
            EDBLayoutInstanceContext_GetBBox(EDBHandle, local, out llx, out lly, out urx, out ury);
            EDBExceptionThrowingClass.HandleErrors();
            return new Tuple<PointData, PointData>(new PointData(llx, lly), new PointData(urx, ury));
        }

        public bool IsTopOrBlackBox()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayoutInstanceContext_IsTopOrBlackBox(EDBHandle));
        }

        public LayoutInstanceContext GetTopOrBlackBox()
        {
            // The new context is created as owner, so its finalizer deletes the native context
            // returned here.
            return EDBExceptionThrowingClass.HandleErrors(new LayoutInstanceContext(EDBLayoutInstanceContext_GetTopOrBlackBox(EDBHandle), true));
        }

        public double GetPlacementElevation()
        {
            double el;
            // The elevation comes back through the out parameter and is then passed through the
            // error check.
            EDBLayoutInstanceContext_GetPlacementElevation(EDBHandle, out el);
            return EDBExceptionThrowingClass.HandleErrors(el);
        }

        public bool Is3DPlacement(bool local)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBLayoutInstanceContext_Is3DPlacement(EDBHandle, local));
        }

        public Transform3D GetTransformation()
        {
            // Each call wraps the returned handle in a new Transform3D.
            return EDBExceptionThrowingClass.HandleErrors(new Transform3D(EDBLayoutInstanceContext_GetTransformation(EDBHandle)));
        }

        public bool GetTransformationBetweenContexts(LayoutInstanceContext other, out Transform3D trans)
        {
            IntPtr _trans;
            // other must not be null, since its handle is read; trans is wrapped from the out
            // handle whether or not the native call returns true, so the returned flag must be
            // tested before trans is used.
            bool returnVal = EDBLayoutInstanceContext_GetTransformationBetweenContexts(EDBHandle, other.EDBHandle, out _trans);
            trans = new Transform3D(_trans);
            return EDBExceptionThrowingClass.HandleErrors(returnVal);
        }
    }
}
