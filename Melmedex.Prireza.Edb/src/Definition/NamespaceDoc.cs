namespace Melmedex.Prireza.Edb.Definition
{
    // Text to be put in the namespace html file.
    class NamespaceDoc
    {
    }
}
