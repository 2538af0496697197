using System.Collections;
using UnityEngine;

/// <summary>
/// Full-screen fade between two screens: Show fades to black (callers yield on it before they swap
/// screens); the next screen's Show calls Hide, which fades back in.
/// </summary>
public static class GUI_CrossFader
{
	const float SPEED = 6f;

	/// <summary>
	/// 0 = clear, 1 = black.
	/// </summary>
	public static float alpha;

	static bool fadingIn;

	public static IEnumerator Show()
	{
		fadingIn = false;
		while (alpha < 1f && !fadingIn)
		{
			alpha = Mathf.Clamp01(alpha + Time.deltaTime * SPEED);
			yield return null;
		}
	}

	public static void Hide(bool immediate = false)
	{
		if (immediate || GUI_2D.Instance == null)
		{
			alpha = 0f;
		}
		else if (alpha > 0f && !fadingIn)
		{
			fadingIn = true;
			GUI_2D.Instance.StartCoroutine(FadeIn());
		}
	}

	static IEnumerator FadeIn()
	{
		while (alpha > 0f && fadingIn)
		{
			alpha = Mathf.Clamp01(alpha - Time.deltaTime * SPEED);
			yield return null;
		}
		fadingIn = false;
	}
}
