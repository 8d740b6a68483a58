/*
 * Manages the named variables in a native variable list reached through an EDBCWrapper handle. It
 * adds plain and menu variables, deletes them, sets and reads their values, reports whether a name
 * is a parameter, handles descriptions and lists all names. Names and descriptions are marshalled
 * as ANSI strings, and Value objects cross the boundary as handles from GetValueHandle(null). Each
 * call passes its native result through EDBExceptionThrowingClass.HandleErrors, and calls that
 * send Values also hand those objects to it in a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.CoreDotNet.Util;

namespace Melmedex.Prireza.Edb.Utility
{
    public class VariableServer : ObjBase
    {
        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_AddVariable( IntPtr vl, 
            [MarshalAs(UnmanagedType.LPStr)] string vn, 
            IntPtr vv, bool isparam);

        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_AddMenuVariable(IntPtr vl,
            [MarshalAs(UnmanagedType.LPStr)] string vn,
            int index,
            IntPtr[] vlist,
            int count,
            bool isparam);

        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_DeleteVariable( IntPtr vl, 
            [MarshalAs(UnmanagedType.LPStr)] string vn);

        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_SetVariableValue(IntPtr vl, 
            [MarshalAs(UnmanagedType.LPStr)] string vn, IntPtr val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBVariableServer_GetVariableValue(IntPtr vl, 
            [MarshalAs(UnmanagedType.LPStr)] string vn);

        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_GetAllVariableNames(IntPtr vl,
            MarshalUtil.SetAsciiStringReturnValue val);

        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_IsParameter(IntPtr vl,
            [MarshalAs(UnmanagedType.LPStr)] string vn);


        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_GetVariableDesc(IntPtr vl, [MarshalAs(UnmanagedType.LPStr)] string vn,
            MarshalUtil.SetAsciiStringReturnValue desc);

        [return: MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVariableServer_SetVariableDesc(IntPtr vl, 
            [MarshalAs(UnmanagedType.LPStr)] string vn, 
            [MarshalAs(UnmanagedType.LPStr)] string desc);

        internal VariableServer(IntPtr hdl) : base(hdl)
        {

        }

        /// <summary>
        /// value must be non-null, because its handle is fetched before the native call;
        /// SetVariableValue has the same requirement.
        /// </summary>
        public bool AddVariable(string name, Value value, bool isParameter=false)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVariableServer_AddVariable(EDBHandle, name, value.GetValueHandle(null), isParameter), new List<object>() { value });
        }

        /// <summary>
        /// Nothing is sent to native code unless options is non-null and non-empty and index is
        /// below the option count. For example, with three options, index 2 proceeds, while index 3
        /// returns false after only the error check. A negative index is not stopped by this guard.
        /// </summary>
        public bool AddMenuVariable(string name, int index, IList<Value> options, bool isParameter=false)
        {
            if(options!=null && options.Count() > 0 && index < options.Count())
            {
                // Handles are placed in the same order as options, so positions match between the
                // list and the array.
                IntPtr[] hdlarray = new IntPtr[options.Count()];
                int i = 0;
                foreach(var option in options)
                {
                    hdlarray[i] = option.GetValueHandle(null);
                    ++i;
                }                
                // The options list itself is passed as the single element of the object list, not
                // its individual Value items.
                return EDBExceptionThrowingClass.HandleErrors(
                    EDBVariableServer_AddMenuVariable(EDBHandle, name, index, hdlarray, options.Count(), isParameter),
                    new List<object> { options});
            }
            EDBExceptionThrowingClass.HandleErrors();
            return false;
        }

        public bool DeleteVariable(string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBVariableServer_DeleteVariable(EDBHandle, name));
        }

        public bool SetVariableValue(string name, Value value)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVariableServer_SetVariableValue(EDBHandle, name, value.GetValueHandle(null)),
                new List<object> { value } );
        }

        /// <summary>
        /// A zero handle from native code means no value was found: value is then set to 0, which
        /// relies on an implicit conversion from int to Value, and false is returned.
        /// </summary>
        public bool GetVariableValue(string name, out Value value)
        {
            IntPtr hdl = EDBVariableServer_GetVariableValue(EDBHandle, name);
            if(hdl != IntPtr.Zero)
            {
                // A non-zero handle is wrapped in a new Value through its handle constructor.
                value = new Value(hdl);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            value = 0;
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        public bool IsVariableParameter(string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVariableServer_IsParameter(EDBHandle, name));
        }

        /// <summary>
        /// If the native call fails, an empty list is returned, not null; on success the captured
        /// string is turned into a list by XMLStringToNonNullList.
        /// </summary>
        public IList<string> GetAllVariableNames()
        {
            var ret = new NonNullReturnValueCapturer();
            if (EDBVariableServer_GetAllVariableNames(EDBHandle, ret.AsciiStringSetter()))
                return EDBExceptionThrowingClass.HandleErrors(XMLStringToNonNullList(ret.StringReturnValue));
            return EDBExceptionThrowingClass.HandleErrors(new List<string>());
        }

        public bool SetVariableDescription(string name, string description)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBVariableServer_SetVariableDesc(EDBHandle, name, description));
        }

        /// <summary>
        /// The native success flag is ignored, and the result is whatever string the capturer holds
        /// after the call.
        /// </summary>
        public string GetVariableDescription(string name)
        {
            var buffer = new NonNullReturnValueCapturer();
            EDBVariableServer_GetVariableDesc(EDBHandle, name, buffer.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(buffer.StringReturnValue);
        }
    }
}
