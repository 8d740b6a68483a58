namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Heatsink FinOrientation
    /// </summary>
    public enum HeatSinkFinOrientation
    {
        /// <summary>
        /// X oriented
        /// </summary>
        XOriented = 0,
        /// <summary>
        /// Y oriented
        /// </summary>
        YOriented = 1,
        /// <summary>
        /// Other oriented
        /// </summary>
        OtherOriented = 2
    }
}
