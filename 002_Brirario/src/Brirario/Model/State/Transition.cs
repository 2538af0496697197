/*
 * Target state and trigger for one transition. Condition defaults to always true.
 */
using System;


namespace Brirario.Model.State
{


internal class Transition
{
	public string State;
	public string Trigger;
	public Func<bool> Condition = () => true;
}
}
