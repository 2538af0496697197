/*
 * Steps a guild war map tutorial through a fixed series of animation clips, moving one step
 * forward each time the player taps btnBgr. Init stores the Animation and runs step 0. Update
 * starts SetState(state + 1), which plays the previous panel's hide clip and the next panel's show
 * clip through PlayClip. After the last hide clip, it marks this tutorial complete, shows the next
 * tutorial and destroys its own object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_GuildWar_Map_Tutorial : MonoBehaviour
{
	public Transform btnBgr;
	[System.NonSerialized]
	public Animation tutorialAnimation;

	int state;
	bool inputEnabled;
	float len;
	AnimationClip clip;

	public IEnumerator Init(Animation tutorialAnimation)
	{
		this.tutorialAnimation = tutorialAnimation;
		yield return SetState(0);
	}

	public void Update()
	{
		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btnBgr)
			{
				// The coroutine runs on GUI_2D.Instance, not on this component, so it keeps
				// running when state 5 destroys this object.
				GUI_2D.Instance.StartCoroutine(SetState(state + 1));
			}
		}
	}

	public IEnumerator SetState(int newState)
	{
		// Input stays off until every clip of this step has played, so taps during a transition
		// are ignored and cannot skip a state.
		inputEnabled = false;
		state = newState;
		switch (newState)
		{
			case 0:
				// intro show
				yield return PlayClip("GW_Tutorial_Map_intro_show");
				break;

			case 1:
				// intro hide
				yield return PlayClip("GW_Tutorial_Map_intro_hide");
				yield return PlayClip("GW_Tutorial_Map_00_show");
				break;

			case 2:
				// 1st show
				yield return PlayClip("GW_Tutorial_Map_00_hide");
				yield return PlayClip("GW_Tutorial_Map_01_show");
				break;

			case 3:
				yield return PlayClip("GW_Tutorial_Map_01_hide");
				yield return PlayClip("GW_Tutorial_Map_02_show");
				break;

			case 4:
				yield return PlayClip("GW_Tutorial_Map_02_hide");
				yield return PlayClip("GW_Tutorial_Map_03_show");
				break;

			case 5:
				yield return PlayClip("GW_Tutorial_Map_03_hide");

				MenuTutorial.Complete(MenuTutorial.eID.guildwar_map);
				MenuTutorial.Show(MenuTutorial.eID.guildwar_manage_guild_items);
                Destroy(gameObject);
				break;
		}

		inputEnabled = true;
	}

	private IEnumerator PlayClip(string clipName)
	{
		clip = tutorialAnimation.GetClip(clipName);
		len = clip.length;
		tutorialAnimation.Play(clip.name);
		// The wait lasts the clip's own length, so a second PlayClip in the same step starts only
		// after this one ends.
		yield return new WaitForSeconds(len);
	}
}
