using System.Collections.Generic;
using UnityEngine;
using Fabric.Answers;

public class AnalyticsAdapterFabric : IAnalyticsAdapter
{
    private bool initied = false;

    public AnalyticsAdapterFabric() : base()
    {
    }

    public override void Init()
    {
        // Unlike the Amazon adapter, only value 2 blocks; any other value, including unset, allows
        // tracking.
        if (User.Me.GDPR_consent == 2) return;//user has disabled any analytics in GDPR notice
        // Removing before a possible re-add keeps exactly one pending retry handler.
        PluginManager.OnConnectionOpened -= Init;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PluginManager.OnConnectionOpened += Init;
            return;
        }

        initied = true;
    }

    public override void TrackEvent(eEvent e, bool timed = false)
    {
        // Consent is rechecked per event, since tracking here does not depend on Init having run.
        if (User.Me.GDPR_consent == 2) return;//user has disabled any analytics in GDPR notice
        Answers.LogCustom(e.ToString(), null);
    }

    public override void TrackEvent(eEvent e, Dictionary<string, object> par, bool timed = false)
    {
        if (User.Me.GDPR_consent == 2) return;//user has disabled any analytics in GDPR notice
        Answers.LogCustom(e.ToString(), par);
    }
}
