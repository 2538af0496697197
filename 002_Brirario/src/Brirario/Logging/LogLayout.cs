using Brirario.Json;

namespace Brirario.Logging
{
	/// <summary>
	/// Turns a message into the text an appender writes. Configure gets the appender's own config
	/// object.
	/// </summary>
	public abstract class LogLayout
	{
		public virtual bool Configure( JObject data )
		{
			return true;
		}

		public abstract string PrepareMessage( LogData data );
	}

	/// <summary>
	/// A layout from the appender's "pattern", where {level}, {name}, {logger}, {context} and
	/// {message} are replaced. Example: "[{level}] {name}: {message}".
	/// </summary>
	public class PatternLayout : LogLayout
	{
		private string _pattern = "{message}";

		public override bool Configure( JObject data )
		{
			_pattern = data["pattern"].AsString( _pattern );
			return true;
		}

		public override string PrepareMessage( LogData data )
		{
			return _pattern.Replace( "{level}", data.Level.ToString() )
				.Replace( "{name}", data.LogName )
				.Replace( "{logger}", data.LoggerName )
				.Replace( "{context}", null == data.Context ? "" : data.Context.Name )
				.Replace( "{message}", data.Message );
		}
	}
}
