/*
 * Exposes two bundle IDs and sets an offer window from a given start time plus the inherited hour
 * duration.
 */
using System;

public class DBundleSpecialOffer : DBundleTimeLimited
{
    public int GreaterBundleID
    {
        get { return _greaterBundleID; }
    }
    public int SmallerBundleID
    {
        get { return _smallerBundleID; }
    }

    private int _greaterBundleID;
    private int _smallerBundleID;

    public void InitAvailability(DateTime startTime)
    {
        _startTime = startTime;
        // The duration is counted in hours, so a 09:00 start with 3 hours ends at 12:00.
        _endTime = _startTime.AddHours((double)_durationHour);
    }
}
