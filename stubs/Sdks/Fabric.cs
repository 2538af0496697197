// Stand-in for the Fabric Crashlytics and Answers Unity kits: crash reports and custom events go nowhere outside the process.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message)
        {
        }

        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
        }
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
        {
        }
    }
}
