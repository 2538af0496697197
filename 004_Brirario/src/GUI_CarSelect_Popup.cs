/*
 * Shows a scrollable row of vehicle cards for a game mode, lets the player pick one, and then
 * moves on to weapon selection, game start, the garage or the car store. Show reads the mode and
 * the role flags, copies the user's role vehicle IDs into temporary fields, builds the cards in
 * InitSlots, and slides the list in with ScrollInToCar. The current pick is kept in the static
 * SelectedVehicle and also written to a role-specific temporary ID or to the user's persisted
 * selected vehicle. Refresh must run after each selection change, because it decides which action
 * buttons and requirement icons are visible. The static lastStoryGameMode carries the mode across
 * a garage visit so that OnClose can reopen the matching menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUI_CarSelect_Popup : GUI_Base
{
	/// <summary>
	/// Card layout in container space: card i sits at FIRST_POS_X + CARD_WIDTH * i, and the list
	/// starts offset by SCROLL_LIST_WIDTH so that it can slide in from the right.
	/// </summary>
	public const float FIRST_POS_X = 185f;
	public const float CARD_WIDTH = 280f;
	public const float SCROLL_LIST_WIDTH = 1000f;

	public GameObject goAnim;

	[Header("Navigation")]
	public Transform btnClose;
	public Transform goContinueBig;
	public Transform btnContinueBig;
	public Transform goUpgradeCarBig;
	public Transform btnUpgradeCarBig;
	public Transform goBuyCar;
	public Transform btnBuyCar;
	public Transform goContinueSmall;
	public Transform btnContinueSmall;
	public Transform goUpgradeCarSmall;
	public Transform btnUpgradeCarSmall;
	/// <summary>
	/// Points to either the big or the small continue group, as chosen by Refresh.
	/// </summary>
	[HideInInspector]
	public Transform goContinue;
	/// <summary>
	/// Points to either the big or the small upgrade group, as chosen by Refresh.
	/// </summary>
	[HideInInspector]
	public Transform goUpgradeCar;

	[Header("Recommendation")]
	public GameObject goRecommendation;
	/// <summary>
	/// Captured at the start of Show, before Refresh can move Armor into Fuel's place; capturing
	/// them later would record the moved position.
	/// </summary>
	Vector3 armorOriginalPos;
	Vector3 fuelOriginalPos;
	public Transform Armor;
	public Transform Fuel;
	public TextMesh lblRecommendationArmor;
	public TextMesh lblRecommendationFuel;
	public TextMesh lblRecommendation;

	[System.NonSerialized]
	public GameMode gameMode;

	[System.NonSerialized]
	public static VehicleDatas SelectedVehicle = null;
	[System.NonSerialized]
	public static GUI_BattleCard_Vehicle SelectedSlot;
	[System.NonSerialized]
	public List<GUI_BattleCard_Vehicle> slots = new List<GUI_BattleCard_Vehicle>();
	public MeshRenderer RecomendedGradient;
	public GUI_ScrollList_Simple scrollList;

	public AnimationCurve scrollInCurve;
	private float scrollSpeed = 3f;
	/// <summary>
	/// Role flags taken from Show's arguments. They decide which temporary ID a selection writes to
	/// and which vehicles InitSlots leaves out.
	/// </summary>
	bool selectDefender;
	bool selectAttacker;
	bool selectCentralDefender;
	int buildingID;
	/// <summary>
	/// The filtered and sorted vehicles, in the same order as slots.
	/// </summary>
	List<VehicleDatas> vhcd;

	/// <summary>
	/// Only positive upgrade recommendations found by Refresh overwrite these statics.
	/// </summary>
	public static int requirementValueFuel;
	public static int requirementValueArmor;
	public static eTier requirementValueTier;
	/// <summary>
	/// Set by OnGarage and consumed by OnClose to return to the menu the player came from.
	/// </summary>
	public static GameMode lastStoryGameMode;

	public override IEnumerator Show(params object[] values)
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		armorOriginalPos = Armor.localPosition;
		fuelOriginalPos = Fuel.localPosition;

		gameObject.SetActive(true);
		// Closing through the base class also goes through OnClose, so the return-to-menu logic
		// runs there too.
		OnCloseAction = OnClose;
		CGame.needToLoadNewScreen = true;
		gameMode = (GameMode)values[0];

		// Role choices made in this popup only change these temporary copies. The persisted role
		// IDs stay untouched here.
		User.Me.TempDefensiveVehicleID = User.Me.DefensiveVehicleID;
		User.Me.TempAttackingVehicleID = User.Me.AttackingVehicleID;
		User.Me.TempCentralDefensiveVehicleID = User.Me.CentralDefensiveVehicleID;
		VehicleDatas vd = null;

		// Each flag is assigned only when its argument is a bool, so an omitted argument leaves
		// the field as it is.
		if (values.Length > 1 && values[1] != null && values[1] is bool)
		{
			selectDefender = (bool)values[1];
		}

		if (values.Length > 2 && values[2] != null && values[2] is bool)
		{
			selectAttacker = (bool)values[2];
		}

		if (values.Length > 3 && values[3] != null && values[3] is bool)
		{
			selectCentralDefender = (bool)values[3];
		}

		if (values.Length > 4 && values[4] != null )
		{
			// A direct unboxing cast: the argument must be a boxed int, or this throws.
			buildingID = (int)values[4];
		}

		if (selectDefender)
		{
			vd = VehicleDatas.GetVehicleDatas(User.Me.TempDefensiveVehicleID);
		}
		else if (selectAttacker)
		{
			vd = VehicleDatas.GetVehicleDatas(User.Me.TempAttackingVehicleID);
		}
		else if (selectCentralDefender)
		{
			vd = VehicleDatas.GetVehicleDatas(User.Me.TempCentralDefensiveVehicleID);
		}
		else
		{
			vd = VehicleDatas.GetVehicleDatas(User.Me.SelectedVehicle);
		}

		// If the remembered vehicle is not allowed in this mode, CheckVehicle is awaited before
		// the cards are built.
		if (vd != null && !gameMode.IsVehicleAvailable(vd))
		{
			yield return User.Me.CheckVehicle(gameMode);
		}

		yield return InitSlots();

		// On réinit son scrolling pour être sur la première position
		Refresh();
		// User scrolling stays off until the slide-in finishes. Placing the container at x = 1000
		// puts the cards off-screen to the right, where the slide starts.
		scrollList.isScrollingEnabled = false;
		scrollList.container.localPosition = new Vector3(SCROLL_LIST_WIDTH, 0, scrollList.container.localPosition.z);

		gmTier = gameMode.tier;
		yield return base.Show(values);
		// Input stays off through the open animation and the slide-in, and is switched back on
		// only at the end of Show.
		inputEnabled = false;

		// Wait to show popup (animation ongoing...)
		yield return new WaitForSeconds(0.25f);

		if (slots.Count > 0)
		{
			// Falls back to the first card when no slot is recorded.
			yield return ScrollInToCar(SelectedSlot != null ? SelectedSlot : slots[0]);
		}

		scrollList.isScrollingEnabled = true;

		MenuTutorial.Show(MenuTutorial.eID.welcome, 4, false);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeChallenge, 2, false);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeEndurance, 2, false);

		// The fuel-upgrade tutorial is shown only at tier 1 mission level 2, when it is not yet
		// done and at least two fuel or armor upgrade notifications are pending. At higher levels,
		// the fuel, armor and customization tutorials are force-completed instead.
		if (User.Me.ActualTutorialId == MenuTutorial.eID.upgradeFuel || User.Me.ActualTutorialId == 0)
		{
			if (!User.Me.IsCompletedTutorial(MenuTutorial.eID.upgradeFuel) &&
				User.Me.GetUpgradeNotificationCount(eVehicleParameters.fuel) + User.Me.GetUpgradeNotificationCount(eVehicleParameters.armor) >= 2
				&& GUI_2D.Instance.Get<GUI_Garage>() == null && User.Me.GetActualmissionLevel(eTier.tier1) > 1)
			{
				if (User.Me.GetActualmissionLevel(eTier.tier1) == 2)
				{
					User.Me.ActualTutorialId = MenuTutorial.eID.upgradeFuel;
					MenuTutorial.Show(MenuTutorial.eID.upgradeFuel, 0, false);
				}
				else
				{
					User.Me.ForceCompleteTutorial(MenuTutorial.eID.upgradeFuel);
					User.Me.ForceCompleteTutorial(MenuTutorial.eID.upgradeArmor);
					User.Me.ForceCompleteTutorial(MenuTutorial.eID.customization);
				}
			}
		}

		yield return new WaitForSeconds(0.1f);
		inputEnabled = true;
	}

	private IEnumerator ScrollInToCar(GUI_BattleCard_Vehicle actual)
	{
		Vector3 cp = scrollList.container.localPosition;
		if (actual != null)
		{
			// Target offset that brings the card's x to 500 in container space. For example, card
			// 2 sits at 185 + 560 = 745, so x1 = -245, which is then clamped to the current scroll
			// range.
			float x1 = 500f - actual.transform.localPosition.x;
			x1 = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);
			// The maximum is raised only after x1 is clamped, so that the start position of 1000
			// set by Show survives the clamp on the next line.
			scrollList.maxContainerPos = SCROLL_LIST_WIDTH;
			float x0 = Mathf.Clamp(cp.x, scrollList.minContainerPos, scrollList.maxContainerPos);
			float t = 0f;
			while (t < 1f)
			{
				// t advances by deltaTime * 3, so the slide takes about a third of a second. The
				// curve output is clamped, so the motion never overshoots x0 or x1.
				t = Mathf.Clamp01(t + Time.deltaTime * scrollSpeed);
				cp.x = Mathf.Lerp(x0, x1, Mathf.Clamp01(scrollInCurve.Evaluate(t)));
				scrollList.container.localPosition = cp;
				yield return null;
			}

			// Snaps exactly to the target in case the last frame fell short of it.
			cp.x = x1;
			scrollList.container.localPosition = cp;
		}
		else
		{
			float x1 = scrollList.maxContainerPos;
			scrollList.maxContainerPos = SCROLL_LIST_WIDTH;
			float x0 = Mathf.Clamp(cp.x, scrollList.minContainerPos, scrollList.maxContainerPos);
			float t = 0;
			while (t < 1f)
			{
				t = Mathf.Clamp01(t + Time.deltaTime * scrollSpeed);
				cp.x = Mathf.Lerp(x0, x1, Mathf.Clamp01(scrollInCurve.Evaluate(t)));
				scrollList.container.localPosition = cp;
				yield return null;
			}
			cp.x = x1;
			scrollList.container.localPosition = cp;
		}

		// Resets the maximum to 0, so that user scrolling cannot drag the list right of its start.
		scrollList.maxContainerPos = 0;
	}

	//--------------------------------
	// CLASS METHODS
	//-------------------------------- 
	protected override void Update()
	{
		base.Update();

		if (inputEnabled && GUI_2D.Instance.tappedObject != null)
		{
			if (GUI_2D.Instance.tappedObject == btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else if (GUI_2D.Instance.tappedObject == btnContinueBig || GUI_2D.Instance.tappedObject == btnContinueSmall)
			{
				GUI_2D.Instance.StartCoroutine(OnContinue());
			}
			else if (GUI_2D.Instance.tappedObject == btnUpgradeCarBig || GUI_2D.Instance.tappedObject == btnUpgradeCarSmall)
			{
				GUI_2D.Instance.StartCoroutine(OnGarage());
			}
			else if (GUI_2D.Instance.tappedObject == btnBuyCar)
			{
				GUI_2D.Instance.StartCoroutine(OnGarage());
			}
			else
			{

				// Each card's background acts as its button. A tap on it starts OnSelect for that
				// card.
				foreach (GUI_BattleCard_Vehicle slot in slots)
				{
					if (GUI_2D.Instance.tappedObject == slot.btnBgr)
					{
						GUI_2D.Instance.StartCoroutine(OnSelect(slot));
					}
				}
			}
		}
	}

	public override void OnReactivate()
	{
		base.OnReactivate();
		// Started as a separate coroutine. It does anything only when InitSlots left
		// SelectedVehicle null.
		GUI_2D.Instance.StartCoroutine(CheckSelectedVehicle());

		scrollList.maxContainerPos = 0f;
		scrollList.SetScrollPositionX(0);

		// Passing true also makes each card refresh its vehicle data, so changes made in the
		// garage show up here.
		Refresh(true);
	}

	private IEnumerator InitSlots()
	{
		// Old cards are destroyed before the list is rebuilt, so repeated calls never stack
		// duplicate cards.
		for (int i = 0; i < slots.Count; i++)
		{
			Destroy(slots[i].gameObject);
		}

		slots.Clear();

		if (gameMode.LevelMode == eLevelMode.pvp)
		{
			// In PvP, the vehicle last used in this tournament becomes the selection if the player
			// still owns it. Otherwise the mode's first available car is chosen.
			PVPSaveData psd = User.Me.GetPVPSaveData(((GMPvP)gameMode).tournamentData.ID);
			if (User.Me.Inventory.HasVehicle(psd.LastSelectedVehicle))
			{
				if (User.Me.SelectedVehicle != psd.LastSelectedVehicle)
				{
					User.Me.SetSelectedVehicle(psd.LastSelectedVehicle);
				}
			}
			else
			{
				yield return User.Me.SetSelectedVehicle(gameMode.GetFirstAvailableCar());
			}
		}
		else if (selectDefender)
		{
			// Each role's temporary ID falls back to the mode's first available car when it is
			// unknown or not allowed in this mode.
			VehicleDatas vd = VehicleDatas.GetVehicleDatas(User.Me.TempDefensiveVehicleID);
			if (vd == null || !gameMode.IsVehicleAvailable(vd))
			{
				User.Me.TempDefensiveVehicleID = gameMode.GetFirstAvailableCar();
			}
		}
		else if (selectCentralDefender)
		{
			VehicleDatas vd = VehicleDatas.GetVehicleDatas(User.Me.TempCentralDefensiveVehicleID);
			if (vd == null || !gameMode.IsVehicleAvailable(vd))
			{
				User.Me.TempCentralDefensiveVehicleID = gameMode.GetFirstAvailableCar();
			}
		}
		else if (selectAttacker)
		{
			VehicleDatas vd = VehicleDatas.GetVehicleDatas(User.Me.TempAttackingVehicleID);
			if (vd == null || !gameMode.IsVehicleAvailable(vd))
			{
				User.Me.TempAttackingVehicleID = gameMode.GetFirstAvailableCar();
			}
		}
		else
		{
			VehicleDatas vhcData = VehicleDatas.GetVehicleDatas(User.Me.SelectedVehicle);
			if (vhcData == null || !gameMode.IsVehicleAvailable(vhcData))
			{
				yield return User.Me.SetSelectedVehicle(gameMode.GetFirstAvailableCar());
			}
		}
		
		// Keeps only the vehicles that are enabled for the user and allowed by the mode.
		List<VehicleDatas> vhcd_raw = VehicleDatas.GetSortedVehicleDatas();
		vhcd = new List<VehicleDatas>();

		for (int i = 0; i < vhcd_raw.Count; ++i)
		{
			if (!User.Me.IsVehicleEnabled(vhcd_raw[i]))
				continue;

			if (gameMode != null)
			{
				if (!gameMode.IsVehicleAvailable(vhcd_raw[i]))
				{
					continue;
				}
			}

			// A vehicle already assigned to another guild-war role is left out, so one car cannot
			// fill two roles. The central defender is considered only while the player is in the
			// central building.
			if (selectDefender && GuildWarManager.Instance.IsMyPlayerInCentralBuilding() && vhcd_raw[i].vehicleID == User.Me.TempCentralDefensiveVehicleID)
			{
				continue;
			}

			if (selectCentralDefender && vhcd_raw[i].vehicleID == User.Me.TempDefensiveVehicleID)
			{
				continue;
			}

			if (selectAttacker && (vhcd_raw[i].vehicleID == User.Me.TempDefensiveVehicleID || (GuildWarManager.Instance.IsMyPlayerInCentralBuilding() && vhcd_raw[i].vehicleID == User.Me.TempCentralDefensiveVehicleID)))
			{
				continue;
			}

			vhcd.Add(vhcd_raw[i]);
		}

		// Owned vehicles come first. Within the owned group and within the unowned group, the
		// order is ascending GetSortValue.
		vhcd.Sort((VehicleDatas i, VehicleDatas j) => 
		{
			bool a = User.Me.Inventory.HasVehicle(i.vehicleID);
			bool b = User.Me.Inventory.HasVehicle(j.vehicleID);
			if (a == b)
			{
				return i.GetSortValue().CompareTo(j.GetSortValue());
			}
			else if (a)
			{
				return -1;
			}
			else
			{
				return 1;
			}
		});
		// Cleared so that CheckSelectedVehicle picks a fresh vehicle from the rebuilt list.
		SelectedVehicle = null;
		SelectedSlot = null;
		for (int i = 0; i < vhcd.Count; i++)
		{
			GUI_BattleCard_Vehicle slot = GUI_BattleCard_Vehicle.Spawn(scrollList.container);

			slot.Init(
				User.Me.Inventory.GetVehicle(vhcd[i].vehicleID),
				User.Me.Inventory.GetParts(vhcd[i].vehicleID),
				gameMode,
				selectDefender,
				selectAttacker,
				selectCentralDefender,
				false
				);
			// Even-indexed cards sit at z = 0 and odd ones at z = -2, so neighbouring cards are at
			// different depths. For example, card 3 is at x = 185 + 840 = 1025, z = -2.
			slot.transform.localPosition = new Vector3(FIRST_POS_X + CARD_WIDTH * i, 0f, i % 2 == 0 ? 0f : -2);
			slots.Add(slot);
		}

		yield return CheckSelectedVehicle();

		// Left scroll limit. For example, 4 cards give 1000 - 840 - 370 = -210. With 3 or fewer
		// cards the value is at least 0, so it is clamped to 0 and the list cannot scroll left.
		scrollList.minContainerPos = Mathf.Min(SCROLL_LIST_WIDTH + (1 - vhcd.Count) * CARD_WIDTH - 370, 0f);
	}

	public void Refresh(bool needToRefreshVehicle = false)
	{
		// Every call clears SelectedSlot.
		SelectedSlot = null;

		foreach (GUI_BattleCard_Vehicle slot in slots)
		{
			slot.Refresh(needToRefreshVehicle);
		}

		// All action buttons are hidden first, and the big variants are the default. With no
		// SelectedVehicle, none of them reappears.
		goContinueBig.gameObject.SetActive(false);
		goContinueSmall.gameObject.SetActive(false);
		goUpgradeCarBig.gameObject.SetActive(false);
		goUpgradeCarSmall.gameObject.SetActive(false);
		goBuyCar.gameObject.SetActive(false);
		goContinue = goContinueBig;
		goUpgradeCar = goUpgradeCarBig;
		RecomendedGradient.enabled = false;

		if (SelectedVehicle != null)
		{

			if (User.Me.Inventory.HasVehicle(SelectedVehicle.vehicleID))
			{
				// A positive fuel or armor recommendation from the upgrade logic switches the
				// popup from a plain continue button to upgrade prompts.
				bool needRecommendationStatsUpgrade = true;
				var logic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.car_fuel);
				if (logic.GetProperties().recommendation_value > 0)
				{
					needRecommendationStatsUpgrade = false;
					requirementValueFuel = (int)logic.GetProperties().recommendation_value;
					requirementValueTier = SelectedVehicle.tier;
				}

				var logic2 = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.car_armor);
				if (logic2.GetProperties().recommendation_value > 0)
				{
					needRecommendationStatsUpgrade = false;
					requirementValueArmor = (int)logic2.GetProperties().recommendation_value;
					requirementValueTier = SelectedVehicle.tier;
				}

				if (needRecommendationStatsUpgrade)
				{
					goContinue.gameObject.SetActive(true);

				}
				else
				{
					// With USE_REQUIREMENT, only the big upgrade button is shown. Otherwise the
					// small continue and small upgrade buttons are shown side by side.
					if (GameDatas.USE_REQUIREMENT)
					{
						goUpgradeCar.gameObject.SetActive(true);
					}
					else
					{
						goContinue = goContinueSmall;
						goUpgradeCar = goUpgradeCarSmall;
						//tout le temps actif
						goContinue.gameObject.SetActive(true);
						goUpgradeCar.gameObject.SetActive(true);
					}

					RecomendedGradient.enabled = true;
				}
			}
			else
			{
				// An unowned vehicle only offers the buy button, which leads to OnGarage.
				goBuyCar.gameObject.SetActive(true);
			}
		}

		lblRecommendationFuel.SetText("-");
		lblRecommendationArmor.SetText("-");
		goRecommendation.SetActive(false);

		// Fuel and armor mission requirements with a positive param fill their label and show
		// their icon. The recommendation panel appears if either one does.
		List<MissionRequirement> missions = gameMode.GetMissionRequirements();

		bool isBrokenArmor = false;
		bool isBrokenFuel = false;

		foreach (MissionRequirement missionReq in missions)
		{
			if (missionReq.rType == RequirementType.fuel)
			{
				if (missionReq.param > 0)
				{
					lblRecommendationFuel.SetText("" + missionReq.param);
					isBrokenFuel = true;
					Fuel.gameObject.SetActive(isBrokenFuel);
					goRecommendation.SetActive(true);
				}
			}
			if (missionReq.rType == RequirementType.armor)
			{
				if (missionReq.param > 0)
				{
					lblRecommendationArmor.SetText("" + missionReq.param);
					isBrokenArmor = true;
					Armor.gameObject.SetActive(isBrokenArmor);
					goRecommendation.SetActive(true);
				}
			}
		}

		Fuel.gameObject.SetActive(isBrokenFuel);
		Armor.gameObject.SetActive(isBrokenArmor);
		// When no fuel requirement is shown, Armor takes Fuel's original spot. For example, a
		// mission needing only armor 50 hides Fuel and shows "50" in the first position.
		if (!isBrokenFuel)
		{
			Armor.localPosition = fuelOriginalPos;
		}
		else
		{
			Armor.localPosition = armorOriginalPos;
		}
	}

	private IEnumerator CheckSelectedVehicle()
	{
		// Picks the first vehicle in sorted order that is owned or unlocked, and stores it in the
		// role's temporary ID or as the persisted selection. Refresh runs even when no vehicle
		// qualifies.
		if (SelectedVehicle == null && vhcd != null)
		{
			for (int i = 0; i < vhcd.Count; i++)
			{
				if (User.Me.Inventory.HasVehicle(vhcd[i].vehicleID) || User.Me.IsVehicleUnlocked(vhcd[i]))
				{
					SelectedVehicle = vhcd[i];
					if (selectDefender)
					{
						User.Me.TempDefensiveVehicleID = vhcd[i].vehicleID;
					}
					else if (selectAttacker)
					{
						User.Me.TempAttackingVehicleID = vhcd[i].vehicleID;
					}
					else if (selectCentralDefender)
					{
						User.Me.TempCentralDefensiveVehicleID = vhcd[i].vehicleID;
					}
					else
					{
						yield return User.Me.SetSelectedVehicle(vhcd[i].vehicleID);
					}
					break;
				}
			}
			Refresh();

		}
	}

	public IEnumerator OnClose()
	{
		// The inputEnabled guard makes repeated taps during the close do nothing.
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE(this);

			// Asks the open guild-war attack popup to recheck its attacker vehicle and weapon once
			// this popup has closed.
			if (selectAttacker && GUI_2D.Instance.Get<GUI_GuildWar_AttackPopup>() != null)
			{
				GUI_2D.Instance.Get<GUI_GuildWar_AttackPopup>().CheckAttackerVehicleAndWeapon();
			}

			//on reviens d'une popup, on doit revenir a notre place initial
			if (lastStoryGameMode != null && GUI_2D.Instance.GetGUICount() == 0)
			{
				//donc on retourne sur le menu du levelmode
				switch (lastStoryGameMode.LevelMode)
				{
					case eLevelMode.level:
						yield return GUI_2D.Instance.ShowIE<GUI_Story_Tier>(lastStoryGameMode.tier);
						break;
					case eLevelMode.challenge:
					case eLevelMode.turret:
						// Challenge opens the events screen with 1, and turret opens it with 0.
						// Other level modes reopen nothing.
						yield return GUI_2D.Instance.ShowIE<GUI_Events>(lastStoryGameMode.LevelMode == eLevelMode.challenge ? 1 : 0);
						break;
					case eLevelMode.endurance:
						yield return GUI_2D.Instance.ShowIE<GUI_Endurance>();
						break;
				}
			}
			lastStoryGameMode = null;
		}
	}

	public IEnumerator OnContinue()
	{

		// Continue proceeds only with a selected vehicle that is owned and allowed in this mode.
		// It also needs input to be enabled.
		if (SelectedVehicle == null
		   || !User.Me.Inventory.HasVehicle(SelectedVehicle.vehicleID))
		{

			yield break;
		}

		VehicleDatas vhcd = VehicleDatas.GetVehicleDatas(SelectedVehicle.vehicleID);
		if (vhcd == null || !gameMode.IsVehicleAvailable(vhcd))
		{
			yield break;
		}

		if (!inputEnabled)
		{
			yield break;
		}

		inputEnabled = false;
		lastStoryGameMode = null;
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

		switch (gameMode.LevelMode)
		{
			case eLevelMode.pvp:

				// In PvP, the chosen car is remembered per tournament, so InitSlots can preselect
				// it next time.
				PVPSaveData psd = User.Me.GetPVPSaveData(((GMPvP)gameMode).tournamentData.ID);
				psd.LastSelectedVehicle = SelectedVehicle.vehicleID;
				break;
		}

		WeaponDatas wd = WeaponDatas.GetDatas(2001);
		if (wd != null)
		{
			// Weapon selection comes next when the mode enables weapons and either that weapon is
			// unlocked or the tier is not tier 1. The role flags and buildingID are passed on.
			if (User.Me.IsWeaponUnlocked(wd) || (gameMode.tier != eTier.tier1))
			{
				if (gameMode.IsWeaponEnabled)
				{
					yield return GUI_CrossFader.Show();
					yield return GUI_2D.Instance.CloseIE<GUI_CarSelect_Popup>();
					yield return GUI_2D.Instance.ShowIE<GUI_WeaponSelect_Popup>(gameMode, false, selectDefender, selectAttacker, selectCentralDefender, buildingID);
					yield break;
				}
			}
		}

		// Otherwise the weapon is checked and the game starts directly. The cross-fader is shown
		// before the popup closes in both paths.
		User.Me.CheckWeaponAndChange();
		yield return GUI_CrossFader.Show();
		yield return GUI_2D.Instance.CloseIE<GUI_CarSelect_Popup>();
		yield return GUI_2D.Instance.OnStartGame(gameMode);
	}

	public IEnumerator OnGarage()
	{
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

		//Store les informations de la Popup pour la réafficher au retour
		if (gameMode != null && CGame.Level != eLevel.Garage && gameMode.LevelMode != eLevelMode.guild)
		{
			lastStoryGameMode = gameMode;
		}

		// For role selections, the temporary choice becomes the persisted selected vehicle, so the
		// garage opens on the car that was picked here.
		if (selectAttacker && User.Me.SelectedVehicle != User.Me.TempAttackingVehicleID)
		{
			yield return User.Me.SetSelectedVehicle(User.Me.TempAttackingVehicleID);
		}

		if (selectDefender && User.Me.SelectedVehicle != User.Me.TempDefensiveVehicleID)
		{
			yield return User.Me.SetSelectedVehicle(User.Me.TempDefensiveVehicleID);
		}

		if (selectCentralDefender && User.Me.SelectedVehicle != User.Me.TempCentralDefensiveVehicleID)
		{
			yield return User.Me.SetSelectedVehicle(User.Me.TempCentralDefensiveVehicleID);
		}

		VehicleDatas vd = VehicleDatas.GetVehicleDatas(User.Me.SelectedVehicle);

		// An unowned vehicle that can only be bought through in-app purchase opens the car store
		// instead of the garage.
		if (!User.Me.Inventory.HasVehicle(User.Me.SelectedVehicle)
			&& vd != null && vd.isOnlyIAP)
		{
			yield return GUI_2D.Instance.OnStoreCars();
			yield break;
		}

		// The garage opens on its upgrade tab.
		GUI_Garage.isFirstVisit = false;
		GUI_Garage.selectedBottomMenuForCar = GUI_Garage.eBottomMenu.upgrade;
		yield return GUI_2D.Instance.OnGarage();
	}

	public IEnumerator OnSelect(GUI_BattleCard_Vehicle slot)
	{
		// Tapping the card that is already selected does nothing, which avoids replaying the sound
		// and refreshing again. The check compares the vehicle data references.
		if (SelectedVehicle != null
			&& slot != null
			&& slot.Vehicle != null
			&& slot.Vehicle.Data == SelectedVehicle)
		{
			//Selection du vehicule deja selectionné
			yield break;
		}

		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		// Scrolling is stopped, so the list does not keep sliding after the tap.
		scrollList.SetScrolling(false);
		SelectedVehicle = slot.Vehicle.Data;

		if (selectDefender)
		{
			User.Me.TempDefensiveVehicleID = slot.Vehicle.VehicleID;
		}
		else if (selectAttacker)
		{
			User.Me.TempAttackingVehicleID = slot.Vehicle.VehicleID;
		}
		else if (selectCentralDefender)
		{
			User.Me.TempCentralDefensiveVehicleID = slot.Vehicle.VehicleID;
		}
		else
		{
			yield return User.Me.SetSelectedVehicle(slot.Vehicle.VehicleID);
		}

		// Refresh updates the action buttons for the new selection. Assets left unreferenced after
		// the switch are then unloaded.
		Refresh();
		Resources.UnloadUnusedAssets();
	}
}
