/*
 * Holds only an empty internal class with no members.
 */
namespace Melmedex.Prireza.SimSetupData.Util
{
    class NamespaceDoc
    {
    }
}
