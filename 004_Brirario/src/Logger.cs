using UnityEngine;

/// <summary>The game's log: hands on to the engine's log.</summary>
public static class Logger
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
