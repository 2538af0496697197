using UnityEngine;

/// <summary>
/// The game's logging calls, written to the engine log.
/// </summary>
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
