/*
 * Wraps a native terminal edge handle and reads its EdgeType through EDBEdge_GetEdgeType.
 */
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    public class Edge : ObjBase
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern EdgeType EDBEdge_GetEdgeType(IntPtr hEdge);

        internal Edge(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Virtual, so subclasses can override how the type is obtained.
        /// </summary>
        public virtual EdgeType GetEdgeType()
        {
            return HandleErrors(EDBEdge_GetEdgeType(EDBHandle));
        }
    }
}
