namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// <p>Cell namespace contains classes and interfaces that support design representation
    /// in the Melmedex EDB.</p>
    ///  
    /// <p>The Melmedex EDB uses a hierarchy of design objects for modeling real-world
    /// designs. A layout design is represented by a Layout class containing one or more
    /// Cell objects. A cell might embed other cells, which enables you to create
    /// hierarchical designs.</p>
    ///  
    /// <p>A primary function of a cell class is to provide functionality for managing
    /// design hierarchy. This class supports methods to add instances of child cells, and
    /// view instances when the cell is embedded in a higher-level cell.</p>
    /// </summary>
    internal class NamespaceDoc
    {
    }
}
