namespace Melmedex.Prireza.Edb.Cell.Terminal
{
	using Melmedex.Prireza.Edb.Utility;
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents a terminal instance terminal.
	/// </summary>
	public class TerminalInstanceTerminal : Terminal
	{
		#region DLL import

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBTermInstTerm_Create(IntPtr hLayout, IntPtr hNet, [MarshalAs(UnmanagedType.LPStr)] string name, IntPtr hTermInst, bool isref);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBTermInstTerm_GetTerminalInstance(IntPtr hTerm);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBTermInstTerm_SetTerminalInstance(IntPtr hTerm, IntPtr hTermInst);
	#endregion
		internal TerminalInstanceTerminal(IntPtr hdl)
			: base(hdl)
		{
			// The constructor itself checks for native errors, so wrapping a handle can throw even
			// outside Create.
			EDBExceptionThrowingClass.HandleErrors();
		}

		/// <summary>
		/// Creates an instance of <see cref="TerminalInstanceTerminal" />.
		/// </summary>
		/// <param name="layout">Layout the terminal will exist on.</param>
		/// <param name="net">Net that the terminal will represent.</param>
		/// <param name="name">The user-defined name of the terminal.</param>
		/// <param name="terminalInstance">The instance to bind the terminal to.</param>
		/// <param name="isRef">Is this a reference terminal</param>
		public static TerminalInstanceTerminal Create(Layout layout, Net net, string name, TerminalInstance terminalInstance, bool isRef = false)
		{
			// Errors are checked twice here, once in the constructor and again on the returned
			// terminal.
			return EDBExceptionThrowingClass.HandleErrors(new TerminalInstanceTerminal(
				EDBTermInstTerm_Create(layout.EDBHandle, net.EDBHandle, name, terminalInstance.EDBHandle, isRef)));
		}

		/// <summary>
		///  Gets the terminal instance underlying an Instance Terminal object.
		///  </summary>
		public TerminalInstance GetTerminalInstance()
		{
			// A new wrapper is made on every call, wrapping whatever handle the native side
			// returns.
			return EDBExceptionThrowingClass.HandleErrors(new TerminalInstance(EDBTermInstTerm_GetTerminalInstance(EDBHandle)));
		}

		/// <summary>
		/// Sets the terminal instance underlying an Instance Terminal object.
		/// </summary>
		/// <param name="terminalInstance"></param>
		public bool SetTerminalInstance(TerminalInstance terminalInstance)
		{
			// The native bool result passes through the error handler, so a failure can throw
			// rather than return false.
			return EDBExceptionThrowingClass.HandleErrors(EDBTermInstTerm_SetTerminalInstance(EDBHandle, terminalInstance.EDBHandle));
		}
	}
}
