namespace Melmedex.Prireza.Edb.Cell.Terminal
{
	using Melmedex.Prireza.Edb.Cell.Primitive;
	using Melmedex.Prireza.Edb.Utility;
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents a padstack instance terminal.
	/// </summary>
	public class PadstackInstanceTerminal : Terminal
	{
		#region DLL import

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBPSInstTerm_Create(IntPtr hLayout, IntPtr hNet, [MarshalAs(UnmanagedType.LPStr)] string name, IntPtr hPSInst, IntPtr hLayer, bool isref);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBPSInstTerm_GetParameters(IntPtr hTerm, ref IntPtr hPSInst, ref IntPtr hLayer);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBPSInstTerm_SetParameters(IntPtr hTerm, IntPtr hPSInst, IntPtr hLayer);
		#endregion

		internal PadstackInstanceTerminal(IntPtr hdl)
			: base(hdl) { }

		/// <summary>
		/// Creates an instance of <see cref="PadstackInstanceTerminal" />.
		/// </summary>
		/// <param name="layout">Layout the terminal will exist on.</param>
		/// <param name="net">Net that the terminal will represent.</param>
		/// <param name="name">The user-defined name of the terminal.</param>
		/// <param name="padstackInstance">The instance to bind the terminal to.</param>
		/// <param name="layer">The layer to place the terminal.</param>
		/// <param name="isRef">Is this a reference terminal</param>
		public static PadstackInstanceTerminal Create(Layout layout, Net net, string name, PadstackInstance padstackInstance, ILayerReadOnly layer, bool isRef = false)
		{
			// The net, padstack instance and layer must all be non-null here; each handle is read
			// straight off its object.
			return EDBExceptionThrowingClass.HandleErrors(new PadstackInstanceTerminal(
				EDBPSInstTerm_Create(layout.EDBHandle, net.EDBHandle, name, padstackInstance.EDBHandle, layer.EDBHandle, isRef)));
		}

		/// <summary>
		/// Gets the <see cref="Terminal.TerminalType" /> of this <see cref="Terminal" />.
		/// </summary>
		public override TerminalType GetTerminalType()
		{
			return TerminalType.PadstackInstanceTerminal;
		}

		/// <summary>
		/// Gets the data that was used to create this terminal object.
		/// </summary>
		/// <param name="padstackInstance"></param>
		/// <param name="layer"></param>
		public bool GetParameters(out PadstackInstance padstackInstance, out ILayerReadOnly layer)
		{
			// Outs are set first because C# requires it, and they stay null when the native call
			// fails.
			padstackInstance = null;
			layer = null;

			var hpadstackinstance = IntPtr.Zero;
			var hlayer = IntPtr.Zero;

			// The native side fills both handles only when it reports success.
			if (EDBPSInstTerm_GetParameters(EDBHandle, ref hpadstackinstance, ref hlayer))
			{
				// The instance is wrapped with a constructor while the layer goes through
				// Layer.Create.
				padstackInstance = new PadstackInstance(hpadstackinstance);
				layer = Layer.Create(hlayer);
				// Success also goes through the error handler so pending native errors still
				// raise.
				return EDBExceptionThrowingClass.HandleErrors(true);
			}

			return EDBExceptionThrowingClass.HandleErrors(false);
		}

		/// <summary>
		/// Sets the data that was used to create this terminal object.
		/// </summary>
		/// <param name="padstackInstance"></param>
		/// <param name="layer"></param>
		public bool SetParameters(PadstackInstance padstackInstance, ILayerReadOnly layer)
		{
			// Only the layer is passed to the error handler's list, not the padstack instance.
			return EDBExceptionThrowingClass.HandleErrors(EDBPSInstTerm_SetParameters(EDBHandle, padstackInstance.EDBHandle, layer.EDBHandle), new System.Collections.Generic.List<object>() { layer });
		}
	}
}
