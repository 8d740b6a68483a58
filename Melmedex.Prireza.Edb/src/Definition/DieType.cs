namespace Melmedex.Prireza.Edb.Definition
{
    /// <summary>
    /// Die type selection
    /// </summary>
    public enum DieType
    {
        /// <summary>
        /// No die in the design
        /// </summary>
        NoDie,
        /// <summary>
        /// The die is flipped
        /// </summary>
        FlipChip,
        /// <summary>
        /// The die is wire bonded
        /// </summary>
        WireBond        
    }
}
