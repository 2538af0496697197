/*
 * Runs the garage screen. Show prepares the 3D garage and camera, creates the stats panel once,
 * resets the bottom-bar locks and badges, and picks the first bottom menu: change car on a first
 * visit, buy when the selected vehicle is not owned, otherwise the remembered menu. It then runs
 * tutorial checks with input turned off. Update sends taps to the full-screen view, the screenshot
 * or a bottom menu. SelectBottomMenu swaps in one menu prefab at a time, indexed by the
 * eBottomMenu value. Static fields keep the first-visit flag, the remembered menu and the
 * customization camera pose between garage instances, and OnClose undoes one nested state per back
 * press before the screen closes.
 */
using Brirario.Game.VehicleManaging;
using Facebook.Unity;
using I2.Loc;
using P31;
using Prime31;
using System.Collections;
using UnityEngine;

public class GUI_Garage : GUI_TabPage
{
	public GameObject go_anim_comp;
	public Transform btn_back;
	public TextMesh lblNavigationTitle;
	[SpaceAttribute(10)]
	public GameObject go_basic;
	public GameObject go_gui;
	public GameObject go_fullscreen_car;
	public Transform btn_view_car;
	public Transform btn_view_car_back;
	public Transform btn_screenshot;
	[SpaceAttribute(10)]
	public ZZSprite zzCarTier;
	public TextMesh lbl_car_name;
	[Header("Bottom Bar")]
	public GameObject goBottomMenusLeft;
	public GameObject goBottomMenusRight;
	/// <summary>
	/// Indexed by eBottomMenu as int; Update turns a tapped button at index i into menu
	/// (eBottomMenu)i, so the order must follow the enum.
	/// </summary>
	public Transform[] btnBottomMenus;
	public GameObject[] goBottomMenuBadges;
	public GameObject[] goBottomMenuLocks;
	/// <summary>
	/// One prefab per menu, indexed by (int)eBottomMenu; each value passed to SelectBottomMenu,
	/// including buy (6), needs an entry or the index throws.
	/// </summary>
	public GUI_Garage_MenuBase[] bottomMenuPrefabs;
	public GameObject goMenuSelection;
	public GUI_Garage_CarStats pStats;

	/// <summary>
	/// Created lazily in Show from pStats and reused on later shows.
	/// </summary>
	private GUI_Garage_CarStats stats;
	[System.NonSerialized]
	public eBottomMenu selectedBottomMenu;
	private GUI_Garage_MenuBase selectedBottomMenuGUI;
	public GUI_Garage_MenuBase SelectedBottomMenuGUI => selectedBottomMenuGUI;
	public GUI_CarCustomization guiCarCustomization => (selectedBottomMenuGUI as GUI_Garage_CarCustomize)?.guiCarCustomization;
	/// <summary>
	/// Set once any menu other than changecar is chosen and never cleared here; OnClose uses it to
	/// decide whether back from changecar returns to a content menu or closes the garage.
	/// </summary>
	private bool isContentShowed;

	/// <summary>
	/// Static, so it survives across garage instances; Show clears it after the first visit is
	/// handled.
	/// </summary>
	public static bool isFirstVisit = true;
	[HideInInspector]
	public static bool needToShowCustomization;
	/// <summary>
	/// Remembered content menu; SelectBottomMenu never stores changecar, buy or customize here, so
	/// it falls back to this menu after those.
	/// </summary>
	public static eBottomMenu selectedBottomMenuForCar = eBottomMenu.upgrade;
	private bool isFullScreenCar;
	/// <summary>
	/// Passed to SetFreeCam by OnViewCar so leaving full screen while customizing restores this
	/// camera pose.
	/// </summary>
	public static Vector4 LastCustomizationCamPos;
	public static Vector3 LastCustomizationCamRot;

	string url = "https://play.google.com/store/apps/details?id=com.dorlevio.gcz";

	/// <summary>
	/// Values double as indexes into btnBottomMenus and bottomMenuPrefabs.
	/// </summary>
	public enum eBottomMenu
	{
		changecar = 0,
		upgrade = 1,
		socket = 2,
		customize = 3,
		battle = 4,
		stats = 5,
		buy = 6,
	}

