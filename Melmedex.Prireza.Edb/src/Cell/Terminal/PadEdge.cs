namespace Melmedex.Prireza.Edb.Cell.Terminal
{
	using Melmedex.Prireza.Edb.Cell.Primitive;
	using Melmedex.Prireza.Edb.Geometry;
	using Melmedex.Prireza.Edb.Utility;
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents an edge on a pad; for use in an edge terminal.
	/// </summary>
	public class PadEdge : Edge
	{
		#region DLL import

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBPadEdge_Create(IntPtr hPSInst, IntPtr hLayer, IntPtr hEdgeData);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBPadEdge_GetParameters(IntPtr hEdge, ref IntPtr hPSInst, ref IntPtr hLayer, ref IntPtr hEdgeData);
		#endregion

		internal PadEdge(IntPtr hdl)
			: base(hdl) { }

		/// <summary>
		/// Creates an instance of <see cref="PadEdge" />.
		/// </summary>
		/// <param name="padstackInstance">The padstack instance to evaluate.</param>
		/// <param name="layer">The layer <paramref name="padstackInstance" /> exists on.</param>
		/// <param name="edgeData">The edge polygon data</param>
		public static PadEdge Create(PadstackInstance padstackInstance, ILayerReadOnly layer, PolygonData edgeData)
		{
			// The layer should be one the padstack instance exists on; the three handles are
			// passed to the native side as they are, with no checks made here.
			return EDBExceptionThrowingClass.HandleErrors(new PadEdge(EDBPadEdge_Create(padstackInstance.EDBHandle, layer.EDBHandle, edgeData.EDBHandle)));
		}

		/// <summary>
		/// Gets the data that was used to create this pad edge object.
		/// </summary>
		public bool GetParameters(out PadstackInstance padstackInstance, out ILayerReadOnly layer, out PolygonData edgeData)
		{
			// C# requires the outs on every path, so they start as null and stay null when the
			// native lookup returns false.
			padstackInstance = null;
			layer = null;
			edgeData = null;

			var padstackInstanceHandle = IntPtr.Zero;
			var layerHandle = IntPtr.Zero;
			var edgeDataHandle = IntPtr.Zero;
			if (EDBPadEdge_GetParameters(EDBHandle, ref padstackInstanceHandle, ref layerHandle, ref edgeDataHandle))
			{
				padstackInstance = new PadstackInstance(padstackInstanceHandle);
				// The layer goes through Layer.Create with its handle rather than a constructor,
				// unlike the padstack instance and polygon wrapped below.
				layer = Layer.Create(layerHandle);
				edgeData = new PolygonData(edgeDataHandle);

				// Both outcomes pass through the error handler so native failures surface as
				// exceptions.
				return EDBExceptionThrowingClass.HandleErrors(true);
			}

			return EDBExceptionThrowingClass.HandleErrors(false);
		}
	}
}
