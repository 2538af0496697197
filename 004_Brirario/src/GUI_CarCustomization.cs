/*
 * Drives the garage screen where the user customizes a vehicle's parts. The screen has seven
 * category buttons mapped to part placements, a row of part tiles for the chosen placement, a
 * stats and buy panel for the selected part, and one install timer panel. Update reads each
 * frame's tap from GUI_2D and starts the SelectCategory, buy or speed-up coroutines on
 * GUI_2D.Instance. SelectCategory puts back the last owned part, then InitParts rebuilds the tiles
 * and selects a part, and Refresh redraws the panels from SelectedPart and timerSaveData. Buying
 * consumes the part's Requirement and starts a car_part timer, which gold, a free pass or a
 * rewarded video can shorten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_CarCustomization : MonoBehaviour
{
	#region Public

	// PUBLICS parts
	public static ePartPlacement lastPartPlacement = ePartPlacement.FrontBumper;

	/// <summary>
	/// Tile components built by AddPart for the current placement. InitParts destroys them and
	/// clears the list before each rebuild.
	/// </summary>
	[NonSerialized]
	public List<GUI_CarCustomizationPart> guiCarCustomizationParts = new List<GUI_CarCustomizationPart>();

	[Space(20)]
	public Transform[] menuButtons;
	/// <summary>
	/// Overlays that RefreshCategoryEnabled shows when a placement has at most one part.
	/// </summary>
	public Transform[] menuButtonsDisabled;
	public Transform[] menuLines;
	/// <summary>
	/// Badges that RefreshNotifications turns on when User counts available parts for that
	/// placement.
	/// </summary>
	public Transform[] menuNotifications;
	/// <summary>
	/// Highlight that SelectCategory moves onto the active button. InitCategories stretches its x
	/// scale to one category width.
	/// </summary>
	public Transform buttonSelection;

	private List<GameObject> priceObjects = new List<GameObject>();

	/// <summary>
	/// Icon materials in category order. RefreshTimer picks one by the placement of the part being
	/// timed.
	/// </summary>
	public Material[] menuButtonMaterials;
	public Transform btn_close;

	[Space(20)]
	public GameObject go_parts_parent;
	/// <summary>
	/// Prefab that AddPart instantiates once per shown part, under go_parts_parent.
	/// </summary>
	public GUI_CarCustomizationPart p_guiCarCustomizationPart;

	/// <summary>
	/// InitParts stretches this to 120 units per tile.
	/// </summary>
	public GameObject go_parts_background;

	#region Stats
	[Space(20)]
	public GameObject go_stats;

	public GameObject go_hasPart;
	public GameObject go_noPart;
	public GameObject go_noPartLocked;
	public TextMesh lbl_part_ability;
	public TextMesh lbl_lockedPartWarning;
	[Space(10)]
	public GUI_BuyButton btn_buy_part;
	public TextMesh lbl_install_time;
	public TextMesh lbl_prestige;
	#endregion

	#region Timer
	[Space(20)]
	[Header("Timer")]
	public GameObject go_timer;
	public Transform btn_speedup_gold;
	public Transform btn_speedup_video;
	public Transform btn_speedup_free;
	public TextMesh lbl_timer_time;
	public TextMesh lbl_timer_gold_price;
	public TextMesh lbl_timer_video_time;
	public Progressbar timer_pb;
	public MeshRenderer timer_pb_renderer;
	public MeshRenderer timer_category_icon;
	#endregion

	#endregion

	#region Protected

	#endregion

	#region Private
	// PRIVATES datas
	private Vehicle vehicle;
	/// <summary>
	/// The user's car_part timer, or null when none runs, reloaded by RefreshTimer. Its id holds
	/// the vehicle ID and id2 the part ID, as OnBuyPartSuccess builds it.
	/// </summary>
	private TimerSaveData timerSaveData;

	/// <summary>
	/// Part whose stats and buy panel Refresh shows. Only OnPartSelected sets it.
	/// </summary>
	private Part SelectedPart = null;

	/// <summary>
	/// Last owned part selected for the current placement. CheckLastValidPart mounts it again when
	/// the model shows an unowned preview.
	/// </summary>
	private Part lastValidPartOnCar;
	/// <summary>
	/// Parts collected through AddShowedPart. They are written to PartDatas only when
	/// SetPartsShowed runs, which OnClose does.
	/// </summary>
	private List<Part> showedParts = new List<Part>();

	// PRIVATES preview
	private static float lastCustomizationTime = 0;
	public static int lastPartID = 0;
	/// <summary>
	/// ShowUnlockFX reads this flag, plays the buy effect once, and clears it whenever a part is
	/// selected.
	/// </summary>
	public static bool needToPlayBuyFX = false;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null once the screen is destroyed.
	/// </summary>
	private static GUI_CarCustomization _inst = null;
	private int time;
	private float progress;
	private float partPosY;
	/// <summary>
	/// Starts at -1 so the first Update with a timer always redraws. After that, Update redraws
	/// only when the whole-second countdown changes.
	/// </summary>
	private int lastTime = -1;
	#endregion

	#region Getters / Setters

	public TimerSaveData GetTimerSaveData()
	{
		return timerSaveData;
	}

	public static GUI_CarCustomization Instance
	{
		get { return _inst; }
	}

	#endregion


	private void Awake()
	{
		// Singleton
		_inst = this;
		// Show has no yield before its end, so its whole body runs inside Awake.
		StartCoroutine(Show());
	}

	private void OnDestroy()
	{
		_inst = null;
	}

	private IEnumerator Show()
	{
		// Get vehicle
		vehicle = GarageLogic.Instance.GetVehicle();

		// Init GUI
		InitCategories();
		// Started on GUI_2D.Instance, not on this component, so the coroutine's life is tied to
		// GUI_2D's object rather than this one.
		GUI_2D.Instance.StartCoroutine(SelectCategory(GUI_CarCustomization.lastPartPlacement, GUI_CarCustomization.lastPartID));

		// These redraw the timer panel, badges and disabled overlays here too, because
		// SelectCategory only reaches Refresh when the vehicle has a model.
		RefreshTimer();
		RefreshNotifications();
		RefreshCategoryEnabled();
		
		yield break;
	}
	
	void Update()
	{
		// tappedObject is the Transform that GUI_2D reports as tapped this frame. The else-if
		// chain handles at most one target per frame.
		if(GUI_2D.Instance.tappedObject != null)
		{
			if(GUI_2D.Instance.tappedObject == menuButtons[0])
			{
				// Category taps are ignored while the customization tutorial is the current one.
				if(User.Me.ActualTutorialId != MenuTutorial.eID.customization)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine(SelectCategory(GetPlacementByButton(0)));
				}
			}
			else if(GUI_2D.Instance.tappedObject == menuButtons[1])
			{
				if(User.Me.ActualTutorialId != MenuTutorial.eID.customization)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine(SelectCategory(GetPlacementByButton(1)));
				}
			}
			else if(GUI_2D.Instance.tappedObject == menuButtons[2])
			{
				if(User.Me.ActualTutorialId != MenuTutorial.eID.customization)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine(SelectCategory(GetPlacementByButton(2)));
				}
			}
			else if(GUI_2D.Instance.tappedObject == menuButtons[3])
			{
				if(User.Me.ActualTutorialId != MenuTutorial.eID.customization)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine(SelectCategory(GetPlacementByButton(3)));
				}
			}
			else if(GUI_2D.Instance.tappedObject == menuButtons[4])
			{
				if(User.Me.ActualTutorialId != MenuTutorial.eID.customization)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine(SelectCategory(GetPlacementByButton(4)));
				}
			}
			else if(GUI_2D.Instance.tappedObject == menuButtons[5])
			{
				if(User.Me.ActualTutorialId != MenuTutorial.eID.customization)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine(SelectCategory(GetPlacementByButton(5)));
				}
			}
			else if(GUI_2D.Instance.tappedObject == menuButtons[6])
			{
				if(User.Me.ActualTutorialId != MenuTutorial.eID.customization)
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
					GUI_2D.Instance.StartCoroutine(SelectCategory(GetPlacementByButton(6)));
				}
			}
			else if(GUI_2D.Instance.tappedObject == btn_buy_part.btn)
			{
				// OnBuyPart sends the user to the timer popup instead when a timer is already
				// running.
				GUI_2D.Instance.StartCoroutine(OnBuyPart());
			}
			else if(GUI_2D.Instance.tappedObject == btn_speedup_gold)
				GUI_2D.Instance.StartCoroutine(OnSpeedUpGold());
			else if(GUI_2D.Instance.tappedObject == btn_speedup_free)
				GUI_2D.Instance.StartCoroutine(OnSpeedUpGold());
			else if(GUI_2D.Instance.tappedObject == btn_speedup_video)
				GUI_2D.Instance.StartCoroutine(OnSpeedUpVideo());
		}

		if(timerSaveData != null)
		{
			// Cast to whole seconds, so the lastTime comparison changes once per second.
			time = (int)timerSaveData.GetRechargeCountdown();
			
			if(lastTime != time)
			{
				lastTime = time;
				
				lbl_timer_time.SetText(Util.ToTimeString(time), eFont.Font1); // Xg XXm
				// The elapsed fraction of the timer, clamped to 0..1. It drives both the progress
				// bar and the texture scale of the bar's renderer.
				progress = Mathf.Clamp01(1 - time / timerSaveData.maxTime);
				timer_pb.SetProgress(progress);
				timer_pb_renderer.material.mainTextureScale = new Vector2(progress, 1);
				// Gold price recomputed from remaining and total time with the timer type's
				// multiplier, the same formula OnSpeedUpGold charges.
				lbl_timer_gold_price.SetText(Util.FormatCash(TimerManager.GetEarlyGoldByTime(time, timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type))), eFont.Font1);
			}
		}
	}

	void InitCategories()
	{
		// Half the screen width. Buttons are laid out from -totalWidth to +totalWidth around a
		// centered origin.
		float totalWidth = CGame.GetScreenWidth()/2;
		float posX = 0;
		float totalSpace = CGame.GetScreenWidth();
		// The screen is split evenly: a 1400-unit screen with 7 buttons gives categories 200 wide.
		float categorySize = totalSpace / menuButtons.Length;
		for(int i = 0; i < menuButtons.Length; i++)
		{
			// Set position X
			Vector3 pos = menuButtons[i].transform.position;
			// Center of slot i. With the numbers above, button 0 lands at -700 + 100 = -600 and
			// button 6 at -700 + 100 + 1200 = 600.
			pos.x = -totalWidth + posX + categorySize/2 + i*categorySize;
			menuButtons[i].transform.position = pos;

			// Set size
			Vector2 size = menuButtons[i].GetComponent<BoxCollider2D>().size;
			// The collider is widened to the full slot, so a tap anywhere in the slot hits the
			// button.
			size.x = categorySize;
			menuButtons[i].GetComponent<BoxCollider2D>().size = size;
		}

		// Lines
		for(int i = 0; i < menuLines.Length; i++)
		{
			// Set position X
			Vector3 pos = menuLines[i].transform.position;
			pos.x = -totalWidth + posX + categorySize + i*categorySize;
			menuLines[i].transform.position = pos;
		}

		// Notifications
		for(int i = 0; i < menuNotifications.Length; i++)
		{
			// Hidden here until RefreshNotifications decides for each placement.
			menuNotifications[i].gameObject.SetActive(false);
		}

		Vector3 buttonScale = buttonSelection.transform.localScale;
		buttonScale.x = categorySize;
		buttonSelection.transform.localScale = buttonScale;
	}

	/// <summary>
	/// Rebuilds the tiles for one placement and selects partID, or whatever vehicle.GetPart returns
	/// for it. It then refreshes the panels, moves the garage camera to the placement's dummy and
	/// resizes the background.
	/// </summary>
	public void InitParts(ePartPlacement placement, int partID)
	{
		// Destroy actual parts
		if(this.guiCarCustomizationParts != null)
		{
			for(int i = 0; i < this.guiCarCustomizationParts.Count; i++)
			{
				// Destroy is deferred until the end of the frame. The list is cleared at once, so
				// lookups see only the new tiles.
				Destroy(this.guiCarCustomizationParts[i].gameObject);
			}
		}
		this.guiCarCustomizationParts.Clear();

		// Get parts
		List<Part> parts = vehicle.GetPartsByPlacement(placement);
		List<Part> partsToShow = new List<Part>();
		for(int i = 0; i < parts.Count; i++)
		{
			// Null entries and parts that User.Me reports as disabled are dropped before sorting.
			if(parts[i] != null && User.Me.IsPartEnabled(parts[i]))
				partsToShow.Add(parts[i]);
		}

		// Stock parts go first, and the others follow in ascending GetSortValue. Two stock parts
		// compare equal, and List.Sort is unstable, so their order among themselves is not fixed.
		partsToShow.Sort((Part p1, Part p2) => {
			if(p1.IsStockPart)
			{
				if(p2.IsStockPart)
					return 0;
				return -1;
			}
			else
			{
				if(p2.IsStockPart)
					return 1;
				return p1.GetSortValue().CompareTo(p2.GetSortValue());
			}
		});

		float offsetBetweenPart = 120;
		// Instance part
		if(partsToShow != null)
		{
			int count = 0;
			for(int i = 0; i < partsToShow.Count; i++)
			{
				if(partsToShow[i] != null)
				{
					Vector3 localPos = V3.zero;
					// Centers the row on x = 0 with 120 spacing. For 4 parts the first tile sits
					// at -120*(2-1) - 60 = -180, then -60, 60 and 180. For 1 part it is
					// -120*(0.5-1) - 60 = 0.
					localPos.x = -offsetBetweenPart * (partsToShow.Count / 2f - 1) - offsetBetweenPart * 0.5f + offsetBetweenPart * (count++);
					localPos.z = -0.2f;

					// The tile index passed is i, the position in the sorted list.
					AddPart(i, partsToShow[i], placement, localPos);
				}
			}
		}

		// Select the part given
		Part equippedPart = vehicle.GetPart(partID); // If no part equipped on the placement Get the base part
		lastValidPartOnCar = equippedPart; // Store previous part installed
		// The looked-up part, possibly null, becomes the selection. If it is owned it is also
		// stored as lastValidPartOnCar.
		OnPartSelected(equippedPart);

		GUI_CarCustomizationPart customizationPart = GetPart(partID);
		if(customizationPart != null)
		{
			// Highlights the requested part's tile. No tile exists when that part was filtered out
			// above.
			customizationPart.OnBgr();
		}

		Refresh();

		ShowUnlockFX();

		// Move camera
		GUI_Garage.LastCustomizationCamPos = vehicle.vehicleModel.GetDummy(placement).camPos;
		GUI_Garage.LastCustomizationCamRot = vehicle.vehicleModel.GetDummy(placement).childCamRot;
		CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>().SetFreeCam(false, vehicle.vehicleModel.GetDummy(placement).camPos, vehicle.vehicleModel.GetDummy(placement).childCamRot, false);

		// Resize background
		Vector3 s = go_parts_background.transform.localScale;
		// Width follows the tile count: 5 tiles give 600.
		s.x = offsetBetweenPart * guiCarCustomizationParts.Count;
		go_parts_background.transform.localScale = s;
	}

	/// <summary>
	/// Finds the tile whose part has this PartID. Returns null for an ID with no shown tile.
	/// </summary>
	public GUI_CarCustomizationPart GetPart(int partID)
	{
		foreach(GUI_CarCustomizationPart pgui in guiCarCustomizationParts)
		{
			if(pgui != null && pgui.GetPart() != null && pgui.GetPart().resourceData.PartID == partID)
				return pgui;
		}
		return null;
	}

	/// <summary>
	/// Marks every collected part as seen for this vehicle's ID. OnClose calls it before refreshing
	/// the top bar badges.
	/// </summary>
	public void SetPartsShowed()
	{
		if(showedParts != null && vehicle != null)
		{
			foreach(Part p in showedParts)
			{
				if(p != null)
				{
					PartDatas.SetShowed(vehicle.vehicleID, p.resourceData.PartID);
				}
			}
		}
	}

	public void AddShowedPart(Part p)
	{
		// Contains keeps each part once, so SetPartsShowed writes each ID one time.
		if(!showedParts.Contains(p))
		{
			showedParts.Add(p);
		}
	}

	private void AddPart(int index, Part p, ePartPlacement placement, Vector3 localpos)
	{
		// Scale is reset to one after spawning, so only the parent's scale applies.
		GUI_CarCustomizationPart partCustomization = Instantiate(p_guiCarCustomizationPart, go_parts_parent.transform);
		partCustomization.transform.localPosition = localpos;
		partCustomization.transform.localScale = V3.one;
		partCustomization.Init(index, vehicle, placement, p);
		this.guiCarCustomizationParts.Add(partCustomization);
	}

	/// <summary>
	/// Replaces the vehicle that Show took from GarageLogic. It takes effect at the next
	/// SelectCategory or Refresh.
	/// </summary>
	public void SetVehicle(Vehicle v)
	{
		this.vehicle = v;
	}
	
	/// <summary>
	/// Reloads the timer, then redraws the ownership, stats and buy panels for SelectedPart, the
	/// tile states and selection, the badges, the disabled overlays and the speed-up buttons.
	/// Returns early with no vehicle.
	/// </summary>
	public void Refresh()
	{
		if(vehicle == null)
			return;

		RefreshTimer();

		// With no selection, or a stock part selected, both ownership panels are hidden.
		if(SelectedPart != null && !vehicle.stockParts.Contains(SelectedPart))
		{
			// A part currently installing counts as owned, so the buy panel stays hidden while its
			// timer runs.
			bool hasSelectedPartInTimer = timerSaveData != null && timerSaveData.id == vehicle.vehicleID && timerSaveData.id2 == SelectedPart.resourceData.PartID;
			bool partOwned = SelectedPart.IsOwned(true) || hasSelectedPartInTimer;

			int evolveLevel = vehicle.dVehicle.evolveLevel;
			// An owned part counts as unlocked whatever the vehicle's evolveLevel is.
			bool partUnlocked = SelectedPart.IsUnlocked(evolveLevel) || partOwned;

			go_hasPart.SetActive(partOwned);
			// The buy panel stays hidden while any car_part timer runs, even one for a different
			// part.
			go_noPart.SetActive(!partOwned && timerSaveData == null);
			go_noPartLocked.SetActive(!partUnlocked);
			
			// Shows the Description of the first extra in Parameters, or empty text when
			// Parameters is null.
			lbl_part_ability.SetText(SelectedPart.Parameters != null ? SelectedPart.Parameters.extras.GetFirstItem().Key.Description : string.Empty, eFont.Font1);
			// The level shown is vehicleLevelRequired + 1, so a stored 0 reads as 1.
			lbl_lockedPartWarning.SetText(RC4.LocalizeFormatted("VEHICLE_level_needed", SelectedPart.vehicleLevelRequired+1), eFont.Font1);
			lbl_install_time.SetText(Util.GetFormattedTime3(SelectedPart.UpgradeTime), eFont.Font1);
			lbl_prestige.SetText("+" + Util.FormatCash(SelectedPart.Prestige), eFont.Font1);

			// Buy button
			if(!partOwned) { btn_buy_part.Refresh(string.Empty, SelectedPart.Requirement); }
		}
		else
		{
			go_hasPart.SetActive(false);
			go_noPart.SetActive(false);
		}

		// Stats are hidden when nothing is selected or the selection is a stock part.
		go_stats.SetActive(SelectedPart != null && !SelectedPart.IsStockPart);

		RefreshParts();
		// Only the tile holding SelectedPart is marked selected. None is marked when the part is
		// not in the current row.
		GUI_CarCustomizationPart partGUI = GetCustomizationPart(SelectedPart);
		foreach(GUI_CarCustomizationPart p in guiCarCustomizationParts)
		{
			p.SetSelected(p == partGUI);
		}

		RefreshNotifications();
		RefreshCategoryEnabled();

		if(timerSaveData != null)
		{
			// The free and gold speed-up buttons are never both shown: isFree picks one.
			btn_speedup_free.gameObject.SetActive(timerSaveData.isFree);
			btn_speedup_gold.gameObject.SetActive(!timerSaveData.isFree);
		}
	}

	private void RefreshParts()
	{
		for(int i = 0; i < guiCarCustomizationParts.Count; i++)
		{
			guiCarCustomizationParts[i].Refresh();
		}
	}

	/// <summary>
	/// Switches to a placement. It puts back the last owned part on the previous placement and
	/// stores the placement and partID as statics. Then it moves the highlight, rechecks the
	/// model's parts, refreshes garage info and rebuilds the tiles. It all runs in a single frame.
	/// </summary>
	public IEnumerator SelectCategory(ePartPlacement placement, int partID = 0)
	{
		if(vehicle != null && vehicle.vehicleModel != null)
		{
			// Must run before lastPartPlacement changes, so it checks the placement being left.
			CheckLastValidPart();
			if(lastPartPlacement != placement)
			{
				lastPartPlacement = placement;
			}
			if(lastPartID != partID)
			{
				lastPartID = partID;
			}

			int buttonIdx = GetButtonIdxByPlacement(placement);
			// GetButtonIdxByPlacement never returns a negative value, so the highlight is always
			// active and lands on button 0 for unmapped placements.
			buttonSelection.gameObject.SetActive(buttonIdx >= 0);
			buttonSelection.transform.localPosition = menuButtons[buttonIdx].transform.localPosition;

			vehicle.vehicleModel.CheckOwnedParts();
			vehicle.vehicleModel.CheckStockParts(false);

			if(GUI_2D.Instance.Get<GUI_Garage>() != null)
			{
				GUI_2D.Instance.Get<GUI_Garage>().RefreshDefaultParameters();
				GUI_2D.Instance.Get<GUI_Garage>().RefreshVehicleInfos();
			}

			if(partID == 0 || vehicle.GetPart(partID) == null) // If no part equipped on the placement Get the base part
			{
				// Falls back to the part mounted on the model at this placement, or to 0 when
				// there is none.
				Part p = vehicle.vehicleModel.GetAddedPartAtPlacement(placement);
				InitParts(placement, p != null ? p.resourceData.PartID : 0);
			}
			else
			{
				InitParts(placement, partID);
			}
		}
		yield break;
	}

	#region Customization Parts
	/// <summary>
	/// Matches by Part reference, unlike GetPart, which matches by PartID. Returns null when no
	/// tile holds p.
	/// </summary>
	private GUI_CarCustomizationPart GetCustomizationPart(Part p)
	{
		foreach(GUI_CarCustomizationPart pgui in guiCarCustomizationParts)
		{
			if(pgui.GetPart() == p)
				return pgui;
		}
		return null;
	}
	#endregion Customization Parts

	#region Button Parts
	/// <summary>
	/// Sets SelectedPart, and an owned part also becomes lastValidPartOnCar so an unowned preview
	/// can be undone. It does not redraw the panels itself.
	/// </summary>
	public void OnPartSelected(Part part)
	{
		this.SelectedPart = part;

		if(part != null && part.IsOwned(true))
		{
			lastValidPartOnCar = part;
		}

		ShowUnlockFX();

		// Shows customization tutorial step 2. OnBuyPartSuccess shows step 3.
		MenuTutorial.Show(MenuTutorial.eID.customization, 2);
	}

	/// <summary>
	/// Plays the vehicle's buy effect at most once per set of needToPlayBuyFX. With no selection
	/// the flag stays set for a later call.
	/// </summary>
	public void ShowUnlockFX()
	{
		if(SelectedPart != null)
		{
			// Play unlock fx
			if(needToPlayBuyFX && vehicle != null)
			{
				vehicle.PlayPartBuyFx(SelectedPart);
			}
			needToPlayBuyFX = false;
		}
	}

	/// <summary>
	/// If the model shows an unowned part on lastPartPlacement, this mounts lastValidPartOnCar
	/// again, provided it is for the same placement. lastPartPlacement must still name the
	/// placement being left.
	/// </summary>
	private void CheckLastValidPart()
	{
		if(vehicle != null && vehicle.vehicleModel != null)
		{
			Part partOnCar = vehicle.vehicleModel.GetAddedPartAtPlacement(lastPartPlacement);
			if(partOnCar != null && lastValidPartOnCar != null && (partOnCar.resourceData.PartPlacement == lastValidPartOnCar.resourceData.PartPlacement) && !partOnCar.IsOwned(true))
			{
				vehicle.vehicleModel.SetUpPart(lastValidPartOnCar);
			}
		}
	}
	#endregion Button Parts

	#region Category
	/// <summary>
	/// Gets the placement by button.
	/// </summary>
	/// <returns>The placement by button.</returns>
	/// <param name="buttonIdx">Button index.</param>
	private ePartPlacement GetPlacementByButton(int buttonIdx)
	{
		// Indices outside 0..6 default to BackBumper.
		ePartPlacement p = ePartPlacement.BackBumper;
		switch(buttonIdx)
		{
		case 0: p = ePartPlacement.FrontBumper; break;
		case 1: p = ePartPlacement.BackBumper; break;
		case 2: p = ePartPlacement.Roof; break;
		case 3: p = ePartPlacement.Side; break;
		case 4: p = ePartPlacement.Window; break;
		case 5: p = ePartPlacement.Wheel; break;
		case 6: p = ePartPlacement.Paint; break;
		}
		return p;
	}

	/// <summary>
	/// The inverse of GetPlacementByButton for the seven placements. Any other placement maps to 0.
	/// </summary>
	private int GetButtonIdxByPlacement(ePartPlacement placement)
	{
		switch(placement)
		{
		case ePartPlacement.FrontBumper: return 0;
		case ePartPlacement.BackBumper: return 1;
		case ePartPlacement.Roof: return 2;
		case ePartPlacement.Side: return 3;
		case ePartPlacement.Window: return 4;
		case ePartPlacement.Wheel: return 5;
		case ePartPlacement.Paint: return 6;
		}
		return 0;
	}

	private void RefreshNotifications()
	{
		for(int i = 0; i < menuNotifications.Length; i++)
		{
			menuNotifications[i].gameObject.SetActive(User.GetAvailablePartCountByPlacement(vehicle, GetPlacementByButton(i)) != 0);
		}
	}

	private void RefreshCategoryEnabled()
	{
		for(int i = 0; i < menuButtonsDisabled.Length; i++)
		{
			// Button i is shown as disabled when its placement has one part or none.
			menuButtonsDisabled[i].gameObject.SetActive(vehicle.GetPartsByPlacement(GetPlacementByButton(i)).Count <= 1);
		}
	}
	#endregion Category

	#region Timer

	/// <summary>
	/// Reloads the user's car_part timer. If one exists, the panel shows the part's category icon,
	/// the remaining time and the video speed-up minutes; otherwise the panel is hidden.
	/// </summary>
	public void RefreshTimer()
	{
		if(vehicle != null)
		{
			timerSaveData = User.Me.GetTimerSaveData(eTimerType.car_part);

			if(timerSaveData != null)
			{
				go_timer.SetActive(true);

				// Timer icon
				Part p = vehicle.GetPart((int)timerSaveData.id2);
				if(p != null)
				{
					switch(p.resourceData.PartPlacement)
					{
						case ePartPlacement.FrontBumper: timer_category_icon.material = menuButtonMaterials[0]; break;
						case ePartPlacement.BackBumper: timer_category_icon.material = menuButtonMaterials[1]; break;
						case ePartPlacement.Roof: timer_category_icon.material = menuButtonMaterials[2]; break;
						case ePartPlacement.Side: timer_category_icon.material = menuButtonMaterials[3]; break;
						case ePartPlacement.Window: timer_category_icon.material = menuButtonMaterials[4]; break;
						case ePartPlacement.Wheel: timer_category_icon.material = menuButtonMaterials[5]; break;
						case ePartPlacement.Paint: timer_category_icon.material = menuButtonMaterials[6]; break;
					}
				}
				
				lbl_timer_time.SetText(Util.GetFormattedTime3((int)timerSaveData.GetRechargeCountdown()), eFont.Font1);
				// Video speed-up time is in seconds, divided by 60 and truncated: 900 gives 15 and
				// 90 gives 1.
				lbl_timer_video_time.SetText(string.Format(Localization.Localize("TIMER_video_title_2"), (int)(GameDatas.GetVideoSpeedUpTime(timerSaveData.type) / 60)), eFont.Font1);

			}
			else
			{
				go_timer.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Marks the running timer free and switches to the free button, so OnSpeedUpGold then charges
	/// 0. Needs timerSaveData to be non-null.
	/// </summary>
	public void SetFreeTimer()
	{
		timerSaveData.isFree = true;
		btn_speedup_free.gameObject.SetActive(timerSaveData.isFree);
		btn_speedup_gold.gameObject.SetActive(!timerSaveData.isFree);
	}
	#endregion Timer

	#region Close
	/// <summary>
	/// Order matters here. It puts back the last owned part and saves the seen parts, then
	/// refreshes the badges. Last, it rechecks the model's parts and resets the camera.
	/// </summary>
	public void OnClose()
	{
		// Check last valid part
		CheckLastValidPart();

		// Set part showed
		SetPartsShowed();

		// Update badges
		if(GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.RefreshBadges();
		}

		if(vehicle != null && vehicle.vehicleModel != null)
		{
			vehicle.vehicleModel.CheckOwnedParts();
			vehicle.vehicleModel.CheckStockParts(false);
			if(CGame.Instance.MainCamera != null)
				CGame.Instance.MainCamera.transform.parent.gameObject.GetComponent<GarageCamera>().SetDefaultCamPos(false);
		}
	}
	#endregion Close

	#region Buy parts

	/// <summary>
	/// When no timer runs, it closes any highlight menu and buys the selected part if its
	/// requirements are met, or shows a warning if not. With a timer running, the tap opens
	/// GUI_TimerInProgress instead.
	/// </summary>
	public IEnumerator OnBuyPart()
	{
		if(timerSaveData == null)
		{
			yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>(); // Close menu highlight if open

			// If requirements are met, the Validating screen is shown and the Requirement
			// consumed, and the result arrives through OnBuyPartSuccess or OnBuyPartFailed.
			// Otherwise a warning shows the Requirement.
			if(SelectedPart != null)
			{
				// Check requirements fulfilment
				if(SelectedPart.IsProgressCompleted())
				{
					// Buy part
					if(SelectedPart == null)
					{
						yield break;
					}

					// Play fx
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

					// Show validating screen
					yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

					// Prepare push
					User.Me.Inventory.ConsumeItem(SelectedPart.Requirement, OnBuyPartSuccess, OnBuyPartFailed, "Buy part: " + SelectedPart.resourceData.PartID);
				}
				else
				{
					SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

					yield return GUI_2D.Instance.ShowWarining(SelectedPart.Requirement);
				}
			}
		}
		else
		{
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_TimerInProgress>(timerSaveData));
		}
	}
	
	/// <summary>
	/// Closes Validating, plays the button effect and starts a car_part timer for the part. Then it
	/// reselects the part, refreshes when timers are on, shows tutorial step 3, counts achievements
	/// and sends analytics.
	/// </summary>
	private IEnumerator OnBuyPartSuccess(params object[] p)
	{
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		// Show buy fx!
		if(btn_buy_part != null)
		{
			yield return btn_buy_part.PlayBuyFx();
		}

		// The timer ends UpgradeTime seconds after the current server time, stored in ticks: an
		// UpgradeTime of 600 ends ten minutes after now. id holds VehicleID and id2 PartID, which
		// Refresh and RefreshTimer read back.
		TimerSaveData tsd = new TimerSaveData(eTimerType.car_part, SelectedPart.resourceData.VehicleID, SelectedPart.resourceData.PartID, SelectedPart.UpgradeTime, ServerCommunication.Instance.GetServerTime().AddSeconds(SelectedPart.UpgradeTime).Ticks);
		User.Me.AddTimer(tsd, true);

		OnPartSelected(SelectedPart);

		if(GameDatas.USE_TIMER_FOR_VEHICLE_PARTS)
			Refresh();

		MenuTutorial.Show(MenuTutorial.eID.customization, 3);
		AchievementSystem.IncreaseValue(eAchievement.BuyCustomParts_Level1, 1);
		AchievementSystem.IncreaseValue(eAchievement.BuyCustomParts_Level2, 1);
		AchievementSystem.IncreaseValue(eAchievement.BuyCustomParts_Level3, 1);

		Dictionary<string, object> a_data = new Dictionary<string, object>();
		a_data.Add("VehicleID", User.Me.SelectedVehicle.ToString());
		a_data.Add("Tier", ((int)User.LastSelectedTier).ToString());
		a_data.Add("UserLevel", User.LastSelectedLevelId.ToString());
		a_data.Add("PartType", SelectedPart.resourceData.PartID.ToString());
		
		PluginManager.analytics.TrackEvent(eEvent.BuyPart, a_data);
	}

	/// <summary>
	/// Only closes the Validating screen, leaving selection and panels as they were.
	/// </summary>
	private void OnBuyPartFailed(string message)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}
	#endregion

	#region Speed up

	/// <summary>
	/// Prices the remaining time. A price of zero completes directly. Otherwise it consumes gold if
	/// the user has enough, or opens GUI_NotEnoughPopup with the shortfall and this method as its
	/// action.
	/// </summary>
	private IEnumerator OnSpeedUpGold()
	{
		if(timerSaveData != null)
		{
			// A free timer costs 0, which skips the gold consumption below.
			int goldPrice = (timerSaveData.isFree == true) ? 0 : TimerManager.GetEarlyGoldByTime((float)timerSaveData.GetRechargeCountdown(), timerSaveData.maxTime, GameDatas.GetSpeedUpMultiplier(timerSaveData.type));
			if(goldPrice == 0)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
				
				// goldPrice travels as p[0], so analytics records 0 for a free speed-up.
				yield return OnSpeedUpSuccess(goldPrice);
			}
			else if(User.Me.Inventory.Get(eItemID.gold) >= goldPrice)
			{
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);

				// Show validating screen
				yield return GUI_2D.Instance.ShowIE<GUI_Validating>();

				// Prepare push
				User.Me.Inventory.ConsumeItem(new DReward( new Dictionary<DItem, int>() {{new DItem(eItemID.gold, 0), goldPrice }} ), OnSpeedUpSuccess, OnSpeedUpFailed, "Speed up car customization", goldPrice);
			}
			else
			{	
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

				// Pas assez de gold
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_NotEnoughPopup>(OnSpeedUpGold, new DItem(eItemID.gold), goldPrice - User.Me.Inventory.Get(eItemID.gold)));
			}
		}

		yield return 0;
	}

	/// <summary>
	/// Expects p[0] to be a boxed int price. Closes Validating, refreshes the inventory, shortens
	/// the timer by its full maxTime, then records analytics and achievements.
	/// </summary>
	private IEnumerator OnSpeedUpSuccess(params object[] p)
	{
		int goldPrice = (int)p[0];

		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

		// Take money
		User.Me.Inventory.OnParamChanged();

		// Speed up timer
		User.Me.SpeedUpTimer(timerSaveData, (int)timerSaveData.maxTime);

		// Analytics Report Event
		Dictionary<string, object> a_data = new Dictionary<string, object>();
		a_data.Add("Type", timerSaveData.type.ToString());
		a_data.Add("Tier", ((int)User.LastSelectedTier).ToString());
		a_data.Add("UserLevel", User.LastSelectedLevelId.ToString());
		
		PluginManager.analytics.TrackEvent(eEvent.TimerFinish, a_data);

		a_data = new Dictionary<string, object>();
		a_data.Add("Placement", "PartTimerFinish");
		a_data.Add("LevelID", User.LastSelectedLevelId);
		a_data.Add("Tier", User.LastSelectedTier);
		a_data.Add("Gold", goldPrice);
		
		PluginManager.analytics.TrackEvent(eEvent.SpendGold, a_data);
		
		AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level1, 1);
		AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level2, 1);
		AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level3, 1);
	}

	private void OnSpeedUpFailed(string message)
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
	}

	/// <summary>
	/// If a rewarded video is cached, it registers OnTimerVideoEnded as CGame.LastVideoAction and
	/// shows the video. Analytics and achievements are counted when the video starts; otherwise a
	/// video warning is shown.
	/// </summary>
	private IEnumerator OnSpeedUpVideo()
	{	
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		if(PluginManager.ads.HasCachedRewardedVideo())
		{
			CGame.lastVideoAdLocation = "SpeedUpCustomization";
			CGame.LastVideoAction = OnTimerVideoEnded;
			PluginManager.ads.ShowRewardedVideo();

			Dictionary<string, object> a_data = new Dictionary<string, object>();
			a_data.Add("Placement", "CarCustomizationTimer");
			a_data.Add("LevelID", User.LastSelectedLevelId);
			a_data.Add("Tier", (int)User.LastSelectedTier);
			
			PluginManager.analytics.TrackEvent(eEvent.RewardedVideo, a_data);
			
			AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level1, 1);
			AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level2, 1);
			AchievementSystem.IncreaseValue(eAchievement.UseTimerCards_Level3, 1);
		}
		else
		{
			yield return GUI_2D.Instance.ShowVideoWarning();
		}
	}

	/// <summary>
	/// Grants VIP points and shortens the timer by the type's video speed-up seconds, not by the
	/// whole remainder as gold does.
	/// </summary>
	private IEnumerator OnTimerVideoEnded()
	{
		User.AddVipPoint((int)VIPSystem.VIP_POINTS_REWARDED_VIDEO, eRewardType.VideoReward);

		if(timerSaveData != null)
		{
			User.Me.SpeedUpTimer(timerSaveData, (int)GameDatas.GetVideoSpeedUpTime(timerSaveData.type));
		}

		GUI_2D.Instance.RefreshStartGame();

		yield return 0;
	}

	#endregion
}
