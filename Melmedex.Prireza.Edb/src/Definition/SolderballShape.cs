namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Shape of the solderball.
    /// </summary>
    public enum SolderballShape { NoSolderball = 0, Cylinder = 1, Spheroid = 2, UnknownSolderballShape = 3 };
}
