namespace Melmedex.Prireza.Edb.Definition
{
    using Melmedex.Prireza.CoreDotNet.Util;
    using Melmedex.Prireza.Edb.Utility;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Managed view of a native component model, held through the native handle kept by the base
    /// class. The native object is released only when IsOwner is set.
    /// </summary>
    public class ComponentModel : ObjBase
    {
        #region DLLs
        /// <summary>
        /// Every entry point here uses the Cdecl convention, and string arguments are marshalled as
        /// ANSI (LPStr) text.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBComponentModel_FindByName(IntPtr hCompDef,
                                                       [MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBComponentModel_FindById(IntPtr hCompDef, int id);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern ComponentModelType EDBComponentModel_GetType(IntPtr hCompDef);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBComponentModel_GetName(IntPtr hCosimDef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBComponentModel_GetId(IntPtr hCosimDef);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDBComponentModel_Cleanup(IntPtr hCosimDef);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBComponentModel_IsSameAs(IntPtr hComponentModel, IntPtr hOtherComponentModel);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBComponentModel_IsEDBHandleOwner(IntPtr hComponentModel);

        #endregion

        /// <summary>
        /// Ownership is asked of the native side rather than assumed, so a handle borrowed from
        /// another object is never cleaned up here. Passing false leaves IsOwner at its base-class
        /// value.
        /// </summary>
        internal ComponentModel(IntPtr hdl, bool canOwnHandle = true) : base(hdl)
        {
            if (canOwnHandle)
            {
                // HandleErrors runs after the native call, so a failed ownership query surfaces
                // while the object is being built.
                this.IsOwner = EDBExceptionThrowingClass.HandleErrors(EDBComponentModel_IsEDBHandleOwner(hdl));
            }
        }

        /// <summary>
        /// There is no Dispose path, so the native object lives until the garbage collector
        /// finalizes this wrapper.
        /// </summary>
        ~ComponentModel()
        {
            // Only clean up the native component model when this object owns its handle.
            if (this.IsOwner && UseEDBCppImpl) 
            {
                // The cleanup also depends on UseEDBCppImpl, so an owned handle is still left
                // alone when that flag is off.
                EDBComponentModel_Cleanup(this.EDBHandle);
            }
        }

        /// <summary>
        /// Find ComponentModel by component model name.
        /// </summary>
        /// <param name="componentDef"> Specified ComponentDef. </param>
        /// <param name="name"> ComponentModel name. </param>
        /// <returns></returns>
        public static ComponentModel FindByName(ComponentDef componentDef, string name)
        {
            // A missing name is not checked here, so the wrapper is built around whatever handle
            // the native lookup returns, and HandleErrors then decides whether that is an error.
            return EDBExceptionThrowingClass.HandleErrors(new ComponentModel(EDBComponentModel_FindByName(componentDef.EDBHandle, name)));
        }

        /// <summary>
        /// Find ComponentModel by component model ID.
        /// </summary>
        /// <param name="componentDef"> Specified ComponentDef. </param>
        /// <param name="id"> ComponentModel ID. </param>
        /// <returns></returns>
        public static ComponentModel FindById(ComponentDef componentDef, int id)
        {
            return EDBExceptionThrowingClass.HandleErrors(new ComponentModel(EDBComponentModel_FindById(componentDef.EDBHandle, id)));
        }

        /// <summary>
        /// Get the ComponentModel type.
        /// </summary>
        /// <returns></returns>
        public virtual ComponentModelType GetComponentModelType()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBComponentModel_GetType(this.EDBHandle));
        }

        /// <summary>
        /// Get the component model name.
        /// </summary>
        /// <returns></returns>
        public string GetName()
        {
            // The native getter hands the text back through a callback, so the string is captured
            // into retVal rather than returned directly.
            var retVal = new NonNullReturnValueCapturer();
            // The bool result of the native call is ignored. Failure shows only through the
            // captured value and HandleErrors.
            EDBComponentModel_GetName(this.EDBHandle, retVal.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(retVal.StringReturnValue);
        }

        /// <summary>
        /// Get the component model ID.
        /// </summary>
        /// <returns></returns>
        public int GetId()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBComponentModel_GetId(EDBHandle));
        }

        /// <summary>
        /// Check if the 2 component models are the same.
        /// </summary>
        /// <param name="otherComponentModel"> The other component model to compare with. </param>
        /// <returns></returns>
        public bool IsSameAs(ComponentModel otherComponentModel)
        {
            // Both handles go to the native side, so the comparison is made there and not by
            // managed reference. A null otherComponentModel throws before the native call.
            return EDBExceptionThrowingClass.HandleErrors(EDBComponentModel_IsSameAs(EDBHandle, otherComponentModel.EDBHandle));
        }
    }
}
