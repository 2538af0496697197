/*
 * Announces a weapon the player got and offers to jump to it. Show reads the weapon id from
 * values[0] and starts loading its image without waiting, so the screen can appear before the icon
 * does. OK and the close action close the screen and call ShowTopBar. "Show me" does the same,
 * then selects the weapon on User.Me and starts GUI_2D.OnWeapons.
 */
using System.Collections;
using UnityEngine;
using Brirario.Game.WeaponManaging;

/// <summary>
/// A new weapon arrived (values[0]: its part id): OK closes, "show me" selects it in the weapon
/// garage.
/// </summary>
public class GUI_Buy_Weapon : GUI_Base
{
	public Transform btn_ok;
	public Transform btn_show_me;
	public GameObject weapon_icon;
	public GameObject go_anim;

	/// <summary>
	/// Kept from Show so that OnShowMe can make it the selected weapon.
	/// </summary>
	int weaponID;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnOk;

		weaponID = (int)values[0];
		// Runs on GUI_2D and is not awaited; OnWeaponImageLoaded sets the icon whenever the image
		// arrives.
		GUI_2D.Instance.StartCoroutine(WeaponImageLoader.LoadImage(weaponID, OnWeaponImageLoaded));

		yield return base.Show();

		while (isShown) yield return 0;
	}

	protected override void Update()
	{
		base.Update();
		if (!inputEnabled || GUI_2D.Instance.tappedObject == null) return;

		if (GUI_2D.Instance.tappedObject == btn_ok)
		{
			GUI_2D.Instance.StartCoroutine(OnOk());
		}
		else if (GUI_2D.Instance.tappedObject == btn_show_me)
		{
			GUI_2D.Instance.StartCoroutine(OnShowMe());
		}
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(go_anim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_TOP(go_anim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
	}

	IEnumerator OnOk()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.CloseIE(this);
			GUI_2D.Instance.ShowTopBar(null, false);
		}
	}

	IEnumerator OnShowMe()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_2D.Instance.CloseIE(this);
			GUI_2D.Instance.ShowTopBar(null, false);

			// Both values are set before OnWeapons starts, so they are in place when it runs.
			GUI_Weapons.isFirstVisit = false;
			User.Me.SelectedWeapon = weaponID;
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnWeapons());
		}
	}

	void OnWeaponImageLoaded(Sprite sp)
	{
		if (weapon_icon == null) return;
		Renderer rnd = weapon_icon.GetComponent<Renderer>();
		// Only the sprite's RGB texture is used, placed on the renderer's material.
		if (rnd != null) rnd.material.mainTexture = sp.GetTextureRGB();
	}
}
