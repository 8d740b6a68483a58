using Melmedex.Prireza.Edb.Utility;
using System;

namespace Melmedex.Prireza.Edb.Geometry
{
    public class Point3DData
    {
        public Point3DData(Value x, Value y, Value z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Calculate Magnitude of Vector
        /// </summary>
        public double Magnitude()
        {
            return Math.Sqrt(MagSqr());
        }

        /// <summary>
        /// Calculate squared Magnitude of Vector
        /// </summary>
        public double MagSqr()
        {
            // Sum of the squared coordinates; Magnitude and Distance take its square root.
            return X.ToDouble() * X.ToDouble() + Y.ToDouble() * Y.ToDouble() + Z.ToDouble() * Z.ToDouble();
        }

        /// <summary>
        /// Calculate Distance
        /// </summary>
        public double Distance(Point3DData other)
        {
            // Distance is the length of the difference vector: (1,2,3) to (4,6,3) gives (-3,-4,0),
            // MagSqr 25, result 5.
            return Math.Sqrt((this - other).MagSqr());
        }

        /// <summary>
        /// Calculate Midpoint
        /// </summary>
        public static Point3DData Midpoint(Point3DData p1, Point3DData p2)
        {
            // Adds, then halves: (0,0,0) and (2,4,6) give (1,2,3).
            return 0.5 * (p1 + p2);
        }

        public static Point3DData operator +(Point3DData a, Point3DData b)
        {
            return new Point3DData(a.X.ToDouble() + b.X.ToDouble(), a.Y.ToDouble() + b.Y.ToDouble(), a.Z.ToDouble() + b.Z.ToDouble());
        }

        public static Point3DData operator -(Point3DData a, Point3DData b)
        {
            return new Point3DData(a.X.ToDouble() - b.X.ToDouble(), a.Y.ToDouble() - b.Y.ToDouble(), a.Z.ToDouble() - b.Z.ToDouble());
        }

        /// <summary>
        /// Cross Product
        /// </summary>
        public static Point3DData operator *(Point3DData a, Point3DData b)
        {
            // Right-handed cross product: (1,0,0) * (0,1,0) gives (0,0,1), and swapping the
            // operands negates the result.
            return new Point3DData(a.Y.ToDouble() * b.Z.ToDouble() - a.Z.ToDouble() * b.Y.ToDouble(), a.Z.ToDouble() * b.X.ToDouble() - a.X.ToDouble() * b.Z.ToDouble(), a.X.ToDouble() * b.Y.ToDouble() - a.Y.ToDouble() * b.X.ToDouble());
        }

        public static Point3DData operator *(double a, Point3DData b)
        {
            return new Point3DData(a * b.X.ToDouble(), a * b.Y.ToDouble(), a * b.Z.ToDouble());
        }

        public static Point3DData operator /(Point3DData a, double b)
        {
            // Division by zero follows double rules and yields infinities or NaN rather than
            // throwing.
            return new Point3DData(a.X.ToDouble() / b, a.Y.ToDouble() / b, a.Z.ToDouble() / b);
        }

        public static Point3DData operator -(Point3DData a)
        {
            return new Point3DData(-a.X.ToDouble(), -a.Y.ToDouble(), -a.Z.ToDouble());
        }

        /// <summary>
        /// Exact double comparison with no tolerance; IsEqual is the approximate form.
        /// </summary>
        public static bool operator ==(Point3DData a, Point3DData b)
        {
            // If both are null, or both are same instance, return true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            return a.X.ToDouble() == b.X.ToDouble() && a.Y.ToDouble() == b.Y.ToDouble() && a.Z.ToDouble() == b.Z.ToDouble();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Point3DData p = obj as Point3DData;
            if ((p) == null)
            {
                return false;
            }

            return (this == p);

        }

        public override int GetHashCode()
        {
            // Since * binds tighter than ^, this evaluates (((391 ^ hx) * 23) ^ hy) * 23 ^ hz over
            // the coordinates' double hashes, with int overflow wrapping.
            return ((17 * 23 ^ X.ToDouble().GetHashCode()) * 23 ^ Y.ToDouble().GetHashCode()) * 23 ^ Z.ToDouble().GetHashCode();
        }

        public static bool operator !=(Point3DData a, Point3DData b) => !(a == b);

        /// <summary>
        /// Compares each coordinate with Value.IsEqual using the given tolerance, default 1e-9;
        /// point must not be null.
        /// </summary>
        public bool IsEqual(Point3DData point, double tolerance = 1e-09) => X.IsEqual(point.X, tolerance) && Y.IsEqual(point.Y, tolerance) && Z.IsEqual(point.Z, tolerance);

        /// <summary>
        /// The coordinates are public and settable, so a point changed after being used as a hash
        /// key no longer hashes the same.
        /// </summary>
        public Value X { get; set; }

        public Value Y { get; set; }

        public Value Z { get; set; }
    }
}
