/*
 * Exposes a package definition stored in a native database through EDBCWrapper P/Invoke calls,
 * each taking the handle held in EDBHandle. Static factories create a definition in a Database or
 * look one up there, and wrap the returned handle. Instance methods set or read its name, outline
 * polygon, height, power values, thermal values, heat sink and per-product properties. Scalar
 * quantities cross the boundary as Value handles, while strings and id lists come back through
 * callback capturers. Most results are routed through EDBExceptionThrowingClass.HandleErrors
 * before returning, and the finalizer releases the native handle when UseEDBCppImpl is set.
 */
using Melmedex.Prireza.CoreDotNet;
using static Melmedex.Prireza.CoreDotNet.ReturnValueCapturer;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    public class PackageDef : DefinitionObj
    {
        #region EDBCWrapper Imports
        /// <summary>
        /// Names are marshalled as single-byte ANSI strings (LPStr), which matches the ASCII string
        /// setter that GetName uses to read them back.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_Create(IntPtr hDb,[MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_FindByName(IntPtr hDb,[MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_FindByEDBUId(IntPtr hDb, UInt64 id);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_Delete(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetName(IntPtr hPackageDef, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_GetName(IntPtr hPackageDef, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetExteriorBoundary(IntPtr hPackageDef, IntPtr hfp);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_GetExteriorBoundary(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetHeight(IntPtr hPackageDef, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_GetHeight(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetOperatingPower(IntPtr hPackageDef, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_GetOperatingPower(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetMaximumPower(IntPtr hPackageDef, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_GetMaximumPower(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetTherm_Cond(IntPtr hPackageDef, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_GetTherm_Cond(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetTheta_JC(IntPtr hPackageDef, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_GetTheta_JC(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetTheta_JB(IntPtr hPackageDef, IntPtr pv);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBPackageDef_GetTheta_JB(IntPtr hPackageDef);

        /// <summary>
        /// Heat sink data travels as four Value handles plus the fin orientation enum as a plain
        /// Int32. SetHeatSink and GetHeatSink cast the orientation in each direction.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetHeatSink(IntPtr hPackageDef, IntPtr FinThVal,
            IntPtr FinSpVal, IntPtr FinBaseH, IntPtr FinH, Int32 FinOrient);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_GetHeatSink(IntPtr hPackageDef, out IntPtr FinThVal,
            out IntPtr FinSpVal, out IntPtr FinBaseH, out IntPtr FinH, out Int32 FinOrient);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_GetProductProperty(IntPtr hPackageDef, ProductId prodId,
            int propId, MarshalUtil.SetAsciiStringReturnValue strRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_SetProductProperty(IntPtr hPackageDef, ProductId prodId,
            int propId, [MarshalAs(UnmanagedType.LPStr)] string defval);

        /// <summary>
        /// The id list arrives through a callback that receives the native vector, not through the
        /// return value, which only reports success.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_GetProductPropertyIds(IntPtr hPackageDef, ProductId productId,
                                                                    ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBPackageDef_Cleanup(IntPtr hPackageDef);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBPackageDef_IsSameAs(IntPtr hPackageDef, IntPtr hOtherPackageDef);
        #endregion
        /// <summary>
        /// Adopts an existing handle with no check and no ownership flag. Every result of Create,
        /// FindByName and FindById is wrapped through this constructor.
        /// </summary>
        internal PackageDef(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// Release here depends only on UseEDBCppImpl, not on any ownership flag. Under that
        /// setting, every PackageDef, including one obtained from a lookup, calls Cleanup on its
        /// handle when finalized.
        /// </summary>
        ~PackageDef()
        {
            if (UseEDBCppImpl)
                EDBPackageDef_Cleanup(EDBHandle);
        }
        /// <summary>
        /// Lets code holding a DefinitionObj tell this kind of definition apart from the others.
        /// </summary>
        public override DefinitionObjType GetDefinitionObjType()
        {
            return DefinitionObjType.PackageDef;
        }

        /// <summary>
        /// Create, FindByName and FindById share one pattern: the native handle is wrapped first,
        /// and any detection of a failed create or lookup is left to HandleErrors, because the
        /// constructor does no check.
        /// </summary>
        public static PackageDef Create(Database database, String name)
        {
            return EDBExceptionThrowingClass.HandleErrors(new
                PackageDef(EDBPackageDef_Create(database.EDBHandle, name)));
        }

        public static PackageDef FindByName(Database database, String name)
        {
            return EDBExceptionThrowingClass.HandleErrors(new
                PackageDef(EDBPackageDef_FindByName(database.EDBHandle, name)));
        }

        public static PackageDef FindById(Database database, UInt64 uniqueId)
        {
            return EDBExceptionThrowingClass.HandleErrors(new
                PackageDef(EDBPackageDef_FindByEDBUId(database.EDBHandle, uniqueId)));
        }

        /// <summary>
        /// Delete leaves EDBHandle as it was, so this wrapper keeps holding the same handle
        /// afterwards.
        /// </summary>
        public  bool Delete()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_Delete(EDBHandle));
        }

        public bool SetName(String name)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetName(EDBHandle, name));
        }

        public override string GetName()
        {
            // The native call hands the name to the capturer through the AsciiStringSetter
            // callback. The string is read from the capturer once the call returns, not taken from
            // the native return value.
            NonNullReturnValueCapturer retCapturer = new NonNullReturnValueCapturer();
            EDBPackageDef_GetName(EDBHandle, retCapturer.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(retCapturer.StringReturnValue);
        }

        public bool SetExteriorBoundary(Geometry.PolygonData polygonData)
        {
            // Passing polygonData to HandleErrors after the native call keeps it reachable for the
            // whole call, so its finalizer cannot run while the native side is using its handle.
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetExteriorBoundary(EDBHandle,
                polygonData.EDBHandle), polygonData);
        }

        public Geometry.PolygonData GetExteriorBoundary()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Geometry.PolygonData(EDBPackageDef_GetExteriorBoundary(EDBHandle)));
        }

        public bool SetHeight(Value val)
        {
            // This follows the same pattern as SetExteriorBoundary: val is referenced after the
            // call, so it stays alive while its handle is in use. The other Value setters below do
            // the same.
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetHeight(EDBHandle,
                val.GetValueHandle()), val);
        }

        public Value GetHeight()
        {
            // Returns a new Value wrapping the native handle on each call. The other Value getters
            // below follow the same pattern.
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBPackageDef_GetHeight(EDBHandle)));
        }

        public bool SetOperatingPower(Value val)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetOperatingPower(EDBHandle,
                val.GetValueHandle()), val);
        }

        public Value GetOperatingPower()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBPackageDef_GetOperatingPower(EDBHandle)));
        }

        public bool SetMaximumPower(Value val)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetMaximumPower(EDBHandle,
                val.GetValueHandle()), val);
        }

        public Value GetMaximumPower()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBPackageDef_GetMaximumPower(EDBHandle)));
        }

        public bool SetTherm_Cond(Value val)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetTherm_Cond(EDBHandle,
                val.GetValueHandle()), val);
        }

        public Value GetTherm_Cond()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBPackageDef_GetTherm_Cond(EDBHandle)));
        }

        public bool SetTheta_JC(Value val)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetTheta_JC(EDBHandle,
                val.GetValueHandle()), val);
        }

        public Value GetTheta_JC()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBPackageDef_GetTheta_JC(EDBHandle)));
        }

        public bool SetTheta_JB(Value val)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetTheta_JB(EDBHandle,
                val.GetValueHandle()), val);
        }

        public Value GetTheta_JB()
        {
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBPackageDef_GetTheta_JB(EDBHandle)));
        }

        public bool SetHeatSink(Utility.HeatSink hs)
        {
            // The four Value handles of hs are read before the native call, and hs itself is not
            // passed to HandleErrors afterwards.
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetHeatSink(EDBHandle,
                        hs.FinThickness.GetValueHandle(), hs.FinSpacing.GetValueHandle(),
                        hs.FinBaseHeight.GetValueHandle(), hs.FinHeight.GetValueHandle(),
                        (int)hs.FinOrientation));
        }

        public bool GetHeatSink(out Utility.HeatSink hs)
        {
            // hs is built before the native call so that the out parameter is assigned on every
            // path. On failure the caller receives a default HeatSink.
            hs = new Utility.HeatSink();

            IntPtr finThickness;
            IntPtr finSpacing;
            IntPtr finBaseHeight;
            IntPtr finHeight;
            Int32 finOrient;
            // This result never passes through HandleErrors, unlike most methods here; failure is
            // reported only by returning false.
            if (EDBPackageDef_GetHeatSink(EDBHandle, out finThickness, out finSpacing,
                                        out finBaseHeight, out finHeight, out finOrient))
            {
                hs.FinThickness = new Value(finThickness);
                hs.FinSpacing = new Value(finSpacing);
                hs.FinBaseHeight = new Value(finBaseHeight);
                hs.FinHeight = new Value(finHeight);
                // The raw Int32 is cast back to HeatSinkFinOrientation without a range check, so a
                // number with no named member still yields an enum holding that number.
                hs.FinOrientation = (HeatSinkFinOrientation)finOrient;
                return true;
            }
            return false;
        }

        public bool GetProductProperty(ProductId productId, int attributeId, out string propertyValue)
        {
            // propertyValue starts as an empty string so that it is assigned even when the native
            // call fails.
            propertyValue = "";
            NonNullReturnValueCapturer retCapturer = new NonNullReturnValueCapturer();
            if (EDBPackageDef_GetProductProperty(EDBHandle, productId, attributeId,
                                retCapturer.AsciiStringSetter()))
            {
                propertyValue = retCapturer.StringReturnValue;
                // Both branches pass a literal bool to HandleErrors, so the native outcome reaches
                // the caller through the returned value.
                return EDBExceptionThrowingClass.HandleErrors(true);
            }
            return EDBExceptionThrowingClass.HandleErrors(false);

        }

        public bool SetProductProperty(ProductId productId, int attributeId, string value)
        {
            // For a string, ToString returns the same string. A null value throws
            // NullReferenceException here, before any native call is made.
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_SetProductProperty(EDBHandle, productId,
                attributeId, value.ToString()));

        }
        public IEnumerable<int> GetProductPropertyIds(ProductId productId)
        {
            List<int> res = new List<int>();
            NonNullReturnValueCapturer retCapturer = new NonNullReturnValueCapturer();
            // The delegate is bound to this capturer's SetLongVector, so the native call fills
            // retCapturer's vector, which is read only after the call returns.
            ReturnValueCapturer.SetLongVectorReturnValue lvecRetFunc = new
                ReturnValueCapturer.SetLongVectorReturnValue(retCapturer.SetLongVector);

            if (EDBPackageDef_GetProductPropertyIds(EDBHandle, productId, lvecRetFunc))
            {
                // Each item is narrowed into the int list with Convert.ToInt32. If the native call
                // fails, the list stays empty and is still returned through HandleErrors.
                foreach (var item in retCapturer.LongVectorAsObjectList)
                {
                    res.Add(Convert.ToInt32(item));
                }
            }

            return EDBExceptionThrowingClass.HandleErrors(res);
        }
        public bool IsSameAs(PackageDef otherPackageDef)
        {
            // Identity is decided on the native side from the two handles, not by comparing the
            // handle values in C#.
            return EDBExceptionThrowingClass.HandleErrors(EDBPackageDef_IsSameAs(EDBHandle, otherPackageDef.EDBHandle));
        }
    }
}
