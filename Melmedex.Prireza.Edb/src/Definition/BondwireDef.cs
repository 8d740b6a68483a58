/*
 * Wraps native bondwire definitions from the EDBCWrapper library in managed classes. The abstract
 * base covers the name, deletion, comparison and finalizer cleanup, and the three subclasses
 * differ only in how their parameters cross the boundary: one text string, one Value, or three
 * Values. Each static Create first gets a native handle, wraps it, and then pushes the caller's
 * parameters through that instance's SetParameters. FindByName wraps whatever handle the native
 * lookup returns. Almost every public member hands its native result to
 * EDBExceptionThrowingClass.HandleErrors and returns what that call gives back.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;

using HDLEDB = System.IntPtr;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Common base for every bondwire definition kind; subclasses report their kind through
    /// GetBondwireDefType and add their own parameter accessors.
    /// </summary>
    public abstract class BondwireDef : DefinitionObj
    {
        #region Native methods

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBBondwireDef_Delete(System.IntPtr hBondwireDef);

        /// <summary>
        /// The name comes back through a callback that the native side invokes, not as a returned
        /// pointer, so the managed side gets the string already marshalled.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBBondwireDef_GetName(System.IntPtr hBondwireDef, MarshalUtil.SetAsciiStringReturnValue namefunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDBBondwireDef_Cleanup(System.IntPtr hBondwireDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBBondwireDef_IsSameAs(System.IntPtr hBondwireDef, System.IntPtr hOtherBondwireDef);

        #endregion Native methods

        internal BondwireDef(HDLEDB hdl) : base(hdl) { }

        /// <summary>
        /// Native cleanup runs only when UseEDBCppImpl is set; otherwise the finalizer leaves the
        /// handle alone. It is separate from Delete, which removes the definition rather than
        /// releasing this wrapper.
        /// </summary>
        ~BondwireDef()
        {
            if (UseEDBCppImpl)
                EDBBondwireDef_Cleanup(EDBHandle);
        }

        public override DefinitionObjType GetDefinitionObjType()
        {
            return DefinitionObjType.BondwireDef;
        }

        /// <summary>
        /// Returns the native success flag after it passes through HandleErrors.
        /// </summary>
        public bool Delete() => EDBExceptionThrowingClass.HandleErrors(EDBBondwireDef_Delete(EDBHandle));

        /// <summary>
        /// NonNullReturnValueCapturer supplies the setter callback that the native call fills; the
        /// captured string is what gets returned.
        /// </summary>
        public override string GetName()
        {
            var strReturnValue = new NonNullReturnValueCapturer();
            EDBBondwireDef_GetName(EDBHandle, strReturnValue.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(strReturnValue.StringReturnValue);
        }

        public abstract BondwireDefType GetBondwireDefType();

        /// <summary>
        /// The comparison is done natively on both handles; a null argument throws
        /// NullReferenceException when its EDBHandle is read, before any native call.
        /// </summary>
        public bool IsSameAs(BondwireDef otherBondwireDef) => EDBExceptionThrowingClass.HandleErrors(EDBBondwireDef_IsSameAs(EDBHandle, otherBondwireDef.EDBHandle));
    }

    /// <summary>
    /// Definition whose parameters are carried as one text definition string; definitions of this
    /// kind can also be bulk-loaded from an XML file into a database.
    /// </summary>
    public class ApdBondwireDef : BondwireDef
    {
        #region Native methods

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBApdBondwireDef_Create(System.IntPtr hDb, string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBApdBondwireDef_LoadDefinitionsFromFile(System.IntPtr hDb, string xmlFileName);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBApdBondwireDef_FindByName(System.IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name);

        /// <summary>
        /// Like GetName, the definition text is delivered through a callback setter rather than a
        /// return value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBApdBondwireDef_GetParameters(System.IntPtr hBondwireDef, MarshalUtil.SetAsciiStringReturnValue defStrFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBApdBondwireDef_SetParameters(System.IntPtr hBondwireDef, string defStr);

        #endregion Native methods

        internal ApdBondwireDef(HDLEDB hdl) : base(hdl) { }

        /// <summary>
        /// The order matters: SetParameters needs the handle stored in ret, so the wrapper is built
        /// first. SetParameters runs its own HandleErrors before the final one on ret.
        /// </summary>
        public static ApdBondwireDef Create(Database database, string name, string definitionString) {
            var ret = new ApdBondwireDef(EDBApdBondwireDef_Create(database.EDBHandle, name));
            ret.SetParameters(definitionString);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        /// <summary>
        /// Works on the database as a whole rather than on one definition, so no wrapper is
        /// created.
        /// </summary>
        public static bool LoadDefinitionsFromFile(Database database, string xmlFileName) {
            return EDBExceptionThrowingClass.HandleErrors(EDBApdBondwireDef_LoadDefinitionsFromFile(database.EDBHandle, xmlFileName));
        }

        /// <summary>
        /// The wrapper is built directly around the handle the native lookup returns.
        /// </summary>
        public static ApdBondwireDef FindByName(Database database, string name) {
            return EDBExceptionThrowingClass.HandleErrors(new ApdBondwireDef(EDBApdBondwireDef_FindByName(database.EDBHandle, name)));
        }

        public override BondwireDefType GetBondwireDefType()
        {
            return BondwireDefType.ApdBondwireDef;
        }

        /// <summary>
        /// definitionString starts as an empty string, so when the native call fails the caller
        /// gets "" and false. On success it gets the captured text and true.
        /// </summary>
        public bool GetParameters(out string definitionString) {
            definitionString = "";
            var strReturnValue = new NonNullReturnValueCapturer();
            if (EDBApdBondwireDef_GetParameters(EDBHandle, strReturnValue.AsciiStringSetter()))
            {
                definitionString = strReturnValue.StringReturnValue;
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        public bool SetParameters(string definitionString) {
            return EDBExceptionThrowingClass.HandleErrors(EDBApdBondwireDef_SetParameters(EDBHandle, definitionString));
        }
    }

    /// <summary>
    /// Definition described by a single Value, the top-to-die distance.
    /// </summary>
    public class Jedec4BondwireDef : BondwireDef
    {
        #region Native methods

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBJedec4BondwireDef_Create(System.IntPtr hDb, string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBJedec4BondwireDef_FindByName(System.IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name);

        /// <summary>
        /// Returns a native value handle directly, with no success flag.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBJedec4BondwireDef_GetParameters(System.IntPtr hBondwireDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBJedec4BondwireDef_SetParameters(System.IntPtr hBondwireDef, System.IntPtr ttd);

        #endregion Native methods

        internal Jedec4BondwireDef(HDLEDB hdl) : base(hdl) { }

        /// <summary>
        /// Same create-then-set order as the other kinds, with one Value as the parameter.
        /// </summary>
        public static Jedec4BondwireDef Create(Database database, string name, Value topToDieDistance) {
            var ret = new Jedec4BondwireDef(EDBJedec4BondwireDef_Create(database.EDBHandle, name));
            ret.SetParameters(topToDieDistance);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        public static Jedec4BondwireDef FindByName(Database database, string name) {
            return EDBExceptionThrowingClass.HandleErrors(new Jedec4BondwireDef(EDBJedec4BondwireDef_FindByName(database.EDBHandle, name)));
        }

        public override BondwireDefType GetBondwireDefType()
        {
            return EDBExceptionThrowingClass.HandleErrors(BondwireDefType.Jedec4BondwireDef);
        }

        /// <summary>
        /// The returned native handle is wrapped in a new Value without any check here.
        /// </summary>
        public Value GetParameters() {
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBJedec4BondwireDef_GetParameters(EDBHandle)));
        }

        /// <summary>
        /// The Value's native handle comes from GetValueHandle(null), and the Value itself is also
        /// passed to HandleErrors in a list next to the success flag.
        /// </summary>
        public bool SetParameters(Value topToDieDistance) {
            return EDBExceptionThrowingClass.HandleErrors(EDBJedec4BondwireDef_SetParameters(EDBHandle, topToDieDistance.GetValueHandle(null)), new List<dynamic>{topToDieDistance});
        }
    }

    /// <summary>
    /// Definition described by three Values: top-to-die distance, die pad angle and lead pad angle.
    /// </summary>
    public class Jedec5BondwireDef : BondwireDef
    {
        #region Native methods

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBJedec5BondwireDef_Create(System.IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBJedec5BondwireDef_FindByName(System.IntPtr hDb, [MarshalAs(UnmanagedType.LPStr)] string name);

        /// <summary>
        /// The three out handles are filled by the native side only as far as its boolean result
        /// reports success.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBJedec5BondwireDef_GetParameters(
            System.IntPtr hBondwireDef,
            out System.IntPtr ttdfunc, out System.IntPtr dpafunc, out System.IntPtr lpafunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBJedec5BondwireDef_SetParameters(System.IntPtr hBondwireDef, System.IntPtr ttd, System.IntPtr dpa, System.IntPtr lpa);

        #endregion Native methods

        internal Jedec5BondwireDef(HDLEDB hdl) : base(hdl) { }

        /// <summary>
        /// Creates the native object, then sets all three parameters in one SetParameters call.
        /// </summary>
        public static Jedec5BondwireDef Create(Database database, string name, Value topToDieDistance, Value diePadAngle, Value leadPadAngle) {
            var ret = new Jedec5BondwireDef(EDBJedec5BondwireDef_Create(database.EDBHandle, name));
            ret.SetParameters(topToDieDistance, diePadAngle, leadPadAngle);
            return EDBExceptionThrowingClass.HandleErrors(ret);
        }

        public static Jedec5BondwireDef FindByName(Database database, string name) {
            return EDBExceptionThrowingClass.HandleErrors(new Jedec5BondwireDef(EDBJedec5BondwireDef_FindByName(database.EDBHandle, name)));
        }

        public override BondwireDefType GetBondwireDefType()
        {
            return EDBExceptionThrowingClass.HandleErrors(BondwireDefType.Jedec5BondwireDef);
        }

        /// <summary>
        /// On success each out handle is wrapped in its own Value. On failure all three outs are
        /// assigned 0 through a chained assignment, which depends on an implicit conversion from
        /// int to Value, and false is returned.
        /// </summary>
        public bool GetParameters(out Value topToDieDistance, out Value diePadAngle, out Value leadPadAngle) {
            if (EDBJedec5BondwireDef_GetParameters(EDBHandle, out var ttd, out var dpa, out var lpa)) {
                topToDieDistance = new Value(ttd);
                diePadAngle = new Value(dpa);
                leadPadAngle = new Value(lpa);
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            topToDieDistance = diePadAngle = leadPadAngle = 0;
            return EDBExceptionThrowingClass.HandleErrors(false);
        }

        /// <summary>
        /// All three Values go in as native handles from GetValueHandle(null), in the order the
        /// native signature expects, and are also listed for HandleErrors.
        /// </summary>
        public bool SetParameters(Value topToDieDistance, Value diePadAngle, Value leadPadAngle) {
            return EDBExceptionThrowingClass.HandleErrors(EDBJedec5BondwireDef_SetParameters(
                EDBHandle,
                topToDieDistance.GetValueHandle(null),
                diePadAngle.GetValueHandle(null),
                leadPadAngle.GetValueHandle(null)
            ), new List<dynamic>{topToDieDistance, diePadAngle, leadPadAngle});
        }
    }
}
