using System;

namespace Brirario.Developer
{
    /// <summary>
    /// This attribute allows a value to be set or displayed through the DevTool.
    /// Path specification must NOT begin with space or slash.
    /// </summary>
    [AttributeUsage( AttributeTargets.Property, AllowMultiple = false, Inherited = false )]
    public class DevPropertyAttribute : Attribute
    {
        /// <summary>
        /// The last segment is the property name and the earlier ones are menu groups.
        /// </summary>
        public string Path { get; private set; }
        public int Order { get; set; }
		public CommandVisibility Visibility { get; set; }
		public string HelpText { get; set; }

        public DevPropertyAttribute( string path )
		{
			Path = path;
			Order = 0;
			// Both here overrides AddProperty's default of Console.
			Visibility = CommandVisibility.Both;
		}
    }
}
