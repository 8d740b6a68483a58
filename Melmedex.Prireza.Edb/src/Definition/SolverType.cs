namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Solver Type Enumeration
    /// </summary>
    public enum SolverType
    {
        /// <summary>
        /// Values skip 1, so these cannot serve as contiguous array indexes.
        /// </summary>
        Standard = 0,
        Nexxim = 2,
        HSpice = 3
    }
}
