namespace Melmedex.Prireza.Edb.Definition
{
    using Melmedex.Prireza.CoreDotNet.Util;
    using Melmedex.Prireza.Edb.Utility;
    using Melmedex.Prireza.SimSetupData.Data;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Component model backed by an S-parameter reference file, with simulation settings kept per
    /// solver.
    /// </summary>
    public class NPortComponentModel : ComponentModel
    {
        #region DLLs
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBNPortComponentModel_FindByName(IntPtr hCompDef,
                                                       [MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBNPortComponentModel_FindById(IntPtr hCompDef, int id);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBNPortComponentModel_Create([MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNPortComponentModel_GetReferenceFile(IntPtr hdl, MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNPortComponentModel_SetReferenceFile(IntPtr hdl, [MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBNPortComponentModel_GetSimulationSettings(IntPtr hdl, int type);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBNPortComponentModel_SetSimulationSettings(IntPtr hdl, IntPtr settingsHdl);
        #endregion

        /// <summary>
        /// Relies on the base constructor to query handle ownership, because canOwnHandle keeps its
        /// default of true.
        /// </summary>
        internal NPortComponentModel(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Find NPortComponentModel by component model name.
        /// </summary>
        /// <param name="componentDef"> Specified ComponentDef. </param>
        /// <param name="name"> ComponentModel name. </param>
        /// <returns></returns>
        public static NPortComponentModel FindByName(ComponentDef componentDef, string name)
        {
            return EDBExceptionThrowingClass.HandleErrors(new NPortComponentModel(EDBNPortComponentModel_FindByName(componentDef.EDBHandle, name)));
        }

        /// <summary>
        /// Find NPortComponentModel by component model ID.
        /// </summary>
        /// <param name="componentDef"> Specified ComponentDef. </param>
        /// <param name="id"> ComponentModel ID. </param>
        /// <returns></returns>
        public static NPortComponentModel FindById(ComponentDef componentDef, int id)
        {
            return EDBExceptionThrowingClass.HandleErrors(new NPortComponentModel(EDBNPortComponentModel_FindById(componentDef.EDBHandle, id)));
        }

        /// <summary>
        /// Create a NPortComponentModel.
        /// </summary>
        /// <param name="name"> Component model name.</param>
        /// <returns> NPortComponentModel object. </returns>
        public static NPortComponentModel Create(string name)
        {
            // An empty name returns a wrapper around a zero handle without calling the native side
            // or HandleErrors. A null name is not caught here and goes on to the native create
            // call.
            if (name == "")
            {
                return new NPortComponentModel(IntPtr.Zero);
            }

            return EDBExceptionThrowingClass.HandleErrors(new NPortComponentModel(EDBNPortComponentModel_Create(name)));
        }

        /// <summary>
        /// Get the component model type.
        /// </summary>
        /// <returns> Component model type. </returns>
        public override ComponentModelType GetComponentModelType()
        {
            // The type is answered in managed code, so it is never checked against the native
            // object.
            return ComponentModelType.NPortComponentModel;
        }

        /// <summary>
        /// Get the S-parameter reference file.
        /// </summary>
        /// <returns></returns>
        public string GetReferenceFile()
        {
            var retVal = new NonNullReturnValueCapturer();
            // The native bool result is discarded, and the captured string alone carries the
            // outcome.
            EDBNPortComponentModel_GetReferenceFile(this.EDBHandle, retVal.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(retVal.StringReturnValue);
        }

        /// <summary>
        /// Set the S-parameter reference file.
        /// </summary>
        /// <param name="filename"> Reference S-parameter file. </param>
        /// <returns></returns>
        public bool SetReferenceFile(string filename)
        {
            return EDBExceptionThrowingClass.HandleErrors(EDBNPortComponentModel_SetReferenceFile(this.EDBHandle, filename));
        }

        /// <summary>
        /// Get simulation settings for a given solver type.
        /// </summary>
        /// <param name="solver"> </param>
        /// <returns></returns>
        public ISimulationSettingsReadOnly GetSimulationSettings(SolverType solver)
        {
            // The solver enum is passed as its integer value, so both sides must agree on the
            // numbering.
            var hdl = EDBNPortComponentModel_GetSimulationSettings(this.EDBHandle, (int)solver);
            // A zero handle means the model holds no settings for this solver. Default settings
            // for that solver are then built instead of failing.
            if (hdl == IntPtr.Zero)
            {
                // Both branches return a read-only view, so the caller cannot edit the model's
                // settings through this result.
                return EDBExceptionThrowingClass.HandleErrors(RO(new SimulationSettings(solver)));
            }

            return EDBExceptionThrowingClass.HandleErrors(RO(new SimulationSettings(hdl)));
        }

        /// <summary>
        /// Set the simulation settings.
        /// </summary>
        /// <param name="simSettings"> SimulationSettings object. </param>
        /// <returns></returns>
        public bool SetSimulationSettings(SimulationSettings simSettings)
        {
            // Refuses the change when this wrapper is read-only, before anything is sent to the
            // native side.
            ThrowIfRO();
            // Only the handle of simSettings is passed, so a null argument throws here. Whether
            // the settings are copied is decided on the native side.
            return EDBExceptionThrowingClass.HandleErrors(EDBNPortComponentModel_SetSimulationSettings(this.EDBHandle, simSettings.EDBHandle));
        }
    }
}
