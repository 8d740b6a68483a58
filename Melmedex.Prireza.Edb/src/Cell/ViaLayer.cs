/*
 * Wraps a native via layer handle from the EDBCWrapper library as a StackupLayer. A via layer is
 * either wrapped from an existing handle or created natively from its name, upper and lower
 * reference layer names and material. SetRefLayer rejects read-only objects before passing both
 * handles to the native call. GetRefLayerName receives the name through a callback into a capturer
 * object.
 */
using System;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.CoreDotNet.Util;

namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Information about Via layer
    /// </summary>
    public class ViaLayer : StackupLayer, IViaLayerReadOnly
    {

        /// <summary>
        /// Wraps a handle obtained elsewhere; ownership is claimed only when the C++ implementation
        /// flag is set.
        /// </summary>
        internal ViaLayer(IntPtr hdl) : base(hdl)
        {
            if (ObjBase.UseEDBCppImpl)
            {
                IsOwner = true;
            }
        }

        #region Constructors

        /// <summary>
        /// Create a via layer from a name and an lpctstr material name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="upperRefLyrName"></param>
        /// <param name="lowerRefLyrName"></param>
        /// <param name="material"></param>
        public ViaLayer(string name, string upperRefLyrName, string lowerRefLyrName, string material)
                    : base(EDBViaLayer_Create(name, upperRefLyrName, lowerRefLyrName, material))
        {
            // The handle was just created by EDBViaLayer_Create, so this wrapper always marks
            // itself as its owner.
            IsOwner = true;
            // Runs after the base constructor has stored the native result, so any error raised
            // during native creation surfaces here.
            EDBExceptionThrowingClass.HandleErrors();
        }

        #endregion

        #region VIA LAYER Functions

        /// <summary>
        /// Set ref layer
        /// </summary>
        /// <param name="refLyr"></param>
        /// <param name="isUpperRef"></param>
        /// <returns></returns>
        public bool SetRefLayer(StackupLayer refLyr, bool isUpperRef)
        {
            // The read-only check runs first, so a read-only layer throws before the native state
            // is touched.
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBViaLayer_SetRefLayer(EDBHandle, refLyr.EDBHandle, isUpperRef));
        }

        /// <summary>
        /// Get ref layer name
        /// </summary>
        /// <param name="upperRef"></param>
        /// <returns></returns>
        public string GetRefLayerName(bool upperRef)
        {
            NonNullReturnValueCapturer stringCapturer = new NonNullReturnValueCapturer();
            // The native call writes the name into the capturer through the setter callback and
            // returns false on failure.
            if (EDBViaLayer_GetRefLayerName(EDBHandle, upperRef, stringCapturer.AsciiStringSetter()))
            {
                return EDBExceptionThrowingClass.HandleErrors(stringCapturer.StringReturnValue);
            }
            // If the native lookup fails, an empty string is returned instead of the capturer's
            // value.
            return EDBExceptionThrowingClass.HandleErrors("");
        }

        #endregion

        #region EDB API INTERFACE CALLS

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBViaLayer_Create(
            [MarshalAs(UnmanagedType.LPStr)] string name,
            [MarshalAs(UnmanagedType.LPStr)] string upperRefLyrName,
            [MarshalAs(UnmanagedType.LPStr)] string lowerRefLyrName,
            [MarshalAs(UnmanagedType.LPStr)] string mat);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBViaLayer_SetRefLayer(IntPtr lyr, IntPtr refLyr, bool isUpper);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBViaLayer_GetRefLayerName(IntPtr lyr, bool upper, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        #endregion
    }
}
