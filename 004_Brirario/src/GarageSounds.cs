using UnityEngine;

/// <summary>
/// The garage's ambient sounds, muted while a popup plays its own.
/// </summary>
public class GarageSounds : MonoBehaviour
{
	public static GarageSounds instance;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	public void Mute_Sounds(bool mute)
	{
		foreach (AudioSource source in GetComponentsInChildren<AudioSource>(true))
		{
			source.mute = mute;
		}
	}
}
