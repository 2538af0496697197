/*
 * Wraps the car's engine, PvP engine, skid, hit and music sources, checking each for null before
 * use. IsEngineRunning records whether the engine should be heard, so Pause can resume it only in
 * that case.
 */
using UnityEngine;

/// <summary>
/// The car's sounds: engine (and the PvP intro engines), skidding, hits and the race music,
/// each on its own audio source when the prefab has one.
/// </summary>
public class VehicleSound : MonoBehaviour
{
    public AudioSource engine;
    public AudioSource pvpEngine;
    public AudioSource skid;
    public AudioSource hit;
    public AudioSource music;

    public float musicVolume = 1f;

    private bool isOpponent;

    public bool IsEngineRunning { get; private set; }
    public bool IsPaused { get; private set; }

    public void Init(bool isOpponent)
    {
        this.isOpponent = isOpponent;
        IsPaused = false;
        // Opponents start silent; only the player's car starts its engine here, at full volume.
        if (!isOpponent)
            StartEngine(false);
    }

    public void StartEngine(bool fadeIn)
    {
        IsEngineRunning = true;
        // The isPlaying check keeps a repeated call from restarting the engine clip.
        if (engine != null && !engine.isPlaying)
        {
            engine.volume = fadeIn ? 0f : 1f;
            engine.Play();
        }
    }

    public void StopEngine()
    {
        IsEngineRunning = false;
        if (engine != null)
            engine.Stop();
    }

    public void PlayPVPEngine(bool second)
    {
        if (pvpEngine != null)
        {
            pvpEngine.volume = 1f;
            pvpEngine.Play();
        }
    }

    public void FadeOutPVPEngine(bool second)
    {
        if (pvpEngine != null)
            pvpEngine.Stop();
    }

    public void CarHit(float strength)
    {
        if (hit != null)
        {
            // Strength is clamped, so 2.5 plays at volume 1 and a negative value at 0.
            hit.volume = Mathf.Clamp01(strength);
            hit.Play();
        }
    }

    public void Skidding(bool on)
    {
        if (skid == null)
            return;
        if (on && !skid.isPlaying) skid.Play();
        if (!on && skid.isPlaying) skid.Stop();
    }

    public void Pause(bool pause)
    {
        IsPaused = pause;
        if (engine != null)
        {
            // An engine stopped before the pause stays silent on unpause; skid is stopped rather
            // than paused, so it never resumes.
            if (pause) engine.Pause();
            else if (IsEngineRunning) engine.UnPause();
        }
        if (skid != null && pause) skid.Stop();
    }

    public void MuteMusic()
    {
        // With musicVolume 1 this ducks the music to 0.3; UnMuteMusic restores it to musicVolume.
        if (music != null) music.volume = musicVolume * 0.3f;
    }

    public void MuteMusicFull()
    {
        if (music != null) music.volume = 0f;
    }

    public void UnMuteMusic()
    {
        if (music != null) music.volume = musicVolume;
    }

    public void StopMusic()
    {
        if (music != null) music.Stop();
    }
}