	public override IEnumerator Show(params object[] values)
	{
		GUI_2D.Instance.Get<GUI_Inventory2>().ShowTabs();
		GarageCamera.instance.Init();
		GarageCamera.instance.isGarage = true;
		gameObject.SetActive(true);
		if (Garage3D.instance != null)
		{
			Garage3D.instance.Enable3D(true);
			Garage3D.instance.Mute_Sounds(!User.IsSoundEnabled);
		}
		// Back handling goes through OnClose, which steps out of nested states first.
		OnCloseAction = OnClose;
		if (stats == null)
		{
			stats = Instantiate(pStats, transform);
			stats.transform.localPosition = V3.back;
		}
		stats.ShowFullInfo(true);
		stats.Init();
		User.Me.CheckWeaponAndChange();
		// Every lock and badge is hidden first; only the customize lock (index 3) is then turned
		// back on, while the mission level reached in the unlock tier is below the unlock level.
		foreach (var goLock in goBottomMenuLocks)
		{
			if (goLock != null)
				goLock.SetActive(false);
		}
		foreach (var goBadge in goBottomMenuBadges)
		{
			if (goBadge != null)
				goBadge.SetActive(false);
		}
		goBottomMenuLocks[3].SetActive(User.Me.GetActualmissionLevel(GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier) < GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID);
		RefreshVehicleInfos();
		RefreshTitle();

		if (CGame.Instance.MainCamera != null)
		{
			CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>().SetDefaultCamPos(false);
		}
		GUI_2D.Instance.HideBackgrounds(true);

		//garage first visit regardless tutorial
		if (isFirstVisit)
		{
			// Arriving during the armor or fuel upgrade tutorial, or with the car-select popup
			// open, cancels the first-visit change-car menu.
			if (User.Me.ActualTutorialId == MenuTutorial.eID.upgradeArmor
			 || User.Me.ActualTutorialId == MenuTutorial.eID.upgradeFuel
			 || GUI_2D.Instance.Get<GUI_CarSelect_Popup>() != null) //direct after mission
			{
				isFirstVisit = false; // skip our tutorial
			}
		}

		bool hasVehicle = User.Me.Inventory.HasVehicle(User.Me.SelectedVehicle);
		// Initial menu: change car on a first visit, buy when the selected vehicle is not owned,
		// otherwise the remembered content menu.
		if (isFirstVisit) // open change car, at first visit
		{
			SelectBottomMenu(eBottomMenu.changecar);
			isFirstVisit = false;
		}
		else if (!hasVehicle)
		{
			SelectBottomMenu(eBottomMenu.buy);
		}
		else
		{
			SelectBottomMenu(selectedBottomMenuForCar);
		}

		yield return base.Show(values);
		// Input stays off while the tutorial coroutines run and is turned back on at the end, so
		// taps made during these yields are ignored.
		inputEnabled = false;
		
		GUI_2D.Instance.SetSelectionTopBar(GUI_TopBar.eIndex.garage);

		yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.garage);

		MenuTutorial.Show(MenuTutorial.eID.upgradeFuel, 1);
		PluginManager.ads.CacheRewardedVideo();
		// A pending customization request overrides the forge tutorial step.
		if (needToShowCustomization)
		{
			needToShowCustomization = false;
			SelectBottomMenu(eBottomMenu.customize);
		}
		else if (User.Me.SelectedVehicle != 0)
		{
			MenuTutorial.Show(MenuTutorial.eID.forge, 1);
		}

