using Melmedex.Prireza.Edb.Utility;
using System;

namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Definition object type in Database
    /// </summary>
    public abstract class DefinitionObj : ObjBase
    {
        /// <summary>
        /// Subclasses pass the native handle through unchanged; ownership and cleanup belong to
        /// each subclass.
        /// </summary>
        internal DefinitionObj(IntPtr hdl) : base(hdl)
        {

        }
        /// <summary>
        /// Get the type of the definition object.
        /// </summary>
        /// <returns>The type of the definition object</returns>
        public abstract DefinitionObjType GetDefinitionObjType();

        /// <summary>
        /// Get the name of the definition object.
        /// </summary>
        /// <returns>Name of the definition object</returns>
        public abstract String GetName();
    }
}
