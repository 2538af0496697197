using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coroutine tweens of the GUI objects, run one step per frame. The speed arguments are in
/// animations per second (5 means 0.2 s), on unscaled time: the pause and tutorial screens animate
/// while the run is stopped.
/// </summary>
public static class GUIAnimation
{
	const float SHOW_SPEED = 4f;
	const float HIDE_SPEED = 5f;
	const float DISTANCE_Y = 800f;
	const float DISTANCE_X = 1200f;

	/// <summary>
	/// Where each animated object rests when shown; taken by PrepareAnimation.
	/// </summary>
	static readonly Dictionary<GameObject, Vector3> restPositions = new Dictionary<GameObject, Vector3>();

	static Vector3 RestPosition(GameObject go)
	{
		Vector3 pos;
		if (!restPositions.TryGetValue(go, out pos))
		{
			pos = go.transform.localPosition;
			restPositions[go] = pos;
		}
		return pos;
	}

	/// <summary>
	/// Keeps the object's position as its rest position and hides it until the show animation.
	/// </summary>
	public static void PrepareAnimation(GameObject go)
	{
		if (go == null) return;
		go.transform.localPosition = RestPosition(go) + Vector3.up * DISTANCE_Y;
	}

	public static IEnumerator PlayShowAnim_TOP(GameObject go)
	{
		yield return Show(go, Vector3.up * DISTANCE_Y);
	}

	public static IEnumerator PlayShowAnim_BOTTOM(GameObject go)
	{
		yield return Show(go, Vector3.down * DISTANCE_Y);
	}

	public static IEnumerator PlayShowAnim_LEFT(GameObject go)
	{
		yield return Show(go, Vector3.left * DISTANCE_X);
	}

	public static IEnumerator PlayShowAnim_RIGHT(GameObject go)
	{
		yield return Show(go, Vector3.right * DISTANCE_X);
	}

	public static IEnumerator PlayHideAnim_TOP(GameObject go)
	{
		yield return Hide(go, Vector3.up * DISTANCE_Y);
	}

	public static IEnumerator PlayHideAnim_BOTTOM(GameObject go)
	{
		yield return Hide(go, Vector3.down * DISTANCE_Y);
	}

	public static IEnumerator PlayHideAnim_LEFT(GameObject go)
	{
		yield return Hide(go, Vector3.left * DISTANCE_X);
	}

	public static IEnumerator PlayHideAnim_RIGHT(GameObject go)
	{
		yield return Hide(go, Vector3.right * DISTANCE_X);
	}

	static IEnumerator Show(GameObject go, Vector3 offset)
	{
		if (go == null) yield break;
		Vector3 rest = RestPosition(go);
		yield return Move(go, rest + offset, rest, SHOW_SPEED, Space.Self, true);
	}

	static IEnumerator Hide(GameObject go, Vector3 offset)
	{
		if (go == null) yield break;
		Vector3 rest = RestPosition(go);
		yield return Move(go, rest, rest + offset, HIDE_SPEED, Space.Self, false);
		if (go != null)
		{
			go.transform.localPosition = rest;
		}
		restPositions.Remove(go);
	}

	static IEnumerator Move(GameObject go, Vector3 from, Vector3 to, float speed, Space space, bool easeOut)
	{
		float t = 0;
		while (t < 1f)
		{
			if (go == null) yield break;
			t = Mathf.Clamp01(t + Time.unscaledDeltaTime * speed);
			float k = easeOut ? 1f - (1f - t) * (1f - t) : t * t;
			Vector3 pos = Vector3.Lerp(from, to, k);
			if (space == Space.World) go.transform.position = pos; else go.transform.localPosition = pos;
			yield return null;
		}
	}

	public static IEnumerator PlayAnim(GameObject go, Vector3 from, Vector3 to, float speed, Space space = Space.Self)
	{
		yield return Move(go, from, to, speed, space, true);
	}

	public static IEnumerator PlayScale(GameObject go, Vector3 from, Vector3 to, float speed)
	{
		float t = 0;
		while (t < 1f)
		{
			if (go == null) yield break;
			t = Mathf.Clamp01(t + Time.unscaledDeltaTime * speed);
			go.transform.localScale = Vector3.Lerp(from, to, t);
			yield return null;
		}
	}

	/// <summary>
	/// Shakes the object around its position by up to strength units, fading out.
	/// </summary>
	public static IEnumerator PlayShake(GameObject go, float strength, float speed)
	{
		if (go == null) yield break;
		Vector3 start = go.transform.localPosition;
		float t = 0;
		while (t < 1f)
		{
			if (go == null) yield break;
			t = Mathf.Clamp01(t + Time.unscaledDeltaTime * speed);
			float s = strength * (1f - t);
			go.transform.localPosition = start + new Vector3(Random.Range(-s, s), Random.Range(-s, s), 0);
			yield return null;
		}
		if (go != null) go.transform.localPosition = start;
	}

	/// <summary>
	/// Grows the object and back, for the given number of seconds.
	/// </summary>
	public static IEnumerator PlayPulse(GameObject go, float duration)
	{
		if (go == null) yield break;
		Vector3 scale = go.transform.localScale;
		float t = 0;
		while (t < duration)
		{
			if (go == null) yield break;
			t += Time.unscaledDeltaTime;
			go.transform.localScale = scale * (1f + 0.1f * Mathf.Sin(t * Mathf.PI * 2f));
			yield return null;
		}
		if (go != null) go.transform.localScale = scale;
	}

	public static IEnumerator PlayNumberCounting(TextMesh lbl, int value)
	{
		yield return PlayNumberCounting(lbl, value, 1f, 1, value);
	}

	/// <summary>
	/// Counts the label up (or down) to value in duration seconds, from value - change, in steps of
	/// at least minStep.
	/// </summary>
	public static IEnumerator PlayNumberCounting(TextMesh lbl, int value, float duration, int minStep, int change)
	{
		int start = value - change;
		float t = 0;
		while (t < duration)
		{
			if (lbl == null) yield break;
			t += Time.unscaledDeltaTime;
			int shown = start + (int)(change * Mathf.Clamp01(t / duration));
			if (minStep > 1) shown -= (shown - start) % minStep;
			lbl.SetText(Util.FormatCash(shown));
			yield return null;
		}
		if (lbl != null) lbl.SetText(Util.FormatCash(value));
	}
}
