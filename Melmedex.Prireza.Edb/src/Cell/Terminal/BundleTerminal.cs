/*
 * Groups several terminals into one native bundle terminal and can split it again or list its
 * members. Create gathers each member's EDBHandle into an array for EDBBundleTerm_Create.
 * GetTerminals lets native code fill a long vector of member handles through a capturer callback,
 * then wraps each handle with Terminal.Create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Collections;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.CoreDotNet.Util;


namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    public class BundleTerminal : Terminal
    {

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBBundleTerm_Create(IntPtr[] terminals, int count);
        internal BundleTerminal(IntPtr hdl) : base(hdl) { }
        /// <summary>
        /// terminals and every entry in it must be non-null, because each EDBHandle is read; an
        /// empty list is sent with a count of 0.
        /// </summary>
        public static BundleTerminal Create(IList<Terminal> terminals)
        {
            List<IntPtr> handles = new List<IntPtr>();
            foreach (Terminal terminal in terminals)
            {
                handles.Add(terminal.EDBHandle);
            }

            // The count is taken from the same list that was turned into the array, so the two
            // always agree.
            return HandleErrors(new BundleTerminal(EDBBundleTerm_Create(handles.ToArray(), handles.Count())));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBBundleTerm_Ungroup(IntPtr hTerm);
        public bool Ungroup()
        {
            return HandleErrors(EDBBundleTerm_Ungroup(this.EDBHandle));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBBundleTerm_GetTerminals(IntPtr hTerm, CoreDotNet.ReturnValueCapturer.SetLongVectorReturnValue terms);
        /// <summary>
        /// The SetLongVector method group becomes the callback delegate. Each captured long is
        /// turned into an IntPtr and wrapped by Terminal.Create; if nothing is captured, the list
        /// is empty.
        /// </summary>
        public IList<Terminal> GetTerminals()
        {
            List<Terminal> result = new List<Terminal>();
            var nonNullReturnValueCapturer = new NonNullReturnValueCapturer();
            EDBBundleTerm_GetTerminals(this.EDBHandle, nonNullReturnValueCapturer.SetLongVector);
            foreach (var result_handle in nonNullReturnValueCapturer.LongVectorAsObjectList)
            {
                var result_hdl = new IntPtr((long)result_handle);
                result.Add(Terminal.Create(result_hdl));
            }
            return HandleErrors(result);
        }
    }
}
