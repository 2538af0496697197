namespace Brirario.Logging
{
	/// <summary>
	/// Logs through the "root" logger, for code that has no logger of its own.
	/// </summary>
	public static class Log
	{
		private static readonly ILog _log = LogSystem.GetLogger( "root", DiagnosticContext.RootContext );

		public static void Fatal( string format, params object[] values )
		{
			_log.Fatal( format, values );
		}

		public static void Error( string format, params object[] values )
		{
			_log.Error( format, values );
		}

		public static void Warn( string format, params object[] values )
		{
			_log.Warn( format, values );
		}

		public static void Info( string format, params object[] values )
		{
			_log.Info( format, values );
		}

		public static void Debug( string format, params object[] values )
		{
			_log.Debug( format, values );
		}
	}
}
