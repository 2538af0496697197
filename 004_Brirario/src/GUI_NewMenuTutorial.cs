/*
 * Shows a one-time tutorial card for a menu feature. Check skips any type whose bit is already set
 * in the PlayerPrefs key NewMenuTut, and also skips while another card is up. Otherwise it records
 * the bit before showing, so closing early still counts as seen. Show activates only the objTypes
 * entry at the enum's index, so that list must follow the enum order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_NewMenuTutorial : GUI_Base
{
	public enum eType
	{
		turret,
		scavenge,
		challenge,
		tournament,
		bounty,
		forge,
		chests,
		ingame_howtoplay,
		PvP,
		garage,
		sockets_car_1,
		sockets_car_2,
		sockets_car_3,
		sockets_gun_1,
		sockets_gun_2,
		sockets_gun_3,
		guild_event
	}

	public GameObject goAnim;

	public Transform btnClose;

	public List<GameObject> objTypes;

	private static bool isTutorialShown = false;

	public static IEnumerator Check(eType t)
	{
		// Bit n marks enum value n, so forge (5) is bit 32. All 17 values fit in the int.
		if ((PlayerPrefs.GetInt("NewMenuTut", 0) & (1 << (int)t)) != 0)
		{
			yield break;
		}
		if (isTutorialShown)
		{
			yield break;
		}
		Save(t);
		isTutorialShown = true;
		yield return GUI_2D.Instance.ShowIE<GUI_NewMenuTutorial>(t);
		// The static flag is cleared half a second after ShowIE returns, which blocks a second
		// card in the meantime.
		yield return new WaitForSeconds(0.5f);
		isTutorialShown = false;
	}

	private static void Save(eType t)
	{
		int num = PlayerPrefs.GetInt("NewMenuTut", 0);
		num |= 1 << (int)t;
		PlayerPrefs.SetInt("NewMenuTut", num);
	}

	public override IEnumerator Show(params object[] values)
	{
		eType t = (eType)values[0];
		gameObject.SetActive(true);
		inputEnabled = false;
		OnCloseAction = OnClose;
		foreach (GameObject objType in objTypes)
		{
			objType.SetActive(false);
		}
		objTypes[(int)t].SetActive(true);
		yield return base.Show();
		inputEnabled = true;
		while (isShown)
		{
			yield return 0;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (inputEnabled && GUI_2D.Instance.tappedObject == btnClose)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
		}
	}

	public IEnumerator OnClose()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
			yield return GUI_2D.Instance.CloseIE<GUI_NewMenuTutorial>();
			// After closing, an open GUI_TutorialIngame is advanced through its OnOk.
			if (GUI_2D.Instance.Get<GUI_TutorialIngame>() != null)
			{
				yield return GUI_2D.Instance.Get<GUI_TutorialIngame>().OnOk();
			}
		}
	}

	public override void PrepareShowAnim()
	{
		GUIAnimation.PrepareAnimation(goAnim);
	}

	public override IEnumerator PlayShowAnim()
	{
		yield return GUIAnimation.PlayShowAnim_BOTTOM(goAnim);
	}

	public override IEnumerator PlayHideAnim()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(goAnim);
	}
}
