using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Timer categories and the gold price of finishing a timer early.</summary>
public static class TimerManager
{
    /// <summary>The timer types that share a category: the three forge slots are one.</summary>
    public static readonly Dictionary<eTimerType, List<eTimerType>> timerCategories = BuildCategories();

    private static Dictionary<eTimerType, List<eTimerType>> BuildCategories()
    {
        Dictionary<eTimerType, List<eTimerType>> categories = new Dictionary<eTimerType, List<eTimerType>>();
        List<eTimerType> forges = new List<eTimerType> { eTimerType.forge, eTimerType.forge2, eTimerType.forge3 };
        foreach (eTimerType type in Enum.GetValues(typeof(eTimerType)))
            categories[type] = forges.Contains(type) ? forges : new List<eTimerType> { type };
        return categories;
    }

    /// <summary>
    /// One gold for each started minute still to run, times the timer type's multiplier; a timer
    /// that has run out costs nothing. maxTime is the timer's full length.
    /// </summary>
    public static int GetEarlyGoldByTime(double remainingSeconds, float maxTime, float multiplier)
    {
        if (remainingSeconds <= 0)
            return 0;
        double seconds = Math.Min(remainingSeconds, Math.Max(maxTime, 0f));
        if (seconds <= 0)
            seconds = remainingSeconds;
        return Mathf.Max(1, Mathf.CeilToInt((float)(Math.Ceiling(seconds / 60.0) * multiplier))); // chosen: 1 gold a minute, at least 1
    }
}
