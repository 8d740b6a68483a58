namespace Melmedex.Prireza.Edb
{
    /// <summary>
    /// Specifies product creating AEDB
    /// </summary>
    public enum ProductId
    {
        /// <summary>
        /// Invalid product
        /// </summary>
        InvalidProduct = -1,
        /// <summary>
        /// Allegro or ADS
        /// </summary>
        Designer,
        /// <summary>
        /// SIWave
        /// </summary>
        SIWave,
        /// <summary>
        /// Generic translator
        /// </summary>
        GenericTranslator,
        /// <summary>
        /// User defined
        /// </summary>
        UserDefined
    };
}
