using UnityEngine;

/// <summary>
/// The device's graphics quality. The first start chooses it (QualitySetting's automatic choice)
/// and keeps the result in the player's prefs as the player's quality; every start applies the
/// player's quality.
/// </summary>
public static class Benchmark
{
    public const string PREFS_KEY = "BenchmarkQuality";
    public const int LOW_MEMORY_MB = 2048; // chosen: low-memory line

    /// <summary>Applies the kept quality; true once a result is kept.</summary>
    public static bool LoadSettings()
    {
        if (!PlayerPrefs.HasKey(PREFS_KEY))
        {
            eQuality quality = QualitySetting.GetAutomaticQuality(null);
            PlayerPrefs.SetInt(PREFS_KEY, (int)quality);
            User.Quality = quality;
            CGame.needToSaveUserData = true;
        }
        QualitySetting.Set(User.Quality);
        return true;
    }

    public static bool IsLowMemory()
    {
        return SystemInfo.systemMemorySize < LOW_MEMORY_MB;
    }
}
