namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Type of cell.
    /// </summary>
    public enum CellType
    {
        /// <summary>
        /// Circuit cell
        /// </summary>
        CircuitCell,
        /// <summary>
        /// Footprint Cell
        /// </summary>
        FootprintCell
    }
}
