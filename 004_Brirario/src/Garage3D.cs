/*
 * Holds the garage's 3D model, effects and sound objects, with a static reference set in Awake.
 * Enable3D toggles the model and effects together, and is3DEnabled reads back the model's state.
 * Muting deactivates the sound object, and MuteMusic fades out the menu music.
 */
using System.Collections;
using UnityEngine;

public class Garage3D : MonoBehaviour
{
    public GameObject go_model;
    public GameObject go_effects;
    public GameObject go_sounds;

    public static Garage3D instance = null;

    private float sSoundVolume;
    private AudioSource menuMusic;
    private float oSoundVolume = 1f;

    private void Awake() { instance = this; }

    public bool is3DEnabled() { return go_model.activeSelf; }

    public void Enable3D(bool enable)
    {
        go_model.SetActive(enable);
        go_effects.SetActive(enable);
    }

    public void Mute_Sounds(bool mute)
    {
        if (go_sounds != null)
            go_sounds.SetActive(!mute);
    }

    /// <summary>
    /// Fades from the current volume to 0 in 11 steps (i from 0 to 10), waiting 0.1 s after each,
    /// about 1.1 s in total. Does nothing when no music source is set.
    /// </summary>
    public IEnumerator MuteMusic()
    {
        if (menuMusic != null)
        {
            oSoundVolume = menuMusic.volume;
            sSoundVolume = 0;

            for (int i = 0; i <= 10; i++)
            {
                if (menuMusic != null)
                {
                    menuMusic.volume = Mathf.Lerp(oSoundVolume, sSoundVolume, (i / 10f));
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }
}
