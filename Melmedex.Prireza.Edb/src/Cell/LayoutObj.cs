/*
 * Declares the abstract base for layout objects and the native entry points its shared wrappers
 * call. Each entry point takes the object's handle together with the LayoutObjType that a subclass
 * reports from GetObjType.
 */
using System;
using System.Runtime.InteropServices;

using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell
{
    public abstract partial class LayoutObj : ObjBase
    {
        /// <summary>
        /// Each subclass returns its own type code here, and every native call in this class passes
        /// that code alongside the handle.
        /// </summary>
        public abstract LayoutObjType GetObjType();

        #region Native Methods
        #region Query
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutObj_GetLayout(IntPtr lohdl, LayoutObjType lotype);

        /// <summary>
        /// The one-byte return marshalling matches a one-byte native bool. type is both read and
        /// written, and the text reaches managed code through the callback rather than as a return
        /// value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutObj_GetProductProperty(
            IntPtr lohdl, LayoutObjType lotype, ProductId prodId, int attrIdx,
            ref int type, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        /// <summary>
        /// prop and defval are marshalled as ANSI strings; pt carries the 0, 1 or 2 type code
        /// chosen by the typed wrappers.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutObj_SetProductProperty(
            IntPtr lohdl, LayoutObjType lotype, ProductId prodId, int attrIdx,
            int pt, [MarshalAs(UnmanagedType.LPStr)] string prop, [MarshalAs(UnmanagedType.LPStr)] string defval);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutObj_GetProductPropertyIds(
            IntPtr pstkdef, LayoutObjType lotype, ProductId productId,
            SetLongVectorReturnValue lvecRetFunc);

        #endregion

        #region Delete
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void
            EDBLayoutObj_Delete(IntPtr lohdl, LayoutObjType lotype);
        #endregion

        #region Helper
        /// <summary>
        /// These three work on raw iterator handles; the nested enumerable and enumerator types use
        /// them to delete, advance and copy iterators.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDBLayoutObj_IteratorDelete(IntPtr itr, LayoutObjType type);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr EDBLayoutObj_IteratorGetNext(IntPtr itr, LayoutObjType type);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr EDBLayoutObj_IteratorClone(IntPtr itr, LayoutObjType type);
        #endregion
        #endregion

        #region Constructor
        internal LayoutObj(IntPtr handle) : base(handle) { }
        #endregion
    }
}
