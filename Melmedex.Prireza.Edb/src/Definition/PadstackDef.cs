using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{ 
    /// <summary>
    /// PadstackDef object corresponded to EDB padstack definition
    /// </summary>
    public class PadstackDef : DefinitionObj
    {
        #region Wrapper Functions
        /// <summary>
        /// All entry points use the Cdecl convention and the strings are marshalled as ANSI, so
        /// names outside that code page may not survive.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackDef_Create(IntPtr hdl, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackDef_FindByName(IntPtr hdl, [MarshalAs(UnmanagedType.LPStr)] string name);

        /// <summary>
        /// U1 marshals the native one-byte bool; the default four-byte bool would misread the
        /// result.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackDef_Delete(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackDef_GetName(
         IntPtr hdl, Melmedex.Prireza.CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackDef_SetData(IntPtr hdl, IntPtr data);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackDef_GetData(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBPadstackDef_Cleanup(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPadstackDef_IsSameAs(IntPtr hPadstackDef, IntPtr hOtherPadstackDef);
        #endregion

        internal PadstackDef(System.IntPtr hdl) : base(hdl)
        {
        }

        ~PadstackDef()
        {
            // The native cleanup runs only when UseEDBCppImpl is set, so a handle from another
            // implementation is never passed to EDBPadstackDef_Cleanup.
            if (UseEDBCppImpl)
            {
                EDBPadstackDef_Cleanup(EDBHandle);
            }
        }

        /// <summary>
        /// Return padstack def object type.
        /// </summary>
        /// <returns></returns>
        public override DefinitionObjType GetDefinitionObjType() { return DefinitionObjType.PadstackDef; }

        /// <summary>
        /// Create a padstack def object
        /// </summary>
        /// <param name="database"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static PadstackDef Create(Database database, string name)
        {
            // The handle is wrapped before errors are checked, so a failed create raises through
            // HandleErrors rather than returning a wrapper.
            return EDBExceptionThrowingClass.HandleErrors(new PadstackDef(EDBPadstackDef_Create(database.EDBHandle, name)));
        }

        /// <summary>
        /// Find padstack def in the database based on padstack name.
        /// </summary>
        /// <param name="database"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static PadstackDef FindByName(Database database, string name)
        {
            // A name with no match goes through the same check, so any error the native library
            // reports is raised here.
            return EDBExceptionThrowingClass.HandleErrors(new PadstackDef(EDBPadstackDef_FindByName(database.EDBHandle, name)));
        }

        /// <summary>
        /// Delete padstack def.
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDef_Delete(EDBHandle));
        }

        /// <summary>
        /// Return padstack def name.
        /// </summary>
        /// <returns></returns>
        public override string GetName()
        {
            // The capturer receives the name through a callback, since the native side writes the
            // string instead of returning it.
            var retVal = new NonNullReturnValueCapturer();
            if (EDBPadstackDef_GetName(EDBHandle, retVal.AsciiStringSetter()))
            {
                return EDBExceptionThrowingClass.HandleErrors(retVal.StringReturnValue);
            }
            // When the native call reports failure an empty name is returned, unless HandleErrors
            // raises the error the native library recorded.
            return EDBExceptionThrowingClass.HandleErrors("");
        }

        /// <summary>
        /// Return padstack Def data.
        /// </summary>
        /// <returns></returns>
        public IPadstackDefDataReadOnly GetData()
        {
            // The native data is wrapped read-only; to change it, build a PadstackDefData and pass
            // it to SetData.
            return EDBExceptionThrowingClass.HandleErrors(ObjBase.RO(new PadstackDefData(EDBPadstackDef_GetData(EDBHandle))));
        }

        /// <summary>
        /// Set the padstack def data for this object.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool SetData(PadstackDefData data)
        { 
            // The data object is handed to HandleErrors along with the result, keeping it
            // referenced until the native call has returned and errors are checked.
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDef_SetData(EDBHandle, data.EDBHandle), new List<object> { data });
        }

        /// <summary>
        /// Compare if this padstack def is the same as other padstack def.
        /// </summary>
        /// <param name="otherPadstackDef"></param>
        /// <returns></returns>
        public bool IsSameAs(PadstackDef otherPadstackDef)
        {
            // Both definitions must have live handles; passing null for the other definition
            // throws before the native call.
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDef_IsSameAs(EDBHandle, otherPadstackDef.EDBHandle));
        }
    }
}
