/*
 * Offers a rewarded video inside the not-enough popup and pays its reward. The reward comes from
 * the IAP data that matches the video type. It is read for the label in Init and again for payment
 * in OnVideoEnded, which is stored in CGame.LastVideoAction before the ad is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirario.Game;

/// <summary>
/// Entry of the not-enough popup that pays cash or gold for watching a rewarded video.
/// </summary>
public class GUI_NotEnoughVideo : GUI_NotEnoughPopupItem
{
	public TextMesh lblCount;

	DVideo.eType videoType;

	eIAP VideoIAP
	{
		get { return videoType == DVideo.eType.gold ? eIAP.watch_video_gold : eIAP.watch_video_coin; }
	}

	public void Init(eItemID itemID, DVideo.eType type)
	{
		this.itemID = itemID;
		videoType = type;
		if (lblCount != null)
		{
			Dictionary<RewardType, int> reward = GameDatas.GetIAPData(VideoIAP).Convert();
			RewardType rt = type == DVideo.eType.gold ? RewardType.gold : RewardType.coin;
			// A reward with no entry of the matching type shows 0.
			lblCount.SetText(Util.FormatCash(reward.ContainsKey(rt) ? reward[rt] : 0));
		}
	}

	protected override IEnumerator OnGoThere()
	{
		var gui = GUI_2D.Instance.Get<GUI_NotEnoughPopup>();
		// Taps are ignored when the popup is missing or its input is off.
		if (gui == null || !gui.inputEnabled)
			yield break;

		yield return base.OnGoThere();

		if (GUI_2D.Instance.CheckInternet(true))
		{
			if (PluginManager.ads.HasCachedRewardedVideo())
			{
				// The handler is stored before the ad is shown, so the reward handler is in place
				// when the video ends.
				CGame.LastVideoAction = OnVideoEnded;
				PluginManager.ads.ShowRewardedVideo();
			}
			else
			{
				yield return GUI_2D.Instance.ShowVideoWarning();
			}
		}
	}

	IEnumerator OnVideoEnded()
	{
		Dictionary<RewardType, int> reward = GameDatas.GetIAPData(VideoIAP).Convert();
		User.AddReward(reward);
		yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowReward2D(reward, false));
	}
}
