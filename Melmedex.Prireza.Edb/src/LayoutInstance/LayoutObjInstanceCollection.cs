/*
 * Enumerates native layout object instances lying between a begin and an end iterator, optionally
 * filtered by one layer and a set of nets. LayoutObjInstanceCollection either owns a native
 * collection and reads its begin and end iterators from it, or is built directly from iterators
 * with a zero handle. That zero handle is the index-map flag passed to every native iterator call.
 * Each enumeration of Items creates a LayoutObjInstanceIterator, which clones the begin iterator
 * and advances it natively with the filters. Each step is wrapped as an owning LayoutObjInstance.
 * LayoutObjInstanceIteratorHelper holds the P/Invoke declarations that both classes share.
 */
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.LayoutInstance
{
    internal class LayoutObjInstanceIteratorHelper
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDBLayoutObjInstanceCollection_Delete(IntPtr col);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDBLayoutObjInstanceCollection_BeginEnd(IntPtr col, ref IntPtr begin, ref IntPtr end);


        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDBLayoutObjInstanceIter_Delete(IntPtr itr, bool isIndexMap);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr EDBLayoutObjInstanceIter_Clone(IntPtr itr, bool isIndexMap);

        /// <summary>
        /// The net filter is passed as an array of net handles with netCnt as its length; a null
        /// array is sent with a count of 0.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr EDBLayoutObjInstanceIter_MoveNext(IntPtr itr, IntPtr end, IntPtr lyrFilter, IntPtr[] netFilter, int netCnt, bool isIndexMap);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        internal static extern void EDBLayoutObjInstance_Delete(IntPtr loihdl);
    }//class LayoutObjInstanceIteratorHelper


    public class LayoutObjInstanceCollection : ObjBase
    {
        /// <summary>
        /// Native iterators bounding the range; the finalizer deletes them, and enumeration clones
        /// mBegin rather than advancing it.
        /// </summary>
        private IntPtr mBegin;
        private IntPtr mEnd;
        private ILayerReadOnly mLayerFilter;
        private IList<Net> mNetFilter;

        internal LayoutObjInstanceCollection(IntPtr col, ILayerReadOnly layer = null, IList<Net> nets = null) : base(col)
        {
            // Reads the begin and end iterators out of the native collection that this object
            // owns.
            LayoutObjInstanceIteratorHelper.EDBLayoutObjInstanceCollection_BeginEnd(col, ref mBegin, ref mEnd);
            mLayerFilter = layer;
            mNetFilter = nets;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The base handle is zero here, so EDBHandle == IntPtr.Zero and the collection is treated
        /// as an index map by the finalizer and by every iterator it creates.
        /// </summary>
        internal LayoutObjInstanceCollection(IntPtr begin, IntPtr end, ILayerReadOnly layer, IList<Net> nets) : base(IntPtr.Zero)
        {
            mBegin = begin;
            mEnd = end;
            mLayerFilter = layer;
            mNetFilter = nets;
            EDBExceptionThrowingClass.HandleErrors();
        }
        /// <summary>
        /// Deletes the native collection only when one is held, then deletes both iterators with
        /// the index-map flag derived from the zero handle.
        /// </summary>
        ~LayoutObjInstanceCollection()
        {
            if (EDBHandle != IntPtr.Zero)
            {
                LayoutObjInstanceIteratorHelper.EDBLayoutObjInstanceCollection_Delete(EDBHandle);
            }
            LayoutObjInstanceIteratorHelper.EDBLayoutObjInstanceIter_Delete(mBegin, EDBHandle == IntPtr.Zero);
            LayoutObjInstanceIteratorHelper.EDBLayoutObjInstanceIter_Delete(mEnd, EDBHandle == IntPtr.Zero);
        }

        public IEnumerable<LayoutObjInstance> Items
        {
            get
            {

                // A fresh iterator is built on each enumeration, so Items can be enumerated
                // repeatedly and each pass starts again from mBegin.
                IEnumerator<LayoutObjInstance> enumList = new LayoutObjInstanceIterator(this.mBegin, this.mEnd, this.mLayerFilter, this.mNetFilter, this.EDBHandle == IntPtr.Zero);

                while (enumList.MoveNext()) // and IEnumerator begins the sequence implicitly before the first item
                {
                    yield return EDBExceptionThrowingClass.HandleErrors(enumList.Current);
                }
            }
        }

        public override bool IsNull()
        {
            // Reports null only when the base check says null and there is no begin iterator
            // either, so a collection built from iterators with a zero handle but a nonzero begin
            // is not null.
            return base.IsNull() && mBegin == IntPtr.Zero;
        }
    }

    internal class LayoutObjInstanceIterator : Iterator, IEnumerator<LayoutObjInstance>
    {
        private LayoutObjInstance mLayoutObjInstance;
        private IntPtr mEnd;
        private IntPtr mLayerFilter;
        private IntPtr[] mNetsFilter;
        private bool mIsIndexMap;

        internal LayoutObjInstanceIterator(IntPtr begin, IntPtr end, ILayerReadOnly layer, IList<Net> nets, bool isIndexMap) : base(IntPtr.Zero)
        {
            mIsIndexMap = isIndexMap;
            // Works on a clone so that advancing it never moves the collection's begin iterator;
            // the finalizer deletes this clone.
            this.EDBHandle = LayoutObjInstanceIteratorHelper.EDBLayoutObjInstanceIter_Clone(begin, isIndexMap);
            mEnd = end;
            mLayerFilter = layer == null ? IntPtr.Zero : layer.EDBHandle;
            mNetsFilter = null;
            // A null or empty net list leaves mNetsFilter null; for example, three nets produce a
            // three-element array of their handles in list order.
            if (nets != null && nets.Count() > 0)
            {
                mNetsFilter = new IntPtr[nets.Count()];
                int index = 0;
                foreach (Net net in nets)
                {
                    mNetsFilter[index++] = net.EDBHandle;
                }
            }
            mLayoutObjInstance = null;
            EDBExceptionThrowingClass.HandleErrors();
        }

        ~LayoutObjInstanceIterator()
        {
            LayoutObjInstanceIteratorHelper.EDBLayoutObjInstanceIter_Delete(this.EDBHandle, mIsIndexMap);
        }

        public LayoutObjInstance Current
        {
            get
            {
                return EDBExceptionThrowingClass.HandleErrors(this.mLayoutObjInstance);
            }
        }

        object IEnumerator.Current
        {
            get
            {
                return EDBExceptionThrowingClass.HandleErrors(this.Current);
            }
        }


        public bool MoveNext()
        {
            // Each step creates a new owning wrapper, so instances returned earlier stay valid and
            // are freed by their own finalizers. When the native call reports no further match,
            // the wrapped handle is null and MoveNext returns false.
            mLayoutObjInstance = new LayoutObjInstance(LayoutObjInstanceIteratorHelper.EDBLayoutObjInstanceIter_MoveNext(this.EDBHandle, this.mEnd, this.mLayerFilter, this.mNetsFilter, this.mNetsFilter == null ? 0 : this.mNetsFilter.Count(), this.mIsIndexMap), true);
            return EDBExceptionThrowingClass.HandleErrors(!this.Current.IsNull());
        }

        public void Reset()
        {
            // Restarting means reading Items again, which builds a new iterator from the
            // collection's begin.
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }


    }//class LayoutObjInstanceIterator

}//namespace Melmedex.Prireza.Edb.LayoutInstance
