using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Class that help manage Net in EDB 
    /// </summary>
    public class Net : LayoutObj
    {

        internal Net(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Native net state is released only under the C++ implementation. This runs on the
        /// finalizer thread, so the cleanup must not touch other managed objects.
        /// </summary>
        ~Net()
        {
            if (ObjBase.UseEDBCppImpl)
            {
                EDBNet_Cleanup(EDBHandle);
            }
        }

        #region Factory functions
        /// <summary>
        /// Untyped factory used where a handle already known to be a net has to be wrapped as a
        /// plain LayoutObj.
        /// </summary>
        internal static LayoutObj Create(IntPtr handle)
        {
            return new Net(handle);
        }

		/// <summary>
		/// Get layout object type. 
		/// </summary>
		/// <returns></returns>
		public override LayoutObjType GetObjType()
        {
            return LayoutObjType.Net;
        }


        /// <summary>
        /// Factory function to create new net with a given name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Net Create(Layout layout, string name)
        {
            // Native errors are raised only after the wrapper is built, so a failed create
            // surfaces as an exception rather than as a returned object.
            return EDBExceptionThrowingClass.HandleErrors(new Net(EDBNet_Create(layout.EDBHandle, name)));
            
        }

        /// <summary>
        /// Factory function to find net by name. Return null net if not found.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Net FindByName(Layout layout, string name)
        {
            // No match yields a Net wrapping a null handle rather than a null reference, so
            // callers must test the object for being null, not the reference.
            return EDBExceptionThrowingClass.HandleErrors(new Net(EDBNet_FindByName(layout.EDBHandle, name)));
        }
        #endregion

        #region Net Properties
        /// <summary>
        /// Get name of the net
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();

            // The native return value is ignored; the name is whatever the callback delivered, and
            // the capturer keeps it non-null.
            EDBNet_GetName(EDBHandle, capturer.AsciiStringSetter());

            return EDBExceptionThrowingClass.HandleErrors(capturer.StringReturnValue);
        }

        /// <summary>
        /// Set name of the Net
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool SetName(string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBNet_SetName(EDBHandle, name));
        }


        /// <summary>
        /// Shared by the named iterators below. The native side starts a walk over items of the
        /// given type only, and each item is yielded as T, so T must match that type.
        /// </summary>
        private IEnumerable<T> GetLayoutObjEnumerator<T>(LayoutObjType iterationItemType) where T : LayoutObj
        {
            return EDBExceptionThrowingClass.HandleErrors(GetEnumerator<T>(EDBNet_BeginItem(EDBHandle, iterationItemType), iterationItemType));
        }

        /// <summary>
        /// Check if this net is power/ground net
        /// </summary>
        /// <returns></returns>
        public bool IsPowerGround()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBNet_IsPowerGround(EDBHandle));
        }

        /// <summary>
        /// Set a net hold power/ground net or signal net
        /// </summary>
        /// <param name="isPowerGround"></param>
        /// <returns></returns>
        public bool SetIsPowerGround(bool isPowerGround)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBNet_SetIsPowerGround(EDBHandle, isPowerGround));
        }
        #endregion

        #region Named Iterators

        /// <summary>
        /// Get instance of EDB Primitive layout objects present in this Net
        /// </summary>
        public IEnumerable<Primitive.Primitive> Primitives
        {
            get { return EDBExceptionThrowingClass.HandleErrors(GetLayoutObjEnumerator<Primitive.Primitive>(LayoutObjType.Primitive)); }
        }

        /// <summary>
        /// Get instance of EDB PadstackInstance layout objects present in this Net
        /// </summary>
        public IEnumerable<Primitive.PadstackInstance> PadstackInstances
        {
            get { return EDBExceptionThrowingClass.HandleErrors(GetLayoutObjEnumerator<Primitive.PadstackInstance>(LayoutObjType.PadstackInstance)); }
        }

        /// <summary>
        /// Get instance of EDB Terminal layout objects present in this Net
        /// </summary>
        public IEnumerable<Terminal.Terminal> Terminals
        {
            get { return EDBExceptionThrowingClass.HandleErrors(GetLayoutObjEnumerator<Terminal.Terminal>(LayoutObjType.Terminal)); }
        }

        /// <summary>
        /// Get instance of EDB TerminalInstance layout objects present in this Net
        /// </summary>
        public IEnumerable<Terminal.TerminalInstance> TerminalInstances
        {
            get { return EDBExceptionThrowingClass.HandleErrors(GetLayoutObjEnumerator<Terminal.TerminalInstance>(LayoutObjType.TerminalInstance)); }
        }

        /// <summary>
        /// Get net classes associated with this net
        /// </summary>
        public IEnumerable<NetClass> NetClasses
        {
            get {
                List<NetClass> rv = new List<NetClass>();
                NonNullReturnValueCapturer capturer = new NonNullReturnValueCapturer();
                ReturnValueCapturer.SetLongVectorReturnValue lvSetter = capturer.SetLongVector;
                // The native call delivers net class handles as a vector of longs. If it fails,
                // the list stays empty and an empty sequence is returned.
                if (EDBNet_GetNetClasses(EDBHandle, lvSetter))
                {
                    foreach (object ptr in capturer.LongVectorAsObjectList)
                    {
                        // Going through long keeps the full 64-bit handle value when rebuilding
                        // the IntPtr.
                        IntPtr hdl = new IntPtr((long)ptr);
                        rv.Add(new NetClass(hdl));
                    }
                }
                return EDBExceptionThrowingClass.HandleErrors(rv);
            }
        }

        /// <summary>
        /// Get ExtendedNet if this net is part of an extended net. Otherwise, Null ExtendedNet
        /// will be returned
        /// </summary>
        /// <returns></returns>
        public ExtendedNet GetExtendedNet()
        {
            // As with FindByName, a net outside any extended net yields a null ExtendedNet object,
            // not a null reference.
            return EDBExceptionThrowingClass.HandleErrors(new ExtendedNet(EDBNet_GetExtendedNet(EDBHandle)));
        }

        /// <summary>
        /// Check on whether a given net is the same net as this net
        /// </summary>
        /// <param name="otherNet"></param>
        /// <returns></returns>
        public bool IsSameAs(Net otherNet)
        {
            // Compares native identity, so two separate wrappers around the same native net count
            // as the same. otherNet must not be null.
            return EDBExceptionThrowingClass.HandleErrors(EDBNet_IsSameAs(EDBHandle, otherNet.EDBHandle));
        }

        #endregion

        #region EDB API INTERFACE CALLS

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBNet_Create(IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBNet_FindByName(IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBNet_GetName(IntPtr nethdl, MarshalUtil.SetAsciiStringReturnValue name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBNet_SetName(IntPtr nethdl, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBNet_IsPowerGround(IntPtr nethdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBNet_SetIsPowerGround(IntPtr nethdl, bool isPowerGround);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBNet_BeginItem(IntPtr nethdl, LayoutObjType type);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBNet_GetNetClasses(IntPtr nethdl, ReturnValueCapturer.SetLongVectorReturnValue lncs);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBNet_GetExtendedNet(IntPtr hNet);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBNet_Cleanup(IntPtr nethdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBNet_IsSameAs(IntPtr hNet, IntPtr hOtherNet);
        #endregion
    }
}
