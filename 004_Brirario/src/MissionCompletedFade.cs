/*
 * Dims a UI Text or Image to half its alpha on request: Awake stores the starting color and a
 * half-alpha copy, and SetFade switches between the two.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionCompletedFade : MonoBehaviour {

	private Color original;
	private Color faded;

	// Use this for initialization
	void Awake () {
		if(GetComponent<Text>() != null)
		{
			original = GetComponent<Text>().color;
		}
		// If both components are present, the Image color overwrites original, so both share it.
		if(GetComponent<Image>() != null)
		{
			original = GetComponent<Image>().color;
		}
		faded = original;
		faded.a *= 0.5f;
	}
	public void SetFade(bool b)
	{
		if(GetComponent<Text>() != null)
		{
			GetComponent<Text>().color = b? faded:original;
		}
		if(GetComponent<Image>() != null)
		{
			GetComponent<Image>().color = b? faded:original;
		}
	}
}
