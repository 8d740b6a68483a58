namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    /// <summary>
    /// Source Terminal to Ground Settings
    /// </summary>
    public enum SourceTermToGround
    {
        /// <summary>
        /// Source and Ground not connected
        /// </summary>
        kNoGround = 0,
        /// <summary>
        /// Connect terminal to Ground on Negative side
        /// </summary>
        kNegative = 1,
        /// <summary>
        /// Connect terminal to Ground on Positive side
        /// </summary>
        kPositive = 2
    }
}
