using System;
using Melmedex.Prireza.Edb.Utility;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// An instance of DjordjecvicSarkarModel represents Djordjecvic SarkarModel for materials 
    /// </summary>
    public class DjordjecvicSarkarModel : DielectricMaterialModel
    {
        /// <summary>
        /// All entry points in this file use the Cdecl convention; a mismatch with the native
        /// export would corrupt the stack on return.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBDjordjecvicSarkarModel_Create();

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBDjordjecvicSarkarModel_GetFrequency(IntPtr hdl);

        /// <summary>
        /// Native bool is marshalled as a single byte (U1), so only the low byte of the return
        /// register is read.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern  bool EDBDjordjecvicSarkarModel_SetFrequency(IntPtr hdl, double freq);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBDjordjecvicSarkarModel_GetRelativePermitivityAtFrequency(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDjordjecvicSarkarModel_SetRelativePermitivityAtFrequency(IntPtr hdl, double rp);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBDjordjecvicSarkarModel_GetLossTangentAtFrequency(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDjordjecvicSarkarModel_SetLossTangentAtFrequency(IntPtr hdl, double lt);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDjordjecvicSarkarModel_UseDCRelativePermitivity(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDjordjecvicSarkarModel_SetUseDCRelativePermitivity(IntPtr hdl, bool use);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBDjordjecvicSarkarModel_GetDCRelativePermitivity(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDjordjecvicSarkarModel_SetDCRelativePermitivity(IntPtr hdl, double dcRP);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBDjordjecvicSarkarModel_GetDCConductivity(IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBDjordjecvicSarkarModel_SetDCConductivity(IntPtr hdl, double dcCond);

        /// <summary>
        /// Wraps an existing native handle without claiming ownership; IsOwner stays at its base
        /// default.
        /// </summary>
        internal DjordjecvicSarkarModel(IntPtr hdl)
            : base(hdl)
        {
        }

        /// <summary>
        /// Creates Djordjecvic Sarkar Model
        /// </summary>
        public DjordjecvicSarkarModel()
            : base(EDBDjordjecvicSarkarModel_Create())
        {
            // Ownership is claimed only for models this class creates itself, so handles from the
            // database are not treated as owned here.
            IsOwner = true;
            // Checks for an error left by the create call; the handle is already stored in the
            // base by then.
            EDBExceptionThrowingClass.HandleErrors();
        }



        /// <summary>
        /// Get frequency of  Djordjecvic Sarkar Model
        /// </summary>
        /// <returns>The frequency</returns>
        public double GetFrequency()
        {
            // The native value is passed through HandleErrors, which raises any pending error
            // before the caller sees the frequency.
            return EDBExceptionThrowingClass.HandleErrors(EDBDjordjecvicSarkarModel_GetFrequency(EDBHandle));
        }

        /// <summary>
        /// Set the frequency of Djordjecvic Sarkar Model
        /// </summary>
        /// <param name="frequency">the frequency</param>
        public void SetFrequency(double frequency)
        {
            // The native bool result is discarded; failure is reported only through the error
            // state that HandleErrors checks next.
            EDBDjordjecvicSarkarModel_SetFrequency(EDBHandle, frequency);
             EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Get the permittivity relative to space (Er) calculated at the reference frequency 
        /// </summary>
        public double GetRelativePermitivityAtFrequency()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBDjordjecvicSarkarModel_GetRelativePermitivityAtFrequency(EDBHandle));
        }

        /// <summary>
        /// Set the permittivity relative to space (Er)  at frequency 
        /// </summary>
        public void SetRelativePermitivityAtFrequency(double relativePermitivity)
        {
            // Same rule as the other setters: the returned bool is ignored and HandleErrors
            // decides whether the call failed.
            EDBDjordjecvicSarkarModel_SetRelativePermitivityAtFrequency(EDBHandle, relativePermitivity);
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Get the loss tangent at frequency 
        /// </summary>
        /// <returns>The loss tangent</returns>
        public double GetLossTangentAtFrequency()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBDjordjecvicSarkarModel_GetLossTangentAtFrequency(EDBHandle));
        }

        /// <summary>
        /// Set the loss tangent at frequency 
        /// </summary>
        /// <param name="lossTangent">The loss tangent</param>
        public void SetLossTangentAtFrequency(Value lossTangent)
        {
            // Unlike the other setters this takes a Value and converts it to a double here, so
            // only its numeric result reaches the model.
            EDBDjordjecvicSarkarModel_SetLossTangentAtFrequency(EDBHandle, lossTangent.ToDouble());
            EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// If true, the Permittivity(Dk) at zero (DC) is used 
        /// </summary>
        /// <returns>true if defined </returns>
        public bool UseDCRelativePermitivity()
        {
            // Reads the flag that, per GetDCRelativePermitivity, decides whether the DC
            // permittivity value is meaningful.
            return EDBExceptionThrowingClass.HandleErrors(EDBDjordjecvicSarkarModel_UseDCRelativePermitivity(EDBHandle));
        }

        /// <summary>
        /// Set <see cref="DjordjecvicSarkarModel.UseDCRelativePermitivity"/>
        /// </summary>
        /// <param name="use">Flag for using DCRelativePermittivity</param>
        public void SetUseDCRelativePermitivity(bool use)
        {
            // Setting this flag changes whether GetDCRelativePermitivity returns a valid value.
            EDBDjordjecvicSarkarModel_SetUseDCRelativePermitivity(EDBHandle, use);
            EDBExceptionThrowingClass.HandleErrors(); 
        }

        /// <summary>
        ///  Get the Permittivity(Dk) at zero (DC)
        /// </summary>
        /// <remarks> <see cref="DjordjecvicSarkarModel.UseDCRelativePermitivity"/>
        /// Return valid value if UseDCRelativePermitivity is true</remarks>
        public double GetDCRelativePermitivity()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBDjordjecvicSarkarModel_GetDCRelativePermitivity(EDBHandle));
        }

        /// <summary>
        ///  Set the Permittivity(Dk) at zero (DC)
        /// </summary>
        public void SetDCRelativePermitivity(double dcRelativePermitivity)
        {
            EDBDjordjecvicSarkarModel_SetDCRelativePermitivity(EDBHandle, dcRelativePermitivity);
             EDBExceptionThrowingClass.HandleErrors();
        }

        /// <summary>
        /// Get dc conductivity
        /// </summary>
        /// <returns>dc conductivity</returns>
        public double GetDCConductivity()
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBDjordjecvicSarkarModel_GetDCConductivity(EDBHandle));
        }

        /// <summary>
        /// Set dc conductivity
        /// </summary>
        public void SetDCConductivity(double dcConductivity)
        {
            // Same rule as the other setters: the bool result is dropped and errors come from
            // HandleErrors.
            EDBDjordjecvicSarkarModel_SetDCConductivity(EDBHandle, dcConductivity);
            EDBExceptionThrowingClass.HandleErrors();
        }
    } // DjordjecvicSarkarModel
}
