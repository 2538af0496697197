/*
 * Static entry point that starts the app once: it loads a JSON config from Resources or takes one
 * directly, records the product name, debug flag and start time, starts logging and the service
 * locator from config sections, and calls the app context's OnStartup last. A persistent hidden
 * GameObject ties shutdown to Unity object lifetime, so when it is destroyed the context's
 * OnShutdown runs and then logging stops. Initialize calls after the first are ignored, so the
 * first call fixes the context and the config.
 */
using System;
using UnityEngine;
using Brirario.Utils;
using Brirario.Json;
using Brirario.Logging;

namespace DradeLio
{
    public static class Framework
    {
        /// <summary>
        /// Becomes true only after Initialize, even when a null context was passed, because it
        /// tracks the first Initialize call rather than the context.
        /// </summary>
        public static bool IsInitialized
        {
            get { return _initialized; }
        }

        /// <summary>
        /// Null until Initialize, and JObject.Empty when no config was supplied.
        /// </summary>
        public static JObject Config
        {
            get;

            private set;
        }

        /// <summary>
        /// Initialize overwrites any earlier value with Debug.isDebugBuild, so a forced mode must
        /// be set after it.
        /// </summary>
        public static bool IsDebugBuild
        {
            get { return _isDebug; }

            set { _isDebug = value; }
        }

        public static string ProductName
        {
            get { return _productName; }
        }

        public static float TimeSinceStartup
        {
            // Measured from the first Initialize, so it counts from zero only after startup.
            get { return (float)(DateTime.UtcNow - _startTime).TotalSeconds; }
        }

        /// <summary>
        /// Loads the config text asset and passes the parsed result to the other overload. A
        /// missing asset leaves the text empty, and whatever the parser returns for it still goes
        /// through that overload's null check.
        /// </summary>
        public static void Initialize(IAppContext context, string configFilename)
        {
            if (IsInitialized)
            {
                return;
            }

            // A null or empty name falls back to the default resource name (no extension, as
            // Resources.Load expects).
            if (string.IsNullOrEmpty(configFilename))
            {
                configFilename = "brirario";
            }

            string json = string.Empty;
            TextAsset asset = Resources.Load<TextAsset>(configFilename);
            if (null != asset)
            {
                json = asset.text;
            }
            
            JObject config = JsonParser.ParseObject(json);

            Initialize(context, config);
        }

        public static void Initialize(IAppContext context, JObject config)
        {
            if (IsInitialized)
            {
                return;
            }

            // Set before any callbacks, so a nested Initialize from OnStartup or from a service
            // returns early instead of running startup twice.
            _initialized = true;
            _startTime = DateTime.UtcNow;
            _context = context;

            if (null == config)
            {
                Debug.LogWarning("No config given, using default");
                config = JObject.Empty;
            }

            Config = config;
            // Known before services bind, so debug-only services and appenders see it.
            _productName = Application.productName;
            _isDebug = Debug.isDebugBuild;

            // Logging starts before the locator and before OnStartup, and it stops last in
            // OnReferenceDestroyed.
            LogSystem.Initialize(config["logging"].AsObject());
            ServiceLocator.Initialize(config["services"].AsObject());

            IService service = context as IService;
            if (null != service)
            {
                ServiceLocator.Bind(service);
            }

            // Its destruction signals shutdown, and DontDestroyOnLoad keeps scene loads from
            // triggering it.
            _reference = new GameObject("Framework Reference");
            
            _reference.AddComponent<NotifyDestroy>().Callback += OnReferenceDestroyed;

            GameObject.DontDestroyOnLoad(_reference);

            if (null != _context)
            {
                _context.OnStartup();
            }
        }

        /// <summary>
        /// The context shuts down before logging stops, so the context can still log while it shuts
        /// down.
        /// </summary>
        static void OnReferenceDestroyed()
        {
            if (null != _context)
            {
                _context.OnShutdown();
            }

            LogSystem.Shutdown();
        }

        static IAppContext _context;
        static bool _initialized = false;
        static bool _isDebug = false;
        static DateTime _startTime;
        static string _productName;
        static GameObject _reference;

        /// <summary>
        /// Turns Unity's OnDestroy message into a plain delegate call, made only when a delegate is
        /// attached.
        /// </summary>
        class NotifyDestroy : MonoBehaviour
        {
            public delegate void OnDestroyFunc();

            public OnDestroyFunc Callback;

            void OnDestroy()
            {
                if (null != Callback)
                {
                    Callback();
                }
            }
        }
    }
}
