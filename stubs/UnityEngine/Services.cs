// Stands in for the Unity engine: Time, Debug, Application, PlayerPrefs, Screen, SystemInfo, JsonUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1f;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Both follow time here, while Unity restarts timeSinceLevelLoad at each scene load and
        /// moves fixedTime in fixedDeltaTime steps.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        public static float fixedTime { get { return time; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        /// <summary>
        /// No smoothing here, unlike Unity, which averages recent frame times.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; private set; }
        public static bool inFixedTimeStep { get; internal set; }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }

        internal static void Advance(float dt)
        {
            dt = Math.Max(0f, dt);
            frameCount++;
            // Real time advances by the step the host passes in, not by the wall clock as in
            // Unity.
            realtimeSinceStartup += dt;
            unscaledDeltaTime = Math.Min(dt, maximumDeltaTime);
            unscaledTime += unscaledDeltaTime;
            deltaTime = unscaledDeltaTime * scale;
            time += deltaTime;
        }
        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0; scale = 1f; fixedDeltaTime = 0.02f; maximumDeltaTime = 0.3333333f;
        }
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum StackTraceLogType { None = 0, ScriptOnly = 1, Full = 2 }

    public static class Debug
    {
        /// <summary>
        /// Always true here, where Unity reports whether the running build is a development build.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        static void Write(LogType type, object message, Object context)
        {
            var text = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.Out.WriteLine(text);
            else Console.Error.WriteLine(type + ": " + text);
            Application.Report(text, type);
        }
        public static void Log(object message) { Write(LogType.Log, message, null); }
        public static void Log(object message, Object context) { Write(LogType.Log, message, context); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, null); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null); }
        public static void LogError(object message) { Write(LogType.Error, message, null); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message, context); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception, null); }
        public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception, context); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null); }
        public static void Assert(bool condition, string message) { if (!condition) Write(LogType.Assert, message, null); }
        /// <summary>
        /// Break and the draw calls below do nothing here, where Unity pauses the editor and draws
        /// lines in the Scene view.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10,
        Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21,
        Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The stack trace argument is always empty here, unlike Unity, which passes the stack of
        /// the log call as its settings allow.
        /// </summary>
        internal static void Report(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }

        /// <summary>
        /// Fixed values here, where Unity reports the actual play mode and editor state.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Brirario";
        public static string companyName { get; set; } = "";
        public static string identifier { get; set; } = "com.brirario.game";
        public static string bundleIdentifier { get { return identifier; } }
        public static string unityVersion { get { return "2017.4.0f1"; } }
        public static string persistentDataPath { get { Directory.CreateDirectory(EngineHost.DataFolder); return EngineHost.DataFolder; } }
        public static string temporaryCachePath { get { var p = Path.Combine(EngineHost.DataFolder, "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(EngineHost.ResourcesFolder, "StreamingAssets"); } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
        public static int levelCount { get { return SceneManagement.SceneManager.sceneCountInBuildSettings; } }
        /// <summary>Set by Quit; the start ends its loop when it sees it.</summary>
        public static bool quitRequested { get; private set; }
        /// <summary>The last address given to OpenURL (nothing is opened, but the app goes to the background and, as
        /// when the player comes back from the page, to the foreground again: OnApplicationPause true, then false).</summary>
        public static string lastOpenedURL { get; private set; }

        internal static void ResetState() { quitRequested = false; lastOpenedURL = null; }
        public static void Quit() { quitRequested = true; EngineHost.SendToAll("OnApplicationQuit", null); }
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            EngineHost.Post(() => { EngineHost.SendToAll("OnApplicationPause", true); EngineHost.Post(() => EngineHost.SendToAll("OnApplicationPause", false)); });
        }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
        /// <summary>
        /// The setting above is ignored, and None is always returned.
        /// </summary>
        public static StackTraceLogType GetStackTraceLogType(LogType logType) { return StackTraceLogType.None; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> store;
        static string FilePath { get { return Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json"); } }

        static Dictionary<string, JsonElement> Store
        {
            get
            {
                if (store != null) return store;
                try { store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : null; }
                catch (Exception) { store = null; }
                return store ?? (store = new Dictionary<string, JsonElement>());
            }
        }
        internal static void Reload() { store = null; }
        /// <summary>
        /// Every change is written to disk at once, while Unity writes PlayerPrefs on Save or when
        /// the application quits.
        /// </summary>
        static void Put(string key, object value) { Store[key] = JsonSerializer.SerializeToElement(value); Save(); }

        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetFloat(string key, float value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        {
            JsonElement e; int i;
            return Store.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out i) ? i : defaultValue;
        }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        {
            JsonElement e;
            return Store.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue)
        {
            JsonElement e;
            return Store.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
        }
        public static bool HasKey(string key) { return Store.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
        public static void DeleteAll() { Store.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
        public static string deviceName { get; set; } = Environment.MachineName;
        /// <summary>
        /// A fixed value here, where Unity gives an identifier of the actual device.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = "brirario-device-0001";
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
        public static bool supportsShadows { get; set; } = true;
        public static bool supportsImageEffects { get; set; } = true;
        public static bool supportsRenderTextures { get; set; } = true;
        public static int systemMemorySize { get; set; } = 4096;
        public static int graphicsMemorySize { get; set; } = 1024;
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get; set; } = "None";
        /// <summary>
        /// Every format is reported as supported.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    public static class JsonUtility
    {
        // Like Unity's: public fields only (no properties).
        static JsonSerializerOptions Options(bool pretty)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(ti =>
            {
                if (ti.Kind != JsonTypeInfoKind.Object) return;
                for (int i = ti.Properties.Count - 1; i >= 0; i--) if (ti.Properties[i].AttributeProvider is PropertyInfo) ti.Properties.RemoveAt(i);
            });
            // IncludeFields covers public fields only, so a private field marked SerializeField is
            // left out, unlike Unity's JsonUtility, which writes it.
            return new JsonSerializerOptions { IncludeFields = true, WriteIndented = pretty, TypeInfoResolver = resolver };
        }
        static readonly JsonSerializerOptions opts = Options(false), pretty = Options(true);
        public static string ToJson(object obj) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), opts); }
        public static string ToJson(object obj, bool prettyPrint) { return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : opts); }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type) { return string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, opts); }
        public static void FromJsonOverwrite(string json, object target)
        {
            var src = FromJson(json, target.GetType());
            // Every public field is replaced by the freshly read object's value, so a field the
            // JSON does not name takes the value a newly constructed object has. Unity instead
            // keeps such fields as they were.
            foreach (var f in target.GetType().GetFields()) f.SetValue(target, f.GetValue(src));
        }
    }
}
