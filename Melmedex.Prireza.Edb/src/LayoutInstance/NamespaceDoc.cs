/*
 * Declares an empty internal class within the layout instance namespace.
 */
namespace Melmedex.Prireza.Edb.LayoutInstance
{
    class NamespaceDoc
    {
    }
}