		inputEnabled = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// On destroy, pushes the accumulated parts reward into the inventory.
		User.Me.Inventory.UpdateParts(User.Me.Inventory.GetAllPartsReward(), null, null);
	}

	protected override void Update()
	{
		base.Update();

		if (GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			// The first matching button wins; bottom-menu buttons are only checked when none of
			// the three view buttons matched.
			if (GUI_2D.Instance.tappedObject == btn_view_car)
			{
				// Started on GUI_2D, so the coroutine's lifetime is tied to that object, not to
				// this page.
				GUI_2D.Instance.StartCoroutine(OnViewCar(true));
			}
			else if (GUI_2D.Instance.tappedObject == btn_view_car_back)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
				GUI_2D.Instance.StartCoroutine(OnViewCar(false));
			}
			else if (GUI_2D.Instance.tappedObject == btn_screenshot)
			{
				// Hidden while capturing; OnApplicationPause and OnApplicationFocus show it again
				// when the app returns from the share sheet.
				btn_screenshot.gameObject.SetActive(false);
				TakeScreenshot();
			}
			else // check bottom menu buttons
			{
				for (int i = 0; i < btnBottomMenus.Length; ++i)
				{
					if (GUI_2D.Instance.tappedObject == btnBottomMenus[i])
					{
						SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
						SelectBottomMenu((eBottomMenu)i);
						break;
					}
				}
			}
		}
	}

	public override void OnReactivate()
	{
		base.OnReactivate();

		if (selectedBottomMenuGUI != null)
		{
			selectedBottomMenuGUI.OnReactivate();
		}
		if (Garage3D.instance != null)
		{
			Garage3D.instance.Enable3D(true);
			Garage3D.instance.Mute_Sounds(!User.IsSoundEnabled);
		}

		if (User.Me.SelectedVehicle == 0)
		{
			MenuTutorial.Show(MenuTutorial.eID.forge, 9);
		}

		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.garage);
			GUI_2D.Instance.guiTopBar.CheckTokenNeed();
		}
	}

	public void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
			btn_screenshot.gameObject.SetActive(true);
		}
	}

	public void OnApplicationFocus(bool hasFocus)
	{
		if (hasFocus)
		{
			btn_screenshot.gameObject.SetActive(true);
		}
	}

	public void RefreshBadges()
	{
		// Customize badge shows only when the current vehicle has free placements and
		// customization is unlocked, using the same level test as the lock in Show.
		goBottomMenuBadges[3].SetActive(User.GetAvailablePlacementCount(GarageLogic.Instance.GetVehicle()) > 0 && !(User.Me.GetActualmissionLevel(GameDatas.CUSTOMIZATION_UNLOCKLEVEL.tier) < GameDatas.CUSTOMIZATION_UNLOCKLEVEL.levelID));
	}

	public void RefreshVehicleInfos()
	{
		// this == null uses Unity's overloaded equality, so a call on a destroyed page returns at
		// once.
		if (this == null || gameObject == null)
		{
			return;
		}
		if (selectedBottomMenuGUI != null)
		{
			selectedBottomMenuGUI.Refresh();
		}

		DVehicle vehicle = User.Me.Inventory.GetVehicle(User.Me.SelectedVehicle);
		// With no vehicle, the open menu is still refreshed but the tier icon, name and badges
		// keep their old values.
		if (vehicle == null)
		{
			return;
		}

		TierData tierData = CGame.Instance.storage.GetTierData(vehicle.Data.tier);
		if(tierData != null)
		{
			zzCarTier.Set(tierData.spriteId);
		}
		lbl_car_name.SetText(vehicle.Data.Name(), eFont.Font1);

		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.RefreshBadges();
		}
		RefreshBadges();
	}

	public void RefreshDefaultParameters()
	{
		if (selectedBottomMenuGUI != null)
		{
			selectedBottomMenuGUI.RefreshDefaultParameters();
		}
		if (stats != null)
		{
			stats.RefreshDefaultParameters();
		}
	}

	public void SelectBottomMenu(eBottomMenu menu)
	{
		if (selectedBottomMenuGUI != null)
		{
			// DestroyImmediate removes the old menu at once, before the new prefab is created in
			// the same call.
			DestroyImmediate(selectedBottomMenuGUI.gameObject);
			selectedBottomMenuGUI = null;
		}
		// Reads the previous menu before it is overwritten, so leaving customize restores the tabs
		// and the garage camera flag.
		if (selectedBottomMenu == eBottomMenu.customize)
		{
			CloseCustomization();
		}

		selectedBottomMenu = menu;
		if (selectedBottomMenu != eBottomMenu.changecar && selectedBottomMenu != eBottomMenu.buy && selectedBottomMenu != eBottomMenu.customize)
		{
			selectedBottomMenuForCar = selectedBottomMenu;
		}

		// A one-way latch: any menu other than changecar sets it.
		if (!isContentShowed && menu != eBottomMenu.changecar)
		{
			isContentShowed = true;
		}

		selectedBottomMenuGUI = Instantiate(bottomMenuPrefabs[(int)selectedBottomMenu], transform);
		selectedBottomMenuGUI.transform.localPosition = V3.back;
		selectedBottomMenuGUI.Init();

		// The stats panel is visible only in the buy menu.
		stats.gameObject.SetActive(selectedBottomMenu == eBottomMenu.buy);
		stats.Init();
		if (selectedBottomMenu == eBottomMenu.customize)
		{
			OpenCustomization();
		}

		// Moves the selection marker to the selected button's x; when the menu has no button
		// (index past the array or a null slot), the marker is pushed off screen to x = 10000.
		if ((int)selectedBottomMenu < btnBottomMenus.Length && btnBottomMenus[(int)selectedBottomMenu] != null)
		{
			Vector3 pos = goMenuSelection.transform.position;
			pos.x = btnBottomMenus[(int)selectedBottomMenu].position.x;
			goMenuSelection.transform.position = pos;
		}
		else
		{
			Vector3 pos = goMenuSelection.transform.position;
			pos.x = 10000.0f;
			goMenuSelection.transform.position = pos;
		}

		// Visibility: changecar hides left, right and basic; customize hides left and right; buy
		// hides only right; every other menu shows all three.
		goBottomMenusRight.SetActive(selectedBottomMenu != eBottomMenu.changecar && selectedBottomMenu != eBottomMenu.buy && selectedBottomMenu != eBottomMenu.customize);
		goBottomMenusLeft.SetActive(selectedBottomMenu != eBottomMenu.changecar && selectedBottomMenu != eBottomMenu.customize);
		go_basic.SetActive(selectedBottomMenu != eBottomMenu.changecar);

		RefreshBadges();
		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.CheckTokenNeed();
		}
	}

	private void RefreshTitle()
	{
		lblNavigationTitle.SetText(RC4.Localize("GARAGE_navigation_title"), eFont.Font1);
	}

	private void OpenCustomization()
	{
		// isGarage false marks customization camera mode; OnViewCar reads it to decide whether
		// tabs come back.
		GarageCamera.instance.isGarage = false;
		GUI_2D.Instance.Get<GUI_Inventory2>().HideTabs();
		GUI_2D.Instance.CloseImmediate<GUI_MenuHighlight>();

		MenuTutorial.Show(MenuTutorial.eID.customization);
	}

	public void CloseCustomization()
	{
		GUI_2D.Instance.Get<GUI_Inventory2>().ShowTabs();
		GarageCamera.instance.isGarage = true;
	}

	/// <summary>
	/// b true enters the full-screen car view and b false leaves it, restoring the tabs, the menu,
	/// the stats panel and the matching camera mode.
	/// </summary>
	private IEnumerator OnViewCar(bool b)
	{
		if (b)
		{
			GUI_2D.Instance.Get<GUI_Inventory2>().HideTabs();
		}
		else if (GarageCamera.instance.isGarage)
		{
			GUI_2D.Instance.Get<GUI_Inventory2>().ShowTabs();
		}

		isFullScreenCar = b;
		go_gui.SetActive(!isFullScreenCar);
		go_fullscreen_car.SetActive(isFullScreenCar);

		if (selectedBottomMenuGUI != null)
		{
			selectedBottomMenuGUI.gameObject.SetActive(!b);
		}
		// The stats panel is restored only in the buy menu.
		stats.gameObject.SetActive(!b && selectedBottomMenu == eBottomMenu.buy);

		RefreshTitle();

		if (isFullScreenCar)
		{
			CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>().Set(true, false);
		}
		else if (selectedBottomMenu == eBottomMenu.customize)
		{
			CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>().SetFreeCam(false, LastCustomizationCamPos, LastCustomizationCamRot, false);
		}
		else
		{
			CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>().Set(false, false);
		}
		yield break;
	}
	/// <summary>
	/// Logs the error from a Facebook Graph request result.
	/// </summary>
	public void Result(IGraphResult res)
	{
		Debug.Log("Facebook.Unity.IGraphResult: " + res.Error);
	}
	/// <summary>
	/// Puts a logo on the camera, captures the screen and shares it on Android, then cleans up
	/// after a delay.
	/// </summary>
	public void TakeScreenshot()
	{
		Camera cam = CGame.Instance.MainCamera;

		GameObject logo = Instantiate(Resources.Load<GameObject>("ScreenshotLogo"), cam.transform);
		logo.transform.localPosition = V3.zero;
		logo.transform.localRotation = V4.identity;
		logo.transform.localScale = new Vector3(1.75f, 1.75f, 1);
		// ScreenToWorldPoint at (Screen.width, Screen.height) puts the logo at the top-right
		// screen corner, 2.5 units past the near clip plane.
		logo.transform.position = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, cam.nearClipPlane + 2.5f));

		GarageCamera.instance.Pause();
		string filepath = Util.TakeScreenShot();
		if (filepath != null)
		{
			EtceteraAndroid.shareImageWithNativeShareIntent(filepath, "Guns, Cars, Zombies");
		}

		// After 1.2 s the logo is destroyed, the camera resumes and unused assets are unloaded;
		// the camera stays paused until then.
		Util.CallWithDelay(1.2f, delegate ()
		{
			Destroy(logo);

			GarageCamera.instance.Resume();
			Resources.UnloadUnusedAssets();
		});
	}
	/// <summary>
	/// Skips when the vehicle is already selected unless force is true; purchase success passes
	/// true so the garage rebuilds after buying.
	/// </summary>
	public IEnumerator SelectVehicle(int vhcID, bool force = false)
	{
		if (User.Me.SelectedVehicle == vhcID && !force)
		{
			yield break;
		}

		yield return User.Me.SetSelectedVehicle(vhcID);

		RefreshDefaultParameters();
		RefreshVehicleInfos();

		bool hasVehicle = User.Me.Inventory.HasVehicle(vhcID);
		// An owned vehicle opens the remembered menu, an unowned one the buy menu.
		SelectBottomMenu(hasVehicle ? selectedBottomMenuForCar : eBottomMenu.buy);

		// first car
		if (User.Me.SelectedVehicle == 0)
		{
			MenuTutorial.Show(MenuTutorial.eID.forge, 2);
		}
	}
	/// <summary>
	/// Each back press undoes one layer: full screen, then customize, then change car (only after
	/// content was shown); otherwise the garage closes. While the playAfterCustomization tutorial
	/// is active, the full-screen and customize steps are skipped.
	/// </summary>
	protected IEnumerator OnClose()
	{
		if (inputEnabled)
		{
			bool hasTutorial = User.Me.ActualTutorialId == MenuTutorial.eID.playAfterCustomization;
			if (isFullScreenCar && !hasTutorial)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
				yield return OnViewCar(false);
			}
			else if (selectedBottomMenu == eBottomMenu.customize && !hasTutorial)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
				MenuTutorial.Complete(MenuTutorial.eID.playAfterCustomization);
				// Returns to the remembered menu, using upgrade in place of customize.
				SelectBottomMenu(selectedBottomMenuForCar == eBottomMenu.customize ? eBottomMenu.upgrade : selectedBottomMenuForCar);
			}
			else if (selectedBottomMenu == eBottomMenu.changecar && isContentShowed)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
				bool hasVehicle = User.Me.Inventory.HasVehicle(User.Me.SelectedVehicle);
				SelectBottomMenu(hasVehicle ? selectedBottomMenuForCar : eBottomMenu.buy);
			}
			else
			{
				// Full close: input off, crossfade, close the inventory, then, if no GUI is left,
				// reopen the car-select popup for the last story mode, or the map when there is no
				// main menu.
				inputEnabled = false;

				// sound
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

				// complete tutorial
				MenuTutorial.Complete(MenuTutorial.eID.playAfterCustomization);

				yield return GUI_CrossFader.Show();
				yield return GUI_2D.Instance.CloseIE<GUI_Inventory2>();

				if (GUI_2D.Instance.GetGUICount() == 0)
				{
					if (GUI_CarSelect_Popup.lastStoryGameMode != null)
					{
						yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(GUI_CarSelect_Popup.lastStoryGameMode);
					}
					else if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)
					{
						yield return GUI_2D.Instance.OnMap();
					}
				}

				if(GUI_2D.Instance.guiTopBar != null)
				{
					GUI_2D.Instance.guiTopBar.CheckTokenNeed();
				}
			}
		}
	}
	/// <summary>
	/// Turns off and mutes the 3D garage; Show and OnReactivate turn it back on.
	/// </summary>
	private void OnDisable()
	{
		if (Garage3D.instance != null)
		{
			Garage3D.instance.Enable3D(false);
			Garage3D.instance.Mute_Sounds(true);
		}
	}
}
