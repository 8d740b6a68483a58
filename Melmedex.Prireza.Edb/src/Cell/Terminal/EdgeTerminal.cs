namespace Melmedex.Prireza.Edb.Cell.Terminal
{
	using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
	using Melmedex.Prireza.Edb.Utility;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents an edge terminal.
	/// </summary>
	public class EdgeTerminal : Terminal
	{
		#region DLL import

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		private static extern IntPtr EDBEdgeTerm_Create(IntPtr hLayout, IntPtr hNet, [MarshalAs(UnmanagedType.LPStr)] string name, IntPtr[] edges, int cnt, bool isRef);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBEdgeTerm_GetEdges(IntPtr hTerm, SetLongVectorReturnValue edges);

		[DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
		[return: MarshalAs(UnmanagedType.U1)]
		private static extern bool EDBEdgeTerm_SetEdges(IntPtr hTerm, IntPtr[] edges, int cnt);
		#endregion

		internal EdgeTerminal(IntPtr hdl)
			: base(hdl) { }

		/// <summary>
		/// Creates an instance of <see cref="EdgeTerminal" />.
		/// </summary>
		/// <param name="layout">Layout the terminal will exist on.</param>
		/// <param name="net">Net that the terminal will represent.</param>
		/// <param name="name">The user-defined name of the terminal.</param>
		/// <param name="edges">List of edges that will make up the terminal.</param>
		/// <param name="isRef">Is this a reference terminal</param>
		public static EdgeTerminal Create(Layout layout, Net net, string name, IList<Edge> edges, bool isRef = false)
		{
			// Only the native handles are sent; the native side gets the array together with its
			// length, so an empty list sends a count of zero.
			var edgesList = new List<IntPtr>();
			foreach (var edge in edges)
			{
				edgesList.Add(edge.EDBHandle);
			}


			// Any native failure in creation surfaces through the error handler, not through a
			// null handle check here.
			return EDBExceptionThrowingClass.HandleErrors(new EdgeTerminal(EDBEdgeTerm_Create(layout.EDBHandle, net.EDBHandle, name, edgesList.ToArray(), edgesList.Count(), isRef)));
		}

		/// <summary>
		/// Gets the <see cref="Terminal.TerminalType" /> of this <see cref="Terminal" />.
		/// </summary>
		public override TerminalType GetTerminalType()
		{
			return TerminalType.EdgeTerminal;
		}


		/// <summary>
		/// Gets the list of <see cref="Edge" />s that compose this <see cref="Terminal" />.
		/// </summary>
		public IList<Edge> GetEdges()
		{
			var resultDotNet = new List<Edge>();

			// The native call hands back edge handles through a callback that fills this capturer;
			// its bool result is not checked, so a failed call simply leaves the list empty.
			var arcap = new NonNullReturnValueCapturer();
			EDBEdgeTerm_GetEdges(EDBHandle, new SetLongVectorReturnValue(arcap.SetLongVector));
			foreach (var arResultCpp in arcap.LongVectorAsObjectList)
			{
				var hPrim = new IntPtr((long)arResultCpp);
				// A plain Edge wrapper is made only to ask for the edge type, so each handle can
				// be rewrapped as its concrete class.
				var prim = new Edge(hPrim);


				var type_ = prim.GetEdgeType();

				switch (type_)
				{
					case EdgeType.PrimitiveEdge:
						resultDotNet.Add(new PrimitiveEdge(hPrim));
						break;
					case EdgeType.PadEdge:
						resultDotNet.Add(new PadEdge(hPrim));
						break;
					// Edges of any other type are left out, so the result can be shorter than the
					// native edge list.
					default:
						break;
				}
			}


			return EDBExceptionThrowingClass.HandleErrors(resultDotNet);
		}

		/// <summary>
		/// Sets the list of <see cref="Edge" />s that compose this <see cref="Terminal" />.
		/// </summary>
		/// <param name="edges"></param>
		public bool SetEdges(IList<Edge> edges)
		{
			// The list replaces the terminal's edges as a whole; handles are passed in list order
			// with their count.
			var primList = new List<IntPtr>();
			foreach (var prim in edges)
			{
				primList.Add(prim.EDBHandle);
			}

			return EDBExceptionThrowingClass.HandleErrors(EDBEdgeTerm_SetEdges(EDBHandle, primList.ToArray(), primList.Count()));
		}
	}
}
