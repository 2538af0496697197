using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DradeLio;
using Brirario.Logging;

namespace Brirario.Developer
{
	/// <summary>
	/// This attribute allows a static function to appear in the DevTool's Console or Menu.
	/// Path specification must NOT begin with space or slash.
	/// </summary>
	[AttributeUsage( AttributeTargets.Method, AllowMultiple = false, Inherited = false )]
	public class DevCommandAttribute : Attribute
	{
		public string Path { get; private set; }
		public int Order { get; set; }
		public CommandVisibility Visibility { get; set; }
		public string HelpText { get; set; }

		public DevCommandAttribute( string path )
		{
			// Split on '/'. The last non-empty segment is the item name, and the earlier ones are
			// groups.
			Path = path;
			Order = 0;
			Visibility = CommandVisibility.Both;
		}
	}

	/// <summary>
	/// The development commands and controls for the dev menu.
	/// </summary>
	[ServiceModule( BindType.Immediate, Order = -999 )]
	public sealed class DevTool : IDisposable, IService
	{
		static readonly ILog log = LogSystem.GetLogger<DevTool>();

		readonly CommandGroup _rootGroup = new CommandGroup( "root" );

		readonly Dictionary<string, BaseCommandItem> _commands = new Dictionary<string, BaseCommandItem>();
		readonly Dictionary<string, BasePropertyItem> _properties = new Dictionary<string, BasePropertyItem>();
		CommandConsole _console;
		readonly Dictionary<string, string> _values = new Dictionary<string, string>();

		public IEnumerable<string> ConsoleCommandNames
		{
			get { return _commands.Keys; }
		}

		public IEnumerable<string> PropertyNames
		{
			get { return _properties.Keys; }
		}

		public IEnumerable<string> ValueNames
		{
			get { return _values.Keys; }
		}

