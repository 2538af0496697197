using System.Collections.Generic;

/// <summary>
/// Base of the analytics adapters that AnalyticsManager sends every event to. Each adapter
/// overrides the forms of TrackEvent its service takes; the others send nothing.
/// </summary>
public abstract class IAnalyticsAdapter
{
    public virtual void Init()
    {
    }

    public virtual void TrackEvent(eEvent e, bool timed = false)
    {
    }

    public virtual void TrackEvent(eEvent e, Dictionary<string, object> par, bool timed = false)
    {
    }

    public virtual void TrackEvent(eEvent e, Dictionary<string, string> attributes, Dictionary<string, float> metrics)
    {
    }
}
