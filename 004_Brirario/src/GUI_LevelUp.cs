/*
 * Shows the popup after a story tier is completed. It sets the stage label and tier visuals,
 * grants a filtered copy of the game mode's reward, and then reveals each granted item as a card.
 * Input stays off until every card has appeared, and only then is the completion tracked for
 * analytics. The coroutine then waits until the popup closes. Tapping btn_share runs OnContinue,
 * which closes the popup once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_LevelUp : GUI_Base
{
	public Transform btn_share;
	public TextMesh lbl_level;
	public MeshRenderer msh_tier_bgr;
	public ZZSprite zz_tier_icon;
	public Animation animShow;
	public GameObject cardParent;

	eTier tier;

	GameMode gameMode;

	public override IEnumerator Show(params object[] values)
	{
		if (User.IsMusicEnabled)
			SoundManager.Instance.PlayMenuMusic(true);

		gameObject.SetActive(false);

		inputEnabled = false;

		OnCloseAction = OnContinue;

		tier = User.LastSelectedTier;
		int level = User.Me.GetActualmissionLevel(tier);
		// Tier values at or above SPECIAL_VEHICLE_1 carry a vehicle index as an offset. For
		// example, SPECIAL_VEHICLE_1 + 2 looks up vehicle data 2 and uses that vehicle's tier for
		// the visuals.
		if ((int)tier>= (int)eTier.SPECIAL_VEHICLE_1 ) {
			int _idWithOffset = (int)tier - (int)eTier.SPECIAL_VEHICLE_1;
			VehicleDatas _vd= VehicleDatas.GetVehicleDatas(_idWithOffset);
			if (_vd != null)
				tier = _vd.tier;
		}

		// The label shows the level minus one, so a stored level of 5 is shown as stage 4.
		lbl_level.SetText(string.Format(Localization.Localize("LEVELUP_stage"), " " + (level- 1)));

		TierData td = CGame.Instance.storage.GetTierData(tier);
		if (td != null)
		{
			msh_tier_bgr.material.color = td.bgColor;
			zz_tier_icon.Set(td.spriteId);
		}

		// values[0] must be a GameMode; any other argument makes this cast throw.
		gameMode = (GameMode)values[0];

		DReward reward = gameMode.GetReward();

		// refill story energy reward
		reward.AddItem(new DItem(eItemID.refillStoryEnergy, 0), 1);
		
		DReward showReward = new DReward();
		foreach (DItem item in reward.Items.Keys) 
		{
			// Only item kinds outside this list with a positive count are kept. The refill item
			// added above is not excluded, so it is granted and shown.
			if (item.ItemID != eItemID.none &&
				item.ItemID != eItemID.gameMode_challenge &&
				item.ItemID != eItemID.gameMode_endurance &&
				item.ItemID != eItemID.gameMode_explore &&
				item.ItemID != eItemID.gameMode_turret &&
				item.ItemID != eItemID.gameMode_pvp &&
				item.ItemID != eItemID.guild &&
				item.ItemID != eItemID.doubleCoin &&
				item.ItemID != eItemID.doubleCoinTime &&
				item.ItemID != eItemID.noAds &&
				item.ItemID != eItemID.specialVehicle &&
				item.ItemID != eItemID.tier &&
				item.ItemID != eItemID.forge &&
				item.ItemID != eItemID.bountySystem &&
				item.ItemID != eItemID.car_series &&
				item.ItemID != eItemID.vehicle &&
				item.ItemID != eItemID.weapon &&
				reward.Items[item] > 0)
					showReward.AddItem(item, reward.Items[item]);
		}
		// Only the filtered showReward is passed here, so the excluded item kinds in the original
		// reward are not granted by this call.
		User.Me.Inventory.AddReward(showReward, 0, gameMode.GetPrestigePointReward(), User.Me.Inventory.OnAddRewardSuccess, User.Me.Inventory.OnAddRewardFailed, eRewardType.StoryTierCompleted);

		gameObject.SetActive(false);

		yield return new WaitForSeconds(0.33f);

		yield return base.Show();

		inputEnabled = false;

		////// show reward animation  ////

		if(cardParent == null)
		{
			yield break;
		}

		// Cards are spaced 160 units apart and centered on zero. For example, with 3 items startX
		// begins at -160, which gives positions -160, 0 and 160.
		float startX = showReward.Items.Count * -80 + 80;

		foreach (KeyValuePair<DItem, int> it in showReward.Items) {

			// This is checked again on every card because the parent can be destroyed during the
			// waits between cards.
			if(cardParent == null)
			{
				yield break;
			}

			GUI_ItemDisplay reward_item = GUI_ItemDisplay.Spawn(cardParent.transform);
			reward_item.Set(it.Key, it.Value);
			reward_item.transform.parent = cardParent.transform;
			reward_item.transform.localPosition = new Vector3(startX, 0, 0);
			startX += 160f;

			reward_item.transform.localScale = V3.one;
			reward_item.PlayParticle();

			yield return new WaitForSeconds(0.3f);
		}

		inputEnabled = true;

		///////// tracking
		QuestSystem.OnEvent(Mission.eType.CompleteStoryLevelCount, 1);
		
		// If a level was stored, its analytics are sent and both keys are deleted, so a later
		// popup won't report them again. Otherwise the last selected level and tier are reported.
		int LastPlayedLevel = PlayerPrefs.GetInt("LastPlayedLevel", -1);
		int LastPlayerTier = PlayerPrefs.GetInt("LastPlayedTier", -1);
		if(LastPlayedLevel != -1)
		{
			Dictionary<string, object> analytics = GameLogic.GetLevelAnalytics(LastPlayedLevel, LastPlayerTier);
			PlayerPrefs.DeleteKey("LastPlayedLevel");
			PlayerPrefs.DeleteKey("LastPlayedTier");
			Debug.Log("levelcompleted");
			PluginManager.analytics.TrackEvent(eEvent.LevelCompleted, analytics);
		}
		else
		{
			Dictionary<string, object> analytics = new Dictionary<string, object>{ { "LevelID", User.LastSelectedLevelId }, { "Tier", (int)User.LastSelectedTier } };
			Debug.Log("levelcompleted2");
			PluginManager.analytics.TrackEvent(eEvent.LevelCompleted, analytics);
		}

		// Keeps the coroutine alive until the popup is hidden, so anything yielding on Show waits
		// for it to close.
		while (isShown)
			yield return null;
	}

	protected override void Update()
	{
		base.Update();

		if (GUI_2D.Instance.tappedObject != null && inputEnabled && GUI_2D.Instance.tappedObject == btn_share)
		{
			GUI_2D.Instance.StartCoroutine(OnContinue());
		}
	}

	public override IEnumerator PlayShowAnim()
	{
		float time = animShow.GetClip("GUI_LevelUp_PopUp_Show").length;
		animShow.Play("GUI_LevelUp_PopUp_Show");
		yield return new WaitForSeconds(time);
	}

	private IEnumerator OnContinue()
	{
		// Clearing inputEnabled before closing makes repeated taps close the popup only once.
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

			yield return GUI_2D.Instance.CloseIE(this);
		}
	}
}
