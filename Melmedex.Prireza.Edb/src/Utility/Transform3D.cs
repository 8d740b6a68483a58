/*
 * Wraps a native 3D transform held as an opaque handle from the EDBCWrapper library. It builds
 * transforms from offsets, a centre and scale, angles, axes, a pair of directions or a 2D
 * transform, and also composes, inverts and transposes them, maps points and boxes, and answers
 * queries. Each public constructor gets a handle from a native factory, marks the instance as
 * owner so the finalizer frees it with EDBTransform3D_Delete, and then calls
 * EDBExceptionThrowingClass.HandleErrors. The internal handle constructor starts non-owning, and
 * the static factory and the + operator turn ownership on afterwards. Matrix data crosses the
 * boundary as a flat array of 16 doubles, copied row by row from or into a 4x4 array.
 */
using System;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.CoreDotNet;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;

namespace Melmedex.Prireza.Edb.Utility
{
    public class Transform3D : ObjBase
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateIdentity();
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_Delete(IntPtr tx);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateCopy(IntPtr other);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateOffset(double x, double y, double z);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateCenterScale(double cx, double cy, double cz, double scale);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateRotationFromAngle(double zangle, double yangle, double xangle);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateRotationFromAxis(double xx, double xy, double xz, double yx, double yy, double yz, double zx, double zy, double zz);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateRotationFromAxisAndAngle(double x, double y, double z, double ang);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateRotationFromToAxis(double frx, double fry, double frz, double tox, double toy, double toz);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_CreateTransform2D(double scaling, double angle, bool mirror, double xoff, double yoff, double zoff);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform3D_OperatorPlus(IntPtr a, IntPtr b);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_TransFormPoint(IntPtr hdl, double x, double y, double z, out double tx, out double ty, out double tz);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetZYXRotation(IntPtr hdl, out double x, out double y, out double z);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_GetAxis(IntPtr hdl, out double xx, out double xy, out double xz, out double yx, out double yy, out double yz, out double zx, out double zy, out double zz);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_Transpose(IntPtr hdl);

