using System;
using System.Collections.Generic;
using Brirario.Json;

namespace Brirario.Logging
{
	/// <summary>
	/// Builds the appenders and logger settings from the "logging" config and hands out loggers.
	/// Config: "appenders" maps a name to {"output": type, "layout": type, "debugOnly": bool, ...},
	/// "loggers" maps a logger name (or "root", used for every other name) to {"level": LogLevel,
	/// "appenders": [names], "debugOnly": bool}. An empty config gives a console appender at Info.
	/// </summary>
	public static class LogSystem
	{
		private const string DefaultConfig =
			"{\"appenders\":{\"console\":{\"output\":\"Brirario.Logging.ConsoleOutput\"}}," +
			"\"loggers\":{\"root\":{\"level\":\"Info\",\"appenders\":[\"console\"]}}}";

		private static readonly Dictionary<string, LoggerConfig> _loggers = new Dictionary<string, LoggerConfig>();
		private static readonly Dictionary<string, AppenderConfig> _appenders = new Dictionary<string, AppenderConfig>();
		private static JObject _config;

		/// <summary>
		/// Loggers may be made before Initialize (static fields); they then use the default config
		/// until Initialize refills their settings.
		/// </summary>
		public static ILog GetLogger<T>()
		{
			return GetLogger( typeof( T ).Name, DiagnosticContext.RootContext );
		}

		public static ILog GetLogger( string name, DiagnosticContext context )
		{
			if( null == _config )
			{
				Initialize( null );
			}

			LoggerConfig config;
			if( !_loggers.TryGetValue( name, out config ) )
			{
				config = new LoggerConfig( name );
				_loggers[name] = config;
				Fill( config, name );
			}
			return new ConfiguredLog( context, name, config );
		}

		public static void Initialize( JObject config )
		{
			Shutdown();
			_config = ( null == config || 0 == config.Count ) ? JsonParser.ParseObject( DefaultConfig ) : config;

			foreach( var pair in _config["appenders"].AsObject() )
			{
				var data = pair.Value.AsObject();
				var output = Create<LogOutput>( data["output"].AsString() );
				if( null == output || !output.Configure( data ) )
				{
					continue;
				}

				var layout = Create<LogLayout>( data["layout"].AsString() );
				if( null != layout )
				{
					layout.Configure( data );
				}
				_appenders[pair.Key] = new AppenderConfig( pair.Key, output, layout ) { DebugOnly = data["debugOnly"].AsBool( false ) };
			}

			foreach( var pair in _loggers )
			{
				Fill( pair.Value, pair.Key );
			}
		}

		/// <summary>
		/// Disposes every appender; loggers stay silent until the next Initialize.
		/// </summary>
		public static void Shutdown()
		{
			foreach( var appender in _appenders.Values )
			{
				appender.Dispose();
			}
			_appenders.Clear();

			foreach( var logger in _loggers.Values )
			{
				logger.Appenders.Clear();
			}
		}

		private static void Fill( LoggerConfig config, string name )
		{
			var loggers = _config["loggers"].AsObject();
			if( !loggers.ContainsKey( name ) )
			{
				name = "root";
			}

			var section = loggers[name];
			config.Name = name;
			config.Level = ParseLevel( section["level"].AsString( "Info" ) );
			config.DebugOnly = section["debugOnly"].AsBool( false );
			config.Appenders.Clear();
			foreach( var appenderName in section["appenders"].AsArray() )
			{
				AppenderConfig appender;
				if( _appenders.TryGetValue( appenderName.AsString(), out appender ) )
				{
					config.Appenders.Add( appender );
				}
			}
		}

		private static LogLevel ParseLevel( string text )
		{
			LogLevel level;
			return Enum.TryParse( text, true, out level ) ? level : LogLevel.Info;
		}

		private static T Create<T>( string typeName ) where T : class
		{
			if( string.IsNullOrEmpty( typeName ) )
			{
				return null;
			}
			var type = Type.GetType( typeName );
			return null == type ? null : Activator.CreateInstance( type ) as T;
		}
	}
}
