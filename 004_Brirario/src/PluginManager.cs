using System;
using System.Collections.Generic;
using Brirario.IAP;
using UnityEngine;

/// <summary>
/// Holds the game's plugins: store, ads, social sign-in, analytics, device services and support.
/// Instance creates the object that starts them, hands push to PushNotificationHandler, starts the
/// local notifications (NotificationSender) and raises OnConnectionOpened when the device comes
/// back online.
/// </summary>
public class PluginManager : MonoBehaviour
{
    public static IAPManager iap = new IAPManager(new IAPAdapterGP());
    public static AdManager ads = new AdManager();
    public static SocialManager social = new SocialManager(new Dictionary<eSocialAdapter, ISocialAdapter> { { eSocialAdapter.Facebook, new SocialAdapterFacebook() } });
    public static AnalyticsManager analytics = new AnalyticsManager(new AnalyticsAdapterAmazon(), new AnalyticsAdapterFabric());
    public static CoreManager core = new CoreManager();
    public static SupportManager Support = new SupportManager();

    /// <summary>
    /// Adapters that start while offline add themselves here and start again once online.
    /// </summary>
    public static Action OnConnectionOpened;

    private static PluginManager _instance;
    private NetworkReachability lastReachability;

    public static PluginManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("PluginManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PluginManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        lastReachability = Application.internetReachability;

        analytics.Init();
        social.Init();

        if (PushNotificationHandler.instance == null)
        {
            new GameObject("PushNotificationHandler").AddComponent<PushNotificationHandler>();
        }
        PushNotificationHandler.instance.RetrieveDeviceToken();
        Brirario.Game.NotificationManaging.NotificationSender.Init();
    }

    void Update()
    {
        NetworkReachability reachability = Application.internetReachability;
        if (lastReachability == NetworkReachability.NotReachable && reachability != NetworkReachability.NotReachable && OnConnectionOpened != null)
        {
            OnConnectionOpened();
        }
        lastReachability = reachability;
    }

    /// <summary>
    /// The player has agreed to tracking: the analytics that wait for consent start now.
    /// </summary>
    public void OptIn()
    {
        analytics.Init();
    }

    /// <summary>
    /// The player has refused tracking: Fabric reads the refusal before each event, and the Amazon
    /// manager that consent started is dropped.
    /// </summary>
    public void OptOut()
    {
        if (AmazonAnalytics.instance != null)
        {
            Destroy(AmazonAnalytics.instance.gameObject);
        }
    }
}
