using System;
using System.Collections.Generic;

namespace Brirario.Developer
{
	/// <summary>
	/// Represents a single stateless command, including it's name, parameter types, return type, and the Action
	/// to invoke.
	/// </summary>
	internal class CommandItemReturn<TReturn> : BaseCommandItem
	{
		public Func<TReturn> Action { get; private set; }
		/// <summary>
		/// Callers use NumParams together with GetParameterType to know how many arguments to
		/// convert before calling Invoke.
		/// </summary>
		public override int NumParams { get { return 0; } }
		public override Type ReturnType { get { return typeof(TReturn); } }

		public CommandItemReturn(Func<TReturn> action, string name, int order)
			: base(name, order)
		{
			Action = action;
		}

		/// <summary>
		/// With no parameters, every index reports typeof(void).
		/// </summary>
		public override Type GetParameterType(int index) { return typeof(void); }

		/// <summary>
		/// The parameter list is never read, so any arguments passed in are ignored.
		/// </summary>
		public override object Invoke(List<object> parameters)
		{
			return Action();
		}
	}
	/// <summary>
	/// Represents a single stateless command, including it's name, parameter types, return type, and the Action
	/// to invoke.
	/// </summary>
	internal class CommandItem<P0> : BaseCommandItem
	{
		public Action<P0> Action { get; private set; }
		public override int NumParams { get { return 1; } }

		public CommandItem(Action<P0> action, string name, int order)
			: base(name, order)
		{
			Action = action;
		}

		public override Type GetParameterType(int index)
		{
			switch (index)
			{
				case 0: return typeof(P0);
				// Any index past the last parameter reports typeof(void), so callers can probe
				// beyond NumParams without an exception.
				default: return typeof(void);
			}
		}

		public override object Invoke(List<object> parameters)
		{
			// A missing argument becomes default(P0) (0, false or null) rather than an error;
			// extra arguments past the first are ignored.
			Action(parameters.Count < 1 ? default(P0) : (P0)ChangeType(parameters[0], typeof(P0)));
			// Commands built on Action have no result, so Invoke always yields null here.
			return null;
		}
	}
	/// <summary>
	/// Represents a single stateless command, including it's name, parameter types, return type, and the Action
	/// to invoke.
	/// </summary>
	internal class CommandItemReturn<P0, TReturn> : BaseCommandItem
	{
		public Func<P0, TReturn> Action { get; private set; }
		public override int NumParams { get { return 1; } }
		public override Type ReturnType { get { return typeof(TReturn); } }

		public CommandItemReturn(Func<P0, TReturn> action, string name, int order)
			: base(name, order)
		{
			Action = action;
		}

		public override Type GetParameterType(int index)
		{
			switch (index)
			{
				case 0: return typeof(P0);
				default: return typeof(void);
			}
		}

		public override object Invoke(List<object> parameters)
		{
			// The callback's result is returned boxed as object; its static type is given by
			// ReturnType.
			return Action(parameters.Count < 1 ? default(P0) : (P0)ChangeType(parameters[0], typeof(P0)));
		}
	}
	/// <summary>
	/// Represents a single stateless command, including it's name, parameter types, return type, and the Action
	/// to invoke.
	/// </summary>
	internal class CommandItem<P0, P1> : BaseCommandItem
	{
		public Action<P0, P1> Action { get; private set; }
		public override int NumParams { get { return 2; } }

		public CommandItem(Action<P0, P1> action, string name, int order)
			: base(name, order)
		{
			Action = action;
		}

		public override Type GetParameterType(int index)
		{
			switch (index)
			{
				case 0: return typeof(P0);
				case 1: return typeof(P1);
				default: return typeof(void);
			}
		}

		public override object Invoke(List<object> parameters)
		{
			// Each argument is filled independently, so with one argument supplied P0 is converted
			// and P1 falls back to default(P1).
			Action(parameters.Count < 1 ? default(P0) : (P0)ChangeType(parameters[0], typeof(P0)),
					parameters.Count < 2 ? default(P1) : (P1)ChangeType(parameters[1], typeof(P1)));
			return null;
		}
	}
	/// <summary>
	/// Represents a single stateless command, including it's name, parameter types, return type, and the Action
	/// to invoke.
	/// </summary>
	internal class CommandItemReturn<P0, P1, TReturn> : BaseCommandItem
	{
		public Func<P0, P1, TReturn> Action { get; private set; }
		public override int NumParams { get { return 2; } }
		public override Type ReturnType { get { return typeof(TReturn); } }

		public CommandItemReturn(Func<P0, P1, TReturn> action, string name, int order)
			: base(name, order)
		{
			Action = action;
		}

		public override Type GetParameterType(int index)
		{
			switch (index)
			{
				case 0: return typeof(P0);
				case 1: return typeof(P1);
				default: return typeof(void);
			}
		}

		public override object Invoke(List<object> parameters)
		{
			return Action(parameters.Count < 1 ? default(P0) : (P0)ChangeType(parameters[0], typeof(P0)),
					parameters.Count < 2 ? default(P1) : (P1)ChangeType(parameters[1], typeof(P1)));
		}
	}
}
