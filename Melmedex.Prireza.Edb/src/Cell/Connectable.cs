/*
 * Wraps native connectable layout objects from the EDBCWrapper library behind a managed class.
 * Each method passes the object's native handle to a native call and turns the result into a
 * managed wrapper or value, with results of most wrapping methods passed through HandleErrors. The
 * static Create factory asks the native side for the object's type and picks the matching concrete
 * wrapper; FindById locates an object by its unique id, optionally limited to one type, and then
 * goes through that factory. The group, component and net of an object can be read, and the group
 * and net can be set.
 */
using Melmedex.Prireza.Edb.Cell.Primitive;
using Melmedex.Prireza.Edb.Cell.Terminal;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;


namespace Melmedex.Prireza.Edb.Cell
{
    public class Connectable : LayoutObj
    {
        private const System.Reflection.BindingFlags anyAccess = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly object[] zeroIntPtrConstructorArgument = new object[] { System.IntPtr.Zero };


        #region API Prototypes

        /// <summary>
        /// Each import takes a raw native handle and returns either a value or another raw handle;
        /// the wrapper methods below turn those handles into managed objects.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern LayoutObjType EDBConnObj_GetType(System.IntPtr lohdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr EDBConnObj_FindByEDBUId(System.IntPtr layout, UInt64 id);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr EDBConnObj_FindByEDBUIdByObjType(System.IntPtr layout, LayoutObjType type, UInt64 id);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt64 EDBConnObj_GetEDBUId(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern UInt64 EDBConnObj_GetInvalidId();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr EDBConnObj_GetNet(System.IntPtr hdl);

        /// <summary>
        /// UnmanagedType.U1 marshals the native return as a one-byte boolean.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBConnObj_SetNet(IntPtr hdl, IntPtr net);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr EDBConnObj_GetComponent(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern System.IntPtr EDBConnObj_GetGroup(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBConnObj_SetGroup(IntPtr hdl, IntPtr grp);

        #endregion

        internal Connectable(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// The base class reports InvalidLayoutObj; concrete subclasses override this with their
        /// own type.
        /// </summary>
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.InvalidLayoutObj;
        }

        /// <summary>
        /// Reads the native type of the handle and dispatches to that type's own Create, so a
        /// handle whose type is, say, Terminal comes back as a Terminal wrapper rather than a bare
        /// Connectable.
        /// </summary>
        internal static LayoutObj Create(System.IntPtr handle)
        {
            switch (EDBConnObj_GetType(handle))
            {
                case LayoutObjType.Primitive: return Primitive.Primitive.Create(handle).HandleErrors();
                case LayoutObjType.PadstackInstance: return PadstackInstance.Create(handle).HandleErrors();
                case LayoutObjType.Terminal: return Melmedex.Prireza.Edb.Cell.Terminal.Terminal.Create(handle).HandleErrors();
                case LayoutObjType.TerminalInstance: return Melmedex.Prireza.Edb.Cell.Terminal.TerminalInstance.Create(handle).HandleErrors();
                case LayoutObjType.CellInstance: return Melmedex.Prireza.Edb.Cell.Hierarchy.CellInstance.Create(handle).HandleErrors();
                case LayoutObjType.Group: return Melmedex.Prireza.Edb.Cell.Hierarchy.Group.Create(handle).HandleErrors();
                case LayoutObjType.PinGroup:return Melmedex.Prireza.Edb.Cell.Hierarchy.PinGroup.Create(handle).HandleErrors();
                case LayoutObjType.VoltageRegulator:return VoltageRegulator.Create(handle).HandleErrors();
               
                // Types without a case reach this branch, which calls the shared HandleErrors and
                // returns null if that call returns.
                default:
                    EDBExceptionThrowingClass.HandleErrors();
                    return null;
            }
        }

        /// <summary>
        /// The cast requires that the object Create builds is a Connectable; a null from the
        /// default branch passes through the cast as null.
        /// </summary>
        public static Connectable FindById(Layout layout, UInt64 uniqueId)
        {
            return ((Connectable)Create(EDBConnObj_FindByEDBUId(layout.EDBHandle, uniqueId))).HandleErrors();
        }

        /// <summary>
        /// Same as the overload above, but the native lookup also takes the expected object type.
        /// </summary>
        public static Connectable FindById(Layout layout, LayoutObjType type, UInt64 uniqueId)
        {
            return ((Connectable)Create(EDBConnObj_FindByEDBUIdByObjType(layout.EDBHandle, type, uniqueId))).HandleErrors();
        }

        public UInt64 GetId()
        {
            return EDBConnObj_GetEDBUId(this.EDBHandle).HandleErrors();
        }

        /// <summary>
        /// The flag, not the cached value, records whether the native invalid id has been fetched,
        /// so the native call runs on the first read only.
        /// </summary>
        static bool invalidIdSet = false;
        static UInt64 invalidId = 0;
        public static UInt64 InvalidId 
        {
            get
            {
                if (!invalidIdSet)
                {
                    invalidId = EDBConnObj_GetInvalidId();
                    invalidIdSet = true;
                }
                return invalidId;
            }
        }

        /// <summary>
        /// The group handle goes through Group.Create, whereas the component and net handles below
        /// are wrapped by calling their constructors directly.
        /// </summary>
        public Melmedex.Prireza.Edb.Cell.Hierarchy.Group GetGroup()
        {
            return Melmedex.Prireza.Edb.Cell.Hierarchy.Group.Create(EDBConnObj_GetGroup(this.EDBHandle)).HandleErrors();
        }

        public Melmedex.Prireza.Edb.Cell.Hierarchy.Component GetComponent()
        {
            return new Component(EDBConnObj_GetComponent(this.EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Passes the group's handle to the native setter and returns its success flag.
        /// </summary>
        public bool SetGroup(Group group)
        {
            return EDBConnObj_SetGroup(this.EDBHandle, group.EDBHandle).HandleErrors();
        }

        public Net GetNet()
        {
            return new Net(EDBConnObj_GetNet(this.EDBHandle)).HandleErrors();
        }

        public bool SetNet(Net net)
        {
            return EDBConnObj_SetNet(this.EDBHandle, net.EDBHandle).HandleErrors();
        }
    }
   
}
