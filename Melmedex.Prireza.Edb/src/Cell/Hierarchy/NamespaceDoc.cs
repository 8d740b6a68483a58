namespace Melmedex.Prireza.Edb.Cell.Hierarchy
{
    /// <summary>
    /// The Prireza.EDB.Cell.Hierarchy namespace contains interface for component hierarchy
    /// </summary>
    class NamespaceDoc
    {
    }
}
