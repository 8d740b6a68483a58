/*
 * Wraps a native spatial index that stores polygons under integer ids, and maps those ids back to
 * managed RTreeObj instances. Insert hands out ids from a counter that starts at 1 and records
 * each object in a dictionary keyed by its id. Searches, neighbour queries and connectivity
 * queries return raw ids from native code, and those ids are turned back into objects through the
 * dictionary. Any id missing from the dictionary is dropped. Methods that take an object find its
 * id by scanning the dictionary with ==, which makes each lookup linear in the tree size. The
 * visit counter and the visited marks used by traversal live on the native side.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;

using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Geometry
{
    public class RTree : ObjBase
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBRTree_Create(double tol);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_Delete(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_GetExtent(IntPtr hdl,
                                                     out double llx, out double lly,
                                                     out double urx, out double ury);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_InsertIntObject(IntPtr hdl, IntPtr poly, int id);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBRTree_DeleteIntObject(IntPtr hdl, IntPtr poly, int id);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBRTree_Empty(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_Search(IntPtr hdl, IntPtr box, bool bb_search, ReturnValueCapturer.SetLongVectorReturnValue foundIntValues);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_NearestNeighbor(IntPtr hdl, IntPtr poly, int id,
                                    out int nearest, out double x1, out double y1, out double x2, out double y2);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBRTree_TouchingGeometry(IntPtr hdl, IntPtr poly, int id, bool increment_visit,
                                ReturnValueCapturer.SetLongVectorReturnValue foundIntValues);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBRTree_ConnectedGeometry(IntPtr hdl, IntPtr poly, int id, bool increment_visit,
                                ReturnValueCapturer.SetLongVectorReturnValue foundIntValues);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_GetConnectedGeometrySets(IntPtr hdl,
                                ReturnValueCapturer.SetLongVectorReturnValue intValues,
                                ReturnValueCapturer.SetLongVectorReturnValue sizes);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_IncrementVisit(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBRTree_IsVisited(IntPtr hdl, IntPtr poly, int id);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBRTree_Visit(IntPtr hdl, IntPtr poly, int id);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBRTree_GetVisit(IntPtr hdl);

        /// <summary>
        /// Starts with the same empty id map and counter as the public constructor, but wraps a
        /// native tree that already exists.
        /// </summary>
        internal RTree(IntPtr hdl) : base(hdl)
        {
            IsOwner = true;
            NextUniqueID = 1;
            RTreeObjMap = new Dictionary<int, RTreeObj>();
            HandleErrors();
        }
        /// <summary>
        /// Passes tol to the native tree when it is created.
        /// </summary>
        public RTree(double tol = 1e-9)
        {
            IsOwner = true;
            NextUniqueID = 1;
            RTreeObjMap = new Dictionary<int, RTreeObj>();
            EDBHandle = EDBRTree_Create(tol);
            HandleErrors();
        }
        ~RTree()
        {
            EDBRTree_Delete(EDBHandle);
        }

        /// <summary>
        /// Ids start at 1, so key 0 is never used. The lookup methods rely on this when they
        /// compare against the default KeyValuePair.
        /// </summary>
        private int NextUniqueID { get; set; }
        private int GetNextUniqueID()
        {
            // Post-increment returns the current value and then advances it. The first Insert gets
            // id 1 and the second gets id 2. Ids are never reused after Delete.
            return NextUniqueID++;
        }
        private Dictionary<int, RTreeObj> RTreeObjMap { get; set; }
        /// <summary>
        /// Enumerates in the dictionary's order, not in spatial order.
        /// </summary>
        public IEnumerable<RTreeObj> Items { get { return RTreeObjMap.Values; } }

        /// <summary>
        /// Inserting the same object twice stores it under two ids. The == lookups in the other
        /// methods then find only one of those entries.
        /// </summary>
        public void Insert(RTreeObj obj)
        {
            int id = GetNextUniqueID();
            RTreeObjMap[id] = obj;
            EDBRTree_InsertIntObject(EDBHandle, obj.Poly.EDBHandle, id);
            HandleErrors();
        }

        public bool Delete(RTreeObj obj)
        {
            // Finds the id under which the object is stored. When nothing matches, FirstOrDefault
            // yields the default pair, with Key 0 and a null Value.
            var rTreeObj = RTreeObjMap.Where(e => e.Value == obj).FirstOrDefault();
            // Because no stored entry has key 0, equality with the default pair means the object
            // is not in this tree.
            if (rTreeObj.Equals(default(KeyValuePair<int, RTreeObj>)))
            {
                return HandleErrors(false);
            }
            bool result = EDBRTree_DeleteIntObject(EDBHandle, rTreeObj.Value.Poly.EDBHandle, rTreeObj.Key);
            // The managed entry is removed only when the native delete succeeds, so the two sides
            // stay in step.
            if (result)
            {
                RTreeObjMap.Remove(rTreeObj.Key);
            }
            return HandleErrors(result);
        }
        public bool Empty()
        {
            return HandleErrors(EDBRTree_Empty(EDBHandle));
        }
        public Tuple<PointData, PointData> GetExtent()
        {
            double llx = 1, lly = 1, urx = 0, ury = 0;
            EDBRTree_GetExtent(EDBHandle, out llx, out lly, out urx, out ury);
            return HandleErrors(new Tuple<PointData, PointData>(new PointData(llx, lly),
                                                   new PointData(urx, ury)));
        }
        public IList<RTreeObj> Find(Tuple<PointData, PointData> box, bool bb_search = false)
        {
            // Converts the two corner points into a PolygonData so it can be passed to the native
            // search.
            PolygonData bbox = new PolygonData((double)box.Item1.X, (double)box.Item1.Y, (double)box.Item2.X, (double)box.Item2.Y);
            NonNullReturnValueCapturer returnValue = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue foundIntValues = returnValue.SetLongVector;
            EDBRTree_Search(EDBHandle, bbox.EDBHandle, bb_search, foundIntValues);
            List<RTreeObj> objs = new List<RTreeObj>();
            // The native search returns ids through the capturer. Ids not present in the map are
            // skipped.
            foreach (var obj in returnValue.LongVectorAsObjectList)
            {
                int id = System.Convert.ToInt32(obj);
                if (RTreeObjMap.ContainsKey(id))
                {
                    objs.Add(RTreeObjMap[id]);
                }
            }
            return HandleErrors(objs);
        }
        /// <summary>
        /// Both outputs stay null when the object is not in the tree or when the native result
        /// names an id that is not in the map.
        /// </summary>
        public void NearestNeighbor(RTreeObj obj, out RTreeObj nearest, out ArcData fromToSeg)
        {
            nearest = null;
            fromToSeg = null;
            var rTreeObj = RTreeObjMap.Where(e => e.Value == obj).FirstOrDefault();
            if (rTreeObj.Equals(default(KeyValuePair<int, RTreeObj>)))
            {
                return;
            }
            int nearestObjInt = -1;
            double x1, y1, x2, y2;
            EDBRTree_NearestNeighbor(EDBHandle, rTreeObj.Value.Poly.EDBHandle, rTreeObj.Key, out nearestObjInt, out x1, out y1, out x2, out y2);
            if (!RTreeObjMap.ContainsKey(nearestObjInt))
            {
                HandleErrors();
                return;
            }
            nearest = RTreeObjMap[nearestObjInt];
            // The segment runs from (x1, y1) to (x2, y2), the two points reported by the native
            // nearest-neighbour call.
            fromToSeg = new ArcData(new PointData(x1, y1), new PointData(x2, y2));
            HandleErrors();
        }
        /// <summary>
        /// Returns false with touching left null when the object is unknown or the native call
        /// fails. Otherwise it returns true with the ids translated to objects. increment_visit is
        /// passed through to the native call.
        /// </summary>
        public bool TouchingGeometry(RTreeObj obj, out IList<RTreeObj> touching, bool increment_visit = true)
        {
            touching = null;
            var rTreeObj = RTreeObjMap.Where(e => e.Value == obj).FirstOrDefault();
            if (rTreeObj.Equals(default(KeyValuePair<int, RTreeObj>)))
            {
                return false;
            }
            NonNullReturnValueCapturer returnValue = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue foundIntValues = returnValue.SetLongVector;
            bool result = EDBRTree_TouchingGeometry(EDBHandle, rTreeObj.Value.Poly.EDBHandle, rTreeObj.Key, increment_visit, foundIntValues);
            if (!result)
            {
                return HandleErrors(false);
            }
            touching = new List<RTreeObj>();
            foreach (object IntObj in returnValue.LongVectorAsObjectList)
            {
                int val = System.Convert.ToInt32(IntObj);
                if (RTreeObjMap.ContainsKey(val))
                {
                    touching.Add(RTreeObjMap[val]);
                }
            }
            return HandleErrors(result);
        }
        /// <summary>
        /// Follows the same lookup, call and translation steps as TouchingGeometry, but uses the
        /// native connected query instead.
        /// </summary>
        public bool ConnectedGeometry(RTreeObj obj, out IList<RTreeObj> connected, bool increment_visit = true)
        {
            connected = null;
            var rTreeObj = RTreeObjMap.Where(e => e.Value == obj).FirstOrDefault();
            if (rTreeObj.Equals(default(KeyValuePair<int, RTreeObj>)))
            {
                return false;
            }
            NonNullReturnValueCapturer returnValue = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue foundIntValues = returnValue.SetLongVector;
            bool result = EDBRTree_ConnectedGeometry(EDBHandle, rTreeObj.Value.Poly.EDBHandle, rTreeObj.Key, increment_visit, foundIntValues);
            if (!result)
            {
                return HandleErrors(false);
            }
            connected = new List<RTreeObj>();
            foreach (object IntObj in returnValue.LongVectorAsObjectList)
            {
                int val = System.Convert.ToInt32(IntObj);
                if (RTreeObjMap.ContainsKey(val))
                {
                    connected.Add(RTreeObjMap[val]);
                }
            }
            return HandleErrors(result);
        }
        /// <summary>
        /// Native code returns one flat id list plus a list of set sizes, and consecutive runs of
        /// ids form the sets. For example, ids [4,7,2,9,5] with sizes [2,3] give {4,7} and {2,9,5}.
        /// </summary>
        public IList<IList<RTreeObj>> GetConnectedGeometrySets()
        {
            NonNullReturnValueCapturer returnValue = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue intValues = returnValue.SetLongVector;

            NonNullReturnValueCapturer returnValue2 = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue sizes = returnValue2.SetLongVector;

            EDBRTree_GetConnectedGeometrySets(EDBHandle, intValues, sizes);
            List<int> intVals = new List<int>();
            foreach (object IntObj in returnValue.LongVectorAsObjectList)
            {
                int val = System.Convert.ToInt32(IntObj);
                // Unknown ids are filtered out here, before the partition is built.
                if (RTreeObjMap.ContainsKey(val))
                {
                    intVals.Add(val);
                }
            }
            List<int> sizeVals = new List<int>();
            foreach (object intObj in returnValue2.LongVectorAsObjectList)
            {
                sizeVals.Add(System.Convert.ToInt32(intObj));
            }
            // Returns null when either list is empty.
            if (intVals.Count == 0 || sizeVals.Count == 0)
            {
                return null;
            }
            // Returns null when filtering dropped any id, because the sizes would then no longer
            // partition the list. For example, sizes [2,3] with only 4 known ids gives a sum of 5,
            // not 4, so the result is null.
            if (sizeVals.Sum() != intVals.Count)
            {
                return null;
            }
            List<IList<RTreeObj>> setVals = new List<IList<RTreeObj>>();
            int currVal = 0;
            foreach (int sizeVal in sizeVals)
            {
                List<RTreeObj> currObjs = new List<RTreeObj>();
                for (int i = 0; i < sizeVal; i++)
                {
                    currObjs.Add(RTreeObjMap[intVals[currVal + i]]);
                }
                currVal += sizeVal;
                setVals.Add(currObjs);
            }
            return setVals;
        }
        /// <summary>
        /// Computes the bounding box of the given objects' polygons without using any tree, which
        /// is why this method is static.
        /// </summary>
        public static Tuple<PointData, PointData> GetExtent(IList<RTreeObj> geom)
        {
            return PolygonData.GetBBoxOfPolygons(geom.Select(g => g.Poly).ToList());
        }
        /// <summary>
        /// Advances the native visit counter. TouchingGeometry and ConnectedGeometry can also do
        /// this through their increment_visit flag.
        /// </summary>
        public void IncrementVisit()
        {
            EDBRTree_IncrementVisit(EDBHandle);
            HandleErrors();
        }
        /// <summary>
        /// Returns false for an object that is not in the tree, without calling native code.
        /// </summary>
        public bool IsVisited(RTreeObj obj)
        {
            var rTreeObj = RTreeObjMap.Where(e => e.Value == obj).FirstOrDefault();
            if (rTreeObj.Equals(default(KeyValuePair<int, RTreeObj>)))
            {
                return false;
            }
            return HandleErrors(EDBRTree_IsVisited(EDBHandle, rTreeObj.Value.Poly.EDBHandle, rTreeObj.Key));
        }
        /// <summary>
        /// Does nothing for an object that is not in the tree.
        /// </summary>
        public void Visit(RTreeObj obj)
        {
            var rTreeObj = RTreeObjMap.Where(e => e.Value == obj).FirstOrDefault();
            if (rTreeObj.Equals(default(KeyValuePair<int, RTreeObj>)))
            {
                return;
            }
            EDBRTree_Visit(EDBHandle, rTreeObj.Value.Poly.EDBHandle, rTreeObj.Key);
            HandleErrors();
        }
        public int GetVisit()
        {
            return HandleErrors(EDBRTree_GetVisit(EDBHandle));
        }
    }
}
