using Melmedex.Prireza.Edb.Geometry;

namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// NamespaceDoc is used to provide documentation for the "Primitive" namespace in the project.
    /// This class does not contain any functional code but serves as a placeholder for namespace-level documentation.
    /// </summary>
    class NamespaceDoc
    {
    }
}
