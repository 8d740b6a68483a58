using System;
using System.Collections.Generic;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Represents a primitive shape, inheriting from Connectable. Primitives can have various types such as rectangles, circles, paths, etc.,
    /// and they contain methods for manipulating the primitive's layer, voiding, and more.
    /// </summary>
    public class Primitive : Connectable
    {
        /// <summary>
        /// Native bool results are marshalled as one byte (U1) to match the wrapper's bool. Without
        /// the attribute the marshaller reads a 4-byte Win32 BOOL instead.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_SetLayer(IntPtr hdl, IntPtr layerhdl);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr EDBPrimitive_GetLayer(IntPtr hdl);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_SetIsNegative(IntPtr hPrm, bool isNegative);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_GetIsNegative(IntPtr hdl);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_AddVoid(IntPtr hPrm, IntPtr hVoid);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr EDBPrimitive_begin_void(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_HasVoids(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_IsVoid(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern IntPtr EDBPrimitive_GetOwner(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_IsParameterized(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern PrimitiveType EDBPrimitive_GetPrimType(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_GetHfssProp(IntPtr hPrm, CoreDotNet.Util.MarshalUtil.SetAsciiStringReturnValue material, ref bool solveInside);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_SetHfssProp(IntPtr hPrm, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string material, bool solveInside);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_RemoveHfssProp(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_IsZonePrimitive(IntPtr hPrm);

        [System.Runtime.InteropServices.DllImport("EDBCWrapper", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBPrimitive_MakeZonePrimitive(IntPtr hPrm, int zoneId);

        internal Primitive(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Factory that returns the concrete subclass for a native handle. It first reads the type
        /// through a plain Primitive wrapper, then builds the matching subclass over the same
        /// handle. Callers that downcast the result rely on this dispatch.
        /// </summary>
        internal static Primitive Create(IntPtr handle)
        {
            // This base wrapper exists only to ask the native side for the type. It is discarded
            // in every branch.
            Primitive primitive = new Primitive(handle);
            PrimitiveType pType = primitive.GetPrimitiveType();
            switch (pType)
            {
                case PrimitiveType.Rectangle:
                {
                    Rectangle primRec = new Rectangle(handle);
                    return EDBExceptionThrowingClass.HandleErrors(primRec);
                }
                case PrimitiveType.Circle:
                {
                    Circle primCir = new Circle(handle);
                    return EDBExceptionThrowingClass.HandleErrors(primCir);
                }
                case PrimitiveType.Path:
                {
                    Path primPat = new Path(handle);
                    return EDBExceptionThrowingClass.HandleErrors(primPat);
                }
                case PrimitiveType.Polygon:
                {
                    Polygon primPoy = new Polygon(handle);
                    return EDBExceptionThrowingClass.HandleErrors(primPoy);
                }
                case PrimitiveType.Text:
                {
                    Text primTex = new Text(handle);
                    return EDBExceptionThrowingClass.HandleErrors(primTex);
                }
                case PrimitiveType.Bondwire:
                {
                    Bondwire primBon = new Bondwire(handle);
                    return EDBExceptionThrowingClass.HandleErrors(primBon);
                }
                case PrimitiveType.BoardBendDef:
                {
                    BoardBendDef primBbd = new BoardBendDef(handle);
                    return EDBExceptionThrowingClass.HandleErrors(primBbd);
                }
                // An unrecognised type, such as one added natively without a case here, reports
                // through the error handler and falls through to return null.
                default:
                    EDBExceptionThrowingClass.HandleErrors();
                    break;
            }
            // Only reached from the default branch, so callers get null only for types without a
            // case above.
            return null;
        }



        /// <summary>
        /// Retrieves the layer on which this Primitive resides.
        /// </summary>
        /// <returns>The ILayerReadOnly representing the layer of the Primitive.</returns>
        public ILayerReadOnly GetLayer()
        {
            // Layer.Create picks the concrete layer wrapper for the handle, so the returned
            // read-only view may be a subclass.
            IntPtr hLyr = EDBPrimitive_GetLayer(EDBHandle);
            ILayerReadOnly layer = Layer.Create(hLyr);
            return EDBExceptionThrowingClass.HandleErrors(layer);
        }

        /// <summary>
        /// Sets the layer for this Primitive.
        /// </summary>
        /// <param name="layer">The layer to set for the Primitive.</param>
        /// <returns>True if the layer was successfully set, otherwise false.</returns>
        public bool SetLayer(ILayerReadOnly layer)
        {
            // The layer is also passed as extra info so that an error report names the layer
            // involved.
            bool ret = EDBPrimitive_SetLayer(EDBHandle, layer.EDBHandle);
            var extraInfoObjects = new List<object> { layer };
            return EDBExceptionThrowingClass.HandleErrors(ret, extraInfoObjects);
        }

        /// <summary>
        /// Retrieves whether this primitive is negative.
        /// </summary>
        /// <returns>True if the primitive is negative, otherwise false.</returns>
        public bool GetIsNegative()
        {
            bool isNeg = EDBPrimitive_GetIsNegative(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(isNeg);
        }

        /// <summary>
        /// Sets whether this primitive is negative or not.
        /// </summary>
        /// <param name="isNegative">True to set the primitive as negative, false otherwise.</param>
        /// <returns>True if the primitive was successfully set, false otherwise.</returns>
        public bool SetIsNegative(bool isNegative)
        {
            bool ret = EDBPrimitive_SetIsNegative(EDBHandle, isNegative);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        /// <summary>
        /// Adds a void to this primitive.
        /// </summary>
        /// <param name="hole">The void to be added to the primitive.</param>
        /// <returns>True if the void was successfully added, false otherwise.</returns>
        public bool AddVoid(Primitive hole)
        {
            bool ret = EDBPrimitive_AddVoid(EDBHandle, hole.EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        /// <summary>
        /// Gets an enumerable collection of all voids associated with this primitive.
        /// </summary>
        /// <value>
        /// An enumerable of Primitive containing all the voids within this primitive.
        /// </value>
        public IEnumerable<Primitive> Voids
        {
            // Each read of the property asks the native side for a new iterator, so two
            // enumerations of separate reads are independent.
            get
            {
                // Invoke the native function to retrieve the iterator over the voids associated with the primitive.
                IntPtr ptr = EDBPrimitive_begin_void(EDBHandle);

                // Convert the iterator to a managed collection and handle errors from the native call.
                return EDBExceptionThrowingClass.HandleErrors(LayoutObj.GetEnumerator<Primitive>(ptr, LayoutObjType.Primitive));
            }
        }


        /// <summary>
        /// Determines whether this primitive contains any voids.
        /// </summary>
        /// <returns>True if the primitive has voids, false otherwise.</returns>
        public bool HasVoids()
        {
            bool hasVoids = EDBPrimitive_HasVoids(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(hasVoids);
        }

        /// <summary>
        /// Determines whether this primitive is a void.
        /// </summary>
        /// <returns>True if the primitive is a void, otherwise false.</returns>
        public bool IsVoid()
        {
            bool isVoid = EDBPrimitive_IsVoid(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(isVoid);
        }

        /// <summary>
        /// Retrieves the owner of this primitive, if it exists.
        /// </summary>
        /// <returns>The Primitive that is the owner of this primitive.</returns>
        public Primitive GetOwner()
        {
            var ownerPtr = EDBPrimitive_GetOwner(EDBHandle);
            // The owner is wrapped through the type dispatch in Create, so it is the matching
            // Rectangle, Circle or other subclass instance; without an owner it is a null Primitive.
            var ownerPrimitive = ownerPtr == IntPtr.Zero ? new Primitive(ownerPtr) : Create(ownerPtr);
            return EDBExceptionThrowingClass.HandleErrors(ownerPrimitive);
        }

        /// <summary>
        /// Determines whether this primitive is parameterized.
        /// </summary>
        /// <returns>True if the primitive is parameterized, otherwise false.</returns>
        public bool IsParameterized()
        {
            bool isParameterized = EDBPrimitive_IsParameterized(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(isParameterized);
        }

        /// <summary>
        /// Retrieves the type of object this instance represents.
        /// </summary>
        /// <returns>A LayoutObjType representing the object's type.</returns>
        public override LayoutObjType GetObjType()
        {
            // The object type is a constant here; it is routed through HandleErrors so any pending
            // native error still surfaces.
            return EDBExceptionThrowingClass.HandleErrors(LayoutObjType.Primitive);
        }

        /// <summary>
        /// Retrieves the type of this primitive.
        /// </summary>
        /// <returns>The PrimitiveType of this primitive.</returns>
        public virtual PrimitiveType GetPrimitiveType()
        {
            PrimitiveType primType = EDBPrimitive_GetPrimType(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(primType);
        }

        /// <summary>
        /// Gets the HFSS properties of this primitive.
        /// </summary>
        /// <param name="material">The material property of the primitive, provided as a ref ascii value.</param>
        /// <param name="solveInside">Whether the solver should consider the inside of the primitive for a solution, passed by reference.</param>
        /// <returns>True if the primitive's HFSS properties were retrieved, otherwise false.</returns>
        public virtual bool GetHfssProp(ref string material, ref bool solveInside)
        {
            // The native call hands the material string back through the capturer's callback.
            // StringReturnValue must only be read after the call returns.
            var materialProp = new NonNullReturnValueCapturer();
            bool getSuccess = EDBExceptionThrowingClass.HandleErrors(EDBPrimitive_GetHfssProp(EDBHandle, materialProp.AsciiStringSetter(), ref solveInside));
            material = materialProp.StringReturnValue;
            // Returns the native result; a failed native call also surfaces through HandleErrors above.
            return getSuccess;
        }

        /// <summary>
        /// Sets the HFSS properties of this primitive.
        /// </summary>
        /// <param name="material">The material property to set for the primitive.</param>
        /// <param name="solveInside">Whether the solver should consider the inside of this primitive for a solution.</param>
        /// <returns>True if the primitive's HFSS properties were successfully set, otherwise false.</returns>
        public virtual bool SetHfssProp(string material, bool solveInside)
        {
            bool setSuccess = EDBPrimitive_SetHfssProp(EDBHandle, material, solveInside);
            return EDBExceptionThrowingClass.HandleErrors(setSuccess);
        }

        /// <summary>
        /// Removes the HFSS properties of this primitive.
        /// </summary>
        /// <returns>True if the primitive's HFSS properties were successfully removed, otherwise false.</returns>
        public virtual bool RemoveHfssProp()
        {
            bool removeSuccess = EDBPrimitive_RemoveHfssProp(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(removeSuccess);
        }

        /// <summary>
        /// Determines whether this primitive is a zone primitive.
        /// </summary>
        /// <returns>True if the primitive is a zone primitive, otherwise false.</returns>
        public bool IsZonePrimitive()
        {
            bool isZone = EDBPrimitive_IsZonePrimitive(EDBHandle);
            return EDBExceptionThrowingClass.HandleErrors(isZone);
        }

        /// <summary>
        /// Determines whether this primitive can be made a zone primitive.
        /// </summary>
        /// <returns>True if the primitive can be made a zone primitive, otherwise false.</returns>
        public virtual bool CanBeZonePrimitive()
        {
            // The base type refuses. Only subclasses that override this can become zone primitives
            // through MakeZonePrimitive.
            return false;
        }

        /// <summary>
        /// Converts this primitive into a zone primitive.
        /// </summary>
        /// <param name="zoneId">The ID of the zone to which this primitive should be converted.</param>
        /// <returns>True if the primitive was successfully made a zone primitive, otherwise false.</returns>
        public bool MakeZonePrimitive(int zoneId)
        {
            // The check runs before the native call, so a primitive whose type does not allow
            // zones never reaches the native side.
            if (!CanBeZonePrimitive())
            {
                // Reports any pending error before returning false for the refused conversion.
                EDBExceptionThrowingClass.HandleErrors();
                return false;
            }
            bool makeSuccess = EDBPrimitive_MakeZonePrimitive(EDBHandle, zoneId);
            return EDBExceptionThrowingClass.HandleErrors(makeSuccess);
        }

    }
}
