using DradeLio;
using Brirario.Logging;
using System.Collections.Generic;

namespace Brirario.Developer
{
    /// <summary>
    /// A developer diagnostic context
    /// </summary>
    public class DeveloperContext : DiagnosticContext
    {
        /// <summary>
        /// Timers live here only while running. A stopped timer is removed, so the next StartTimer
        /// with that name builds a new one.
        /// </summary>
        readonly Dictionary<string, ProfileTimer> _timers = new Dictionary<string, ProfileTimer>();
        /// <summary>
        /// Holds the log level chosen on a name's first StartTimer. Entries are never removed, so
        /// later starts keep that first level.
        /// </summary>
        readonly Dictionary<string, LogLevel> _levels = new Dictionary<string, LogLevel>();
        readonly ILog _log;

        /// <summary>
        /// Create a developer context with the given name
        /// </summary>
        public DeveloperContext(string name) : base(name)
        {
            // The logger takes the context's name, and timer messages use the same name.
            _log = LogSystem.GetLogger(name, this);
        }

        #region Logging

        /// <summary>
        /// Log with level: Fatal
        /// </summary>
        public void Fatal(string format, params object[] values)
        {
            _log.Fatal(format, values);
        }

        /// <summary>
        /// Log with level: Error
        /// </summary>
        public void Error(string format, params object[] values)
        {
            _log.Error(format, values);
        }

        /// <summary>
        /// Log with level: Warn
        /// </summary>
        public void Warn(string format, params object[] values)
        {
            _log.Warn(format, values);
        }

        /// <summary>
        /// Log with level: Info
        /// </summary>
        public void Info(string format, params object[] values)
        {
            _log.Info(format, values);
        }

        /// <summary>
        /// Log with level: Debug
        /// </summary>
        public void Debug(string format, params object[] values)
        {
            _log.Debug(format, values);
        }

        #endregion Logging

        #region Profile Timers

        /// <summary>
        /// Start an internally managed timer. Creates a new timer with the given name if it doesn't already exist.
        /// Use this to start timing a section of code, and to end the timer call StopTimer() with the given name.
        /// When the corresponding timer is stopped the elapsed time gets logged.
        /// </summary>
        public ProfileTimer StartTimer(string name, LogLevel logLevel = LogLevel.Info)
        {
            ProfileTimer timer;
            // If a timer with this name is already running, Start does nothing. The earlier start
            // time stays and the logLevel argument is ignored.
            if (_timers.TryGetValue(name, out timer))
            {
                timer.Start();
                return timer;
            }

            timer = new ProfileTimer(name);
            // Subscribe before storing the timer, so that stopping it by any route (Stop, Dispose
            // or StopTimer) logs and removes it.
            timer.Stopped.AddListener(OnTimerStopped);
            _timers[name] = timer;
            _levels[name] = logLevel;
            return timer;
        }

        /// <summary>
        /// Manually end a timer with the given name, causing the timer to stop and log the elapsed time.
        /// </summary>
        public void StopTimer(string name)
        {
            ProfileTimer timer;
            if (_timers.TryGetValue(name, out timer))
            {
                // Remove the entry before Stop. The Stopped handler then finds no entry and does
                // not dispose the timer a second time.
                _timers.Remove(name);
                timer.Stop();
                timer.Dispose();
            }
        }

        void OnTimerStopped(ProfileTimer timer)
        {
            LogLevel level;
            // A missing level falls back to Info. Off and All match no case below, so nothing is
            // logged for them.
            if (!_levels.TryGetValue(timer.Name, out level))
                level = LogLevel.Info;

            // The context name is used here, not the timer name. For example, "Dev: 12ms".
            string message = Name + ": " + timer.ElapsedMilliseconds + "ms";
            switch (level)
            {
                case LogLevel.Info: _log.Info(message); break;
                case LogLevel.Debug: _log.Debug(message); break;
                case LogLevel.Error: _log.Error(message); break;
                case LogLevel.Warn: _log.Warn(message); break;
                case LogLevel.Fatal: _log.Fatal(message); break;
            }

            // If the timer is still in the timers dictionary, remove it and dispose.
            if (_timers.ContainsKey(timer.Name))
            {
                _timers.Remove(timer.Name);
                timer.Dispose();
            }
        }

        #endregion Profile Timers
    }
}
