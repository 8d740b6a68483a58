namespace Melmedex.Prireza.Edb.Cell.Terminal
{
	using Melmedex.Prireza.Edb.Geometry;
	using Melmedex.Prireza.Edb.Utility;
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents a point terminal.
	/// </summary>
	public class PointTerminal : Terminal
	{
		#region DLL import

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBPointTerm_Create(IntPtr hLayout, IntPtr hNet, [MarshalAs(UnmanagedType.LPStr)] string name, bool isref);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBPointTerm_GetParameters(IntPtr hTerm, out IntPtr x, out IntPtr y, out IntPtr hLayer);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBPointTerm_SetParameters(IntPtr hTerm, IntPtr x, IntPtr y, IntPtr hLayer);
		#endregion

		internal PointTerminal(IntPtr hdl)
			: base(hdl) { }

		/// <summary>
		/// Creates an instance of <see cref="PointTerminal" />.
		/// </summary>
		/// <param name="layout">Layout the terminal will exist on.</param>
		/// <param name="net">Net that the terminal will represent.</param>
		/// <param name="name">The user-defined name of the terminal.</param>
		/// <param name="point">The 2D cartesian coordinate position of the connection point.</param>
		/// <param name="layer">The layer containing the terminal.</param>
		/// <param name="isRef">Is this a reference terminal</param>
		public static PointTerminal Create(Layout layout, Net net, string name, PointData point, ILayerReadOnly layer, bool isRef = false)
		{
			// A null net is sent as a zero handle, so a point terminal can be created without one,
			// unlike the other terminal kinds here.
			var result = new PointTerminal(EDBPointTerm_Create(layout.EDBHandle, net == null ? IntPtr.Zero : net.EDBHandle, name, isRef));
			// The point and layer are set in a second call because the native create takes
			// neither; the terminal must exist first, since its layout supplies the variable
			// server.
			result.SetParameters(point, layer);

			// An exception from the error handler comes after the terminal already exists on the
			// native side.
			return EDBExceptionThrowingClass.HandleErrors(result);
		}

		/// <summary>
		/// Gets the <see cref="Terminal.TerminalType" /> of this <see cref="Terminal" />.
		/// </summary>
		public override TerminalType GetTerminalType()
		{
			return TerminalType.PointTerminal;
		}

		/// <summary>
		/// Gets the data that was used to create this point terminal object.
		/// </summary>
		public bool GetParameters(out PointData point, out ILayerReadOnly layer)
		{
			// The coordinates come back as value handles rather than numbers and are wrapped as
			// Value objects.
			if (EDBPointTerm_GetParameters(EDBHandle, out IntPtr x, out IntPtr y, out IntPtr hLayer))
			{
				point = new PointData(new Value(x), new Value(y));
				layer = Layer.Create(hLayer);

				return EDBExceptionThrowingClass.HandleErrors(true);
			}

			// On failure the outs fall back to the origin and a null layer.
			point = new PointData((Value)0, (Value)0);
			layer = null;
			return EDBExceptionThrowingClass.HandleErrors(false);
		}

		/// <summary>
		/// Sets the data that was used to create this point terminal object.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="layer"></param>
		public bool SetParameters(PointData point, ILayerReadOnly layer)
		{
			// Coordinates are turned into value handles through the cell's variable server, so
			// this needs the terminal to be bound to a layout and cell.
			var variableServer = GetLayout().GetCell().GetVariableServer();
			// The point and layer go to the error handler with the result, presumably keeping them
			// referenced until the native errors are checked.
			return EDBExceptionThrowingClass.HandleErrors(EDBPointTerm_SetParameters(EDBHandle, point.X.GetValueHandle(variableServer), point.Y.GetValueHandle(variableServer), layer.EDBHandle), new List<object>() { point, layer });
		}
	}
}
