/*
 * Per-state rules for StateMachine: triggers map to ordered transition lists, optionally guarded,
 * plus sets of ignored and reentry triggers. GetTransition decides what a trigger does, Create
 * makes the state object entered, and Parent links nested states.
 */
using System;
using System.Collections.Generic;


namespace Brirario.Model.State
{


internal class StateConfiguration
{
	/// <summary>
	/// Keyed by trigger. Transitions sharing a trigger are tried in the order added.
	/// </summary>
	private readonly Dictionary<string, List<Transition>> _transitions =
		new Dictionary<string, List<Transition>>();
	private readonly HashSet<string> _ignores = new HashSet<string>();
	private readonly HashSet<string> _reentry = new HashSet<string>();
	private string _state;
	public StateConfiguration Parent;

	public StateConfiguration( string state )
	{
		_state = state;
	}

	public void AddTransition( string state, string trigger )
	{
		List<Transition> list;
		if( !_transitions.TryGetValue( trigger, out list ) )
		{
			list = new List<Transition>();
			_transitions[trigger] = list;
		}

		list.Add( new Transition() { State = state, Trigger = trigger } );
	}

	public void AddTransition( string state, string trigger, Func<bool> condition )
	{
		// Rejects a null condition. The other overload keeps Transition's default always-true
		// condition.
		if( null == condition )
			throw new NotSupportedException( "Condition get should not be null" );

		List<Transition> list;
		if( false == _transitions.TryGetValue( trigger, out list ) )
		{
			list = new List<Transition>();
			_transitions[trigger] = list;
		}

		list.Add( new Transition() { State = state, Trigger = trigger, Condition = condition } );
	}

	public Transition GetTransition( string trigger )
	{
		List<Transition> list;

		// Listed transitions take precedence, so a trigger reaches the ignore and reentry checks
		// only when it has no transition.
		if( false == _transitions.TryGetValue( trigger, out list ) )
		{
			if( _ignores.Contains( trigger ) )
			{
				return null;
			}

			if( _reentry.Contains( trigger ) )
			{
				// Reentry targets this same state, which MoveTo then exits and enters again with a
				// new state object.
				return new Transition() { State = _state, Trigger = trigger };
			}

			// A trigger with no transition, ignore or reentry entry throws.
			throw new ApplicationException( "Trigger " + trigger + " not permitted, or ignored." );
		}

		for( int index = 0; index < list.Count; index++ )
		{
			if( list[index].Condition() )
			{
				return list[index];
			}
		}

		// When every condition is false the result is null, which Fire treats as no move.
		return null;
	}

	public void AddReentry( string trigger )
	{
		_reentry.Add( trigger );
	}

	public void AddIgnore( string trigger )
	{
		_ignores.Add( trigger );
	}

	public virtual BaseState Create()
	{
		// Captures OnEntry and OnExit as they are at this call, so each created state uses the
		// current delegates.
		return new DynamicState( OnEntry, OnExit );
	}

	public virtual Action<StateMachine> OnEntry { get; set; }
	public virtual Action<StateMachine> OnExit { get; set; }
}
}
