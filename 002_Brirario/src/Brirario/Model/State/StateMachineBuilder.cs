/*
 * Fluent builder for StateMachine definitions. Begin opens a state nested under whichever state is
 * open and makes it current. OnEntry, OnExit, Permit, PermitIf, PermitReentry and Ignore configure
 * that current state until End returns to its parent. Build passes this same dictionary to the
 * machine, so later builder calls still affect it.
 */
using System;
using System.Collections.Generic;


namespace Brirario.Model.State
{


	public class StateMachineBuilder : IDisposable
	{
		private readonly Dictionary<string, StateConfiguration> _defs =
			new Dictionary<string, StateConfiguration>();

		private StateConfiguration _current;

		public StateMachineBuilder()
		{
		}

		public void Dispose()
		{
		}

		public StateMachine Build()
		{
			return new StateMachine( _defs );
		}

		public StateMachineBuilder Begin( string state )
		{
			var config = new StateConfiguration( state );
			// Beginning an existing name replaces its earlier configuration.
			_defs[state] = config;
			// Parent is the state open at this Begin, or null at top level.
			config.Parent = _current;
			_current = config;

			return this;
		}

		public StateMachineBuilder Begin<StateClass>( string state ) where StateClass : BaseState, new()
		{
			var config = new SolidStateConfiguration<StateClass>( state );
			_defs[state] = config;
			config.Parent = _current;
			_current = config;

			return this;
		}

		public StateMachineBuilder End()
		{
			// End with nothing open does nothing.
			if( null == _current )
			{
				return this;
			}

			var config = _current.Parent;
			_current = config;
			return this;
		}

		public StateMachineBuilder OnEntry( Action<StateMachine> entryAction )
		{
			// These configure methods need an open state from Begin. On a state begun with a class
			// type, OnEntry and OnExit throw.
			_current.OnEntry = entryAction;
			return this;
		}

		public StateMachineBuilder OnExit( Action<StateMachine> exitAction )
		{
			_current.OnExit = exitAction;
			return this;
		}

		public StateMachineBuilder Permit( string state, string trigger )
		{
			_current.AddTransition( state, trigger );
			return this;
		}

		public StateMachineBuilder PermitIf( string state, string trigger, Func<bool> condition )
		{
			_current.AddTransition( state, trigger, condition );
			return this;
		}

		public StateMachineBuilder PermitReentry( string trigger )
		{
			_current.AddReentry( trigger );
			return this;
		}

		public StateMachineBuilder Ignore( string trigger )
		{
			_current.AddIgnore( trigger );
			return this;
		}
	}
}
