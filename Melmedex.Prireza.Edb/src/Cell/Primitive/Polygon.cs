/*
 * Wraps a native polygon primitive. Create builds it on a layer and net, sets its outline, and
 * turns each hole of the given PolygonData into a separate polygon primitive attached as a void.
 * The get and set pair reads and replaces the outline through the native handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    public class Polygon : Primitive
    {
        #region Anchor

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPolygon_Create(IntPtr layouthdl, [MarshalAs(UnmanagedType.LPStr)] string layerName, IntPtr nethdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBPolygon_SetPolygonData(IntPtr polyhdl, IntPtr hfp);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBPolygon_GetPolygonData(IntPtr polyhdl);

        #endregion

        #region Constructors

        internal Polygon(IntPtr hdl) : base(hdl)
        {
        }

        #endregion
        
        #region Static Methods

        public static Polygon Create(Layout layout, string layerName, Net net,
            PolygonData polygonData)
        {
            Polygon retVal = new Polygon(EDBPolygon_Create(layout.EDBHandle, layerName, net.EDBHandle));
            // Null or empty polygon data leaves the new primitive without an outline and adds no
            // voids.
            if (polygonData != null && !polygonData.IsNull())
            {
                retVal.SetPolygonData(polygonData);
                foreach (var hole in polygonData.Holes)
                {
                    // Each hole is built recursively on the same layout, layer and net, so a hole
                    // that has holes of its own gets voids of its own.
                    var polygonVoid = Create(layout, layerName, net, hole);
                    // AddVoid runs only after the hole primitive, including its own voids, is
                    // fully built.
                    retVal.AddVoid(polygonVoid);
                }
            }

            return retVal.HandleErrors();
        }
        #endregion

        #region Methods

        public PolygonData GetPolygonData()
        {
            return new PolygonData(EDBPolygon_GetPolygonData(EDBHandle)).HandleErrors();
        }

        public bool SetPolygonData(PolygonData polygonData)
        {
            return EDBPolygon_SetPolygonData(EDBHandle, polygonData.EDBHandle)
                        .HandleErrors(new List<object> { polygonData });
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Polygons report that they can serve as zone primitives.
        /// </summary>
        public override bool CanBeZonePrimitive() { return true; }

        #endregion
    }
}
