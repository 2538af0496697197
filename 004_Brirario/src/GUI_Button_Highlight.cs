/*
 * Pulses a button's scale around the size it had when Play was called, and shows goHighlight
 * meanwhile. Stop ends the pulse and restores both. GUI_Base calls Play once a screen is shown and
 * Stop when it hides.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Pulses a button to point the player at it (recommended upgrades, tutorials).
/// </summary>
public class GUI_Button_Highlight : MonoBehaviour
{
	public GameObject goHighlight;

	Coroutine pulse;
	Vector3 scale;

	public void Play()
	{
		// A second Play while pulsing would capture the scaled size as the base, so it returns
		// early.
		if (pulse != null) return;
		if (goHighlight != null) goHighlight.SetActive(true);
		scale = transform.localScale;
		pulse = StartCoroutine(Pulse());
	}

	public void Stop()
	{
		if (pulse == null) return;
		StopCoroutine(pulse);
		pulse = null;
		transform.localScale = scale;
		if (goHighlight != null) goHighlight.SetActive(false);
	}

	IEnumerator Pulse()
	{
		float t = 0;
		while (true)
		{
			t += Time.deltaTime;
			// Swings up to 8% once per second: at t = 0.25 the scale is 1.08 times the base.
			transform.localScale = scale * (1f + 0.08f * Mathf.Sin(t * Mathf.PI * 2f));
			yield return null;
		}
	}
}
