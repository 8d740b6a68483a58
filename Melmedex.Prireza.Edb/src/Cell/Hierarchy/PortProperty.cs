/*
 * Wraps a native port property object from the EDBCWrapper library, exposing its reference height,
 * the automatic reference size flag and its two-part reference size. Each public method passes the
 * stored EDBHandle to one P/Invoke entry point and returns the native result through HandleErrors.
 * Setters call ThrowIfRO first. They then choose a plain double entry point or a Value handle
 * entry point, depending on whether the given Value holds a double. The native object's lifetime
 * follows IsOwner: objects made by the public constructor or by Clone are marked as owners, and
 * their finalizer deletes the native object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Utility;
using static Melmedex.Prireza.Edb.Utility.EDBExceptionThrowingClass;

namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    ///<inheritdoc cref="IPortProperty"/>
    public class PortProperty : ObjBase, IPortPropertyReadOnly
    {
        #region DLLImports
        /// <summary>
        /// Creates a new native object and returns its handle; the public constructor calls it and
        /// takes ownership of that handle.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPortProperty_New();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBPortProperty_Delete(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBPortProperty_GetReferenceHeight(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPortProperty_GetReferenceHeightValue(IntPtr hdl);

        /// <summary>
        /// Bool returns are marshaled as a single byte (U1), not as the default four-byte Win32
        /// BOOL, so the managed value matches a one-byte native bool.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_SetReferenceHeight(IntPtr hdl, double value);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_SetReferenceHeightValue(IntPtr hdl, IntPtr value);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_GetReferenceSizeAuto(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_SetReferenceSizeAuto(IntPtr hdl, bool value);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_GetReferenceSize(IntPtr hdl, out double x, out double y);

        /// <summary>
        /// Returns both sizes as raw native handles, which GetReferenceSizeValue wraps in Value
        /// objects.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_GetReferenceSizeValue(IntPtr hdl, out IntPtr x, out IntPtr y);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_SetReferenceSize(IntPtr hdl, double x, double y);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_SetReferenceSizeValue(IntPtr hdl, IntPtr x, IntPtr y);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBPortProperty_GetReferenceSizeY(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPortProperty_SetReferenceSizeY(IntPtr hdl, double value);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPortProperty_Clone(IntPtr hdl);


        #endregion
        /// <summary>
        /// Wraps an existing native handle without setting IsOwner, so the finalizer deletes the
        /// native object only if a caller marks the wrapper as owner, as Clone does.
        /// </summary>
        internal PortProperty(IntPtr hdl) : base(hdl)
        {
        }

        ///<inheritdoc cref="IPortProperty()"/>
        public PortProperty() : base(EDBPortProperty_New())
        {
            // Marking ownership here lets the finalizer release the native object that
            // EDBPortProperty_New created.
            IsOwner = true;
            HandleErrors((IList<Object>)null);
        }

        ~PortProperty()
        {
            // Only owned handles are deleted; a wrapper built through the internal constructor
            // without IsOwner leaves the native object alone.
            if (IsOwner)
            {
                EDBPortProperty_Delete(EDBHandle);
            }
        }

        ///<inheritdoc cref="IPortProperty.GetReferenceHeight"/>
        public double GetReferenceHeight()
        {
            return HandleErrors(EDBPortProperty_GetReferenceHeight(EDBHandle));
        }

        ///<inheritdoc cref="IPortProperty.GetReferenceHeightValue"/>
        public Value GetReferenceHeightValue()
        {
            // The returned native handle is wrapped in a new Value before it passes through
            // HandleErrors.
            return HandleErrors(new Value(EDBPortProperty_GetReferenceHeightValue(EDBHandle)));
        }

        ///<inheritdoc cref="IPortProperty.SetReferenceHeight"/>
        public bool SetReferenceHeight(Value value)
        {
            ThrowIfRO();
            // A Value holding a double is sent as a plain number. Any other Value is sent by its
            // native handle, and the Value itself is handed to HandleErrors in a list.
            if (value.IsDouble())
            {
                return HandleErrors(EDBPortProperty_SetReferenceHeight(EDBHandle, value.ToDouble()));
            }
            return HandleErrors(EDBPortProperty_SetReferenceHeightValue(EDBHandle, value.GetValueHandle()), new List<object> { value });
        }

        ///<inheritdoc cref="IPortProperty.GetReferenceSizeAuto"/>
        public bool GetReferenceSizeAuto()
        {
            return HandleErrors(EDBPortProperty_GetReferenceSizeAuto(EDBHandle));
        }

        ///<inheritdoc cref="IPortProperty.SetReferenceSizeAuto"/>
        public bool SetReferenceSizeAuto(bool value)
        {
            ThrowIfRO();
            return HandleErrors(EDBPortProperty_SetReferenceSizeAuto(EDBHandle, value));
        }

        ///<inheritdoc cref="IPortProperty.GetReferenceSize"/>
        public bool GetReferenceSize(out double x, out double y)
        {
            return HandleErrors(EDBPortProperty_GetReferenceSize(EDBHandle, out x, out y));
        }

        ///<inheritdoc cref="IPortProperty.GetReferenceSizeValue"/>
        public bool GetReferenceSizeValue(out Value x, out Value y)
        {
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            bool ret = EDBPortProperty_GetReferenceSizeValue(EDBHandle, out var xVal, out var yVal);
            // C# requires both out parameters to be assigned on every return path, so they are
            // wrapped right after the native call, whatever ret holds.
            x = new Value(xVal);
            y = new Value(yVal);
            return HandleErrors(ret);
        }

        ///<inheritdoc cref="IPortProperty.SetReferenceSize"/>
        public bool SetReferenceSize(Value x, Value y)
        {
            ThrowIfRO();
            // Both coordinates must be doubles for the numeric path. For example, x = 2.0 with y
            // holding a non-double Value sends both through their Value handles, and both Values
            // go to HandleErrors.
            if (x.IsDouble() && y.IsDouble())
            {
                return HandleErrors(EDBPortProperty_SetReferenceSize(EDBHandle, (double)x, (double)y));
            }
            return HandleErrors(EDBPortProperty_SetReferenceSizeValue(EDBHandle, x.GetValueHandle(), y.GetValueHandle()), new List<object> { x, y });
        }

        ///<inheritdoc cref="IPortProperty.Clone"/>
        public PortProperty Clone()
        {
            // The copy gets its own native handle and is marked as owner, so its finalizer deletes
            // the copy independently of this object.
            return HandleErrors(new PortProperty(EDBPortProperty_Clone(EDBHandle)) { IsOwner = true });
        }
    }
}
