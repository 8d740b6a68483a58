namespace Melmedex.Prireza.Edb.Cell.Terminal
{
	using Melmedex.Prireza.Edb.Cell.Primitive;
	using Melmedex.Prireza.Edb.Geometry;
	using Melmedex.Prireza.Edb.Utility;
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents an edge on a primitive; for use in an edge terminal.
	/// </summary>
	public class PrimitiveEdge : Edge
	{
		#region DLL import

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBPrimEdge_Create(IntPtr hPrim, double x, double y);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBPrimEdge_GetParameters(IntPtr hEdge, ref IntPtr hPrim, ref double x, ref double y);
		#endregion

		internal PrimitiveEdge(IntPtr hdl)
			: base(hdl) { }

		/// <summary>
		/// Creates an instance of <see cref="PrimitiveEdge" />.
		/// </summary>
		/// <param name="primitive">The primitive object to evaluate.</param>
		/// <param name="edgeMiddlePoint">The edge middle point</param>
		public static PrimitiveEdge Create(Primitive primitive, PointData edgeMiddlePoint)
		{
			// The point is passed to the error handler along with the new edge, presumably so it
			// stays referenced until the native call's errors are checked; only X and Y cross to
			// the native side, as plain doubles.
			return EDBExceptionThrowingClass.HandleErrors(new PrimitiveEdge(EDBPrimEdge_Create(primitive.EDBHandle, (double)edgeMiddlePoint.X, (double)edgeMiddlePoint.Y)), new List<object>() { edgeMiddlePoint });
		}

		/// <summary>
		/// Gets the data that was used to create this primitive edge object.
		/// </summary>
		public bool GetParameters(out Primitive primitive, out PointData edgeMiddlePoint)
		{
			// The outs are set up front because C# requires them on every path; callers see a null
			// primitive and the origin when the native lookup fails.
			primitive = null;
			edgeMiddlePoint = new PointData((Value)0, (Value)0);

			var primitiveHandle = IntPtr.Zero;
			var x = 0d;
			var y = 0d;
			// The native side writes the primitive handle and the coordinates only when it returns
			// true; the defaults above stand otherwise.
			if (EDBPrimEdge_GetParameters(EDBHandle, ref primitiveHandle, ref x, ref y))
			{
				primitive = new Primitive(primitiveHandle);
				edgeMiddlePoint = new PointData((Value)x, (Value)y);

				// Success and failure both go through the error handler, so a native error raises
				// an exception rather than only giving a false result.
				return EDBExceptionThrowingClass.HandleErrors(true);
			}

			return EDBExceptionThrowingClass.HandleErrors(false);
		}
	}
}
