/*
 * Wraps a native solder ball property object from the EDBCWrapper library: its shape, placement,
 * two diameters, height and material name, and whether a solder ball is used. Each public method
 * passes the stored EDBHandle to one P/Invoke entry point and returns the result through
 * HandleErrors, and setters first call ThrowIfRO. Numeric setters take Value arguments. They use
 * the plain double entry point when every argument holds a double and the handle-based entry point
 * otherwise. The native object is deleted in the finalizer only when IsOwner is set, which the
 * public constructor and Clone both do.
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
    ///<inheritdoc cref="ISolderBallPropertyReadOnly"/>
    public class SolderBallProperty : ObjBase, ISolderBallPropertyReadOnly
    {
        #region DllImports
        /// <summary>
        /// Returns the handle of a new native object, which the public constructor takes ownership
        /// of.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBSolderBallProperty_New();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBSolderBallProperty_Delete(IntPtr hdl);

        /// <summary>
        /// Shape comes back as a raw int that GetShape casts to SolderballShape; a C# cast of an
        /// int to an enum never throws, even for a number outside the named members.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBSolderBallProperty_GetShape(IntPtr hdl);

        /// <summary>
        /// This bool return is marshaled as a one-byte value, like the other setters.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_SetShape(IntPtr hdl, SolderballShape shape);

        /// <summary>
        /// Placement likewise comes back as an int and is cast to SolderballPlacement. The setter
        /// passes the enum directly, which marshals as its underlying integer type.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBSolderBallProperty_GetPlacement(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_SetPlacement(IntPtr hdl, SolderballPlacement placement);

        /// <summary>
        /// Both diameters are written through out doubles alongside the one-byte bool result.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_GetDiameter(IntPtr hdl, out double diameter1, out double diameter2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_SetDiameter(IntPtr hdl, double diameter1, double diameter2);

        /// <summary>
        /// The two diameters come back as raw native handles, which GetDiameterValue wraps in Value
        /// objects.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_GetDiameterValue(IntPtr hdl, out IntPtr dia1, out IntPtr dia2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_SetDiameterValue(IntPtr hdl, IntPtr dia1, IntPtr dia2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBSolderBallProperty_GetHeight(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_SetHeight(IntPtr hdl, double value);

        /// <summary>
        /// Returns a native handle that GetHeightValue wraps in a new Value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBSolderBallProperty_GetHeightValue(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_SetHeightValue(IntPtr hdl, IntPtr value);

        /// <summary>
        /// The name is not returned directly: native code calls the supplied delegate with the
        /// ASCII string, and the capturer that built the delegate stores it.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_GetMaterialName(IntPtr hdl, MarshalUtil.SetAsciiStringReturnValue parameterfunc);

        /// <summary>
        /// LPStr marshals the managed string as a null-terminated ANSI string for the native
        /// setter.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_SetMaterialName(IntPtr hdl, [MarshalAs(UnmanagedType.LPStr)] string value);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_UsesSolderball(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBSolderBallProperty_RemoveParameterization(IntPtr hdl);

        /// <summary>
        /// Returns the handle of a new native copy, which Clone wraps and marks as owned.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBSolderBallProperty_Clone(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBSolderBallProperty_Equal(IntPtr hdl1, IntPtr hdl2);


        #endregion
        /// <summary>
        /// Wraps an existing native handle without setting IsOwner, so this wrapper deletes nothing
        /// in its finalizer unless a caller marks it as owner.
        /// </summary>
        internal SolderBallProperty(IntPtr hdl) : base(hdl)
        {
        }

        ///<inheritdoc cref="ISolderBallProperty()"/>
        public SolderBallProperty() : base(EDBSolderBallProperty_New())
        {
            // Ownership lets the finalizer delete the native object that EDBSolderBallProperty_New
            // created.
            IsOwner = true;
            HandleErrors((IList<Object>)null);
        }

        ~SolderBallProperty()
        {
            // Only owned handles are freed, so a wrapper around a handle it does not own never
            // deletes that native object.
            if (IsOwner)
            {
                EDBSolderBallProperty_Delete(EDBHandle);
            }
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.GetShape"/>
        public SolderballShape GetShape()
        {
            return HandleErrors((SolderballShape)EDBSolderBallProperty_GetShape(EDBHandle));
        }

        ///<inheritdoc cref="ISolderBallProperty.SetShape"/>
        public bool SetShape(SolderballShape value)
        {
            ThrowIfRO();
            return HandleErrors(EDBSolderBallProperty_SetShape(EDBHandle, value));
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.GetPlacement"/>
        public SolderballPlacement GetPlacement()
        {
            return HandleErrors((SolderballPlacement)EDBSolderBallProperty_GetPlacement(EDBHandle));
        }

        ///<inheritdoc cref="ISolderBallProperty.SetPlacement"/>
        public bool SetPlacement(SolderballPlacement value)
        {
            ThrowIfRO();
            return HandleErrors(EDBSolderBallProperty_SetPlacement(EDBHandle, value));
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.GetDiameter"/>
        public bool GetDiameter(out double diameter1, out double diameter2)
        {
            // Both out values are filled by the native call itself; the bool it returns is passed
            // on through HandleErrors.
            return HandleErrors(EDBSolderBallProperty_GetDiameter(EDBHandle, out diameter1, out diameter2));
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.GetDiameterValue"/>
        public bool GetDiameterValue(out Value diameter1, out Value diameter2)
        {
            // C# requires both out parameters to be assigned before returning, so they are wrapped
            // right after the native call, whatever ret holds.
            bool ret = EDBSolderBallProperty_GetDiameterValue(EDBHandle, out var dia1, out var dia2);
            diameter1 = new Value(dia1);
            diameter2 = new Value(dia2);
            return HandleErrors(ret);
        }

        ///<inheritdoc cref="ISolderBallProperty.SetDiameter"/>
        public bool SetDiameter(Value diameter1, Value diameter2)
        {
            ThrowIfRO();
            // For example, diameter1 = 0.3 and diameter2 = 0.25, both doubles, go through the
            // numeric entry point. If either holds anything else, both are sent as handles, and
            // both Values go to HandleErrors in a list.
            if (diameter1.IsDouble() && diameter2.IsDouble())
            {
                return HandleErrors(EDBSolderBallProperty_SetDiameter(EDBHandle, (double)diameter1, (double)diameter2));
            }
            return HandleErrors(EDBSolderBallProperty_SetDiameterValue(EDBHandle, diameter1.GetValueHandle(), diameter2.GetValueHandle()), new List<object> { diameter1, diameter2 });
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.GetHeight"/>
        public double GetHeight()
        {
            return HandleErrors(EDBSolderBallProperty_GetHeight(EDBHandle));
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.GetHeightValue"/>
        public Value GetHeightValue()
        {
            return HandleErrors(new Value(EDBSolderBallProperty_GetHeightValue(EDBHandle)));
        }

        ///<inheritdoc cref="ISolderBallProperty.SetHeight"/>
        public bool SetHeight(Value value)
        {
            ThrowIfRO();
            if (value.IsDouble())
            {
                // The explicit (double) conversion is used only after IsDouble has confirmed that
                // the Value holds a double; other Values go through their handle below.
                return HandleErrors(EDBSolderBallProperty_SetHeight(EDBHandle, (double)value));
            }
            return HandleErrors(EDBSolderBallProperty_SetHeightValue(EDBHandle, value.GetValueHandle()), new List<object> { value });
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.GetMaterialName"/>
        public string GetMaterialName()
        {
            // The capturer supplies the delegate that receives the ASCII name, then exposes the
            // received text as StringReturnValue.
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
            EDBSolderBallProperty_GetMaterialName(EDBHandle, capturer.AsciiStringSetter());
            return HandleErrors(capturer.StringReturnValue);
        }

        ///<inheritdoc cref="ISolderBallProperty.SetMaterialName"/>
        public bool SetMaterialName(string value)
        {
            ThrowIfRO();
            // The string goes to the native setter as an ANSI string, and the native bool result
            // is returned through HandleErrors.
            return HandleErrors(EDBSolderBallProperty_SetMaterialName(EDBHandle, value));
        }

        ///<inheritdoc cref="ISolderBallPropertyReadOnly.UsesSolderball"/>
        public bool UsesSolderball()
        {
            return HandleErrors(EDBSolderBallProperty_UsesSolderball(EDBHandle));
        }

        private void RemoveParameterization()
        {
            // Like the public setters, it calls ThrowIfRO before changing the native object. The
            // native call returns void, so there is no result to pass through HandleErrors.
            ThrowIfRO();
            EDBSolderBallProperty_RemoveParameterization(EDBHandle);
        }

        ///<inheritdoc cref="ISolderBallProperty.Clone"/>
        public SolderBallProperty Clone()
        {
            // The copy owns its own native handle, so its finalizer deletes it independently of
            // the object it was cloned from.
            return HandleErrors(new SolderBallProperty(EDBSolderBallProperty_Clone(EDBHandle)) { IsOwner = true });
        }
    }
}
