/*
 * Models a circular arc as a start point, an end point and a signed height, and computes its
 * geometry through native EDBCWrapper functions that all take the arc in that same five-number
 * form. Constructors either take the height directly or have native code derive it from a through
 * point, from a radius with direction and size flag, or from a center with direction, after
 * rejecting parametric points. Each native result passes through HandleErrors, either alone or
 * wrapping the returned value. A height of zero is treated as a straight segment, and its sign
 * selects the rotation direction.
 */
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Value = Melmedex.Prireza.Edb.Utility.Value;

namespace Melmedex.Prireza.Edb.Geometry
{
    public class ArcData : EDBExceptionThrowingClass
    {
        private PointData _start;
        private PointData _end;
        /// <summary>
        /// Signed height: zero makes the arc a straight segment, a positive value reads as CW and
        /// left, a negative one as CCW; the fields are only assigned in the constructors.
        /// </summary>
        private double _height;

        /// <summary>
        /// Each import takes the endpoints as separate doubles and returns its results through out
        /// parameters rather than a return value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_HeightFromStartEndThru(double x0, double y0, double x1, double y1, double xt, double yt, out double h);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_HeightFromStartEndRadiusDirBig(double x0, double y0, double x1, double y1, double radius, int dir, bool big, out double h);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_HeightFromStartEndCenterDir(double x0, double y0, double x1, double y1, double xc, double yc, int dir, out double h);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_GetCenter(double x0, double y0, double x1, double y1, double h, out double cx, out double cy);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_GetMidPoint(double x0, double y0, double x1, double y1, double h, out double x, out double y);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_GetRadius(double x0, double y0, double x1, double y1, double h, out double rad);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_GetAngle(double x0, double y0, double x1, double y1, double h, out double ang);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_GetBBox(double x0, double y0, double x1, double y1, double h, out double llx, out double lly, out double urx, out double ury);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBArcData_GetClosestPoints(double ax0, double ay0, double ax1, double ay1, double ah, double bx0, double by0, double bx1, double by1, double bh, out double clsax, out double clsay, out double clsbx, out double clsby);

        public PointData Start
        {
            get
            {
                return _start;
            }
        }

        public PointData End
        {
            get
            {
                return _end;
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }
        }

        /// <summary>
        /// Parametric points are rejected because every later computation reads X and Y as plain
        /// doubles.
        /// </summary>
        public ArcData(PointData start, PointData end, double height)
        {
            if (start.IsParametric() || end.IsParametric())
            {
                throw new Exception("ArcData does not support parameterization");
            }

            _start = start;
            _end = end;
            _height = height;
        }

        /// <summary>
        /// A zero height makes the arc a straight segment from start to end.
        /// </summary>
        public ArcData(PointData start, PointData end) : this(start, end, 0)
        {
        }

        public ArcData(PointData start, PointData thru, PointData end)
        {
            if (start.IsParametric() || thru.IsParametric() || end.IsParametric())
            {
                throw new Exception("ArcData does not support parameterization");
            }

            _start = start;
            _end = end;
            double h = 0;
            // Native code derives the height from the point the arc passes through, and
            // HandleErrors then runs on whatever the call reported.
            EDBArcData_HeightFromStartEndThru(start.X, start.Y, end.X, end.Y, thru.X, thru.Y, out h);
            _height = h;

            HandleErrors();
        }

        public ArcData(PointData start, PointData end, double radius, RotationDirection dir, bool big)
        {
            if (start.IsParametric() || end.IsParametric())
            {
                throw new Exception("ArcData does not support parameterization");
            }

            // Only CW and CCW describe a turn, so Colinear or any other value is refused before
            // the native call.
            if (dir != RotationDirection.CW && dir != RotationDirection.CCW)
            {
                throw new Exception("Invalid RotationDirection for arc");
            }
            _start = start;
            _end = end;

            double h = 0;
            // The direction is passed as its integer enum value, together with the radius and the
            // big flag.
            EDBArcData_HeightFromStartEndRadiusDirBig(start.X, start.Y, end.X, end.Y, radius, (int)dir, big, out h);
            _height = h;

            HandleErrors();
        }

