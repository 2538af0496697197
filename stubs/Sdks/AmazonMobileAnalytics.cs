// Stand-in for the AWS Mobile Analytics and Cognito SDK for Unity (Amazon.*): recorded events go nowhere outside the process.
namespace Amazon { }
namespace Amazon.Runtime { }
namespace Amazon.CognitoIdentity { }

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
    public class MobileAnalyticsManager
    {
        static MobileAnalyticsManager instance;

        public static MobileAnalyticsManager GetOrCreateInstance(string appId)
        {
            if (instance == null)
            {
                instance = new MobileAnalyticsManager();
            }
            return instance;
        }

        public void RecordEvent(CustomEvent customEvent)
        {
        }

        public class CustomEvent
        {
            public CustomEvent(string eventType)
            {
            }

            public void AddAttribute(string attributeName, string attributeValue)
            {
            }

            public void AddMetric(string metricName, double metricValue)
            {
            }
        }
    }
}
