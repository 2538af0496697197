/*
 * Configuration whose states are fresh instances of a BaseState subclass, one per entry. The
 * delegate hooks throw InvalidOperationException on get or set, so builder OnEntry or OnExit calls
 * on such a state throw.
 */
using System;


namespace Brirario.Model.State
{


internal sealed class SolidStateConfiguration<StateClassType> : StateConfiguration
	where StateClassType : BaseState, new()
{
	public SolidStateConfiguration( string state ) : base( state )
	{
	}

	public override Action<StateMachine> OnEntry
	{
		get
		{
			throw new InvalidOperationException();
		}
		set
		{
			throw new InvalidOperationException();
		}
	}

	public override Action<StateMachine> OnExit
	{
		get
		{
			throw new InvalidOperationException();
		}
		set
		{
			throw new InvalidOperationException();
		}
	}

	public override BaseState Create()
	{
		return new StateClassType();
	}
}
}
