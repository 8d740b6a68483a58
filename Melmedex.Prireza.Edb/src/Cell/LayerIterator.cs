using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// C# side implementation of a .NET enumerator for EDB layer collection iteration
    /// </summary>
    internal class LayerIterator : Iterator, IEnumerator<ILayerReadOnly>
    {
        #region Constructors

        /// <summary>
        /// Construct a .NET enumerator for the layers of the EDB layer collection defined
        /// by the input handle.
        /// </summary>
        /// <param name="hLC">The handle to the EDB LayerCollection object to iterate through</param>
        internal LayerIterator(IntPtr hLC, int filter) : base(new IntPtr(0))
        {
            // The native iterator is created lazily in MoveNext, which is why the base handle
            // starts at zero and only the collection handle and filter are stored here.
            Filter = filter;
            LayerCollectionHandle = hLC;
            Initialized = false;
            EDBExceptionThrowingClass.HandleErrors();
        }

        #endregion

        #region Implicit destructor (frees handle)

        /// <summary>
        /// Iterator destructor
        /// </summary>
        ~LayerIterator()
        {
            // Runs on the finalizer thread. If MoveNext was never called, the handle is still zero
            // when this runs.
            EDBLayerIter_Cleanup(EDBHandle);
        }

        #endregion

        #region Interface to .NET enumerator class

        /// <summary>
        /// Get the current processed (by MoveNext) EDB object
        /// </summary>
        public ILayerReadOnly Current
        {
            // Each read wraps the iterator's current layer in a new managed object; nothing is
            // cached between reads.
            get
            { return EDBExceptionThrowingClass.HandleErrors((ILayerReadOnly)Layer.Create(EDBLayerIter_GetLayer(EDBHandle))); }
        }

        object IEnumerator.Current
        { get { return EDBExceptionThrowingClass.HandleErrors((ILayerReadOnly)Current); } }

        /// <summary>
        ///  Move to the next obj in the object
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // The first call starts the walk at the first layer passing Filter, and later calls
            // advance it. This follows the enumerator rule that a fresh enumerator sits before the
            // first element.
            if (!Initialized)
            {
                Initialized = true;
                EDBHandle = EDBLayerCollection_Begin(LayerCollectionHandle, Filter);
            }
            else
            {
                EDBLayerIter_MoveNext(EDBHandle);
            }
            // The end of the walk is detected as a null layer at the current position, so an empty
            // collection makes the first call return false.
            return EDBExceptionThrowingClass.HandleErrors(!Current.IsNull());
        }

        /// <summary>
        /// Reset the iterator... not supported
        /// </summary>
        public void Reset()
        {
            //Not supported
            throw new NotSupportedException();
        }

        /// <summary>
        /// Dispose the iterator
        /// </summary>
        public void Dispose()
        {
            throw new NotSupportedException();
        }
        #endregion

        #region API call definitions
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr
        EDBLayerCollection_Begin(IntPtr lc, int filter);
        /// <summary>
        /// Entry point for iterator destructor calls to EDB API to delete the native
        /// iterator object
        /// </summary>
        /// <param name="itr"></param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayerIter_Cleanup(IntPtr itr);

        /// <summary>
        /// Entry point for EDBHandle iterator MoveNext
        /// </summary>
        /// <param name="itr"></param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBLayerIter_MoveNext(IntPtr itr);

        /// <summary>
        /// Entry point for EDBHandle iterator GetCurrent
        /// </summary>
        /// <param name="itr"></param>
        /// <returns></returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr
        EDBLayerIter_GetLayer(IntPtr itr);

        #endregion

        private IntPtr LayerCollectionHandle;
        private int Filter;
        private bool Initialized;
    }
}
