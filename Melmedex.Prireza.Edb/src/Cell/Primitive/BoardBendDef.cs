using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Zone primitive with a board bend definition.
    /// </summary>
    public class BoardBendDef : Primitive
    {
        #region Library Load

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBBoadBendDef_Create(IntPtr layouthdl, IntPtr zonePrimHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBBoadBendDef_GetBoundaryPrim(IntPtr bbdHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBBoadBendDef_GetBendMiddle(IntPtr bbdHdl,
            out double sMidX, out double sMidY, out double eMidX, out double eMidY);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBBoadBendDef_SetBendMiddle(IntPtr bbdHdl,
            double sMidX, double sMidY, double eMidX, double eMidY);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBBoadBendDef_GetRadius(IntPtr bbdHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBBoadBendDef_SetRadius(IntPtr bbdHdl, IntPtr radiusHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBBoadBendDef_GetAngle(IntPtr bbdHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBBoadBendDef_SetAngle(IntPtr bbdHdl, IntPtr angleHdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBBoadBendDef_GetBentRegions(IntPtr bbdHdl, SetLongVectorReturnValue lvecRetFunc);

        #endregion

        #region Constructor

        internal BoardBendDef(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// Create a board bend definition.
        /// </summary>
        /// <param name="layout">Layout in which to place the primitive.</param>
        /// <param name="zonePrim">Zone primitive hosting the board bend definition.</param>
        /// <param name="middle">
        /// Coordinates of the body's middle line, which spans the cell's bend region. In the case of a single
        /// bent section, this is just one line; however, when there are two (or more) such lines, each must form
        /// a right angle with its neighboring middle line.
        /// </param>
        /// <param name="radius">Bent region's radius.</param>
        /// <param name="angle">The bent angle.</param>
        /// <returns></returns>
        public static BoardBendDef Create(Layout layout, Primitive zonePrim,
            Tuple<PointData, PointData> middle, Value radius, Value angle)
        {
            // The definition is created first and then filled in, so a failure in any setter
            // leaves a created but partly set definition in the layout.
            BoardBendDef bendDef = new BoardBendDef(EDBBoadBendDef_Create(layout.EDBHandle, zonePrim.EDBHandle));
            // Middle line, radius and angle are set in separate native calls; their bool results
            // are not checked here and errors surface only through HandleErrors.
            bendDef.SetBendMiddle(middle);
            bendDef.SetRadius(radius);
            bendDef.SetAngle(angle);
            return bendDef.HandleErrors();
        }

        #endregion

        #region APIs

        /// <summary>
        /// Get the bounding zone primitive that was used to create the board bend definition.
        /// </summary>
        /// <returns></returns>
        public Primitive GetBoundaryPrim()
        {
            return Primitive.Create(EDBBoadBendDef_GetBoundaryPrim(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Get coordinates of the mid point.
        /// </summary>
        /// <returns></returns>
        public Tuple<PointData, PointData> GetBendMiddle()
        {
            double sMidX, sMidY, eMidX, eMidY;
            // A false return means the out values are not meaningful; HandleErrors is given the
            // chance to throw, and null is returned only if it does not.
            if (!EDBBoadBendDef_GetBendMiddle(EDBHandle, out sMidX, out sMidY, out eMidX, out eMidY))
            {
                EDBExceptionThrowingClass.HandleErrors(null);
                return null;
            }
            return new Tuple<PointData, PointData>(new PointData(sMidX, sMidY), new PointData(eMidX, eMidY))
                .HandleErrors();
        }

        /// <summary>
        /// Set middle of bent area.
        /// </summary>
        /// <param name="middle">
        /// Coordinates of the body's middle line, which spans the cell's bend region. In the case of a single
        /// bent section, this is just one line; however, when there are two (or more) such lines, each must form
        /// a right angle with its neighboring middle line.
        /// </param>
        /// <returns></returns>
        public bool SetBendMiddle(Tuple<PointData, PointData> middle)
        {
            // Only the two end points of a single middle line are passed; Item1 is the start and
            // Item2 the end.
            return EDBBoadBendDef_SetBendMiddle(EDBHandle,
                middle.Item1.X, middle.Item1.Y, middle.Item2.X, middle.Item2.Y).HandleErrors();
        }

        /// <summary>
        /// Get the bent region's radius.
        /// </summary>
        /// <returns></returns>
        public Value GetRadius()
        {
            return new Value(EDBBoadBendDef_GetRadius(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Set the bent region's radius.
        /// </summary>
        /// <param name="radius"></param>
        /// <returns></returns>
        public bool SetRadius(Value radius)
        {
            // The radius is resolved through the owning cell's variable server, so parameterised
            // values stay tied to that cell's variables.
            return EDBBoadBendDef_SetRadius(EDBHandle,
                radius.GetValueHandle(GetLayout().GetCell().GetVariableServer())).HandleErrors();
        }

        /// <summary>
        /// Get angle of the bent area.
        /// </summary>
        /// <returns></returns>
        public Value GetAngle()
        {
            return new Value(EDBBoadBendDef_GetAngle(EDBHandle)).HandleErrors();
        }

        /// <summary>
        /// Set the angle of the bent area.
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        public bool SetAngle(Value angle)
        {
            // As with the radius, the angle handle comes from the owning cell's variable server.
            return EDBBoadBendDef_SetAngle(EDBHandle,
                angle.GetValueHandle(GetLayout().GetCell().GetVariableServer())).HandleErrors();
        }

        /// <summary>
        /// Get polygon data object of bent regions.
        /// </summary>
        /// <returns></returns>
        public IList<PolygonData> GetBentRegions()
        {
            NonNullReturnValueCapturer retValueCapturer = new NonNullReturnValueCapturer();
            // Kept in a local so the delegate stays referenced for the whole native call and is
            // not collected while native code may still invoke it.
            SetLongVectorReturnValue lvecSetter = retValueCapturer.SetLongVector;

            if (!EDBBoadBendDef_GetBentRegions(EDBHandle, lvecSetter))
            {
                EDBExceptionThrowingClass.HandleErrors(null);
                return null;
            }

            List<PolygonData> retVal = new List<PolygonData>();
            // Each entry is a native polygon address stored as a long; an empty list yields an
            // empty result rather than null.
            foreach(object objData in retValueCapturer.LongVectorAsObjectList)
            {
                // The cast to long requires the boxed items to be Int64; another boxed integer
                // type would throw InvalidCastException.
                IntPtr ptr = new IntPtr((long)objData);
                retVal.Add(new PolygonData(ptr));
            }
            return retVal.HandleErrors();
        }

        #endregion
    }
}
