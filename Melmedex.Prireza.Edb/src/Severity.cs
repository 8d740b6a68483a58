namespace Melmedex.Prireza.Edb
{
    /// <summary>
    /// Message table severity level
    /// </summary>
    public enum Severity
    {
        /// <summary>
        /// Info
        /// </summary>
        Info,
        /// <summary>
        /// Warning
        /// </summary>
        Warn,
        /// <summary>
        /// Error
        /// </summary>
        Error,
        /// <summary>
        /// Fatal
        /// </summary>
        Fatal
    }
}
