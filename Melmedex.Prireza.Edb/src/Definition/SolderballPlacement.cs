namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Placement of the solderball in relation to its padstack.
    /// </summary>
    public enum SolderballPlacement { AbovePadstack = 0, BelowPadstack = 1, UnknownPlacement = 2 };
}
