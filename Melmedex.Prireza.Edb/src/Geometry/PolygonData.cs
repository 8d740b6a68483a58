/*
 * Represents a polygon that lives in the native EDBCWrapper library and is reached through the
 * handle EDBHandle. Constructors build it from plain coordinates, or from value handles when any
 * coordinate is parametric. Arcs are stored as an extra point entry carrying the arc height,
 * placed between the two endpoints of the arc. Queries and in-place transforms are forwarded to
 * the native functions, and their results pass through EDBExceptionThrowingClass.HandleErrors.
 * Operations that can yield several polygons get native handles back through a long-vector
 * callback into a NonNullReturnValueCapturer, and each handle is wrapped in a new owning
 * PolygonData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Geometry
{
    /// <summary>
    /// Each instance holds one native polygon handle inherited from ObjBase. Instances built here,
    /// or wrapped from handles returned by native calls, are marked IsOwner, and the finalizer
    /// hands the handle to EDBPolygonData_Delete.
    /// </summary>
    public class PolygonData : ObjBase
    {
        #region Marshalling

        /// <summary>
        /// Every entry point below uses the Cdecl convention. Those returning bool marshal it as a
        /// one-byte U1 value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPolygonData_Create([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] xs, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] ys, int cnt, PolygonSense sense, bool closed);
        /// <summary>
        /// Takes arrays of native value handles instead of doubles, so parametric coordinates can
        /// be passed through. Both arrays share the length given in size.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPolygonData_CreateValue([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] IntPtr[] xs, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] IntPtr[] ys, int size, PolygonSense sense, bool closed);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBPolygonData_Delete(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBPolygonData_Clear(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBPolygonData_Size(IntPtr fp);

        /// <summary>
        /// GetPoint uses the bool result to choose a path: true means plain doubles were written,
        /// and false makes it fall back to EDBPolygonData_GetPointValue.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_GetPoint(IntPtr fp, int idx, out double x, out double y);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_SetPoint(IntPtr fp, int idx, double x, double y);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_GetPointValue(IntPtr fp, int idx, out IntPtr x, out IntPtr y);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_SetPointValue(IntPtr fp, int idx, IntPtr x, IntPtr y);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_IsParametric(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_IsClosed(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_IsHole(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_HasArcs(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_IsCircle(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_IsBox(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_HasSelfIntersections(IntPtr fp, double tol);
        /// <summary>
        /// Result polygons are not returned directly; the native side reports their handles as a
        /// vector of longs through lvecRetFunc.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_RemoveSelfIntersections(IntPtr fp, double tol, SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_IsConvex(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBPolygonData_Area(IntPtr fp);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Move(IntPtr fp, double vx, double vy);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Rotate(IntPtr fp, double ang, double cx, double cy);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Scale(IntPtr fp, double fact, double cx, double cy);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_MirrorX(IntPtr fp, double x);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_GetBBox(IntPtr fp, out double llx, out double lly, out double urx, out double ury);
        /// <summary>
        /// Returns a new native polygon handle, which GetConvexHull wraps through the internal
        /// constructor.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPolygonData_GetConvexHull([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] xs, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] ys, int cnt);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_GetBoundingCircleCenter(IntPtr fp, out double x, out double y);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBPolygonData_GetBoundingCircleRadius(IntPtr fp);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_PointInPolygon(IntPtr fp, double px, double py);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_CircleIntersectsPolygon(IntPtr fp, double cx, double cy, double r);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBPolygonData_GetIntersectionType(IntPtr fp, IntPtr ofp, double tol);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_GetClosestPoint(IntPtr fp, double x, double y, out double clsx, out double clsy);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_GetClosestPoints(IntPtr fp, IntPtr ofp, out double clsx1, out double clsy1, out double clsx2, out double clsy2);

        /// <summary>
        /// The polygon arrays are passed by handle only. The resulting polygons come back through
        /// lvecRetFunc, as they do for the other set operations below.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Unite([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] fps, int size, SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Intersect([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] fps1, int size1, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] fps2, int size2, SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Subtract([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] fps1, int size1, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] fps2, int size2, SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Xor([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] fps1, int size1, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] IntPtr[] fps2, int size2, SetLongVectorReturnValue lvecRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Expand(IntPtr fp, double offset, double tol, bool round_corner, double trunc_dist, SetLongVectorReturnValue lvecRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_AddHole(IntPtr fp, IntPtr hole);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPolygonData_GetPolygonWithoutArcs(IntPtr fp, double maxChordError, double maxArcAngle, int maxPoints);
        /// <summary>
        /// Fills two double vectors, x and y, through separate callbacks; NormalizedPoints reads
        /// them by index.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_GetPointsInIntendedSense(IntPtr fp, int npts, SetDoubleVectorReturnValue xlist, SetDoubleVectorReturnValue ylist);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPolygonData_Defeature(IntPtr fp, double tol);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPolygonData_Get2DAlphaShape([MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] xs, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] ys, int npts, double alpha, SetLongVectorReturnValue alphaShapes);

        #endregion

        /// <summary>
        /// Wraps a handle produced by a native call, such as a set operation, hull, defeature or
        /// arc removal, and takes ownership of it.
        /// </summary>
        internal PolygonData(IntPtr hdb)
            : base(hdb)
        {
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Runs on garbage collection and passes the stored handle to the native delete; it does
        /// not check IsOwner.
        /// </summary>
        ~PolygonData()
        {
            EDBPolygonData_Delete(EDBHandle);
        }

        /// <summary>
        /// Builds the four corners in the order lower-left, lower-right, upper-right, upper-left.
        /// For example, (0,0,2,1) gives (0,0), (2,0), (2,1), (0,1), which is counterclockwise when
        /// the lower-left coordinates are the smaller ones.
        /// </summary>
        public PolygonData(double xLowerLeft, double yLowerLeft, double xUpperRight, double yUpperRight)
            : this(new List<PointData>
            {
                new PointData(xLowerLeft, yLowerLeft),
                new PointData(xUpperRight, yLowerLeft),
                new PointData(xUpperRight, yUpperRight),
                new PointData(xLowerLeft, yUpperRight)
            })
        {
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Builds a closed circle from two real points and two arc-height entries. Center (0,0)
        /// with r=1 gives (1,0), arc -1, (-1,0), arc -1, so each half of the circle is one arc with
        /// height -r.
        /// </summary>
        public PolygonData(double xCenter, double yCenter, double r)
            : this(new List<PointData>
            {
                new PointData(xCenter + r, yCenter),
                new PointData(-r),
                new PointData(xCenter - r, yCenter),
                new PointData(-r)
            })
        {
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Creates the native polygon with counterclockwise sense on both paths. An empty list
        /// calls HandleErrors and then throws ArgumentException before any native object exists.
        /// </summary>
        public PolygonData(IList<PointData> points, bool closed = true)
        {
            if (points.Count() <= 0)
            {
                EDBExceptionThrowingClass.HandleErrors();
                throw new ArgumentException("At lest one point is required");
            }

            IsOwner = true;
            double[] xs = new double[points.Count()];
            double[] ys = new double[points.Count()];
            int idx = 0;
            // Copies plain coordinates until the first point with a parametric X or Y. The break
            // leaves idx smaller than the point count, and that selects the value path below.
            foreach (PointData p in points)
            {
                if (p.X.IsParametric() || p.Y.IsParametric())
                {
                    break;
                }

                xs[idx] = p.X.ToDouble();
                ys[idx] = p.Y.ToDouble();
                ++idx;
            }

            if (idx < points.Count())
            {
                // There are parametric points; We'll panic and create a value poly
                IntPtr[] xvals = new IntPtr[points.Count()];
                IntPtr[] yvals = new IntPtr[points.Count()];
                idx = 0;
                // On this path every point, parametric or not, is passed as a value handle, so
                // nothing from the double arrays is used.
                foreach (PointData p in points)
                {
                    xvals[idx] = p.X.GetValueHandle();
                    yvals[idx] = p.Y.GetValueHandle();
                    ++idx;
                }

                EDBHandle = EDBPolygonData_CreateValue(xvals, yvals, points.Count(), PolygonSense.SenseCounterClockwise, closed);
            }
            else
            {
                EDBHandle = EDBPolygonData_Create(xs, ys, points.Count(), PolygonSense.SenseCounterClockwise, closed);
            }
            // The input points go to HandleErrors along with the error check.
            EDBExceptionThrowingClass.HandleErrors(points.ToList<object>());
        }

        /// <summary>
        /// Each segment adds its Start and, for an arc, an arc-height entry after it. The End of a
        /// segment is added only for the last one, so each following Start stands in for it. For
        /// example, a line A-&gt;B followed by an arc B-&gt;C with height h gives [A, B, h, C]. An
        /// empty list makes Last() throw InvalidOperationException.
        /// </summary>
        public static PolygonData CreateFromArcs(IList<ArcData> segments, bool closed)
        {
            List<PointData> points = new List<PointData>();
            foreach (var seg in segments)
            {
                points.Add(seg.Start);
                if (!seg.IsSegment())
                {
                    points.Add(new PointData(seg.Height));
                }
            }
            points.Add(segments.Last().End);

            return EDBExceptionThrowingClass.HandleErrors(new PolygonData(points, closed));
        }

        /// <summary>
        /// Item1 is used as the lower-left corner and Item2 as the upper-right corner, with both
        /// converted to double through explicit casts.
        /// </summary>
        public static PolygonData CreateFromBBox(Tuple<PointData, PointData> bbox)
        {
            return EDBExceptionThrowingClass.HandleErrors(new PolygonData((double)bbox.Item1.X, (double)bbox.Item1.Y, (double)bbox.Item2.X, (double)bbox.Item2.Y));
        }

        /// <summary>
        /// Lazy sequence: Count is read from the native side on every loop test, so the number of
        /// points is checked again at each step.
        /// </summary>
        public IEnumerable<PointData> Points
        {
            get
            {
                for (uint ii = 0; ii < Count; ++ii)
                {
                    yield return EDBExceptionThrowingClass.HandleErrors(GetPoint(ii));
                }
            }
        }

        /// <summary>
        /// Because this is an iterator, the native call runs on the first MoveNext and not when the
        /// property is read. Count is taken once before that call, and exactly that many entries
        /// are read from each captured vector.
        /// </summary>
        public IEnumerable<PointData> NormalizedPoints
        {
            get
            {
                int numPoints = Count;
                NonNullReturnValueCapturer xvec = new NonNullReturnValueCapturer();
                NonNullReturnValueCapturer yvec = new NonNullReturnValueCapturer();
                // The bool result is not checked; the loop relies on both vectors holding at least
                // numPoints entries.
                EDBPolygonData_GetPointsInIntendedSense(EDBHandle, numPoints, xvec.SetDoubleVector, yvec.SetDoubleVector);
                for (int i = 0; i < numPoints; i++)
                {
                    yield return EDBExceptionThrowingClass.HandleErrors(new PointData(xvec.DoubleVectorReturnValue[i], yvec.DoubleVectorReturnValue[i]));
                }
            }
        }

        /// <summary>
        /// Each read queries the native polygon and does not cache the result.
        /// </summary>
        public int Count => EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_Size(EDBHandle));

        public void Clear()
        {
            EDBPolygonData_Clear(EDBHandle);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Walks the point entries and turns each pair of real points into an ArcData. A following
        /// arc entry supplies the height and is skipped. Closed polygons wrap from the last point
        /// to index 0, while open ones stop at the last point. For example, closed [A, h, B, C]
        /// gives A-B (h), B-C (0), C-A (0), and open [A, h, B] gives only A-B (h).
        /// </summary>
        public IList<ArcData> GetArcData()
        {
            if (IsParametric())
                throw new Exception("Cannot get parametric ArcData");
            List<ArcData> segments = new List<ArcData>();
            // A count of 0 never enters the loop, because i < 0 is false for an unsigned value.
            // That guards the count-1 arithmetic below from running when it would wrap.
            uint count = (uint)Count;

            for (uint i = 0; i < count;)
            {
                // IsClosed is queried natively on each pass. For an open polygon, the last point
                // has no outgoing segment.
                if (!IsClosed() && i == count-1)
                {
                    break;
                }

                var pt = GetPoint(i);
                // Advancing i past the current point here, and again past an arc entry below, is
                // what keeps arc entries from being treated as segment starts.
                uint next_index = (i < count - 1) ? i + 1 : 0;
                ++i;

                var next_pt = GetPoint(next_index);
                double height = 0.0;
                // An arc entry lies between two real points, so the segment end is the entry after
                // it, wrapping to 0 at the end of the list.
                if (next_pt.IsArc())
                {
                    height = (double)next_pt.GetArcHeight();
                    next_index = (next_index < count - 1) ? next_index + 1 : 0;
                    ++i;
                    next_pt = GetPoint(next_index);
                }

                segments.Add(new ArcData(pt, next_pt, height));
            }

            return EDBExceptionThrowingClass.HandleErrors(segments);
        }

        /// <summary>
        /// Tries plain coordinates first. If the native call reports they are not available, it
        /// reads value handles instead and wraps them in Value, and the result of that second call
        /// is not checked.
        /// </summary>
        public PointData GetPoint(uint index)
        {
            double x = 0.0;
            double y = 0.0;
            if (EDBPolygonData_GetPoint(EDBHandle, (int)index, out x, out y))
            {
                return EDBExceptionThrowingClass.HandleErrors(new PointData(x, y));
            }
            IntPtr xp, yp;
            EDBPolygonData_GetPointValue(EDBHandle, (int)index, out xp, out yp);
            return EDBExceptionThrowingClass.HandleErrors(new PointData(new Value(xp), new Value(yp)));
        }

        /// <summary>
        /// Parametric points are written as value handles, and the point itself is handed to
        /// HandleErrors. Plain points are written as doubles through explicit casts.
        /// </summary>
        public bool SetPoint(uint index, PointData point)
        {
            if (point.IsParametric())
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_SetPointValue(EDBHandle, (int)index, point.X.GetValueHandle(), point.Y.GetValueHandle()), new List<object> { point });
            }
            else
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_SetPoint(EDBHandle, (int)index, (double)point.X, (double)point.Y));
            }
        }

        /// <summary>
        /// Uses the same native setters as SetPoint, but with index -1 instead of a real index.
        /// </summary>
        public bool AddPoint(PointData point)
        {
            if (point.IsParametric())
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_SetPointValue(EDBHandle, -1, point.X.GetValueHandle(), point.Y.GetValueHandle()), new List<object> { point });
            }
            else
            {
                return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_SetPoint(EDBHandle, -1, (double)point.X, (double)point.Y));
            }
        }

        public bool IsParametric()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_IsParametric(EDBHandle));
        }

        public bool IsClosed()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_IsClosed(EDBHandle));
        }

        public bool IsHole()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_IsHole(EDBHandle));
        }

        public bool HasArcs()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_HasArcs(EDBHandle));
        }

        /// <summary>
        /// Enumerates Holes lazily; Any stops after the first hole it finds.
        /// </summary>
        public bool HasHoles()
        {
            return EDBExceptionThrowingClass.HandleErrors(Holes.Any());
        }

        public bool IsCircle()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_IsCircle(EDBHandle));
        }

        public bool IsBox()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_IsBox(EDBHandle));
        }

        public bool HasSelfIntersections(double tolerance = 1e-9)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_HasSelfIntersections(EDBHandle, tolerance));
        }

        /// <summary>
        /// A false native result calls HandleErrors and returns null rather than an empty list. On
        /// success, each captured long is a native polygon handle and is wrapped as an owning
        /// PolygonData.
        /// </summary>
        public IList<PolygonData> RemoveSelfIntersections(double tol = 1e-9)
        {
            var nret = new NonNullReturnValueCapturer();
            var vret = new SetLongVectorReturnValue(nret.SetLongVector);

            if (!EDBPolygonData_RemoveSelfIntersections(EDBHandle, tol, vret))
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }

            List<PolygonData> pdc = new List<PolygonData>();
            foreach (var obj in nret.LongVectorAsObjectList)
            {
                IntPtr iperimObj = new IntPtr((long)obj);
                pdc.Add(new PolygonData(iperimObj));
            }

            return EDBExceptionThrowingClass.HandleErrors(pdc);
        }

        public bool IsConvex()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_IsConvex(EDBHandle));
        }

        public double Area()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_Area(EDBHandle));
        }

        /// <summary>
        /// Changes this polygon in place, and the native bool result is discarded. The same holds
        /// for Rotate, Scale and MirrorX.
        /// </summary>
        public void Move(PointData vector)
        {
            EDBPolygonData_Move(EDBHandle, (double)vector.X, (double)vector.Y);
            EDBExceptionThrowingClass.HandleErrors();
        }

        public void Rotate(double angle, PointData center)
        {
            EDBPolygonData_Rotate(EDBHandle, angle, (double)center.X, (double)center.Y);
            EDBExceptionThrowingClass.HandleErrors();
        }

        public void Scale(double factor, PointData center)
        {
            EDBPolygonData_Scale(EDBHandle, factor, (double)center.X, (double)center.Y);
            EDBExceptionThrowingClass.HandleErrors();
        }

        public void MirrorX(double x)
        {
            EDBPolygonData_MirrorX(EDBHandle, x);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The 1,1,0,0 starting values form an inverted box, with lower-left greater than
        /// upper-right. GetBBoxOfBoxes treats such a box as empty and skips it. The native call
        /// overwrites them through its out parameters.
        /// </summary>
        public Tuple<PointData, PointData> GetBBox()
        {
            double x1 = 1.0;
            double y1 = 1.0;
            double x2 = 0.0;
            double y2 = 0.0;
            EDBPolygonData_GetBBox(EDBHandle, out x1, out y1, out x2, out y2);
            return EDBExceptionThrowingClass.HandleErrors(new Tuple<PointData, PointData>(new PointData(x1, y1), new PointData(x2, y2)));
        }

        /// <summary>
        /// A null list returns the inverted (1,1)-(0,0) box. Otherwise each polygon's box is
        /// collected and merged by GetBBoxOfBoxes.
        /// </summary>
        public static Tuple<PointData, PointData> GetBBoxOfPolygons(IList<PolygonData> polygons)
        {
            double x1 = 1.0;
            double y1 = 1.0;
            double x2 = 0.0;
            double y2 = 0.0;
            if (polygons == null)
                return EDBExceptionThrowingClass.HandleErrors(new Tuple<PointData, PointData>(new PointData(x1, y1), new PointData(x2, y2)));

            var boxes = new List<Tuple<PointData, PointData>>();
            foreach (PolygonData polygon in polygons)
                boxes.Add(polygon.GetBBox());

            return EDBExceptionThrowingClass.HandleErrors(GetBBoxOfBoxes(boxes));
        }

        /// <summary>
        /// Skips any input box whose lower-left exceeds its upper-right. The first valid box
        /// replaces the inverted start, and later ones widen the result with Min and Max. For
        /// example, (0,0)-(2,1) and (1,-1)-(3,0.5) merge to (0,-1)-(3,1). With a null list, an
        /// empty list, or only inverted boxes, the result stays (1,1)-(0,0).
        /// </summary>
        public static Tuple<PointData, PointData> GetBBoxOfBoxes(IList<Tuple<PointData, PointData>> boxes)
        {
            double x1 = 1.0;
            double y1 = 1.0;
            double x2 = 0.0;
            double y2 = 0.0;
            if (boxes != null)
            {
                foreach (var bbox in boxes)
                {
                    // The comparison is strict, so a zero-width or zero-height box still counts as
                    // valid.
                    if ((double)bbox.Item1.X > (double)bbox.Item2.X || (double)bbox.Item1.Y > (double)bbox.Item2.Y)
                        continue;

                    // This test is true only while the running box is still the inverted start, so
                    // the first valid box is copied in whole instead of being combined with the
                    // placeholder values.
                    if (x1 > x2 || y1 > y2)
                    {
                        x1 = (double)bbox.Item1.X;
                        y1 = (double)bbox.Item1.Y;
                        x2 = (double)bbox.Item2.X;
                        y2 = (double)bbox.Item2.Y;
                    }
                    else
                    {
                        x1 = Math.Min((double)bbox.Item1.X, x1);
                        y1 = Math.Min((double)bbox.Item1.Y, y1);
                        x2 = Math.Max((double)bbox.Item2.X, x2);
                        y2 = Math.Max((double)bbox.Item2.Y, y2);
                    }
                }
            }

            return EDBExceptionThrowingClass.HandleErrors(new Tuple<PointData, PointData>(new PointData(x1, y1), new PointData(x2, y2)));
        }

        public static PolygonData GetConvexHull(IList<PointData> pts)
        {
            if (pts.Count() <= 0)
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }

            double[] xs = pts.Select(p => p.X.ToDouble()).ToArray();
            double[] ys = pts.Select(p => p.Y.ToDouble()).ToArray();
            return EDBExceptionThrowingClass.HandleErrors(new PolygonData(EDBPolygonData_GetConvexHull(xs, ys, pts.Count())), pts.ToList<object>());
        }

        /// <summary>
        /// Replaces arcs in each polygon with straight segments using the default settings, then
        /// takes one hull over all resulting points. An empty list reaches GetConvexHull with no
        /// points and returns null.
        /// </summary>
        public static PolygonData GetConvexHullOfPolygons(IList<PolygonData> polys)
        {
            var pts = new List<PointData>();

            foreach (var poly in polys)
            {
                var np = poly.GetPolygonWithoutArcs();
                pts.AddRange(np.Points);
            }

            return GetConvexHull(pts);
        }

        /// <summary>
        /// The default maxArcAngle of π/6 is 30 degrees. All three limits are passed to the native
        /// side unchanged.
        /// </summary>
        public PolygonData GetPolygonWithoutArcs(double maxChordError = 0, double maxArcAngle = Math.PI/6, int maxPoints = 8)
        {
            return EDBExceptionThrowingClass.HandleErrors(new PolygonData(EDBPolygonData_GetPolygonWithoutArcs(EDBHandle, maxChordError, maxArcAngle, maxPoints)));
        }

        /// <summary>
        /// Returns a new polygon wrapped from the native result; this polygon is not modified.
        /// </summary>
        public PolygonData Defeature(double Tolerance)
        {
            return EDBExceptionThrowingClass.HandleErrors(new PolygonData(EDBPolygonData_Defeature(EDBHandle, Tolerance)));
        }

        /// <summary>
        /// The native bool result is not checked before the coordinates are used.
        /// </summary>
        public PointData GetBoundingCircleCenter()
        {
            double x = 0.0;
            double y = 0.0;
            EDBPolygonData_GetBoundingCircleCenter(EDBHandle, out x, out y);
            return EDBExceptionThrowingClass.HandleErrors(new PointData(x, y));
        }

        public double GetBoundingCircleRadius()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_GetBoundingCircleRadius(EDBHandle));
        }

        public bool PointInPolygon(PointData point)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_PointInPolygon(EDBHandle, (double)point.X, (double)point.Y));
        }

        public bool CircleIntersectsPolygon(PointData center, double radius)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_CircleIntersectsPolygon(EDBHandle, (double)center.X, (double)center.Y, radius));
        }

        /// <summary>
        /// Returns the raw int code from the native side; this class does not interpret it.
        /// </summary>
        public int GetIntersectionType(PolygonData polygon, double tolerance = 1e-9)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPolygonData_GetIntersectionType(EDBHandle, polygon.EDBHandle, tolerance), new List<object> { polygon });
        }

        public PointData GetClosestPoint(PointData point)
        {
            double x = 0.0, y = 0.0;
            EDBPolygonData_GetClosestPoint(EDBHandle, (double)point.X, (double)point.Y, out x, out y);
            return EDBExceptionThrowingClass.HandleErrors(new PointData(x, y));
        }

        /// <summary>
        /// On failure, both out points are set to (0,0), false is returned, and the other polygon
        /// is handed to HandleErrors.
        /// </summary>
        public bool GetClosestPoints(PolygonData polygon, out PointData point1, out PointData point2)
        {
            double x1 = 0.0, y1 = 0.0;
            double x2 = 0.0, y2 = 0.0;
            if (EDBPolygonData_GetClosestPoints(EDBHandle, polygon.EDBHandle, out x1, out y1, out x2, out y2))
            {
                point1 = new PointData(x1, y1);
                point2 = new PointData(x2, y2);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            else
            {
                point1 = new PointData(0, 0);
                point2 = new PointData(0, 0);
                return EDBExceptionThrowingClass.HandleErrors(false, new List<object> { polygon });
            }
        }

        /// <summary>
        /// Delegates to the static overload with a two-item list holding this polygon and the
        /// argument.
        /// </summary>
        public IList<PolygonData> Unite(PolygonData polygon)
        {
            return EDBExceptionThrowingClass.HandleErrors(Unite(new List<PolygonData>
            {
                this,
                polygon
            }));
        }

        /// <summary>
        /// An empty list calls HandleErrors and returns null. The native bool result is not
        /// checked; the returned list holds however many handles were captured, possibly none.
        /// </summary>
        public static IList<PolygonData> Unite(IList<PolygonData> polygons)
        {
            if (polygons.Count() <= 0)
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }

            var nret = new NonNullReturnValueCapturer();
            var vret = new SetLongVectorReturnValue(nret.SetLongVector);

            IntPtr[] ptrs = new IntPtr[polygons.Count()];
            int idx = 0;
            foreach (PolygonData polygon in polygons)
            {
                ptrs[idx++] = polygon.EDBHandle;
            }

            EDBPolygonData_Unite(ptrs, polygons.Count(), vret);

            var pdc = new List<PolygonData>();
            foreach (var obj in nret.LongVectorAsObjectList)
            {
                IntPtr iperimObj = new IntPtr((long)obj);
                pdc.Add(new PolygonData(iperimObj));
            }

            return EDBExceptionThrowingClass.HandleErrors(pdc, polygons.ToList<object>());
        }

        /// <summary>
        /// Delegates to the static overload, with this polygon as the only first operand and the
        /// argument as the only second operand.
        /// </summary>
        public IList<PolygonData> Intersect(PolygonData polygon)
        {
            return EDBExceptionThrowingClass.HandleErrors(Intersect(new List<PolygonData>
            {this},
            new List<PolygonData>
            {polygon}
            ));
        }

        /// <summary>
        /// If either list is empty, HandleErrors is called and null is returned. Otherwise both
        /// handle arrays are passed in order, the captured handles are wrapped as owning polygons,
        /// and all inputs from both lists go to HandleErrors.
        /// </summary>
        public static IList<PolygonData> Intersect(IList<PolygonData> polygons1, IList<PolygonData> polygons2)
        {
            if (polygons1.Count() <= 0 || polygons2.Count() <= 0)
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }

            var nret = new NonNullReturnValueCapturer();
            var vret = new SetLongVectorReturnValue(nret.SetLongVector);

            IntPtr[] ptrs1 = new IntPtr[polygons1.Count()];
            int idx = 0;
            foreach (PolygonData polygon in polygons1)
            {
                ptrs1[idx++] = polygon.EDBHandle;
            }

            IntPtr[] ptrs2 = new IntPtr[polygons2.Count()];
            idx = 0;
            foreach (PolygonData polygon in polygons2)
            {
                ptrs2[idx++] = polygon.EDBHandle;
            }

            EDBPolygonData_Intersect(ptrs1, polygons1.Count(), ptrs2, polygons2.Count(), vret);

            var pdc = new List<PolygonData>();
            foreach (var obj in nret.LongVectorAsObjectList)
            {
                IntPtr iperimObj = new IntPtr((long)obj);
                pdc.Add(new PolygonData(iperimObj));
            }

            List<object> pdo = polygons1.ToList<object>();
            pdo.AddRange(polygons2);
            
            return EDBExceptionThrowingClass.HandleErrors(pdc, pdo);
        }

        public IList<PolygonData> Subtract(PolygonData polygon)
        {
            return EDBExceptionThrowingClass.HandleErrors(Subtract(new List<PolygonData>
            {this},
            new List<PolygonData>
            {polygon}));
        }

        /// <summary>
        /// Same flow as Intersect: either list being empty gives null, and the native bool result
        /// is not checked. The first list is the left operand and the second is the right one.
        /// </summary>
        public static IList<PolygonData> Subtract(IList<PolygonData> polygons1, IList<PolygonData> polygons2)
        {
            if (polygons1.Count() <= 0 || polygons2.Count() <= 0)
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }

            var nret = new NonNullReturnValueCapturer();
            var vret = new SetLongVectorReturnValue(nret.SetLongVector);

            IntPtr[] ptrs1 = new IntPtr[polygons1.Count()];
            int idx = 0;
            foreach (PolygonData polygon in polygons1)
            {
                ptrs1[idx++] = polygon.EDBHandle;
            }

            IntPtr[] ptrs2 = new IntPtr[polygons2.Count()];
            idx = 0;
            foreach (PolygonData polygon in polygons2)
            {
                ptrs2[idx++] = polygon.EDBHandle;
            }

            EDBPolygonData_Subtract(ptrs1, polygons1.Count(), ptrs2, polygons2.Count(), vret);

            var pdc = new List<PolygonData>();
            foreach (var obj in nret.LongVectorAsObjectList)
            {
                IntPtr iperimObj = new IntPtr((long)obj);
                pdc.Add(new PolygonData(iperimObj));
            }

            List<object> pdo = polygons1.ToList<object>();
            pdo.AddRange(polygons2);

            return EDBExceptionThrowingClass.HandleErrors(pdc, pdo);
        }

        public IList<PolygonData> Xor(PolygonData polygon)
        {
            return EDBExceptionThrowingClass.HandleErrors(Xor(new List<PolygonData>
            {this},
            new List<PolygonData>
            {polygon}
            ));
        }

        /// <summary>
        /// Unlike Intersect and Subtract, this method has no empty-list test. Empty lists go to the
        /// native call as zero-length arrays with a count of 0.
        /// </summary>
        public static IList<PolygonData> Xor(IList<PolygonData> polygons1, IList<PolygonData> polygons2)
        {
            var nret = new NonNullReturnValueCapturer();
            var vret = new SetLongVectorReturnValue(nret.SetLongVector);

            IntPtr[] ptrs1 = new IntPtr[polygons1.Count()];
            int idx = 0;
            foreach (PolygonData polygon in polygons1)
            {
                ptrs1[idx++] = polygon.EDBHandle;
            }

            IntPtr[] ptrs2 = new IntPtr[polygons2.Count()];
            idx = 0;
            foreach (PolygonData polygon in polygons2)
            {
                ptrs2[idx++] = polygon.EDBHandle;
            }

            EDBPolygonData_Xor(ptrs1, polygons1.Count(), ptrs2, polygons2.Count(), vret);

            var pdc = new List<PolygonData>();
            foreach (var obj in nret.LongVectorAsObjectList)
            {
                IntPtr iperimObj = new IntPtr((long)obj);
                pdc.Add(new PolygonData(iperimObj));
            }

            List<object> pdo = polygons1.ToList<object>();
            pdo.AddRange(polygons2);

            return EDBExceptionThrowingClass.HandleErrors(pdc, pdo);
        }

        /// <summary>
        /// max_corner_extension is passed as the native trunc_dist argument. A false native result
        /// gives null; otherwise the captured handles become new owning polygons, and this polygon
        /// is left unchanged.
        /// </summary>
        public IList<PolygonData> Expand(double offset, double tol, bool round_corner, double max_corner_extension)
        {
            var nret = new NonNullReturnValueCapturer();
            var vret = new SetLongVectorReturnValue(nret.SetLongVector);
            if (!EDBPolygonData_Expand(EDBHandle, offset, tol, round_corner, max_corner_extension, vret))
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }

            var pdc = new List<PolygonData>();
            foreach (var obj in nret.LongVectorAsObjectList)
            {
                IntPtr iperimObj = new IntPtr((long)obj);
                pdc.Add(new PolygonData(iperimObj));
            }

            return EDBExceptionThrowingClass.HandleErrors(pdc);
        }

        /// <summary>
        /// The native bool result is discarded, and the hole polygon is handed to HandleErrors.
        /// </summary>
        public void AddHole(PolygonData hole)
        {
            EDBPolygonData_AddHole(EDBHandle, hole.EDBHandle);
            EDBExceptionThrowingClass.HandleErrors(new List<object> { hole });
        }

        /// <summary>
        /// Lazy: the HoleIterator is created over this polygon's handle only when enumeration
        /// starts, and each hole passes through HandleErrors as it is yielded.
        /// </summary>
        public IEnumerable<PolygonData> Holes
        {
            get
            {
                var enumerator = new HoleIterator(EDBHandle);
                while (enumerator.MoveNext())
                    yield return EDBExceptionThrowingClass.HandleErrors(enumerator.Current);
            }
        }

        /// <summary>
        /// All or nothing: if any point has a parametric coordinate, HandleErrors is called and
        /// null is returned before any native call. A false native result also gives null. On
        /// success, each captured handle becomes an owning polygon.
        /// </summary>
        public static IList<PolygonData> Get2DAlphaShape(IList<PointData> pts, double alpha)
        {
            var retCapturer = new NonNullReturnValueCapturer();
            var lvecRetFunc = new SetLongVectorReturnValue(retCapturer.SetLongVector);
            double[] xs = new double[pts.Count()];
            double[] ys = new double[pts.Count()];
            int idx = 0;
            foreach (PointData p in pts)
            {
                if (!p.X.IsParametric() && !p.Y.IsParametric())
                {
                    xs[idx] = p.X.ToDouble();
                    ys[idx] = p.Y.ToDouble();
                    ++idx;
                }
                else
                {
                    EDBExceptionThrowingClass.HandleErrors();
                    return null;
                }
            }

            if (!EDBPolygonData_Get2DAlphaShape(xs, ys, pts.Count(), alpha, lvecRetFunc))
            {
                EDBExceptionThrowingClass.HandleErrors();
                return null;
            }

            var plist = new List<PolygonData>();
            foreach (var obj in retCapturer.LongVectorAsObjectList)
            {
                IntPtr iperimObj = new IntPtr((long)obj);
                plist.Add(new PolygonData(iperimObj));
            }

            return EDBExceptionThrowingClass.HandleErrors(plist);
        }
    }
}
