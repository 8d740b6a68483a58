/*
 * Wraps a native dynamic-link component model, reached through EDBCWrapper by P/Invoke, and adds
 * lookup, creation, reference-file, design-name and per-solver simulation-settings calls on top of
 * ComponentModel. Each instance holds one native handle. The base constructor asks the native side
 * whether that handle is owned, and the base finalizer releases owned handles. Most results pass
 * through EDBExceptionThrowingClass.HandleErrors before returning, while string results arrive
 * through a callback captured by NonNullReturnValueCapturer. Settings read back are wrapped
 * read-only, so changes go through SetSimulationSettings.
 */
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;
using Melmedex.Prireza.SimSetupData.Data;
using System;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    public class DynamicLinkComponentModel : ComponentModel
    {
        #region DLLs
        /// <summary>
        /// Each import uses Cdecl and marshals input strings as LPStr (single-byte ANSI); string
        /// getters instead pass a delegate that native code calls with the result.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBDynamicLinkComponentModel_FindByName(IntPtr hCompDef,
                                                       [MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBDynamicLinkComponentModel_FindById(IntPtr hCompDef, int id);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBDynamicLinkComponentModel_Create([MarshalAs(UnmanagedType.LPStr)] string name);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBDynamicLinkComponentModel_GetReferenceFile(IntPtr hdl, MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBDynamicLinkComponentModel_SetReferenceFile(IntPtr hdl, [MarshalAs(UnmanagedType.LPStr)] string filename);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBDynamicLinkComponentModel_GetDesignName(IntPtr hdl, MarshalUtil.SetAsciiStringReturnValue strRetFunc);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBDynamicLinkComponentModel_SetDesignName(IntPtr hdl, [MarshalAs(UnmanagedType.LPStr)] string design);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr EDBDynamicLinkComponentModel_GetSimulationSettings(IntPtr hdl, int type);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool EDBDynamicLinkComponentModel_SetSimulationSettings(IntPtr hdl, IntPtr settingsHdl);
        #endregion

        /// <summary>
        /// Leaves canOwnHandle at its default of true, so the base constructor queries native
        /// ownership for every handle, including the zero handle that Create can produce.
        /// </summary>
        internal DynamicLinkComponentModel(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Find DynamicLinkComponentModel by component model name.
        /// </summary>
        /// <param name="componentDef"> Specified ComponentDef. </param>
        /// <param name="name"> ComponentModel name. </param>
        /// <returns></returns>
        public static DynamicLinkComponentModel FindByName(ComponentDef componentDef, string name)
        {
            // The wrapper, with its ownership query, is built before HandleErrors sees the lookup
            // result.
            return EDBExceptionThrowingClass.HandleErrors(new DynamicLinkComponentModel(EDBDynamicLinkComponentModel_FindByName(componentDef.EDBHandle, name)));
        }

        /// <summary>
        /// Find DynamicLinkComponentModel by component model ID.
        /// </summary>
        /// <param name="componentDef"> Specified ComponentDef. </param>
        /// <param name="id"> ComponentModel ID. </param>
        /// <returns></returns>
        public static DynamicLinkComponentModel FindById(ComponentDef componentDef, int id)
        {
            return EDBExceptionThrowingClass.HandleErrors(new DynamicLinkComponentModel(EDBDynamicLinkComponentModel_FindById(componentDef.EDBHandle, id)));
        }

        /// <summary>
        /// Create a DynamicLinkComponentModel.
        /// </summary>
        /// <param name="name"> Component model name.</param>
        /// <returns> DynamicLinkComponentModel object. </returns>
        public static DynamicLinkComponentModel Create(string name)
        {
            // Only the exact empty string takes this branch; a null name does not equal "" and
            // goes on to the native create call.
            if (name == "")
            {
                // Returns without calling native create or HandleErrors, so the caller gets a
                // wrapper whose handle is IntPtr.Zero.
                return new DynamicLinkComponentModel(IntPtr.Zero);
            }

            return EDBExceptionThrowingClass.HandleErrors(new DynamicLinkComponentModel(EDBDynamicLinkComponentModel_Create(name)));
        }

        /// <summary>
        /// Get the component model type.
        /// </summary>
        /// <returns> Component model type. </returns>
        public override ComponentModelType GetComponentModelType()
        {
            // Answers from the type itself instead of asking the native side, as the base method
            // does.
            return ComponentModelType.DynamicLinkComponentModel;
        }

        /// <summary>
        /// Get the reference project file.
        /// </summary>
        /// <returns></returns>
        public string GetReferenceFile()
        {
            // The native getter hands its string back through the setter delegate into this
            // capturer; the native bool result is ignored, and only the captured string goes to
            // HandleErrors.
            var retVal = new NonNullReturnValueCapturer();
            EDBDynamicLinkComponentModel_GetReferenceFile(this.EDBHandle, retVal.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(retVal.StringReturnValue);
        }

        /// <summary>
        /// Set the reference project file.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool SetReferenceFile(string filename)
        {
            // Unlike SetDesignName, there is no empty-string guard here; the filename reaches
            // native code as given.
            return EDBExceptionThrowingClass.HandleErrors(EDBDynamicLinkComponentModel_SetReferenceFile(this.EDBHandle, filename));
        }

        /// <summary>
        /// Get simulation settings for a given solver type.
        /// </summary>
        /// <param name="solver"> </param>
        /// <returns></returns>
        public ISimulationSettingsReadOnly GetSimulationSettings(SolverType solver)
        {
            // The solver enum crosses to native code as its int value.
            var hdl = EDBDynamicLinkComponentModel_GetSimulationSettings(this.EDBHandle, (int)solver);
            // When native code returns a zero handle, a new SimulationSettings built from the
            // solver alone takes its place, so the caller gets an object rather than a wrapper
            // around IntPtr.Zero.
            if (hdl == IntPtr.Zero)
            {
                return EDBExceptionThrowingClass.HandleErrors(RO(new SimulationSettings(solver)));
            }

            // Both branches wrap the result with RO, so the caller gets a read-only view and must
            // apply changes through SetSimulationSettings.
            return EDBExceptionThrowingClass.HandleErrors(RO(new SimulationSettings(hdl)));
        }

        /// <summary>
        /// Set the simulation settings.
        /// </summary>
        /// <param name="simSettings"> SimulationSettings object. </param>
        /// <returns></returns>
        public bool SetSimulationSettings(SimulationSettings simSettings)
        {
            // ThrowIfRO runs before the native call, so if it throws, the stored settings stay
            // unchanged.
            ThrowIfRO();
            return EDBExceptionThrowingClass.HandleErrors(EDBDynamicLinkComponentModel_SetSimulationSettings(this.EDBHandle, simSettings.EDBHandle));
        }

        /// <summary>
        /// Get the design name.
        /// </summary>
        /// <returns></returns>
        public string GetDesignName()
        {
            // Same capture pattern as GetReferenceFile: the bool from the native call is ignored.
            var retVal = new NonNullReturnValueCapturer();
            EDBDynamicLinkComponentModel_GetDesignName(this.EDBHandle, retVal.AsciiStringSetter());
            return EDBExceptionThrowingClass.HandleErrors(retVal.StringReturnValue);
        }

        /// <summary>
        /// Set the design name.
        /// </summary>
        /// <param name="designName"></param>
        /// <returns></returns>
        public bool SetDesignName(string designName)
        {
            // An empty design name returns false at once, with no native call and no HandleErrors;
            // a null name still reaches native code.
            if (designName == "")
            {
                return false;
            }
            return EDBExceptionThrowingClass.HandleErrors(EDBDynamicLinkComponentModel_SetDesignName(this.EDBHandle, designName));
        }
    }
}
