/*
 * Base for StepSequence steps: the owning sequence, a 0–1 progress value defaulting to 0, and
 * entry and exit hooks.
 */
namespace Brirario.Model.Steps
{


	public abstract class Step
	{
		public StepSequence StepSequence
		{
			get;
			internal set;
		}

		public virtual float PercentComplete
		{
			get
			{
				return 0;
			}
		}

		public virtual void OnEntry()
		{
		}

		public virtual void OnExit()
		{
		}
	}
}
