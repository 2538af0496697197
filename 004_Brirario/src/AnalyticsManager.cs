/*
 * Forwards each call to every adapter given at construction, in the order the adapters were
 * passed. The list of adapters is the manager's only state.
 */
using System.Collections.Generic;

/// <summary>
/// The game's side of analytics: PluginManager.analytics. Every event goes to each adapter.
/// </summary>
public class AnalyticsManager
{
    private List<IAnalyticsAdapter> adapters;

    /// <summary>
    /// Copies the params array into a list; with no adapters passed, every call does nothing.
    /// </summary>
    public AnalyticsManager(params IAnalyticsAdapter[] adapters)
    {
        this.adapters = new List<IAnalyticsAdapter>(adapters);
    }

    public void Init()
    {
        foreach (IAnalyticsAdapter adapter in adapters)
        {
            adapter.Init();
        }
    }

    /// <summary>
    /// The timed flag is passed through unchanged to each adapter.
    /// </summary>
    public void TrackEvent(eEvent e, bool timed = false)
    {
        foreach (IAnalyticsAdapter adapter in adapters)
        {
            adapter.TrackEvent(e, timed);
        }
    }

    public void TrackEvent(eEvent e, Dictionary<string, object> par, bool timed = false)
    {
        foreach (IAnalyticsAdapter adapter in adapters)
        {
            adapter.TrackEvent(e, par, timed);
        }
    }

    public void TrackEvent(eEvent e, Dictionary<string, string> attributes, Dictionary<string, float> metrics)
    {
        foreach (IAnalyticsAdapter adapter in adapters)
        {
            adapter.TrackEvent(e, attributes, metrics);
        }
    }
}
