/*
 * Runs hierarchical states. Fire asks the innermost configuration for a transition and MoveTo
 * enters the target, keeping parallel stacks of configurations and live state objects from outer
 * to inner. MoveTo must set a first state before Fire works, and Dispose exits every live state,
 * innermost first.
 */
using System;
using System.Collections.Generic;
using DradeLio;
using Brirario.Logging;

namespace Brirario.Model.State
{


	public class StateMachine : IDisposable
	{
		private readonly Dictionary<string, StateConfiguration> _defs;

		private readonly Stack<StateConfiguration> _configStack = new Stack<StateConfiguration>();

		private readonly Stack<BaseState> _stateStack = new Stack<BaseState>();

		internal StateMachine( Dictionary<string, StateConfiguration> defs )
		{
			_defs = defs;
		}

		public void Fire( string trigger )
		{
			if( _stateStack.Count == 0 )
			{
				throw new ApplicationException( "No current state" );
			}

			StateConfiguration current = _configStack.Peek();

			Transition transition = current.GetTransition( trigger );
			if( null == transition )
			{
				return;
			}

			MoveTo( transition.State );
		}

		public void MoveTo( string state )
		{
			StateConfiguration config;

			if( false == _defs.TryGetValue( state, out config ) )
			{
				throw new ApplicationException( "Missing state definition for " + state );
			}

			BaseState next = config.Create();
			next.StateMachine = this;

			// The target's parent must already be on the stack, so a nested state is reachable
			// only from inside its parent. A state with no parent is reachable from anywhere.
			if( null != config.Parent && !_configStack.Contains( config.Parent ) )
			{
				throw new ApplicationException( "Transition state " + state + " not part of current parent" );
			}

			// Exits states innermost first until the top is the target's parent. Example: moving
			// from a state nested in A to a top-level state exits the nested state, then A.
			while( _configStack.Count != 0 && config.Parent != _configStack.Peek() )
			{
				_configStack.Pop();
				_stateStack.Pop().OnExit();
			}

			Log.Debug( "Moving to " + state );
			_stateStack.Push( next );
			_configStack.Push( config );
			// OnEntry runs after both pushes, so a Fire from inside it sees the new state as
			// current.
			next.OnEntry();
		}

		public void Dispose()
		{
			while( _stateStack.Count != 0 )
			{
				_stateStack.Pop().OnExit();
			}

			_configStack.Clear();
		}
	}
}