        /// <summary>
        /// UnmanagedType.U1 marshals the native result as a one-byte boolean instead of the default
        /// four-byte Win32 BOOL, and the other bool-returning imports below do the same.
        /// </summary>
        [return:MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform3D_Invert(IntPtr hdl);

        [return:MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform3D_IsIdentity(IntPtr hdl, bool rotation, double eps);

        [return:MarshalAs(UnmanagedType.U1)]
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform3D_IsEqual(IntPtr hdl, IntPtr other, bool rotation, double eps);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_GetScaling(IntPtr hdl, out double x, out double y, out double z);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_GetShift(IntPtr hdl, out double x, out double y, out double z);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_SetMatrix(IntPtr hdl, double[] a);

        /// <summary>
        /// The matrix comes back through a callback delegate, not a caller buffer; the M getter
        /// passes a capturer's SetDoubleVector method as that callback.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform3D_GetMatrix(IntPtr hdl, SetDoubleVectorReturnValue dblRetFunc);

        /// <summary>
        /// Wraps an existing handle without taking ownership, so the finalizer leaves it alone;
        /// code that wraps a freshly created handle must set IsOwner to true afterwards, as
        /// CreateFromAxisAndAngle and operator + do.
        /// </summary>
        internal Transform3D(IntPtr hdl) : base(hdl)
        {
            IsOwner = false;
            EDBExceptionThrowingClass.HandleErrors();
        }

        //identity tx
        public Transform3D()
        {
            EDBHandle = EDBTransform3D_CreateIdentity();
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Only owned handles are deleted; handles wrapped by the internal constructor stay with
        /// whoever created them.
        /// </summary>
        ~Transform3D()
        {
            if (this.IsOwner)
            {
                EDBTransform3D_Delete(EDBHandle);
            }
        }

        public Transform3D(Transform3D other)
        {
            EDBHandle = EDBTransform3D_CreateCopy(other.EDBHandle);
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The handle is created and owned before the copy, so if BlockCopy throws, the finalizer
        /// still deletes it. Elements are read row-major, so [r,c] lands at index r*4+c; for
        /// example, [1,2] goes to 6. More than 16 elements make BlockCopy throw, because the buffer
        /// holds only 16, and fewer leave the remaining entries zero.
        /// </summary>
        public Transform3D(double[,] a)
        {
            EDBHandle = EDBTransform3D_CreateIdentity();
            IsOwner = true;
            var buffer = new double[16];
            Buffer.BlockCopy(a, 0, buffer, 0, a.Length * sizeof(double));
            EDBTransform3D_SetMatrix(EDBHandle, buffer);
            EDBExceptionThrowingClass.HandleErrors();
        }

        public Transform3D(Point3DData offset)
        {
            EDBHandle = EDBTransform3D_CreateOffset(offset.X, offset.Y, offset.Z);
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        public Transform3D(Point3DData center,  double scale)
        {
            EDBHandle = EDBTransform3D_CreateCenterScale(center.X, center.Y, center.Z, scale);
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The angles are passed on unchanged in z, y, x order; their unit and how they combine are
        /// decided by the native factory.
        /// </summary>
        public Transform3D(double zangle, double yangle, double xangle)
        {
            EDBHandle = EDBTransform3D_CreateRotationFromAngle(
                zangle, yangle, xangle);
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The nine components go out axis by axis, all of xAxis, then yAxis, then zAxis, the same
        /// order in which EDBTransform3D_GetAxis reports them.
        /// </summary>
        public Transform3D(Point3DData xAxis, Point3DData yAxis, Point3DData zAxis)
        {
            EDBHandle = EDBTransform3D_CreateRotationFromAxis(
                xAxis.X, xAxis.Y, xAxis.Z, yAxis.X, yAxis.Y, yAxis.Z,
                zAxis.X, zAxis.Y, zAxis.Z);
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// The raw handle goes through the internal constructor and is then marked as owned, so
        /// the finalizer deletes it.
        /// </summary>
        public static Transform3D CreateFromAxisAndAngle(Point3DData axis, double angRad)
        {
            var hdl = EDBTransform3D_CreateRotationFromAxisAndAngle(axis.X, axis.Y, axis.Z, angRad);
            var result = new Transform3D(hdl);
            result.IsOwner = true;
            return result;
        }

        public Transform3D(Point3DData fraxis, Point3DData toaxis)
        {
            EDBHandle = EDBTransform3D_CreateRotationFromToAxis(
                fraxis.X, fraxis.Y, fraxis.Z, toaxis.X, toaxis.Y, toaxis.Z);
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Only the scale, rotation, mirror flag and x/y offsets of the 2D transform are carried
        /// over, and zoff supplies the third offset.
        /// </summary>
        public Transform3D(Transform trans2d, double zoff)
        {
            EDBHandle = EDBTransform3D_CreateTransform2D(trans2d.Scale, 
                trans2d.Rotation, trans2d.Mirror, trans2d.XOffset, trans2d.YOffset, zoff);
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Reading returns a new 4x4 copy each time, so editing the returned array does not change
        /// the transform; to change it, assign a whole array back through the setter, which uses
        /// the same row-major layout as the double[,] constructor.
        /// </summary>
        public double[,] M
        {
            get
            {
                var buffer = new NonNullReturnValueCapturer();
                EDBTransform3D_GetMatrix(EDBHandle, buffer.SetDoubleVector);
                var array = new double[4,4];
                // Copies 16 doubles (128 bytes) from the captured vector row by row, so the vector
                // must hold at least that many or BlockCopy throws.
                Buffer.BlockCopy(buffer.DoubleVectorReturnValue, 0, array, 0, array.Length * sizeof(double));
                EDBExceptionThrowingClass.HandleErrors();

                return array;
            }
            set
            {
                var buffer = new double[16];
                Buffer.BlockCopy(value, 0, buffer, 0, value.Length * sizeof(double));
                EDBTransform3D_SetMatrix(EDBHandle, buffer);
                
                EDBExceptionThrowingClass.HandleErrors();
            }
        }

        /// <summary>
        /// The combined handle is wrapped by the internal constructor, and the result is then
        /// marked as owning its handle.
        /// </summary>
        public static Transform3D operator + (Transform3D a, Transform3D b)
        {
            var result = new Transform3D(EDBTransform3D_OperatorPlus(a.EDBHandle, b.EDBHandle));
            result.IsOwner = true;
            return result;
        }

        public Point3DData TransformPoint(Point3DData pnt)
        {
            EDBTransform3D_TransFormPoint(EDBHandle, 
                pnt.X, pnt.Y, pnt.Z, 
                out var tx, out var ty, out var tz);
            Point3DData transformedPoint = new Point3DData(tx, ty, tz);
            return EDBExceptionThrowingClass.HandleErrors(transformedPoint);
        }

        /// <summary>
        /// Replaces the six bounds with the axis-aligned box that encloses all eight transformed
        /// corners. Because every corner combination is visited, the input bounds need not be
        /// ordered, and the output puts the minima in x0, y0, z0 and the maxima in x1, y1, z1.
        /// </summary>
        public void TransformBBox(ref double x0, ref double y0, ref double z0, ref double x1, ref double y1, ref double z1)
        {
            double[,] edges = new double[,] { { x0,y0,z0 }, {x1,y1,z1} };
            double minx = double.MaxValue;
            double miny = double.MaxValue;
            double minz = double.MaxValue;
            // double.MinValue is the most negative double, so the first finite corner replaces
            // these maxima, just as double.MaxValue lets it replace the minima.
            double maxx = double.MinValue;
            double maxy = double.MinValue;
            double maxz = double.MinValue;

            for(int i=0;i<2;++i)
            {
                for(int j=0;j<2;++j)
                {
                    for(int k=0;k<2;++k)
                    {
                        // i, j and k each pick the first or second row for one coordinate, giving
                        // 8 corners; for example, i=1, j=0, k=1 yields (x1, y0, z1).
                        var pos = TransformPoint(new Point3DData(
                            edges[i,0], edges[j,1], edges[k,2]));

                        if (pos.X < minx)
                            minx = pos.X;
                        if (pos.Y < miny)
                            miny = pos.Y;
                        if (pos.Z < minz)
                            minz = pos.Z;

                        if (pos.X > maxx)
                            maxx = pos.X;
                        if (pos.Y > maxy)
                            maxy = pos.Y;
                        if (pos.Z > maxz)
                            maxz = pos.Z;
                    }
                }
            }
            // Example: if the transformed corners' x values range from -1 to 2, x0 becomes -1 and
            // x1 becomes 2, whichever input corners produced them.
            x0 = minx;
            y0 = miny;
            z0 = minz;
            x1 = maxx;
            y1 = maxy;
            z1 = maxz;
        }

        /// <summary>
        /// Calls the private extern of the same name, which the compiler picks by its four-argument
        /// signature; the three values it returns are packed into a Point3DData as x, y, z.
        /// </summary>
        public Point3DData GetZYXRotation()
        {
            GetZYXRotation(EDBHandle, out var x, out var y, out var z);
            return EDBExceptionThrowingClass.HandleErrors<Point3DData>(
                new Point3DData(x, y, z));
        }

        public void GetAxis(out Point3DData x, out Point3DData y, out Point3DData z)
        {
            EDBTransform3D_GetAxis(EDBHandle,
                out var xx, out var xy, out var xz,
                out var yx, out var yy, out var yz,
                out var zx, out var zy, out var zz);
            x = new Point3DData(xx, xy, xz);
            y = new Point3DData(yx, yy, yz);
            z = new Point3DData(zx, zy, zz);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Changes the native matrix in place, so every wrapper holding the same handle sees the
        /// change.
        /// </summary>
        public void Transpose()
        {
            EDBTransform3D_Transpose(EDBHandle);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Inverts this handle in place and returns the native success flag.
        /// </summary>
        public bool Invert()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBTransform3D_Invert(EDBHandle));
        }

        /// <summary>
        /// Works on a copy made with the copy constructor, so t is left unchanged; the bool from
        /// Invert is not passed on, so this operator does not report whether inversion succeeded.
        /// </summary>
        public static Transform3D operator - (Transform3D t)
        {
            Transform3D clone = new Transform3D(t);
            clone.Invert();
            return EDBExceptionThrowingClass.HandleErrors(clone);
        }

        /// <summary>
        /// rotation and eps are passed to the native check unchanged, and the default tolerance is
        /// 1e-12.
        /// </summary>
        public bool IsIdentity(bool rotation=false, double eps=1e-12)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBTransform3D_IsIdentity(EDBHandle, rotation, eps));
        }

        /// <summary>
        /// other must be non-null, because its handle is read directly.
        /// </summary>
        public bool IsEqual(Transform3D other, bool rotation = false, double eps = 1e-12)
        {
            return EDBExceptionThrowingClass.HandleErrors(
                EDBTransform3D_IsEqual(EDBHandle, other.EDBHandle, rotation, eps));
        }

        public Point3DData GetScaling()
        {
            EDBTransform3D_GetScaling(EDBHandle, out var dx, out var dy, out var dz);
            return EDBExceptionThrowingClass.HandleErrors(
                new Point3DData(dx, dy, dz));
        }

        public Point3DData GetShift()
        {
            EDBTransform3D_GetShift(EDBHandle, out var dx, out var dy, out var dz);
            return EDBExceptionThrowingClass.HandleErrors(
                new Point3DData(dx, dy, dz));
        }
    }
}
