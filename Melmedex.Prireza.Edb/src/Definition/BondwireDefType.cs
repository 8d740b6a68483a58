namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Enumerates the type of bondwire definition.
    /// </summary>
    public enum BondwireDefType
    {
        /// <summary>
        /// Default bondwire creation type in HFSS
        /// </summary>
        ApdBondwireDef = 0,
        /// <summary>
        /// JEDEC4 bondwire creation type
        /// </summary>
        Jedec4BondwireDef,
        /// <summary>
        /// JEDEC5 bondwire creation type
        /// </summary>
        Jedec5BondwireDef        
    }
}
