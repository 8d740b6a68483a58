/*
 * Wraps a native group of layout objects. A group is created or looked up by name in a layout,
 * members are added, removed or enumerated as Connectable objects, and Ungroup forwards a
 * recursive flag to the native call. The internal handle factory asks the native side what kind of
 * group a handle holds and builds the matching subclass, while the public Create and FindByName
 * build a plain Group. Native results are returned through EDBExceptionThrowingClass.HandleErrors.
 */
namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Melmedex.Prireza.Edb.Utility;

    public class Group : HierarchyObj
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBGroup_Create(nint lyt, [MarshalAs(UnmanagedType.LPStr)] string n);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBGroup_FindByName(nint lyt, [MarshalAs(UnmanagedType.LPStr)] string n);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBGroup_AddMember(nint grp, nint grpmem);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBGroup_RemoveMember(nint grp, nint grpmem);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBGroup_Ungroup(nint grp, bool recursive);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] private static extern nint EDBGroup_BeginMember(nint grp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBGroup_IsComponent(nint grp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBGroup_IsViaGroup(nint grp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)] [return: MarshalAs(UnmanagedType.U1)] private static extern bool EDBGroup_IsStructure3D(nint grp);
        /// <summary>
        /// Unlike CellInstance's constructor, this one calls HandleErrors right after the base
        /// class stores the handle, so construction itself passes through it.
        /// </summary>
        internal Group(nint hdl) : base(hdl) { EDBExceptionThrowingClass.HandleErrors(); }

        /// <summary>
        /// The tests run in a fixed order: component, then via group, then 3D structure. The first
        /// native test that answers true picks the subclass, and a handle matching none becomes a
        /// plain Group. Reordering the tests would change the type chosen for a handle that passes
        /// more than one.
        /// </summary>
        internal static Group Create(nint handle)
        {
            if(EDBGroup_IsComponent(handle))
            {
                return EDBExceptionThrowingClass.HandleErrors(new Component(handle));
            }
            else if(EDBGroup_IsViaGroup(handle))
            {
                return EDBExceptionThrowingClass.HandleErrors(new ViaGroup(handle));
            }
            else if(EDBGroup_IsStructure3D(handle))
            {
                return EDBExceptionThrowingClass.HandleErrors(new Structure3D(handle));
            }
            return EDBExceptionThrowingClass.HandleErrors(new Group(handle));
        }
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.Group;
        }
        /// <summary>
        /// Create and FindByName both construct Group directly rather than going through the handle
        /// factory above, so they never return a Component, ViaGroup or Structure3D.
        /// </summary>
        public static Group Create(Layout layout, string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(new Group(EDBGroup_Create(layout.EDBHandle, name)));
        }
        public static Group FindByName(Layout layout, string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(new Group(EDBGroup_FindByName(layout.EDBHandle, name)));
        }
        /// <summary>
        /// Member changes pass the connectable's handle, so a null connectable fails before the
        /// native call is made.
        /// </summary>
        public bool AddMember(Connectable connectable)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBGroup_AddMember(EDBHandle, connectable.EDBHandle));
        }
        public bool RemoveMember(Connectable connectable)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBGroup_RemoveMember(EDBHandle, connectable.EDBHandle));
        }
        public bool Ungroup(bool recursive)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBGroup_Ungroup(EDBHandle, recursive));
        }
        /// <summary>
        /// Each read starts a new native iteration and yields members as Connectable.
        /// InvalidLayoutObj is passed as the type rather than a specific one.
        /// </summary>
        public IEnumerable<Connectable> LayoutObjs
        {
            get
            {
                return EDBExceptionThrowingClass.HandleErrors(LayoutObj.GetEnumerator<Connectable>(EDBGroup_BeginMember(EDBHandle), LayoutObjType.InvalidLayoutObj));
            }
        }
    }
}
