using System;
using System.Collections.Generic;
using Melmedex.Prireza.CoreDotNet.Util;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Base class for EDB objects that wrap a native handle.
    /// </summary>
    public abstract class ObjBase : EDBExceptionThrowingClass
    {
        /// <summary>
        /// Whether the alternate native implementation is requested through the environment
        /// </summary>
        protected static readonly bool UseEDBCppImpl = Environment.GetEnvironmentVariable("USE_EDBCWRAPPER_EDBCPP_IMPL") != null;

        internal ObjBase() : base()
        {
            // A zero handle makes IsNull return true until a handle is assigned.
            EDBHandle = IntPtr.Zero;
            IsOwner = false;
            ReadOnly = false;
        }

        internal ObjBase(IntPtr hdl) : base()
        {
            EDBHandle = hdl;
            IsOwner = false;
            ReadOnly = false;
        }

        /// <summary>
        /// Whether the object has no native handle
        /// </summary>
        /// <returns>true when the handle is zero</returns>
        public virtual bool IsNull()
        {
            // Compared as a 64-bit value, so this works for both 32-bit and 64-bit handles.
            return EDBHandle.ToInt64() == 0;
        }

        /// <summary>
        /// The native handle of the object
        /// </summary>
        public IntPtr EDBHandle { get; set; }

        /// <summary>
        /// Whether this object owns its native handle
        /// </summary>
        protected bool IsOwner { get; set; }

        /// <summary>
        /// Whether this object may not be modified
        /// </summary>
        protected bool ReadOnly { get; set; }

        internal void ThrowIfRO()
        {
            // Objects marked with RO throw on modification instead of writing through.
            if (ReadOnly)
            {
                throw new ReadOnlyModificationAttemptException();
            }
        }

        /// <summary>
        /// Marks the object read-only in place and returns the same instance so the call can be
        /// chained.
        /// </summary>
        internal static T RO<T>(T obj) where T : ObjBase
        {
            obj.ReadOnly = true;
            return obj;
        }

        internal static IList<string> XMLStringToNonNullList(string XMLString)
        {
            IList<string> stringList = MarshalUtil.XMLStringToList(XMLString);
            // A null list from the parser becomes an empty list, so callers can index and count
            // without checking for null.
            if (stringList == null)
            {
                stringList = new List<string>();
            }
            return stringList;
        }
    }

    class NamespaceDoc
    {
    }
}
