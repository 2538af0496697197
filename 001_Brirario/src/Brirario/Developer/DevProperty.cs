using DradeLio;
using System;
using System.Reflection;

namespace Brirario.Developer
{
    /// <summary>
    /// The attribute is allowed on properties only, with one per property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DevPropertyAttribute : Attribute
    {
        public string Path { get; private set; }

        public int Order { get; set; }

        public CommandVisibility Visibility { get; set; }

        public string HelpText { get; set; }
        
        /// <summary>
        /// Mark a property with the DevProperty attribute to expose it as a developer setting.
        /// The virtual path is both a programmatic and UI path.  For example: "Debug/Rendering/My Setting"
        /// </summary>
        public DevPropertyAttribute(string path)
        {
            Path = path;
            // By default the property appears in the console only.
            Visibility = CommandVisibility.Console;
            Order = 0;
        }
    }

    /// <summary>
    /// A property that has been found, together with the object it is read from or written to. For
    /// a static property, Target is expected to be null.
    /// </summary>
    public class PropertyItem
    {
        public string Name { get; private set; }
        public int Order { get; private set; }
        public PropertyInfo PropertyInfo { get; private set; }
        public object Target { get; private set; }
        public string HelpText { get; set; }

        public PropertyItem(string name, int order, PropertyInfo propInfo, object target)
        {
            Name = name;
            Order = order;
            PropertyInfo = propInfo;
            Target = target;
        }
    }
}
