namespace Melmedex.Prireza.Edb.Cell.Terminal
{
    /// <summary>
    /// Enumeration for determining the type of terminal.
    /// </summary>
    public enum TerminalType
    {
        /// <summary>
        /// Invalid Terminal Type
        /// </summary>
        InvalidTerminal = -1,
        /// <summary>
        /// Edge Terminal Type
        /// </summary>
        EdgeTerminal = 0,
        /// <summary>
        /// Point Terminal Type
        /// </summary>
        PointTerminal = 1,
        /// <summary>
        /// Terminal Instance Terminal Type
        /// </summary>
        TerminalInstanceTerminal = 2,
        /// <summary>
        /// Padstack Instance Terminal Type
        /// </summary>
        PadstackInstanceTerminal = 3,
        /// <summary>
        /// Bundle Terminal Type
        /// </summary>
        BundleTerminal = 4,
        /// <summary>
        /// Pin Group Terminal Type
        /// </summary>
        PinGroupTerminal = 5
    }
}
