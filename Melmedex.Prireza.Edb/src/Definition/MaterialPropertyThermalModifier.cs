/*
 * Wraps a native thermal modifier object, reached through EDBCWrapper, that is built from a
 * quadratic temperature model. The public constructor sends seven Value handles and one flag into
 * the native create call and always owns the result. The internal constructor adopts an existing
 * handle and owns it only when UseEDBCppImpl is set. Ownership decides whether the finalizer
 * releases the native object. GetQuadraticModelParams reads the same eight values back and
 * rebuilds the two parameter groups, wrapping each returned handle in a new Value.
 */
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.InteropServices;
namespace Melmedex.Prireza.Edb.Definition
{
    public class MaterialPropertyThermalModifier: ObjBase
    {
        #region EDBCWrapper Imports
        /// <summary>
        /// The arguments come in the order the public constructor passes them: the three basic
        /// values first, then the two temperature limits, the auto-calc flag and the two constant
        /// modifiers.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMaterialPropertyThermalModifier_CreateQuadraticModelThermalModifier(IntPtr tempRef, IntPtr c1,
            IntPtr c2, IntPtr tempLowerLimit, IntPtr tempUpperLimit, bool autoCalc, IntPtr lowerConstThermMod, IntPtr upperConstThermMod);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBMaterialPropertyThermalModifier_GetQuadraticModelParams(IntPtr hThermMod, out IntPtr tempRef,
            out IntPtr c1, out IntPtr c2, out IntPtr tempLowerLimit, out IntPtr tempUpperLimit, out bool autoCalc, out IntPtr lowerConstThermMod,
            out IntPtr upperConstThermMod);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBMaterialPropertyThermalModifier_GetThermalModifierExpression(IntPtr hThermMod);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern void EDBMaterialPropertyThermalModifier_Cleanup(IntPtr hThermMod);
        #endregion

        internal MaterialPropertyThermalModifier(IntPtr hdl) : base(hdl)
        {
            if (UseEDBCppImpl)
            {
                IsOwner = true;
            }
        }

        /// <summary>
        /// This runs on the GC finalizer thread. Only an owning wrapper calls Cleanup, so a wrapper
        /// that adopted a handle without ownership leaves the native object alone.
        /// </summary>
        ~MaterialPropertyThermalModifier()
        {
            if (IsOwner)
                EDBMaterialPropertyThermalModifier_Cleanup(EDBHandle);
        }

        /// <summary>
        /// The base constructor receives the handle from the native create call, so the native
        /// object already exists and its handle is stored before HandleErrors runs in the body.
        /// </summary>
        public MaterialPropertyThermalModifier(BasicQuadraticParams basicParams, AdvancedQuadraticParams advParams) :
            base(EDBMaterialPropertyThermalModifier_CreateQuadraticModelThermalModifier(
                basicParams.TempRefVal.GetValueHandle(), basicParams.C1Val.GetValueHandle(), basicParams.C2Val.GetValueHandle(),
                advParams.TempLowerLimitVal.GetValueHandle(), advParams.TempUpperLimitVal.GetValueHandle(), advParams.AutoCalcConstantThermalModifierVals,
                advParams.LowerConstantThermalModifierVal.GetValueHandle(), advParams.UpperConstantThermalModifierVal.GetValueHandle()))
        {
            IsOwner = true;
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Each out IntPtr is wrapped in a new Value in the order the native call fills them. The
        /// native success flag goes only to HandleErrors, and the method itself returns true once
        /// both out groups are built.
        /// </summary>
        public bool GetQuadraticModelParams(out BasicQuadraticParams basicParams, out AdvancedQuadraticParams advParams)
        {
            IntPtr tempRef;
            IntPtr c1;
            IntPtr c2;
            IntPtr tempLowerLimit;
            IntPtr tempUpperLimit;
            bool autoCalc = true;
            IntPtr lowerConstThermMod;
            IntPtr upperConstThermMod;
            bool res = EDBMaterialPropertyThermalModifier_GetQuadraticModelParams(
                EDBHandle, out tempRef,
                out c1, out c2, out tempLowerLimit,out tempUpperLimit,
                out autoCalc, out lowerConstThermMod, out upperConstThermMod);
            EDBExceptionThrowingClass.HandleErrors(res);
            basicParams = new BasicQuadraticParams(new Value(tempRef), new Value(c1), new Value(c2));
            advParams = new AdvancedQuadraticParams(new Value(tempLowerLimit), new Value(tempUpperLimit), autoCalc,
                new Value(lowerConstThermMod), new Value(upperConstThermMod));
            return true;
        }

        public Value GetThermalModifierExpression()
        {
            // Each call yields a new Value around whatever handle the native side returns this
            // time.
            return EDBExceptionThrowingClass.HandleErrors(new Value(EDBMaterialPropertyThermalModifier_GetThermalModifierExpression(EDBHandle)));
        }
    }
}
