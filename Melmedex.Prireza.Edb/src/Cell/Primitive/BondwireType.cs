namespace Melmedex.Prireza.Edb.Cell.Primitive
{
    /// <summary>
    /// Bondwire type.
    /// </summary>
    public enum BondwireType
    {
        /// <summary>
        /// Invalid.
        /// </summary>
        Invalid = -1,
        /// <summary>
        /// Apd style.
        /// </summary>
        ApdBondwire,
        /// <summary>
        /// Jedec4 style.
        /// </summary>
        Jedec4Bondwire,
        /// <summary>
        /// Jedec5 style.
        /// </summary>
        Jedec5Bondwire,
        /// <summary>
        /// Number of style.
        /// </summary>
        NumOfBondwireType
    }
}
