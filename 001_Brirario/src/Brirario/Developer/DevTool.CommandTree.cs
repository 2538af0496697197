using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DradeLio;
using Brirario.Logging;

namespace Brirario.Developer
{
	/// <summary>
	/// A container for a single dev command. This item holds both the
	/// associated method and the sort information.
	/// </summary>
	class CommandItem
	{
		//This item can be a custom-added command, or a method that was
		//tagged with a DevCommandAttribute
		public CommandItem( string name, int order, MethodInfo methodInfo, object target )
		{
			Name = name;
			Order = order;
			MethodInfo = methodInfo;
			Target = target;
		}
		
		public string Name { get; private set; }
		public int Order { get; private set; }
		public MethodInfo MethodInfo { get; private set; }
		public object Target { get; private set; }
		public string HelpText { get; set; }
		//optional list of parameters for variable console commands
		internal object[] Parameters { get; set; }
	}

	/// <summary>
	/// A node of the menu tree. The dictionaries give lookup by name, and the lists are sorted
	/// lazily. Each getter sorts on first read after an Add and returns the internal list itself.
	/// </summary>
	class CommandGroup
	{
		public CommandGroup( string name )
		{
			Name = name;
		}

		public string Name { get; private set; }
		public List<CommandGroup> Groups { get { RefreshSortedLists(); return _sortedGroups; } }
		public List<CommandItem> Items { get { RefreshSortedLists(); return _sortedItems; } }
		public List<PropertyItem> Properties { get { RefreshSortedLists(); return _sortedProps; } }

		/// <summary>
		/// Looks only at command items. Properties and groups are kept in separate tables.
		/// </summary>
		public bool HasItem( string name )
		{
			return _itemsByName.ContainsKey( name );
		}

		public void Add( CommandItem item )
		{
			if( item == null ) return;

			_itemsByName[ item.Name ] = item;
			_sortedItems.Add( item );
			_dirty = true;
		}

		public void Add( PropertyItem property )
		{
			if( property == null ) return;

			_propsByName[ property.Name ] = property;
			_sortedProps.Add( property );
			_dirty = true;
		}

		public CommandGroup GetOrCreateGroup( string name )
		{
			CommandGroup values = null;
			if(!_groupsByName.TryGetValue( name, out values ) )
			{
				values = new CommandGroup( name );
				_groupsByName[ name ] = values;

				//Flag as dirty so the lists are resorted on next access
				_sortedGroups.Add( values );
				_dirty = true;
			}
			return values;
		}
		
		readonly Dictionary<string, CommandGroup> _groupsByName = new Dictionary<string, CommandGroup>();
		readonly Dictionary<string, CommandItem> _itemsByName = new Dictionary<string, CommandItem>();
		readonly Dictionary<string, PropertyItem> _propsByName = new Dictionary<string, PropertyItem>();
		readonly List<CommandGroup> _sortedGroups = new List<CommandGroup>();
		readonly List<CommandItem> _sortedItems = new List<CommandItem>();
		readonly List<PropertyItem> _sortedProps = new List<PropertyItem>();
		bool _dirty = true;

		/// <summary>
		/// Items and properties sort by Order, then by name, and groups by name alone. For example,
		/// orders and names 0 "b", 0 "a", -1 "z" sort as z, a, b.
		/// </summary>
		void RefreshSortedLists()
		{
			if( !_dirty )
				return; //Not dirty, no need to sort

			_dirty = false; //reset dirty flag

			_sortedItems.Sort( ( a, b ) =>
			                   {
								   if( a.Order == b.Order )
									   return a.Name.CompareTo( b.Name );
			                   		
								   return a.Order.CompareTo( b.Order );
							   } );

			_sortedProps.Sort( ( a, b ) =>
							   {
								   if( a.Order == b.Order )
									   return a.Name.CompareTo( b.Name );

								   return a.Order.CompareTo( b.Order );
							   } );

			_sortedGroups.Sort( ( a, b ) =>
							   {
								   return a.Name.CompareTo( b.Name );
							   } );
		}
	}
}
