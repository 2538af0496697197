/*
 * Drives one forge slot in the inventory screen, showing it as locked, empty, forging or ready to
 * claim according to the timer save data for `type` and the unlock flag at `idx`. `Refresh` reads
 * that state and switches the views, while `OnUpdate`, called from outside with an input flag,
 * sends taps to coroutines started on `GUI_2D.Instance` and keeps the countdown, progress bar and
 * speed-up price current. Gold purchases follow the same chain each time: check the price, show
 * the validating popup, consume the gold through the inventory, then close the popup in the
 * success or failure callback. When the countdown runs out, `OnUpdate` calls `Refresh` once so the
 * slot switches to the claim view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_InventoryForgeSlot : MonoBehaviour
{
	/// <summary>
	/// Timer kind looked up in the user's timer data; one timer per slot type.
	/// </summary>
	public eTimerType type;

	public GameObject goForgeInProgress;
	public GameObject goEmpty;
	public GameObject goLocked;

	public GUI_BuyButton btnSpeedUpGold;
	public Transform btnSpeedUpVideo;
	public Transform btnSelectItem;

	[Header ("Forge Locked")]
	public GUI_BuyButton btnUnlockSlot;
	public GameObject unlockFX;

	[Header ("Forge in progress")]
	public GameObject goForging;
	public GameObject goTokenFxCircle;
	public GameObject goTokenFx6Side;
	public TextMesh lbl_count;

	[Header ("Forge Timer")]
	public GameObject goTimer;
	public GUI_ItemDisplaySlot slot_from;
	public GUI_ItemDisplaySlot slot_to;
	public TextMesh lblForgeTokenCount;
	public TextMesh lblForgeTokenCountTo;
	public TextMesh lbl_timer_video_time;
	public TextMesh lbl_timer_time;
	public Progressbar timer_pb;
	public MeshRenderer timer_pb_renderer;

	[Header ("Completed")]
	public GameObject goCompleted;
	public Transform btnClaim;

	/// <summary>
	/// Index into `User.Me.IsForgeEnabled` and the unlock price table; it must be set to a valid
	/// index before `Refresh` or `OnUpdate` run.
	/// </summary>
	public int idx = -1;

	TimerSaveData timerSaveData;
	IForgeableItem data;
	DReward requirement;
	/// <summary>
	/// Resting local position of `slot_to`, captured in `Awake`, so `Refresh` can move the slot and
	/// still restore it.
	/// </summary>
	Vector3 original_slot_pos = Vector3.zero;

	float updateRechargeCountDown;
	/// <summary>
	/// Guards the one completion refresh in `OnUpdate`; cleared again by `Refresh` while time
	/// remains.
	/// </summary>
	bool isDoneChecked;
	/// <summary>
	/// Starts at -1, which no price equals, so the first `OnUpdate` with a timer always fills the
	/// speed-up button.
	/// </summary>
	int lastGoldPrice = -1;

	void Awake ()
	{
		original_slot_pos = slot_to.transform.localPosition;
	}

	public void Refresh ()
	{
		float timer_countdown = 0;

		// A null result means no forge job is running, which shows the empty view if the slot is
		// unlocked.
		timerSaveData = User.Me.GetTimerSaveData (type);

		goForgeInProgress.SetActive (timerSaveData != null && User.Me.IsForgeEnabled[idx]);
		goEmpty.SetActive (timerSaveData == null && User.Me.IsForgeEnabled[idx]);
		goLocked.SetActive (!User.Me.IsForgeEnabled[idx]);

		data = null;

		if (timerSaveData != null)
		{
			timer_countdown = (float)timerSaveData.GetRechargeCountdown ();
			data = ItemDatas.GetForgeableItem(timerSaveData);

			lbl_timer_time.SetText (Util.GetFormattedTime3 (timer_countdown));
			// The video speed-up time is divided by 60 before display, so 900 shows as 15.
			lbl_timer_video_time.SetText (string.Format (Localization.Localize("TIMER_video_title_2"), (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type) / 60f)));
		}

		slot_to.gameObject.SetActive (data != null);

		if (data != null)
		{
			var from = data.GetConvertFrom ().GetFirstItem();
			var to = data.GetConvertTo ().GetFirstItem();

			slot_to.SetItem (to.Key);
			slot_to.RemoveBackground ();
			slot_to.transform.localScale = new Vector3 (1.3f, 1.3f, 1f);

			lblForgeTokenCount.SetText (string.Format ("x{0}", from.Value));
		}

		// Unlock price for this slot index; the locked view's button is rebuilt on each refresh,
		// whatever the timer state.
		DReward requirement = new DReward ();
		requirement.SetItemAmount (new DItem (eItemID.gold), GameDatas.GetForgeUnlockGoldPrice (idx));
		btnUnlockSlot.Refresh (null, requirement);

		if (timerSaveData != null) {
			goTimer.SetActive (timer_countdown > 0);
			goCompleted.SetActive (timer_countdown <= 0);
			goForging.SetActive (timer_countdown > 0);
			// When finished, the result item slides to x = 0 and keeps its y and z; while forging
			// it sits at the captured position.
			slot_to.transform.localPosition = timer_countdown <= 0 ? new Vector3 (0f, original_slot_pos.y, original_slot_pos.z) : original_slot_pos;

			// A batch of one or less shows no count; a batch of 3 shows "x3".
			if (timerSaveData.extraParam <= 1) {
				lbl_count.SetText (string.Empty);
			} else {
				lbl_count.SetText ("x" + timerSaveData.extraParam);
			}

		}

		// Only re-arming while time remains means the completion refresh in `OnUpdate` fires once
		// per run rather than every frame after it ends.
		if (timer_countdown > 0) {
			isDoneChecked = false;
		}
	}

	public bool IsAvailable()
	{
		// True only for an unlocked slot with no job running.
		return timerSaveData == null && User.Me.IsForgeEnabled[idx];
	}

	public void SetFreeTimer()
	{
		// Needs a running timer; with `isFree` set, the speed-up price in `OnUpdate` and
		// `OnSpeedUpGold` becomes 0.
		timerSaveData.isFree = true;
	}

	public void OnUpdate (bool inputEnabled)
	{
		if (inputEnabled)
		{
			// At most one branch runs per frame, comparing the tapped transform with each button.
			if (GUI_2D.Instance.tappedObject == btnSpeedUpGold.btn)
			{
				GUI_2D.Instance.StartCoroutine (OnSpeedUpGold ());
			}
			else if (GUI_2D.Instance.tappedObject == btnSpeedUpVideo)
			{
				GUI_2D.Instance.StartCoroutine (OnSpeedUpVideo ());
			}
			else if (GUI_2D.Instance.tappedObject == btnUnlockSlot.btn)
			{
				GUI_2D.Instance.StartCoroutine (OnUnlockSlot ());
			}
			else if (GUI_2D.Instance.tappedObject == btnClaim)
			{
				GUI_2D.Instance.StartCoroutine (OnClaim ());
			}
			else if (GUI_2D.Instance.tappedObject == btnSelectItem)
			{
				GUI_2D.Instance.StartCoroutine (OnSelectItem ());
			}
		}

		if (timerSaveData != null)
		{
			updateRechargeCountDown = (float)timerSaveData.GetRechargeCountdown ();

			lbl_timer_time.SetText(Util.GetFormattedTime3 (updateRechargeCountDown));

			// Fraction of time left; for example 30 s left of 120 gives 0.25, and the bar shows
			// 0.75 filled.
			var progress = updateRechargeCountDown / (float)timerSaveData.maxTime;

			timer_pb.SetProgress (1 - Mathf.Clamp01 (progress));

			// The price is recomputed every frame, but the button is rebuilt only when the value
			// changes.
			int goldPrice = timerSaveData.isFree ? 0 : TimerManager.GetEarlyGoldByTime (updateRechargeCountDown, timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type));

			if (lastGoldPrice != goldPrice)
			{
				lastGoldPrice = goldPrice;

				if (requirement == null)
				{
					requirement = new DReward ();
				}

				requirement.SetItemAmount (new DItem (eItemID.gold), goldPrice);
				btnSpeedUpGold.Refresh (null, requirement);
			}

			// Negative progress means the countdown went below zero, so `Refresh` swaps to the
			// completed view.
			if (!isDoneChecked && progress < 0)
			{
				isDoneChecked = true;
				Refresh ();
			}
		}
	}

	IEnumerator OnSpeedUpGold()
	{
		if (timerSaveData != null)
		{
			// The price is computed again at tap time instead of using `lastGoldPrice`, so it
			// matches the time actually left.
			int goldPrice = timerSaveData.isFree ? 0 : TimerManager.GetEarlyGoldByTime (timerSaveData.GetRechargeCountdown (), timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type));

			if (goldPrice == 0)
			{
				SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				// A zero price skips the validating popup and payment and goes straight to the
				// success path.
				yield return OnSpeedUpSuccess (goldPrice);
			}
			else if (User.Me.Inventory.Get (eItemID.gold) >= goldPrice)
			{
				SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_Buy_01);

				yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

				// On success the inventory calls `OnSpeedUpSuccess`, which reads the price back as
				// its first parameter; on failure `OnSpeedUpFailed` closes the popup.
				User.Me.Inventory.ConsumeItem (
					new DReward (new Dictionary<DItem, int>{{new DItem (eItemID.gold), goldPrice}}),
					OnSpeedUpSuccess,
					OnSpeedUpFailed,
					"Speed up forge time ( " + data.GetConvertFrom().GetFirstItem().Key.ItemID + " to " + data.GetConvertTo().GetFirstItem().Key.ItemID,
					goldPrice
				);
			}
			else
			{
				SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);
				// Passes `OnSpeedUpGold` as the retry action together with the shortfall; for a
				// price of 50 with 20 gold held, the popup asks for 30.
				GUI_2D.Instance.StartCoroutine (GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup> (new dOnIEnumerator (OnSpeedUpGold), new DItem (eItemID.gold), goldPrice - User.Me.Inventory.Get(eItemID.gold)));
			}
		}

		yield break;
	}

	IEnumerator OnSpeedUpSuccess(params object[] p)
	{
		int goldPrice = (int)p[0];

		// Runs on the free path as well, where no validating popup was opened.
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return btnSpeedUpGold.PlayBuyFx();

		// Speeding up by the full `maxTime` ensures whatever time is left is cleared, so the timer
		// finishes.
		User.Me.SpeedUpTimer (timerSaveData, (int)timerSaveData.maxTime);

		MenuTutorial.Show(MenuTutorial.eID.forge, 7, false);

		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.RefreshBadges();
		}

		Dictionary<string, object> eventData = new Dictionary<string, object> ()
		{
			{"Type", timerSaveData.type.ToString()},
			{"Tier", ((int)User.LastSelectedTier).ToString()},
			{"UserLevel", User.LastSelectedLevelId.ToString()},
		};

		PluginManager.analytics.TrackEvent (eEvent.TimerFinish, eventData);

		eventData = new Dictionary<string, object>
		{
			{"Placement", "ForgeTimerFinish"},
			{"Tier", ((int)User.LastSelectedTier).ToString()},
			{"UserLevel", User.LastSelectedLevelId.ToString()},
			{"Gold", goldPrice},
			{"ConvertTo", data.GetConvertTo().GetFirstItem().Key.ItemID.ToString()},
			{"ConvertFrom", data.GetConvertFrom().GetFirstItem().Key.ItemID.ToString()},
		};

		PluginManager.analytics.TrackEvent(eEvent.SpendGold, eventData);
	}

	void OnSpeedUpFailed(string message)
	{
		GUI_2D.Instance.StartCoroutine (GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	IEnumerator OnSpeedUpVideo()
	{
		SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);

		if (PluginManager.ads.HasCachedRewardedVideo())
		{
			CGame.lastVideoAdLocation = "SpeedUpForge";
			// Stored so the game runs `OnTimerVideoEnded` once the rewarded video completes;
			// without a cached video, only a warning is shown.
			CGame.LastVideoAction = OnTimerVideoEnded;

			PluginManager.ads.ShowRewardedVideo();

			var data = new Dictionary<string, object>
			{
				{"Placement", "ForgeTimer"},
				{"LevelID", User.LastSelectedLevelId},
				{"Tier", (int)User.LastSelectedTier}
			};

			PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, data);
		}
		else
		{
			yield return GUI_2D.Instance.ShowVideoWarning ();
		}
	}

	IEnumerator OnTimerVideoEnded()
	{
		User.AddVipPoint ((int)VIPSystem.VIP_POINTS_REWARDED_VIDEO, eRewardType.VideoReward);

		if (timerSaveData != null)
		{
			// Cuts the configured video time from the timer instead of finishing it, unlike the
			// gold speed-up.
			User.Me.SpeedUpTimer (timerSaveData, (int)GameDatas.GetVideoSpeedUpTime(timerSaveData.type));
		}

		GUI_2D.Instance.RefreshStartGame();

		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.RefreshBadges();
		}

		yield return 0;
	}

	IEnumerator OnUnlockSlot()
	{
		if (!User.Me.IsForgeEnabled[idx])
		{
			// Same three-way flow as the speed-up: free, paid after validation, or a not-enough
			// popup without a retry action.
			int goldPrice = GameDatas.GetForgeUnlockGoldPrice (idx);

			if (goldPrice == 0)
			{
				SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				yield return OnUnlockSlotSuccess (goldPrice);
			}
			else if (User.Me.Inventory.Get (eItemID.gold) >= goldPrice)
			{
				SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_Buy_01);

				yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

				User.Me.Inventory.ConsumeItem (
					new DReward (new Dictionary<DItem, int>{{new DItem (eItemID.gold), goldPrice}}),
					OnUnlockSlotSuccess,
					OnUnlockSlotFailed,
					"Unlock another forge slot (" + idx + ")",
					goldPrice
				);
			}
			else
			{
				SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_01);
				yield return GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup> (new DItem (eItemID.gold), goldPrice - User.Me.Inventory.Get(eItemID.gold));
			}
		}

		yield break;
	}

	IEnumerator OnUnlockSlotSuccess(params object[] p)
	{
		int goldPrice = (int)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		var anim = GetComponent<Animation> ();

		if (anim != null)
		{
			anim.Play ();
		}

		yield return btnUnlockSlot.PlayBuyFx();

		// The unlock flag is set only after the effects finish, and `Refresh` then shows the empty
		// view for the newly opened slot.
		User.Me.IsForgeEnabled [idx] = true;
		User.Me.AddForgeToBulk ();
		User.Me.Inventory.OnParamChanged ();
		CGame.needToSaveUserData = true;

		Refresh ();

		SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_Button_Buy_01);
		unlockFX.gameObject.SetActive (true);
	}

	void OnUnlockSlotFailed(string message)
	{
		GUI_2D.Instance.StartCoroutine (GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	IEnumerator OnClaim()
	{
		// Re-reads the timer before claiming so the completion uses current data, not the copy
		// from the last refresh.
		timerSaveData = User.Me.GetTimerSaveData (type);

		if (timerSaveData != null)
		{
			yield return User.CompleteTimer (timerSaveData, true);
		}
	}

	IEnumerator OnSelectItem()
	{
		var useItem = new dUseItem (OnUseSelectedItem);
		// The list offers tokens and socketable items, and passes this slot's index through to
		// `OnUseSelectedItem`.
		yield return GUI_2D.Instance.ShowIE<GUI_ItemList_Popup> (new HashSet<eItemCategory> (new eItemCategoryComparer ()) {
			eItemCategory.token,
			eItemCategory.socketableGeneralItem,
			eItemCategory.socketableWarItem
		}, useItem, idx, true);
	}

	IEnumerator OnUseSelectedItem(DItem item, int slot)
	{
		if (item != null)
		{
			// A null item, a locked forge or an item with no forgeable conversion leaves the list
			// popup open and does nothing.
			if (!User.Me.IsForgeUnlocked ())
			{
				yield break;
			}

			var tokenConvert = ItemDatas.GetForgeableItemByFromItem (item);

			if (tokenConvert != null && tokenConvert.IsForgeable ())
			{
				yield return GUI_2D.Instance.CloseIE<GUI_ItemList_Popup> ();
				// Closes the list, opens the forge screen, then starts the conversion in the slot
				// the list returned.
				yield return GUI_2D.Instance.OnForge ();
				yield return GUI_2D.Instance.Get<GUI_Inventory_ForgePage> ().OnForgeItem (tokenConvert, slot);
			}
		}

		yield break;
	}
}
