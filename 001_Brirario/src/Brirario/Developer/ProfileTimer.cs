using DradeLio;
using System;
using System.Diagnostics;

namespace Brirario.Developer
{
    /// <summary>
    /// Used to profile segments of code.
    /// Utilizes the built in Stopwatch class to accurately measure the time of code segments.
    /// Timers are intended to be nested inside of using blocks to stop automatically.
    /// Timers track elapsed execution time, offering that time in ticks, milliseconds, or seconds.
    /// If a name wasn't provided at creation, the value "ProfileTimer" is used instead.
    /// </summary>
    public class ProfileTimer : IDisposable
    {
        const string defaultName = "ProfileTimer";
        /// <summary>
        /// Only Start and Reset restart the stopwatch, so the elapsed values stay fixed once the
        /// timer has stopped.
        /// </summary>
        readonly Stopwatch _stopwatch = new Stopwatch();
        readonly Dispatch<ProfileTimer> _stopped = new Dispatch<ProfileTimer>();

        /// <summary>
        /// The name of the timer. Default is 'ProfileTimer'.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// The elapsed time, in seconds.
        /// </summary>
        public double ElapsedSeconds { get { return _stopwatch.Elapsed.TotalSeconds; } }

        /// <summary>
        /// The elapsed time, in milliseconds.
        /// </summary>
        public long ElapsedMilliseconds { get { return _stopwatch.ElapsedMilliseconds; } }

        /// <summary>
        /// The elapsed time, in ticks.
        /// </summary>
        public long ElapsedTicks { get { return _stopwatch.ElapsedTicks; } }

        /// <summary>
        /// Fires when the stop() function is called.
        /// </summary>
        public Dispatch<ProfileTimer> Stopped { get { return _stopped; } }
        
        /// <summary>
        /// Create a new profile timer with the given name.  If no name is given, 'ProfileTimer' is used as the default.
        /// </summary>
        public ProfileTimer(string name = defaultName) {
          Name = name;
          // The timer starts running as soon as it is built, so a using block measures its whole
          // body.
          Start();
        }

        /// <summary>
        /// Automatically stops a running timer.
        /// </summary>
        public void Dispose() {
          // Dispose raises Stopped only if the timer is still running. Disposing an already
          // stopped timer does nothing.
          if (_stopwatch.IsRunning) Stop();
          GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Starts the internal stopwatch.
        /// </summary>
        public void Start() {
          // Start is ignored while running. After a stop it clears the old elapsed time instead of
          // adding to it.
          if (!_stopwatch.IsRunning) {
            _stopwatch.Reset();
            _stopwatch.Start();
          }
        }

        /// <summary>
        /// Stops the internal stopwatch and raises the Stopped event.
        /// </summary>
        public void Stop() {
          // The guard ensures Stopped fires once per run, even when Stop and Dispose are both
          // called.
          if (!_stopwatch.IsRunning) return;
          _stopwatch.Stop();
          _stopped.Raise(this);
        }

        /// <summary>
        /// Resets the timer and sets the start time to now.
        /// </summary>
        public void Reset() {
          // Reset restarts from zero whether or not the timer was running, and it does not raise
          // Stopped.
          _stopwatch.Reset();
          _stopwatch.Start();
        }
    }
}
