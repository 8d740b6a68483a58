/*
 * Wraps a native path primitive, reached through a handle into the EDBCWrapper library, and
 * exposes its center line, width, miter ratio, end caps, corner style and clip polygon as get and
 * set pairs. Each of these calls one native export and passes the result through HandleErrors.
 * Create builds the native object on a layer and net, then applies its settings through the same
 * public setters any caller uses. The width and miter ratio setters choose between a numeric
 * export and a value-handle export, depending on whether the Value is a plain double. Render
 * strokes a center line into an outline polygon without creating any primitive.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    public class Path : Primitive
    {
        #region Anchor

        /// <summary>
        /// The imports come in pairs: the plain exports carry numbers as doubles, while the
        /// ...Value exports carry native value handles built against a variable server.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPath_Create(IntPtr layouthdl, [MarshalAs(UnmanagedType.LPStr)] string layerName, IntPtr nethdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPath_Render(IntPtr hfp, double width, PathEndCapStyle endcap1, PathEndCapStyle endcap2, PathCornerStyle crnrstyle, bool ishole);

        /// <summary>
        /// This export takes a generic primitive handle rather than a path-specific one, and
        /// GetPolygonData is its only caller here.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPrimitive_GetFastPolygon(IntPtr hprm);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetVertices(IntPtr pathhdl, IntPtr hfp);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPath_GetGeometry(IntPtr pathhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPath_GetPolygonData(IntPtr pathhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_GetEndCapStyle(IntPtr pathhdl, out PathEndCapStyle endCap1, out PathEndCapStyle endCap2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetEndCapStyle(IntPtr pathhdl, PathEndCapStyle endCap1, PathEndCapStyle endCap2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPath_GetClipInfo(IntPtr hpath, out bool keepInside);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetClipInfo(IntPtr hpath, IntPtr hfp, bool keepInside);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern PathCornerStyle EDBPath_GetCornerStyle(IntPtr pathhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetCornerStyle(IntPtr pathhdl, PathCornerStyle cornerStyle);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern double EDBPath_GetWidth(IntPtr pathhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetWidth(IntPtr pathhdl, double width);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPath_GetWidthValue(IntPtr pathhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetWidthValue(IntPtr pathhdl, IntPtr width);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern double EDBPath_GetMiterRatio(IntPtr pathhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetMiterRatio(IntPtr pathhdl, double miterRatio);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPath_GetMiterRatioValue(IntPtr pathhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPath_SetMiterRatioValue(IntPtr pathhdl, IntPtr mr);
        #endregion

        internal Path(IntPtr hdl) : base(hdl)
        {
        }

        #region Static Methods

        public static Path Create(Layout layout, string layerName, Net net,
            Value width, PathEndCapStyle endCap1, PathEndCapStyle endCap2,
            PathCornerStyle cornerStyle, PolygonData polygonData)
        {
            // The native object exists before any setter runs, so each setter below acts on the
            // new handle. Their bool results are discarded, and HandleErrors runs only once, on
            // the finished path.
            Path path = new Path(EDBPath_Create(layout.EDBHandle, layerName, net.EDBHandle));
            // A width that is not a plain double is resolved through this path's layout and cell.
            // That works here because the path was just created in the given layout.
            path.SetWidth(width);
            path.SetEndCapStyle(endCap1, endCap2);
            path.SetCornerStyle(cornerStyle);
            // The center line is applied last, after width, end caps and corner style have been
            // set.
            path.SetCenterLine(polygonData);
            return path.HandleErrors();
        }

        public static PolygonData Render(Value width, PathEndCapStyle endCap1, PathEndCapStyle endCap2, PathCornerStyle cornerStyle,
            PolygonData polygonData)
        {
            return
                new PolygonData(EDBPath_Render(polygonData.EDBHandle, width.ToDouble(), endCap1, endCap2, cornerStyle, false))
                    .HandleErrors();
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Returns the stroked outline from the generic fast-polygon export, unlike GetCenterLine,
        /// which returns the vertices stored by SetCenterLine.
        /// </summary>
        public PolygonData GetPolygonData()
        {
            return new PolygonData(EDBPrimitive_GetFastPolygon(EDBHandle)).HandleErrors();
        }

        public PolygonData GetCenterLine()
        {
            return new PolygonData(EDBPath_GetGeometry(EDBHandle)).HandleErrors();
        }

        public bool SetCenterLine(PolygonData polygonData)
        {
            // The polygon argument is handed to HandleErrors together with the native result.
            return EDBPath_SetVertices(EDBHandle, polygonData.EDBHandle)
                .HandleErrors(new List<object> { polygonData });
        }

        public bool GetEndCapStyle(out PathEndCapStyle endCap1, out PathEndCapStyle endCap2)
        {
            return EDBPath_GetEndCapStyle(EDBHandle, out endCap1, out endCap2).HandleErrors();
        }

        public bool SetEndCapStyle(PathEndCapStyle endCap1, PathEndCapStyle endCap2)
        {
            return EDBPath_SetEndCapStyle(EDBHandle, endCap1, endCap2).HandleErrors();
        }

        /// <summary>
        /// The native clip query is made only when at least one end cap is Clipped. Example: caps
        /// (Round, Round) return false with clipPoly null and keepInside true; caps (Round,
        /// Clipped) go on to the native query and return true.
        /// </summary>
        public bool GetClipInfo(out PolygonData clipPoly, out bool keepInside)
        {
            // These Round values are only initial values; GetEndCapStyle overwrites both through
            // its out parameters.
            var endCap1 = PathEndCapStyle.Round;
            var endCap2 = PathEndCapStyle.Round;
            GetEndCapStyle(out endCap1, out endCap2);
            if (endCap1 != PathEndCapStyle.Clipped && endCap2 != PathEndCapStyle.Clipped)
            {
                clipPoly = null;
                keepInside = true;
                return false;
            }
            // keepInside is filled by the native export itself, and the clip polygon wraps the
            // handle that export returns.
            clipPoly = new PolygonData(EDBPath_GetClipInfo(EDBHandle, out keepInside)).HandleErrors();
            return true;
        }

        public bool SetClipInfo(PolygonData clippingPolygon, bool keepInside = true)
        {
            // clippingPolygon's handle is read directly, so a null argument throws before the
            // native call.
            return EDBPath_SetClipInfo(EDBHandle, clippingPolygon.EDBHandle, keepInside).HandleErrors();
        }

        public PathCornerStyle GetCornerStyle()
        {
            return EDBPath_GetCornerStyle(EDBHandle).HandleErrors();
        }

        public bool SetCornerStyle(PathCornerStyle cornerStyle)
        {
            return EDBPath_SetCornerStyle(EDBHandle, cornerStyle).HandleErrors();
        }

        public double GetWidth()
        {
            return EDBPath_GetWidth(EDBHandle).HandleErrors();
        }

        public Value GetWidthValue()
        {
            return new Value(EDBPath_GetWidthValue(EDBHandle)).HandleErrors();
        }

        public bool SetWidth(Value width)
        {
            // A plain double takes the numeric export; passing width where a double is expected
            // relies on an implicit Value-to-double conversion.
            if (width.IsDouble())
                return EDBPath_SetWidth(EDBHandle, width).HandleErrors();
            // Otherwise a value handle is created against the variable server reached from this
            // path's layout and cell, so the path must already belong to a layout.
            var variableServer = GetLayout().GetCell().GetVariableServer();
            return EDBPath_SetWidthValue(EDBHandle, width.GetValueHandle(variableServer))
                .HandleErrors(new List<object> { width });
        }

        public double GetMiterRatio()
        {
            return EDBPath_GetMiterRatio(EDBHandle).HandleErrors();
        }

        public Value GetMiterRatioValue()
        {
            return new Value(EDBPath_GetMiterRatioValue(EDBHandle)).HandleErrors();
        }

        public bool SetMiterRatio(Value miterRatio)
        {
            // Same split as SetWidth: plain doubles go to the numeric export, and anything else
            // goes through a value handle from the owning cell's variable server.
            if (miterRatio.IsDouble())
                return EDBPath_SetMiterRatio(EDBHandle, miterRatio).HandleErrors();
            var variableServer = GetLayout().GetCell().GetVariableServer();
            return EDBPath_SetMiterRatioValue(EDBHandle, miterRatio.GetValueHandle(variableServer))
                .HandleErrors(new List<object> { miterRatio });
        }

        #endregion
        
        #region Overrides

        /// <summary>
        /// Paths report that they can serve as zone primitives.
        /// </summary>
        public override bool CanBeZonePrimitive() { return true; }

        #endregion

    }
}
