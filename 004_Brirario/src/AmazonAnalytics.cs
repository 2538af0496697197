using Amazon.MobileAnalytics.MobileAnalyticsManager;
using UnityEngine;

/// <summary>
/// Holds the Amazon Mobile Analytics manager for AnalyticsAdapterAmazon, which creates this object
/// once the player has agreed to tracking.
/// </summary>
public class AmazonAnalytics : MonoBehaviour
{
    public static AmazonAnalytics instance;

    private MobileAnalyticsManager manager;

    void Awake()
    {
        instance = this;
        manager = MobileAnalyticsManager.GetOrCreateInstance(Application.identifier);
    }

    public MobileAnalyticsManager GetManager()
    {
        return manager;
    }
}
