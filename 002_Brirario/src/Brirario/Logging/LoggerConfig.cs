using System.Collections.Generic;

namespace Brirario.Logging
{
	/// <summary>
	/// The settings a logger reads on every message. LogSystem keeps one per logger name and
	/// refills it in place, so loggers made before LogSystem.Initialize follow the config.
	/// </summary>
	public class LoggerConfig
	{
		public string Name { get; internal set; }
		public LogLevel Level { get; set; }
		public bool DebugOnly { get; set; }
		public readonly List<AppenderConfig> Appenders = new List<AppenderConfig>();

		public LoggerConfig( string name )
		{
			Name = name;
			Level = LogLevel.Info;
		}
	}
}
