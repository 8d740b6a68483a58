/*
 * Wraps a native mechanical-CAD model behind a managed class, and each public member forwards to
 * one entry point in the EDBCWrapper library through P/Invoke with the Cdecl convention. Static
 * factories build a model in one of two ways: from an existing Connectable handle, or from a
 * Layout handle plus a file path. Static predicates test a Connectable for being an MCAD model or
 * one of the Stride, Hfss or 3D component kinds. Instance members read and write placement
 * (origin, rotation, scale) and per-part settings addressed by an int id, always through the
 * EDBHandle inherited from ObjBase. Most native results pass through
 * EDBExceptionThrowingClass.HandleErrors, but the four string getters and GetOrigin skip it and
 * fall back to a default value when the native call returns false.
 */
using System;
using System.Runtime.InteropServices;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Geometry;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb
{
    /// <summary>
    /// Keeps no fields of its own. Instance members pass the inherited EDBHandle as the first
    /// native argument, and the static members pass the handle of the Layout or Connectable they
    /// are given.
    /// </summary>
    public class McadModel : ObjBase
    {
        /// <summary>
        /// Builds a Stride model from an object that already exists natively; the returned pointer
        /// becomes the handle of a new McadModel.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_CreateStrideFromConnObj", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMcadModel_CreateStrideFromConnObj(IntPtr ico);

        /// <summary>
        /// LPStr marshals filename as a zero-terminated ANSI string, so the native side receives a
        /// char pointer rather than UTF-16 text.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_CreateStride", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMcadModel_CreateStride(IntPtr idb, [MarshalAs(UnmanagedType.LPStr)] string filename);

        /// <summary>
        /// Hfss counterpart of the connectable-based Stride factory; it takes only the
        /// connectable's handle.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_CreateHfssFromConnObj", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMcadModel_CreateHfssFromConnObj(IntPtr ico);

        /// <summary>
        /// Both strings are marshalled as zero-terminated ANSI; design selects which design inside
        /// the file is extracted, per the public overload.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_CreateHfss", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMcadModel_CreateHfss(IntPtr idb, [MarshalAs(UnmanagedType.LPStr)] string filename,
            [MarshalAs(UnmanagedType.LPStr)] string design);

        /// <summary>
        /// 3D component counterpart of the connectable-based factories.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_Create3DCompFromConnObj", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMcadModel_Create3DCompFromConnObj(IntPtr ico);

        /// <summary>
        /// The file path is marshalled as zero-terminated ANSI, like the other file-based
        /// factories.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_Create3DComp", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMcadModel_Create3DComp(IntPtr idb, [MarshalAs(UnmanagedType.LPStr)] string filename);

        /// <summary>
        /// UnmanagedType.I1 reads the native result as a one-byte bool; without it the marshaller
        /// would expect a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_IsMcad", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_IsMcad(IntPtr conn);

        /// <summary>
        /// Same one-byte bool convention as IsMcad, narrowed to the Stride kind.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_IsMcadStride", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_IsMcadStride(IntPtr conn);

        /// <summary>
        /// Same one-byte bool convention, narrowed to the Hfss kind.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_IsMcadHfss", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_IsMcadHfss(IntPtr conn);

        /// <summary>
        /// Same one-byte bool convention, narrowed to the 3D component kind.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_IsMcad3DComp", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_IsMcad3DComp(IntPtr conn);

        /// <summary>
        /// The three coordinates go by value; the one-byte result reports whether the origin was
        /// accepted.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_SetOrigin", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_SetOrigin(IntPtr mcadModel, double x, double y, double z);

        /// <summary>
        /// Each axis point travels as a double array, marshalled as a pointer to its elements;
        /// SetRotation always builds them with three entries.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_SetRotation", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_SetRotation(IntPtr mcadModel, double[] axisFr, double[] axisTo, double angle);

        /// <summary>
        /// Takes the scale factor by value and returns a one-byte success flag.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_SetScale", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_SetScale(IntPtr mcadModel, double scale);

        /// <summary>
        /// Returns a raw pointer to the model's cell instance; GetCellInstance wraps it.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetICellInst", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMcadModel_GetICellInst(IntPtr mcadModel);

        /// <summary>
        /// The name comes back through the setter argument rather than the return value; the bool
        /// only reports whether a name was delivered.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetModelName", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_GetModelName(IntPtr mcadModel, MarshalUtil.SetAsciiStringReturnValue name);

        /// <summary>
        /// Same delivery pattern as the model name, for the design name.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetDesignName", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_GetDesignName(IntPtr mcadModel, MarshalUtil.SetAsciiStringReturnValue name);

        /// <summary>
        /// The three coordinates come back as out doubles, and the bool reports whether they were
        /// filled.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetOrigin", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_GetOrigin(IntPtr mcadModel, out double originx, out double originy, out double originz);

        /// <summary>
        /// axisFr and axisTo are caller-allocated buffers that the native side fills; GetRotation
        /// passes three-element arrays. The angle comes back as an out double.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetRotation", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_GetRotation(IntPtr mcadModel, double[] axisFr, double[] axisTo, out double angle);

        /// <summary>
        /// Returns the scale directly as a double, with no success flag.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetScale", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBMcadModel_GetScale(IntPtr mcadModel);

        /// <summary>
        /// Returns the number of parts as a plain int.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetPartCount", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBMcadModel_GetPartCount(IntPtr mcadModel);

        /// <summary>
        /// Delivers the part name through the setter argument, like the model and design names.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetPartName", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBMcadModel_GetPartName(IntPtr mcadModel, int partId, MarshalUtil.SetAsciiStringReturnValue name);

        /// <summary>
        /// With no MarshalAs or CharSet, partName uses the default ANSI string marshalling.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetPartIndex", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBMcadModel_GetPartIndex(IntPtr mcadModel, string partName);

        /// <summary>
        /// material is also marshalled with the default ANSI string rules; partId selects the part.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_SetMaterial", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_SetMaterial(IntPtr mcadModel, int partId, string material);

        /// <summary>
        /// The material name is delivered through the setter argument for the given part.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetMaterial", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_GetMaterial(IntPtr mcadModel, int partId, MarshalUtil.SetAsciiStringReturnValue material);

        /// <summary>
        /// Sets the visibility of one part, chosen by partId.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_SetVisible", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_SetVisible(IntPtr mcadModel, int partId, bool visible);

        /// <summary>
        /// The one-byte result is the visibility itself, not a success flag.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetVisible", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_GetVisible(IntPtr mcadModel, int partId);

        /// <summary>
        /// Sets whether one part is modeled, chosen by partId.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_SetModeled", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_SetModeled(IntPtr mcadModel, int partId, bool model);

        /// <summary>
        /// The one-byte result is the modeled state of the part.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_GetModeled", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_GetModeled(IntPtr mcadModel, int partId);

        /// <summary>
        /// Takes only the model handle and reports success as a one-byte bool.
        /// </summary>
        [DllImport("EDBCWrapper", EntryPoint = "EDBMcadModel_ApplyChanges", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool EDBMcadModel_ApplyChanges(IntPtr mcadModel);

        /// <summary>
        /// Stores the pointer without checking it. Each factory builds the wrapper first and then
        /// hands the wrapper to HandleErrors.
        /// </summary>
        internal McadModel(IntPtr hmmdl) : base(hmmdl) { }

        /// <summary>
        /// Create Stride.
        /// </summary>
        /// <param name="ico">Implementing connectable object.</param>
        /// <returns>McadModel object.</returns>
        public static McadModel CreateStride(Connectable ico)
        {
            // ico.EDBHandle is read before the native call, so a null ico fails in managed code
            // and nothing native runs. The new wrapper goes through HandleErrors, and its result
            // is returned.
            return EDBExceptionThrowingClass.HandleErrors(new McadModel(EDBMcadModel_CreateStrideFromConnObj(ico.EDBHandle)));
        }

        /// <summary>
        /// Create Stride.
        /// </summary>
        /// <param name="owningLayout">Where "Source.aedt" is to be generated.</param>
        /// <param name="filename">Path and filename of the .mcl/.stc/.stp file.</param>
        public static McadModel CreateStride(Layout owningLayout, string filename)
        {
            // The layout's handle and the file path go to native code, which creates the model
            // under that layout. The wrapper is built around the returned pointer and passed
            // through HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(new McadModel(EDBMcadModel_CreateStride(owningLayout.EDBHandle, filename)));
        }

        /// <summary>
        /// Create Hfss.
        /// </summary>
        /// <param name="ico">Implementing connectable object.</param>
        public static McadModel CreateHfss(Connectable ico)
        {
            // Same pattern as the connectable-based Stride factory, but it calls the Hfss entry
            // point.
            return EDBExceptionThrowingClass.HandleErrors(new McadModel(EDBMcadModel_CreateHfssFromConnObj(ico.EDBHandle)));
        }

        /// <summary>
        /// Create Hfss.
        /// </summary>
        /// <param name="owningLayout">Where "Source.aedt" is to be generated.</param>
        /// <param name="filename">Path and filename of a Hfss file. </param>
        /// <param name="design">The name of a standard Hfss design to be extracted from the Hfss file.</param>
        /// <returns>McadModel object.</returns>
        public static McadModel CreateHfss(Layout owningLayout, string filename, string design)
        {
            // The layout handle, file path and design name go to native code in that order. The
            // resulting pointer is wrapped and passed through HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(new McadModel(
                EDBMcadModel_CreateHfss(owningLayout.EDBHandle, filename, design)));
        }

        /// <summary>
        /// Create 3D component.
        /// </summary>
        /// <param name="ico">Implementing connectable object.</param>
        /// <returns>McadModel</returns>
        public static McadModel Create3DComp(Connectable ico)
        {
            // Same pattern as the other connectable-based factories, using the 3D component entry
            // point.
            return EDBExceptionThrowingClass.HandleErrors(new McadModel(EDBMcadModel_Create3DCompFromConnObj(ico.EDBHandle)));
        }

        /// <summary>
        /// Create 3D component.
        /// </summary>
        /// <param name="owningLayout">Where "Source.aedt" is to be generated</param>
        /// <param name="filename">Path and filename of 3D component file.</param>
        /// <returns>McadModel</returns>
        public static McadModel Create3DComp(Layout owningLayout, string filename)
        {
            // Same pattern as the other file-based factories; the layout handle and path go to
            // native code unchanged.
            return EDBExceptionThrowingClass.HandleErrors(new McadModel(
                EDBMcadModel_Create3DComp(owningLayout.EDBHandle, filename)));
        }

        /// <summary>
        /// Is connectable a Mcad model?
        /// </summary>
        /// <param name="ico">Implementing connectable object.</param>
        /// <returns>bool</returns>
        public static bool IsMcad(Connectable ico)
        {
            // The native predicate's bool is passed through HandleErrors and returned.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_IsMcad(ico.EDBHandle));
        }

        /// <summary>
        /// Is connectible a Stride model?
        /// </summary>
        /// <param name="ico">Implementing connectable object.</param>
        /// <returns>bool</returns>
        public static bool IsMcadStride(Connectable ico)
        {
            // Same check pattern as IsMcad, limited to the Stride kind.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_IsMcadStride(ico.EDBHandle));
        }

        /// <summary>
        /// Is connectible a Hfss model?
        /// </summary>
        /// <param name="ico">Implementing connectable object.</param>
        /// <returns>bool</returns>
        public static bool IsMcadHfss(Connectable ico)
        {
            // Same check pattern as IsMcad, limited to the Hfss kind.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_IsMcadHfss(ico.EDBHandle));
        }

        /// <summary>
        /// Is connectible a 3D component model?
        /// </summary>
        /// <param name="ico">Implementing connectable object.</param>
        /// <returns>bool</returns>
        public static bool IsMcad3DComp(Connectable ico)
        {
            // Same check pattern as IsMcad, limited to the 3D component kind.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_IsMcad3DComp(ico.EDBHandle));
        }

        /// <summary>
        /// Set origin.
        /// </summary>
        /// <param name="originx">The input x-position.</param>
        /// <param name="originy">The input y-position.</param>
        /// <param name="originz">The inputz-position.</param>
        /// <returns>bool</returns>
        public bool SetOrigin(double originx, double originy, double originz)
        {
            // The coordinates go to native code unchanged. The success flag is passed through
            // HandleErrors and returned.
            return EDBExceptionThrowingClass.HandleErrors(
                EDBMcadModel_SetOrigin(EDBHandle, originx, originy, originz));
        }

        /// <summary>
        /// Set rotation.
        /// </summary>
        /// <param name="axisFr">The rotation axis beginning: input x-position, y-position, z-position.</param>
        /// <param name="axisTo">The rotation axis end: input x-position, y-position, z-position.</param>
        /// <param name="angle">The rotation angle.</param>
        /// <returns>bool</returns>
        public bool SetRotation(Point3DData axisFr, Point3DData axisTo, double angle)
        {
            // Each axis point is flattened in X, Y, Z order, and the casts convert each coordinate
            // to double; for example (1, 2, 3) becomes {1.0, 2.0, 3.0}.
            var axisArrayFr = new[] { (double)axisFr.X, (double)axisFr.Y, (double)axisFr.Z };
            // The end point uses the same order, so both buffers line up with what GetRotation
            // reads back.
            var axisArrayTo = new[] { (double)axisTo.X, (double)axisTo.Y, (double)axisTo.Z };
            // The angle is passed unchanged; no unit conversion happens here.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_SetRotation(EDBHandle, axisArrayFr, axisArrayTo, angle));
        }

        /// <summary>
        /// Set scale
        /// </summary>
        /// <param name="scale">The scale.</param>
        /// <returns>bool</returns>
        public bool SetScale(double scale)
        {
            // The scale value goes to native code as given; the success flag is passed through
            // HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_SetScale(EDBHandle, scale));
        }

        /// <summary>
        /// Get cell instance.
        /// </summary>
        /// <returns>Edb cell instance.</returns>
        public CellInstance GetCellInstance()
        {
            // Unlike the factories, this method passes the raw pointer to HandleErrors first and
            // then builds the CellInstance from its result.
            return new CellInstance(EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_GetICellInst(EDBHandle)));
        }

        /// <summary>
        /// Get model name.
        /// </summary>
        /// <returns>model name</returns>
        public string GetModelName()
        {
            // Starts as the empty string, so a false native result yields "" rather than null.
            var retVal = string.Empty;
            // The capturer supplies the setter that native code calls to deliver the text. Its
            // StringReturnValue is read only after a true result.
            var strReturnValue = new NonNullReturnValueCapturer();
            // This call does not go through HandleErrors; a false result just leaves the empty
            // string in place.
            if (EDBMcadModel_GetModelName(EDBHandle, strReturnValue.AsciiStringSetter()))
                retVal = strReturnValue.StringReturnValue;
            return retVal;
        }

        /// <summary>
        /// Get design name.
        /// </summary>
        /// <returns>design name.</returns>
        public string GetDesignName()
        {
            // Same capture pattern as GetModelName: it returns an empty string when the native
            // call reports false.
            var retVal = string.Empty;
            var strReturnValue = new NonNullReturnValueCapturer();
            // StringReturnValue is read only after the native call reports success.
            if (EDBMcadModel_GetDesignName(EDBHandle, strReturnValue.AsciiStringSetter()))
                retVal = strReturnValue.StringReturnValue;
            return retVal;
        }

        /// <summary>
        /// Get origin.
        /// </summary>
        /// <returns>model origin.</returns>
        public Point3DData GetOrigin()
        {
            // double.MaxValue in every coordinate marks a failed read, because these values remain
            // when the native call returns false. This getter does not use HandleErrors.
            var originData = new Point3DData(double.MaxValue, double.MaxValue, double.MaxValue);
            if (EDBMcadModel_GetOrigin(EDBHandle, out var originx, out var originy, out var originz))
            {
                // The native values are copied only on success.
                originData.X = originx;
                originData.Y = originy;
                originData.Z = originz;
            }

            // Returns either the native origin or the all-MaxValue marker.
            return originData;
        }

        /// <summary>
        /// Get rotation.
        /// </summary>
        /// <param name="axisFr">The beginning of the rotation axis: x-position, y-position, z-position.</param>
        /// <param name="axisTo">The end of the rotation axis: x-position, y-position, z-position.</param>
        /// <param name="angle">Rotation angle.</param>
        /// <returns>bool</returns>
        public bool GetRotation(out Point3DData axisFr, out Point3DData axisTo, out double angle)
        {
            // Both buffers hold exactly three doubles, one per coordinate of each axis point.
            var axisFrArray = new double[3];
            var axisToArray = new double[3];

            // Out parameters must be assigned on every path, so both points start at (0, 0, 0) and
            // the angle at zero.
            axisFr = new Point3DData(0, 0, 0);
            axisTo = new Point3DData(0, 0, 0);
            angle = 0;
            // angle is itself the native out argument, so its final value comes from this call.
            // The success flag goes through HandleErrors before it is tested.
            if (EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_GetRotation(EDBHandle, axisFrArray, axisToArray, out angle)))
            {
                // Slot 0 maps to X, slot 1 to Y and slot 2 to Z, the same order SetRotation sends.
                axisFr.X = axisFrArray[0];
                axisFr.Y = axisFrArray[1];
                axisFr.Z = axisFrArray[2];

                // The end point is filled from the second buffer in the same order.
                axisTo.X = axisToArray[0];
                axisTo.Y = axisToArray[1];
                axisTo.Z = axisToArray[2];
                return true;
            }

            // On a false result both axis points stay at (0, 0, 0).
            return false;
        }

        /// <summary>
        /// Get scale.
        /// </summary>
        /// <returns>model scale.</returns>
        public double GetScale()
        {
            // The native scale has no success flag; it passes through HandleErrors before being
            // returned.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_GetScale(EDBHandle));
        }

        /// <summary>
        /// Get part count.
        /// </summary>
        /// <returns>part count.</returns>
        public int GetPartCount()
        {
            // The native count passes through HandleErrors before being returned.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_GetPartCount(EDBHandle));
        }

        /// <summary>
        /// Get Part name.
        /// </summary>
        /// <param name="partId">The part id.</param>
        public string GetPartName(int partId)
        {
            // Starts empty, so an unknown part or a failed call yields "" rather than null.
            var retVal = string.Empty;
            var strReturnValue = new NonNullReturnValueCapturer();
            // The captured name is read only when the native call returns true.
            if (EDBMcadModel_GetPartName(EDBHandle, partId, strReturnValue.AsciiStringSetter()))
                retVal = strReturnValue.StringReturnValue;
            return retVal;
        }

        /// <summary>
        /// Get part index.
        /// </summary>
        /// <param name="partName">The part name.</param>
        public int GetPartIndex(string partName)
        {
            // partName goes to native code unchanged, and the resulting int passes through
            // HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_GetPartIndex(EDBHandle, partName));
        }

        /// <summary>
        /// Set part material.
        /// </summary>
        /// <param name="partId">The part id.</param>
        /// <param name="material">The input material.</param>
        public bool SetMaterial(int partId, string material)
        {
            // The part id and material name go to native code unchanged; the success flag passes
            // through HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(
                EDBMcadModel_SetMaterial(EDBHandle, partId, material));
        }

        /// <summary>
        /// Get part material.
        /// </summary>
        /// <param name="partId">The part id.</param>
        /// <returns>material</returns>
        public string GetMaterial(int partId)
        {
            // Same capture pattern as GetPartName: it falls back to "" when the native call
            // reports false.
            var retVal = string.Empty;
            var strReturnValue = new NonNullReturnValueCapturer();
            // The material is read from the capturer only after a true result.
            if (EDBMcadModel_GetMaterial(EDBHandle, partId, strReturnValue.AsciiStringSetter()))
                retVal = strReturnValue.StringReturnValue;
            return retVal;
        }

        /// <summary>
        /// Set visible.
        /// </summary>
        /// <param name="partId">The part id.</param>
        /// <param name="visible">The input visible.</param>
        public bool SetVisible(int partId, bool visible)
        {
            // partId and the new visibility go to native code, and the returned flag passes
            // through HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_SetVisible(EDBHandle, partId, visible));
        }

        /// <summary>
        /// Get visible.
        /// </summary>
        /// <param name="partId">The part id.</param>
        /// <returns>bool</returns>
        public bool GetVisible(int partId)
        {
            // The returned bool is the part's visibility, passed through HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_GetVisible(EDBHandle, partId));
        }

        /// <summary>
        /// Set modeled.
        /// </summary>
        /// <param name="partId">The part id.</param>
        /// <param name="model">The input model.</param>
        public bool SetModeled(int partId, bool model)
        {
            // partId and the modeled state go to native code, and the returned flag passes through
            // HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_SetModeled(EDBHandle, partId, model));
        }

        /// <summary>
        /// Get modeled.
        /// </summary>
        /// <param name="partId">the part id.</param>
        /// <returns>bool</returns>
        public bool GetModeled(int partId)
        {
            // The returned bool is the part's modeled state, passed through HandleErrors.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_GetModeled(EDBHandle, partId));
        }

        /// <summary>
        /// Apply changes.
        /// </summary>
        /// <returns>bool</returns>
        public bool ApplyChanges()
        {
            // The native success flag passes through HandleErrors and is returned to the caller.
            return EDBExceptionThrowingClass.HandleErrors(EDBMcadModel_ApplyChanges(EDBHandle));
        }
    }
}
