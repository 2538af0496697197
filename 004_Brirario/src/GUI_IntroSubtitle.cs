/*
 * Plays the intro scene's timed, localized subtitles and loads the Garage scene when they end or
 * when the player taps twice. Each frame, Update adds to the elapsed time and shows the entry at
 * idx once its time has passed. The first tap arms skipping and shows the skip label, and HideSkip
 * disarms it after three seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_IntroSubtitle : MonoBehaviour
{
	public TextMesh lbl_text;
	public TextMesh lbl_skip;

	private class Sub {
		public float time;
		public string text;
		public Sub(float t, string tt) { time = t; text = tt; }
		public string GetText() {
			if (text != null)
				return Localization.Localize(text);
			else
				return null;
		}
	}

	/// <summary>
	/// Entries must stay in rising time order, because only the entry at idx is checked each frame.
	/// The final null-text entry at 54 seconds ends the intro.
	/// </summary>
	private List<Sub> subtitle = new List<Sub>{
		new Sub(1f,		"STORY_1"),
		new Sub(4.5f,	"STORY_2"),
		new Sub(8f,		"STORY_3"),
		new Sub(13.5f,	"STORY_4"),
		new Sub(17.7f,	"STORY_5"),
		new Sub(18.9f,	"STORY_6"),
		new Sub(22f,	"STORY_7"),
		new Sub(27.5f,	"STORY_8"),
		new Sub(29f,	"STORY_9"),
		new Sub(32.7f,	"STORY_10"),
		new Sub(41.5f,	"STORY_11"),
		new Sub(49.8f,	"STORY_12"),
		new Sub(54,		null),			// end of it
	};

	private int idx = 0;

	private float elapsed = 0;

	#region -------------------- skip

	private bool wantToSkip;
	void Awake()
	{
		// CGame sends a player to this scene until the intro was played once.
		PlayerPrefs.SetInt("WasIntroPlayed", 1);
		HideSkip();
	}

	void Update()
	{
		// skip
		if (Input.GetMouseButtonDown(0)) {
			if (!wantToSkip) {
				wantToSkip = true;
				lbl_skip.gameObject.SetActive(true);
				Invoke("HideSkip", 3);
			} else {
				PluginManager.analytics.TrackEvent(eEvent.ButtonSkipped, new Dictionary<string, object>{{"skipped", true}});
				Application.LoadLevel("Garage");
			}
		}

		// subtitle
		elapsed += Time.deltaTime;
		if (subtitle != null && subtitle.Count > idx && elapsed > subtitle[idx].time) {
			if (subtitle[idx].GetText() != null)
				lbl_text.SetText(subtitle[idx++].GetText());
			else
			{
				// Deactivating the object stops Update, so the null entry, which never advances
				// idx, triggers only one scene load.
				gameObject.SetActive(false);
				Application.LoadLevel("Garage");
			}
		}
	}

	private void HideSkip()
	{
		wantToSkip = false;
		lbl_skip.gameObject.SetActive(false);
	}
	#endregion
}
