/*
 * Declares the native EDBVoltageRegulator_ entry points that the wrapper methods call, along with
 * the internal constructor and factory. GetObjType reports LayoutObjType.VoltageRegulator, so
 * shared LayoutObj methods such as GetLayout and Delete pass the right type code. Every entry
 * point except Create takes the regulator's handle first.
 */
using System;
using System.Runtime.InteropServices;

using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb.Cell
{
    public partial class VoltageRegulator : Connectable
    {
        #region Native Method
        #region Creation
        /// <summary>
        /// name is marshalled as an ANSI string and active as a four-byte Win32 BOOL; the returned
        /// pointer is the new regulator's handle.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr
            EDBVoltageRegulator_Create(IntPtr layouthdl, [MarshalAs(UnmanagedType.LPStr)] string name, 
            [MarshalAs(UnmanagedType.Bool)] bool active, double voltage, double lrc, double lrp);

        /// <summary>
        /// Only this import in the file marshals its bool return as one byte; the other bool
        /// returns use the default four-byte BOOL marshalling.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool EDBVoltageRegulator_GetName(
            IntPtr vrhdl, MarshalUtil.SetAsciiStringReturnValue retname);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_SetName(
            IntPtr vrhdl, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_IsActive(IntPtr vrhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_SetIsActive(
            IntPtr vrhdl, [MarshalAs(UnmanagedType.Bool)] bool active);

        /// <summary>
        /// The getters for voltage and the two load regulation values return raw doubles, which the
        /// wrapper casts to Value.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBVoltageRegulator_GetVoltage(IntPtr vrhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_SetVoltage(
            IntPtr vrhdl, double voltage);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBVoltageRegulator_GetLoadRegulationCurrent(IntPtr vrhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_SetLoadRegulationCurrent(
            IntPtr vrhdl, double lrc);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern double EDBVoltageRegulator_GetLoadRegulationPercent(IntPtr vrhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_SetLoadRegulationPercent(
            IntPtr vrhdl, double lrp);

        /// <summary>
        /// These two return counts of power modules as plain ints.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBVoltageRegulator_GetNPowerModules(IntPtr vrhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern int EDBVoltageRegulator_GetNActivePowerModules(IntPtr vrhdl);

        /// <summary>
        /// The remote sense pin getters return a raw padstack instance handle, which the wrapper
        /// passes to PadstackInstance.Create.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBVoltageRegulator_GetPosRemoteSensePin(IntPtr vrhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_SetPosRemoteSensePin(
            IntPtr vrhdl, IntPtr pshdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBVoltageRegulator_GetNegRemoteSensePin(IntPtr vrhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_SetNegRemoteSensePin(
            IntPtr vrhdl, IntPtr pshdl);

        /// <summary>
        /// The single add and remove calls take one power module handle; the plural forms below
        /// take an array of handles with a separate count.
        /// </summary>
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_AddPowerModule(
            IntPtr vrhdl, IntPtr pmhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_RemovePowerModule(
            IntPtr vrhdl, IntPtr pmhdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_AddPowerModules(
            IntPtr vrhdl, IntPtr[] pmhdl, int count);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBVoltageRegulator_RemovePowerModules(
            IntPtr vrhdl, IntPtr[] pmhdl, int count);
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Only forwards the handle to the Connectable base constructor.
        /// </summary>
        internal VoltageRegulator(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Hides the inherited static Create so this factory builds a VoltageRegulator, returned as
        /// its LayoutObj base type.
        /// </summary>
        new internal static LayoutObj Create(IntPtr handle)
        {
            return EDBExceptionThrowingClass.HandleErrors(new VoltageRegulator(handle));
        }
        #endregion

        /// <summary>
        /// Base-class calls such as GetLayout, Delete and the product property methods pass this
        /// value to native code alongside the handle.
        /// </summary>
        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.VoltageRegulator;
        }
    }
}
