/*
 * Implements ILog on top of a LoggerConfig. Each level method funnels into DoLog, which drops the
 * call by level and debug-build rules, builds one LogData, and passes it through every configured
 * appender in order. The first appender's formatted text is also added to the DiagnosticContext
 * history.
 */
using DradeLio;
using Brirario.Json;

namespace Brirario.Logging
{


internal class ConfiguredLog : ILog
{
	public string Name { get; private set; }
	private readonly LoggerConfig _config;
	private readonly DiagnosticContext _context;

	public ConfiguredLog( DiagnosticContext context, string name, LoggerConfig config )
	{
		_context = context;
		_config = config;
		Name = name;
	}

	public void Fatal( string format, params object[] values )
	{
		DoLog( LogLevel.Fatal, format, values );
	}

	public void Error( string format, params object[] values )
	{
		DoLog( LogLevel.Error, format, values );
	}

	public void Warn( string format, params object[] values )
	{
		DoLog( LogLevel.Warn, format, values );
	}

	public void Info( string format, params object[] values )
	{
		DoLog( LogLevel.Info, format, values );
	}

	public void Debug( string format, params object[] values )
	{
		DoLog( LogLevel.Debug, format, values );
	}

	private void DoLog( LogLevel level, string format, params object[] values )
	{
		// Level Off is dropped, and DebugOnly loggers drop everything in non-debug builds.
		if( ( LogLevel.Off == level ) || ( _config.DebugOnly && !Framework.IsDebugBuild ) )
		{
			return;
		}

		// Only levels up to the configured Level get through.
		if( level > _config.Level )
		{
			return;
		}

		LogData ld = new LogData();
		ld.Context = _context;
		ld.Level = level;
		ld.LogName = Name;
		ld.LoggerName = _config.Name;

		// One LogData instance is shared by all appenders, and Message is rebuilt before each one.
		for( int index = 0; index < _config.Appenders.Count; index++ )
		{
			// With no values the format string is used verbatim, so text containing braces never
			// goes through string.Format.
			ld.Message = values.Length == 0 ? format : string.Format( format, values );
			_config.Appenders[index].Process( ld );

			// Only the first appender's FormattedMessage goes into the context history, so history
			// entries carry that appender's layout. With no appenders, nothing is recorded.
			if( 0 == index )
			{
				_context.AddMessage( ld.FormattedMessage );
			}
		}
	}
}


}
