namespace Brirario.Logging
{
    /// <summary>
    /// A logger.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Log a fatal exception
        /// </summary>
        void Fatal(string format, params object[] values);

        /// <summary>
        /// Log an error message.
        /// </summary>
        void Error(string format, params object[] values);

        /// <summary>
        /// A warning. Bad conditions, but recoverable.
        /// </summary>
        void Warn(string format, params object[] values);

        /// <summary>
        /// An informational message.
        /// </summary>
        void Info(string format, params object[] values);

        /// <summary>
        /// A debug message.
        /// </summary>
        void Debug(string format, params object[] values);
    }
}
