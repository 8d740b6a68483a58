using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.Edb.Definition;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell
{
    namespace Hierarchy
    {
        /// <summary>
        /// Class representing single component instance in Edb
        /// </summary>
        public class Component : Group
        {
            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBComponent_Create(IntPtr lyt, [MarshalAs(UnmanagedType.LPStr)] string name, [MarshalAs(UnmanagedType.LPStr)] string componentDefName);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBComponent_FindByName(IntPtr lyt, [MarshalAs(UnmanagedType.LPStr)] string n);

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            private static extern int EDBComponent_GetNumberOfPins( IntPtr hdl );

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBComponent_SetComponentType(IntPtr hdl, ComponentType componentType);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern int EDBComponent_GetComponentType(IntPtr hdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern IntPtr EDBComponent_GetComponentProperty(IntPtr compHdl);

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            private static extern bool EDBComponent_SetComponentProperty(IntPtr compHdl, IntPtr propHdl);

            [DllImport( "EDBCWrapper", CallingConvention = CallingConvention.Cdecl )]
            private static extern IntPtr EDBComponent_GetRLCComponentProperty( IntPtr compHdl );

            [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
            private static extern void EDBComponent_FindByDef(IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)] string n, SetLongVectorReturnValue strRetFunc);

            internal Component( IntPtr hdl ) : base( hdl )
            {
                HandleErrors();
            }

            /// <summary>
            /// Creates a component from a compomnent definition
            /// </summary>
            /// <param name="layout">The owning layout for the new component</param>
            /// <param name="name">Name for the new component. Cannot be a blank string</param>
            /// <param name="componentDefName">Name of the component definition to base the new component on</param>
            /// <returns>The new component instance</returns>
            public static Component Create(Layout layout, string name, string componentDefName)
            {
                // The native handle is wrapped before checking, so a failed create still yields a
                // Component; HandleErrors decides whether that surfaces as an error.
                return HandleErrors(new Component(EDBComponent_Create(layout.EDBHandle, name, componentDefName)));
            }

            public static Component FindByName(Layout layout, string name)
            {
                // A name with no match still produces a wrapper around whatever handle the native
                // lookup returns; errors are reported only through HandleErrors.
                return HandleErrors(new Component(EDBComponent_FindByName(layout.EDBHandle, name)));
            }

            public static IList<Component> FindByComponentDef( Layout layout, string name )
            {
                // Matches arrive through a native callback as 64-bit integers, one per component
                // handle, rather than as a return value.
                System.Collections.Generic.List<Component> retval = new System.Collections.Generic.List<Component>();
                NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
                // The delegate is kept in a local that stays in use until the native call returns,
                // so it is not collected while native code may still invoke it.
                SetLongVectorReturnValue setter = new SetLongVectorReturnValue(capturer.SetLongVector);
                EDBComponent_FindByDef(layout.EDBHandle, name, setter);
                // Each captured value is a raw handle; order follows the native callback order and
                // an unknown definition name gives an empty list.
                foreach (long ptr in capturer.LongVectorAsObjectList)
                {
                    retval.Add(new Component(new IntPtr(ptr)));
                }

                // Errors are checked once after all wrappers are built, so a failure mid-way still
                // returns whatever was collected.
                return HandleErrors(retval);
            }

            /// <summary>
            /// Gets the number of pins in the component.
            /// </summary>
            public int GetNumberOfPins()
            {
                return HandleErrors(EDBComponent_GetNumberOfPins( EDBHandle ));
            }

            /// <summary>
            /// Sets the component type, useful for creating things like resistors.
            /// </summary>
            /// <param name="componentType">The type of the components</param>
            /// <returns>True if the component type is successfully set, otherwise false.</returns>
            public bool SetComponentType( ComponentType componentType )
            {
                return HandleErrors(EDBComponent_SetComponentType(EDBHandle, componentType));
            }

            /// <summary>
            /// Gets the type of the component.
            /// </summary>
            /// <returns>The type of the component.</returns>
            public ComponentType GetComponentType()
            {
                // The native int is cast straight to the enum, so an unrecognised code becomes an
                // undefined enum value rather than an exception.
                return HandleErrors( (ComponentType)EDBComponent_GetComponentType( EDBHandle ) );
            }

            /// <summary>
            /// Gets the component property.
            /// </summary>
            /// <returns></returns>
            public IComponentPropertyReadOnly GetComponentProperty()
            {
                // The property is returned through a read-only view, so callers must build a
                // ComponentProperty and call SetComponentProperty to change it.
                return HandleErrors(ObjBase.RO(ComponentProperty.Create(EDBComponent_GetComponentProperty(EDBHandle))));
            }

            /// <summary>
            /// Sets the component property.
            /// </summary>
            /// <param name="prop">Component property</param>
            /// <returns>True for success. Otherwise false</returns>
            public bool SetComponentProperty( ComponentProperty prop )
            {
                // The property is passed as a dependency so it stays reachable until the native
                // call has used its handle.
                return HandleErrors(EDBComponent_SetComponentProperty(EDBHandle, prop.EDBHandle), new List<object> { prop });
            }
        }
    }
}
