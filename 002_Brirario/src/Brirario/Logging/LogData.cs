namespace Brirario.Logging
{
	/// <summary>
	/// One log message on its way through a logger's appenders.
	/// </summary>
	public class LogData
	{
		public DiagnosticContext Context;
		public LogLevel Level;
		/// <summary>
		/// The name the logger was asked for, e.g. the class name.
		/// </summary>
		public string LogName;
		/// <summary>
		/// The name of the logger configuration that handles it, e.g. "root".
		/// </summary>
		public string LoggerName;
		public string Message;
		public string FormattedMessage;
	}
}
