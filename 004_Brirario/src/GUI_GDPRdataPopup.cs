/*
 * Displays a read-only summary of the player's personal data, passed to Show as a string
 * dictionary, with a single close button. Show stores the dictionary and calls Refresh to fill the
 * text label before the base show runs. It then waits until the panel is hidden. Update closes the
 * panel on a tap of the close button and clears input first, so repeated taps do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GDPRdataPopup : GUI_Base
{
	public Transform btn_close;
	public TextMesh lbl_title;
	public TextMesh lbl_text;

	public GameObject go_anim;

	private Dictionary<string, string> personalData;

	public GUI_GDPRdataPopup()
	{
	}

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		this.gameObject.SetActive(true);
		this.inputEnabled = false;

		// A missing or non-dictionary first value leaves the previously stored data in place.
		if (values.Length > 0 && values[0] != null && values[0] is Dictionary<string, string>)
			this.personalData = (Dictionary<string, string>)values[0];

		this.Refresh();
		yield return base.Show();

		while (this.isShown)
		{
			yield return null;
		}
		yield break;
	}

	private void Refresh()
	{
		if (this.personalData == null || this.personalData.Count == 0)
			this.lbl_text.SetText(string.Empty);
		else
		{
			// Builds one labelled line per known key in a fixed order, skipping keys that are
			// absent or empty and ignoring all other keys; for example, country "DE" and age "999"
			// give "Country: DE\nAge: 13+\n".
			string str = string.Empty;
			if (this.personalData.ContainsKey("email") && !string.IsNullOrEmpty(this.personalData["email"]))
			{
				str += "e-mail: " + this.personalData["email"] + "\n";
			}
			if (this.personalData.ContainsKey("country") && !string.IsNullOrEmpty(this.personalData["country"]))
			{
				str += "Country: " + this.personalData["country"] + "\n";
			}
			if (this.personalData.ContainsKey("age") && !string.IsNullOrEmpty(this.personalData["age"]))
			{
				// The value "999" is printed as "13+"; any other age is shown as given.
				str += "Age: " + (this.personalData["age"] == "999" ? "13+" : this.personalData["age"]) + "\n";
			}
			if (this.personalData.ContainsKey("facebook") && !string.IsNullOrEmpty(this.personalData["facebook"]))
			{
				str += "Facebook ID: " + this.personalData["facebook"] + "\n";
			}
			if (this.personalData.ContainsKey("gamecenter") && !string.IsNullOrEmpty(this.personalData["gamecenter"]))
			{
				str += "Gamecenter ID: " + this.personalData["gamecenter"] + "\n";
			}
			if (this.personalData.ContainsKey("playgameservices") && !string.IsNullOrEmpty(this.personalData["playgameservices"]))
			{
				str += "Google Play Game Services ID: " + this.personalData["playgameservices"] + "\n";
			}
			this.lbl_text.SetText(str);
		}
	}

	protected override void Update()
	{
		base.Update();

		if (GUI_2D.Instance.tappedObject != null && this.inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject == this.btn_close)
			{
				GUI_2D.Instance.StartCoroutine(this.OnClose());
				return;
			}
		}
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(this.go_anim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(this.go_anim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(this.go_anim);
	}

	private IEnumerator OnClose()
	{
		if (this.inputEnabled)
		{
			// Cleared before yielding, so further taps made while the panel is closing are
			// ignored.
			this.inputEnabled = false;
			yield return GUI_2D.Instance.CloseIE(this);
		}
		yield break;
	}
}
