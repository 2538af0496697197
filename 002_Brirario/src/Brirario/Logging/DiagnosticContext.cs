/*
 * Keeps a named message history with change notification. Each constructed context registers
 * itself in a static name table. AddMessage appends to a history bounded by the shared static
 * MaxHistory and then raises Updated with the message. GetContext looks contexts up by their
 * registered name.
 */
using System;
using System.Collections.Generic;
using DradeLio;

namespace Brirario.Logging
{


	public class DiagnosticContext
	{
		private static int _maxHistory = 10;
		public static int MaxHistory
		{
			get
			{
				return _maxHistory;
			}
			set
			{
				// Negative values clamp to 0. At 0, AddMessage empties the history right after
				// each add but still raises Updated.
				_maxHistory = Math.Max( value, 0 );
			}
		}

		public virtual string Name { get; private set; }
		private static readonly Dictionary< string, DiagnosticContext> _contexts = new Dictionary<string, DiagnosticContext>();

		public static IEnumerable<string> ContextNames { get { return _contexts.Keys; } }

		private readonly Dispatch<DiagnosticContext, string> _updated = new Dispatch<DiagnosticContext, string>();
		private readonly LinkedList<string> _history = new LinkedList<string>();

		public LinkedList<string> History { get { return _history; } }

		public DiagnosticContext( string name )
		{
			Name = name;
			// A null or empty name registers under "root". A later context with the same key
			// replaces the earlier one in the table, and GetContext stops returning the earlier
			// one.
			_contexts[( string.IsNullOrEmpty( name ) ? "root" : name )] = this;
		}


		/// <summary>
		/// Declared after _contexts so the table already exists when this root context registers
		/// itself under "root" during type initialization.
		/// </summary>
		private static readonly RootDiagnosticContext _rootContext = new RootDiagnosticContext();
		/// <summary>
		/// Gets the application logging context.
		/// </summary>
		/// <value>The root context.</value>
		public static DiagnosticContext RootContext { get { return _rootContext; } }

		public Dispatch<DiagnosticContext, string> Updated { get { return _updated; } }

		public void AddMessage( string message )
		{
			// History keeps the last MaxHistory messages.
			_history.AddLast( message );
			// Example: with MaxHistory 10 and 10 entries held, the 11th message evicts the oldest.
			// A loop is used so that a lowered MaxHistory trims several entries at once.
			while( _history.Count > _maxHistory )
				_history.RemoveFirst();
			_updated.Raise( this, message );
		}

		public static DiagnosticContext GetContext( string name )
		{
			DiagnosticContext context;
			// Returns null for an unknown name. The root context is found under "root", not under
			// its Name.
			_contexts.TryGetValue( name, out context );
			return context;
		}
	}
}
