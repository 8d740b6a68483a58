using System;
using System.Runtime.InteropServices;

using Melmedex.Prireza.Edb.Geometry;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Managed wrapper over a native transform handle. Each instance either owns its handle and
    /// frees it in the finalizer, or borrows a handle that something else frees. Handles are never
    /// shared between two owning wrappers.
    /// </summary>
    public class Transform : ObjBase
    {
        #region API methods

        /// <summary>
        /// identity EDBTransform
        /// </summary>
        /// <returns>IntPtr</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_CreateIdentity();

        /// <summary>
        /// delete the transformation
        /// </summary>
        /// <param name="hdl">IntPtr</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform_Delete(IntPtr hdl);

        /// <summary>
        /// create EDBTransform
        /// </summary>
        /// <param name="scale">IntPtr</param>
        /// <param name="rotation">IntPtr</param>
        /// <param name="mirror">bool</param>
        /// <param name="xOffset">IntPtr</param>
        /// <param name="yOffset">IntPtr</param>
        /// <returns>IntPtr</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_Create(IntPtr scale, IntPtr rotation, bool mirror,
            IntPtr xOffset, IntPtr yOffset);

        /// <summary>
        /// Get data of Scale
        /// </summary>
        /// <param name="hdl">IntPtr</param>
        /// <returns>IntPtr</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_GetScaleValue(IntPtr hdl);

        /// <summary>
        /// Set data of Scale
        /// </summary>
        /// <param name="hdl">ptr to this transform</param>
        /// <param name="scale">srale value represented by a pointer to EDBValue</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform_SetScaleValue(IntPtr hdl, IntPtr scale);

        /// <summary>
        /// Get data of Rotation
        /// </summary>
        /// <param name="hdl">IntPtr</param>
        /// <returns>IntPtr</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_GetRotationValue(IntPtr hdl);

        /// <summary>
        /// Set data of Rotation
        /// </summary>
        /// <param name="hdl">ptr to this transform</param>
        /// <param name="rotation">rotation value represented by a pointer to EDBValue</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform_SetRotationValue(IntPtr hdl, IntPtr rotation);

        /// <summary>
        /// dll for EDBTransfom.GetMirror
        /// </summary>
        /// <param name="hdl">defined in dll</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform_GetMirror(IntPtr hdl);

        /// <summary>
        /// dll for EDBTransfom.SetMirror
        /// </summary>
        /// <param name="hdl">defined in dll</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform_SetMirror(IntPtr hdl, bool mirror);

        /// <summary>
        /// Get data of XOffset
        /// </summary>
        /// <param name="hdl">IntPtr</param>
        /// <returns>IntPtr</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_GetXOffsetValue(IntPtr hdl);

        /// <summary>
        /// Set data of XOffset
        /// </summary>
        /// <param name="hdl">ptr to this transform</param>
        /// <param name="offX">X offset value represented by a pointer to EDBValue</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform_SetXOffsetValue(IntPtr hdl, IntPtr offX);

        /// <summary>
        /// Get data of YOffset
        /// </summary>
        /// <param name="hdl">IntPtr</param>
        /// <returns>IntPtr</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_GetYOffsetValue(IntPtr hdl);

        /// <summary>
        /// Set data of YOffset
        /// </summary>
        /// <param name="hdl">ptr to this transform</param>
        /// <param name="offY">Y offset value represented by a pointer to EDBValue</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform_SetYOffsetValue(IntPtr hdl, IntPtr offY);

        /// <summary>
        /// method for operator +
        /// </summary>
        /// <param name="a">IntPtr</param>
        /// <param name="b">IntPtr</param>
        /// <returns>IntPtr</returns>
        [DllImport("EDBCWrapper", EntryPoint = "EDBTransform_Plus", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_Plus(IntPtr a, IntPtr b);

        /// <summary>
        /// method for IsIdentity
        /// </summary>
        /// <param name="hdl">IntPtr</param>
        /// <returns>bool</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBTransform_IsIdentity(IntPtr hdl);

        /// <summary>
        /// transform a point
        /// </summary>
        /// <param name="hdl">EDB transform handle</param>
        /// <param name="X">input x coordinate</param>
        /// <param name="Y">input y coordinate</param>
        /// <param name="x">output x</param>
        /// <param name="y">output y</param>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBTransform_Point(IntPtr hdl, double X, double Y, out double x, out double y);

        /// <summary>
        /// transform a polygon data object
        /// </summary>
        /// <param name="hdl">EDB transform handle</param>
        /// <param name="poly">polygon data to be transformed</param>
        /// <returns>new polygon with transform applied</returns>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBTransform_Polygon(IntPtr hdl, IntPtr poly);

        #endregion

        /// <summary>
        /// Construct a Transform class object
        /// </summary>
        internal Transform(IntPtr hdl) : base(hdl)
        {
            // A wrapped handle is borrowed, so the finalizer must not delete it. Deleting it here
            // would free native memory that another object still uses.
            this.IsOwner = false;
            // HandleErrors runs after the handle is stored, so a failure in the native call that
            // produced the handle comes up at construction.
            HandleErrors();
        }

        public Transform()
        {
            // Builds the identity transform, so a default Transform leaves points and polygons
            // where they are until a property is set.
            this.EDBHandle = EDBTransform_CreateIdentity();
            // This instance created the handle, so it alone is responsible for deleting it.
            this.IsOwner = true;
            HandleErrors();
        }

        /// <summary>
        /// The native handle is released only through this finalizer. There is no Dispose, so the
        /// release waits on garbage collection.
        /// </summary>
        ~Transform()
        {
            // Only owned handles are deleted. Borrowed handles from the internal constructor, and
            // results of operator +, are left alone.
            if (this.IsOwner)
            {
                EDBTransform_Delete(this.EDBHandle);
            }
        }

        /// <summary>
        /// All four Value arguments must be non-null, because each is dereferenced to get its
        /// native handle. The optional VariableServer is passed through to GetValueHandle for every
        /// value.
        /// </summary>
        public Transform(Value scale, Value rotation, bool mirror, Value xOffset, Value yOffset, VariableServer vs = null)
        {
            // Argument order matches the native signature: scale, rotation, mirror, x offset, y
            // offset. Swapping two Value arguments still compiles, so a mistake here would not be
            // caught by the compiler.
            this.EDBHandle = EDBTransform_Create(scale.GetValueHandle(vs), rotation.GetValueHandle(vs), mirror,
                xOffset.GetValueHandle(vs), yOffset.GetValueHandle(vs));
            this.IsOwner = true;
            HandleErrors();
        }

        /// <summary>
        /// True only when scale, rotation and both offsets are all plain doubles. A single
        /// expression-valued component makes the whole transform non-double.
        /// </summary>
        internal bool IsDouble()
        {
            // Each property read makes its own native call and builds a new Value, so this check
            // costs four round trips into the native layer.
            return (this.Scale.IsDouble() && Rotation.IsDouble() &&
                XOffset.IsDouble() && YOffset.IsDouble());
        }

        /// <summary>
        /// Get or set the scale
        /// </summary>
        public Value Scale
        { set { SetScaleValue(value); } get { return GetScaleValue(); } }

        /// <summary>
        /// Get or set the rotation
        /// </summary>
        public Value Rotation
        { set { SetRotationValue(value); } get { return GetRotationValue(); } }

        /// <summary>
        /// Get or set the mirror
        /// </summary>
        public bool Mirror
        { set { SetMirror(value); } get { return GetMirror(); } }

        /// <summary>
        /// Get or set the X offset
        /// </summary>
        public Value XOffset
        { set { SetXOffsetValue(value); } get { return GetXOffsetValue(); } }

        /// <summary>
        /// Get or set the Y offset
        /// </summary>
        public Value YOffset
        { set { SetYOffsetValue(value); } get { return GetYOffsetValue(); } }

        /// <summary>
        /// GetScaleValue
        /// </summary>
        /// <returns>Value object</returns>
        public Value GetScaleValue()
        {
            // Each read wraps the handle returned by the native layer in a new Value. Repeated
            // reads give separate wrapper objects, not one cached instance.
            return HandleErrors(new Value(EDBTransform_GetScaleValue(this.EDBHandle)));
        }

        /// <summary>
        /// SetScaleValue
        /// </summary>
        /// <param name="scale">Value object</param>
        /// <returns>bool</returns>
        public bool SetScaleValue(Value scale, VariableServer vs = null)
        {
            // The scale object is passed to HandleErrors alongside the native result. A null scale
            // fails on GetValueHandle before any native call is made.
            return HandleErrors(EDBTransform_SetScaleValue(this.EDBHandle, scale.GetValueHandle(vs)), scale);
        }

        /// <summary>
        /// GetRotationValue
        /// </summary>
        /// <returns>Value object</returns>
        public Value GetRotationValue()
        {
            return HandleErrors(new Value(EDBTransform_GetRotationValue(this.EDBHandle)));
        }

        /// <summary>
        /// SetRotationValue
        /// </summary>
        /// <param name="rotation">Value object</param>
        /// <returns>bool</returns>
        public bool SetRotationValue(Value rotation, VariableServer vs = null)
        {
            // Rotation follows the same pattern as scale. The setter returns the native success
            // flag after error handling.
            return HandleErrors(EDBTransform_SetRotationValue(this.EDBHandle, rotation.GetValueHandle(vs)), rotation);
        }

        /// <summary>
        /// GetMirror
        /// </summary>
        /// <returns>bool</returns>
        public bool GetMirror()
        {
            return HandleErrors(EDBTransform_GetMirror(this.EDBHandle));
        }

        /// <summary>
        /// SetMirror
        /// </summary>
        /// <param name="mirror">bool</param>
        /// <returns>bool</returns>
        public bool SetMirror(bool mirror)
        {
            // The property setter discards this bool. Callers who need to know whether the mirror
            // change succeeded must call SetMirror directly.
            return HandleErrors(EDBTransform_SetMirror(this.EDBHandle, mirror), mirror);
        }

        /// <summary>
        /// Function for GetXOffsetValue
        /// </summary>
        /// <returns>Value object</returns>
        public Value GetXOffsetValue()
        {
            return HandleErrors(new Value(EDBTransform_GetXOffsetValue(this.EDBHandle)));
        }

        /// <summary>
        /// Function for SetXOffsetValue
        /// </summary>
        /// <param name="offX">Value object</param>
        /// <returns>bool</returns>
        public bool SetXOffsetValue(Value offX, VariableServer vs = null)
        {
            return HandleErrors(EDBTransform_SetXOffsetValue(this.EDBHandle, offX.GetValueHandle(vs)), offX);
        }

        /// <summary>
        /// Function for GetYOffsetValue
        /// </summary>
        /// <returns>Value object</returns>
        public Value GetYOffsetValue()
        {
            return HandleErrors(new Value(EDBTransform_GetYOffsetValue(this.EDBHandle)));
        }

        /// <summary>
        /// Function for SetYOffsetValue
        /// </summary>
        /// <param name="offY">Value object</param>
        /// <returns>bool</returns>
        public bool SetYOffsetValue(Value offY, VariableServer vs = null)
        {
            return HandleErrors(EDBTransform_SetYOffsetValue(this.EDBHandle, offY.GetValueHandle(vs)), offY);
        }

        /// <summary>
        /// Plus method for 2 transform
        /// </summary>
        /// <param name="a">Transform</param>
        /// <param name="b">Transform</param>
        /// <returns>transform</returns>
        public static Transform operator +(Transform a, Transform b)
        {
            // The combined handle goes through the internal constructor, which marks it not owned,
            // so this wrapper's finalizer never deletes it. Both operands must be non-null.
            return new Transform(EDBTransform_Plus(a.EDBHandle, b.EDBHandle));
        }

        /// <summary>
        /// Check the transform is identity or not
        /// </summary>
        /// <returns>the transform is identity or not</returns>
        public bool IsIdentity()
        {
            return HandleErrors(EDBTransform_IsIdentity(this.EDBHandle));
        }

        /// <summary>
        /// Transform a point
        /// </summary>
        /// <returns>TransformPoint</returns>
        public PointData TransformPoint(PointData pnt)
        {
            // Coordinates are reduced to doubles before the native call, so any expression in the
            // point is evaluated at this point. The result is a new point built from plain
            // doubles.
            double X, Y;
            EDBTransform_Point(this.EDBHandle, pnt.X.ToDouble(), pnt.Y.ToDouble(), out X, out Y);
            return HandleErrors(new PointData(X, Y));
        }

        /// <summary>
        /// Transform a polygon 
        /// </summary>
        /// <returns>TransformPolygon</returns>
        public PolygonData TransformPolygon(PolygonData polygon)
        {
            // The native call returns a new polygon handle. The input polygon is passed only by
            // its handle and is not modified by this wrapper.
            return HandleErrors(new PolygonData(EDBTransform_Polygon(this.EDBHandle, polygon.EDBHandle)));
        }

    }
}
