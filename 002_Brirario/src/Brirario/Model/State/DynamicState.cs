/*
 * State built from two optional delegates. OnEntry and OnExit call them with the owning
 * StateMachine, and a null delegate makes that hook do nothing.
 */
using System;


namespace Brirario.Model.State
{


internal sealed class DynamicState : BaseState
{
	private readonly Action<StateMachine> _entryFunc;
	private readonly Action<StateMachine> _exitFunc;

	public DynamicState( Action<StateMachine> entryFunc, Action<StateMachine> exitFunc )
	{
		_entryFunc = entryFunc;
		_exitFunc = exitFunc;
	}

	public override void OnEntry()
	{
		if( _entryFunc != null )
		{
			_entryFunc( StateMachine );
		}
	}

	public override void OnExit()
	{
		if( _exitFunc != null )
		{
			_exitFunc( StateMachine );
		}
	}
}
}
