using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 2D GUI root of the Garage and Mission scenes. It keeps the open screens as a stack (the last
/// opened is on top and the only one taking input), turns the touch of the frame into tappedObject
/// for the screens' Update, and hosts the GUI coroutines so they survive the screens.
/// </summary>
public class GUI_2D : MonoBehaviour
{
	public static GUI_2D Instance;

	public static Color colError = new Color(0.87f, 0.53f, 0.53f);

	public Camera GUICamera;
	public GUI_TopBar guiTopBar;
	public GUI_Map guiMap;
	public GUI_Notification guiNotification;
	public GUI_Upgrade_Component guiUpgradeComponentPrefab;
	public GameObject inputBlocker;
	public GameObject goBuyFxCoin;
	public GameObject goBuyFxGold;
	public GameObject goPopupBG;
	public GameObject go3DCamera;

	/// <summary>
	/// Each set for one frame: the object tapped, the object a touch went down on (tappedDownObject2
	/// for a second finger, which the engine's input does not report), and where a lifted touch went
	/// down.
	/// </summary>
	[System.NonSerialized] public Transform tappedObject;
	[System.NonSerialized] public Transform tappedDownObject;
	[System.NonSerialized] public Transform tappedDownObject2;
	[System.NonSerialized] public Transform tappedUpObject;

	readonly List<GUI_Base> guis = new List<GUI_Base>();

	/// <summary>
	/// One GUI root lives through scene loads (CGame runs its start coroutine on it); the copy a newly
	/// loaded scene brings is dropped.
	/// </summary>
	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		if (GUICamera == null) GUICamera = GetComponentInChildren<Camera>();
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	Transform pressedObject;

	/// <summary>
	/// The touch is read after every Update of the frame, so each screen's Update and coroutine sees
	/// the same tappedObject during the whole next frame. A tap is a touch going down on an object;
	/// tappedUpObject is where a touch that is lifted went down.
	/// </summary>
	void LateUpdate()
	{
		tappedObject = null;
		tappedDownObject = null;
		tappedUpObject = null;

		if (Input.GetMouseButtonDown(0))
		{
			pressedObject = TouchedObject();
			tappedDownObject = pressedObject;
			tappedObject = pressedObject;
		}

		if (Input.GetMouseButtonUp(0))
		{
			tappedUpObject = pressedObject;
			pressedObject = null;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GUI_Base top = GetActualGUI();
			if (top != null && top.inputEnabled && top.isCloseActionAvailable && top.OnCloseAction != null)
			{
				StartCoroutine(top.OnCloseAction());
			}
		}
	}

	/// <summary>
	/// The object under the touch: the engine's input reports it (the hit of a ray from the GUI
	/// camera through the touch point).
	/// </summary>
	Transform TouchedObject()
	{
		GameObject touched = Input.tappedObject;
		return touched != null ? touched.transform : null;
	}

	#region Screens

	/// <summary>
	/// The open screen of type T, or the page or part of type T inside an open screen; null when none
	/// is open.
	/// </summary>
	public T Get<T>() where T : Component
	{
		for (int i = guis.Count - 1; i >= 0; i--)
		{
			if (guis[i] is T) return guis[i] as T;
		}
		for (int i = guis.Count - 1; i >= 0; i--)
		{
			T found = guis[i].GetComponentInChildren<T>();
			if (found != null) return found;
		}
		if (guiMap != null && guiMap.gameObject.activeInHierarchy)
		{
			T found = guiMap.GetComponentInChildren<T>();
			if (found != null) return found;
		}
		return null;
	}

	public int GetGUICount()
	{
		return guis.Count;
	}

	public GUI_Base GetActualGUI()
	{
		return guis.Count > 0 ? guis[guis.Count - 1] : null;
	}

	/// <summary>
	/// The screen on top, less the popups (screens that dim the ones behind) above it.
	/// </summary>
	public GUI_Base GetActualGUIWithoutPopup()
	{
		for (int i = guis.Count - 1; i >= 0; i--)
		{
			if (!guis[i].NeedPopupBG) return guis[i];
		}
		return null;
	}

	/// <summary>
	/// The screen on top, less the sync and validating overlays.
	/// </summary>
	public GUI_Base GetActualGUIButNotSync()
	{
		for (int i = guis.Count - 1; i >= 0; i--)
		{
			if (!(guis[i] is GUI_SyncInProgress) && !(guis[i] is GUI_Validating)) return guis[i];
		}
		return null;
	}

	public bool HasPopup()
	{
		foreach (GUI_Base gui in guis)
		{
			if (gui.NeedPopupBG) return true;
		}
		return false;
	}

	public bool HasOnlyOnePopup()
	{
		int count = 0;
		foreach (GUI_Base gui in guis)
		{
			if (gui.NeedPopupBG) count++;
		}
		return count == 1;
	}

	public bool IsInputEnabled()
	{
		GUI_Base top = GetActualGUI();
		return top == null || top.inputEnabled;
	}

	public bool IsOnWarScreen()
	{
		return Get<GUI_GuildWar_Map>() != null || Get<GUI_GuildWar_BattleScreen>() != null;
	}

	/// <summary>
	/// Opens screen T on top of the others (or brings it forward when it is open) and runs its Show.
	/// A screen that is not among the GUI's objects is made from its prefab under Resources, where
	/// the scene held it.
	/// </summary>
	public IEnumerator ShowIE<T>(params object[] values) where T : GUI_Base
	{
		T gui = Get<T>();
		if (gui != null)
		{
			guis.Remove(gui);
		}
		else
		{
			gui = Create<T>();
		}

		// A tutorial's highlight leaves the screen under it taking input: the object it points at is
		// tapped there.
		GUI_Base previous = GetActualGUI();
		if (previous != null && !(gui is GUI_MenuHighlight)) previous.inputEnabled = false;

		guis.Add(gui);
		CheckBackgrounds();
		Check3DCamera();

		yield return StartCoroutine(gui.Show(values));
	}

	public void Show<T>(params object[] values) where T : GUI_Base
	{
		StartCoroutine(ShowIE<T>(values));
	}

	T Create<T>() where T : GUI_Base
	{
		T gui = GetComponentInChildren<T>(true);
		if (gui == null)
		{
			// The screen prefabs sit under a Resources folder by type name, as the tab pages do.
			gui = Instantiate(Resources.Load<T>(typeof(T).Name), transform);
		}
		gui.gameObject.name = typeof(T).Name;
		return gui;
	}

	public IEnumerator CloseIE<T>() where T : GUI_Base
	{
		T gui = Get<T>();
		if (gui != null)
		{
			yield return StartCoroutine(CloseIE(gui));
		}
	}

	/// <summary>
	/// Runs the screen's Hide, removes it, and reactivates the screen that is on top again.
	/// </summary>
	public IEnumerator CloseIE(GUI_Base gui)
	{
		if (!guis.Contains(gui)) yield break;

		// A screen destroyed meanwhile is only taken off the list.
		if (gui != null) yield return StartCoroutine(gui.Hide());

		Remove(gui);
	}

	public void Close<T>() where T : GUI_Base
	{
		StartCoroutine(CloseIE<T>());
	}

	public void CloseImmediate<T>() where T : GUI_Base
	{
		T gui = Get<T>();
		if (gui != null)
		{
			gui.HideImmediate();
			Remove(gui);
		}
	}

	void Remove(GUI_Base gui)
	{
		bool wasTop = GetActualGUI() == gui;
		guis.Remove(gui);
		// Taken out of the GUI first: until the end of the frame Create would find it and show it again.
		if (gui != null)
		{
			gui.transform.SetParent(null, false);
			Destroy(gui.gameObject);
		}

		CheckBackgrounds();
		Check3DCamera();

		// The screen on top again takes input even when its OnReactivate skips the base (the main
		// menu does while its Show still runs the popups it opens).
		GUI_Base top = GetActualGUI();
		if (wasTop && top != null)
		{
			top.inputEnabled = true;
			top.OnReactivate();
		}
	}

	public IEnumerator CloseAll()
	{
		while (guis.Count > 0)
		{
			yield return StartCoroutine(CloseIE(guis[guis.Count - 1]));
		}
	}

	public void CloseAllImmediate()
	{
		while (guis.Count > 0)
		{
			GUI_Base gui = guis[guis.Count - 1];
			gui.HideImmediate();
			Remove(gui);
		}
	}

	public void CloseAllImmediateExcept<T>() where T : GUI_Base
	{
		for (int i = guis.Count - 1; i >= 0; i--)
		{
			if (i < guis.Count && !(guis[i] is T))
			{
				GUI_Base gui = guis[i];
				gui.HideImmediate();
				Remove(gui);
			}
		}
	}

	/// <summary>
	/// Closes the popups (screens that dim the ones behind) on top.
	/// </summary>
	public IEnumerator CloseAllPopup()
	{
		while (guis.Count > 0 && guis[guis.Count - 1].NeedPopupBG)
		{
			yield return StartCoroutine(CloseIE(guis[guis.Count - 1]));
		}
	}

	/// <summary>
	/// Closes every screen but the popups.
	/// </summary>
	public IEnumerator CloseAllMenu()
	{
		for (int i = guis.Count - 1; i >= 0; i--)
		{
			if (i < guis.Count && !guis[i].NeedPopupBG)
			{
				yield return StartCoroutine(CloseIE(guis[i]));
			}
		}
	}

	public void CheckBackgrounds()
	{
		if (goPopupBG != null) goPopupBG.SetActive(HasPopup());
	}

	public void HideBackgrounds(bool hide = true)
	{
		if (goPopupBG != null) goPopupBG.SetActive(!hide && HasPopup());
	}

	public bool Need3DCamera()
	{
		GUI_Base top = GetActualGUIWithoutPopup();
		return top == null || top.Enable3DCamera || top.GetComponentInChildren<GUI_TabPage>() != null && top.GetComponentInChildren<GUI_TabPage>().Enable3DCamera;
	}

	public void Check3DCamera()
	{
		if (go3DCamera != null) go3DCamera.SetActive(Need3DCamera());
	}

	#endregion

	#region Top bar and map

	public void ShowTopBar(Transform parent = null, bool animate = true)
	{
		if (guiTopBar == null) return;
		guiTopBar.gameObject.SetActive(true);
		if (parent != null)
		{
			// In front of the screen that owns the top bar now.
			Vector3 pos = guiTopBar.transform.position;
			pos.z = parent.position.z - 10f;
			guiTopBar.transform.position = pos;
		}
		if (animate)
		{
			StartCoroutine(GUIAnimation.PlayShowAnim_TOP(guiTopBar.gameObject));
		}
	}

	public void HideTopBar()
	{
		if (guiTopBar != null) guiTopBar.gameObject.SetActive(false);
	}

	public void MoveTopBarToBack()
	{
		if (guiTopBar == null) return;
		Vector3 pos = guiTopBar.transform.localPosition;
		pos.z = 0;
		guiTopBar.transform.localPosition = pos;
	}

	public void SetSelectionTopBar(GUI_TopBar.eIndex idx)
	{
		if (guiTopBar != null) guiTopBar.SetSelection(idx);
	}

	public void InitTopBarEnegy(eTier tier)
	{
		if (guiTopBar != null) guiTopBar.InitEnergy(tier);
	}

	public void RefreshTopBarEnegy()
	{
		if (guiTopBar != null) guiTopBar.RefreshEnergy();
	}

	public IEnumerator AnimateTopBarCurrencyIE(DReward reward)
	{
		if (guiTopBar != null)
		{
			yield return StartCoroutine(guiTopBar.AnimateCurrencyIE(reward));
		}
	}

	public void ShowMap(bool show = true)
	{
		if (guiMap != null) guiMap.gameObject.SetActive(show);
	}

	public void HideMap()
	{
		ShowMap(false);
	}

	public void RefreshMap()
	{
		if (guiMap != null) guiMap.Refresh();
	}

	#endregion

	#region Navigation

	IEnumerator Open<T>(params object[] values) where T : GUI_Base
	{
		yield return StartCoroutine(CloseAll());
		ShowTopBar(null, false);
		yield return StartCoroutine(ShowIE<T>(values));
	}

	/// <summary>
	/// The main menu, from which every part of the garage is reached.
	/// </summary>
	public IEnumerator OnMap()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.map);
		ShowMap();
		yield return StartCoroutine(Open<GUI_MainMenu>());
	}

	public IEnumerator OnGarage()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.garage);
		yield return StartCoroutine(Open<GUI_Inventory2>(0));
	}

	public IEnumerator OnWeapons()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.weapon);
		yield return StartCoroutine(Open<GUI_Inventory2>(1));
	}

	public IEnumerator OnInventory()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.inventory);
		yield return StartCoroutine(Open<GUI_Inventory2>(2));
	}

	public IEnumerator OnForge()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.inventory);
		yield return StartCoroutine(Open<GUI_Inventory2>(3));
	}

	public IEnumerator OnCustomize()
	{
		GUI_Garage.needToShowCustomization = true;
		yield return StartCoroutine(OnGarage());
	}

	public IEnumerator OnProfile()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.profile);
		yield return StartCoroutine(Open<GUI_Profile>());
	}

	public IEnumerator OnPrestige()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.profile);
		yield return StartCoroutine(Open<GUI_MyProfile>(2));
	}

	public IEnumerator OnVip()
	{
		yield return StartCoroutine(Open<GUI_VIPInfo>());
	}

	public IEnumerator OnSettings(int tab = 0)
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.more);
		yield return StartCoroutine(Open<GUI_Settings>(tab));
	}

	public void ShowSupportPage()
	{
		StartCoroutine(OnSettings(2));
	}

	public IEnumerator OnStoreCoin()
	{
		yield return StartCoroutine(ShowStore(GUI_Store.eOpenType.coins));
	}

	public IEnumerator OnStoreGold()
	{
		yield return StartCoroutine(ShowStore(GUI_Store.eOpenType.golds));
	}

	public IEnumerator OnStoreChests()
	{
		yield return StartCoroutine(ShowStore(GUI_Store.eOpenType.chests));
	}

	public IEnumerator OnStoreBundles()
	{
		yield return StartCoroutine(ShowStore(GUI_Store.eOpenType.bundles));
	}

	public IEnumerator OnStoreCars()
	{
		yield return StartCoroutine(ShowStore(GUI_Store.eOpenType.cars));
	}

	/// <summary>
	/// Opens the store on the tab of openType, listing itemIDs first when given. The store opens over
	/// the screen it is called from.
	/// </summary>
	public IEnumerator ShowStore(GUI_Store.eOpenType openType, List<eItemID> itemIDs = null)
	{
		yield return StartCoroutine(ShowStore((int)openType, itemIDs));
	}

	public IEnumerator ShowStore(int tab, RewardType rewardType)
	{
		yield return StartCoroutine(ShowStore(tab, rewardType == RewardType.none ? null : new List<eItemID> { (eItemID)Enum.Parse(typeof(eItemID), rewardType.ToString()) }));
	}

	IEnumerator ShowStore(int tab, List<eItemID> itemIDs)
	{
		ShowTopBar(null, false);
		if (Get<GUI_Store>() != null)
		{
			Get<GUI_Store>().GetManager.SelectTab(tab);
			yield break;
		}
		if (itemIDs != null)
			yield return StartCoroutine(ShowIE<GUI_Store>(tab, itemIDs));
		else
			yield return StartCoroutine(ShowIE<GUI_Store>(tab));
	}

	public IEnumerator OnStory()
	{
		yield return StartCoroutine(Open<GUI_Story>());
	}

	public IEnumerator OnStoryTier(eTier tier)
	{
		yield return StartCoroutine(Open<GUI_Story_Tier>(tier));
	}

	public IEnumerator OnChallenge()
	{
		yield return StartCoroutine(Open<GUI_Events>(1));
	}

	public IEnumerator OnTurret()
	{
		yield return StartCoroutine(Open<GUI_Events>(0));
	}

	public IEnumerator ShowExplore(GMExplore gmExplore = null)
	{
		if (gmExplore != null)
			yield return StartCoroutine(OnScavenge(gmExplore));
		else
			yield return StartCoroutine(Open<GUI_Events>(2));
	}

	public IEnumerator OnScavenge(GMExplore gmExplore)
	{
		yield return StartCoroutine(Open<GUI_Events>(2));
		GUI_Events events = Get<GUI_Events>();
		if (events != null) events.OnScavengeStart(gmExplore);
	}

	public IEnumerator OnEndurance()
	{
		yield return StartCoroutine(Open<GUI_Endurance>());
	}

	public IEnumerator OnBounty()
	{
		yield return StartCoroutine(Open<GUI_Bounty>());
	}

	public IEnumerator OnPVP()
	{
		yield return StartCoroutine(Open<GUI_PVP>());
	}

	public bool CheckGuildUnlock()
	{
		return User.Me.IsGuildUnlocked();
	}

	/// <summary>
	/// The guild screen of the player's guild, or the guild search when the player has none.
	/// </summary>
	public IEnumerator OnGuild(int tab = -1)
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.guild);
		if (!CheckGuildUnlock())
		{
			yield return StartCoroutine(ShowIE<GUI_Guild_LockedPopup>());
		}
		else if (User.IsInGuild)
		{
			if (tab >= 0)
				yield return StartCoroutine(Open<GUI_MyGuild>(tab));
			else
				yield return StartCoroutine(Open<GUI_MyGuild>());
		}
		else
		{
			yield return StartCoroutine(Open<GUI_Guild>());
		}
	}

	public IEnumerator OnGuildWar()
	{
		SetSelectionTopBar(GUI_TopBar.eIndex.guildWars);
		yield return StartCoroutine(Open<GUI_GuildMenu>());
	}

	/// <summary>
	/// The guild-war map lives in the mission scene.
	/// </summary>
	public IEnumerator OnGuildWarMap()
	{
		GUI_TopBar.lastSelected = GUI_TopBar.eIndex.guildWarMap;
		yield return StartCoroutine(GUI_CrossFader.Show());
		yield return StartCoroutine(CloseAll());
		CGame.SetLevel(eLevel.Mission);
	}

	public IEnumerator ShowGuildWarEnded(bool closeMap)
	{
		if (closeMap)
		{
			yield return StartCoroutine(CloseIE<GUI_GuildWar_Map>());
		}
		if (CGame.Level != eLevel.Garage)
		{
			GUI_TopBar.lastSelected = GUI_TopBar.eIndex.guildWars;
			CGame.SetLevel(eLevel.Garage);
		}
		else
		{
			yield return StartCoroutine(OnGuildWar());
		}
	}

	public IEnumerator ShowUserInfo(int userID, eUserInfoDepth depth = eUserInfoDepth.common, object extra = null)
	{
		yield return StartCoroutine(ShowIE<GUI_Validating>());
		UserInfo.GetUserInfo(userID, depth, OnUserInfoArrived, OnRequestFailed, extra);
	}

	IEnumerator OnUserInfoArrived(params object[] values)
	{
		yield return StartCoroutine(CloseIE<GUI_Validating>());
		yield return StartCoroutine(ShowIE<GUI_UserInfoPopup>(values));
	}

	void OnRequestFailed(string message)
	{
		CloseImmediate<GUI_Validating>();
	}

	public IEnumerator ShowGuildInfo(int guildID)
	{
		yield return StartCoroutine(ShowIE<GUI_Validating>());
		GuildManager.GetGuildData(guildID, true, false, false, OnGuildInfoArrived);
	}

	IEnumerator OnGuildInfoArrived(object[] values)
	{
		yield return StartCoroutine(CloseIE<GUI_Validating>());
		if (values != null && values.Length > 0 && values[0] is Guild)
		{
			yield return StartCoroutine(ShowIE<GUI_Guild_InfoPopup>(values[0]));
		}
	}

	#endregion

	#region Game start

	/// <summary>
	/// Runs the game mode: the mission scene starts CGame.ActualTier/ActualLevelId.
	/// </summary>
	public IEnumerator StartGame(GameMode gameMode)
	{
		CGame.ActualTier = gameMode.tier;
		CGame.ActualLevelId = gameMode.levelID;
		User.LastSelectedTier = gameMode.tier;
		User.LastSelectedLevelId = gameMode.levelID;

		yield return StartCoroutine(GUI_CrossFader.Show());
		CloseAllImmediate();
		CGame.SetLevel(eLevel.Mission);
	}

	/// <summary>
	/// After the car (and gun) is chosen: a story or car-series level, endurance, a challenge or a
	/// turret level opens its start screen, whose Start spends the mode's energy; a PvP race (its
	/// energy checked by the arena's race page) spends its energy and starts; a guild battle's card
	/// goes back to its attack popup; the others start at once.
	/// </summary>
	public IEnumerator OnStartGame(GameMode gameMode)
	{
		// The chosen level is the selected one: the start screen's missions and their skip read it.
		User.LastSelectedTier = gameMode.tier;
		User.LastSelectedLevelId = gameMode.levelID;
		switch (gameMode.LevelMode)
		{
			case eLevelMode.level:
				yield return StartCoroutine(ShowIE<GUI_StartGame_Story>(gameMode.tier, gameMode.levelID));
				yield break;
			case eLevelMode.endurance:
				yield return StartCoroutine(ShowIE<GUI_Endurance_Info>(gameMode));
				yield break;
			case eLevelMode.challenge:
			case eLevelMode.turret:
				// The events screen's tab of the mode (1 challenge, 0 turret) shows the level's start page.
				int tab = gameMode.LevelMode == eLevelMode.challenge ? 1 : 0;
				if (Get<GUI_Events>() == null)
					yield return StartCoroutine(ShowIE<GUI_Events>(tab));
				if (tab == 1)
					Get<GUI_Events>().OnChallengeStart(gameMode.tier, gameMode.levelID);
				else
					Get<GUI_Events>().OnTurretStart(gameMode.tier, gameMode.levelID);
				Get<GUI_Events>().GetManager.SelectTab(tab);
				yield break;
			case eLevelMode.pvp:
				User.Energy_PVP.ConsumeEnergy(gameMode.Energy);
				break;
			case eLevelMode.guild:
				// The attacking card is chosen: the attack popup starts the battle once the server has simulated it.
				yield break;
		}
		yield return StartCoroutine(StartGame(gameMode));
	}

	/// <summary>
	/// A replay from the results: the level's own start screen, as after the car and gun are chosen.
	/// </summary>
	public IEnumerator ShowStartGame(eTier tier, int levelID)
	{
		yield return StartCoroutine(OnStartGame(MissionSystem.GetLevel(tier, levelID)));
	}

	public IEnumerator CloseStartGame()
	{
		yield return StartCoroutine(CloseIE<GUI_StartGame>());
	}

	/// <summary>
	/// Refreshes the open start-game screen after something it shows changed.
	/// </summary>
	public void RefreshStartGame()
	{
		if (Get<GUI_StartGame>() != null) Get<GUI_StartGame>().Refresh();
		if (Get<GUI_StartGame_Story>() != null) Get<GUI_StartGame_Story>().Refresh();
		if (Get<GUI_StartGame_Challenge>() != null) Get<GUI_StartGame_Challenge>().Refresh();
		if (Get<GUI_StartGame_Turret>() != null) Get<GUI_StartGame_Turret>().Refresh();
	}

	public IEnumerator CheckDailyBonus()
	{
		if (!DailyBonus.isActualBonusClaimed)
		{
			yield return StartCoroutine(ShowIE<GUI_DailyBonus>());
		}
	}

	#endregion

	#region Popups

	/// <summary>
	/// Tells the player which item of price is missing.
	/// </summary>
	public IEnumerator ShowWarining(DReward price)
	{
		foreach (KeyValuePair<DItem, int> kvp in price.Items)
		{
			int need = kvp.Value - User.Me.Inventory.Get(kvp.Key);
			if (need > 0)
			{
				yield return StartCoroutine(ShowGetMore(kvp.Key, need));
				yield break;
			}
		}
	}

	public IEnumerator ShowWarining(int goldPrice)
	{
		DReward price = new DReward();
		price.AddItem(new DItem(eItemID.gold), goldPrice);
		yield return StartCoroutine(ShowWarining(price));
	}

	public IEnumerator ShowGetMore(DItem item, int need = 1)
	{
		if (item.ItemID == eItemID.gold)
			yield return StartCoroutine(ShowIE<GUI_NotEnoughGoldPopup>(need));
		else if (item.ItemID == eItemID.coin)
			yield return StartCoroutine(ShowIE<GUI_NotEnoughCashPopup>(need));
		else
			yield return StartCoroutine(ShowIE<GUI_NotEnoughPopup>(item, need));
	}

	public IEnumerator ShowVideoWarning()
	{
		yield return StartCoroutine(ShowIE<GUI_InfoPopup>(Localization.Localize("VIDEO_not_available_title"), Localization.Localize("VIDEO_not_available_text")));
	}

	public bool IsInternetReachable()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	public bool CheckInternet(bool showWarning = false)
	{
		bool reachable = IsInternetReachable();
		if (!reachable && showWarning)
		{
			StartCoroutine(ShowIE<GUI_InfoPopup>(Localization.Localize("NO_internet_title"), Localization.Localize("NO_internet_text")));
		}
		return reachable;
	}

	public bool NeedToCheckConnection()
	{
		return !ServerCommunication.Instance.IsLoggedIn && Get<GUI_ServerConnection>() == null;
	}

	/// <summary>
	/// Shows the connection screen until the server answers again.
	/// </summary>
	public IEnumerator CheckConnection()
	{
		if (Get<GUI_ServerConnection>() == null)
		{
			yield return StartCoroutine(ShowIE<GUI_ServerConnection>());
		}
	}

	public IEnumerator ShowRateNowPopup(bool force)
	{
		if (force || !User.IsRated)
		{
			yield return StartCoroutine(ShowIE<GUI_RateNowPopup>());
		}
	}

	public IEnumerator ShowReward(DReward reward, bool isFree = false, bool animateTopBar = true)
	{
		yield return StartCoroutine(ShowIE<GUI_GetReward>(reward, isFree));
		if (animateTopBar) yield return StartCoroutine(AnimateTopBarCurrencyIE(reward));
	}

	public IEnumerator ShowReward2D(Dictionary<RewardType, int> reward, bool animateTopBar = true)
	{
		yield return StartCoroutine(ShowIE<GUI_GetReward_2D>(reward));
		if (animateTopBar)
		{
			DReward dReward = new DReward();
			foreach (KeyValuePair<RewardType, int> kvp in reward)
			{
				dReward.AddItem(new DItem((eItemID)Enum.Parse(typeof(eItemID), kvp.Key.ToString())), kvp.Value);
			}
			yield return StartCoroutine(AnimateTopBarCurrencyIE(dReward));
		}
	}

	public IEnumerator ShowReward3D(DMysteryBox mysteryBox, int count, bool isFree)
	{
		yield return StartCoroutine(ShowReward3D(mysteryBox, mysteryBox.GetReward(count, null), count, isFree));
	}

	/// <summary>What the opened boxes held (rolled on the client) becomes the player's, quietly, and is shown here.</summary>
	public IEnumerator ShowReward3D(DMysteryBox mysteryBox, DReward reward, int count, bool isFree)
	{
		OnMysteryBoxesOpened(count, isFree);
		User.Me.Inventory.AddReward(reward, 0, 0, null, null, eRewardType.MysteryBox);
		yield return StartCoroutine(ShowIE<GUI_GetReward>(reward, isFree, mysteryBox, count));
	}

	/// <summary>Opened boxes count for the quests; those paid for in gold count as bought too.</summary>
	static void OnMysteryBoxesOpened(int count, bool isFree)
	{
		QuestSystem.OnEvent(Mission.eType.OpenMysteryBox, count, true);
		if (!isFree)
			QuestSystem.OnEvent(Mission.eType.OpenMysteryBoxForGold, count, true);
	}

	/// <summary>
	/// Sets an item's icon, count and name on a reward row.
	/// </summary>
	public void SetRewardGUI(DItem item, int count, ZZSprite icon, TextMesh lblCount = null, TextMesh lblName = null, bool countWithX = true, bool needFullName = false)
	{
		if (icon != null) icon.Set(ItemDatasClient.GetRewardIcon(item));
		if (lblCount != null) lblCount.SetText((countWithX ? "x" : string.Empty) + Util.FormatCash(count));
		if (lblName != null) lblName.SetText(needFullName ? ItemDatasClient.GetItemName(item) : item.Name);
	}

	public IEnumerator ShowPopupAnim(GameObject go, GameObject goAnim, GameObject goBG = null)
	{
		go.SetActive(true);
		if (goBG != null) goBG.SetActive(true);
		GUIAnimation.PrepareAnimation(goAnim);
		yield return StartCoroutine(GUIAnimation.PlayShowAnim_TOP(goAnim));
	}

	public IEnumerator HidePopupAnim(GameObject go, GameObject goAnim, GameObject goBG = null)
	{
		yield return StartCoroutine(GUIAnimation.PlayHideAnim_BOTTOM(goAnim));
		if (goBG != null) goBG.SetActive(false);
		go.SetActive(false);
	}

	#endregion
}
