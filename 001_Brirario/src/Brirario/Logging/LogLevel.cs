namespace Brirario.Logging
{
    /// <summary>
    /// What the log level should be set to for a given log message.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Disallow all logging.
        /// </summary>
        Off = 0,
        
        /// <summary>
        /// Fatal exception.
        /// </summary>
        Fatal = 1,
        
        /// <summary>
        /// Regular exception
        /// </summary>
        Error = 2,
        
        /// <summary>
        /// Warning messages, bad conditions.
        /// </summary>
        Warn = 3,

        /// <summary>
        /// Informational messages.
        /// </summary>
        Info = 4,

        /// <summary>
        /// Debug messages.
        /// </summary>
        Debug = 5,

        /// <summary>
        /// Allow all logging.
        /// </summary>
        All = 6,
    }
}
