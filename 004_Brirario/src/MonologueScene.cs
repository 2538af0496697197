/*
 * Runs a monologue view as a coroutine. Showing hands the audio listener from the main camera to
 * the GUI_2D object, hides the main camera and runs Init on each matching type. Hiding waits the
 * same delay, then turns those objects off and gives the listener back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MonologueScene : MonoBehaviour
{
	public MonologueType[] types;
	public ZZPostEffect posteffect;

	public IEnumerator Show(bool show, MonologueType.MType type = MonologueType.MType.EmptySpaceCharacter)
	{
		if (show)
		{
			// DestroyImmediate removes the listener at once, so two listeners never exist
			// together.
			DestroyImmediate(CGame.Instance.MainCamera.GetComponent<AudioListener>());
			CGame.Instance.MainCamera.gameObject.SetActive(false);
			GUI_2D.Instance.gameObject.AddComponent<AudioListener>();
			foreach (var item in types)
			{
				if (item.type == type)
				{
					item.Init();
				}
			}
		}

		Color starterColor = show ? new Color(0, 0, 0) : new Color(1, 1, 1);
		Color endColor = show ? new Color(1, 1, 1) : new Color(0, 0, 0);

		float t = 0f;
		// Time.deltaTime adds up to about one second of frames.
		while (t < 1f)
		{
			t += Time.deltaTime * 1f;
			yield return 0;
		}

		if (!show)
		{
			foreach (var item in types)
			{
				if (item.type == type)
				{
					// The objects that Init turned on are turned off again.
					foreach (var obj in item.objects)
					{
						if (obj != null)
							obj.SetActive(false);
					}
				}
			}
			DestroyImmediate(GUI_2D.Instance.GetComponent<AudioListener>());
			CGame.Instance.MainCamera.gameObject.SetActive(true);
			CGame.Instance.MainCamera.gameObject.AddComponent<AudioListener>();
		}
	}
}
