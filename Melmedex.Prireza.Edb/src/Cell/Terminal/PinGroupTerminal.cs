/*
 * Wraps a native terminal that is tied to a pin group and forwards creation, pin group access and
 * layer access to EDBPinGroupTerm exports. Create needs existing layout, net and pin group
 * wrappers. Getters wrap the returned handles in a new PinGroup or, through Layer.Create, a
 * read-only layer.
 */
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    public class PinGroupTerminal : Terminal
    {
        /// <summary>
        /// The name is marshaled as an ANSI C string (LPStr).
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPinGroupTerm_Create(IntPtr hLayout, IntPtr hNet, [MarshalAs(UnmanagedType.LPStr)] string name, IntPtr hPinGroup, bool isref);
        internal PinGroupTerminal(IntPtr hdl) : base(hdl) { }
        /// <summary>
        /// layout, net and pinGroup must all be non-null, since each EDBHandle is read; isRef
        /// defaults to false and is passed through unchanged.
        /// </summary>
        public static PinGroupTerminal Create(Layout layout, Net net, string name, PinGroup pinGroup, bool isRef = false )
        {
            return HandleErrors(new PinGroupTerminal(EDBPinGroupTerm_Create(layout.EDBHandle, net.EDBHandle, name, pinGroup.EDBHandle, isRef)));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPinGroupTerm_GetPinGroup(IntPtr pgthdl);

        public PinGroup GetPinGroup()
        {
            // Each call builds a new PinGroup wrapper around the returned handle.
            return HandleErrors(new PinGroup(EDBPinGroupTerm_GetPinGroup(this.EDBHandle)));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBPinGroupTerm_SetPinGroup(IntPtr pgthdl, IntPtr pghdl);

        public bool SetPinGroup(PinGroup pinGroup)
        {
            return HandleErrors(EDBPinGroupTerm_SetPinGroup(this.EDBHandle, pinGroup.EDBHandle));
        }

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern private bool EDBPinGroupTerm_SetLayer(IntPtr hdl, IntPtr layerhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern private IntPtr EDBPinGroupTerm_GetLayer(IntPtr hdl);

        /// <summary>
        /// Returns the layer as a read-only interface built by Layer.Create.
        /// </summary>
        public ILayerReadOnly GetLayer()
        {
            return HandleErrors(Layer.Create(EDBPinGroupTerm_GetLayer(this.EDBHandle)));
        }

        /// <summary>
        /// Accepts the read-only interface and sends its EDBHandle; the layer object is also passed
        /// to HandleErrors in a list.
        /// </summary>
        public bool SetLayer(ILayerReadOnly layer)
        {
            return HandleErrors(EDBPinGroupTerm_SetLayer(EDBHandle, layer.EDBHandle), new List<object>() { layer });
        }
    }
}
