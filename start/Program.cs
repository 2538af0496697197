// The start: the host's part (settings, the scene table), then the program's own AppRunner.
using System;
using System.IO;
using DradeLio;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        /// <summary>
        /// Settings: --frames N (BRIRARIO_FRAMES; 0 runs until Ctrl+C), --data DIR (BRIRARIO_DATA:
        /// PlayerPrefs and persistentDataPath), --resources DIR (BRIRARIO_RESOURCES: what
        /// Resources.Load reads, holding the framework's config "brirario").
        /// </summary>
        public static int Main(string[] args)
        {
            int frames = int.Parse(Setting(args, "--frames", "BRIRARIO_FRAMES", "0"));
            EngineHost.DataFolder = Setting(args, "--data", "BRIRARIO_DATA", Path.Combine(AppContext.BaseDirectory, "data"));
            EngineHost.ResourcesFolder = Setting(args, "--resources", "BRIRARIO_RESOURCES", Path.Combine(AppContext.BaseDirectory, "Resources"));
            Directory.CreateDirectory(EngineHost.DataFolder);
            Console.WriteLine("start: data " + EngineHost.DataFolder + ", resources " + EngineHost.ResourcesFolder +
                ", frame limit " + (frames > 0 ? frames.ToString() : "none"));

            Scenes.Register();

            using (var runner = new AppRunner<GCZAppContext>("brirario"))
            {
                var frame = new FrameStep(runner, frames);
                ServiceLocator.Find<Scheduler>().Schedule(frame);
                Console.WriteLine("start: framework started, running");
                int exitCode = runner.Run();
                // The Scheduler holds its updatables weakly.
                GC.KeepAlive(frame);
                Console.WriteLine("start: stopped after " + frame.Count + " frames, exit code " + exitCode);
                return exitCode;
            }
        }

        static string Setting(string[] args, string flag, string variable, string fallback)
        {
            int i = Array.IndexOf(args, flag);
            if (i >= 0 && i + 1 < args.Length)
                return args[i + 1];
            return Environment.GetEnvironmentVariable(variable) ?? fallback;
        }
    }

    /// <summary>
    /// Each Scheduler tick steps the engine one frame; at the frame limit the runner ends with 0.
    /// </summary>
    class FrameStep : IUpdatable
    {
        readonly AppRunner<GCZAppContext> _runner;
        readonly int _limit;

        public int Count { get; private set; }

        public FrameStep(AppRunner<GCZAppContext> runner, int limit)
        {
            _runner = runner;
            _limit = limit;
        }

        public void Update(float dt)
        {
            EngineHost.Step(dt);
            if (++Count == _limit)
                _runner.Terminate(0);
        }
    }

    /// <summary>
    /// The scene table, as Unity's build settings had it: index, name and the builder that makes
    /// the scene's root objects.
    /// </summary>
    static class Scenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene(0, "Splash", Build);
            EngineHost.RegisterScene(1, "Garage", Build);
            EngineHost.RegisterScene(2, "Endless", Build);
            EngineHost.RegisterScene(3, "Intro", Build);
        }

        /// <summary>
        /// Seam: per scene, create its root objects here (notes/jobs.md 1.5: Splash gets a Main
        /// Camera and a Splash with its splashImage, ...) once the game's classes for it are in
        /// the build; until then the scenes are empty.
        /// </summary>
        static void Build(string scene)
        {
            Console.WriteLine("start: scene " + scene + " loaded");
        }
    }
}
