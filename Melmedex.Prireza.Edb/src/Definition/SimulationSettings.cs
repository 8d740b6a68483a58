/*
 * Wraps a native simulation-settings object that holds a solver type, five enum-coded options and
 * a reciprocal flag. IsOwner decides whether the finalizer frees the native object: a wrapper
 * built from an existing handle does not own it, while objects from the public constructors or
 * Clone do. Every setter calls ThrowIfRO before its native call, and the public constructors go
 * through those same setters. Getters return the enum-coded options as raw ints, except for the
 * solver type.
 */
using System.Runtime.InteropServices;

using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.CoreDotNet;

using HDLEDB = System.IntPtr;

namespace Melmedex.Prireza.Edb.Definition
{
    public class SimulationSettings : ObjBase, ISimulationSettingsReadOnly
    {
        #region Native methods

        /// <summary>
        /// The solver type is passed as its int value, so the native side sees the enum's numeric
        /// code.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBSimulationSettings_Create(int type);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern void EDBSimulationSettings_Cleanup(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBSimulationSettings_GetSolverType(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_SetSolverType(System.IntPtr hdl, int val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBSimulationSettings_GetInterpolation(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_SetInterpolation(System.IntPtr hdl, int val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBSimulationSettings_GetExtrapolation(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_SetExtrapolation(System.IntPtr hdl, int val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBSimulationSettings_GetDCBehavior(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_SetDCBehavior(System.IntPtr hdl, int val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBSimulationSettings_GetConvolution(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_SetConvolution(System.IntPtr hdl, int val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern int EDBSimulationSettings_GetPassivityEnforcement(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_SetPassivityEnforcement(System.IntPtr hdl, int val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_GetUseReciprocal(System.IntPtr hdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern bool EDBSimulationSettings_SetUseReciprocal(System.IntPtr hdl, bool val);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr EDBSimulationSettings_Clone(System.IntPtr hdl);
        #endregion


        /// <summary>
        /// Wraps a handle owned elsewhere, so IsOwner is false and the finalizer will not clean it
        /// up. Clone overrides this after construction.
        /// </summary>
        internal SimulationSettings(HDLEDB hdl) : base(hdl)
        {
            IsOwner = false;
            EDBExceptionThrowingClass.HandleErrors(null);
        }

        /// <summary>
        /// The handle must be assigned before the setters run, because each one writes through
        /// EDBHandle. Every option starts at its Invalid member and reciprocal use starts at false.
        /// </summary>
        public SimulationSettings(SolverType type) {
            IsOwner = true;
            EDBHandle = EDBSimulationSettings_Create((int)type);

            SetInterpolation(Interpolation.Invalid);
            SetExtrapolation(Extrapolation.Invalid);
            SetDCBehavior(DCBehavior.Invalid);
            SetConvolution(Convolution.Invalid);
            SetPassivityEnforcement(PassivityEnforcement.Invalid);

            SetUseReciprocal(false);

            EDBExceptionThrowingClass.HandleErrors(null);
        }

        /// <summary>
        /// Same sequence as the other public constructor, but every option takes the caller's value
        /// instead of Invalid.
        /// </summary>
        public SimulationSettings(SolverType type,
                                  Interpolation interpol,
                                  Extrapolation extrapol,
                                  DCBehavior dcbehavior,
                                  Convolution convol,
                                  PassivityEnforcement passenf,
                                  bool userecip) {
            IsOwner = true;
            EDBHandle = EDBSimulationSettings_Create((int)type);

            SetInterpolation(interpol);
            SetExtrapolation(extrapol);
            SetDCBehavior(dcbehavior);
            SetConvolution(convol);
            SetPassivityEnforcement(passenf);
            SetUseReciprocal(userecip);

            EDBExceptionThrowingClass.HandleErrors(null);
        }

        /// <summary>
        /// Frees the native object only for owning instances, so wrappers around borrowed handles
        /// never release memory they do not own.
        /// </summary>
        ~SimulationSettings() {
            if (IsOwner) {
                EDBSimulationSettings_Cleanup(EDBHandle);
            }
        }

        /// <summary>
        /// The cast from int does not validate the value, so a code with no matching SolverType
        /// member comes back as an unnamed enum value.
        /// </summary>
        public SolverType GetSolverType()
        {
            return EDBExceptionThrowingClass.HandleErrors<SolverType>((SolverType)EDBSimulationSettings_GetSolverType(EDBHandle), null);
        }

        public bool SetSolverType(SolverType type)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_SetSolverType(EDBHandle, (int)type), null);
        }

        /// <summary>
        /// Returns the raw int code rather than Interpolation, so callers must cast before
        /// comparing with enum members. The other int getters below work the same way.
        /// </summary>
        public int GetInterpolation()
        {
            return EDBExceptionThrowingClass.HandleErrors<int>(EDBSimulationSettings_GetInterpolation(EDBHandle), null);
        }

        public bool SetInterpolation(Interpolation interpol)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_SetInterpolation(EDBHandle, (int)interpol), null);
        }

        public int GetExtrapolation()
        {
            return EDBExceptionThrowingClass.HandleErrors<int>(EDBSimulationSettings_GetExtrapolation(EDBHandle), null);
        }

        public bool SetExtrapolation(Extrapolation extrapol)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_SetExtrapolation(EDBHandle, (int)extrapol), null);
        }

        public int GetDCBehavior()
        {
            return EDBExceptionThrowingClass.HandleErrors<int>(EDBSimulationSettings_GetDCBehavior(EDBHandle), null);
        }

        public bool SetDCBehavior(DCBehavior behavior)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_SetDCBehavior(EDBHandle, (int)behavior), null);
        }

        public int GetConvolution()
        {
            return EDBExceptionThrowingClass.HandleErrors<int>(EDBSimulationSettings_GetConvolution(EDBHandle), null);
        }

        public bool SetConvolution(Convolution convol)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_SetConvolution(EDBHandle, (int)convol), null);
        }

        public int GetPassivityEnforcement()
        {
            return EDBExceptionThrowingClass.HandleErrors<int>(EDBSimulationSettings_GetPassivityEnforcement(EDBHandle), null);
        }

        public bool SetPassivityEnforcement(PassivityEnforcement passEnf)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_SetPassivityEnforcement(EDBHandle, (int)passEnf), null);
        }

        public bool GetUseReciprocal()
        {
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_GetUseReciprocal(EDBHandle), null);
        }

        public bool SetUseReciprocal(bool useRecip)
        {
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors<bool>(EDBSimulationSettings_SetUseReciprocal(EDBHandle, useRecip), null);
        }

        /// <summary>
        /// The internal constructor sets IsOwner to false, and the object initializer then runs
        /// after it and sets IsOwner to true. As a result the clone's finalizer frees the native
        /// copy independently of this instance.
        /// </summary>
        public SimulationSettings Clone()
        {
            return EDBExceptionThrowingClass.HandleErrors<SimulationSettings>(new SimulationSettings(EDBSimulationSettings_Clone(EDBHandle)) { IsOwner = true }, null);
        }
    }

}
