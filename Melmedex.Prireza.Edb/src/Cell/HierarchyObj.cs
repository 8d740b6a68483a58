using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell
{
    namespace Hierarchy
    {
        /// <summary>
        /// Common placement data for hierarchy members: transform, name, definition, layer,
        /// location and parameter overrides.
        /// </summary>
        public abstract class HierarchyObj : Connectable
        {
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_GetTransformValue(IntPtr hohdl, out IntPtr s, out IntPtr r, [MarshalAs(UnmanagedType.I1)] out bool mir, out IntPtr x, out IntPtr y);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_GetTransform(IntPtr hohdl, ref double s, ref double r, [MarshalAs(UnmanagedType.I1)] ref bool mir, ref double x, ref double y);

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_SetTransformValue( IntPtr hohdl, IntPtr s, IntPtr r, bool mir, IntPtr x, IntPtr y );

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_SetTransform( IntPtr hohdl, double s, double r, bool mir, double x, double y );

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_GetName(IntPtr hohdl, MarshalUtil.SetAsciiStringReturnValue name);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_SetName(IntPtr hohdl, [MarshalAs(UnmanagedType.LPStr)] string name);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBHierarchyObj_GetComponent(IntPtr hohdl );

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_SetComponent( IntPtr hohdl, IntPtr comp );

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern ComponentType EDBHierarchyObj_GetCompType( IntPtr hohdl );

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_SetCompType(IntPtr hohdl, ComponentType type);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBHierarchyObj_GetPlacementLayer(IntPtr hohdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_SetPlacementLayer( IntPtr hohdl, IntPtr lyr );

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            private static extern bool EDBHierarchyObj_GetLocation( IntPtr hohdl, out double x, out double y );

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            private static extern bool EDBHierarchyObj_SetLocation( IntPtr hohdl, double x, double y );

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBHierarchyObj_GetParameterOverride(IntPtr hohdl, [MarshalAs(UnmanagedType.LPStr)] string paramname);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBHierarchyObj_SetParameterOverride(IntPtr hohdl, [MarshalAs(UnmanagedType.LPStr)] string paramname, IntPtr vhdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBHierarchyObj_GetModel(IntPtr hohdl);

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBTerm_GetSolveIndependentPreference( IntPtr hTerm );

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBTerm_PutSolveIndependentPreference( IntPtr hTerm, bool ind );


            internal HierarchyObj( IntPtr hdl ) : base( hdl ) { }

            /// <summary>
            /// Returns <see cref="Transform"/> representing transformation information
            /// </summary>
            /// <returns st="Transform"/>
            public Transform GetTransform()
            {
                // Defaults mean identity: scale 1, no rotation, no mirror, zero offset; they
                // remain if the native call leaves them untouched.
                double s = 1.0;
                double r = 0.0;
                double x = 0.0;
                double y = 0.0;
                bool mir = false;
                // The boolean result is ignored; failure is reported only through HandleErrors
                // below.
                EDBHierarchyObj_GetTransform(EDBHandle, ref s, ref r, ref mir, ref x, ref y);
                Value scale = new Value( s );
                Value rotation = new Value( r );
                Value xOff = new Value( x );
                Value yOff = new Value( y );
                // The four values are listed as dependencies so they stay reachable while the
                // transform is checked.
                List<Object> deps = new List<Object>();
                deps.Add( scale );
                deps.Add( rotation );
                deps.Add( xOff );
                deps.Add( yOff );
                Transform retval = new Transform(scale, rotation, mir, xOff, yOff);
                HandleErrors(retval, deps);
                return retval;
            }
            /// <summary>
            /// Returns <see cref="Transform"/> representing transformation information
            /// </summary>
            /// <returns st="Transform"/>
            public Transform GetTransformValue()
            {
                bool mir = false;
                IntPtr s; IntPtr r; IntPtr x; IntPtr y;
                // Unlike GetTransform, this fetches value handles, so expressions are preserved
                // rather than flattened to numbers.
                EDBHierarchyObj_GetTransformValue( EDBHandle, out s, out r, out mir, out x, out y ); 
                return HandleErrors( new Transform( new Value( s ), new Value( r ), mir, new Value( x ), new Value( y ) ) );
            }

            /// <summary>
            /// Sets <see cref="Transform"/>
            /// </summary>
            /// <returns st="Transform">ture for success and false for failure.</returns>
            public bool SetTransform(Transform transform)
            {
                // Any non-numeric part, such as a variable expression, sends the whole transform
                // down the value-handle path.
                if (!transform.IsDouble())
                { 
                    // Handles are resolved against the owning cell's variable server so variable
                    // names in the transform can be bound.
                    VariableServer ser = this.GetLayout().GetCell().GetVariableServer();
                    // The transform is kept as a dependency so its value handles stay valid during
                    // the native call.
                    return HandleErrors(EDBHierarchyObj_SetTransformValue(EDBHandle, transform.Scale.GetValueHandle(ser), transform.Rotation.GetValueHandle(ser), transform.Mirror, transform.XOffset.GetValueHandle(ser), transform.YOffset.GetValueHandle(ser)), new List<object> { transform });
                }
                // All parts are plain numbers here, so each casts to double without loss.
                return HandleErrors(EDBHierarchyObj_SetTransform(EDBHandle, (double)transform.Scale, (double)transform.Rotation, transform.Mirror, (double)transform.XOffset, (double)transform.YOffset));
            }

            /// <summary>
            /// Gets the name of the hierarchy object.
            /// </summary>
            /// <returns>The name of the hierarchy object.</returns>
            public string GetName()
            {
                NonNullReturnValueCapturer nvr = new NonNullReturnValueCapturer();
                // The name arrives through a callback as ASCII; the capturer holds it until read.
                EDBHierarchyObj_GetName(EDBHandle, nvr.AsciiStringSetter());
                return HandleErrors(nvr.StringReturnValue);
            }

            /// <summary>
            /// Sets the name of the hierarchy object.
            /// </summary>
            /// <param name="name">Name of the hierarchy object</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetName(string name)
            {
                return HandleErrors(EDBHierarchyObj_SetName(EDBHandle, name));
            }

            /// <summary>
            /// Gets the component definition of this hierarchy object.
            /// </summary>
            /// <returns>The component definition of the hierarchy object.</returns>
            public ComponentDef GetComponentDef()
            {
                // Wraps the definition handle without checking for null; an object without a
                // definition is reported only via HandleErrors.
                return HandleErrors(new ComponentDef( EDBHierarchyObj_GetComponent( EDBHandle ) ));
            }

            /// <summary>
            /// Gets the placement layer of the hierarchy object.
            /// </summary>
            /// <returns>The placement layer of the hierarchy object</returns>
            public ILayerReadOnly GetPlacementLayer()
            {
                return HandleErrors(Layer.Create(EDBHierarchyObj_GetPlacementLayer(EDBHandle)));
            }

            /// <summary>
            /// Sets the placement layer of the hierarchy object.
            /// </summary>
            /// <param name="lyr">Placement layer</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetPlacementLayer(ILayerReadOnly lyr)
            {
                // The layer is passed as a dependency so its handle stays valid while the native
                // call uses it.
                return HandleErrors(EDBHierarchyObj_SetPlacementLayer( EDBHandle, lyr.EDBHandle ), new List<object> { lyr });
            }

            /// <summary>
            /// Gets the hierarchy object's location. This method is valid only for 3D placement.
            /// </summary>
            /// <param name="x">Location X</param>
            /// <param name="y">Location Y</param>
            /// <returns>true for success and false for failure.</returns>
            public bool GetLocation( out double x, out double y )
            {
                // The out values are whatever the native side wrote; treat them as meaningful only
                // when the result is true.
                return HandleErrors(EDBHierarchyObj_GetLocation( EDBHandle, out x, out y ));
            }

            /// <summary>
            /// Sets the hierarchy object's location. This method is valid only for 3D placement.
            /// </summary>
            /// <param name="x">Location X</param>
            /// <param name="y">Location Y</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetLocation( double x, double y )
            {
                return HandleErrors(EDBHierarchyObj_SetLocation( EDBHandle, x, y ));
            }

            /// <summary>
            /// Gets the Solve Independent value associated with this object.
            /// </summary>
            /// <returns>Solve Independent value</returns>
            public bool GetSolveIndependentPreference()
            {
                // These call terminal functions on this object's handle; the shown code adds no
                // check that the handle fits.
                return HandleErrors(EDBTerm_GetSolveIndependentPreference( EDBHandle ));
            }

            /// <summary>
            /// Sets the Solve Independent value associated with this object.
            /// </summary>
            /// <param name="ind">Solve Independent Value</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetSolveIndependentPreference( bool ind )
            {
                return HandleErrors(EDBTerm_PutSolveIndependentPreference( EDBHandle, ind ));
            }


            /// <summary>
            /// Gets the parameter override for the specified paramname.
            /// </summary>
            /// <returns>The parameter override value.</returns>
            public Value GetParameterOverride(string paramname)
            {
                return HandleErrors(new Value( EDBHierarchyObj_GetParameterOverride(EDBHandle, paramname)));
            }

            /// <summary>
            /// Sets the parameter override for specified paramname.
            /// </summary>
            /// <param name="paramname">Parameter name</param>
            /// <param name="val">Parameter value</param>
            /// <returns>true for success and false for failure.</returns>
            public bool SetParameterOverride(string paramname, Value val)
            {
                // Overrides are always resolved against the layout's cell variables, so the object
                // must belong to a layout.
                VariableServer ser = this.GetLayout().GetCell().GetVariableServer();
                IntPtr hdl = val.GetValueHandle(ser);
                // The value is passed as a dependency so its native handle outlives the call.
                return HandleErrors(EDBHierarchyObj_SetParameterOverride(EDBHandle, paramname, hdl), new List<object> { val });
            }
        }
    }
}
