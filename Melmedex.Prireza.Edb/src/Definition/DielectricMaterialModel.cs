using Melmedex.Prireza.Edb.Utility;
using System;
using System.Runtime.InteropServices;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Dielectric Material Model class
    /// </summary>
    public class DielectricMaterialModel : ObjBase
    {
        #region DLL APIs

        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDielectricMatModel_Cleanup")]
        private static extern void EDBDielectricMatModel_Cleanup(IntPtr hdl);
        [DllImport("EDBCWrapper", CallingConvention = CallingConvention.Cdecl, EntryPoint = "EDBDielectricMatModel_GetType")]
        private static extern int EDBDielectricMatModel_GetType(IntPtr hdl);
        #endregion

        internal DielectricMaterialModel(IntPtr hdl) : base(hdl)
        {
        }

        /// <summary>
        /// Only objects created from the managed side set IsOwner, so models wrapped around a
        /// handle owned elsewhere are never released here.
        /// </summary>
        ~DielectricMaterialModel()
        {
            if(IsOwner)
            {
                EDBDielectricMatModel_Cleanup(EDBHandle);
            }
        }

        /// <summary>
        /// Create an object for a specific material model.
        /// </summary>
        /// <param name="hdl">handle of the c++ object allocated already</param>
        /// <returns>the alloacted material model instance</returns>
        /// <remarks>Please use the facade method <see cref="Material"/> instead.</remarks>
        internal static DielectricMaterialModel Create(IntPtr hdl)
        {
            // The native type code picks the managed subclass; the new wrapper takes the handle
            // without taking ownership.
            var type = EDBDielectricMatModel_GetType(hdl);
            switch(type)
            {
                case 0: // Debye
                    return HandleErrors(new DebyeModel(hdl));
                case 1: // MultipoleDebye
                    return HandleErrors(new MultipoleDebyeModel(hdl));
                case 2: // DjordjecvicSarkar
                    return HandleErrors(new DjordjecvicSarkarModel(hdl));
                // An unknown type code gives null after any pending native error has been
                // reported.
                default:
                    HandleErrors();
                    return null;
            }
        }
    }
}
