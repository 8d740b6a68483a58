using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// DebyeModel class
    /// </summary>
    public class DebyeModel : DielectricMaterialModel
    {
        #region DLL APIs

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_Create")]
        private static extern IntPtr EDBDebyeModel_Create();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_GetFrequencyRange")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_GetFrequencyRange(IntPtr hdl, out double lowFrequency, out double highFrequency);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_SetFrequencyRange")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_SetFrequencyRange(IntPtr hdl, double lowFrequency, double highFrequency);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_GetRelativePermitivityAtHighLowFrequency")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_GetRelativePermitivityAtHighLowFrequency(IntPtr hdl, out double relativePermitivityAtLowFrequency, out double relativePermitivityAtHighFrequency);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_SetRelativePermitivityAtHighLowFrequency")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_SetRelativePermitivityAtHighLowFrequency(IntPtr hdl, double relativePermitivityAtLowFrequency, double relativePermitivityAtHighFrequency);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_IsRelativePermitivityEnabledAtOpticalFrequency")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_IsRelativePermitivityEnabledAtOpticalFrequency(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_SetRelativePermitivityEnabledAtOpticalFrequency")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_SetRelativePermitivityEnabledAtOpticalFrequency(IntPtr hdl, bool enable);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_GetRelativePermitivityAtOpticalFrequency")]
        private static extern double EDBDebyeModel_GetRelativePermitivityAtOpticalFrequency(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_SetRelativePermitivityAtOpticalFrequency")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_SetRelativePermitivityAtOpticalFrequency(IntPtr hdl, double relPermitivityAtOptFreq);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_UseDCConductivity")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_UseDCConductivity(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_SetUseDCConductivity")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_SetUseDCConductivity(IntPtr hdl, bool use);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_GetDCConductivity")]
        private static extern double EDBDebyeModel_GetDCConductivity(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_SetDCConductivity")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_SetDCConductivity(IntPtr hdl, double dcCond);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_GetLossTangentAtHighLowFrequency")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_GetLossTangentAtHighLowFrequency(IntPtr hdl, out double lossTangentAtLowFrequency, out double lossTangentAtHighFrequency);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDebyeModel_SetLossTangentAtHighLowFrequency")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDebyeModel_SetLossTangentAtHighLowFrequency(IntPtr hdl, double lossTangentAtLowFrequency, double lossTangentAtHighFrequency);
        #endregion

        /// <summary>
        /// Tnitialize an instance of the DebyeModel class.
        /// </summary>
        /// <param name="hdl">handle of the c++ object</param>
        internal DebyeModel(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// Initialize an instance of the DebyeModel class.
        /// </summary>
        /// <remarks>Please use the facade method <see cref="Material.Permitivity"/> instead.</remarks>
        public DebyeModel() : base(EDBDebyeModel_Create())
        {
            // Marked as owner so the base finalizer releases this natively created model.
            IsOwner = true;
            // Reports a failed native create right away, before the instance is used.
            HandleErrors();
        }

        /// <summary>
        /// Get model's valid frequency range.
        /// </summary>
        /// <param name="lowFrequency">low frequency</param>
        /// <param name="highFrequency">high frequency</param>
        public void GetFrequencyRange(out double lowFrequency, out double highFrequency)
        {
            // The native boolean result is ignored; failure is seen only through HandleErrors, and
            // the out values are whatever the native side wrote.
            EDBDebyeModel_GetFrequencyRange(EDBHandle, out lowFrequency, out highFrequency);
            HandleErrors();
        }

        /// <summary>
        /// Set model's valid frequency range.
        /// </summary>
        /// <param name="lowFrequency">low frequency</param>
        /// <param name="highFrequency">high frequency</param>
        public void SetFrequencyRange(double lowFrequency, double highFrequency)
        {
            EDBDebyeModel_SetFrequencyRange(EDBHandle, lowFrequency, highFrequency);
            HandleErrors();
        }

        /// <summary>
        /// Get relative permitivity at low and high frequencies.
        /// </summary>
        /// <param name="relativePermitivityAtLowFrequency">relative permitivity at low frequency</param>
        /// <param name="relativePermitivityAtHighFrequency">relative permitivity at high frequency</param>
        public void GetRelativePermitivityAtHighLowFrequency(out double relativePermitivityAtLowFrequency, out double relativePermitivityAtHighFrequency)
        {
            EDBDebyeModel_GetRelativePermitivityAtHighLowFrequency(EDBHandle, out relativePermitivityAtLowFrequency, out relativePermitivityAtHighFrequency);
            HandleErrors();
        }

        /// <summary>
        /// Set relative permitivity at low and high frequencies.
        /// </summary>
        /// <param name="relativePermitivityAtLowFrequency">relative permitivity at low frequency</param>
        /// <param name="relativePermitivityAtHighFrequency">relative permitivity at high frequency</param>
        public void SetRelativePermitivityAtHighLowFrequency(Value relativePermitivityAtLowFrequency, Value relativePermitivityAtHighFrequency)
        {
            // Both values are flattened to plain doubles here, so each must resolve to a number
            // before the native call.
            EDBDebyeModel_SetRelativePermitivityAtHighLowFrequency(EDBHandle, relativePermitivityAtLowFrequency.ToDouble(), relativePermitivityAtHighFrequency.ToDouble());
            HandleErrors();
        }

        /// <summary>
        /// Whether the relative permitivity at optical frequency is enabled.
        /// </summary>
        /// <returns>true if enabled, false otherwise</returns>
        public bool IsRelativePermitivityEnabledAtOpticalFrequency()
        {
            return HandleErrors(EDBDebyeModel_IsRelativePermitivityEnabledAtOpticalFrequency(EDBHandle));
        }

        /// <summary>
        /// Set enable status of the relative permitivity at optical frequency.
        /// </summary>
        /// <param name="enable">true if enable the relative permitivity at optical frequency value in the model parameters</param>
        public void SetRelativePermitivityEnabledAtOpticalFrequency(bool enable)
        {
            EDBDebyeModel_SetRelativePermitivityEnabledAtOpticalFrequency(EDBHandle, enable);
            HandleErrors();
        }

        /// <summary>
        /// Get relative permitvity at optical frequency.
        /// </summary>
        /// <returns>relative permitvity at optical frequency</returns>
        public double GetRelativePermitivityAtOpticalFrequency()
        {
            // The raw double is returned as is, with no separate success flag; a failure shows
            // only through HandleErrors.
            return HandleErrors(EDBDebyeModel_GetRelativePermitivityAtOpticalFrequency(EDBHandle));
        }

        /// <summary>
        /// Set relative permitivity at optical frequency.
        /// </summary>
        /// <param name="relativePermitivity">relative permitivity at optical frequency</param>
        public void SetRelativePermitivityAtOpticalFrequency(double relativePermitivity)
        {
            EDBDebyeModel_SetRelativePermitivityAtOpticalFrequency(EDBHandle, relativePermitivity);
            HandleErrors();
        }

        /// <summary>
        /// Whether DC conductivity is enabled in the model.
        /// </summary>
        /// <returns>true if enabled, false otherwise</returns>
        public bool UseDCConductivity()
        {
            return HandleErrors(EDBDebyeModel_UseDCConductivity(EDBHandle));
        }

        /// <summary>
        /// Set enable status of DC conductivity in the model.
        /// </summary>
        /// <param name="use">true if set DC conductivity enabled</param>
        public void SetUseDCConductivity(bool use)
        {
            EDBDebyeModel_SetUseDCConductivity(EDBHandle, use);
            HandleErrors();
        }

        /// <summary>
        /// Get DC conductivity value in the model.
        /// </summary>
        /// <returns>DC conductivity</returns>
        public double GetDCConductivity()
        {
            // As with the optical value, no flag comes back, so HandleErrors is the only way a
            // failure is seen.
            return HandleErrors(EDBDebyeModel_GetDCConductivity(EDBHandle));
        }

        /// <summary>
        /// Set DC conductivity value in the model.
        /// </summary>
        /// <param name="dcConductivity">DC conductivity to set</param>
        public void SetDCConductivity(double dcConductivity)
        {
            EDBDebyeModel_SetDCConductivity(EDBHandle, dcConductivity);
            HandleErrors();
        }

        /// <summary>
        /// Get loss tangent at low and high frequencies.
        /// </summary>
        /// <param name="lossTangentAtLowFrequency">loss tangent at low frequency</param>
        /// <param name="lossTangentAtHighFrequency">loss tangent at high frequency</param>
        public void GetLossTangentAtHighLowFrequency(out double lossTangentAtLowFrequency, out double lossTangentAtHighFrequency)
        {
            EDBDebyeModel_GetLossTangentAtHighLowFrequency(EDBHandle, out lossTangentAtLowFrequency, out lossTangentAtHighFrequency);
            HandleErrors();
        }

        /// <summary>
        /// Set loss tangent at low and high frequencies.
        /// </summary>
        /// <param name="lossTangentAtLowFrequency">loss tangent at low frequency</param>
        /// <param name="lossTangentAtHighFrequency">loss tangent at high frequency</param>
        public void SetLossTangentAtHighLowFrequency(double lossTangentAtLowFrequency, double lossTangentAtHighFrequency)
        {
            EDBDebyeModel_SetLossTangentAtHighLowFrequency(EDBHandle, lossTangentAtLowFrequency, lossTangentAtHighFrequency);
            HandleErrors();
        }
    }
}
