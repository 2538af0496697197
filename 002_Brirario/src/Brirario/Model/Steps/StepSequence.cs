/*
 * Runs steps in order. AddStep attaches steps, Start enters the first, Next exits the current step
 * and enters the following one, and Goto jumps to the first step of an exact type. _current is -1
 * before Start and equals the step count once finished. StepChange fires after a step is entered
 * and Finish fires when the end is passed. Next logs exceptions from step hooks and carries on,
 * while Start and Goto let them propagate.
 */
using System.Collections.Generic;
using System;
using DradeLio;
using Brirario.Logging;

namespace Brirario.Model.Steps
{


	public class StepSequence
	{
		private static readonly ILog log = LogSystem.GetLogger<StepSequence>();

		private readonly List<Step> _steps = new List<Step>();
		private int _current = -1;
		public readonly Dispatch StepChange = new Dispatch();
		public readonly Dispatch Finish = new Dispatch();

		public float PercentComplete
		{
			get
			{
				if( _current < 0 )
				{
					return 0;
				}
				else if( _current >= _steps.Count )
				{
					return 1;
				}
				else
				{
					// Example: with 4 steps and step 1 half done, the result is 0.25 + 0.25 * 0.5
					// = 0.375.
					float basePercent = (float)_current / (float)_steps.Count;
					float currentPercent = 1.0f / _steps.Count;

					return basePercent + currentPercent * _steps[_current].PercentComplete;
				}
			}
		}

		public Step Current
		{
			get
			{
				if( _current < 0 || _current >= _steps.Count )
				{
					return null;
				}
				else
				{
					return _steps[_current];
				}
			}
		}

		/// <summary>
		/// Adds the step.
		/// </summary>
		/// <param name="step">Step.</param>
		public void AddStep( Step step )
		{
			if( null == step )
			{
				return;
			}

			step.StepSequence = this;
			_steps.Add( step );
		}

		/// <summary>
		/// Start the instance.
		/// </summary>
		public void Start()
		{
			if( _steps.Count == 0 )
			{
				throw new ApplicationException( "No steps to execute" );
			}

			// Restarting exits the step in progress first. A finished sequence has no current step
			// to exit.
			if( 0 <= _current && _current < _steps.Count )
			{
				_steps[_current].OnExit();
			}

			_current = 0;
			_steps[_current].OnEntry();
			StepChange.Raise();
		}

		/// <summary>
		/// Next step in the sequence.
		/// </summary>
		/// <exception cref="System.ApplicationException">Thrown if have not been started</exception>
		public void Next()
		{
			if( -1 == _current )
			{
				throw new ApplicationException( "Stepper needs to be started first" );
			}

			// Once finished, Next does nothing.
			if( _current >= _steps.Count )
			{
				return;
			}

			if( _steps.Count == 0 )
			{
				Finish.Raise();
				return;
			}

			try
			{
				_steps[_current].OnExit();
			}
			catch( Exception e )
			{
				log.Error( $"Error exiting step: {e}" );
			}

			_current += 1;

			// Passing the last step leaves _current at the count, so Current is null and
			// PercentComplete is 1.
			if( _current >= _steps.Count )
			{
				Finish.Raise();
				return;
			}

			try
			{
				_steps[_current].OnEntry();
			}
			catch( Exception e )
			{
				log.Error( $"Error entering step: {e}" );
			}

			StepChange.Raise();
		}

		public void Goto<StepType>() where StepType : Step
		{
			if( _steps.Count == 0 )
			{
				throw new ApplicationException( "No steps to execute" );
			}

			if( -1 == _current )
			{
				throw new ApplicationException( "Stepper needs to be started first" );
			}

			Type type = typeof( StepType );

			for( int index = 0; index < _steps.Count; index++ )
			{
				// Matches the exact type only, not subclasses. With no match nothing changes and
				// no event fires.
				if( _steps[index].GetType() == type )
				{
					// After the sequence has finished there is no step to exit, so Goto can
					// re-enter a step.
					if( _current < _steps.Count )
						_steps[_current].OnExit();
					_current = index;
					_steps[_current].OnEntry();
					StepChange.Raise();
					break;
				}
			}
		}
	}
}
