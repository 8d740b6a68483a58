/*
 * Wraps a native extended net, a named net class in a layout whose member nets can be added,
 * removed or all cleared. Create and FindByName make the native call by name and pass the wrapper
 * through HandleErrors. The membership methods return the native success flag as is, without
 * HandleErrors.
 */
using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.InteropServices;
using Melmedex.Prireza.Edb.Cell;

namespace Melmedex.Prireza.Edb.Cell
{
    public class ExtendedNet : NetClass
    {

        #region API prototypes
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern System.IntPtr EDBExtendedNet_Create(System.IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)]string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        private static extern System.IntPtr EDBExtendedNet_FindByName(System.IntPtr lythdl, [MarshalAs(UnmanagedType.LPStr)] string name);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBExtendedNet_RemoveNet(System.IntPtr extnethdl, System.IntPtr remnethdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBExtendedNet_AddNet(System.IntPtr extnethdl, System.IntPtr addnethdl);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool EDBExtendedNet_RemoveAllNets(System.IntPtr extnethdl);
        #endregion

        internal ExtendedNet(IntPtr hdl) : base(hdl) { }

        /// <summary>
        /// Wraps an existing handle directly, with no native lookup and no HandleErrors.
        /// </summary>
        internal static LayoutObj Create(System.IntPtr handle)
        {
            return new ExtendedNet(handle);
        }

        public override LayoutObjType GetObjType()
        {
            return LayoutObjType.ExtendedNet;
        }

        /// <summary>
        /// Creates a new, initially unpopulated, extended net with the given name in the layout.
        /// </summary>
        public static ExtendedNet Create(Layout layout, string name)
        {
            return (new ExtendedNet(EDBExtendedNet_Create(layout.EDBHandle, name))).HandleErrors();
        }
        public static ExtendedNet FindByName(Layout layout, string name)
        {
            return (new ExtendedNet(EDBExtendedNet_FindByName(layout.EDBHandle, name))).HandleErrors();
        }

        /// <summary>
        /// Returns the native result directly, so a failed removal shows only as false.
        /// </summary>
        public override bool RemoveNet(Net remNet)
        {
            return EDBExtendedNet_RemoveNet(EDBHandle, remNet.EDBHandle);
        }

        /// <summary>
        /// Like RemoveNet, the native success flag is returned without HandleErrors.
        /// </summary>
        public override bool AddNet(Net addNet)
        {
            return EDBExtendedNet_AddNet(EDBHandle,addNet.EDBHandle);
        }

        /// <summary>
        /// Clears every member net in one native call rather than removing them one at a time.
        /// </summary>
        public bool RemoveAllNets()
        {
            return EDBExtendedNet_RemoveAllNets(EDBHandle);
        }

    }
}
