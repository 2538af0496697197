/*
 * Pairs a named output with an optional layout. Process sets data.FormattedMessage from the
 * layout, or copies the raw Message when there is no layout, then hands the data to the output,
 * which Dispose also releases.
 */
using System;
using DradeLio;
using Brirario.Json;


namespace Brirario.Logging
{


public sealed class AppenderConfig : IDisposable
{
	private readonly LogLayout _layout;
	private readonly LogOutput _output;
	public string Name { get; private set; }
	public bool DebugOnly { get; set; }

	public AppenderConfig( string name, LogOutput output, LogLayout layout )
	{
		Name = name;
		_layout = layout;
		_output = output;
	}

	public void Dispose()
	{
		_output.Dispose();
	}

	public void Process( LogData data )
	{
		// In a non-debug build a DebugOnly appender returns here, leaving FormattedMessage
		// untouched.
		if( DebugOnly && !Framework.IsDebugBuild )
		{
			return;
		}

		if( null != _layout )
		{
			data.FormattedMessage = _layout.PrepareMessage( data );
		}
		else
		{
			data.FormattedMessage = data.Message;
		}

		_output.OutputMessage( data );
	}
}


}
