/*
 * Wraps a native padstack definition object that is reached through a handle into the EDBCWrapper
 * library. It exposes the material, the layer list, per-layer pad geometry, hole geometry, hole
 * range, plating and solder-ball settings. The public overloads pick a layer either by name,
 * passing -1 as the id, or by id, passing a null name. The hole accessors route through the id
 * overloads with -1 and PadType.Hole, and everything ends in private helpers that call the native
 * functions and wrap returned handles as Value or PolygonData objects. Setters call ThrowIfRO
 * first, results pass through EDBExceptionThrowingClass.HandleErrors, and IsOwner decides whether
 * the finalizer frees the native object.
 */
using Melmedex.Prireza.CoreDotNet;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.SimSetupData.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Implements the read-only interface, but the copy constructor casts that interface back to
    /// this concrete class, so only instances of this class can be copied.
    /// </summary>
    public class PadstackDefData : ObjBase, IPadstackDefDataReadOnly
    {
        #region dll imports
        /// <summary>
        /// Every import takes the native object handle first, and the bool-returning ones marshal
        /// success as a one-byte value. Strings and vectors come back through callback delegates
        /// that the native side calls, rather than as returned pointers.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackDefData_Create();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackDefData_Clone(IntPtr pstddefdata);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBPadstackDefData_Cleanup(IntPtr pstkdef);

        /// <summary>
        /// The material string is delivered by invoking the supplied callback, which stores it in a
        /// capturer object that the caller reads afterwards.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetMaterial(IntPtr pstkdef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetMaterial(IntPtr pstkdef, [MarshalAs(UnmanagedType.LPStr)]  string material);

        /// <summary>
        /// Layer names arrive as one string that GetLayerNames splits into a list.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetLayerNames(IntPtr pstkdef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        /// <summary>
        /// Layer ids arrive as a vector of 64-bit integers through the callback and are narrowed to
        /// int by GetLayerIds.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetLayerIds(IntPtr pstkdef, ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

        /// <summary>
        /// Takes every layer name packed into a single string built by MarshalUtil.ToCBlockString.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_AddLayers(IntPtr pstkdef, [MarshalAs(UnmanagedType.LPStr)] string lyrs);

        /// <summary>
        /// Plain-number form: geometry type, offsets and rotation come back as out doubles, and the
        /// size parameters come through a double-vector callback.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetPadParameters(IntPtr pstkdef, string layerName, int layerId, PadType padType, out PadGeometryType pgt, ReturnValueCapturer.SetDoubleVectorReturnValue dblRetFunc,
            out double offsetX, out double offsetY, out double rotation);


        /// <summary>
        /// Takes the parameters as a double array plus its element count.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetPadParameters(IntPtr pstkdef, string layerName, int layerId, PadType padType, PadGeometryType pgt,
            double[] parameters, int size, double offsetX, double offsetY, double rotation);


        /// <summary>
        /// Handle form: each parameter comes back as a Value handle packed into a long vector, and
        /// the offsets and rotation come back as separate handles.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetPadParametersValue(IntPtr pstkdef, string layerName, int layerId, PadType padType, out PadGeometryType pgt, ReturnValueCapturer.SetLongVectorReturnValue strRetFunc,
            out IntPtr offsetX, out IntPtr offsetY, out IntPtr rotation);


        /// <summary>
        /// Takes an array of Value handles and its count, plus one handle each for offsets and
        /// rotation.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetPadParametersValue(IntPtr pstkdef, string layerName, int layerId, PadType padType, PadGeometryType pgt,
            IntPtr[] parameters, int count, IntPtr offsetX, IntPtr offsetY, IntPtr rotation);


        /// <summary>
        /// The polygon is returned as a native handle that the caller wraps in PolygonData.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetPolygonalPadParameters(IntPtr pstkdef, string layerName, int layerId, PadType padType, out IntPtr polygon,
            out double offsetX, out double offsetY, out double rotation);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetPolygonalPadParameters(IntPtr pstkdef, string layerName, int layerId, PadType padType, IntPtr polygon,
            double offsetX, double offsetY, double rotation);

        /// <summary>
        /// Same as the polygonal getter above, but the offsets and rotation come back as Value
        /// handles.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetPolygonalPadParametersValue(IntPtr pstkdef, string layerName, int layerId, PadType padType, out IntPtr polygon, out IntPtr offsetX, out IntPtr offsetY, out IntPtr rotation);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetPolygonalPadParametersValue(IntPtr pstkdef, string layerName, int layerId, PadType padType, IntPtr polygon,
           IntPtr offsetX, IntPtr offsetY, IntPtr rotation);


        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPadstackDefData_GetPadGeomPolygon(IntPtr pstkdef, string layerName, int layerId, PadType padType);

        /// <summary>
        /// Returns the hole range by value, with no separate success flag.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern PadstackHoleRange EDBPadstackDefData_GetHoleRange(IntPtr pstkdef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetHoleRange(IntPtr pstkdef, PadstackHoleRange holeRange);

        /// <summary>
        /// Returns the plating percentage as a plain double; the Value form below returns a handle
        /// and a success flag instead.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBPadstackDefData_GetPlatingPercentage(IntPtr pstkdef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetPlatingPercentageValue(IntPtr pstkdef, out IntPtr val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetPlatingPercentage(IntPtr pstkdef, IntPtr pltpct);

        /// <summary>
        /// Returns the solder-ball shape enum directly, with no success flag.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern SolderballShape EDBPadstackDefData_GetSolderBallShape(IntPtr pstkdef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetSolderBallShape(IntPtr pstkdef, SolderballShape sbshp);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern SolderballPlacement EDBPadstackDefData_GetSolderBallPlacement(IntPtr pstkdef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetSolderBallPlacement(IntPtr pstkdef, SolderballPlacement solderBallPlacement);

        /// <summary>
        /// Two diameters as plain doubles; the Value form below returns them as handles.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetSolderBallParam(IntPtr pstkdef, out double diameter1, out double diameter2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetSolderBallParamValue(IntPtr pstkdef, out IntPtr diameter1, out IntPtr diameter2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetSolderBallParam(IntPtr pstkdef, IntPtr diameter1, IntPtr diameter2);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_GetSolderBallMaterial(IntPtr pstkdef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_SetSolderBallMaterial(IntPtr pstkdef, string sbmat);

        /// <summary>
        /// Asks the native side whether this handle owns its object, which decides whether the
        /// finalizer may free it.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBPadstackDefData_IsEDBHandleOwner(IntPtr pstkdef);

        #endregion dll imports

        /// <summary>
        /// Wraps an existing native handle and asks the native side for ownership, so the finalizer
        /// frees only handles this wrapper owns.
        /// </summary>
        internal PadstackDefData(IntPtr hdl) : base(hdl)
        {
            IsOwner = EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_IsEDBHandleOwner(hdl));
        }

        /// <summary>
        /// Clones the native object behind the source and owns the copy. A source of any other
        /// IPadstackDefDataReadOnly implementation makes the cast throw InvalidCastException before
        /// anything is cloned.
        /// </summary>
        public PadstackDefData(IPadstackDefDataReadOnly padstackData) : base(IntPtr.Zero)
        {
            this.EDBHandle = EDBPadstackDefData_Clone(((PadstackDefData)padstackData).EDBHandle);
            this.IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors(new List<object> { padstackData });
        }

        /// <summary>
        /// Frees the native object only when owned; handles borrowed through the internal
        /// constructor are left to whoever owns them.
        /// </summary>
        ~PadstackDefData()
        {
            if (IsOwner)
            {
                EDBPadstackDefData_Cleanup(EDBHandle);
            }
        }

        /// <summary>
        /// The object initializer runs after the internal constructor, so IsOwner ends up true
        /// whatever the ownership query returned for the new handle.
        /// </summary>
        public static PadstackDefData Create()
        {
            return EDBExceptionThrowingClass.HandleErrors(new PadstackDefData(EDBPadstackDefData_Create()) { IsOwner = true });
        }

        /// <summary>
        /// A failed native call gives an empty string rather than null.
        /// </summary>
        public string GetMaterial()
        {

            var retvalgetter = new NonNullReturnValueCapturer();
            if (EDBPadstackDefData_GetMaterial(EDBHandle, retvalgetter.AsciiStringSetter()))
                return EDBExceptionThrowingClass.HandleErrors(retvalgetter.StringReturnValue);
            return EDBExceptionThrowingClass.HandleErrors("");
        }

        public bool SetMaterial(string material)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetMaterial(EDBHandle, material));
        }

        /// <summary>
        /// The native string is split by XMLStringToNonNullList; a failed call gives an empty list.
        /// </summary>
        public IList<string> GetLayerNames()
        {
            var retvalgetter = new NonNullReturnValueCapturer();
            if (EDBPadstackDefData_GetLayerNames(EDBHandle, retvalgetter.AsciiStringSetter()))
                return EDBExceptionThrowingClass.HandleErrors(XMLStringToNonNullList(retvalgetter.StringReturnValue));
            return EDBExceptionThrowingClass.HandleErrors(new List<string>());
        }

        /// <summary>
        /// Each boxed long is unboxed and narrowed with Convert.ToInt32, which throws
        /// OverflowException for ids outside the int range. A failed call leaves the list empty.
        /// </summary>
        public IList<int> GetLayerIds()
        {
            var list = new List<int>();
            var retvalgetter = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue setLVecFunc = retvalgetter.SetLongVector;
            if (EDBPadstackDefData_GetLayerIds(EDBHandle, setLVecFunc))
            {
                foreach (var i in retvalgetter.LongVectorAsObjectList)
                {
                    list.Add(Convert.ToInt32((long)i));
                }
            }
            return EDBExceptionThrowingClass.HandleErrors(list);
        }

        /// <summary>
        /// An empty list returns false without a native call, and a null list throws from Count().
        /// The native result is not read, so any non-empty list returns true.
        /// </summary>
        public bool AddLayers(IList<string> layerNames)
        {
            ThrowIfRO();
            if (layerNames.Count() <= 0)
                return EDBExceptionThrowingClass.HandleErrors(false);
            var lyrs = MarshalUtil.ToCBlockString(layerNames);
            EDBPadstackDefData_AddLayers(EDBHandle, lyrs);
            return EDBExceptionThrowingClass.HandleErrors(true);
        }

        /// <summary>
        /// Selects the layer by name; -1 tells the helper that no id is given.
        /// </summary>
        public bool GetPadParameters(string layerName, PadType padType, out PadGeometryType geometryType, out IList<double> parameters, out double offsetX, out double offsetY, out double rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPadParameters(layerName, -1, padType, out geometryType, out parameters, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// The Value-typed out parameters make overload resolution pick the private handle-based
        /// helper.
        /// </summary>
        public bool GetPadParametersValue(string layerName, PadType padType, out PadGeometryType geometryType, out IList<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPadParameters(layerName, -1, padType, out geometryType, out parameters, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// Checks the read-only state before any conversion or native call.
        /// </summary>
        public bool SetPadParameters(string layerName, PadType padType, PadGeometryType geometryType, IList<Value> parameters, Value offsetX, Value offsetY, Value rotation)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(SetPadParameters(layerName, -1, padType, geometryType, parameters, offsetX, offsetY, rotation));
        }

        /// <summary>
        /// Selects the layer by id; the null name tells the helper that no name is given.
        /// </summary>
        public bool GetPadParameters(int layerId, PadType padType, out PadGeometryType geometryType, out IList<double> parameters, out double offsetX, out double offsetY, out double rotation)
        {
            string layerName = null;
            return EDBExceptionThrowingClass.HandleErrors(GetPadParameters(layerName, layerId, padType, out geometryType, out parameters, out offsetX, out offsetY, out rotation));
        }
        /// <summary>
        /// Passing a null name with the Value-typed outs resolves to the handle-based private
        /// helper.
        /// </summary>
        public bool GetPadParametersValue(int layerId, PadType padType, out PadGeometryType geometryType, out IList<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation)
        {
            string layerName = null;
            return EDBExceptionThrowingClass.HandleErrors(GetPadParameters(layerName, layerId, padType, out geometryType, out parameters, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// Same as the by-name setter, but the layer is identified by id with a null name.
        /// </summary>
        public bool SetPadParameters(int layerId, PadType padType, PadGeometryType geometryType, IList<Value> parameters, Value offsetX, Value offsetY, Value rotation)
        {
            ThrowIfRO();
            string layerName = null;
            return EDBExceptionThrowingClass.HandleErrors(SetPadParameters(layerName, layerId, padType, geometryType, parameters, offsetX, offsetY, rotation));
        }

        /// <summary>
        /// By-name polygonal getter; the double-typed outs pick the plain-number helper.
        /// </summary>
        public bool GetPolygonalPadParameters(string layerName, PadType padType, out PolygonData polygon, out double offsetX, out double offsetY, out double rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPolygonalPadParameters(layerName, -1, padType, out polygon, out offsetX, out offsetY, out rotation));
        }
        /// <summary>
        /// Value-typed outs pick the handle-based polygonal helper.
        /// </summary>
        public bool GetPolygonalPadParametersValue(string layerName, PadType padType, out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPolygonalPadParameters(layerName, -1, padType, out polygon, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// Passes -1 as the id, so the layer is found by name.
        /// </summary>
        public bool SetPolygonalPadParameters(string layerName, PadType padType, PolygonData polygon, Value offsetX, Value offsetY, Value rotation)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(SetPolygonalPadParameters(layerName, -1, padType, polygon, offsetX, offsetY, rotation));
        }

        /// <summary>
        /// By-id polygonal getter with a null name.
        /// </summary>
        public bool GetPolygonalPadParameters(int layerId, PadType padType, out PolygonData polygon, out double offsetX, out double offsetY, out double rotation)
        {
            string layerName = null;
            return EDBExceptionThrowingClass.HandleErrors(GetPolygonalPadParameters(layerName, layerId, padType, out polygon, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// By-id polygonal getter in its Value form, with a null name.
        /// </summary>
        public bool GetPolygonalPadParametersValue(int layerId, PadType padType, out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation)
        {
            string layerName = null;
            return EDBExceptionThrowingClass.HandleErrors(GetPolygonalPadParameters(layerName, layerId, padType, out polygon, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// By-id polygonal setter; the read-only check comes first.
        /// </summary>
        public bool SetPolygonalPadParameters(int layerId, PadType padType, PolygonData polygon, Value offsetX, Value offsetY, Value rotation)
        {
            ThrowIfRO();
            string layerName = null;
            return EDBExceptionThrowingClass.HandleErrors(SetPolygonalPadParameters(layerName, layerId, padType, polygon, offsetX, offsetY, rotation));
        }

        /// <summary>
        /// Hole geometry is stored as the PadType.Hole pad. Id -1 goes through the public by-id
        /// overload, so the layer name is null and neither name nor id selects a layer.
        /// </summary>
        public bool GetHoleParameters(out PadGeometryType geometryType, out IList<double> parameters, out double offsetX, out double offsetY, out double rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPadParameters(-1, PadType.Hole, out geometryType, out parameters, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// Calls the public GetPadParametersValue, so HandleErrors is applied both there and here.
        /// </summary>
        public bool GetHoleParametersValue(out PadGeometryType geometryType, out IList<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPadParametersValue(-1, PadType.Hole, out geometryType, out parameters, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// Routes through the public by-id setter, which repeats the read-only check.
        /// </summary>
        public bool SetHoleParameters(PadGeometryType geometryType, IList<Value> parameters, Value offsetX, Value offsetY, Value rotation)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(SetPadParameters(-1, PadType.Hole, geometryType, parameters, offsetX, offsetY, rotation));
        }

        /// <summary>
        /// A polygonal hole is read as the polygonal PadType.Hole pad with id -1 and a null name.
        /// </summary>
        public bool GetPolygonalHoleParameters(out PolygonData polygon, out double offsetX, out double offsetY, out double rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPolygonalPadParameters(-1, PadType.Hole, out polygon, out offsetX, out offsetY, out rotation));
        }

        public bool GetPolygonalHoleParametersValue(out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation)
        {
            return EDBExceptionThrowingClass.HandleErrors(GetPolygonalPadParametersValue(-1, PadType.Hole, out polygon, out offsetX, out offsetY, out rotation));
        }

        /// <summary>
        /// Writes the hole polygon through the public by-id polygonal setter.
        /// </summary>
        public bool SetPolygonalHoleParameters(PolygonData polygon, Value offsetX, Value offsetY, Value rotation)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(SetPolygonalPadParameters(-1, PadType.Hole, polygon, offsetX, offsetY, rotation));
        }

        /// <summary>
        /// Returns the native hole range directly.
        /// </summary>
        public PadstackHoleRange GetHoleRange()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_GetHoleRange(EDBHandle));
        }

        /// <summary>
        /// Writes the hole range after the read-only check.
        /// </summary>
        public bool SetHoleRange(PadstackHoleRange holeRange)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetHoleRange(EDBHandle, holeRange));
        }

        /// <summary>
        /// Plain-number plating percentage; use the Value form below to get a handle.
        /// </summary>
        public double GetHolePlatingPercentage()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_GetPlatingPercentage(EDBHandle));
        }

        /// <summary>
        /// A failed native call returns 0, converted implicitly to a Value, instead of throwing or
        /// returning null.
        /// </summary>
        public Value GetHolePlatingPercentageValue()
        {
            if (EDBPadstackDefData_GetPlatingPercentageValue(EDBHandle, out IntPtr retval))
                return EDBExceptionThrowingClass.HandleErrors(new Value(retval));
            return EDBExceptionThrowingClass.HandleErrors(0);
        }

        /// <summary>
        /// Passes the Value's native handle, and the Value is also listed in the HandleErrors call.
        /// </summary>
        public bool SetHolePlatingPercentage(Value holePlatingPercentage)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetPlatingPercentage(EDBHandle, holePlatingPercentage.GetValueHandle()), new List<object> { holePlatingPercentage });
        }

        /// <summary>
        /// Returns the native solder-ball shape enum.
        /// </summary>
        public SolderballShape GetSolderBallShape()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_GetSolderBallShape(EDBHandle));
        }

        /// <summary>
        /// Writes the solder-ball shape after the read-only check.
        /// </summary>
        public bool SetSolderBallShape(SolderballShape solderBallShape)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetSolderBallShape(EDBHandle, solderBallShape));
        }

        /// <summary>
        /// Returns the native solder-ball placement enum.
        /// </summary>
        public SolderballPlacement GetSolderBallPlacement()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_GetSolderBallPlacement(EDBHandle));
        }

        /// <summary>
        /// Writes the solder-ball placement after the read-only check.
        /// </summary>
        public bool SetSolderBallPlacement(SolderballPlacement solderBallPlacement)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetSolderBallPlacement(EDBHandle, solderBallPlacement));
        }

        /// <summary>
        /// The two diameters come back as plain doubles through the native out parameters.
        /// </summary>
        public bool GetSolderBallParameter(out double diameter1, out double diameter2)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_GetSolderBallParam(EDBHandle, out diameter1, out diameter2));
        }

        /// <summary>
        /// On success both diameters are wrapped from their returned handles; on failure both are
        /// set to a zero Value so the outs are always assigned.
        /// </summary>
        public bool GetSolderBallParameterValue(out Value diameter1, out Value diameter2)
        {
            if (EDBPadstackDefData_GetSolderBallParamValue(EDBHandle, out IntPtr retval1, out IntPtr retval2))
            {
                diameter1 = new Value(retval1);
                diameter2 = new Value(retval2);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            diameter1 = diameter2 = 0;
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// Passes both diameters as Value handles and lists both Values in the HandleErrors call.
        /// </summary>
        public bool SetSolderBallParameter(Value diameter1, Value diameter2)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetSolderBallParam(EDBHandle, diameter1.GetValueHandle(), diameter2.GetValueHandle()), new List<object> { diameter1, diameter2 });
        }

        /// <summary>
        /// The native success flag is not read; the method returns whatever string the capturer
        /// holds after the call.
        /// </summary>
        public string GetSolderBallMaterial()
        {
            var retvalgetter = new NonNullReturnValueCapturer();
            EDBPadstackDefData_GetSolderBallMaterial(EDBHandle, retvalgetter.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(retvalgetter.StringReturnValue);
        }

        /// <summary>
        /// Writes the solder-ball material after the read-only check.
        /// </summary>
        public bool SetSolderBallMaterial(string material)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetSolderBallMaterial(EDBHandle, material));
        }

        /// <summary>
        /// Presets parameters to an empty list so the out holds a list even on failure. The
        /// geometry type, offsets and rotation are filled by the native out parameters whether or
        /// not the call succeeds.
        /// </summary>
        private bool GetPadParameters(string layerName, int layerId, PadType padType, out PadGeometryType geometryType, out IList<double> parameters, out double offsetX, out double offsetY, out double rotation)
        {
            parameters = new List<double>();
            var retvalgetter = new NonNullReturnValueCapturer();
            bool ret = EDBPadstackDefData_GetPadParameters(EDBHandle, layerName, layerId, padType, out geometryType, retvalgetter.SetDoubleVector, out offsetX, out offsetY, out rotation);
           
            if (ret)
            {
                // Copies the captured double vector into a new list.
                parameters = retvalgetter.DoubleVectorReturnValue.ToList();
            }
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        /// <summary>
        /// Plain-number getters and setters route to the double helpers; Value-typed calls land
        /// here, where parameters come back as native handles.
        /// </summary>
        private bool GetPadParameters(string layerName, int layerId, PadType padType, out PadGeometryType geometryType, out IList<Value> parameters, out Value offsetX, out Value offsetY, out Value rotation)
        {
            parameters = new List<Value>();
            var retvalgetter = new NonNullReturnValueCapturer();
            ReturnValueCapturer.SetLongVectorReturnValue setLVecFunc = retvalgetter.SetLongVector;
            if (EDBPadstackDefData_GetPadParametersValue(EDBHandle, layerName, layerId, padType, out geometryType, setLVecFunc, out IntPtr x, out IntPtr y, out IntPtr rot))
            {
                // Each entry is a boxed long holding a pointer, so it is unboxed, turned into an
                // IntPtr and wrapped in a Value.
                foreach (var objptr in retvalgetter.LongVectorAsObjectList)
                {
                    parameters.Add(new Value(new IntPtr((long)objptr)));
                }
                offsetX = new Value(x);
                offsetY = new Value(y);
                rotation = new Value(rot);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            // On failure the offsets and rotation become zero Values, the parameter list stays
            // empty, and the geometry type keeps whatever the native out wrote.
            offsetX = offsetY = rotation = 0;
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// Chooses between the two native setters. If every parameter, both offsets and the
        /// rotation report IsDouble, the call sends plain doubles; otherwise it sends Value
        /// handles. For example, parameters {0.5, 0.5} with offsets and rotation 0 send a
        /// two-element double array, but a single parameter whose IsDouble is false sends every
        /// argument as a handle.
        /// </summary>
        private bool SetPadParameters(string layerName, int layerId, PadType padType, PadGeometryType geometryType, IList<Value> parameters, Value offsetX, Value offsetY, Value rotation)
        {
            bool allDouble = true;
            foreach (Value val in parameters)
            {
                if (!val.IsDouble())
                {
                    allDouble = false;
                    break;
                }
            }
            // The offsets and rotation must also be plain doubles for the double path; one
            // exception sends the whole call through the handle path.
            allDouble = allDouble && offsetX.IsDouble() && offsetY.IsDouble() && rotation.IsDouble();
            if (allDouble)
            {
                var dblParams = Value.ToDoubleArray(parameters);
                // A null result from the conversion returns false without calling the native
                // setter.
                if (dblParams == null)
                    return EDBExceptionThrowingClass.HandleErrors(false);
                return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetPadParameters(EDBHandle, layerName, layerId, padType, geometryType, dblParams, parameters.Count(), (double)offsetX, (double)offsetY, (double)rotation));
            }
            else
            {
                var paramsptr = Value.ToIntPtrArray(parameters);
                // A failed handle conversion returns false before any native call.
                if (paramsptr == null)
                    return EDBExceptionThrowingClass.HandleErrors(false);
                // Every Value sent as a handle, parameters then offsets and rotation, is listed in
                // the HandleErrors call.
                List<object> args = parameters.ToList<object>();
                args.AddRange(new List<object>() { offsetX, offsetY, rotation });
                return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetPadParametersValue(EDBHandle, layerName, layerId, padType,
                    geometryType, paramsptr, paramsptr.Count(), offsetX.GetValueHandle(), offsetY.GetValueHandle(), rotation.GetValueHandle()), args);
            }
        }

        /// <summary>
        /// Sets polygon to null first so a failed call still assigns it. The offsets and rotation
        /// come from the native out parameters either way.
        /// </summary>
        private bool GetPolygonalPadParameters(string layerName, int layerId, PadType padType, out PolygonData polygon, out double offsetX, out double offsetY, out double rotation)
        {
            polygon = null;
            // Starts as a zero handle; it is wrapped in PolygonData only after a successful call.
            IntPtr plgRet = new IntPtr();
            bool ret = EDBPadstackDefData_GetPolygonalPadParameters(EDBHandle, layerName, layerId, padType, out plgRet, out offsetX, out offsetY, out rotation);
            if (ret)
            {
                polygon = new PolygonData(plgRet);
            }
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        /// <summary>
        /// On success it wraps the polygon and the three handles. On failure the polygon is null
        /// and the offsets and rotation are zero Values.
        /// </summary>
        private bool GetPolygonalPadParameters(string layerName, int layerId, PadType padType, out PolygonData polygon, out Value offsetX, out Value offsetY, out Value rotation)
        {
            IntPtr plgRet = new IntPtr();
            bool ret = EDBPadstackDefData_GetPolygonalPadParametersValue(EDBHandle, layerName, layerId, padType, out plgRet, out IntPtr x, out IntPtr y, out IntPtr r);
            if (ret)
            {
                polygon = new PolygonData(plgRet);
                offsetX = new Value(x);
                offsetY = new Value(y);
                rotation = new Value(r);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            polygon = null;
            offsetX = offsetY = rotation = 0;
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// Only the offsets and rotation decide the path, since the polygon always goes by its
        /// handle. A null polygon throws NullReferenceException when its handle is read.
        /// </summary>
        private bool SetPolygonalPadParameters(string layerName, int layerId, PadType padType, PolygonData polygon, Value offsetX, Value offsetY, Value rotation)
        {
            if (offsetX.IsDouble() && offsetY.IsDouble() && rotation.IsDouble())
                return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetPolygonalPadParameters(EDBHandle, layerName, layerId, padType, polygon.EDBHandle,
                    (double)offsetX, (double)offsetY, (double)rotation));
            // The handle path lists the polygon and the three Values in the HandleErrors call.
            return EDBExceptionThrowingClass.HandleErrors(EDBPadstackDefData_SetPolygonalPadParametersValue(EDBHandle, layerName, layerId, padType, polygon.EDBHandle,
                offsetX.GetValueHandle(), offsetY.GetValueHandle(), rotation.GetValueHandle()), new List<object> { polygon, offsetX, offsetY, rotation });
        }
    }
}
