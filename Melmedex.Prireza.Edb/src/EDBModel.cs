using System;
using System.Runtime.InteropServices;
using System.Text;
using Melmedex.Prireza.Edb.Cell;
using Melmedex.Prireza.Edb.Cell.Hierarchy;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb
{
    /// <summary>
    /// Managed wrapper over a native model handle that embeds another layout as a component; the
    /// handle is held and released by ObjBase.
    /// </summary>
    public class EDBModel : ObjBase
    {
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBEdbModel_CreateLayoutComponent(IntPtr owningLayout, byte[] aedbcompPath);

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr EDBEdbModel_GetCellInstance(IntPtr edbModel);

        internal EDBModel(IntPtr hmmdl) : base(hmmdl) { }

        /// <summary>
        /// Create EDB component.
        /// </summary>
        /// <param name="owningLayout">The layout under which the EDB component is to be placed.</param>
        /// <returns>The EDB model corresponding to the new EDB component.</returns>
        public static EDBModel CreateLayoutComponent(Layout owningLayout, string aedbcompPath)
        {
            // The path is passed as UTF-8 bytes, so non-ASCII characters survive. The native call
            // gets no length, so a terminating zero is appended to the bytes.
            // The layout is dereferenced, so a null layout throws before any native call.
            return EDBExceptionThrowingClass.HandleErrors(
                    new EDBModel(EDBEdbModel_CreateLayoutComponent(
                        owningLayout.EDBHandle, Database.NullTerminatedUtf8(aedbcompPath))));
        }

        /// <summary>
        /// Get the top-level cell instance.
        /// </summary>
        public CellInstance GetCellInstance()
        {
            // The new instance is wrapped before errors are checked, so a native failure surfaces
            // as an exception from HandleErrors, not as an unchecked handle.
            return EDBExceptionThrowingClass.HandleErrors(new CellInstance(EDBEdbModel_GetCellInstance(EDBHandle)));
        }

    }
}
