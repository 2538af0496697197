/*
 * Base for states run by StateMachine: the owning machine plus overridable entry and exit hooks.
 */
namespace Brirario.Model.State
{
	public abstract class BaseState
	{
		public StateMachine StateMachine { get; internal set; }
		public virtual void OnEntry() { }
		public virtual void OnExit() { }
	}
}
