/*
 * Read-only views of a component property and of its model. Each offers a Clone returning the
 * concrete type, a null test and the native handle.
 */
namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    using Melmedex.Prireza.Edb.Definition;
    using System;

    public interface IComponentPropertyReadOnly
    {
        ComponentProperty Clone();
        bool IsNull();
        IModelReadOnly GetModel();
        IntPtr EDBHandle { get; }
    }

    public interface IModelReadOnly
    {
        Model Clone();
        bool IsNull();
        IntPtr EDBHandle { get; }
    }
}
