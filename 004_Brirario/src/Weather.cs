using UnityEngine;

/// <summary>
/// Per-run weather: whether the night look is on (night levels or a night road). Reset clears it
/// between scenes and runs; GameLogic sets it from the game mode at the start of a run.
/// </summary>
public class Weather : MonoBehaviour
{
    private static Weather instance;
    public static Weather Instance
    {
        get
        {
            // The scene that held the weather object is not present; the first use makes one
            // that lives across scenes.
            if (instance == null)
            {
                GameObject go = new GameObject("Weather");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Weather>();
            }
            return instance;
        }
    }

    public bool NeedNightEffects { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void Init(GameMode gameMode)
    {
        NeedNightEffects = gameMode != null && gameMode.IsNight;
    }

    public void Reset()
    {
        NeedNightEffects = false;
    }

    public void DeInit()
    {
        NeedNightEffects = false;
    }
}
