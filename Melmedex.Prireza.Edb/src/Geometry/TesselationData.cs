/*
 * Enumerates the triangles of a native tessellation. Each enumeration of Triangles creates a new
 * iterator. The iterator asks native code for the next position and then fetches that triangle as
 * nine doubles, which become three Point3DData corners. The iterator holds the tessellation handle
 * but does not release it. Only the TesselationData finalizer deletes the native data.
 * Triangle3DData is a plain holder for three 3D points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Geometry
{
    internal class TesselationDataIterator : EDBExceptionThrowingClass, IEnumerator<Triangle3DData>
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTesselationDataIterator_MoveNext(IntPtr tessHdl, out int position);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTesselationDataIterator_GetTriangle(IntPtr tessHdl, int position,
                                                                   ReturnValueCapturer.SetDoubleVectorReturnValue dblRetFunc);

        /// <summary>
        /// Starts at -1 and is overwritten by the position returned from each native MoveNext.
        /// </summary>
        private int mPosition;
        /// <summary>
        /// Borrowed handle that the iterator does not own, which is why its finalizer is empty.
        /// </summary>
        private IntPtr mTesselationData;

        internal TesselationDataIterator(IntPtr tessData)
        {
            mTesselationData = tessData;
            mPosition = -1;
            HandleErrors();
        }
        ~TesselationDataIterator()
        {
        }
        private Triangle3DData mCurrent;

        public Triangle3DData Current
        {
            get { return HandleErrors(mCurrent); }
        }

        object IEnumerator.Current
        {
            get { return HandleErrors<Triangle3DData>(Current); }
        }

        /// <summary>
        /// Iteration ends when the native MoveNext reports no further triangle or GetTriangle fails.
        /// </summary>
        public bool MoveNext()
        {
            bool res = EDBTesselationDataIterator_MoveNext(mTesselationData, out mPosition);
            NonNullReturnValueCapturer retVal = new NonNullReturnValueCapturer();
            // Cleared before the fetch so that a failed GetTriangle leaves Current null instead of
            // repeating the previous triangle.
            mCurrent = null;
            bool getTri = EDBTesselationDataIterator_GetTriangle(mTesselationData, mPosition,
                                                        retVal.SetDoubleVector);
            if (getTri)
            {
                // The doubles are laid out as x, y, z for each corner in turn, using indices 0–2,
                // then 3–5, then 6–8.
                mCurrent = new Triangle3DData(new Point3DData(retVal.DoubleVectorReturnValue[0],
                                                                retVal.DoubleVectorReturnValue[1],
                                                                retVal.DoubleVectorReturnValue[2]),
                                               new Point3DData(retVal.DoubleVectorReturnValue[3],
                                                                retVal.DoubleVectorReturnValue[4],
                                                                retVal.DoubleVectorReturnValue[5]),
                                               new Point3DData(retVal.DoubleVectorReturnValue[6],
                                                                retVal.DoubleVectorReturnValue[7],
                                                                retVal.DoubleVectorReturnValue[8]));
            }
            // Returns true only when the native side reports a next position and a triangle was
            // actually built.
            return HandleErrors(res && Current != null);
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {

        }
    }
    public class TesselationData : ObjBase
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTesselationData_Delete(IntPtr tessHdl);

        internal TesselationData(IntPtr col) : base(col)
        {
            HandleErrors();
        }
        ~TesselationData()
        {
            EDBTesselationData_Delete(EDBHandle);
        }
        /// <summary>
        /// Each enumeration starts a fresh iterator at position -1, so enumerating Triangles twice
        /// walks the triangles from the start both times.
        /// </summary>
        public IEnumerable<Triangle3DData> Triangles
        {
            get
            {
                TesselationDataIterator it = new TesselationDataIterator(EDBHandle);
                while (it.MoveNext())
                {
                    yield return HandleErrors(it.Current);
                }
            }
        }
    }

    public class Triangle3DData
    {
        public Triangle3DData(Point3DData point1, Point3DData point2, Point3DData point3)
        {
            Point1 = point1;
            Point2 = point2;
            Point3 = point3;
        }
        public Point3DData Point1 { get; set; }
        public Point3DData Point2 { get; set; }
        public Point3DData Point3 { get; set; }
    }
}