        public ArcData(PointData start, PointData end, RotationDirection dir, PointData center)
        {
            if (start.IsParametric() || end.IsParametric() || center.IsParametric())
            {
                throw new Exception("ArcData does not support parameterization");
            }

            _start = start;
            _end = end;

            double h = 0;
            EDBArcData_HeightFromStartEndCenterDir(start.X, start.Y, end.X, end.Y, center.X, center.Y, (int)dir, out h);
            _height = h;

            HandleErrors();
        }

        public override string ToString()
        {
            // Straight segments print only the two endpoints; otherwise the height is wrapped in
            // an arc-marker PointData, which prints between angle brackets, giving start, <h>,
            // end.
            if (_height == 0)
            {
                return _start.ToString() + " " + _end.ToString();
            }
            else
            {
                PointData p = new PointData(_height);
                return _start.ToString() + " " + p.ToString() + " " + _end.ToString();
            }
        }

        /// <summary>
        /// True only when the height is within accuracy of zero and the endpoints match within
        /// accuracy; the default of 0 demands exact values.
        /// </summary>
        public bool IsPoint(double accuracy = 0)
        {
            // IsSegment with zero height
            if (!IsSegment(accuracy))
            {
                return false;
            }
            // Start and End are the same
            if (!_start.IsEqual(_end, accuracy))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The absolute height is compared, so a small negative height counts the same as a small
        /// positive one.
        /// </summary>
        public bool IsSegment(double accuracy = 0)
        {
            // basically a straight line
            return (Math.Abs(Height) <= accuracy);
        }

        public PointData GetCenter()
        {
            double x, y = 0;
            EDBArcData_GetCenter(_start.X, _start.Y, _end.X, _end.Y, _height, out x, out y);
            return HandleErrors(new PointData(x, y));
        }

        public PointData GetMidPoint()
        {
            double x, y = 0;
            EDBArcData_GetMidPoint(_start.X, _start.Y, _end.X, _end.Y, _height, out x, out y);
            return HandleErrors(new PointData(x, y));
        }

        public double GetRadius()
        {
            double r = 0;
            EDBArcData_GetRadius(_start.X, _start.Y, _end.X, _end.Y, _height, out r);
            return HandleErrors(r);
        }
        
        public PolygonData GetBBox()
        {
            double llx, lly, urx, ury
                 = 0.0;

            EDBArcData_GetBBox(_start.X, _start.Y, _end.X, _end.Y, _height, out llx, out lly, out urx, out ury);
            return HandleErrors(new PolygonData(llx, lly, urx, ury));
        }

        /// <summary>
        /// Compares 4h² with the squared chord length, so the result is true when |height| exceeds
        /// half the chord. For start (0,0) and end (4,0), dist2 is 16: height 3 gives 36 &gt; 16
        /// (true), height 2 gives 16 (false), and height -3 is true.
        /// </summary>
        public bool IsBig()
        {
    
            double dist2 = Math.Pow((_start.X - _end.X), 2) + Math.Pow((_start.Y - _end.Y), 2);
            return HandleErrors(4 * _height * _height > dist2);
        }

        public bool IsLeft()
        {
            return HandleErrors(_height > 0);
        }

        public bool IsCCW()
        {
            return HandleErrors(_height < 0);
        }

        /// <summary>
        /// Positive height maps to CW, negative to CCW and exactly zero to Colinear; no tolerance
        /// is applied.
        /// </summary>
        public RotationDirection GetRotationDirection()
        {
            if (_height > 0)
            {
                return HandleErrors(RotationDirection.CW);
            }
            else if (_height < 0)
            {
                return HandleErrors(RotationDirection.CCW);
            }
            else
            {
                return HandleErrors(RotationDirection.Colinear);
            }
        }

        public double GetAngle()
        {
            double angle = 0;
            EDBArcData_GetAngle(_start.X, _start.Y, _end.X, _end.Y, _height, out angle);
            return HandleErrors(angle);
        }

        /// <summary>
        /// A height of exactly zero returns the chord distance; otherwise the result is radius
        /// times the absolute angle, so direction cannot make it negative. Radius 2 with angle -1.5
        /// gives 3.
        /// </summary>
        public double GetLength()
        {
            if (IsSegment(0))
            {
                return HandleErrors(_start.Distance(_end));
            }
            else
            {
                double angle = Math.Abs(GetAngle());
                return HandleErrors(GetRadius()*angle);
            }
        }

        public IList<PointData> GetPointData()
        {
            // Always three entries: the middle one is an arc-height marker even for a zero height,
            // whereas ToString drops it in that case.
            return HandleErrors(new List<PointData>() { _start, new PointData(_height), _end});
        }

        /// <summary>
        /// For a segment, returns the unnormalized vector from start to end. Otherwise rotates the
        /// center-to-p vector by 90 degrees, counterclockwise when IsCCW and clockwise otherwise. p
        /// is not checked to lie on the arc, and the result's length equals p's distance from the
        /// center. With center (0,0) and p (1,0), CCW gives (0,1) and CW gives (0,-1).
        /// </summary>
        public PointData GetTangentAtPoint(PointData p)
        {
            if (IsSegment(0))
            {
                return HandleErrors(new PointData(_end.X-_start.X,_end.Y-_start.Y));
            }

            PointData center = GetCenter();
            double vx = p.X - center.X;
            double vy = p.Y - center.Y;

            if (IsCCW())
            {
                return HandleErrors(new PointData(-vy, vx));
            }
            else
            {
                return HandleErrors(new PointData(vy, -vx));
            }
        }

        /// <summary>
        /// p receives the closest point on this arc and pa the one on a; both are assigned before
        /// HandleErrors runs.
        /// </summary>
        public void GetClosestPoints(ArcData a, out PointData p, out PointData pa)
        {
            double clsx, clsy, clsax, clsay;
            EDBArcData_GetClosestPoints(_start.X, _start.Y, _end.X, _end.Y, _height, a._start.X, a._start.Y, a._end.X, a._end.Y, a._height,
                    out clsx, out clsy, out clsax, out clsay);
            p = new PointData(clsx, clsy);
            pa = new PointData(clsax, clsay);
            HandleErrors();
        }

        /// <summary>
        /// Angle between two direction vectors as the acos of their normalized dot product, so the
        /// result lies in [0, π] and does not tell which way one turns from the other. Vectors
        /// (1,0) and (0,1) give π/2. A zero-length vector makes the division 0/0, and the result is
        /// NaN.
        /// </summary>
        public double GetAngle(ArcData a)
        {
            // radians
            Func<double, double, double> len = (x, y) => Math.Sqrt(x * x + y * y);
            Func<double, double, double, double, double> ang = (x1, y1, x2, y2) =>
            Math.Acos((x1 * x2 + y1 * y2) / (len(x1, y1) * len(x2, y2)));

            // Chord vectors are compared only when both are straight. If either is curved,
            // tangents at the mutually closest points are used, and a straight one's tangent is
            // still its chord.
            if (IsSegment(0) && a.IsSegment(0))
            {
                double x1 = _end.X - _start.X;
                double y1 = _end.Y - _start.Y;
                double x2 = a._end.X - a._start.X;
                double y2 = a._end.Y - a._start.Y;
                return HandleErrors(ang(x1, y1, x2, y2));
            }

            PointData p1, p2;
            GetClosestPoints(a, out p1, out p2);
            PointData t1, t2;

            t1 = GetTangentAtPoint(p1);
            t2 = a.GetTangentAtPoint(p2);
            return HandleErrors(ang(t1.X, t1.Y, t2.X, t2.Y));
        }
    }
}
