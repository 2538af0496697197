// The start: the host's part (settings, the scene table, the console as touchscreen), then the program's own AppRunner.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using DradeLio;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        /// <summary>
        /// Settings: --server URL (BRIRARIO_SERVER: the game server, http://127.0.0.1:5080 by default),
        /// --frames N (BRIRARIO_FRAMES; 0 runs until Ctrl+C), --data DIR (BRIRARIO_DATA:
        /// PlayerPrefs and persistentDataPath), --resources DIR (BRIRARIO_RESOURCES: what
        /// Resources.Load reads, holding the framework's config "brirario").
        /// </summary>
        public static int Main(string[] args)
        {
            // ServerCommunication reads the address from the environment when it is first used.
            Environment.SetEnvironmentVariable("BRIRARIO_SERVER", Setting(args, "--server", "BRIRARIO_SERVER", "http://127.0.0.1:5080"));
            int frames = int.Parse(Setting(args, "--frames", "BRIRARIO_FRAMES", "0"));
            EngineHost.DataFolder = Setting(args, "--data", "BRIRARIO_DATA", Path.Combine(AppContext.BaseDirectory, "data"));
            EngineHost.ResourcesFolder = Setting(args, "--resources", "BRIRARIO_RESOURCES", Path.Combine(AppContext.BaseDirectory, "Resources"));
            Directory.CreateDirectory(EngineHost.DataFolder);
            Console.WriteLine("start: server " + Environment.GetEnvironmentVariable("BRIRARIO_SERVER") + ", data " + EngineHost.DataFolder +
                ", resources " + EngineHost.ResourcesFolder + ", frame limit " + (frames > 0 ? frames.ToString() : "none"));

            Scenes.Register();

            using (var runner = new AppRunner<GCZAppContext>("brirario"))
            {
                var frame = new FrameStep(runner, frames);
                ServiceLocator.Find<Scheduler>().Schedule(frame);
                // The touchscreen's stand-in: each line typed names the object to tap, by its path
                // ("GUI_2D/GUI_AgeVerification/btn_ok"), or is text for the on-screen keyboard
                // ("text Some Name"). At the end of input nothing more is read.
                new Thread(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null)
                        frame.Tap(line);
                }) { IsBackground = true }.Start();
                Console.WriteLine("start: framework started, running; type an object's path to tap it");
                int exitCode = runner.Run();
                // The player leaves as on the device: the game goes to the background (it sends
                // what it keeps for the server), a second for the replies, then it quits.
                EngineHost.SendToAll("OnApplicationPause", true);
                for (int i = 0; i < 30; i++)
                {
                    EngineHost.Step(0.033f);
                    Thread.Sleep(33);
                }
                Application.Quit();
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
    /// Each Scheduler tick makes a waiting tap, steps the engine one frame and says which screen
    /// is on top when that changes; at the frame limit the runner ends with 0.
    /// </summary>
    public class FrameStep : IUpdatable
    {
        readonly AppRunner<GCZAppContext> _runner;
        readonly int _limit;
        readonly List<KeyValuePair<string, int>> _taps = new List<KeyValuePair<string, int>>();
        readonly Dictionary<string, int> _shownSince = new Dictionary<string, int>();
        GUI_Base _top;
        int _shownAt;

        public int Count { get; private set; }

        /// <summary>The path of the screen on top ("GUI_2D/GUI_MainMenu"), or null.</summary>
        public string Screen { get; private set; }

        public FrameStep(AppRunner<GCZAppContext> runner, int limit)
        {
            _runner = runner;
            _limit = limit;
        }

        /// <summary>Queues a tap on the object at this path ("GUI_2D/GUI_AgeVerification/btn_ok"; "row#2" is the second
        /// child named row), or text to type ("text Some Name").</summary>
        public void Tap(string path)
        {
            lock (_taps)
                if (path.Trim().Length > 0)
                    _taps.Add(new KeyValuePair<string, int>(path.Trim(), Count));
        }

        public void Update(float dt)
        {
            // A tap waits, as a finger does, until its object is shown on the screen that has
            // taken input for half a second; the first queued tap that can be made is made.
            GUI_Base top = GUI_2D.Instance != null ? GUI_2D.Instance.GetActualGUI() : null;
            bool ready = top == null || top.inputEnabled;
            if (top != _top || !ready)
                _shownAt = Count;
            _top = top;
            if (ready && Count - _shownAt >= 15)
                TapFirstShown(top);
            EngineHost.Step(dt);
            top = GUI_2D.Instance != null ? GUI_2D.Instance.GetActualGUI() : null;
            string screen = top != null ? PathOf(top.transform) : null;
            if (screen != Screen)
            {
                Screen = screen;
                Console.WriteLine("start: frame " + Count + ", screen " + (screen ?? "none"));
            }
            if (++Count == _limit)
                _runner.Terminate(0);
        }

        void TapFirstShown(GUI_Base top)
        {
            lock (_taps)
                for (int i = 0; i < _taps.Count; i++)
                {
                    string path = _taps[i].Key;
                    // Text is typed into the keyboard the game opened, and closes it as done.
                    TouchScreenKeyboard keyboard = TouchScreenKeyboard.current;
                    if (path.StartsWith("text ") && keyboard != null && keyboard.active)
                    {
                        _taps.RemoveAt(i);
                        Console.WriteLine("start: frame " + Count + ", " + path);
                        keyboard.text = path.Substring(5);
                        keyboard.done = true;
                        keyboard.active = false;
                        _shownAt = Count;
                        return;
                    }
                    GameObject target = path.StartsWith("text ") ? null : GameObject.Find(path);
                    // An object on none of the GUI's screens (the run's battle screen) has no screen that takes input:
                    // the finger waits until it has been shown for half a second. So does a notice shown over the screens.
                    bool notice = target != null && target.GetComponentInParent<GUI_NotificationItem>() != null;
                    if (target == null || target.GetComponentInParent<GUI_Base>() != null && !notice)
                        _shownSince.Remove(path);
                    else if (!_shownSince.ContainsKey(path))
                        _shownSince[path] = Count;
                    if (_shownSince.ContainsKey(path) && Count - _shownSince[path] < 15)
                        continue;
                    // Under a tutorial's highlight the objects it brings in front of it are shown too, and a notice lies
                    // over whatever screen is below it. A tab page's object waits, as the screen's do, until the page takes input.
                    GUI_TabPage page = target != null ? target.GetComponentInParent<GUI_TabPage>() : null;
                    if (target != null && (page == null || page.inputEnabled) && (top == null || target.GetComponentInParent<GUI_Base>() == null || target.transform.IsChildOf(top.transform)
                        || top is GUI_MenuHighlight && target.GetComponentInParent<GUI_HighlightObject>() != null || notice))
                    {
                        _taps.RemoveAt(i);
                        _shownSince.Remove(path);
                        Console.WriteLine("start: frame " + Count + ", tap " + path);
                        EngineHost.Tap(path);
                        // The finger waits as long again before the next tap.
                        _shownAt = Count;
                        return;
                    }
                    if (Count - _taps[i].Value == 300)
                        Console.WriteLine("start: frame " + Count + ", nothing to tap at " + path + " yet");
                }
        }

        static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }
    }
}