		void IDisposable.Dispose()
		{
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// In non-debug builds nothing is collected by reflection. Commands added later through
		/// AddCommand are still registered.
		/// </summary>
		void IService.Initialize()
		{
			if( !Framework.IsDebugBuild )
				return;

			// Custom dynamic commands need to be added manually via the AddCommand functions
			CollectCommands();
			CollectProperties();
			_console = CommandConsole.Construct();
		}

		/// <summary>
		/// Add a new command to the dev menu and console.
		/// i.e.: DevTool.AddCommand( "Level/Up", 0, () => Level = Min( Level + 1, MAX_LEVEL ) );
		/// </summary>
		/// <param name="path">The complete path to the menu item.
		/// Include spaces where needed.
		/// It will be underbar-ed and lowercased automatically in the console.</param>
		/// <param name="function">A zero-parameter static or instance function.</param>
		public void AddCommand( string path, int order, Action function, CommandVisibility visibility = CommandVisibility.Both, string helpText = "" )
		{
			MethodInfo methodInfo = function.Method;
			AddCommand( path, order, methodInfo, function.Target, visibility, helpText );
		}

		/// <summary>
		/// "Level/Up Fast" puts "Up Fast" in the menu group "Level" and registers the console key
		/// "up_fast". The console key uses only the last segment, so a later command with the same
		/// leaf name in another group replaces the earlier one in the console. If the path ends in
		/// '/', nothing is added.
		/// </summary>
		private void AddCommand( string path, int order, MethodInfo methodInfo, object target, CommandVisibility visibility = CommandVisibility.Both, string helpText = "" )
		{
			//Visual/full path split
			string[] fullPath = path.Split( '/' );

			CommandGroup commandGroup = _rootGroup;

			for( int i = 0; i < fullPath.Length; ++i )
			{
				//Skip empty segments such as in //folder
				if( string.Empty == fullPath[ i ] )
					continue;

				if( i == fullPath.Length - 1 )
				{
					//We are at the end
					//Item names are not lowercased in the menu
					if( visibility != CommandVisibility.Console && commandGroup.HasItem( fullPath[ i ] ) ) // if we try to add something with the same name twice
					{
						log.Warn( "DevCommand specifies command path that already exists: " + path );
						return;
					}

					// A static method runs by reflection; a delegate with a target runs as an Action.
					BaseCommandItem item = null == target ? (BaseCommandItem) new ReflectedCommandItem( methodInfo, fullPath[ i ], order )
						: new CommandItem( (Action) Delegate.CreateDelegate( typeof( Action ), target, methodInfo ), fullPath[ i ], order );
					item.HelpText = helpText;

					//Menu visibility
					if( visibility != CommandVisibility.Console )
						commandGroup.Add( item );

					//Console visibility
					if( visibility != CommandVisibility.Menu )
						_commands[ fullPath[ i ].Replace( ' ', '_' ).ToLower() ] = item;
				}
				else
				{
					if( visibility != CommandVisibility.Console )
					{
						//Not at the end yet
						commandGroup = commandGroup.GetOrCreateGroup( fullPath[ i ] );
					}
				}
			}
		}

		/// <summary>
		/// Follows the same path and visibility rules as AddCommand. Its duplicate check goes
		/// through HasItem, which looks at commands only.
		/// </summary>
		private void AddProperty( string path, int order, PropertyInfo propInfo, object target, CommandVisibility visibility = CommandVisibility.Console, string helpText = "" )
		{
			//Visual/full path split
			string[] fullPath = path.Split( '/' );

			CommandGroup commandGroup = _rootGroup;

			for( int i = 0; i < fullPath.Length; ++i )
			{
				//Skip empty segments such as in //folder
				if( string.Empty == fullPath[ i ] )
					continue;

				if( i == fullPath.Length - 1 )
				{
					//We are at the end
					//Item names are not lowercased in the menu
					if( visibility != CommandVisibility.Console && commandGroup.HasItem( fullPath[ i ] ) ) // if we try to add something with the same name twice
					{
						log.Warn( "DevCommand specifies command path that already exists: " + path );
						return;
					}

					var item = new ReflectedPropertyItem( propInfo, target, fullPath[ i ], order );
					item.HelpText = helpText;
					
					//Menu visibility
					if( visibility != CommandVisibility.Console )
						commandGroup.Add( item );

					//Console visibility
					if( visibility != CommandVisibility.Menu )
						_properties[ fullPath[ i ].Replace( ' ', '_' ).ToLower() ] = item;
				}
				else
				{
					if( visibility != CommandVisibility.Console )
					{
						//Not at the end yet
						commandGroup = commandGroup.GetOrCreateGroup( fullPath[ i ] );
					}
				}
			}
		}

		/// <summary>
		/// The name must be in console form, lowercase with underscores. Returns null when it is
		/// missing.
		/// </summary>
		internal BaseCommandItem GetCommand( string name )
		{
			BaseCommandItem result;
			_commands.TryGetValue( name, out result );
			return result;
		}

		internal BasePropertyItem GetProperty( string name )
		{
			BasePropertyItem result;
			_properties.TryGetValue( name, out result );
			return result;
		}

		internal bool HasValue( string name )
		{
			return _values.ContainsKey( name );
		}

		internal string GetValue( string name )
		{
			string result;
			_values.TryGetValue( name, out result );
			return result;
		}

		/// <summary>
		/// For float, double, int and bool, a missing or unparsable value gives 0 or false, parsed
		/// with the current culture. For string, a missing value gives null. Other value types go
		/// through Convert.ChangeType, which throws on a missing name.
		/// </summary>
		public T GetValue<T>( string name )
		{
			string result;
			_values.TryGetValue( name, out result );

			Type typeOfT = typeof( T );
			if( typeOfT == typeof( float ) )
			{
				float floatResult = 0;
				float.TryParse( result, out floatResult );
				return (T) Convert.ChangeType( floatResult, typeOfT );
			}
			
			if( typeOfT == typeof( double ) )
			{
				double doubleResult = 0;
				double.TryParse( result, out doubleResult );
				return (T) Convert.ChangeType( doubleResult, typeOfT );
			}
			
			if( typeOfT == typeof( int ) )
			{
				int intResult = 0;
				int.TryParse( result, out intResult );
				return (T) Convert.ChangeType( intResult, typeOfT );
			}

			if( typeOfT == typeof( bool ) )
			{
				bool boolResult = false;
				bool.TryParse( result, out boolResult );
				return (T) Convert.ChangeType( boolResult, typeOfT );
			}

			return (T) Convert.ChangeType( result, typeOfT );
		}

		/// <summary>
		/// The name is trimmed here but not in the getters, so lookups must pass the trimmed name.
		/// Passing a null value deletes the entry.
		/// </summary>
		public void SetValue( string name, object value )
		{
			name = name.Trim();
			if( string.IsNullOrEmpty( name ) )
				return;

			//Store all values as strings
			if( value == null )
				_values.Remove( name );
			else
				_values[ name ] = value.ToString();
		}

		public void WriteLine( string text )
		{
			if( null != _console )
				_console.WriteLine( text );
		}

		/// <summary>
		/// GetTypes throws when some of an assembly's types cannot be loaded. That whole assembly
		/// is then skipped with a warning.
		/// </summary>
		static IEnumerable<Type> GetTypesSafely( Assembly asm )
		{
			try
			{
				return asm.GetTypes();
			}
			catch
			{
				log.Warn( asm.FullName + " cannot be interrogated." );
				return new Type[ 0 ];
			}
		}

		/// <summary>
		/// A member whose attributes cannot be read (an attribute type that does not load) counts as
		/// untagged, as GetTypesSafely skips what cannot be interrogated.
		/// </summary>
		static bool IsTagged( MemberInfo member, Type attribute )
		{
			try
			{
				return member.GetCustomAttributes( attribute, false ).Length > 0;
			}
			catch( TypeLoadException )
			{
				return false;
			}
		}

		/// <summary>
		/// Scans every loaded assembly for static methods, public or not. Without FlattenHierarchy
		/// each static method is found only on its declaring type, so it is seen once.
		/// </summary>
		void CollectCommands()
		{
			var allCommands =
				from asm in AppDomain.CurrentDomain.GetAssemblies()
				from type in GetTypesSafely( asm )
				from method in type.GetMethods( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic )
				where IsTagged( method, typeof( DevCommandAttribute ) )
				select method;

			foreach( var v in allCommands )
			{
				// AllowMultiple is false, so the first attribute is the only one.
				var cmdInfo = v.GetCustomAttributes( typeof( DevCommandAttribute ), false )[ 0 ] as DevCommandAttribute;
				AddCommand( cmdInfo.Path, cmdInfo.Order, v, null, cmdInfo.Visibility, cmdInfo.HelpText );
			}
		}

		// same as CollectCommands, but for static properties tagged with DevPropertyAttribute
		void CollectProperties()
		{
			var allProps =
				from asm in AppDomain.CurrentDomain.GetAssemblies()
				from type in GetTypesSafely( asm )
				from prop in type.GetProperties( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic )
				where IsTagged( prop, typeof( DevPropertyAttribute ) )
				select prop;

			foreach( var p in allProps )
			{
				var propInfo = p.GetCustomAttributes( typeof( DevPropertyAttribute ), false )[ 0 ] as DevPropertyAttribute;
				AddProperty( propInfo.Path, propInfo.Order, p, null, propInfo.Visibility, propInfo.HelpText );
			}
		}
	}
}
