using Melmedex.Prireza.Edb.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// MultipoleDebyeModel class
    /// </summary>
    public class MultipoleDebyeModel : DielectricMaterialModel
    {
        #region DLL APIs

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBMultipoleDebyeModel_Create")]
        private static extern IntPtr EDBMultipoleDebyeModel_Create();
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBMultipoleDebyeModel_GetParam")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBMultipoleDebyeModel_GetParam(IntPtr hdl, Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetDoubleVectorReturnValue freqs, Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetDoubleVectorReturnValue rps, Melmedex.Prireza.CoreDotNet.ReturnValueCapturer.SetDoubleVectorReturnValue lts);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBMultipoleDebyeModel_SetParam")]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private static extern bool EDBMultipoleDebyeModel_SetParam(IntPtr hdl, double[] freqs, double[] rps, double[] lts, int count);
        #endregion

        /// <summary>
        /// Tnitialize an instance of the MultipoleDebyeModel class.
        /// </summary>
        /// <param name="hdl">handle of the c++ object</param>
        internal MultipoleDebyeModel(IntPtr hdl) : base(hdl)
        {

        }
        /// <summary>
        /// Initialize an instance of the MultipoleDebyeModel class.
        /// </summary>
        /// <remarks>Please use the facade method <see cref="Material.Permitivity"/> instead.</remarks>
        public MultipoleDebyeModel() : base(EDBMultipoleDebyeModel_Create())
        {
            // Marked as owner so the base finalizer releases this natively created model.
            IsOwner = true;
            // Reports a failed native create right away, before the instance is used.
            HandleErrors();
        }

        /// <summary>
        /// Get frequencies, relative permitivities and loss tangents.
        /// </summary>
        /// <param name="frequencies">frequency values</param>
        /// <param name="relativePermitivities">relative permitivity values corresponding to frequency values</param>
        /// <param name="lossTangents">loss tangent values corresponding to frequency values</param>
        /// <returns>true if get value successfully, false otherwise</returns>
        public bool GetParameters(out IList<double> frequencies, out IList<double> relativePermitivities, out IList<double> lossTangents)
        {
            // The out lists start empty, so callers always get non-null lists, even on failure.
            frequencies = new List<double>();
            relativePermitivities = new List<double>();
            lossTangents = new List<double>();

            NonNullReturnValueCapturer freqs = new NonNullReturnValueCapturer();
            NonNullReturnValueCapturer rps = new NonNullReturnValueCapturer();
            NonNullReturnValueCapturer lts = new NonNullReturnValueCapturer();
            // All three vectors arrive by callback during this call and are copied into new lists
            // only if it succeeds.
            if(EDBMultipoleDebyeModel_GetParam(EDBHandle, freqs.SetDoubleVector, rps.SetDoubleVector, lts.SetDoubleVector))
            {
                frequencies = freqs.DoubleVectorReturnValue.ToList();
                relativePermitivities = rps.DoubleVectorReturnValue.ToList();
                lossTangents = lts.DoubleVectorReturnValue.ToList();
                return HandleErrors(true);
            }
            return HandleErrors(false);
        }

        /// <summary>
        /// Set frequencies, relative permitivities and loss tangents.
        /// </summary>
        /// <param name="frequencies">frequency values</param>
        /// <param name="relativePermitivities">relative permitivity values corresponding to frequency values</param>
        /// <param name="lossTangents">loss tangent values corresponding to frequency values</param>
        /// <returns>true if set value successfully, false otherwise</returns>
        public bool SetParameters(IList<double> frequencies, IList<double> relativePermitivities, IList<double> lossTangents)
        {
            // Needs at least 6 poles and equally long lists; 6 frequencies with 5 loss tangents is
            // rejected before any native call.
            if(frequencies.Count() < 6
                || frequencies.Count() != relativePermitivities.Count()
                || frequencies.Count() != lossTangents.Count()
                || relativePermitivities.Count() != lossTangents.Count())
            {
                return HandleErrors(false);
            }
            double[] freqs = frequencies.ToArray();
            double[] rps = relativePermitivities.ToArray();
            double[] lts = lossTangents.ToArray();
            // The shared count tells the native side how many entries to read from each of the
            // three arrays.
            return HandleErrors(EDBMultipoleDebyeModel_SetParam(EDBHandle, freqs, rps, lts, frequencies.Count()));
        }
    }
}
