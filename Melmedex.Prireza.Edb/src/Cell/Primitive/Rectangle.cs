/*
 * Wraps a native rectangle primitive, described by a representation type, four parameters, a
 * corner radius and a rotation. Parameters can be read and written either as plain doubles or as
 * Value objects backed by native value handles. SetParameters chooses the numeric export only when
 * every Value is a plain double. Render turns numeric parameters into polygon data without
 * creating a primitive. GetPolygonData feeds the rectangle's own numeric parameters through
 * Render.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    public class Rectangle : Primitive
    {
        #region Anchor

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBRect_Create(IntPtr layouthdl, [MarshalAs(UnmanagedType.LPStr)] string layerName, IntPtr nethdl);

        /// <summary>
        /// The native render accepts only center, width and height, so any other representation
        /// must be converted before this call.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBRect_Render(double centerX, double centerY, 
            double lengthX, double lengthY, double cornerRadius, double rotation, 
            bool ishole);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBRect_SetParameters(IntPtr recthdl, RectangleRepresentationType representationType,
            double parameter1, double parameter2, double parameter3, double parameter4, double cornerRadius, double rotation);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBRect_SetParametersValue(IntPtr recthdl, RectangleRepresentationType representationType,
            IntPtr parameter1, IntPtr parameter2, IntPtr parameter3, IntPtr parameter4, IntPtr cornerRadius, IntPtr rotation);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBRect_GetParameters(IntPtr recthdl, out RectangleRepresentationType representationType,
            out double parameter1, out double parameter2, out double parameter3, out double parameter4, out double cornerRadius, out double rotation);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBRect_GetParametersValue(IntPtr recthdl, out RectangleRepresentationType representationType,
            out IntPtr parameter1func, out IntPtr parameter2func, out IntPtr parameter3func, out IntPtr parameter4func, out IntPtr crfunc, out IntPtr rotationfunc);

        #endregion

        #region Constructors
        internal Rectangle(IntPtr hdl) : base(hdl)
        {

        }
        #endregion

        #region Static Methods

        public static Rectangle Create(Layout layout, string layerName, Net net,
            RectangleRepresentationType representationType, Value parameter1, Value parameter2, Value parameter3, Value parameter4, Value cornerRadius, Value rotation)
        {
            // Creation and parameter setting are two separate native calls; the result of
            // SetParameters is discarded, and HandleErrors runs on the returned rectangle.
            Rectangle retVal = new Rectangle(EDBRect_Create(layout.EDBHandle, layerName, net.EDBHandle));
            retVal.SetParameters(representationType, parameter1, parameter2, parameter3, parameter4, cornerRadius, rotation);

            return retVal.HandleErrors();
        }

        public static PolygonData Render(RectangleRepresentationType representationType,
            double xLowerLeftOrCenterX, double yLowerLeftOrCenterY, 
            double xUpperRightOrWidth,double yUpperRightOrHeight,double cornerRadius, double rotation, bool ishole)
        {
            // Only these two representation types are handled.
            switch (representationType)
            {
                case RectangleRepresentationType.CenterWidthHeight:
                    return new PolygonData(EDBRect_Render(xLowerLeftOrCenterX, yLowerLeftOrCenterY, 
                        xUpperRightOrWidth, yUpperRightOrHeight, cornerRadius, rotation, 
                        ishole)).HandleErrors();
                case RectangleRepresentationType.LowerLeftUpperRight:
                    // Example: lower-left (0,0) and upper-right (4,2) give width 4, height 2 and
                    // center (2,1). Swapped corners give a negative width and height, which are
                    // passed on unchanged.
                    double width = xUpperRightOrWidth - xLowerLeftOrCenterX;
                    double height = yUpperRightOrHeight - yLowerLeftOrCenterY;
                    double x = xLowerLeftOrCenterX + width / 2;
                    double y = yLowerLeftOrCenterY + height / 2;
                    return new PolygonData(EDBRect_Render(x,y,width,height,cornerRadius,rotation, ishole)).HandleErrors();
            }

            // Any other representation type reaches HandleErrors with null; if that call returns,
            // null is the result.
            EDBExceptionThrowingClass.HandleErrors(null);
            return null;
        }
        #endregion

        #region Methods

        public PolygonData GetPolygonData()
        {
            var representationType = RectangleRepresentationType.CenterWidthHeight;
            double xLowerLeftOrCenterX = 0, yLowerLeftOrCenterY = 0, xUpperRightOrWidth = 0, yUpperRightOrHeight = 0, cornerRadius = 0, rotation = 0;
            // Reads the numeric form of the parameters, so any value handles arrive here as plain
            // doubles.
            this.GetParameters(out representationType, out xLowerLeftOrCenterX, out yLowerLeftOrCenterY, out xUpperRightOrWidth, out yUpperRightOrHeight, out cornerRadius, out rotation);
            // IsVoid() supplies the hole flag, so a rectangle used as a void renders as a hole
            // outline.
            return Render(representationType,xLowerLeftOrCenterX,yLowerLeftOrCenterY,xUpperRightOrWidth,yUpperRightOrHeight,cornerRadius,rotation, IsVoid()).HandleErrors();
        }

        public bool GetParameters(out RectangleRepresentationType representationType, out double parameter1, out double parameter2, out double parameter3, out double parameter4, out double cornerRadius, out double rotation)
        {
            return EDBRect_GetParameters(EDBHandle, out representationType, out parameter1, out parameter2, out parameter3, out parameter4, out cornerRadius, out rotation).HandleErrors();
        }

        public bool GetParametersValue(out RectangleRepresentationType representationType, out Value parameter1, out Value parameter2, out Value parameter3, out Value parameter4, out Value cornerRadius, out Value rotation)
        {
            IntPtr parameter1Ptr, parameter2Ptr, parameter3Ptr, parameter4Ptr, cornerRadiusPr, rotationPtr;
            // On success, each returned handle is wrapped in a new Value, one per output.
            if (EDBRect_GetParametersValue(EDBHandle, out representationType, out parameter1Ptr, out parameter2Ptr, out parameter3Ptr, out parameter4Ptr, out cornerRadiusPr, out rotationPtr))
            {
                parameter1 = new Value(parameter1Ptr);
                parameter2 = new Value(parameter2Ptr);
                parameter3 = new Value(parameter3Ptr);
                parameter4 = new Value(parameter4Ptr);
                cornerRadius = new Value(cornerRadiusPr);
                rotation = new Value(rotationPtr);
                return true.HandleErrors();
            }

            // On failure, all six Value outputs are set to 0 through an implicit conversion, and
            // false is returned.
            parameter1 = parameter2 = parameter3 = parameter4 = cornerRadius = rotation = 0;
            return false.HandleErrors();
        }

        public bool SetParameters(RectangleRepresentationType representationType, Value parameter1, Value parameter2, Value parameter3, Value parameter4, Value cornerRadius, Value rotation)
        {
            // The numeric export is used only when all six Values are plain doubles. A single
            // non-double sends all six, plain numbers included, through value handles.
            if (parameter1.IsDouble() && parameter2.IsDouble() && parameter3.IsDouble() && parameter4.IsDouble() && cornerRadius.IsDouble() && rotation.IsDouble())
                return EDBRect_SetParameters(EDBHandle, representationType, parameter1, parameter2, parameter3, parameter4, cornerRadius, rotation).HandleErrors();
            // Value handles are created against the variable server of the cell that owns this
            // rectangle's layout, so the rectangle must already belong to a layout.
            var variableServer = GetLayout().GetCell().GetVariableServer();
            return EDBRect_SetParametersValue(EDBHandle, representationType, parameter1.GetValueHandle(variableServer), parameter2.GetValueHandle(variableServer), parameter3.GetValueHandle(variableServer),
                parameter4.GetValueHandle(variableServer), cornerRadius.GetValueHandle(variableServer), rotation.GetValueHandle(variableServer))
                .HandleErrors(new List<object> { parameter1, parameter2, parameter3, parameter4, cornerRadius, rotation });
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Rectangles, like paths and polygons, report that they can serve as zone primitives.
        /// </summary>
        public override bool CanBeZonePrimitive() { return true; }

        #endregion

    }
}
