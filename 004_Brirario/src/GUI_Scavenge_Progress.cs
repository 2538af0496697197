/*
 * Shows the explore that is running now. The timer comes from the user's explore TimerSaveData and
 * the level is looked up by the timer's id. The screen lists the showcase rewards, the chance
 * split into base, VIP and video parts, the live countdown, the current gold speed-up price, and a
 * diary list. Update handles taps. Each frame it also recomputes the countdown and the price, and
 * it calls Refresh once when the countdown first goes negative, which switches the in-progress
 * group to the finished group. The diary is rebuilt every 60 seconds and after each speed-up. Both
 * speed-up kinds share one cooldown field, and Collect hands the timer to User.CompleteTimer.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ZenFulcrum.EmbeddedBrowser;

public class GUI_Scavenge_Progress : GUI_TabPage
{
	public Transform btnClose;
	public TextMesh lblNavigation;
	public TextMesh lbl_name;
	public ZZSprite zzBuilding;
	public GUI_ItemDisplaySlot rewardSlot1;
	public GUI_ItemDisplaySlot rewardSlot2;
	public TextMesh lbl_chance;
	public TextMesh lbl_chance_detail;
	public TextMesh lbl_duration;
	public TextMesh lbl_timer_gold_price;
	public GameObject goInprogress;
	public GameObject goFinished;
	public Transform btnSpeedUpVideo;
	public TextMesh lblSpeedUpVideoTime;
	public GameObject goSpeedUpGold;
	public Transform btnSpeedUpGold;
	public GameObject goCollect;
	public Transform btnCollect;

	public GUI_ScrollList_Simple scrollList;
	public GUI_Scavenge_DiaryItem pDiaryItem;

	/// <summary>
	/// Show reads it once and does not reload it later. SetFree and the speed-up calls change this
	/// same object.
	/// </summary>
	TimerSaveData timerSaveData;
	GMExplore gmExplore;

	List<GUI_Scavenge_DiaryItem> diaryItems = new List<GUI_Scavenge_DiaryItem>();

	/// <summary>
	/// Seconds left until the next diary rebuild. It starts at 0, so the first Update rebuilds at
	/// once even though Show already built the diary.
	/// </summary>
	float refreshTime;
	/// <summary>
	/// Guards the single Refresh when the countdown ends. Refresh clears it whenever time is left
	/// again.
	/// </summary>
	bool isDoneChecked;

	string freeText = string.Empty;

	float rechargeCountdown;

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);

        OnCloseAction = OnClose;

		// Show needs an explore timer to exist, because timerSaveData.id is read without a null
		// check.
		timerSaveData = User.Me.GetTimerSaveData(eTimerType.explore);
		gmExplore = (GMExplore)MissionSystem.GetLevel(eTier.gm_explore, timerSaveData.id);

		freeText = Localization.Localize("LBL_free");

		zzBuilding.offset = gmExplore.TextureOffset;
		zzBuilding.Init();

		DMysteryBox db_mb = MysteryBoxDatas.GetMysteryBoxData(gmExplore.RewardMysteryID);
		if (db_mb != null)
		{
			DMysteryItem item1 = db_mb.GetShowCase(1);
			if (item1 != null && item1.Item != null && item1.Item.ItemID != eItemID.none)
                rewardSlot1.SetItem(item1.Item, 0, false, false, false, true);
			
			DMysteryItem item2 = db_mb.GetShowCase(2);
            if (item2 != null && item2.Item != null && item2.Item.ItemID != eItemID.none)
                rewardSlot2.SetItem(item2.Item, 0, false, false, false, true);
		}

		lblNavigation.SetText(RC4.Localize("SCAVENGE_navigation_title")+" / "+ gmExplore.Name, eFont.Font1, true,true);
		lbl_name.SetText(gmExplore.Name, eFont.Font1, true, true);

		string basicChance = gmExplore.GetBaseChance() + "%";
		// This adds the ints before appending "%". For example, base 60 plus extraParam 25 gives
		// "85%".
		string fullChance =  gmExplore.GetChance()  + timerSaveData.extraParam + "%";
		string videoChance = Util.Colorize((timerSaveData.extraParam) + "%", eColor.blue);
		// A VIP chance of 0 gives an empty string, so the detail line drops that part. It reads
		// "(60%+25%)" instead of "(50%+10%+25%)".
		string vipChance = gmExplore.GetVIPChance() == 0 ? string.Empty : Util.Colorize(gmExplore.GetVIPChance() + "%", eColor.violet); 


		lbl_chance.SetText(fullChance, eFont.Font1, true, true);

		if(vipChance.Length > 0)
			lbl_chance_detail.SetText("("+basicChance +"+"+ vipChance +"+"+videoChance+")", eFont.Font1, true, true);
		else	
			lbl_chance_detail.SetText("("+basicChance +"+"+ videoChance+")", eFont.Font1, true, true);

		lblSpeedUpVideoTime.SetText("-" + Util.GetFormattedTime4(GameDatas.REWARDED_VIDEO_SPEEDUP_TIME_EXPLORE), eFont.Font1, true, true);

		InitDiary();

		Refresh();

		yield return base.Show(values);

		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 3);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 7);
	}

	protected override void Update()
	{
		base.Update();

		if(inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if(GUI_2D.Instance.tappedObject == btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnCloseAction());
			}
			else if (GUI_2D.Instance.tappedObject == btnSpeedUpGold)
			{
				GUI_2D.Instance.StartCoroutine(OnSpeedUpGold());
			}
			else if (GUI_2D.Instance.tappedObject == btnSpeedUpVideo)
			{
				GUI_2D.Instance.StartCoroutine(OnSpeedUpVideo());
			}
			else if (GUI_2D.Instance.tappedObject == btnCollect)
			{
				GUI_2D.Instance.StartCoroutine(OnCollect());
			}				
		}

		if (timerSaveData != null)
		{
			lbl_duration.SetText(Util.GetFormattedTime3((int)timerSaveData.GetRechargeCountdown(), true), eFont.Font1, true, true);

			// The fraction of time remaining. It goes below 0 only after the timer has passed its
			// end; exactly 0 does not trigger the Refresh below.
			float p = (float)timerSaveData.GetRechargeCountdown() / timerSaveData.maxTime;

			int earlyGoldPrice = TimerManager.GetEarlyGoldByTime((float)timerSaveData.GetRechargeCountdown(), timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type));
			
			// Explores shorter than 2400 seconds cost double. With under 300 seconds left the
			// price is 0, whatever the doubling. OnSpeedUpGold applies the same rules, in the
			// other order, with the same result.
			if(gmExplore.ExploreTime < 2400)
				earlyGoldPrice*=2;

			if(timerSaveData.GetRechargeCountdown() < 300)
				earlyGoldPrice = 0;

			// A free timer shows the free text even when the computed price is not 0.
			// OnSpeedUpGold charges 0 in that case as well.
			lbl_timer_gold_price.SetText((timerSaveData.isFree || earlyGoldPrice == 0) ? freeText : Util.FormatCash(earlyGoldPrice), eFont.Font1, true, true);

			if(!isDoneChecked && p < 0.0f)
			{
				isDoneChecked = true;
				Refresh();
			}
		}

		// refreshTime counts down by frame time, so the diary is rebuilt about every 60 seconds.
		refreshTime -= Time.deltaTime;
		if(refreshTime < 0.0f)
		{
			InitDiary();
			refreshTime = 60;
		}
	}

	/// <summary>
	/// Only the countdown decides the state: 0 or less shows goFinished, anything above 0 shows
	/// goInprogress. Each group is skipped when it is unassigned.
	/// </summary>
	public override void Refresh()
	{
		rechargeCountdown = timerSaveData != null ? (float)timerSaveData.GetRechargeCountdown() : 0;

		if (goFinished != null)
			goFinished.SetActive(rechargeCountdown <= 0);

		if (goInprogress != null)
			goInprogress.SetActive(rechargeCountdown > 0);

		if(rechargeCountdown > 0)
			isDoneChecked = false;
	}

	public void InitDiary()
	{
		if(timerSaveData != null)
		{		
			// When GetDiary returns null, the old diary items stay on screen.
			var entries = ScavengeDatas.GetDiary(timerSaveData, gmExplore.levelID);

			if(entries != null)
			{		
				// All previous clones are destroyed before the rebuild, so the list never holds
				// stale entries.
				for(int i = 0; i < diaryItems.Count; i++)
                    Destroy(diaryItems[i].gameObject);
					
				diaryItems.Clear();

				int index = 0;
				float posY = 0;

				foreach(var pair in entries)
				{
					// Each text of each entry gets its own clone. index counts across all entries,
					// and each clone is placed at -posY so the clones stack downward.
					for(int i = 0; i < pair.Value.Texts.Count; i++)
					{
						GUI_Scavenge_DiaryItem scavengeItem = Instantiate(pDiaryItem, scrollList.container);
						scavengeItem.gameObject.SetActive(true);
				
						// x and z come from the template; only y changes.
						var tempPos = pDiaryItem.transform.localPosition;
						tempPos.y = -posY;
						scavengeItem.transform.localPosition = tempPos;
						// SetText returns the height of the item, which is added to posY so the
						// next clone starts below this one.
						posY += scavengeItem.SetText(index, pair.Key, pair.Value.Texts[i]);
						diaryItems.Add(scavengeItem);

						index++;
					}
				}

				// The template stays in the scene but is hidden, so only the clones show.
				pDiaryItem.gameObject.SetActive(false);

				// The scroll range is the content height minus half the collider height, and it
				// never goes below minContainerPos. For example, min 0, content 500 and collider
				// 400 give 300; content 100 gives -100, which is clamped to 0.
				scrollList.maxContainerPos = scrollList.minContainerPos + posY - scrollList.GetComponent<BoxCollider2D>().size.y * 0.5f;
				scrollList.maxContainerPos = Mathf.Max(scrollList.maxContainerPos, scrollList.minContainerPos);
			}
		}

	}

	public void SetFree()
	{
		// The free flag is stored on the timer object itself, so Update and OnSpeedUpGold see it
		// at once.
		if(timerSaveData != null)
			timerSaveData.isFree = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnReactivate()
	{
		base.OnReactivate();

		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 3);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 7);
	}

	IEnumerator OnClose()
	{
		// Input is disabled first so that a second tap cannot run the close sequence twice. The
		// steps then run in order: highlight closed, cross-fade, events screen closed, and the map
		// is opened only when no main menu exists.
		if(inputEnabled)
		{
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
			yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE<GUI_Events>();

            if(GUI_2D.Instance.Get<GUI_MainMenu>() == null)
                yield return GUI_2D.Instance.OnMap();
		}

	}

	/// <summary>
	/// The time before which speed-up taps are ignored. It starts at float.MinValue so the first
	/// tap always passes. Gold sets it 1.5 seconds ahead and video 3 seconds ahead, and both paths
	/// read it.
	/// </summary>
	float _nextSpeed_Up = float.MinValue;

    IEnumerator OnSpeedUpGold()
	{
		if(Time.time < _nextSpeed_Up)
			yield break;
		
		if(timerSaveData != null)
		{
			_nextSpeed_Up = Time.time + 1.5f;

			int goldPrice = timerSaveData.isFree ? 0 : TimerManager.GetEarlyGoldByTime((float)timerSaveData.GetRechargeCountdown(), timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type));

			if (timerSaveData.GetRechargeCountdown() < 300)
				goldPrice = 0;

			if (gmExplore.ExploreTime < 2400)
				goldPrice *= 2;

			// A price of 0 skips the inventory and the validating popup and runs the success steps
			// directly.
			if (goldPrice == 0)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				yield return OnSpeedUpGoldSuccess((int)goldPrice);
			}
			else
			{
				if (User.Me.Inventory.Get(eItemID.gold) >= goldPrice)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

					yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

					// Gold is spent through the inventory. OnSpeedUpGoldSuccess reads its first
					// argument as the gold price, and OnSpeedUpGoldFailed only closes the
					// validating popup.
					User.Me.Inventory.ConsumeItem(new DReward(new Dictionary<DItem, int>() { { new DItem(eItemID.gold), goldPrice } }), OnSpeedUpGoldSuccess, OnSpeedUpGoldFailed, "Speed up explore", goldPrice);
				}
				else
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    // The popup receives this coroutine for a retry and the missing amount. For
                    // example, price 120 with 80 gold passes 40.
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(OnSpeedUpGold, new DItem(eItemID.gold), goldPrice - User.Me.Inventory.Get(eItemID.gold)));
				}
			}
		}
	}

	IEnumerator OnSpeedUpGoldSuccess(params object[] p)
	{
		int goldPrice = (int)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		User.Me.Inventory.OnParamChanged();
		// The timer's full length is passed as the speed-up amount.
		User.Me.SpeedUpTimer(timerSaveData, (int)timerSaveData.maxTime);
		Refresh();
		InitDiary();

		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 4);

		Dictionary<string, object> data = new Dictionary<string, object>()
		{
			{"Type", timerSaveData.type.ToString()},
			{"Tier", ((int)User.LastSelectedTier).ToString()},
			{"UserLevel", User.LastSelectedLevelId.ToString()}
		};
		PluginManager.analytics.TrackEvent(eEvent.TimerFinish, data);

		data = new Dictionary<string, object>() 
		{ 
			{ "Placement", "ScavegeTimerFinish" },
			{ "LevelID", User.LastSelectedLevelId },
			{ "Tier", (int)User.LastSelectedTier },
			{ "Gold", goldPrice }
		};
		PluginManager.analytics.TrackEvent(eEvent.SpendGold, data);
	}

	void OnSpeedUpGoldFailed(string message)
	{
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	IEnumerator OnSpeedUpVideo()
	{
		if(Time.time < _nextSpeed_Up)
			yield break;

		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		if (PluginManager.ads.HasCachedRewardedVideo(true))
		{
			_nextSpeed_Up = Time.time + 3.0f;
			
			// The timer video callback is set before the ad is shown so that the ad result returns
			// here.
			CGame.LastVideoAction = OnTimerVideoEnded;
			PluginManager.ads.ShowRewardedVideo(true);

			Dictionary<string, object> data = new Dictionary<string, object>()
			{ 
				{ "Placement", "Scavege Timer" },
				{ "LevelID", User.LastSelectedLevelId },
				{ "Tier", (int)User.LastSelectedTier }
			};
			PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, data);
		}
		else
		{
			yield return GUI_2D.Instance.ShowVideoWarning();
		}
	}

	IEnumerator OnTimerVideoEnded()
	{
		// The amount comes from GameDatas for this timer's type. The video also grants a VIP
		// point.
		User.Me.SpeedUpTimer(timerSaveData,(int)GameDatas.GetVideoSpeedUpTime(timerSaveData.type));
		User.AddVipPoint((int)VIPSystem.VIP_POINTS_REWARDED_VIDEO, eRewardType.VideoReward);
		Refresh();
		InitDiary();

		yield return 0;
	}

	IEnumerator OnCollect()
	{
		// The button is hidden before the completion coroutine starts, so it is not offered again
		// during completion.
		btnCollect.gameObject.SetActive(false);

		if(timerSaveData != null)
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            GUI_2D.Instance.StartCoroutine(User.CompleteTimer(timerSaveData, false));
		}

		yield return 0;
	}



}
