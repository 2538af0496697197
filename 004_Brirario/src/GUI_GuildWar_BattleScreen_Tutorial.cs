/*
 * Steps through a four-panel tutorial overlay. Init runs state 0, each tap on the background
 * button advances one state, and every state plays the previous panel's hide clip and then the
 * next panel's show clip; state 4 hides the last panel and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWar_BattleScreen_Tutorial : MonoBehaviour
{
	public Transform btnBgr;

	[NonSerialized]
	public Animation tutorialAnimation;

	private int state;

	private bool inputEnabled;

	private float len;
	private AnimationClip clip;

	public IEnumerator Init(Animation tutorialAnimation)
	{
		this.tutorialAnimation = tutorialAnimation;
		
		yield return SetState (0);
	}

	public void Update()
	{
		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btnBgr)
			{
				GUI_2D.Instance.StartCoroutine (SetState (state + 1));
			}
		}
	}

	/// <summary>
	/// Taps are ignored while clips play, so a tap can't skip a panel or start two transitions at
	/// once.
	/// </summary>
	public IEnumerator SetState(int newState)
	{
		inputEnabled = false;

		state = newState;

		switch (newState)
		{
		case 0:
			yield return PlayClip ("GW_Tutorial_Battle_00_show");
			break;
		case 1:
			yield return PlayClip ("GW_Tutorial_Battle_00_hide");
			yield return PlayClip ("GW_Tutorial_Battle_01_show");
			break;
		case 2:
			yield return PlayClip ("GW_Tutorial_Battle_01_hide");
			yield return PlayClip ("GW_Tutorial_Battle_02_show");
			break;
		case 3:
			yield return PlayClip ("GW_Tutorial_Battle_02_hide");
			yield return PlayClip ("GW_Tutorial_Battle_03_show");
			break;
		case 4:
			yield return PlayClip ("GW_Tutorial_Battle_03_hide");

			Destroy (gameObject);
			break;
		}

		inputEnabled = true;
	}
	
	/// <summary>
	/// clipName must exist on tutorialAnimation; the wait lasts the clip's length in scaled time.
	/// </summary>
	private IEnumerator PlayClip(string clipName)
	{
		clip = tutorialAnimation.GetClip (clipName);	
		len = clip.length;
		
		tutorialAnimation.Play (clip.name);
		yield return new WaitForSeconds (len);
	}
}
