using System.Collections.Generic;
using Melmedex.Prireza.CoreDotNet.Util;
using Melmedex.Prireza.Edb.Utility;

namespace Melmedex.Prireza.Edb
{
    /// <summary>
    /// Call forms of the helpers of EDBExceptionThrowingClass, ObjBase and MarshalUtil, for the wrappers that
    /// write them on the value.
    /// </summary>
    internal static class Extensions
    {
        internal static T HandleErrors<T>(this T value, IList<object> objsToKeepAlive = null)
        {
            return EDBExceptionThrowingClass.HandleErrors(value, objsToKeepAlive);
        }

        internal static T RO<T>(this T obj) where T : ObjBase
        {
            return ObjBase.RO(obj);
        }

        internal static IList<string> XMLStringToNonNullList(this string xmlString)
        {
            return ObjBase.XMLStringToNonNullList(xmlString);
        }

        internal static string ToCBlockString(this IList<string> strings)
        {
            return MarshalUtil.ToCBlockString(strings);
        }
    }
}

namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    /// <summary>
    /// The keep-alive list of one object. Declared here, for the terminals that call it, so that it does not
    /// take over LINQ's ToList on sequences elsewhere.
    /// </summary>
    internal static class KeepAliveExtensions
    {
        internal static IList<object> ToList(this object obj)
        {
            return new List<object> { obj };
        }
    }
}
