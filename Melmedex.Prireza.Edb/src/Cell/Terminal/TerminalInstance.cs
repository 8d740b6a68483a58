/*
 * Wraps a native handle for a terminal placed on a cell instance and passes each operation to the
 * EDBCWrapper native library through P/Invoke. Objects come either from an existing handle through
 * the internal factory or from the public Create, which asks the native side to build one on a
 * layout, net and cell instance from a definition terminal's name. The getters pass the stored
 * handle back to native calls, wrap each result in a managed object and send that object through
 * HandleErrors before returning it.
 */
using System;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    /// <summary>
    /// Terminal within a cell instance. Points back to the terminal within the owning cell, and is
    /// used for grouping terminals together.
    /// </summary>
    public class TerminalInstance : Connectable
    {
        #region Library Load

        /// <summary>
        /// The reference terminal name is marshalled as a narrow null-terminated string (LPStr).
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTermInst_Create(IntPtr hLayout, IntPtr hNet, IntPtr hCellInst,
            [MarshalAs(UnmanagedType.LPStr)] string refTermName);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTermInst_GetOwningCellInstance(IntPtr hTerm);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTermInst_GetDefinitionTerminal(IntPtr hTerm);

        /// <summary>
        /// The name arrives through a callback rather than as a return value; the bool result is
        /// marshalled as one byte (U1).
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBTermInst_GetDefinitionTerminalName(IntPtr hTerm,
            MarshalUtil.SetAsciiStringReturnValue defTermName);

        #endregion

        #region Constructors

        internal TerminalInstance(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// Wraps an existing handle as it is, without the HandleErrors check that the public Create
        /// performs.
        /// </summary>
        internal static TerminalInstance Create(IntPtr handle)
        {
            return new TerminalInstance(handle);
        }

        /// <summary>
        /// Returns the same type for every instance, whatever handle it holds.
        /// </summary>
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.TerminalInstance;
        }

        #endregion

        #region APIs

        /// <summary>
        /// Create terminal instance.
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="net"></param>
        /// <param name="owningCellInstance"></param>
        /// <param name="definitionTerminalName"></param>
        public static TerminalInstance Create(Layout layout, Net net,
            CellInstance owningCellInstance, string definitionTerminalName)
        {
            // Each argument is read through EDBHandle, so a null layout, net or cell instance
            // throws NullReferenceException before any native call.
            return new TerminalInstance(
                EDBTermInst_Create(layout.EDBHandle, net.EDBHandle,
                    owningCellInstance.EDBHandle, definitionTerminalName)).HandleErrors();
        }

        /// <summary>
        /// Get this terminal's owning cell instance.
        /// </summary>
        /// <returns></returns>
        public CellInstance GetOwningCellInstance()
        {
            return new CellInstance(EDBTermInst_GetOwningCellInstance(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Get terminal from owning cell.
        /// </summary>
        /// <returns></returns>
        public Terminal GetDefinitionTerminal()
        {
            // The base wrapper is built only to read the terminal type. The matching subclass is
            // then built on the same handle, so a PointTerminal type yields a PointTerminal
            // wrapping that handle.
            Terminal term = new Terminal(EDBTermInst_GetDefinitionTerminal(EDBHandle));
            switch (term.GetTerminalType())
            {
                case TerminalType.EdgeTerminal:
                    return new EdgeTerminal(term.EDBHandle).HandleErrors();
                case TerminalType.PointTerminal:
                    return new PointTerminal(term.EDBHandle).HandleErrors();
                case TerminalType.TerminalInstanceTerminal:
                    return new TerminalInstanceTerminal(term.EDBHandle).HandleErrors();
                case TerminalType.PadstackInstanceTerminal:
                    return new PadstackInstanceTerminal(term.EDBHandle).HandleErrors();
                case TerminalType.BundleTerminal:
                    return new BundleTerminal(term.EDBHandle).HandleErrors();
                case TerminalType.PinGroupTerminal:
                    return new PinGroupTerminal(term.EDBHandle).HandleErrors();
                default:
                    // Terminal types without a case above fall back to the plain Terminal wrapper.
                    return term.HandleErrors(); // It's just a terminal
            }
        }

        /// <summary>
        /// Get the name of the definition terminal.
        /// </summary>
        /// <returns></returns>
        public string GetDefinitionTerminalName()
        {
            NonNullReturnValueCapturer retValueCapturer
                = new NonNullReturnValueCapturer();
            // The bool result is ignored; the name is read afterwards from the capturer, which the
            // native call fills through the setter delegate.
            EDBTermInst_GetDefinitionTerminalName(EDBHandle,
                retValueCapturer.AsciiStringSetter());
            return retValueCapturer.StringReturnValue.HandleErrors();
        }

        #endregion
    }

    // For documentation generator.
    class NamespaceDoc { }
}
