/*
 * Writes a config file into a temporary folder and points EngineHost at it while AppRunner is
 * constructed. It then checks that the App, the configured services and logging came up. Run must
 * loop the Scheduler until a scheduled updatable calls Terminate. The counters on App and
 * LoadedService are static, so the asserted values hold only for the framework's first start in
 * the process.
 */
using System;
using System.IO;
using Brirario.Developer;
using Brirario.Json;
using DradeLio;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Framework
{
    // Start the framework from its config and run the loop until terminated, in the order
    // the start does them: the framework starts once per process.
    public class RunnerTests
    {
        public class App : IAppContext
        {
            public static int Started, Stopped;
            public void OnStartup() { Started++; }
            public void OnShutdown() { Stopped++; }
        }

        public class LoadedService : IService
        {
            public static int Made;
            public void Initialize() { Made++; }
        }

        class Stopper : IUpdatable
        {
            public AppRunner<App> Runner;
            public int Ticks;
            /// <summary>
            /// On the third tick this calls Terminate with 7, which becomes Run's return value.
            /// </summary>
            public void Update(float dt) { if (++Ticks == 3) Runner.Terminate(7); }
        }

        /// <summary>
        /// The + names a nested type. No.Such.Service matches no type, so the start must log it and
        /// go on.
        /// </summary>
        const string Config =
            "{\"logging\":{\"appenders\":{\"mem\":{\"output\":\"Brirario.Tests.Framework.MemoryOutput, Brirario.Tests\"}}," +
            "\"loggers\":{\"root\":{\"level\":\"Info\",\"appenders\":[\"mem\"]}}}," +
            "\"services\":{\"load\":{\"Brirario.Tests.Framework.RunnerTests+LoadedService, Brirario.Tests\":{\"bind\":\"immediate\"}," +
            "\"No.Such.Service\":{}}}}";

        [Fact]
        public void StartsFromConfigThenRunsUntilTerminated()
        {
            // The process id gives each process its own folder.
            var folder = Path.Combine(Path.GetTempPath(), "brirario-fw-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "fwtest.json"), Config);
            var resources = EngineHost.ResourcesFolder;
            EngineHost.ResourcesFolder = folder;
            MemoryOutput.Lines.Clear();
            ServiceLocator.Flush();

            var runner = new AppRunner<App>("fwtest");
            // The folder is restored right after construction, so the runner has read fwtest.json
            // by then.
            EngineHost.ResourcesFolder = resources;
            // Started is still 1 after this call, so the App is started only once.
            DradeLio.Framework.Initialize(new App(), JObject.Empty);

            Assert.True(DradeLio.Framework.IsInitialized);
            Assert.Equal(1, App.Started);
            Assert.Equal(1, LoadedService.Made);
            Assert.True(ServiceLocator.HasContract<Scheduler>());
            Assert.True(ServiceLocator.HasContract<DevTool>());
            Assert.Contains("Could not create service from type name No.Such.Service", MemoryOutput.Lines);

            var stopper = new Stopper { Runner = runner };
            ServiceLocator.Find<Scheduler>().Schedule(stopper);
            Assert.Equal(7, runner.Run());
            Assert.Equal(3, stopper.Ticks);
            Assert.Equal(1, App.Stopped);
            // Run unbinds the services when it exits.
            Assert.False(ServiceLocator.HasContract<Scheduler>());
            // A runner can run only once.
            Assert.Throws<ApplicationException>(() => runner.Run());
        }
    }
}
