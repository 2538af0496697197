using Brirario.Json;
using Brirario.Logging;
using System;

namespace DradeLio
{
    public static class Framework
    {
        static IAppContext _context;
        static bool _initialized;

        public static bool IsInitialized { get { return _initialized; } }

        /// <summary>
        /// Get whether this is a debug build or not.
        /// </summary>
        public static bool IsDebugBuild
        {
            get
            {
#if DEBUG
                return true;
#else
                return false;
#endif
            }
        }

        /// <summary>
        /// Initialize the framework core.
        /// </summary>
        public static void Initialize(IAppContext context, string configFilename)
        {
            if (IsInitialized) return;

            if (String.IsNullOrEmpty(configFilename))
                configFilename = "brirario.json";
            
            string json = String.Empty;
            try
            {
                json = System.IO.File.ReadAllText(configFilename);
            }
            catch
            {
                json = "{}";
            }

            var obj = JsonParser.ParseObject(json);
            Initialize(context, obj);
        }

        /// <summary>
        /// Initialize the framework core.
        /// </summary>
        public static void Initialize(IAppContext context, JObject config)
        {
            if (IsInitialized) return;
            _initialized = true;
            _context = context;
            
            if (config == null)
            {
                Console.WriteLine("No config given, using default");
                config = JObject.Empty;
            }

            LogSystem.Initialize(config["logging"].AsObject());
            ServiceLocator.Initialize(config["services"].AsObject());

            // Bind the core context.
            if (context is IService)
                ServiceLocator.Bind<IService>(context as IService);
        }
    }
}
