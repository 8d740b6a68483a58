/*
 * Gives every layout object its shared operations by calling native EDBLayoutObj_ functions with
 * the object's handle and the type code from GetObjType. Each result goes through
 * EDBExceptionThrowingClass.HandleErrors before it is returned. Product properties cross the
 * boundary as text tagged with a type code: 0 for int, 1 for double and 2 for string. The typed
 * overloads format or parse that text. Native iterators are wrapped in an enumerable that gives
 * each enumeration its own cloned handle, and the enumerator turns each item handle into the
 * matching managed wrapper.
 */
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Melmedex.Prireza.Edb.Cell
{
    public partial class LayoutObj
    {
        #region Public Method
        public Layout GetLayout()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Layout(EDBLayoutObj_GetLayout(EDBHandle, GetObjType())));
        }

        public virtual void Delete()
        {
            EDBLayoutObj_Delete(EDBHandle, GetObjType());
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Reads one property as an int. The native call reports the stored type through type and
        /// writes the text through the capturer. The result is true only when the call succeeds,
        /// the type is 0 and the text parses. For example, text "12" with type 0 gives 12, while
        /// type 2 or text "abc" leaves propertyValue at 0 and returns false.
        /// </summary>
        public bool GetProductProperty(
            ProductId productId, int attributeId, out int propertyValue)
        {
            propertyValue = 0;
            NonNullReturnValueCapturer rvc = new NonNullReturnValueCapturer();
            // Starts as the string code; the native call overwrites it with the property's actual
            // type.
            int type = 2;
            if (EDBLayoutObj_GetProductProperty(EDBHandle, GetObjType(), productId, attributeId, ref type, rvc.AsciiStringSetter())
                && type == 0) //EDBAPI_BASE_TYPE.GLOBAL_INT
            {
                int val = 0;
                if (int.TryParse(rvc.StringReturnValue, out val)) { propertyValue = val; return EDBExceptionThrowingClass.HandleErrors(true); }
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// Works like the int overload but accepts only type code 1; a type mismatch or text that
        /// will not parse leaves 0.0 and returns false.
        /// </summary>
        public bool GetProductProperty(
            ProductId productId, int attributeId, out double propertyValue)
        {
            propertyValue = 0.0;
            NonNullReturnValueCapturer rvc = new NonNullReturnValueCapturer();
            int type = 2;
            if (EDBLayoutObj_GetProductProperty(EDBHandle, GetObjType(), productId, attributeId, ref type, rvc.AsciiStringSetter())
                && type == 1) //EDBAPI_BASE_TYPE.GLOBAL_DOUBLE
            {
                double val = 0.0;
                // Parsing uses the invariant culture, so a native "1.5" parses the same whatever
                // the current decimal separator is.
                if (double.TryParse(rvc.StringReturnValue, CultureInfo.InvariantCulture, out val)) { propertyValue = val; return EDBExceptionThrowingClass.HandleErrors(true); }
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// Accepts only type code 2 and returns the captured text unchanged; on a mismatch
        /// propertyValue stays empty and false is returned.
        /// </summary>
        public bool GetProductProperty(
            ProductId productId, int attributeId, out string propertyValue)
        {
            propertyValue = "";
            NonNullReturnValueCapturer rvc = new NonNullReturnValueCapturer();
            int type = 2;
            if (EDBLayoutObj_GetProductProperty(EDBHandle, GetObjType(), productId, attributeId, ref type, rvc.AsciiStringSetter())
                && type == 2) //EDBAPI_BASE_TYPE.GLOBAL_STRING
            {
                propertyValue = rvc.StringReturnValue;
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// Sends the value and the default as text with type code 0; when the default is omitted it
        /// is sent as "-1".
        /// </summary>
        public bool SetProductProperty(
            ProductId productId, int attributeId, int value,
            int defaultValue = -1)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBLayoutObj_SetProductProperty(EDBHandle, GetObjType(), productId, attributeId, 0, value.ToString(), defaultValue.ToString()));
        }

        public bool SetProductProperty(
            ProductId productId, int attributeId, double value,
            double defaultValue = 0.0)
        {
            // Values are formatted with the invariant culture, so the native side always
            // receives a dot as the decimal separator.
            return EDBExceptionThrowingClass.HandleErrors(
                EDBLayoutObj_SetProductProperty(EDBHandle, GetObjType(), productId, attributeId, 1, value.ToString(CultureInfo.InvariantCulture), defaultValue.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Sends type code 2 with no default, so the native side receives a null pointer for it. A
        /// null value throws NullReferenceException at value.ToString() before any native call.
        /// </summary>
        public bool SetProductProperty(
            ProductId productId, int attributeId, string value)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBLayoutObj_SetProductProperty(EDBHandle, GetObjType(), productId, attributeId, 2, value.ToString(), null));
        }

        /// <summary>
        /// Collects the property ids set for one product. The native call fills the capturer's long
        /// vector, and each element is converted with Convert.ToInt32, which throws
        /// OverflowException for values outside the int range. If the native call returns false,
        /// the list stays empty.
        /// </summary>
        public IEnumerable<int> GetProductPropertyIds(ProductId productId)
        {
            List<int> longArray = new List<int>();
            NonNullReturnValueCapturer RVC = new NonNullReturnValueCapturer();
            SetLongVectorReturnValue _longVecRetFunc = RVC.SetLongVector;
            if (EDBLayoutObj_GetProductPropertyIds(EDBHandle, GetObjType(), productId, _longVecRetFunc))
            {
                IEnumerable<Object> resultSet = RVC.LongVectorAsObjectList;
                foreach (var item in resultSet)
                {
                    longArray.Add(Convert.ToInt32(item));
                }
            }
            return EDBExceptionThrowingClass.HandleErrors(longArray);
        }
        #endregion

        #region Helper
        /// <summary>
        /// Wraps a native iterator handle; the returned enumerable keeps that handle and deletes it
        /// in its finalizer.
        /// </summary>
        internal static IEnumerable<T> GetEnumerator<T>(IntPtr iteratorHandle, LayoutObjType iterationItemType) where T : LayoutObj
        {
            return EDBExceptionThrowingClass.HandleErrors(new LayoutObjEnumerable<T>(iteratorHandle, iterationItemType));
        }

        /// <summary>
        /// Holds the original iterator and never advances it. Each GetEnumerator call gives the new
        /// enumerator its own clone, so the sequence can be enumerated more than once.
        /// </summary>
        internal class LayoutObjEnumerable<T> : IEnumerable<T> where T : LayoutObj
        {
            private IntPtr iterHdl = IntPtr.Zero;
            LayoutObjType type;
            public LayoutObjEnumerable(IntPtr iteratorHandle, LayoutObjType LayoutObjType) { iterHdl = iteratorHandle; type = LayoutObjType; }

            /// <summary>
            /// The original iterator is released here, when the garbage collector finalizes this
            /// object, not when an enumerator finishes.
            /// </summary>
            ~LayoutObjEnumerable()
            {
                EDBLayoutObj_IteratorDelete(iterHdl, type);
            }

            public IEnumerator<T> GetEnumerator()
            {
                return new LayoutObjEnumerator<T>(EDBLayoutObj_IteratorClone(iterHdl, type), type);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Walks a cloned native iterator. beginHdl keeps a further clone of the start position so
        /// that Reset can rewind, and Dispose deletes both clones.
        /// </summary>
        internal class LayoutObjEnumerator<T> : IEnumerator<T>, System.IDisposable where T : LayoutObj
        {
            private bool atBeginning = true;
            private IntPtr beginHdl = IntPtr.Zero;
            private IntPtr iterHdl = IntPtr.Zero;
            private IntPtr itemHdl = IntPtr.Zero;
            LayoutObjType type;

            public LayoutObjEnumerator(IntPtr iteratorHandle, LayoutObjType iterationItemType)
            {
                type = iterationItemType;
                beginHdl = EDBLayoutObj_IteratorClone(iteratorHandle, type);
                iterHdl = iteratorHandle;
                itemHdl = IntPtr.Zero;
            }

            public bool MoveNext()
            {
                // Once the native iterator has returned a zero handle, later calls skip the native
                // call and keep returning false. With two items, the calls give true, true, then
                // false, and every call after that returns false without touching the native side.
                if (atBeginning || itemHdl != IntPtr.Zero)
                {
                    atBeginning = false;
                    itemHdl = EDBLayoutObj_IteratorGetNext(iterHdl, type);
                }
                return itemHdl != IntPtr.Zero;
            }

            /// <summary>
            /// Rewinds by deleting the advanced iterator and cloning beginHdl again; beginHdl
            /// itself is left intact for further resets.
            /// </summary>
            public void Reset()
            {
                EDBLayoutObj_IteratorDelete(iterHdl, type);
                atBeginning = true;
                iterHdl = EDBLayoutObj_IteratorClone(beginHdl, type);
                itemHdl = IntPtr.Zero;
            }

            public T Current
            {
                get
                {
                    // Picks the factory from the iteration type given at construction, not from
                    // the item itself; any type not listed falls back to Connectable.Create.
                    T result = default(T);
                    if (type == LayoutObjType.Net)
                        result = (T)(object)Net.Create(itemHdl);
                    else if (type == LayoutObjType.NetClass)
                        result = (T)(object)NetClass.Create(itemHdl);
                    else if (type == LayoutObjType.DifferentialPair)
                        result = (T)(object)DifferentialPair.Create(itemHdl);
                    else if (type == LayoutObjType.ExtendedNet)
                        result = (T)(object)ExtendedNet.Create(itemHdl);
                    else
                        result = (T)(object)Connectable.Create(itemHdl);
                    return EDBExceptionThrowingClass.HandleErrors(result);
                }
            }
            object IEnumerator.Current
            {
                get { return Current; }
            }

            void System.IDisposable.Dispose()
            {
                EDBLayoutObj_IteratorDelete(iterHdl, type);
                EDBLayoutObj_IteratorDelete(beginHdl, type);
                iterHdl = IntPtr.Zero;
                itemHdl = IntPtr.Zero;
            }
        }
        #endregion
    }
}
