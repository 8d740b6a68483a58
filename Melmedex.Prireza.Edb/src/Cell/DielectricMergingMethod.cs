namespace Melmedex.Prireza.Edb.Cell
{
    /// <summary>
    /// Merging method.
    /// </summary>
    public enum DielectricMergingMethod
    {
        /// <summary>
        /// Weighted Average
        /// </summary>
        WeightedAverage,
        /// <summary>
        /// Kraszewski formula
        /// </summary>
        Kraszewski,
        /// <summary>
        /// Weighted capacitance.
        /// </summary>
        WeightedCapacitance
    };
}
