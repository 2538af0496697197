/*
 * Shows the start popup for one explore level: its name, its duration, up to two showcase rewards
 * from the level's mystery box, and the base chance of success next to the chance with a video
 * bonus. Show takes the GMExplore from values[0], fills the labels and calls Refresh, which
 * computes extraVideoChance. Update sends taps to the close, start and video-start coroutines.
 * Both start paths first check for an existing explore timer. If there is none, they roll success
 * at once, store it in a new timer, track analytics and cross-fade to the explore view. SetFree
 * lets the video path skip the ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GUI_ScavengeStart_Popup : GUI_TabPage
{
	public GameObject goAnim;
	public Transform btnClose;
	public TextMesh lblName;

	public Transform btnStart;
	public GameObject goStartVideo;
	public Transform btnStartVideo;

	public ZZSprite zzBuilding;
	public GUI_ItemDisplaySlot rewardSlot1;
	public GUI_ItemDisplaySlot rewardSlot2;

	public TextMesh lbl_chance;
	public TextMesh lbl_chance_plus;
	public TextMesh lbl_duration;
	public TextMesh lbl_video_extra_chance;

	GMExplore gmExplore;
	/// <summary>
	/// Bonus percentage granted by watching a video. It is set only in Refresh and read when the
	/// video start completes.
	/// </summary>
	int extraVideoChance;
	/// <summary>
	/// Set only by SetFree and never cleared here. When true, the video path starts without an ad
	/// and without the VIP point.
	/// </summary>
	bool isFree;

	/// <summary>
	/// values[0] must be a GMExplore. The cast runs first, so any other argument throws before
	/// anything is drawn.
	/// </summary>
	public override IEnumerator Show(params object[] values)
	{
		gmExplore = (GMExplore)values[0];

		lblName.SetText(gmExplore.Name, eFont.Font1, true,true);
		lbl_duration.SetText(Util.GetFormattedTime5(TimeSpan.FromSeconds(gmExplore.GetExploreTime())), eFont.Font1, true, true);

		zzBuilding.offset = gmExplore.TextureOffset;
		zzBuilding.Init();

		DMysteryBox db_mb = MysteryBoxDatas.GetMysteryBoxData(gmExplore.RewardMysteryID);
		// A showcase slot is filled only when the box, the showcase entry and its item exist and
		// the item is not eItemID.none. Otherwise the slot keeps whatever it showed before.
		if (db_mb != null)
		{
			DMysteryItem item1 = db_mb.GetShowCase(1);
			if (item1 != null && item1.Item != null && item1.Item.ItemID != eItemID.none)
                rewardSlot1.SetItem(item1.Item, 0, false, false, false, true);
			
			DMysteryItem item2 = db_mb.GetShowCase(2);
            if (item2 != null && item2.Item != null && item2.Item.ItemID != eItemID.none)
                rewardSlot2.SetItem(item2.Item, 0, false, false, false, true);
		}

		// Refresh must run here, before any tap, because OnStartVideoEnded uses the
		// extraVideoChance it computes.
		Refresh();
		
		yield return base.Show(values);

		// The tutorial steps are queued only after the base Show coroutine has finished.
		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 2);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 6);
	}

	protected override void Update()
	{
		base.Update();

		if(inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if(GUI_2D.Instance.tappedObject == btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else if(GUI_2D.Instance.tappedObject == btnStart)
			{
				GUI_2D.Instance.StartCoroutine(OnStart());
			}	
			else if(GUI_2D.Instance.tappedObject == btnStartVideo)
			{
				GUI_2D.Instance.StartCoroutine(OnStartVideo());
			}		
		}
	}

	public override void Refresh()
	{
		// The bonus is capped at 25 and at whatever is left up to 100. For example, chance 60
		// gives min(25, 40) = 25, for 85 in total, and chance 80 gives min(25, 20) = 20, which
		// reaches 100 and counts as maxed.
		extraVideoChance = Mathf.Min(25, 100 - gmExplore.GetChance());
		bool flagMaxed = gmExplore.GetChance() + extraVideoChance >= 100;

		if(flagMaxed)
		{
			lbl_video_extra_chance.SetText(RC4.LocalizeFormatted("SCAVENGE_video_chance", 100), eFont.Font1, true, true);

			lbl_chance_plus.SetText("100%", eFont.Font1, true, true);
		}
		else	
		{		
			lbl_video_extra_chance.SetText(RC4.LocalizeFormatted("SCAVENGE_plus_video_chance", extraVideoChance), eFont.Font1, true, true);

			// Both operands are ints, so they are added before the "%" is appended: 60 + 25 + "%"
			// gives "85%", not "6025%".
			string exploreChance = gmExplore.GetChance() + extraVideoChance + "%";
			lbl_chance_plus.SetText(exploreChance, eFont.Font1, true, true);
		}

		string basicChance = gmExplore.GetChance() + "%";
		lbl_chance.SetText(basicChance, eFont.Font1, true, true);
	}

	public void SetFree()
	{
		isFree = true;
	}

	/// <summary>
	/// Public, so it may be started from outside Update. It therefore checks inputEnabled again and
	/// does nothing while a video start has input disabled.
	/// </summary>
	public IEnumerator OnStart()
	{

		if(inputEnabled == false)
			yield break;

		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		TimerSaveData tsdInProgress = User.Me.GetTimerSaveData(eTimerType.explore);

		// Only one explore timer can run. A running timer opens its in-progress view. A finished
		// but uncollected one opens an info popup naming its level, and only if that level is
		// still found.
		if(tsdInProgress != null)
		{
			if (tsdInProgress.GetRechargeCountdown() > 0.0f)
			{
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(tsdInProgress, true, 1));
			}
			else
			{
				var inProgressGM = MissionSystem.GetLevel(eTier.gm_explore, tsdInProgress.id);

				if(inProgressGM != null)
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.LocalizeFormatted("POPUP_another_explore_title", inProgressGM.Name), RC4.Localize("POPUP_another_explore_desc")));
			}
		}
		else
		{
			AchievementSystem.IncreaseValue(eAchievement.Explorer_Level1, 1);
			AchievementSystem.IncreaseValue(eAchievement.Explorer_Level2, 1);
			AchievementSystem.IncreaseValue(eAchievement.Explorer_Level3, 1);

			float time = gmExplore.GetExploreTime();
			DateTime serverTime = ServerCommunication.Instance.GetServerTime();

			// Success is decided now and stored in the timer. Random.Range(0, 100) returns 0 to
			// 99, so chance 60 succeeds on 60 of the 100 values.
			TimerSaveData timerSaveData = new TimerSaveData(eTimerType.explore, gmExplore.levelID, 0, time, serverTime.AddSeconds(time).Ticks, UnityEngine.Random.Range(0, 100) < gmExplore.GetChance());

			User.Me.AddTimer(timerSaveData);
			// The server start time, cast to int, becomes the diary seed.
			ScavengeDatas.DiarySeed = (int)serverTime.Ticks;

			Refresh();

			Dictionary<string, object> data = new Dictionary<string, object>()
			{
				{"LevelID", gmExplore.levelID},
				{"Tier", ((int)gmExplore.tier).ToString()},
				{"UserLevel", gmExplore.levelID},
				{"videoWatched", false},
			};
			PluginManager.analytics.TrackEvent(eEvent.StartExplore, data);

			yield return GUI_CrossFader.Show();

            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowExplore());
		}

		// Waits one frame before the coroutine ends.
		yield return 0;
	}

	public IEnumerator OnStartVideo()
	{
		if(inputEnabled == false)
			yield break;

		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		TimerSaveData tsdInProgress = User.Me.GetTimerSaveData(eTimerType.explore);

		if(tsdInProgress != null)
		{
			if (tsdInProgress.GetRechargeCountdown() > 0.0f)
			{
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(tsdInProgress, true, 1));
			}
			else
			{
				var inProgressGM = MissionSystem.GetLevel(eTier.gm_explore, tsdInProgress.id);

				if(inProgressGM != null)
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.LocalizeFormatted("POPUP_another_explore_title", inProgressGM.Name), RC4.Localize("POPUP_another_explore_desc")));
			}
		}
		else if(isFree)
		{
			// Input is disabled so that repeated taps cannot start a second explore. It stays off,
			// because this path leads away from the popup.
			inputEnabled = false;
			GUI_2D.Instance.StartCoroutine(OnStartVideoEnded());
		}
		else if (PluginManager.ads.HasCachedRewardedVideo(true))
		{
			inputEnabled = false;

			// Both callbacks are set before the ad is shown, so the ad result returns to this
			// popup. On failure, OnStartVideoFailed turns input back on.
			CGame.LastVideoAction = OnStartVideoEnded;

			CGame.LastVideoFailedAction = OnStartVideoFailed;
			PluginManager.ads.ShowRewardedVideo(true);
			Dictionary<string, object> data = new Dictionary<string, object>()
				{ 
					{ "Placement", "Scavenge Start" },
					{ "LevelID", gmExplore.levelID },
					{ "Tier", (int)gmExplore.tier }
				};

			PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, data);
		}
		else
		{
			// With no cached rewarded video, a warning is shown and nothing else changes.
			yield return GUI_2D.Instance.ShowVideoWarning();
		}

		yield return 0;
	}

	IEnumerator OnStartVideoEnded()
	{
		// A VIP point is granted only when a real video was watched, not for a free start.
		if(!isFree)
			User.AddVipPoint((int)VIPSystem.VIP_POINTS_REWARDED_VIDEO, eRewardType.VideoReward);

		AchievementSystem.IncreaseValue(eAchievement.Explorer_Level1, 1);
		AchievementSystem.IncreaseValue(eAchievement.Explorer_Level2, 1);
		AchievementSystem.IncreaseValue(eAchievement.Explorer_Level3, 1);

		float time = gmExplore.GetExploreTime();
		DateTime serverTime = ServerCommunication.Instance.GetServerTime();
		// The roll adds the video bonus. For example, 60 + 25 succeeds when the value is below 85.
		// The bonus is also passed to the timer as an extra argument.
		TimerSaveData timerSaveData = new TimerSaveData(eTimerType.explore, gmExplore.levelID, 0, time, serverTime.AddSeconds(time).Ticks, UnityEngine.Random.Range(0, 100) < gmExplore.GetChance() + extraVideoChance, extraVideoChance);

		User.Me.AddTimer(timerSaveData);
		ScavengeDatas.DiarySeed = (int)serverTime.Ticks;

		Refresh();

		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{"LevelID", gmExplore.levelID},
			{"Tier", ((int)gmExplore.tier).ToString()},
			{"UserLevel", gmExplore.levelID},
			{"videoWatched", true},
		};
		PluginManager.analytics.TrackEvent(eEvent.StartExplore, data);

		yield return GUI_CrossFader.Show();

        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowExplore());

		yield return 0;
	}

	IEnumerator OnStartVideoFailed()
	{
		inputEnabled = true;
		yield return 0;
	}

	/// <summary>
	/// Only plays the close sound and notifies GUI_Events if it is open. This coroutine does not
	/// close the popup itself.
	/// </summary>
	IEnumerator OnClose()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

		if(GUI_2D.Instance.Get<GUI_Events>() != null)
			GUI_2D.Instance.Get<GUI_Events>().OnScavengeClose();

		yield return 0;
	}
}
