/*
 * Empty class in the geometry namespace with no members or behaviour.
 */
namespace Melmedex.Prireza.Edb.Geometry
{
    class NamespaceDoc
    {
    }
}
