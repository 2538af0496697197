using System;
using System.Reflection;

namespace Brirario.Developer
{
	/// <summary>
	/// A developer property as the console and the menu tree see it. The console assigns the raw
	/// text it was given; the item converts it to the property's type.
	/// </summary>
	abstract class BasePropertyItem
	{
		public string Name { get; private set; }
		public int Order { get; private set; }
		public string HelpText { get; set; }

		public abstract Type PropertyType { get; }
		public abstract bool CanWrite { get; }
		public abstract object Value { get; set; }

		public BasePropertyItem(string name, int order)
		{
			Name = name;
			Order = order;
		}
	}

	/// <summary>
	/// A property found by reflection; a null target means a static property.
	/// </summary>
	class ReflectedPropertyItem : BasePropertyItem
	{
		private readonly PropertyInfo _propertyInfo;
		private readonly object _target;

		public override Type PropertyType { get { return _propertyInfo.PropertyType; } }
		public override bool CanWrite { get { return _propertyInfo.CanWrite; } }

		public override object Value
		{
			get { return _propertyInfo.GetValue(_target, null); }
			set
			{
				// Text is parsed like command arguments; enum names match ignoring case.
				if (value is string && PropertyType.IsEnum)
					value = Enum.Parse(PropertyType, (string)value, true);
				else if (value != null)
					value = BaseCommandItem.ChangeType(value, PropertyType);
				_propertyInfo.SetValue(_target, value, null);
			}
		}

		public ReflectedPropertyItem(PropertyInfo propertyInfo, object target, string name, int order)
			: base(name, order)
		{
			_propertyInfo = propertyInfo;
			_target = target;
		}
	}
}
