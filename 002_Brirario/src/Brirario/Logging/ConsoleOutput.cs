/*
 * Writes log entries to the Unity console, picking the console call by level.
 */
using Brirario.Json;
using UnityEngine;

namespace Brirario.Logging
{


	public class ConsoleOutput : LogOutput
	{
		/// <summary>
		/// Ignores the JSON data and sets stack trace capture per Unity log type: errors get full
		/// stack traces and every other type gets none. It always reports success.
		/// </summary>
		public override bool Configure( JObject data )
		{
			Application.SetStackTraceLogType( LogType.Log, StackTraceLogType.None );
			Application.SetStackTraceLogType( LogType.Assert, StackTraceLogType.None );
			Application.SetStackTraceLogType( LogType.Error, StackTraceLogType.Full );
			Application.SetStackTraceLogType( LogType.Warning, StackTraceLogType.None );
			Application.SetStackTraceLogType( LogType.Exception, StackTraceLogType.None );
			return true;
		}

		public override void OutputMessage( LogData data )
		{
			// Warn maps to LogWarning, and Error and Fatal map to LogError. Info, Debug and any
			// other level go to plain Log.
			switch( data.Level )
			{
				case LogLevel.Warn:
					Debug.LogWarning( data.FormattedMessage );
					break;
				case LogLevel.Error:
				case LogLevel.Fatal:
					Debug.LogError( data.FormattedMessage );
					break;
				default:
					Debug.Log( data.FormattedMessage );
					break;
			}
		}
	}
}
