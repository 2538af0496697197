/*
 * Drives the pre-start screen of a story level. Show takes a tier and a level id from its values
 * and looks up the GameMode. It then clones recommendation and upgrade components under
 * upgradeParent, wires each upgrade's OnUpgraded to RefreshAfterUpgrade, and calls Refresh.
 * Refresh sorts those components into a positioned list and a hidden list, fills the ammo row and
 * computes needMoreAmmo. Update routes taps on the start, back and ammo buttons to coroutines run
 * on GUI_2D.Instance, OnStart checks needMoreAmmo and story energy before starting the match, and
 * Hide detaches the callbacks set in Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_StartGame_Story : GUI_Base
{
	/// <summary>
	/// Seconds added to the current time to form minStartTime when ammo is needed; at zero the wait
	/// ends as soon as it is set.
	/// </summary>
	public const float START_DELAY = 0f;

	#region HEADER_NAVIGATION
	[Header("Navigation")]
	public Transform btn_back;
	public TextMesh lblNavigation;

	public Transform go_start;

	public Transform btn_start;
	public TextMesh lblEnergy;
	public GameObject goEnergyParticle;
	#endregion

	#region HEADER_MISSIONS
	[Header("Missions")]
	public GUI_MissionDatas guiMissionDatas;
	#endregion

	#region UPGRADES
	[Header("Upgrades")]
	public Transform upgradeParent;
	#endregion

	[Header("Recommendation Component")]
	public GUI_Recommendation_Component pRecommendationComponent;
	GUI_Recommendation_Component vehicleRecommendationComponent;
	GUI_Recommendation_Component weaponRecommendationComponent;

	public TextMesh lbl_recommendation_warning;

	GUI_Upgrade_Component upgrFuel;
	GUI_Upgrade_Component upgrArmor;

	GUI_Upgrade_Component upgrReload;
	GUI_Upgrade_Component upgrDamage;

	[NonSerialized]
	public GUI_Upgrade_Component upgrAmmo;
	public GameObject goAmmo;
	public ZZSprite zzAmmoIcon;
	public TextMesh lblAmmo;
	public TextMesh lblAmmoPrice;
	public GUI_BuyButton btnUpgradeAmmo;
	public GameObject ammoFX;


	GUI_Upgrade_Component.UpgradeLogic_Ammo ammoLogic;

	private DateTime minStartTime = DateTime.MinValue;

	/// <summary>
	/// Tier and level id come from Show's values, and the GameMode is looked up from them; several
	/// methods check _gm for null before using it.
	/// </summary>
	eTier _tier;
	private int _gmId;
	GameMode _gm;

	/// <summary>
	/// Refresh recomputes needMoreAmmo. ammoWarningShowed lets OnStart show the buy-ammo popup once
	/// per Show, needToHandleLevelUp makes the level-up redirect in Refresh run once per instance,
	/// and isStarted blocks a second start while one is under way.
	/// </summary>
	private bool needMoreAmmo;
	private bool ammoWarningShowed;
	private bool needToHandleLevelUp;
	private bool isStarted;

	public GameMode GetGameMode() { return _gm; }

	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		// Input stays off while components are built, so a tap cannot reach Update's handlers
		// before Refresh has run.
		inputEnabled = false;
		OnCloseAction = OnBack;

		// values must hold an eTier at index 0 and an int at index 1; a shorter array or other
		// types throws here.
		_tier = (eTier)values[0];
		_gmId = (int)values[1];
		_gm = MissionSystem.GetLevel(_tier, _gmId);

		MissionSystem.OnResetLastMatchData();

		ammoLogic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.ammo) as GUI_Upgrade_Component.UpgradeLogic_Ammo;

		// Tiers from eTier201 up are named after a vehicle series indexed from zero, so eTier201
		// reads vehicle data 0 and eTier202 data 1; when no data is found the label keeps its
		// previous text. Lower tiers show the story title plus chapter (the tier number) and stage
		// (levelID).
		if (_gm.tier >= eTier.eTier201) {
			VehicleDatas data = VehicleDatas.GetVehicleDatas(_gm.tier - eTier.eTier201);
			if (data != null) {
				lblNavigation.SetText(string.Format("{0} series", data.Name()), eFont.Font1);
			}
		} else {
			lblNavigation.SetText(RC4.Localize("STORY_navigation_title") + " / " + RC4.LocalizeFormatted("LBL_chapter_stage", (int)_gm.tier, _gm.levelID), eFont.Font1);
		}

		goEnergyParticle.SetActive(false);

		// Two clones of the same recommendation prefab, one for the vehicle and one for the
		// weapon, start hidden at the parent's origin until Refresh picks them.
		vehicleRecommendationComponent = Instantiate(pRecommendationComponent, upgradeParent);
		vehicleRecommendationComponent.transform.localPosition = Vector3.zero;
		vehicleRecommendationComponent.gameObject.SetActive(false);

		weaponRecommendationComponent = Instantiate(pRecommendationComponent, upgradeParent);
		weaponRecommendationComponent.transform.localPosition = Vector3.zero;
		weaponRecommendationComponent.gameObject.SetActive(false);

		upgrFuel = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_fuel, upgradeParent);
		upgrArmor = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.car_armor, upgradeParent);

		upgrReload = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_reload, upgradeParent);
		upgrDamage = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.weapon_damage, upgradeParent);

		upgrAmmo = GUI_Upgrade_Component.Instantiate(GUI_Upgrade_Component.eUpgradeType.ammo, upgradeParent);

		// Any upgrade bought through these components reruns the whole Refresh; Hide clears these
		// delegates.
		upgrFuel.OnUpgraded = RefreshAfterUpgrade;
		upgrArmor.OnUpgraded = RefreshAfterUpgrade;

		upgrReload.OnUpgraded = RefreshAfterUpgrade;
		upgrDamage.OnUpgraded = RefreshAfterUpgrade;

		upgrAmmo.OnUpgraded = RefreshAfterUpgrade;

		guiMissionDatas.Init();

		Refresh();

		// Placed after Refresh because needMoreAmmo is computed there; without an ammo need,
		// MinValue makes any current time count as later.
		minStartTime = needMoreAmmo ? DateTime.Now.AddSeconds(START_DELAY) : DateTime.MinValue;
		ammoWarningShowed = false;

		// Video interstitial
		yield return base.Show(values);
		// Turned off again after base.Show, so the interstitial and tutorial calls are made before
		// input is enabled at the end.
		inputEnabled = false;
		if (PluginManager.ads.NeedToShowVideoInterstitial()) {
			PluginManager.ads.ShowVideoInterstitial();
		}

		MenuTutorial.Show(MenuTutorial.eID.welcome, 5, false);

		inputEnabled = true;
	}

	public override void OnReactivate()
	{
		base.OnReactivate();
		if (_gm != null) {
			// The vehicle check runs as a separate coroutine, so the refresh below does not wait
			// for it to finish.
			GUI_2D.Instance.StartCoroutine(User.Me.CheckVehicle(_gm));
		}
		User.Me.CheckWeapon();
		RefreshAfterUpgrade();
	}

	public void Refresh() {
		List<GameObject> recommendationObjects = new List<GameObject>();
		List<GameObject> upgradeObjects = new List<GameObject>();
		if (upgrFuel != null) // =null meaning not ready, and cause tons of exceptions
        {
			// If a vehicle requirement's param differs from the selected vehicle, the vehicle
			// recommendation replaces the fuel and armor components. Otherwise the two upgrades
			// are refreshed and laid out, and the recommendation is hidden.
			MissionRequirement vehicleRec = (_gm.GetMissionRequirements()).Find(r => r.rType == RequirementType.vehicle);

			if (vehicleRec != null && User.Me.SelectedVehicle != vehicleRec.param) {
				// needed for mission
				vehicleRecommendationComponent.Init(VehicleDatas.GetVehicleDatas((int)vehicleRec.param), null);
				recommendationObjects.Add(vehicleRecommendationComponent.gameObject);
				// don't show upgrade components 
				upgradeObjects.Add(upgrFuel.gameObject);
				upgradeObjects.Add(upgrArmor.gameObject);
			} else {
				upgrFuel.Refresh();
				upgrArmor.Refresh();
				upgradeObjects.Add(vehicleRecommendationComponent.gameObject);
				recommendationObjects.Add (upgrFuel.gameObject);
				recommendationObjects.Add (upgrArmor.gameObject);
			}

			// weapon:
			MissionRequirement weaponRec = (_gm.GetMissionRequirements()).Find(r => r.rType == RequirementType.weapon);
			// With SelectedWeapon 0, all three weapon components go to the hidden list and no
			// weapon recommendation is used.
			if (User.Me.SelectedWeapon != 0) {
				// The weapon recommendation needs a requirement, a different selected weapon and
				// found data; if any of these is missing, the damage, reload and ammo upgrades are
				// used instead.
				WeaponDatas currWeaponData = (weaponRec != null) ? WeaponDatas.GetDatas((int)weaponRec.param) : null; 
				if (weaponRec != null && User.Me.SelectedWeapon != (int)weaponRec.param && currWeaponData != null) {
					// needed for mission
					weaponRecommendationComponent.Init(null, currWeaponData);
					recommendationObjects.Add(weaponRecommendationComponent.gameObject);
					// don't show upgrade components
					upgradeObjects.Add(upgrDamage.gameObject);
					upgradeObjects.Add(upgrReload.gameObject);
					upgradeObjects.Add(upgrAmmo.gameObject);
				} else {
					upgrDamage.Refresh();
					upgrReload.Refresh();
					upgrAmmo.Refresh();

					upgradeObjects.Add(weaponRecommendationComponent.gameObject);
					recommendationObjects.Add(upgrDamage.gameObject);
					recommendationObjects.Add(upgrReload.gameObject);
					recommendationObjects.Add(upgrAmmo.gameObject);
				}
			} else {
				upgradeObjects.Add(upgrDamage.gameObject);
				upgradeObjects.Add(upgrReload.gameObject);
				upgradeObjects.Add(upgrAmmo.gameObject);
			}

			// The warning turns on for a mismatched required vehicle or weapon, or when any
			// component reports a recommendation; the weapon test here does not depend on
			// SelectedWeapon being nonzero.
			lbl_recommendation_warning.gameObject.SetActive(
				(vehicleRec != null && User.Me.SelectedVehicle != (int)vehicleRec.param) ||
				(weaponRec != null && User.Me.SelectedWeapon != (int)weaponRec.param) ||
				(upgrFuel.HasRecommendation() || upgrArmor.HasRecommendation() || upgrDamage.HasRecommendation() || upgrReload.HasRecommendation()) ||
				upgrAmmo.HasRecommendation()
			);
		}

	    // Challenge, endurance and turret levels always hide the warning, overriding the test
	    // above; this step runs even when the components are not ready.
	    if (this._gm != null && lbl_recommendation_warning != null){
			if (this._gm.LevelMode == eLevelMode.challenge ||
				this._gm.LevelMode == eLevelMode.endurance ||
				this._gm.LevelMode == eLevelMode.turret){
		        lbl_recommendation_warning.gameObject.SetActive(false);
		    }
	    }

		// Items are centred on the parent at spacing 200 and scaled by the aspect factor. With 3
		// items, x is (-2*100 + i*200), giving -200, 0 and 200 at z -0.5.
		float numberOfObjects = recommendationObjects.Count;
		float spacing = 200.0f;
		for (int i = 0; i < recommendationObjects.Count; i++) {
			recommendationObjects[i].SetActive (true);
			recommendationObjects [i].transform.parent = upgradeParent;
			recommendationObjects [i].transform.localPosition = new Vector3 (((-numberOfObjects + 1f) * (spacing / 2f) + i * spacing) * CGame.GetWidthAspectScale(), 0f, -0.5f);
		}

		for (int i = 0; i < upgradeObjects.Count; i++) {
			upgradeObjects [i].SetActive (false);
		}

		for (int i = 0; i < recommendationObjects.Count; i++) {
			recommendationObjects [i].SetActive (false);
		}

		// goAmmo follows whether the ammo component landed in the positioned list, so it is off
		// when a weapon recommendation or an unselected weapon takes its place.
		if (upgrAmmo != null) {
			goAmmo.SetActive(recommendationObjects.Contains(upgrAmmo.gameObject));
		}

		#region CHECK_AMMO_NEED & FILL_CONTENT
		// Uses the selected weapon's ammo; when its data is null, the whole ammo block is skipped
		// and needMoreAmmo keeps its previous value.
		WeaponDatas wepData = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
		if (wepData != null) {
			zzAmmoIcon.Set(wepData.AmmoData.AmmoIcon);
			lblAmmo.SetText("x" + User.Me.Inventory.GetAmmo(wepData.ammoID), eFont.Font1);
			// The price shown is the value of the first item in the ammo's buy price.
			lblAmmoPrice.SetText(Util.FormatCash(wepData.AmmoData.GetBuyPrice().GetFirstItem().Value, false), eFont.Font1);

			// set ammoUpgrade component
			if (btnUpgradeAmmo != null) {
				GUI_Upgrade_Component.UpgradeProperties ammoProps = ammoLogic.GetProperties();
				// The button is hidden when there are no properties or the upgrade is maxed;
				// otherwise it shows the upgrade value and requirement.
				if (ammoProps != null && !ammoProps.IsMaxed()) {
					btnUpgradeAmmo.Refresh(string.Format("{0}", ammoProps.upgradeValue), ammoProps.upgradeRequirement, false);
					btnUpgradeAmmo.gameObject.SetActive(true);
				} else {
					btnUpgradeAmmo.gameObject.SetActive(false);
				}
			}

			// True only when the weapon has zero ammo and there is either an ammo recommendation
			// or an unfinished shooting mission; it drives ammoFX and OnStart's warning.
			this.needMoreAmmo = User.Me.Inventory.GetAmmo(wepData.ammoID) == 0 && (upgrAmmo.HasRecommendation() || this.HasActiveShootingMission());
			ammoFX.SetActive(this.needMoreAmmo);
		}
		#endregion

		// missions:
		if (guiMissionDatas != null) {
			guiMissionDatas.Refresh();
		}

		// A pending level-up is handled once per instance: the match is cancelled, every GUI
		// including this one is closed, and the map opens if none remain.
		if (MissionSystem.needToHandleLevelUp && !needToHandleLevelUp) {
			needToHandleLevelUp = true;
			MissionSystem.OnMatchCanceled();

			GUI_2D.Instance.CloseAllImmediate();
			if (GUI_2D.Instance.GetGUICount() == 0) {
				GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnMap());
			}
		}

		this.RefreshEnergy();
	}

	/// <summary>
	/// Besides redrawing the screen, refreshes the vehicle in the scene when GameLogic exists.
	/// </summary>
	public void RefreshAfterUpgrade() {
		Refresh();
		if (GameLogic.Instance != null) {
			GameLogic.Instance.RefreshVehicle();
		}
	}

	public void RefreshEnergy() {
		if (_gm != null) {
			// The cost label is "x" plus the formatted energy, coloured by EnergySystem for the
			// tier.
			string storyEnergyCostLbl = "x" + Util.FormatCash(_gm.Energy, false);
			lblEnergy.SetText(EnergySystem.Colorize(storyEnergyCostLbl, _gm.tier), eFont.Font1);
		}
	}

	protected override void Update()
	{
		base.Update();

		// At most one tap target is handled per frame, and none while input is off; each handler
		// runs as a coroutine on GUI_2D.Instance.
		if(GUI_2D.Instance.tappedObject != null && inputEnabled)
		{
			if(GUI_2D.Instance.tappedObject == btn_start)
			{
				GUI_2D.Instance.StartCoroutine( OnStart() );
			}
			else if(GUI_2D.Instance.tappedObject == btn_back)
			{
				GUI_2D.Instance.StartCoroutine( OnBack() );
			}
			else if(GUI_2D.Instance.tappedObject == btnUpgradeAmmo.btn) {
				GUI_2D.Instance.StartCoroutine( OnUpgradeAmmo());
			}
		}
	}

	/// <summary>
	/// Clears the OnUpgraded delegates set in Show, so later upgrades no longer refresh this
	/// screen.
	/// </summary>
	public override IEnumerator Hide() {
		if (upgrFuel != null) {
			upgrFuel.OnUpgraded = null;
		}
		if (upgrArmor != null) {
			upgrArmor.OnUpgraded = null;
		}
		if (upgrReload != null) {
			upgrReload.OnUpgraded = null;
		}
		if (upgrDamage != null) {
			upgrDamage.OnUpgraded = null;
		}
		if (upgrAmmo != null) {
			upgrAmmo.OnUpgraded = null;
		}
		yield return base.Hide();
	}

	public IEnumerator OnStart()
	{
		// Starting is refused while input is off, a start is under way, a level-up is pending or a
		// mission skip is running.
		if(inputEnabled && !isStarted && !MissionSystem.needToHandleLevelUp && !guiMissionDatas.IsSkipInprogress)
		{
			// The first tap with an ammo need only shows the buy-ammo popup and returns with
			// isStarted still false, so the next tap goes on to start.
			if(needMoreAmmo && !ammoWarningShowed) {
				ammoWarningShowed = true;
				yield return GUI_2D.Instance.ShowIE<GUI_InfoPopup>(RC4.Localize("WEAPONS_buy_ammo"), RC4.Localize("WEAPONS_buy_ammo_desc"));
				yield break;
			}
			// Set before the waits below, so taps during the connection and vehicle checks cannot
			// start a second run.
			isStarted = true;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_TimerTicket_Use_01);

			if (GUI_2D.Instance.NeedToCheckConnection()) {
				yield return GUI_2D.Instance.CheckConnection();
			}

			if (_gm != null) {
				yield return User.Me.CheckVehicle(_gm);
			}
			User.Me.CheckWeapon();

			// Enough story energy is required even with unlimited story energy, which only skips
			// the deduction and its animation; a null energy store or _gm leads to the
			// out-of-energy popup.
			if(User.Energy_Story != null && _gm != null && User.Energy_Story.GetEnergies() >= _gm.Energy)
			{
				inputEnabled = false;
				guiMissionDatas.SetInputEnabled(false);
				
				if(!User.Me.HasIAP_UnlimitedStoryEnergy)
				{
					goEnergyParticle.SetActive(true);

					User.Energy_Story.ConsumeEnergy(_gm.Energy);
					this.isStarted = true;

					if(GUI_2D.Instance.guiTopBar != null)
					{
						GUI_2D.Instance.guiTopBar.RefreshEnergy();
						yield return GUI_2D.Instance.guiTopBar.PlayEnergyConsuming(User.Energy_Story.Type);
					}
				}
			}
			else
			{
				// isStarted is reset so the player can try again after the popup.
				yield return GUI_2D.Instance.ShowIE<GUI_OutOfEnergy_Popup>(_gm, User.Energy_Story);
				isStarted = false;
				yield break;
			}
			MenuTutorial.Complete(MenuTutorial.eID.welcome, true);
			// One Play event goes to MissionSystem while its event mode is on, otherwise to
			// QuestSystem.
			if (MissionSystem.eventEnabled) {
				MissionSystem.OnEvent(Mission.eType.Play, 1f, true, false);
			} else {
				QuestSystem.OnEvent(Mission.eType.Play, 1f, true);
			}

			yield return GUI_2D.Instance.StartGame(_gm);
			this.isStarted = true;
		}
	}

	public IEnumerator OnBack()
	{
		if(inputEnabled)
		{
			// Input goes off first, so repeated back taps during the fade are ignored.
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

			MissionSystem.OnMatchCanceled();

			yield return GUI_CrossFader.Show();

			yield return GUI_2D.Instance.CloseIE<GUI_StartGame_Story>();
			// The tier screen for this level's tier reopens only if closing this one left no GUI
			// open.
			if (GUI_2D.Instance.GetGUICount() == 0) {
				yield return GUI_2D.Instance.ShowIE<GUI_Story_Tier>(_gm.tier);
			}
		}
	}

	/// <summary>
	/// Opens the get-more dialog for the ammo item of the ammo logic's weapon, then refreshes
	/// counts, button and upgrades after that call completes; nothing happens while ammoLogic is
	/// null.
	/// </summary>
	private IEnumerator OnUpgradeAmmo() {
		if (this.ammoLogic != null) {
			yield return GUI_2D.Instance.ShowGetMore(new DItem(ammoLogic.GetWeaponDatas().ammoID));
			this.RefreshAfterUpgrade();
		}
		yield break;
	}

	/// <summary>
	/// True at once without an ammo need; otherwise true only after minStartTime.
	/// </summary>
	private bool IsStartButtonEnabled() {
		return (needMoreAmmo) ? DateTime.Now > minStartTime : true;
	}

	/// <summary>
	/// True when any mission not yet finished is a shooting mission; false when there is no
	/// GameMode or no mission list.
	/// </summary>
	private bool HasActiveShootingMission() {
		if (_gm != null && _gm.missions != null) {
			for (int i = 0; i < _gm.missions.Count; i++) {
				if (!_gm.IsMissionFinished(i)) {
					if (_gm.missions [i].IsShootingMission()) {
						return true;
					}
				}
			}
		}

		return false;
		
	}
}
