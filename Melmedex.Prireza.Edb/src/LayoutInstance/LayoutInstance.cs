/*
 * Wraps a native layout instance behind a handle and answers queries for layout object instances.
 * Queries can select by polygon or point region, by layer and nets, by layout object, or by
 * connection or contact with another instance. Every public method calls the native wrapper
 * library, wraps the handles it returns in collection or instance objects, and passes the result
 * through EDBExceptionThrowingClass.HandleErrors before returning it. The point query builds a
 * square from the native tolerance and reuses the polygon search path. The layout handle is kept
 * beside the instance handle because refreshing needs both.
 */
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using JetBrains.Annotations;

namespace Melmedex.Prireza.Edb.LayoutInstance
{
    public class LayoutInstance : ObjBase
    {
        /// <summary>
        /// Handle of the owning layout, set at construction and sent together with this instance's
        /// own handle to the native refresh call.
        /// </summary>
        private readonly IntPtr LayoutHandle;

        #region DLL IMPORT

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutInstance_Delete(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutInstance_Refresh(System.IntPtr lythdl, System.IntPtr hdl,
            bool force);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBLayoutInstance_FindLayoutObjInstance(System.IntPtr liHdl, System.IntPtr polydataHdl,
            System.IntPtr lyrHdl, IntPtr[] netsHdl, Int32 netscnt, bool check_full_enclosure, ref System.IntPtr full, ref System.IntPtr partial);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutInstance_GetConnectedObjects(System.IntPtr liHdl, System.IntPtr loiHdl);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutInstance_GetTouchingObjects(System.IntPtr liHdl, System.IntPtr loiHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayoutInstance_BeginEnd(System.IntPtr liHdl, ref System.IntPtr begin, ref System.IntPtr end);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBLayoutInstance_GetTolerance(System.IntPtr liHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBLayoutInstance_GetLayoutObjInstanceByLayoutObj(System.IntPtr liHdl, System.IntPtr layoutObj, [MarshalAs(UnmanagedType.LPStr)] string context);

        #endregion

        /// <summary>
        /// The instance handle goes to the base class, the layout handle is kept for Refresh, and
        /// the error check runs once construction is done.
        /// </summary>
        internal LayoutInstance(System.IntPtr lythdl, System.IntPtr hdl) : base(hdl)
        {
            LayoutHandle = lythdl;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Deletes the native instance when the object is finalized; no ownership flag is consulted
        /// here, unlike the context wrapper, so the handle is deleted unconditionally.
        /// </summary>
        ~LayoutInstance()
        {
            EDBLayoutInstance_Delete(EDBHandle);
        }

        /// <summary>
        /// force is passed unchanged to the native refresh along with both the layout and instance
        /// handles, and the error check runs after the call.
        /// </summary>
        public void Refresh(bool force = false)
        {
            EDBLayoutInstance_Refresh(LayoutHandle, EDBHandle, force);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Finds all the layout object instances that are either on or connected to the given polygon Data object's surface.
        /// </summary>
        /// <returns> A <see cref="Tuple{LayoutObjInstanceCollection, LayoutObjInstanceCollection}"/> in which Item1 represents all layout object instances on or
        /// connected to the input polygon Data. The Item2 represents only fully contained layout object instances.</returns>
        public Tuple<LayoutObjInstanceCollection, LayoutObjInstanceCollection> FindLayoutObjInstance(PolygonData polygon, ILayerReadOnly layer, [NotNull] IList<Net> nets)
        {
            // Runs the shared search with the full/partial check enabled, so both collections in
            // the tuple come from the native results.
            return EDBExceptionThrowingClass.HandleErrors(DoFindLayoutObjInstance(polygon, layer, nets, true));
        }

        /// <summary>
        /// Finds all the layout objects instances that are either on or connected to the polygon representing the input point.
        /// The technology based modeling resolution is used to compute the rectangle from the point.
        /// </summary>
        public LayoutObjInstanceCollection FindLayoutObjInstance(PointData point, [CanBeNull] ILayerReadOnly layer, [NotNull] IList<Net> nets)
        {
            // The native tolerance is the half-width of the search square; for example, point (10,
            // 5) with tolerance 0.001 gives corners (9.999, 4.999) and (10.001, 5.001).
            double _tolerance = EDBLayoutInstance_GetTolerance(EDBHandle);
            PolygonData _rectangle = new PolygonData(point.X - _tolerance, point.Y - _tolerance, point.X + _tolerance, point.Y + _tolerance);

            // The full/partial check is turned off and only Item1 is returned, so the second
            // collection is dropped.
            return EDBExceptionThrowingClass.HandleErrors(DoFindLayoutObjInstance(_rectangle, layer, nets, false).Item1);
        }


        /// <summary>
        /// Shared search path: converts the nets to a handle array, calls the native finder once,
        /// and wraps its two out handles as collections.
        /// </summary>
        private Tuple<LayoutObjInstanceCollection, LayoutObjInstanceCollection> DoFindLayoutObjInstance(PolygonData polygon, ILayerReadOnly layer, IList<Net> nets, bool checkFullPartial)
        {
            IntPtr[] Nets = null;
            // A null or empty net list leaves the array null and the count 0, so the native call
            // receives no nets.
            if (nets != null && nets.Count() > 0)
            {
                Nets = new IntPtr[nets.Count()];
                int idx = 0;
                foreach (var itr in nets)
                {
                    Nets[idx] = itr.EDBHandle;
                    idx++;
                }
            }
            IntPtr full = IntPtr.Zero;
            IntPtr partial = IntPtr.Zero;
            // A null layer is sent as a zero handle; both outputs start at zero and are filled
            // through the ref arguments.
            EDBLayoutInstance_FindLayoutObjInstance(EDBHandle, polygon.EDBHandle,
                layer == null ? IntPtr.Zero : layer.EDBHandle, Nets, nets == null ? 0 : nets.Count(), checkFullPartial, ref full, ref partial);

            LayoutObjInstanceCollection _full = new LayoutObjInstanceCollection(full);
            LayoutObjInstanceCollection _partial = new LayoutObjInstanceCollection(partial);

            // Item1 wraps the handle returned through full and Item2 the one returned through
            // partial; the polygon and layer are handed to the error check along with the tuple.
            return EDBExceptionThrowingClass.HandleErrors(new Tuple<LayoutObjInstanceCollection, LayoutObjInstanceCollection>(_full, _partial), new List<object> { polygon, layer });
        }
        /// <summary>
        /// Get all the layout object instances in this layout instance
        /// </summary>
        public LayoutObjInstanceCollection GetAllLayoutObjInstances()
        {
            // Passes neither a layer nor a net list; the cast selects the layer overload over the
            // layout-object overload, which would otherwise be ambiguous with null.
            return EDBExceptionThrowingClass.HandleErrors(GetLayoutObjInstance((ILayerReadOnly)null, null));
        }
        public LayoutObjInstanceCollection GetLayoutObjInstance(ILayerReadOnly layer, IList<Net> nets)
        {
            IntPtr begin=new IntPtr();
            IntPtr end=new IntPtr();
            // Gets begin and end handles for this instance's object sequence from the native side;
            // the collection is built over that range and also receives the layer and nets.
            EDBLayoutInstance_BeginEnd(EDBHandle, ref begin, ref end);
            return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstanceCollection(begin, end, layer, nets), new List<object> { layer });
        }
        public LayoutObjInstance GetLayoutObjInstance(LayoutObj layoutObj, IList<string> context)
        {
            // A null layout object yields null after the error check runs, without any native
            // call.
            if (layoutObj == null)
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }
            string _context = null;    
            // A non-empty context list is packed into one C block string by
            // MarshalUtil.ToCBlockString; a null or empty list sends null instead.
            if (context != null && context.Count() > 0)
            {
                _context=MarshalUtil.ToCBlockString(context);
            }
            // The result is wrapped in a new LayoutObjInstance constructed with true as its second
            // argument.
            return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstance(EDBLayoutInstance_GetLayoutObjInstanceByLayoutObj(EDBHandle, layoutObj.EDBHandle, _context), true));
        }
        /// <summary>
        /// Gets a collection of pointers to all LayoutObjInstance that are connected to the given primitive
        /// </summary>
        public LayoutObjInstanceCollection GetConnectedObjects(LayoutObjInstance obj)
        {
            // obj must not be null, because its handle is read before the call; the returned
            // handle is wrapped as a new collection and obj is handed to the error check.
            return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstanceCollection(EDBLayoutInstance_GetConnectedObjects(EDBHandle, obj.EDBHandle)), new List<object> { obj });
        }
        /// <summary>
        /// Gets a collection of pointers to all LayoutObjInstance that are in contact with the given object
        /// </summary>
        public LayoutObjInstanceCollection GetTouchingObjects(LayoutObjInstance obj)
        {
            // Follows the same pattern as GetConnectedObjects, but calls the native touching query
            // instead of the connected one.
            return EDBExceptionThrowingClass.HandleErrors(new LayoutObjInstanceCollection(EDBLayoutInstance_GetTouchingObjects(EDBHandle, obj.EDBHandle)), new List<object> { obj });
        }

    }
}
