/*
 * Runs a step-by-step menu and in-game tutorial system: a tutorial is chosen by an eID, and each
 * request tries to show one numbered sub-step, usually a GUI_MenuHighlight pointing at a button on
 * the screen that is currently up. Show starts ShowIE on GUI_2D, which gates step 0 through
 * NeedToShowTutorial, claims the tutorial by writing User.Me.ActualTutorialId, waits for the popup
 * stack and the previous highlight, then asks Get for the step's coroutine and runs it. State is
 * split between User.Me.ActualTutorialId and the static ActualTutorialIdx, and a step runs only
 * when both match the requested id and index, so callers must request steps in order 0, 1, 2 and
 * so on. When Get has no step to show it calls Complete, which records the tutorial, may hand over
 * to a follow-up tutorial and schedules CheckTutorialsAfterLevelUp, the routine that decides which
 * tutorial the main menu starts next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only static members, so its state is process-wide and is shared by every ShowIE coroutine
/// running at the same time.
/// </summary>
public class MenuTutorial {

	/// <summary>
	/// Tutorials in this list are refused in three places: ShowIE exits at once, NeedToShowTutorial
	/// returns false, and CheckTutorialsAfterLevelUp_IE skips the free chest block. Removing an id
	/// here turns its steps in Get back on.
	/// </summary>
	private static List<eID> disabledTutorials = new List<eID>(){
		eID.freeChest,
		eID.mysterybox,		
	};
	/// <summary>
	/// Number of steps of the current tutorial already started. ShowIE advances it just before
	/// running a step, so a value of n means steps 0 to n-1 have begun. Complete resets it to 0
	/// when the current tutorial finishes.
	/// </summary>
	public static int ActualTutorialIdx = 0;
	/// <summary>
	/// Set to true at the first menu step of the endurance, challenge and turret mode tutorials and
	/// set back to false in their later steps or when those steps fail. Nothing in this class reads
	/// it.
	/// </summary>
	public static bool freezescrollers = false;
	public static DReward MysteryBoxTutorialReward = null;

	/// <summary>
	/// The integer value of each member is sent to analytics as TutorialIDNumeric, so inserting a
	/// member before existing ones shifts the numbers reported for all later ones.
	/// </summary>
	public enum eID{
		none,
		welcome,
		controls,				
		upgradeFuel,			
		upgradeArmor,			
		playAfterUpgrade,		// NOT USED
		customization,			
		playAfterCustomization,	
		combo,
		buyWeapon,				
		buyMagazine,			
		playAfterBuyWeapon,		
		weaponHelp,
		beastmodeHelp,			
		beastmodeHelp2,			
		showGameModeExplore,	
		revive,					
		turretMode,				
		showGameModeEndurance,	
		showGameModeChallenge,
		jumpeZombie,			
		fatZombie,				
		forge,					
		mysterybox,				
		quest,
		showGameModeTurret,		
		bountySystem,			
		freeChest,
		outOfEnergy,
		tierUnlock,
		playAfterTurret,
		guildWarEvent,
		guildwar_change_defensive_vehicle,
		guildwar_change_attacking_vehicle,
		guildwar_repair,
		guildwar_manage_guild_items,
		guildwar_map,
		guildwar_battlescreen_my_hp,
		guildwar_battlescreen_my_ap,
		guildwar_battlescreen_opponent_hp,
		guildwar_battlescreen_opponent_ap,
		guildwar_battlescreen_fight,
		/// <summary>
		/// MAX is not a tutorial and has no case in Get. The aliases below it take the explicit
		/// value of none, so they do not shift MAX.
		/// </summary>
		MAX,
		// No tutorial running: what the screens call None, NONE, Blank or disabled is none.
		None = none,
		NONE = none,
		Blank = none,
		disabled = none,
	}

	/// <summary>
	/// Fire-and-forget. The coroutine belongs to GUI_2D.Instance, so Unity stops it if that object
	/// is destroyed or disabled. idx is the step requested, and it only runs if it equals
	/// ActualTutorialIdx when checked.
	/// </summary>
	public static void Show(eID id, int idx = 0, bool forceComplete = false){
		GUI_2D.Instance.StartCoroutine(ShowIE(id, idx, forceComplete));
	}

	#region Check buons

	/// <summary>
	/// Linear lookup in a two-element list; an id absent from the list counts as enabled.
	/// </summary>
	public static bool IsDisabledTutorial(MenuTutorial.eID id)
	{
		return disabledTutorials.Contains(id);
	}

	#endregion
	#region Metods

	/// <summary>
	/// Runs one step of a tutorial. Step 0 is gated and claims the tutorial, every step waits for
	/// the popup stack and the highlight overlay to close, and the step coroutine from Get is run
	/// only if id and index still match. When Get returns null, Get has already completed the
	/// tutorial.
	/// </summary>
	public static IEnumerator ShowIE(eID id, int idx, bool forceComplete = false){
		if(IsDisabledTutorial(id))
			yield break;
		
		// Only step 0 goes through NeedToShowTutorial and claims the slot. Later steps rely only
		// on the id and index comparison below.
		if(idx == 0){
			if(!NeedToShowTutorial(id)){
				// When the gate refuses, forceComplete records the tutorial as done through
				// ForceCompleteTutorial instead of Complete. That means no follow-up tutorial, no
				// scheduled check and no completion event.
				if(forceComplete){
					User.Me.ForceCompleteTutorial(id);
				}
				yield break;
			}
			
			
			// Claims the slot. This runs before the first yield, and Unity's StartCoroutine
			// executes a coroutine up to its first yield at once, so the claim is already visible
			// when Show returns.
			ActualTutorialIdx = 0;
			User.Me.ActualTutorialId = id;
		}
		

        
		// yield return 0 waits one frame, so this polls every frame for as long as HasOnlyOnePopup
		// returns true.
		while(GUI_2D.Instance.HasOnlyOnePopup())
			yield return 0;

		// Rechecked after the wait because, in the meantime, another tutorial may have taken the
		// slot, a duplicate request for the same step may already have run, or the tutorial may
		// have been completed.
		if(User.Me.ActualTutorialId == id && ActualTutorialIdx == idx && !User.Me.IsCompletedTutorial(id)){

			// if we have a level up screen, we should close it because in some tutorial, its layer is higher then the others
			if (GUI_2D.Instance.Get<GUI_VIPLevelUp>() != null)
			{
				// The close runs as a separate coroutine and is not awaited, so the highlight may
				// open while the level-up screen is still closing.
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_VIPLevelUp>());
			}

			if (GUI_2D.Instance.Get<GUI_MenuHighlight>() != null)
			{
				GUI_2D.Instance.Get<GUI_MenuHighlight>().UnHighLight();
			}

			// Any old highlight is un-highlighted first and then closed. This coroutine waits for
			// the close to finish before the recheck below.
			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
			// check if the tutorial is still in the right position
			// this is neccessary because the user could complete another tutorial during the wait for closing the overlay
			if (User.Me.ActualTutorialId == id && ActualTutorialIdx == idx)
			{
				// Get may call Complete itself and return null. In that case nothing is logged
				// here and the step counter is not advanced.
				IEnumerator Action = Get(id, idx);
				if (Action != null)
				{
					// Event keys are TutorialID (the enum value), TutorialIDNumeric (its integer)
					// and SubTutorialIndex (the step).
					Dictionary<string, object> data = new Dictionary<string, object>();
					data.Add("TutorialID", id);
					data.Add("TutorialIDNumeric", (int)id);
					data.Add("SubTutorialIndex", idx);
					PluginManager.analytics.TrackEvent(eEvent.MenuTutorial, data);

					// Advanced before the step runs. A request for idx + 1 therefore already
					// matches while this step's highlight is still up, and other ShowIE coroutines
					// waiting for idx no longer match and drop out.
					ActualTutorialIdx++;
					// Yielding the step's IEnumerator makes this coroutine wait until the step
					// coroutine finishes.
					yield return Action;
				}
			}

		}
	}

	/// <summary>
	/// Marks a tutorial done. When User.Me accepts it, any highlight is closed, chained tutorials
	/// get the next id as current, and a main-menu tutorial check is scheduled unless
	/// checkAfterComplete is false.
	/// </summary>
	public static void Complete(eID id, bool checkAfterComplete = true){
		
		// The step counter is only reset when the finished tutorial is the current one. Completing
		// some other id leaves the running tutorial's position alone.
		if(id == User.Me.ActualTutorialId){
			ActualTutorialIdx = 0;
		}
		// Everything below runs only when CompleteTutorial returns true. On false, nothing is
		// closed, chained or logged.
		if(User.Me.CompleteTutorial(id)){
			// Started without waiting, so the closing highlight runs alongside whatever the caller
			// does next.
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_MenuHighlight>());
			// Two chains are hard-wired: upgradeFuel, upgradeArmor, customization,
			// playAfterCustomization, and buyWeapon, buyMagazine, playAfterBuyWeapon. For example,
			// finishing upgradeFuel while it is current resets the index to 0 and sets the current
			// id to upgradeArmor. A later Show(upgradeArmor, 0) then passes the slot check in
			// NeedToShowTutorial and only needs an armor upgrade notification.
			switch(id){
				case eID.upgradeFuel:
					User.Me.ActualTutorialId = eID.upgradeArmor;
				break;
				case eID.upgradeArmor:
					User.Me.ActualTutorialId = eID.customization;
				break;
				case eID.buyWeapon:
					User.Me.ActualTutorialId = eID.buyMagazine;
				break;
				case eID.buyMagazine:
					User.Me.ActualTutorialId = eID.playAfterBuyWeapon;
				break;
				case eID.customization:
					User.Me.ActualTutorialId = eID.playAfterCustomization;
				break;
			}
			
			// The check runs 0.3 seconds later instead of inside this call.
			// CheckCompletedTutorials passes false here and schedules one check of its own
			// instead.
			if(checkAfterComplete){
				Util.CallWithDelay(0.3f, delegate{
					CheckTutorialsAfterLevelUp();
				});
			}
			// The completion event carries the enum name under "tutorial" and an empty float map.
			Dictionary<string, string> data = new Dictionary<string, string>();
			data.Add("tutorial", id.ToString());
			Dictionary<string, float> floatData = new Dictionary<string, float>();
			PluginManager.analytics.TrackEvent(eEvent.AMA_TutorialCompleted, data, floatData);
		}	

	}

	/// <summary>
	/// Decides whether step 0 of a tutorial may start. Refuses disabled and completed tutorials,
	/// and any request while another tutorial holds the slot, then applies per-tutorial screen and
	/// progress conditions.
	/// </summary>
	static bool NeedToShowTutorial(eID id){

		if(IsDisabledTutorial(id))
			return false;
		
		if(User.Me.IsCompletedTutorial(id))
			return false;

		// Fails when another tutorial holds the slot or this one is already past step 0. For
		// example, with ActualTutorialId = welcome at index 2, both a quest request and a new
		// welcome step 0 stop here. With ActualTutorialId = none, any id goes on to the switch. An
		// id claimed in advance with index 0, as CheckTutorialsAfterLevelUp_IE does, also passes.
		if(User.Me.ActualTutorialId != eID.none && (User.Me.ActualTutorialId != id || ActualTutorialIdx != 0))
			return false;

		// Tutorials without a case here have no extra condition. A listed case whose condition
		// fails leaves the switch and returns false.
		switch(id){
			case eID.controls:
				// Needs a running game whose mode is not a turret level. A null GameLogic or game
				// mode also refuses.
				if(GameLogic.Instance != null && GameLogic.Instance.gameMode != null && !(GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret ) ){
					return true;
				}
			break;
			case eID.upgradeArmor:{
				// Starts only while at least one armor upgrade notification is pending.
				if(User.Me.GetUpgradeNotificationCount(eVehicleParameters.armor) > 0){
					return true;
				}
			}break;
			case eID.customization:{
				// Starts only in the garage with vehicle 2 selected, when the player lacks part
				// 810 and has enough resources for it. The part id matches the one Get highlights
				// at customization step 1 through GetPart(810).
				if(CGame.Instance != null && User.Me.SelectedVehicle == 2 && !User.Me.Inventory.HasPart(User.Me.SelectedVehicle, 810) && GUI_2D.Instance.Get<GUI_Garage>() != null){
                    PartDatas part = PartDatas.GetPartData(User.Me.SelectedVehicle, 810);
                    if (part != null && User.Me.Inventory.HasEnoughResources(part.Requirement))
                    {						
						return true;
					}
				}
			}break;
            case eID.guildWarEvent:
                // Needs guild data and a current guild war event whose status is running.
                if (User.Me.guildData != null && GuildWarEventManager.Instance.actualGuildWarEvent != null
                    && GuildWarEventManager.Instance.actualGuildWarEvent.Status == eGuildWarEvent_Status.running)
                {
                    return true;
                }
                break;
			case eID.playAfterTurret:{
                // Needs the first turret game just played. For example, if the first unlocked
                // turret mode has RequiredLevel 4, the current mission level in its RequiredTier
                // must be exactly 5.
                if (User.IsJustPlayedTurret && User.Me.PlayCountInTurret == 1)
                {
                    GameMode gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.turret);
                    if (gm != null && gm.RequiredLevel + 1 == User.Me.GetActualmissionLevel(gm.RequiredTier))
                    {
                        return true;
                    }
                }
			}break;
			case eID.guildwar_manage_guild_items:
				// Only players with the item-modifying guild right see this, and only while the
				// guild war map is open.
				if(User.Me.HasRight(eGuildRights.itemModifying))
				{
					GUI_GuildWar_Map map = GUI_2D.Instance.Get<GUI_GuildWar_Map>();
					if(map != null)
					{
              			// Only the first active item slot is examined: a null item or eItemID.none
              			// lets the tutorial start.
              			return map.activeItemSlots[0].Item == null || map.activeItemSlots[0].Item.ItemID == eItemID.none;// do not show tutorial if any item is already picked
					}
				}
				break;
			case eID.guildwar_repair:
				// Needs an open building popup for a standing building the user defends, with
				// progress below 1.0. For example, 0.6 passes and 1.0 does not.
				GUI_GuildWar_BuildingPopup buidlingForRepair = GUI_2D.Instance.Get<GUI_GuildWar_BuildingPopup>();
				if(buidlingForRepair != null && buidlingForRepair.BuildingInfo != null 
					&& !buidlingForRepair.BuildingInfo.IsDestroyed() 
					&& buidlingForRepair.IsUserDefendingThisBuilding()
					&& buidlingForRepair.BuildingInfo.GetProgress() < 1.0f)
				{
					return true;
				}
				break;
			case eID.guildwar_change_defensive_vehicle:
				// Needs an open building popup for a building the user defends.
				GUI_GuildWar_BuildingPopup building = GUI_2D.Instance.Get<GUI_GuildWar_BuildingPopup>();
				if(building != null && building.IsUserDefendingThisBuilding())
				{
					return true;
				}
				break;


			default: return true;
		}

		
		
		return false;
	}

	/// <summary>
	/// Maps a tutorial id and step index to the coroutine that shows that step, or completes the
	/// tutorial and returns null when there is none. It only builds the step; ShowIE runs it.
	/// </summary>
	static IEnumerator Get(eID id, int idx){
		// Logged on every call, before it is known whether a step exists, so a started event is
		// also sent for requests that end in Complete.
		Dictionary<string, string> data = new Dictionary<string, string>();
		data.Add("tutorial", id.ToString());
		Dictionary<string, float> floatData = new Dictionary<string, float>();
		floatData.Add("subTutorial", (float)idx);
		PluginManager.analytics.TrackEvent(eEvent.AMA_TutorialStarted, data, floatData);


		// Highlight steps pass an object array that is read by position: message text, list of
		// GameObjects to highlight, an int, a Vector3, then optionally a second Vector3 and a
		// bool. Keep that order when adding steps.
		switch(id){
			#region Welcome
			// The welcome tutorial walks the first story run: welcome popup, story button, first
			// chapter, first stage, car select Continue, start button. Steps 1 to 5 also require
			// their screen to be the actual GUI; otherwise the request falls through to Complete
			// and the whole tutorial ends.
			case eID.welcome:
				if(idx == 0){
					return GUI_2D.Instance.ShowIE<GUI_WelcomePopup>();
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null && GUI_2D.Instance.GetActualGUI() is GUI_MainMenu){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Tap here to start your journey.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnStory.gameObject},
							0,
							new Vector3(0,150,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_Story>() != null && GUI_2D.Instance.GetActualGUI() is GUI_Story){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Select the first chapter where cars from the Class-1 category are allowed.",
							new List<GameObject>(){((GUI_2D.Instance.Get<GUI_Story>().GetActualPage as GUI_Story_TierChaptersPage).storyTiers[0]).gameObject},
							0,
							new Vector3(100,125,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 3){
					// Step 3 appears only while the tier1 mission level is still 1. A player who
					// has progressed past it gets the tutorial completed instead.
					if(GUI_2D.Instance.Get<GUI_Story_Tier>() != null && GUI_2D.Instance.GetActualGUI() is GUI_Story_Tier && User.Me.GetActualmissionLevel(eTier.tier1) == 1){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Tap on the first stage.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Story_Tier>().storyLevels[0].gameObject},
							0,
							new Vector3(0,-75,0),
							new Vector3(10,215,0)
						});
					}
				}else if(idx == 4){
					if(GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null && GUI_2D.Instance.GetActualGUI() is GUI_CarSelect_Popup){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Let's go to the wasteland now."),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_CarSelect_Popup>().goContinue.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 5){
					if(GUI_2D.Instance.Get<GUI_StartGame_Story>() != null && GUI_2D.Instance.GetActualGUI() is GUI_StartGame_Story){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Are you prepared? Let's kill'em all!"),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_StartGame_Story>().go_start.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(0,0,0)
						});
					}
				}
			break;
			#endregion
			#region Controls
			// The in-game tutorials index IngameTutorialDatas.Datas directly: controls 0,
			// beastmodeHelp 1, weaponHelp 3, jumpeZombie 4, fatZombie 5, combo 6. Reordering that
			// list changes which entry each id shows.
			case eID.controls:
				if(idx == 0){
					return GUI_2D.Instance.ShowIE<GUI_TutorialIngame>(new object[]{IngameTutorialDatas.Datas[0]});
				}
			break;
			#endregion
			#region Upgrade Fuel
			// Step 0 needs the car select popup's upgrade button visible, and step 1 needs the
			// upgrade page selected in the garage. After step 1, the next request completes it and
			// Complete hands over to upgradeArmor.
			case eID.upgradeFuel:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null && GUI_2D.Instance.Get<GUI_CarSelect_Popup>().goUpgradeCar.gameObject.activeInHierarchy){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Your car doesn't meet the requirements. Let's upgrade it!",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_CarSelect_Popup>().goUpgradeCar.gameObject},
							1,
							new Vector3(-110,150,0)
						});
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Garage>() != null && GUI_2D.Instance.Get<GUI_Garage>().SelectedBottomMenuGUI is GUI_Garage_CarUpgrade){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_upgrade_fuel_1"), Util.Colorize(Localization.Localize("TUTORIAL_menu_upgrade_fuel_1_param"), 2)),
							new List<GameObject>(){((GUI_2D.Instance.Get<GUI_Garage>().SelectedBottomMenuGUI as GUI_Garage_CarUpgrade).btnUpgradeFuel).gameObject},
							0,
							new Vector3(-150,150,0)
						});
					}
				}
			break;
			#endregion
			#region Upgrade Armor
			// A single step, shown only while the armor upgrade button is visible. Its completion
			// hands over to customization in Complete.
			case eID.upgradeArmor:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_Garage>() != null && GUI_2D.Instance.Get<GUI_Garage>().SelectedBottomMenuGUI is GUI_Garage_CarUpgrade && (GUI_2D.Instance.Get<GUI_Garage>().SelectedBottomMenuGUI as GUI_Garage_CarUpgrade).btnUpgradeArmor.gameObject.activeInHierarchy){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_upgrade_armor_0"), Util.Colorize(Localization.Localize("TUTORIAL_menu_upgrade_armor_0_param"), 2)),
							new List<GameObject>(){((GUI_2D.Instance.Get<GUI_Garage>().SelectedBottomMenuGUI as GUI_Garage_CarUpgrade).btnUpgradeArmor).gameObject},
							0,
							new Vector3(-150,130,0)
						});
					}
				}
			break;
			#endregion
			#region Buy Weapon	
			// Step 0 switches the top bar to the weapon tab itself before highlighting the tab
			// button. Step 1 needs the buy-gun page with its buy button visible. Completion hands
			// over to buyMagazine.
			case eID.buyWeapon:
				if(idx == 0){
					if(GUI_2D.Instance.guiTopBar != null && GUI_2D.Instance.guiTopBar.hasMenu){
						GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.weapon);
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_buyweapon_0"), Util.Colorize(Localization.Localize("TUTORIAL_menu_buyweapon_0_param"), 2)),
							new List<GameObject>(){((GUI_2D.Instance.guiTopBar.btnWeapons).gameObject)},
							1,
							new Vector3(0,-200,0)
						});
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Weapons>() != null && GUI_2D.Instance.Get<GUI_Weapons>().SelectedBottomMenuGUI is GUI_Weapons_BuyGun && (GUI_2D.Instance.Get<GUI_Weapons>().SelectedBottomMenuGUI as GUI_Weapons_BuyGun).btn_buy.gameObject.activeInHierarchy){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_buyweapon_1"), Util.Colorize(Localization.Localize("TUTORIAL_menu_buyweapon_1_param"), 2)),
							new List<GameObject>(){(((GUI_2D.Instance.Get<GUI_Weapons>().SelectedBottomMenuGUI as GUI_Weapons_BuyGun).btn_buy).gameObject)},
							0,
							new Vector3(-140,150,0)
						});
					}
				}
			break;

			// A single step on the ammo button. Completion hands over to playAfterBuyWeapon.
			case eID.buyMagazine:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_Weapons>() != null && GUI_2D.Instance.Get<GUI_Weapons>().btnUpgradeAmmo.gameObject.activeInHierarchy){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_ammo_0"), Util.Colorize(Localization.Localize("TUTORIAL_menu_ammo_0_param"), 2)),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Weapons>().btnUpgradeAmmo.gameObject},
							0,
							new Vector3(20,120,0),
							new Vector3(0,0,0)
						});
					}
				}
			break;

			// Only step 0 exists. CheckMapShowedTutorials requests step 1, which matches nothing
			// and completes the tutorial once step 0 has run.
			case eID.playAfterBuyWeapon:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_Inventory2>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_go_back_map"), Util.Colorize(Localization.Localize("TUTORIAL_menu_go_back_map_param"), 2)),
							new List<GameObject>(){(GUI_2D.Instance.Get<GUI_Inventory2>().btnClose.gameObject)},
							1,
							new Vector3(350,-40,0)
						});
					}
				}
			break;
			#endregion
			#region Weapon Combo
			case eID.beastmodeHelp:
				if(idx == 0){
					return GUI_2D.Instance.ShowIE<GUI_TutorialIngame>(new object[]{IngameTutorialDatas.Datas[1]});
				}
			break;
			#endregion
			#region Weapon Help
			case eID.weaponHelp:
				if(idx == 0){
					return GUI_2D.Instance.ShowIE<GUI_TutorialIngame>(new object[]{IngameTutorialDatas.Datas[3]});
				}
			break;
			#endregion
			#region Jumper
			case eID.jumpeZombie:
				if(idx == 0){
					return GUI_2D.Instance.ShowIE<GUI_TutorialIngame>(new object[]{IngameTutorialDatas.Datas[4]});
				}
			break;
			#endregion
			#region Fat
			case eID.fatZombie:
				if(idx == 0){
					return GUI_2D.Instance.ShowIE<GUI_TutorialIngame>(new object[]{IngameTutorialDatas.Datas[5]});
				}
			break;
			#endregion
			#region Combo
			case eID.combo:
				if(idx == 0){
					return GUI_2D.Instance.ShowIE<GUI_TutorialIngame>(new object[]{IngameTutorialDatas.Datas[6]});
				}
			break;
			#endregion
			#region Turret Help
			// The turret tutorial runs on the HUD as its own coroutine. Since nothing is returned,
			// control reaches the Complete call at the end of Get, so the tutorial is recorded as
			// done as soon as it starts, and ShowIE has nothing to wait for.
			case eID.turretMode:
				if(idx == 0)
				{
					GameLogic.Instance.hud.StartCoroutine(GameLogic.Instance.hud.TurretTutorial());
				}
			break;
			#endregion
			#region Customization
			// Five steps: the garage tab button, part 810 in the customization screen, the buy
			// button, the free speed-up button after the timer is refreshed and made free, and the
			// free button on the timer-in-progress screen.
			case eID.customization:				
				if(idx == 0){
					// Index 3 of the garage's bottom menu buttons is used. The conditional yields
					// null when no garage is open, so the step falls through to Complete.
					Transform btn = GUI_2D.Instance.Get<GUI_Garage>() != null ? GUI_2D.Instance.Get<GUI_Garage>().btnBottomMenus[3] : null;
					if(btn != null && btn.gameObject.activeInHierarchy){
						// This class only ever writes needFade = false and enable3DCamera = true,
						// each time right before the highlight that follows. These are static
						// flags on GUI_MenuHighlight.
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_customization_1"), Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_1_param"), 2)),
							new List<GameObject>(){btn.gameObject},
							1,
							new Vector3(-430,150,0),
							new Vector3(0,30,0)
						});
					}
				}else if(idx == 1){
					if(GUI_CarCustomization.Instance != null){
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_customization_2"), Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_2_param"), 2)),
							new List<GameObject>(){(GUI_CarCustomization.Instance.GetPart(810)).gameObject},
							1,
							new Vector3(150,120,0)
						});
					}
				}else if(idx == 2){
					if(GUI_CarCustomization.Instance != null){
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_customization_3"), Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_3_param"), 2)),
							new List<GameObject>(){(GUI_CarCustomization.Instance.btn_buy_part).gameObject},
							1,
							new Vector3(-90,120,0)
						});
					}
				}else if(idx == 3){
					if(GUI_CarCustomization.Instance != null){
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
						GUI_CarCustomization.Instance.RefreshTimer();
						GUI_CarCustomization.Instance.SetFreeTimer();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_customization_4"), Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_4_param"), 2)),
							new List<GameObject>(){GUI_CarCustomization.Instance.btn_speedup_free.gameObject},
							1,
							new Vector3(-150,150,0)
						});
					}
				}else if(idx == 4){
					if(GUI_2D.Instance.Get<GUI_TimerInProgress>() != null){
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
						GUI_2D.Instance.Get<GUI_TimerInProgress>().SetFree();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("TUTORIAL_menu_customization_6"),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_TimerInProgress>().btn_free.gameObject},
							0,
							new Vector3(0,200,0)
						});
					}
				}
			break;
			#endregion
			#region Play
			// A single step that points at the inventory close button. It is reached through the
			// chain from customization in Complete.
			case eID.playAfterCustomization:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_Inventory2>() != null){
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("The car meets the requirements now.\n\nLet's go back and play."),
							new List<GameObject>(){(GUI_2D.Instance.Get<GUI_Inventory2>().btnClose.gameObject)},
							1,
							new Vector3(350,-40,0)
						});
					}
				}
			break;
			#endregion
			#region Revive
			// A single step on the revive screen's tutorial button.
			case eID.revive:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_Revive>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("TUTORIAL_menu_revive_0"),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Revive>().compTut.btn.gameObject},
							0,
							new Vector3(0,400,0)
						});
					}
				}
			break;
			#endregion
			#region GameMode Explore
			// Eight steps through a scavenge: the events button, a scavenge panel, the video
			// button on a start popup made free, speed-up, collect, the panel and start popup
			// again, then the events close button. CheckCompletedTutorials completes it once the
			// index reaches 7.
			case eID.showGameModeExplore:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Select the new mode: Scavenge",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnEvents.gameObject},
							0,
							new Vector3(0,150,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 1){
					// Needs a scavenge panel from GetScavengePanel. A null panel lets the request
					// fall through to Complete.
					if(GUI_2D.Instance.Get<GUI_Scavenge>() != null){
						GUI_Scavenge_Panel content = GUI_2D.Instance.Get<GUI_Scavenge>().GetScavengePanel();
						if(content != null){
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"Choose an available scavenge location.",
								new List<GameObject>(){content.gameObject},
								0,
								new Vector3(400,15,0),
								new Vector3(10,15,0)
							});
						}
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_ScavengeStart_Popup>() != null){
						GUI_2D.Instance.Get<GUI_ScavengeStart_Popup>().SetFree();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"You need some luck to find loot on your scavenging. You can watch a video to increase your chance.\n[NO NEED TO WATCH NOW]",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_ScavengeStart_Popup>().goStartVideo.gameObject},
							0,
							new Vector3(-50,125,0),
							new Vector3(0,-10,0)
						});
					}
				}else if(idx == 3){
					if(GUI_2D.Instance.Get<GUI_Scavenge_Progress>() != null){
						GUI_2D.Instance.Get<GUI_Scavenge_Progress>().SetFree();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Don't wait for so long! Finish the scavenge now!",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Scavenge_Progress>().goSpeedUpGold.gameObject},
							0,
							new Vector3(0,-145,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 4){
					if(GUI_2D.Instance.Get<GUI_Scavenge_Progress>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Let's see what you've found in the warehouse.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Scavenge_Progress>().goCollect.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 5){
					if(GUI_2D.Instance.Get<GUI_Scavenge>() != null){
						GUI_Scavenge_Panel content = GUI_2D.Instance.Get<GUI_Scavenge>().GetScavengePanel();
						if(content != null){
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"Select the scavenge location again.",
								new List<GameObject>(){content.gameObject},
								0,
								new Vector3(400,15,0),
								new Vector3(10,15,0)
							});
						}
					}
				}else if(idx == 6){
					if(GUI_2D.Instance.Get<GUI_ScavengeStart_Popup>() != null){
						GUI_2D.Instance.Get<GUI_ScavengeStart_Popup>().SetFree();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Let's go again with more luck.\n[NO NEED TO WATCH NOW]",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_ScavengeStart_Popup>().goStartVideo.gameObject},
							0,
							new Vector3(-50,125,0),
							new Vector3(0,-10,0)
						});
					}
				}else if(idx == 7){
					if(GUI_2D.Instance.Get<GUI_Events>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Let's do something else while the scavenge is in progress.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Events>().btnClose.gameObject},
							0,
							new Vector3(200,-125,0)
						});
					}
				}
			break;
			#endregion
			#region GameMode Endurance
			// Steps: tournament button, first endurance panel, car select Continue, weapon select
			// Continue, then the start button. Scrollers are frozen from step 1 until step 3 or 4.
			// CheckCompletedTutorials closes it once the index reaches 2.
			case eID.showGameModeEndurance:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Select the new gameplay mode: Daily Showdown",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnTournament.gameObject},
							0,
							new Vector3(0,-150,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Endurance>() != null){
						GUI_Endurance_Panel content = GUI_2D.Instance.Get<GUI_Endurance>().GetEndurancePanel();
						if(content != null){
							// Frozen just before the panel is highlighted. It is released again at
							// step 3 (on both paths) or step 4.
							MenuTutorial.freezescrollers = true;
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"Select the first daily showdown.",
								new List<GameObject>(){content.gameObject},
								0,
								new Vector3(200,125,0),
								new Vector3(10,15,0)
							});
						}
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null && GUI_2D.Instance.GetActualGUI() is GUI_CarSelect_Popup){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Let's continue."),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_CarSelect_Popup>().goContinue.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(10,15,0)
						});
					}
				}else if (idx == 3)
				{
					if(GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>() != null && GUI_2D.Instance.GetActualGUI() is GUI_WeaponSelect_Popup && GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().goContinue.gameObject.activeInHierarchy){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Let's continue."),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().goContinue.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(10,15,0)
						});
					}
					// Reached when the weapon select popup is not the actual screen or its
					// Continue button is hidden. The tutorial ends here with a follow-up check,
					// and the scrollers are released.
					Complete(eID.showGameModeEndurance, true);
					MenuTutorial.freezescrollers = false;
				}else if(idx == 4){
					if(GUI_2D.Instance.Get<GUI_Endurance_Info>() != null && GUI_2D.Instance.GetActualGUI() is GUI_Endurance_Info && GUI_2D.Instance.Get<GUI_Endurance_Info>().goStart.activeInHierarchy){
						MenuTutorial.freezescrollers = false;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Are you prepared? Let's kill'em all!"),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Endurance_Info>().goStart.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(0,0,0)
						});
					}
				}
			break;
			#endregion
			#region GameMode Challenge
			// Steps: events button, first challenge panel, car select Continue, then the start
			// button. Scrollers are frozen from step 0 and released at step 2 or 3.
			case eID.showGameModeChallenge:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						MenuTutorial.freezescrollers = true;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Select the new gameplay mode: Challenge",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnEvents.gameObject},
							0,
							new Vector3(0,200,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 1){
					
					if(GUI_2D.Instance.Get<GUI_Challenge>() != null){

						GUI_Challenge page = GUI_2D.Instance.Get<GUI_Challenge>();
						GUI_Challenge_Panel content = page.GetChallengePanel();
						if(content != null){
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"Select your first challenge.",
								new List<GameObject>(){content.gameObject},
								0,
								new Vector3(200,125,0),
								new Vector3(10,15,0)
							});
						}
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null && GUI_2D.Instance.GetActualGUI() is GUI_CarSelect_Popup){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Let's continue."),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_CarSelect_Popup>().goContinue.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(10,15,0)
						});
					}
					// Reached only when the car select popup is not up. The scrollers are
					// released, and the request then falls through to Complete.
					MenuTutorial.freezescrollers = false;
				}else if(idx == 3){
					if(GUI_2D.Instance.Get<GUI_StartGame_Challenge>() != null && GUI_2D.Instance.GetActualGUI() is GUI_Events){
						MenuTutorial.freezescrollers = false;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Are you ready to beat your first challenge?"),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_StartGame_Challenge>().go_start.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(0,0,0)
						});
					}
				}
			break;
			#endregion
			#region GameMode Turret
			// Steps: events button, first turret panel, weapon select Continue, then the start
			// button. Scrollers are frozen at step 0 and released at step 2 or 3.
			case eID.showGameModeTurret:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						MenuTutorial.freezescrollers = true;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Select the special Modes menu.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnEvents.gameObject},
							0,
							new Vector3(0,200,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 1){
					
					if(GUI_2D.Instance.Get<GUI_Turret>() != null){
						GUI_Turret_Panel content = GUI_2D.Instance.Get<GUI_Turret>().GetTurretPanel();
						if(content != null){
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"Select the first level. You don't need your own car here but you have to bring your Turret Rifle gun.",
								new List<GameObject>(){content.gameObject},
								0,
								new Vector3(200,125,0),
								new Vector3(10,15,0)
							});
						}
					}
				}
				else if (idx == 2)
				{
					if (GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>() != null && GUI_2D.Instance.GetActualGUI() is GUI_WeaponSelect_Popup && GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().goContinue.gameObject.activeInHierarchy)
					{
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Let's continue."),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_WeaponSelect_Popup>().goContinue.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(10,15,0)
						});
					}
					// As in the endurance tutorial, a missing or hidden weapon select Continue
					// ends the tutorial here and releases the scrollers.
					Complete(eID.showGameModeTurret, true);
					MenuTutorial.freezescrollers = false;
				}
                else if(idx == 3){
					if(GUI_2D.Instance.Get<GUI_StartGame_Turret>() != null && GUI_2D.Instance.GetActualGUI() is GUI_Events){
						MenuTutorial.freezescrollers = false;
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							Localization.Localize("Are you prepared? Let's kill'em all!"),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_StartGame_Turret>().go_start.gameObject},
							0,
							new Vector3(0,125,0),
							new Vector3(0,0,0)
						});
					}
				}
			break;
			#endregion
			#region After Turret
			// A single step that points at the events close button. It starts only under the
			// turret replay condition checked in NeedToShowTutorial.
			case eID.playAfterTurret:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_StartGame_Turret>() != null && GUI_2D.Instance.GetActualGUI() is GUI_Events){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_go_back_map"), Util.Colorize(Localization.Localize("TUTORIAL_menu_go_back_map_param"), 2)),
							new List<GameObject>(){(GUI_2D.Instance.Get<GUI_Events>().btnClose.gameObject)},
							1,
							new Vector3(350,-40,0)
						});
					}
				}
			break;
			#endregion
			#region Bounty System
			// Three steps: the bounty button, the first bounty, then a highlight whose text and
			// targets depend on whether a first bounty is available. CheckCompletedTutorials
			// completes it once the index reaches 2.
			case eID.bountySystem:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Visit the Bounty Hunter who gives you various rewards after your kills.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnBounty.gameObject},
							0,
							new Vector3(-100,150,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Bounty>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Choose your reward for the skulls you've collected.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Bounty>().guiBounties[0].gameObject},
							0,
							new Vector3(200,250,0),
							new Vector3(0,-25,0)
						});
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_Bounty>() != null){
                        List<GameObject> hightlights = new List<GameObject>();
						hightlights.Add(GUI_2D.Instance.Get<GUI_Bounty>().btnClose.gameObject);
						
						// The close button is always highlighted. When HasFirstBounty is true, the
						// first bounty entry is added as a second target and the message changes.
						if(BountySystem.HasFirstBounty()){
							hightlights.Add(GUI_2D.Instance.Get<GUI_Bounty>().guiBounties[0].gameObject);
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"You can ask for an other small reward now or play more to get a higher one.",
								hightlights,
								0,
								new Vector3(0,0,-50),
								true
							});
						}else{
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"Play more to get a higher one.",
								hightlights,
								0,
								new Vector3(0,0,-50),
								true
							});
						}
					}
				}
			break;
			#endregion
			#region TUTORIAL_Forge
			// Highlights are built at steps 0, 3, 5, 6 and 7: the garage tab (selected first), the
			// forge entry in the not-enough popup, the free forge start, the first slot's
			// speed-up, and the first slot's claim button.
			case eID.forge:
				if(idx == 0){
					if(GUI_2D.Instance.guiTopBar != null && GUI_2D.Instance.guiTopBar.hasMenu){
						GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.garage);
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("A new car is available.\nLet's check it out!", Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_0_param_1"), 2), Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_0_param_2"), 2)),
							new List<GameObject>(){((GUI_2D.Instance.guiTopBar.btnGarage).gameObject)},
							1,
							new Vector3(160,-200,0)
						});
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Garage>() != null){
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_Garage>() != null){
					}
				}else if(idx == 3){
					if(GUI_2D.Instance.Get<GUI_NotEnoughPopup>() != null){
						GUI_NotEnoughForge content = GUI_2D.Instance.Get<GUI_NotEnoughPopup>().GetForge();
						if(content != null){
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								string.Format("Not enough silver items? Let's forge it from some bronze items.", Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_1_param"), 2)),
								new List<GameObject>(){content.gameObject},
								1,
								new Vector3(0,-180,0),
								new Vector3(360,0,0)
							});
						}
					}
				}else if(idx == 4){
					if(GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>() != null){
					}
				}else if(idx == 5){
					if(GUI_2D.Instance.Get<GUI_ForgeStart>() != null){
						GUI_2D.Instance.Get<GUI_ForgeStart>().SetFree();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("You can use bronze items to forge a silver one.", Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_1_param"), 2)),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_ForgeStart>().btn_forge_start_free.gameObject},
							1,
							new Vector3(0,-120,0)
						});
					}
				}else if(idx == 6){
					if(GUI_2D.Instance.Get<GUI_Inventory_ForgePage>() != null){
						GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().slots[0].SetFreeTimer();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("Let's finish forging now.", Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_1_param"), 2)),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().slots[0].btnSpeedUpGold.gameObject},
							1,
							new Vector3(0,-120,0)
						});
					}
				}else if(idx == 7){
					if(GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>() != null && GUI_2D.Instance.Get<GUI_Inventory_ForgePage>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("Forging has completed! Get your new item now.", Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_0_param_1"), 2), Util.Colorize(Localization.Localize("TUTORIAL_menu_customization_0_param_2"), 2)),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Inventory_ForgePage>().slots[0].btnClaim.gameObject},
							1,
							new Vector3(430,-10,0)
						});
					}
				}else if(idx == 8){
					if(GUI_2D.Instance.Get<GUI_Inventory_ItemsPage>() != null){
					}
				}else if(idx == 9){
					if(GUI_2D.Instance.Get<GUI_Garage>() != null){
					}
				}
			break;
			#endregion
			#region TUTORIAL_Mysterybox
			// This tutorial is in disabledTutorials, so ShowIE never reaches this case while the
			// list holds it.
			case eID.mysterybox:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_NotEnoughPopup>() != null){
						GUI_NotEnoughChest content = GUI_2D.Instance.Get<GUI_NotEnoughPopup>().GetMysteryBox();
						if(content != null){
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								string.Format("Since you don't have enough items, why don't you {0} to get it as a reward?", Util.Colorize("open a loot box", 2)),
								new List<GameObject>(){content.gameObject},
								1,
								new Vector3(0,180,0),
								new Vector3(360,0,0)
							});
						}
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Store_LootboxPage>() != null){
						List<GUI_Store_MysteryBox_Pack> list = GUI_2D.Instance.Get<GUI_Store_LootboxPage>().goScrollListMysteryItems;
						if(list != null){
							// Picks the first pack whose box the player owns none of, makes it
							// free and highlights its open button. If no pack qualifies, the step
							// falls through to Complete.
							foreach(GUI_Store_MysteryBox_Pack item in list){
								if(item != null && item.btnOpen != null && User.Me.Inventory.GetMysteryBoxCount(item.mysteryBox.SpecialID) == 0){
									item.SetFree();
									return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
										string.Format("These loot boxes can give you the item you need.\nOpen one now to {0}!", Util.Colorize("test your luck", 2)),
										new List<GameObject>(){item.btnOpen.gameObject},
										1,
										new Vector3(170,150,0),
										new Vector3(0,0,0)
									});
								}
							}
						}
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_Store>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("Wow! Luck is on your side!\n{0} to buy what you originally wanted.", Util.Colorize("Let's go back", 2)),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Store>().btnClose.gameObject},
							1,
							new Vector3(200,-180,0)
						});
					}
				}
			break;
			#endregion
			#region TUTORIAL_Quest
			// Steps: quest button, a completed unclaimed quest, the next GetAmmoForRifle quest,
			// the ammo button, the inventory close button, the main menu quest entry, then a
			// second completed quest. CheckCompletedTutorials closes it once the index reaches 2.
			case eID.quest:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Here you can find your quests which guide you during your survival.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnMenuQuests.gameObject},
							0,
							new Vector3(200,-125,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Quests>() != null){
						// Only active quests that are completed but not claimed qualify, and the
						// first such panel in questPanels order is used. If none qualifies, the
						// tutorial is completed.
						foreach(GUI_QuestPanel panel in GUI_2D.Instance.Get<GUI_Quests>().questPanels){
							if(panel != null && panel.Quest != null && !panel.Quest.IsClaimed() && panel.Quest.IsCompleted() && panel.Quest.IsActive()){
								return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
									"You've completed your first quest! Receive your reward now!",
									new List<GameObject>(){panel.gameObject},
									0,
									new Vector3(0,150,0),
									new Vector3(380,0,0)
								});
							}
						}
					}
				}else if(idx == 2){
					if(GUI_2D.Instance.Get<GUI_Quests>() != null){
						foreach(GUI_QuestPanel panel in GUI_2D.Instance.Get<GUI_Quests>().questPanels){
							// Looks for an active quest that is neither completed nor claimed and
							// whose mission type is GetAmmoForRifle.
							if(panel != null && panel.Quest != null && !panel.Quest.IsClaimed() && !panel.Quest.IsCompleted() && panel.Quest.IsActive() && panel.Quest.MissionType == Mission.eType.GetAmmoForRifle){
								return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
									"Your next quest is to get ammo. Tap here to go directly there.",
									new List<GameObject>(){panel.gameObject},
									0,
									new Vector3(0,150,0),
									new Vector3(380,0,0)
								});
							}
						}
					}
				}else if(idx == 3){
					if(GUI_2D.Instance.Get<GUI_Weapons>() != null && GUI_2D.Instance.Get<GUI_Weapons>().btnUpgradeAmmo.gameObject.activeInHierarchy){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_ammo_0"), Util.Colorize(Localization.Localize("TUTORIAL_menu_ammo_0_param"), 2)),
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_Weapons>().btnUpgradeAmmo.gameObject},
							0,
							new Vector3(20,120,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 4){
					if(GUI_2D.Instance.Get<GUI_Weapons>() != null && GUI_2D.Instance.Get<GUI_Weapons>().btnUpgradeAmmo.gameObject.activeInHierarchy){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format(Localization.Localize("TUTORIAL_menu_go_back_map"), Util.Colorize(Localization.Localize("TUTORIAL_menu_go_back_map_param"), 2)),
							new List<GameObject>(){(GUI_2D.Instance.Get<GUI_Inventory2>().btnClose.gameObject)},
							0,
							new Vector3(200,-180,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 5){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Tap here to get your reward.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().go_quest.gameObject},
							0,
							new Vector3(200,-125,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 6){
					if(GUI_2D.Instance.Get<GUI_Quests>() != null){
						foreach(GUI_QuestPanel panel in GUI_2D.Instance.Get<GUI_Quests>().questPanels){
							if(panel != null && panel.Quest != null && !panel.Quest.IsClaimed() && panel.Quest.IsCompleted() && panel.Quest.IsActive()){
								return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
									"You've completed your second quest! Receive your reward now!",
									new List<GameObject>(){panel.gameObject},
									0,
									new Vector3(0,150,0),
									new Vector3(380,0,0)
								});
							}
						}
					}
				}
			break;
			#endregion			
			#region TUTORIAL_Free_mysterybox
			// Disabled through disabledTutorials. When enabled, step 1 needs at least one loot box
			// pack and highlights the first pack's open-all button.
			case eID.freeChest: 
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"You have some loot boxes to open!",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnStore.gameObject},
							1,
							new Vector3(-100,200,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 1){
					GUI_Store_LootboxPage page = GUI_2D.Instance.Get<GUI_Store_LootboxPage>();
					if(page != null && page.goScrollListMysteryItems != null && page.goScrollListMysteryItems.Count > 0 && page.goScrollListMysteryItems[0].btnOpenAll != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"You have some loot boxes to open.",
							new List<GameObject>(){page.goScrollListMysteryItems[0].btnOpenAll.gameObject},
							1,
							new Vector3(450,0,0),
							new Vector3(0,0,0)
						});
					}
				}
			break;
			#endregion
			#region Out of energy
			// Makes the out-of-energy popup free before pointing at its refill button.
			case eID.outOfEnergy:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_OutOfEnergy_Popup>() != null){
						GUI_2D.Instance.Get<GUI_OutOfEnergy_Popup>().SetFree();
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"You can't play now because ran out of car keys. You get a new key over time but let's refill it now instantly!",
							new List<GameObject>(){(GUI_2D.Instance.Get<GUI_OutOfEnergy_Popup>().goRefill.gameObject)},
							1,
							new Vector3(-20,-138,0),
							new Vector3(0,0,0)
						});
					}
				}
			break;
			#endregion
			#region Tier unlock
			// Started from CheckTutorialsAfterLevelUp_IE once tier2 is available. Step 1 needs the
			// story screen showing the tier chapters page and highlights the tier2 panel.
			case eID.tierUnlock:
				if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"You've unlocked a new chapter of the story.",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnStory.gameObject},
							0,
							new Vector3(200,200,0),
							new Vector3(10,15,0)
						});
					}
				}else if(idx == 1){
					if(GUI_2D.Instance.Get<GUI_Story>() != null && GUI_2D.Instance.Get<GUI_Story>().GetActualPage is GUI_Story_TierChaptersPage){
						GUI_Story_Tier_Panel content = (GUI_2D.Instance.Get<GUI_Story>().GetActualPage as GUI_Story_TierChaptersPage).GetPanel(eTier.tier2);
						if(content != null){
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								"Select Chapter-2 to drive into the abandoned city.",
								new List<GameObject>(){content.gameObject},
								0,
								new Vector3(200,125,0),
								new Vector3(10,15,0)
							});
						}
					}
				}
			break;
			#endregion
            #region GuildWarEvent
            // Steps: the guilds button on the main menu, tab 3 of the guild manager, then the
            // event returned by GetActualEventForTutorial, which is highlighted through its parent
            // object and only while it is an active event.
            case eID.guildWarEvent:
                if(idx == 0){
					if(GUI_2D.Instance.Get<GUI_MainMenu>() != null && GUI_2D.Instance.GetActualGUI() is GUI_MainMenu)
					{

						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"There's an available guild event. Enter the Guild Menu to view it!",
							new List<GameObject>(){GUI_2D.Instance.Get<GUI_MainMenu>().btnGuilds.gameObject},
							0,
							new Vector3(-200,-150,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 1){
                    GUI_MyGuild page = GUI_2D.Instance.Get<GUI_MyGuild>();
					if(page != null && page.GetManager != null && GUI_2D.Instance.GetActualGUI() is GUI_MyGuild){
						return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Select 'events' from the Guild Menu!",
							new List<GameObject>(){page.GetManager.GetTab(3).gameObject},
							0,
							new Vector3(-50,-150,0),
							new Vector3(0,0,0)
						});
					}
				}else if(idx == 2){
					GUI_MyGuild_EventsPage page = GUI_2D.Instance.Get<GUI_MyGuild_EventsPage>();
                    if (page != null)
					{
						GUI_MyGuild_EventsPage_Event ge = page.GetActualEventForTutorial();
						if (ge != null && ge.isActiveEvent)
						{
							return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
                                "Here you can view all of the active, upcoming, and finished events.\nLook, there's an active guild event. Tap on it to view its details!",
								new List<GameObject>(){ge.transform.parent.gameObject},
								0,
								new Vector3(570, 90, 0),
								new Vector3(250, -200, 0)
							});
						}
					}
				}
                break;
			#endregion
			#region GuildWarEvent_ChangeDefensiveVehicle
			// Needs a building popup the user defends and a defender card of the user's own, whose
			// change button is highlighted.
			case eID.guildwar_change_defensive_vehicle:
				if(idx == 0)
				{
					GUI_GuildWar_BuildingPopup popup = GUI_2D.Instance.Get<GUI_GuildWar_BuildingPopup>();
					if(popup != null && popup.IsUserDefendingThisBuilding())
					{
						GUI_GuildWar_Defender defender = popup.GetMyDefenderCard();
						if(defender != null)
						{
                            return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
								string.Format("You can {0} in the building you defend.", Util.Colorize("change your defense car and gun", 2)),
								new List<GameObject>(){defender.btn_change.gameObject},
								0,
								new Vector3(150,120,0)
							});
						}
					}
				}
				break;
			#endregion
			#region GuildWarEvent_ChangeAttackingVehicle
			// A single step on the attack popup's change battle card button.
			case eID.guildwar_change_attacking_vehicle:
				if(idx == 0)
				{
					GUI_GuildWar_AttackPopup popup = GUI_2D.Instance.Get<GUI_GuildWar_AttackPopup>();
					if(popup != null)
					{
						 return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("You can {0} any time before you go into battle.", Util.Colorize("change your attacking car and gun", 2)),
							new List<GameObject>(){popup.btn_change_battle_card.gameObject},
							0,
							new Vector3(150,120,0)
						});
					}
				}
				break;
			#endregion
			#region GuildWarEventRepairBuilding
			// A single step on the building popup's repair button. NeedToShowTutorial has already
			// required damage and the user defending it.
			case eID.guildwar_repair:
				if(idx == 0)
				{
					GUI_GuildWar_BuildingPopup popup = GUI_2D.Instance.Get<GUI_GuildWar_BuildingPopup>();
					if(popup != null)
					{
						 return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("You can {0} you defend any time when it got damaged by using a {1}", Util.Colorize("repair the building", 2), Util.Colorize("repair item", 2)),
							new List<GameObject>(){popup.btn_repair.gameObject},
							0,
							new Vector3(-150,-130,0)
						});
					}
				}
				break;
			#endregion
			#region Guild War Event - manage guild items
			// Highlights the first active item slot on the guild war map, the same slot
			// NeedToShowTutorial requires to be empty.
			case eID.guildwar_manage_guild_items:
				if(idx == 0)
				{
					GUI_GuildWar_Map map = GUI_2D.Instance.Get<GUI_GuildWar_Map>();
					if(map != null)
					{
						 return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							string.Format("As a Guild Leader or General you can {0} any time during the War and every member of your guild will instantly get the bonus the item gives", Util.Colorize("activate your Guild Items", 2)),
							new List<GameObject>(){map.activeItemSlots[0].gameObject},
							0,
							new Vector3(150,-145,0)
						});
					}
				}
				break;
			#endregion
			#region Guild War Event - Map  tutorial
			case eID.guildwar_map:
				if(idx == 0)
				{
					GUI_GuildWar_Map map = GUI_2D.Instance.Get<GUI_GuildWar_Map>();
					if(map != null)
					{
						// The map supplies its own tutorial coroutine, which ShowIE then waits on
						// in place of a highlight.
						return map.ShowTutorial();
					}
				}
				break;
#endregion
            #region Guild War Event - Battle screen
            // The battle screen steps need a GameLogic with a battle screen. By their text,
            // BattleCard_A holds the player's values and BattleCard_B the opponent's. Each step
            // highlights one tooltip button or the fight button.
            case eID.guildwar_battlescreen_my_hp:
                if(idx == 0 && GameLogic.Instance != null)
                {
                    GUI_GuildWar_BattleScreen battleScreen = GameLogic.Instance.battleScreen;
					if(battleScreen != null)
					{
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
                        return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Hit Points gives you the value of your defense. You lose when the HP of your car reaches zero.\nTap on it to see additional info about how HP is calculated and what you can do to increase it!",
							new List<GameObject>(){battleScreen.BattleCard_A.btn_tooltip_hp.gameObject},
							0,
							new Vector3(100,-150,0),
							V3.zero, false
						});
					}
                }
                break;
			case eID.guildwar_battlescreen_my_ap:
				if(idx == 0 && GameLogic.Instance != null)
                {
                    GUI_GuildWar_BattleScreen battleScreen = GameLogic.Instance.battleScreen;
					if(battleScreen != null)
					{
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
                        return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Attack Points gives you the value of your offense. In every turn you deal damage equal your AP.\nTap on it to see additional info about how AP is calculated and what you can do to increase it!",
							new List<GameObject>(){battleScreen.BattleCard_A.btn_tooltip_ap.gameObject},
							0,
							new Vector3(100,-150,0),
							V3.zero, false
						});
					}
                }
				break;
			case eID.guildwar_battlescreen_opponent_hp:
				if(idx == 0 && GameLogic.Instance != null)
                {
                    GUI_GuildWar_BattleScreen battleScreen = GameLogic.Instance.battleScreen;
					if(battleScreen != null)
					{
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
                        return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"This is your opponent's HP. \nTap on it to see additional info about how it is calculated!",
							new List<GameObject>(){battleScreen.BattleCard_B.btn_tooltip_hp.gameObject},
							0,
							new Vector3(-100,-150,0),
							V3.zero, false
						});
					}
                }
				break;
			case eID.guildwar_battlescreen_opponent_ap:
				if(idx == 0 && GameLogic.Instance != null)
                {
                    GUI_GuildWar_BattleScreen battleScreen = GameLogic.Instance.battleScreen;
					if(battleScreen != null)
					{
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
                        return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"This is your opponent's AP. \nTap on it to see additional info about how it is calculated!",
							new List<GameObject>(){battleScreen.BattleCard_B.btn_tooltip_ap.gameObject},
							0,
							new Vector3(-100,-150,0),
							V3.zero, false
						});
					}
                }
				break;
			case eID.guildwar_battlescreen_fight:
				if(idx == 0 && GameLogic.Instance != null)
                {
                    GUI_GuildWar_BattleScreen battleScreen = GameLogic.Instance.battleScreen;
					if(battleScreen != null)
					{
						GUI_MenuHighlight.needFade = false;
						GUI_MenuHighlight.enable3DCamera = true;
                        return GUI_2D.Instance.ShowIE<GUI_MenuHighlight>(new object[]{
							"Tap here to start your battle!",
							new List<GameObject>(){battleScreen.btn_fight.gameObject},
							0,
							new Vector3(0,120,0),
							V3.zero, false
						});
					}
                }
				break;
			#endregion
		}
		// Any case that does not return ends here: the index is past the last step, the screen
		// check failed, or the step only started work elsewhere. The whole tutorial is completed
		// and a check is scheduled. For example, Get(playAfterBuyWeapon, 1) matches no step and
		// completes that tutorial.
		Complete(id, true);
		return null;
	}

	static IEnumerator OnSkip(){
		yield return 0;
	}
	#endregion

	#region CheckTutorials
	/// <summary>
	/// Runs the check as a coroutine on GUI_2D, so the scroll waits inside it do not block the
	/// caller.
	/// </summary>
	public static void CheckTutorialsAfterLevelUp(){
		GUI_2D.Instance.StartCoroutine(CheckTutorialsAfterLevelUp_IE());
	}

	/// <summary>
	/// Picks which tutorial, if any, to start from the main menu. The blocks run in order, and each
	/// start claims ActualTutorialId, so the later blocks, which all require none, are skipped once
	/// one tutorial has been started.
	/// </summary>
	public static IEnumerator CheckTutorialsAfterLevelUp_IE(){
		// The whole check is skipped while MissionSystem.needToHandleLevelUp is set.
		if(!MissionSystem.needToHandleLevelUp){
			// Tried first. If welcome is allowed, ShowIE claims the slot before Show returns, so
			// none of the blocks below start.
			Show(eID.welcome, 0, false);
			GameMode gm = null;
			
			#region On level 6 - tier unlock
			// Tier unlock needs no running tutorial, the main menu as the actual GUI, no store, no
			// popup, tier2 available and the tutorial not yet completed.
			if(User.Me.ActualTutorialId == MenuTutorial.eID.none && GUI_2D.Instance.GetActualGUI() is GUI_MainMenu && GUI_2D.Instance.Get<GUI_Store>() == null && !GUI_2D.Instance.HasPopup() && !User.Me.IsCompletedTutorial(eID.tierUnlock) && User.Me.IsTierAvalilable(eTier.tier2)){
				// Claimed with index 0 before the scroll wait, so checks running during the scroll
				// see the slot taken. Show later still passes NeedToShowTutorial because the id
				// matches and the index is 0.
				User.Me.ActualTutorialId = eID.tierUnlock;
				ActualTutorialIdx = 0;
				
				// Wait for first open new tier scroll
				GUI_MainMenu mainMenu = GUI_2D.Instance.Get<GUI_MainMenu>();
				if(mainMenu != null){
					// Waits for the main menu map to scroll to the story button before the
					// highlight is requested.
					yield return mainMenu.ScrollMapTo( mainMenu.btnStory.transform.position, true );
				}
				
				Show(eID.tierUnlock, 0, false);
			}
			#endregion
			// The explore mode tutorial starts once the first explore mode is unlocked. Its level
			// becomes the explore tier's mission level, and AddTiersToBulk is called before the
			// claim.
			if(User.Me.ActualTutorialId == eID.none && GUI_2D.Instance.GetActualGUI() is GUI_MainMenu && GUI_2D.Instance.Get<GUI_Store>() == null && !GUI_2D.Instance.HasPopup() && !User.Me.IsCompletedTutorial(eID.showGameModeExplore)){
				gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.explore);
				if(gm != null && gm.IsUnlocked()){
					// Blocked while the explore tier was the last one selected or an explore timer
					// is saved.
					if(User.LastSelectedTier != eTier.gm_explore){
						TimerSaveData data = User.Me.GetTimerSaveData(eTimerType.explore);
						if(data == null){
							User.Me.SetActualMissionLevel(eTier.gm_explore, gm.levelID, true);
							User.Me.ActualTutorialId = eID.showGameModeExplore;
							User.Me.AddTiersToBulk();
							ActualTutorialIdx = 0;
							Show(eID.showGameModeExplore, 0, false);
						}
					}
				}
			}
			// Same pattern for endurance, without the tier and timer conditions.
			if(User.Me.ActualTutorialId == eID.none && GUI_2D.Instance.GetActualGUI() is GUI_MainMenu && GUI_2D.Instance.Get<GUI_Store>() == null && !GUI_2D.Instance.HasPopup() && !User.Me.IsCompletedTutorial(eID.showGameModeEndurance)){
				gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.endurance);
				if(gm != null && gm.IsUnlocked()){
					User.Me.SetActualMissionLevel(eTier.gm_endurance, gm.levelID, true);
					User.Me.ActualTutorialId = eID.showGameModeEndurance;
					User.Me.AddTiersToBulk();
					ActualTutorialIdx = 0;
					Show(eID.showGameModeEndurance, 0, false);
				}
			}
            // Same pattern for the turret mode tutorial.
            if (User.Me.ActualTutorialId == eID.none && GUI_2D.Instance.GetActualGUI() is GUI_MainMenu && GUI_2D.Instance.Get<GUI_Store>() == null && !GUI_2D.Instance.HasPopup() && !User.Me.IsCompletedTutorial(eID.showGameModeTurret)){
				gm = MissionSystem.GetFirstUnlockedGameMode(eLevelMode.turret);
                if (gm != null && gm.IsUnlocked()){
					User.Me.SetActualMissionLevel(eTier.gm_turret, gm.levelID, true);
					User.Me.ActualTutorialId = eID.showGameModeTurret;
					User.Me.AddTiersToBulk();
					ActualTutorialIdx = 0;
					Show(eID.showGameModeTurret, 0, false);
				}
			}
			
			
			// Can only pass while freeChest is removed from disabledTutorials. It also needs no
			// quest go-there in progress and at least one loot box; it scrolls to the store button
			// before showing.
			if(User.Me.ActualTutorialId == eID.none && !MenuTutorial.IsDisabledTutorial(MenuTutorial.eID.freeChest) && GUI_2D.Instance.GetActualGUI() is GUI_MainMenu && GUI_2D.Instance.Get<GUI_Store>() == null && !GUI_2D.Instance.HasPopup() && !User.Me.IsCompletedTutorial(eID.freeChest) && !Quest.isGoThereInProgress && User.Me.Inventory.GetMysteryBoxCount() > 0){
				User.Me.ActualTutorialId = eID.freeChest;
				GUI_MainMenu mainMenu = GUI_2D.Instance.Get<GUI_MainMenu>();
				if(mainMenu != null){
					yield return mainMenu.ScrollMapTo( mainMenu.btnStore.transform.position, true );
				}
				Show(eID.freeChest, 0, false);
			}
			// Runs regardless of the current tutorial. If weapon 2001 is owned and unlocked, both
			// buy tutorials are completed. When CompleteTutorial accepts both, the chain in
			// Complete leaves playAfterBuyWeapon as the current id, and each call schedules
			// another check.
			if(User.Me.Inventory.HasWeapon(2001) && !User.Me.IsCompletedTutorial(eID.buyWeapon)){
				WeaponDatas data = WeaponDatas.GetDatas(2001);
				if(User.Me.IsWeaponUnlocked(data)){
					Complete(eID.buyWeapon);
					Complete(eID.buyMagazine);
				}
			}
		}
	}
	
	/// <summary>
	/// Asks for step 1 of two tutorials. Each goes ahead only if that tutorial is current with step
	/// 0 already run: welcome moves to the story button, and playAfterBuyWeapon, having no step 1,
	/// is completed.
	/// </summary>
	public static void CheckMapShowedTutorials(){		
		Show(eID.welcome, 1, false);
		Show(eID.playAfterBuyWeapon, 1, false);
	}

	/// <summary>
	/// Closes tutorials whose decisive steps have been started, without per-completion checks. For
	/// example, ActualTutorialIdx &gt;= 7 for showGameModeExplore means steps 0 to 6 have begun;
	/// the other listed tutorials use 2.
	/// </summary>
	public static void CheckCompletedTutorials(){
		if(User.Me.ActualTutorialId == MenuTutorial.eID.quest && ActualTutorialIdx >= 2 && !User.Me.IsCompletedTutorial(User.Me.ActualTutorialId)){
			Complete(MenuTutorial.eID.quest, false);
		}
		if(User.Me.ActualTutorialId == eID.showGameModeExplore && ActualTutorialIdx >= 7 && !User.Me.IsCompletedTutorial(User.Me.ActualTutorialId)){ // Scavenge
			Complete(eID.showGameModeExplore, false);
		}
		if(User.Me.ActualTutorialId == eID.bountySystem && ActualTutorialIdx >= 2 && !User.Me.IsCompletedTutorial(User.Me.ActualTutorialId)){
			Complete(eID.bountySystem, false);
		}
		if(User.Me.ActualTutorialId == eID.showGameModeEndurance && ActualTutorialIdx >= 2 && !User.Me.IsCompletedTutorial(User.Me.ActualTutorialId)){ // Endurance
			Complete(eID.showGameModeEndurance, false);
		}
		if(User.Me.ActualTutorialId == eID.showGameModeChallenge && ActualTutorialIdx >= 2 && !User.Me.IsCompletedTutorial(User.Me.ActualTutorialId)){ // Challenge
			Complete(eID.showGameModeChallenge, false);
		}
		if(User.Me.ActualTutorialId == eID.showGameModeTurret && ActualTutorialIdx >= 2 && !User.Me.IsCompletedTutorial(User.Me.ActualTutorialId)){ // Turret
			Complete(eID.showGameModeTurret, false);
		}

        // A single delayed main-menu check is scheduled whether or not anything was completed
        // above.
        Util.CallWithDelay(0.2f, delegate {
            CheckTutorialsAfterLevelUp();
        });

	}
	#endregion
}
