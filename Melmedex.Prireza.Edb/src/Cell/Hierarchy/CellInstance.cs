/*
 * Wraps a native cell-instance object from the EDBCWrapper library. Members other than GetObjType
 * hand the instance's EDBHandle, or the handles of layouts, definitions and values passed in, to a
 * Cdecl P/Invoke entry point and return through EDBExceptionThrowingClass.HandleErrors. An
 * instance comes from placing a reference layout or a component definition into an owning layout,
 * from a lookup by name, or from wrapping an existing handle. The 3D transform setters and getters
 * exchange thirteen scalars in one fixed order: origin, rotation axis from, rotation axis to,
 * angle, then location.
 */
namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    using Melmedex.Prireza.Edb.Definition;
    using Melmedex.Prireza.Edb.Utility;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Melmedex.Prireza.Edb.Cell.Terminal;
    using Melmedex.Prireza.Edb.Geometry;

    public class CellInstance : HierarchyObj
    {
        /// <summary>
        /// Native entry points. Names are marshalled as single-byte LPStr strings and boolean
        /// results as one-byte U1 values, so the native side must use those representations.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBCellInst_Create(nint lyt, [MarshalAs(UnmanagedType.LPStr)] string n, nint reflyt);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBCellInst_FindByName(nint lyt, [MarshalAs(UnmanagedType.LPStr)] string n);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBCellInst_CreateWithComponent(nint lyt, [MarshalAs(UnmanagedType.LPStr)] string n, nint compdef);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBCellInst_GetReferenceLayout(nint ci);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_SetReferenceLayout(nint ci, nint reflyt);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBCellInst_GetLayerMapping(nint ci);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_SetLayerMapping(nint ci, nint lyrmap);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBCellInst_BeginTermInst(nint ci);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_SetComponentModel(nint hdl, [MarshalAs(UnmanagedType.LPStr)] string cmName);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBCellInst_GetComponentModel(nint hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_SetIs3DPlacement(nint ci, bool is3d);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_Is3DPlacement(nint ci);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_Get3DTransform(nint ci, out double anchorX, out double anchorY, out double anchorZ, out double axisFromX, out double axisFromY, out double axisFromZ, out double axisToX, out double axisToY, out double axisToZ, out double angle, out double offsetX, out double offsetY, out double offsetZ);
        /// <summary>
        /// Value-handle variants of the 3D transform, where each scalar is a native value handle
        /// rather than a plain double.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_Set3DTransformValue(IntPtr ci, IntPtr anchorX, IntPtr anchorY, IntPtr anchorZ, IntPtr axisFromX, IntPtr axisFromY, IntPtr axisFromZ, IntPtr axisToX, IntPtr axisToY, IntPtr axisToZ, IntPtr angle, IntPtr offsetX, IntPtr offsetY, IntPtr offsetZ);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBCellInst_Get3DTransformValue(IntPtr ci, out IntPtr anchorX, out IntPtr anchorY, out IntPtr anchorZ, out IntPtr axisFromX, out IntPtr axisFromY, out IntPtr axisFromZ, out IntPtr axisToX, out IntPtr axisToY, out IntPtr axisToZ, out IntPtr angle, out IntPtr offsetX, out IntPtr offsetY, out IntPtr offsetZ);

        /// <summary>
        /// Only stores the handle through the base class. The factory methods below add the
        /// HandleErrors step.
        /// </summary>
        internal CellInstance(nint hdl) : base(hdl) { }
        /// <summary>
        /// Wraps a handle that already exists and creates no new native object.
        /// </summary>
        internal static CellInstance Create(nint handle)
        {
            return EDBExceptionThrowingClass.HandleErrors(new CellInstance(handle));
        }
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.CellInstance;
        }
        /// <summary>
        /// Both layouts must be non-null, since their EDBHandle is read before the native call.
        /// </summary>
        public static CellInstance Create(Layout owningLayout, string name, Layout referenceLayout)
        {
            return EDBExceptionThrowingClass.HandleErrors(new CellInstance(EDBCellInst_Create(owningLayout.EDBHandle, name, referenceLayout.EDBHandle)));
        }
        /// <summary>
        /// Same as the overload above, but the placed content is a component definition, using a
        /// separate native entry point.
        /// </summary>
        public static CellInstance Create(Layout owningLayout, string name, ComponentDef componentDef)
        {
            return EDBExceptionThrowingClass.HandleErrors(new CellInstance(EDBCellInst_CreateWithComponent(owningLayout.EDBHandle, name, componentDef.EDBHandle)));
        }
        /// <summary>
        /// Wraps whatever handle the native lookup returns. This method does no check of its own
        /// for a missing name.
        /// </summary>
        public static CellInstance FindByName(Layout owningLayout, string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(new CellInstance(EDBCellInst_FindByName(owningLayout.EDBHandle, name)));
        }
        public Layout GetReferenceLayout()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Layout(EDBCellInst_GetReferenceLayout(EDBHandle)));
        }
        public ILayerMapReadOnly GetLayerMapping()
        {
            // ObjBase.RO exposes the wrapped native layer map only through its read-only
            // interface.
            return EDBExceptionThrowingClass.HandleErrors(ObjBase.RO(new LayerMap(EDBCellInst_GetLayerMapping(EDBHandle))));
        }
        /// <summary>
        /// Only a LayerMap instance supplies a native handle here. Any other implementation of the
        /// interface, or null, is sent as handle 0. The original argument is also handed to
        /// HandleErrors in a list.
        /// </summary>
        public bool SetLayerMapping(ILayerMapReadOnly layerMap)
        {
            var lm = layerMap as LayerMap;
            return EDBExceptionThrowingClass.HandleErrors(EDBCellInst_SetLayerMapping(EDBHandle, lm == null ? 0 : lm.EDBHandle), new List<object> { layerMap });
        }
        /// <summary>
        /// Each read of this property starts a new native iteration from EDBCellInst_BeginTermInst
        /// and yields TerminalInstance objects.
        /// </summary>
        public IEnumerable<TerminalInstance> TerminalInstances
        {
            get
            {
                return EDBExceptionThrowingClass.HandleErrors(LayoutObj.GetEnumerator<TerminalInstance>(EDBCellInst_BeginTermInst(EDBHandle),
                    LayoutObjType.TerminalInstance));
            }
        }
        public bool SetComponentModel(String compModelName)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBCellInst_SetComponentModel(EDBHandle, compModelName));
        }
        public ComponentModel GetComponentModel()
        {
            return EDBExceptionThrowingClass.HandleErrors(new ComponentModel(EDBCellInst_GetComponentModel(EDBHandle), true));
        }
        /// <summary>
        /// Both 3D-placement members forward the flag, or the query, straight to the native object.
        /// </summary>
        public bool SetIs3DPlacement(bool is3d) { return EDBExceptionThrowingClass.HandleErrors(EDBCellInst_SetIs3DPlacement(EDBHandle, is3d)); }
        public bool Is3DPlacement() { return EDBExceptionThrowingClass.HandleErrors(EDBCellInst_Is3DPlacement(EDBHandle)); }
        /// <summary>
        /// Each Value becomes a native value handle in the variable server of the cell that owns
        /// this instance's layout, reached through GetLayout().GetCell(). The thirteen handles must
        /// follow the native parameter order: origin X,Y,Z, axis-from X,Y,Z, axis-to X,Y,Z, angle,
        /// location X,Y,Z.
        /// </summary>
        public bool Set3DTransformation(Point3DData localOrigin, Point3DData rotAxisFrom, Point3DData rotAxisTo, Value angle, Point3DData loc)
        {
            var vs = GetLayout().GetCell().GetVariableServer();
            return EDBExceptionThrowingClass.HandleErrors(EDBCellInst_Set3DTransformValue(EDBHandle, localOrigin.X.GetValueHandle(vs), localOrigin.Y.GetValueHandle(vs), localOrigin.Z.GetValueHandle(vs), rotAxisFrom.X.GetValueHandle(vs), rotAxisFrom.Y.GetValueHandle(vs), rotAxisFrom.Z.GetValueHandle(vs), rotAxisTo.X.GetValueHandle(vs), rotAxisTo.Y.GetValueHandle(vs), rotAxisTo.Z.GetValueHandle(vs), angle.GetValueHandle(vs), loc.X.GetValueHandle(vs), loc.Y.GetValueHandle(vs), loc.Z.GetValueHandle(vs)));
        }
        /// <summary>
        /// The out values are built from plain doubles cast to Value. For example, a native angle
        /// of 90 becomes a Value made from 90.0. The native return flag is not consulted, and the
        /// method returns what HandleErrors gives for true.
        /// </summary>
        public bool Get3DTransformation(out Point3DData localOrigin, out Point3DData rotAxisFrom, out Point3DData rotAxisTo, out Value angle, out Point3DData loc)
        {
            EDBCellInst_Get3DTransform(EDBHandle, out double lox, out double loy, out double loz, out double raxfx, out double raxfy, out double raxfz, out double raxtx, out double raxty, out double raxtz, out double ang, out double lx, out double ly, out double lz);
            localOrigin = new((Value)lox, (Value)loy, (Value)loz);
            rotAxisFrom = new((Value)raxfx, (Value)raxfy, (Value)raxfz);
            rotAxisTo = new((Value)raxtx, (Value)raxty, (Value)raxtz);
            angle = new(ang);
            loc = new((Value)lx, (Value)ly, (Value)lz);
            return EDBExceptionThrowingClass.HandleErrors(true);
        }
        /// <summary>
        /// Unlike Get3DTransformation, each out value here wraps a native value handle through new
        /// Value(nint) instead of a double. The native return flag is likewise not consulted.
        /// </summary>
        public bool Get3DTransformationValue(out Point3DData localOrigin, out Point3DData rotAxisFrom, out Point3DData rotAxisTo, out Value angle, out Point3DData loc)
        {
            EDBCellInst_Get3DTransformValue(EDBHandle, out nint lox, out nint loy, out nint loz, out nint raxfx, out nint raxfy, out nint raxfz, out nint raxtx, out nint raxty, out nint raxtz, out nint ang, out nint lx, out nint ly, out nint lz);
            localOrigin = new(new Value(lox), new Value(loy), new Value(loz));
            rotAxisFrom = new(new Value(raxfx), new Value(raxfy), new Value(raxfz));
            rotAxisTo = new(new Value(raxtx), new Value(raxty), new Value(raxtz));
            angle = new(ang);
            loc = new(new Value(lx), new Value(ly), new Value(lz));
            return EDBExceptionThrowingClass.HandleErrors(true);
        }
    }
}
