using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell
{
    namespace Hierarchy
    {
        /// <summary>
        /// Structure that reflects die property such as flip chip and die type parameters 
        /// on a RLC component type with package partes such as R, L, C, RL, RC, LC, and RLC.
        /// </summary>
        public class DieProperty : ObjBase, IDiePropertyReadOnly
        {
            /// <summary>
            /// Native allocation; only instances built by the public constructor or Clone own their
            /// handle and free it.
            /// </summary>
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBDieProperty_New();

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern void EDBDieProperty_Delete(IntPtr hdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern int EDBDieProperty_GetType(IntPtr hdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBDieProperty_SetType(IntPtr hdl, DieType type);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern int EDBDieProperty_GetOrientation(IntPtr hdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBDieProperty_SetOrientation(IntPtr hdl, DieOrientation orientation);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern Double EDBDieProperty_GetHeight(IntPtr hdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBDieProperty_SetHeight(IntPtr hdl, Double value);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBDieProperty_GetHeightValue(IntPtr hdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBDieProperty_SetHeightValue(IntPtr hdl, IntPtr vhdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBDieProperty_Clone(IntPtr hdl);

            /// <summary>
            /// Wraps a handle owned elsewhere; IsOwner stays unset so the finalizer never deletes
            /// it.
            /// </summary>
            internal DieProperty( IntPtr hdl ) : base( hdl ) { }

            /// <summary>
            /// Constructor
            /// </summary>
            public DieProperty() : base( EDBDieProperty_New() )
            {
                // Ownership must be set before anything can fail, so the finalizer frees the
                // freshly allocated native object.
                IsOwner = true;
                HandleErrors();
            }

            /// <summary>
            /// Destructor
            /// </summary>
            ~DieProperty()
            {
                // Runs on the finalizer thread; borrowed handles are skipped to avoid freeing
                // memory another object owns.
                if (IsOwner) EDBDieProperty_Delete(EDBHandle);
            }

            /// <summary>
            /// Returns Die type of this property.
            /// </summary>
            /// <returns>Enumerator specifying the die type.</returns>
            public DieType GetType()
            {
                // Hides object.GetType; calls through an object-typed reference still get the
                // runtime type, not the die type.
                return HandleErrors((DieType)EDBDieProperty_GetType(EDBHandle));
            }

            /// <summary>
            /// Set Die type of this property
            /// </summary>
            /// <param name="value">Die type</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetType(DieType value)
            {
                // Setters refuse to run on read-only views, checked before touching native state.
                ThrowIfRO();
                return HandleErrors(EDBDieProperty_SetType(EDBHandle, value), new List<object> { value });
            }


            /// <summary>
            /// Returns Die orientation of this property.
            /// </summary>
            /// <returns>Enumerator specifying front or back.</returns>
            public DieOrientation GetOrientation()
            {
                return HandleErrors((DieOrientation)EDBDieProperty_GetOrientation(EDBHandle));
            }

            /// <summary>
            /// Set Die orientation of this property
            /// </summary>
            /// <param name="value">Die orientation</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetOrientation(DieOrientation value)
            {
                ThrowIfRO();
                return HandleErrors(EDBDieProperty_SetOrientation(EDBHandle, value), new List<object> { value });
            }


            /// <summary>
            /// Returns a double representing the die's height.
            /// </summary>
            /// <returns>Die's height with GetHeight</returns>
            public double GetHeight()
            {
                // Returns the height as a plain number; GetHeightValue keeps expression or unit
                // information a double cannot hold.
                return HandleErrors(EDBDieProperty_GetHeight(EDBHandle));
            }

            /// <summary>
            /// Returns a value representing the die's height.
            /// </summary>
            /// <returns>Die's height as a Value class</returns>
            public Value GetHeightValue()
            {
                return HandleErrors(new Value(EDBDieProperty_GetHeightValue(EDBHandle)));
            }

            /// <summary>
            /// Sets Die's height.
            /// </summary>
            /// <param name="value">See value class</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetHeight(Value value)
            {
                ThrowIfRO();
                // A plain number goes through the cheaper double entry point; anything else needs
                // a native value handle.
                if (value.IsDouble())
                    return HandleErrors(EDBDieProperty_SetHeight(EDBHandle, (double)value));
                else
                    return HandleErrors(EDBDieProperty_SetHeightValue(EDBHandle, value.GetValueHandle(null)), new List<object> { value });
            }


            public DieProperty Clone()
            {
                // The clone is a new native object, so the copy owns and eventually deletes it
                // independently of the source.
                return HandleErrors(new DieProperty(EDBDieProperty_Clone(EDBHandle)) { IsOwner = true });
            }
        }
    }
}
