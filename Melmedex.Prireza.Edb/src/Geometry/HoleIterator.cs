/*
 * Walks the holes of a native polygon and exposes each one as a PolygonData enumerator. The native
 * hole iterator is not created in the constructor. The first MoveNext obtains it from the owner
 * polygon handle, and later calls advance it. Every read of Current asks the native side for the
 * polygon at the iterator's position, and iteration stops once that polygon is null. Reset and
 * Dispose are not supported, and the finalizer releases the native iterator handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Geometry
{
    internal class HoleIterator : Iterator, IEnumerator<PolygonData>
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBHoleIter_Delete(IntPtr itr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBHoleIter_MoveNext(IntPtr owner, IntPtr itr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBHoleIter_GetPolygon(IntPtr owner, IntPtr itr);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPolygonData_GetHoleIter(IntPtr fp);

        /// <summary>
        /// The handle starts as zero, and Initialized stays false until the first MoveNext creates
        /// the real native iterator.
        /// </summary>
        internal HoleIterator(IntPtr owner) : base(IntPtr.Zero)
        {
            Initialized = false;
            Owner = owner;
            HandleErrors();
        }
        ~HoleIterator()
        {
            EDBHoleIter_Delete(EDBHandle);
        }
        public PolygonData Current
        {
            // Each read builds a new PolygonData from a fresh native call rather than returning a
            // cached value.
            get { return HandleErrors(new PolygonData(EDBHoleIter_GetPolygon(Owner, EDBHandle))); }
        }

        object IEnumerator.Current
        {
            get { return HandleErrors(Current); }
        }

        public bool MoveNext()
        {
            if (!Initialized)
            {
                EDBHandle = EDBPolygonData_GetHoleIter(Owner);
                Initialized = true;
            }
            else
            {
                EDBHoleIter_MoveNext(Owner, EDBHandle);
            }
            // Reads Current once to test for the end: a null polygon at the new position means
            // there are no more holes.
            return HandleErrors(!Current.IsNull());
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// The owning polygon's native handle, which is passed to every native call made by this
        /// iterator.
        /// </summary>
        internal IntPtr Owner;
        internal bool Initialized;
    }
}
