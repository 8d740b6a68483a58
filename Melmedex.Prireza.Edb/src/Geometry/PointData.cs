/*
 * Represents a 2D point or vector with Value coordinates, and also serves as an arc-height marker:
 * the single-Value constructor stores the height in X and sets Y to Double.MaxValue, which IsArc
 * detects. Operators build new instances from double coordinates, while Normalize, Move and Rotate
 * change this instance in place. Move and Rotate leave markers untouched. Line distance, the
 * closest point on a line and rotation come from native EDBCWrapper functions, each followed by
 * HandleErrors.
 */
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Geometry
{
    public class PointData : EDBExceptionThrowingClass
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBGeometryPoint_DistanceFromLine(double x, double y, double x1, double y1, double x2, double y2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBGeometryPoint_ClosestPointOnLine(out double x, out double y, double x1, double y1, double x2, double y2);
        
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBGeometryPoint_Rotate(out double x, out double y, double rad, double cx, double cy);
        
        public PointData(Value x, Value y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Builds the marker ArcData uses to carry a height between two endpoints; Y = MaxValue is
        /// the flag, not a coordinate.
        /// </summary>
        public PointData(Value arcHeight)
        {
            X = arcHeight;
            Y = Double.MaxValue;
        }

        public static PointData operator +(PointData a, PointData b)
        {
            return new PointData(a.X.ToDouble() + b.X.ToDouble(), a.Y.ToDouble() + b.Y.ToDouble());
        }

        public static PointData operator -(PointData a, PointData b)
        {
            return new PointData(a.X.ToDouble() - b.X.ToDouble(), a.Y.ToDouble() - b.Y.ToDouble());
        }

        public static PointData operator *(double a, PointData b)
        {
            return new PointData(a * b.X.ToDouble(), a * b.Y.ToDouble());
        }
        public static PointData operator /(PointData a, double b)
        {
            return new PointData(a.X.ToDouble() / b, a.Y.ToDouble() / b);
        }

        public static PointData operator -(PointData a)
        {
            return new PointData(-a.X.ToDouble(), -a.Y.ToDouble());
        }

        public static bool operator ==(PointData a, PointData b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            // Exact double comparison of both coordinates; IsEqual applies a tolerance instead.
            return a.X.ToDouble() == b.X.ToDouble() && a.Y.ToDouble() == b.Y.ToDouble();
        }
        public static bool operator !=(PointData a, PointData b) => !(a == b);
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            PointData p = obj as PointData;
            if ((p) == null)
            {
                return false;
            }
            return (this == p);

        }

        public override int GetHashCode()
        {
            // Evaluates ((391 ^ hx) * 23) ^ hy, because * binds tighter than ^.
            return (17 * 23 ^ X.ToDouble().GetHashCode()) * 23 ^ Y.ToDouble().GetHashCode();
        }

        public override string ToString()
        {
            // Regular points print as (x, y); markers print only the height, as <h>.
            if (!IsArc())
            {
                return "(" + X + ", " + Y + ")";
            }
            else
            {
                return "<" + X + ">";
            }
        }

        public bool IsArc()
        {
            // The comparison is exact, so any point whose Y is exactly Double.MaxValue is treated
            // as a marker.
            return (double)Y == Double.MaxValue;
        }

        public Value GetArcHeight()
        {
            if (IsArc())
            {
                return X;
            }

            // Points that are not markers report a height of 0.
            return 0;
        }

        public bool IsParametric()
        {
            return (X.IsParametric() || Y.IsParametric());
        }

        public bool IsEqual(PointData point, double tolerance = 1e-09) => X.IsEqual(point.X, tolerance) && Y.IsEqual(point.Y, tolerance);

        //Magnitude of Vector
        public double Magnitude()
        {
            // Markers report 0, so their MaxValue Y never enters the square root.
            if (IsArc())
            {
                return 0;
            }

            return Math.Sqrt((double)X * (double)X + (double)Y * (double)Y);
        }

        /// <summary>
        /// IsArc is not checked here, so a marker's MaxValue Y takes part like any coordinate.
        /// </summary>
        public double Distance(PointData point)
        {
            double x = (double)X - (double)point.X;
            double y = (double)Y - (double)point.Y;

            return Math.Sqrt(x * x + y * y);
        }

        //Cross Product
        public double Cross(PointData point)
        {
            // This is the Z component of the 3D cross product: (1,0) cross (0,1) is 1 and (0,1)
            // cross (1,0) is -1, so the sign shows which side one vector lies on relative to the
            // other.
            return ((double)X * (double)point.Y - (double)Y * (double)point.X);
        }


        public double DistanceFromLine(PointData point1, PointData point2)
        {
            return HandleErrors(EDBGeometryPoint_DistanceFromLine(X, Y, point1.X, point1.Y, point2.X, point2.Y));
        }

        public PointData ClosestPointOnLine(PointData point1, PointData point2)
        {
            double x = (double)X;
            double y = (double)Y;

            // The native function receives this point only through x and y, which hold its
            // coordinates before the call and the closest point after it.
            EDBGeometryPoint_ClosestPointOnLine(out x, out y, (double)point1.X, (double)point1.Y, (double)point2.X, (double)point2.Y );
            return HandleErrors(new PointData(x, y));
        }

        /// <summary>
        /// Scales the vector to unit length in place: (3,4) has magnitude 5 and becomes (0.6, 0.8).
        /// A zero vector gives inv = infinity, and 0 * infinity makes both coordinates NaN. Markers
        /// are not skipped.
        /// </summary>
        public void Normalize()
        {
            double mag = Math.Sqrt((double)X * (double)X + (double)Y * (double)Y);
            double inv = 1.0 / mag;
            X = (double)X * inv;
            Y = (double)Y * inv;
        }

        public void Move(PointData vector)
        {
            // Markers are skipped because their X holds a height, not a coordinate.
            if (!IsArc())
            {
                X = (double)X + (double)vector.X;;
                Y = (double)Y + (double)vector.Y;
            }
        }

        public void Rotate(double angle, PointData center)
        {
            if (!IsArc())
            {
                double x = (double)X;
                double y = (double)Y;

            // As in ClosestPointOnLine, x and y carry this point into the native call and the
            // rotated point out; HandleErrors runs after the coordinates are overwritten.
            EDBGeometryPoint_Rotate(out x, out y, angle, (double)center.X, (double)center.Y );

                X = x;
                Y = y;
                HandleErrors();
            }
        }

        public Value X { get; set; }

        public Value Y { get; set; }
    }
}
