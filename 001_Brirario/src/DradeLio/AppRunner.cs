using System;
using System.Threading;

namespace DradeLio
{
    public interface IAppContext
    {
        /// <summary>
        /// This is called once, at the end of Framework.Initialize, when the runner is built.
        /// </summary>
        void OnStartup();

        void OnShutdown();
    }
    
    public class AppRunner<App> : IDisposable where App : IAppContext, new()
    {
        private enum Lifecycle
        {
            Init,
            Running,
            Terminated,
            Shutdown
        }

        readonly App _instance;
        volatile Lifecycle _lifeCycle;
        int _exitCode;

        public AppRunner(string configFilename)
        {
            _lifeCycle = Lifecycle.Init;
            // Construction initializes the framework, so the config is loaded before Run.
            _instance = new App();
            
            // Register cancel key.
            Console.CancelKeyPress += OnCancelKey;

            // Initialize the framework.
            Framework.Initialize(_instance, configFilename);
        }

        /// <summary>
        /// Dispose the runner.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Run, on the current thread (blocking) indefinitely. Returns the exit code.
        /// This does not return until the runner is terminated.
        /// </summary>
        public int Run()
        {
            if (Lifecycle.Init != _lifeCycle)
                throw new ApplicationException("Cannot start an already started AppRunner");

            _lifeCycle = Lifecycle.Running;
            
            Scheduler scheduler;

            // The app was started by Framework.Initialize.
            // A null is returned if no Scheduler is bound, and the loop below then throws.
            scheduler = ServiceLocator.Find<Scheduler>();

            // Update until end.
            while (Lifecycle.Running == _lifeCycle)
            {
                // Update the scheduler.
                scheduler.Update(0.033f);

                // Hands off. Sleep.
                Thread.Sleep(33);
            }

            DoShutdown();
            return _exitCode;
        }

        /// <summary>
        /// This runs on a separate thread. It marks the runner terminated; the Run thread then
        /// shuts down after the loop ends.
        /// </summary>
        void OnCancelKey(object sender, ConsoleCancelEventArgs args)
        {
            if (_lifeCycle != Lifecycle.Running)
                return;
                
            _lifeCycle = Lifecycle.Terminated;
            // Cancelling keeps the process alive so Run can return its exit code.
            args.Cancel = true;
        }

        void DoShutdown()
        {
            if (_lifeCycle == Lifecycle.Shutdown)
                return;
                
            _lifeCycle = Lifecycle.Shutdown;
            // Services are disposed before the app's OnShutdown, so OnShutdown cannot use them.
            ServiceLocator.Flush();
            _instance.OnShutdown();
        }

        public void Terminate(int exitCode)
        {
            _exitCode = exitCode;
            // The loop ends after the current tick and sleep finish, and Run then returns
            // exitCode.
            _lifeCycle = Lifecycle.Terminated;
        }
    }
}
