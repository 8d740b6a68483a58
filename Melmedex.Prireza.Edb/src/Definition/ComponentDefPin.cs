/*
 * Wraps a native pin that belongs to a component definition. Create and FindByName pass a
 * ComponentDef's handle to the native library and wrap the returned pin handle. Each instance
 * method forwards this pin's EDBHandle to one native call and passes the result through
 * HandleErrors.
 */
using System;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.CoreDotNet.Util;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
namespace Melmedex.Prireza.Edb.Definition
{
    public class ComponentDefPin : ObjBase
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDefPin_Create(IntPtr hComp, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDefPin_FindByName(IntPtr hComp, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDefPin_GetName(IntPtr hCompPin, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDefPin_SetName(IntPtr hCompPin, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBComponentDefPin_GetComponentDef(IntPtr hCompPin);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBComponentDefPin_GetNumber(IntPtr hCompPin);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBComponentDefPin_Cleanup(IntPtr hCompPin);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBComponentDefPin_IsSameAs(IntPtr hComponentDefPin, IntPtr hOtherComponentDefPin);

        /// <summary>
        /// Internal, so pins are obtained through Create, FindByName or ComponentDef's pin
        /// enumeration rather than built by outside callers.
        /// </summary>
        internal ComponentDefPin(IntPtr hdl)
            : base(hdl)
        {
        }

        /// <summary>
        /// Native cleanup runs only when UseEDBCppImpl is set, and at a time the garbage collector
        /// chooses.
        /// </summary>
        ~ComponentDefPin()
        {
            if (UseEDBCppImpl)
            {
                EDBComponentDefPin_Cleanup(EDBHandle);
            }
        }

        public static ComponentDefPin Create(ComponentDef cmp, string name)
        {
            // The cmp argument is dereferenced for its handle, so a null definition throws before
            // any native call.
            return new ComponentDefPin(EDBComponentDefPin_Create(cmp.EDBHandle, name)).HandleErrors();
        }

        public static ComponentDefPin FindByName(ComponentDef cmp, string name)
        {
            return new ComponentDefPin(EDBComponentDefPin_FindByName(cmp.EDBHandle, name)).HandleErrors();
        }

        public string GetName()
        {
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            // The native boolean result is ignored, and the name is read only from the capturer.
            EDBComponentDefPin_GetName(EDBHandle, capturer.AsciiStringSetter());
            return capturer.StringReturnValue.HandleErrors();
        }

        public bool SetName(string name)
        {
            return EDBComponentDefPin_SetName(EDBHandle, name).HandleErrors();
        }

        public ComponentDef GetComponentDef()
        {
            // Each call builds a new ComponentDef wrapper, so two calls give distinct managed
            // objects; use IsSameAs to compare the native definitions they refer to.
            return new ComponentDef(EDBComponentDefPin_GetComponentDef(EDBHandle)).HandleErrors();
        }

        public int GetNumber()
        {
            // The native integer is passed through HandleErrors unchanged as the pin number.
            return EDBComponentDefPin_GetNumber(EDBHandle).HandleErrors();
        }

        public bool IsSameAs(ComponentDefPin otherComponentDefPin)
        {
            return EDBComponentDefPin_IsSameAs(EDBHandle, otherComponentDefPin.EDBHandle).HandleErrors();
        }
    }
}
