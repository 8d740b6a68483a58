namespace Melmedex.Prireza.Edb.Cell
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Melmedex.Prireza.CoreDotNet.Util;
    using Melmedex.Prireza.Edb.Utility;

    /// <summary>
    ///     Represents a set of nets that share some property.
    /// </summary>
    public class NetClass : LayoutObj
    {
        internal NetClass(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        ///     Destructor of NetClass class.
        /// </summary>
        ~NetClass()
        {
            // The native handle is released only when UseEDBCppImpl is set; otherwise this
            // finalizer does nothing with it.
            if (UseEDBCppImpl)
            {
                // Finalizers run on the finalizer thread in no set order, so the native cleanup
                // must not rely on other managed objects still being alive.
                EDBNetClass_Cleanup(EDBHandle);
            }
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDBNetClass_Cleanup(IntPtr netclshdl);

        /// <summary>
        ///     Create a NetClass class from unmanaged handle processing.
        /// </summary>
        /// <param name="handle">Handle to NetClass in unmanaged space.</param>
        /// <returns>NetClass class.</returns>
        internal static LayoutObj Create(IntPtr handle)
        {
            return new NetClass(handle);
        }
        
        /// <summary>
        ///     Returns the type of this object described by the LayoutObjType enumeration.
        /// </summary>
        /// <returns></returns>
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.NetClass;
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBNetClass_Create(IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)] string name);
        /// <summary>
        ///     Creates a net class within a layout.
        /// </summary>
        /// <param name="layout">The layout in which to create the net class.</param>
        /// <param name="name">The new instance's name. The name is validated, and if it is invalid, the
        ///     creation will fail.</param>
        /// <returns></returns>
        public static NetClass Create(Layout layout, string name)
        {
            // A NetClass wrapper is always built, even when native creation returns no handle;
            // HandleErrors decides whether a failure is reported, so callers should not treat a
            // non-null result as proof the class exists.
            return new NetClass(EDBNetClass_Create(layout.EDBHandle, name      )).HandleErrors();
        }


        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBNetClass_FindByName(IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)] string name);
        /// <summary>
        ///     Finds a pre-existing net class within a layout, by looking up its name.
        /// </summary>
        /// <param name="layout">The layout in which to search for the net class.</param>
        /// <param name="name">The name of the net class.</param>
        /// <returns></returns>
        public static NetClass FindByName(Layout layout, string name)
        {
            // The lookup result is wrapped before any check, so a missing name reaches
            // HandleErrors as a wrapper around whatever handle the native call returned.
            return new NetClass(EDBNetClass_FindByName(layout.EDBHandle, name)).HandleErrors();
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_GetName(IntPtr netclshdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue name);
        /// <summary>
        ///     Returns the net class's name.
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // The capturer receives the string through a native callback; the boolean result of
            // the native call is ignored, and the captured value alone goes to HandleErrors.
            NonNullReturnValueCapturer name_cap = new NonNullReturnValueCapturer();
            EDBNetClass_GetName(EDBHandle, name_cap.AsciiStringSetter());
            return name_cap.StringReturnValue.HandleErrors();
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_SetName(IntPtr netclshdl, [MarshalAs(UnmanagedType.LPStr)] string name);
        /// <summary>
        ///     Set a new name for the net class.
        /// </summary>
        /// <param name="name">The new name. The name is validated, and if it is invalid, the request will be ignored
        ///     and <c>false</c> will be returned.</param>
        /// <returns></returns>
        public bool SetName(string name)
        {
            // An invalid name leaves the class unchanged and returns false rather than throwing.
            return EDBNetClass_SetName(EDBHandle, name).HandleErrors();
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_GetDescription(IntPtr netclshdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue desc);
        /// <summary>
        ///     Returns the net class's user-text description field.
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            // Same capture pattern as GetName: only the captured string is checked, not the native
            // success flag.
            NonNullReturnValueCapturer desc_cap = new NonNullReturnValueCapturer();
            EDBNetClass_GetDescription(EDBHandle, desc_cap.AsciiStringSetter());
            return desc_cap.StringReturnValue.HandleErrors();
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_SetDescription(IntPtr netclshdl, [MarshalAs(UnmanagedType.LPStr)] string desc);

        /// <summary>
        ///     Sets the net class's user-text description field.
        /// </summary>
        /// <param name="description"></param>
        /// <returns></returns>
        public bool SetDescription(string description)
        {
            return EDBNetClass_SetDescription(EDBHandle, description).HandleErrors();
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return:MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_IsPowerGround(IntPtr nethdl);

        /// <summary>
        ///     Returns <c>true</c> if the net class is a power/ground net class, otherwise <c>false</c>.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsPowerGround()
        {
            // The native parameter is named as a net handle, but the net class handle is what is
            // passed.
            return EDBNetClass_IsPowerGround(EDBHandle).HandleErrors();
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBNetClass_Begin(IntPtr netclshdl);
        /// <summary>
        /// All membership imports marshal the native result as a one-byte bool (U1), so the native
        /// side must return a single byte, not a four-byte int.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_AddNet(IntPtr netclshdl, IntPtr net);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_RemoveNet(IntPtr netclshdl, IntPtr net);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_ContainsNet(IntPtr netclshdl, IntPtr net);
        /// <summary>
        ///     Returns true if the specified net is a member of this net class.
        /// </summary>
        /// <param name="net">The net to test.</param>
        /// <returns></returns>
        public virtual bool ContainsNet(Net net)
        {
            // Dereferences net.EDBHandle, so a null net throws before any native call.
            return EDBNetClass_ContainsNet(EDBHandle, net.EDBHandle).HandleErrors();
        }

        /// <summary>
        ///     Adds a net as a member of this net class.
        /// </summary>
        /// <param name="net">The net to add.</param>
        /// <returns>If the specified net is already in the net class or belongs to another netclass,
        ///     then it returns <c>false</c>. Otherwise <c>true</c> for successfully added.</returns>
        public virtual bool AddNet(Net net)
        {
            // Returns false both for a net already in this class and for one in another class, so
            // a net belongs to at most one class and must be removed from its old class first.
            return EDBNetClass_AddNet(EDBHandle, net.EDBHandle).HandleErrors();
        }

        /// <summary>
        ///     Removes a member net from the net class.
        /// </summary>
        /// <param name="net">The net to remove.</param>
        /// <returns></returns>
        public virtual bool RemoveNet(Net net)
        {
            // Like AddNet, this dereferences the net's handle and reports the native result
            // unchanged.
            return EDBNetClass_RemoveNet(EDBHandle, net.EDBHandle).HandleErrors();
        }

        /// <summary>
        ///     Each of the nets that are members of the net class.
        /// </summary>
        public virtual IEnumerable<Net> Nets
        {
            // A fresh native iterator is started on every read of the property, so each
            // enumeration reflects membership at that moment.
            get { return GetEnumerator<Net>(EDBNetClass_Begin(EDBHandle), LayoutObjType.Net).HandleErrors(); }
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return:MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNetClass_IsSameAs(IntPtr hNetClass, IntPtr hOtherNetClass);

        /// <summary>
        /// Compares the underlying native objects, so two distinct wrappers around the same handle
        /// can be the same class.
        /// </summary>
        public bool IsSameAs(NetClass otherNetClass)
        {
            return EDBNetClass_IsSameAs(this.EDBHandle, otherNetClass.EDBHandle).HandleErrors();
        }
    }
}
