/*
 * Runs the garage screen that upgrades the selected vehicle's fuel and armor and evolves it to its
 * next level. Awake binds both upgrade logic objects to success callbacks that play button and VFX
 * effects, highlights the upgrade buttons the car-select requirement calls for, and then fills
 * every label through Refresh. Update turns a tapped button into a coroutine started on
 * GUI_2D.Instance. The fuel and armor coroutines each guard against reentry with their own flag,
 * while evolve clears the shared inputEnabled flag until a shortage, a failure callback or the
 * vehicle-update success callback sets it again. Refresh runs again after each upgrade and evolve,
 * so pips, values and button states follow the vehicle.
 */
using UnityEngine;
using System.Collections;

public class GUI_Garage_CarUpgrade : GUI_Garage_MenuBase
{
    public GameObject go_anim_comp;

    [Header("Upgrade Component")]
    public GUI_BuyButton btnUpgradeFuel;
    public GUI_BuyButton btnUpgradeArmor;
    public System.Collections.Generic.List<ZZSprite> fuelSprites;
    public TextMesh fuelValue;
    public TextMesh fuelVipValue;
    public System.Collections.Generic.List<ZZSprite> armorSprites;
    public TextMesh armorValue;
    public TextMesh armorVipValue;
    public Transform buttonHighlightFuel;
    public Transform buttonHighlightArmor;
    public GameObject go_upgradeFuelVFX;
    public GameObject go_upgradeArmorVFX;

    [Header("Evolve")]
    public TextMesh lblLevel1;
    public GUI_BuyButton btnEvolve;
    public GameObject goEvolveLocked;
    public GameObject goEvolveDisabled;
    public GameObject goEvolveDisabledBG;
    public GameObject goEvolveDisabledAnim;
    public Transform btnCloseEvolveDisabled;
    public GameObject goEvolveButtonHighLight;

    [Header("Prestige")]
    public TextMesh lblPrestigeGainFuelUpgrade;
    public TextMesh lblPrestigeGainArmorUpgrade;
    public TextMesh lblPrestigeGainEvolve;

    /// <summary>
    /// Taken from UpgradeLogic.Get in Awake; Refresh and the upgrade coroutines skip their fuel or
    /// armor work when the matching logic is null.
    /// </summary>
    GUI_Upgrade_Component.UpgradeLogic fuelLogic;
    GUI_Upgrade_Component.UpgradeLogic armorLogic;

    /// <summary>
    /// Per-stat reentry guards, set while an upgrade coroutine runs, so taps during its yields
    /// start no second upgrade of the same stat.
    /// </summary>
    bool isUpgrageFuelInProgress = false;
    bool isUpgrageArmorInProgress = false;

    void Awake()
    {
        // The evolve-disabled popup starts hidden; OnEvolve shows it with its animation when
        // evolve is still locked.
        goEvolveDisabled.gameObject.SetActive(false);

        fuelLogic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.car_fuel);
        armorLogic = GUI_Upgrade_Component.UpgradeLogic.Get(GUI_Upgrade_Component.eUpgradeType.car_armor);
        // Assigning with "=" replaces any callback already set on the returned logic object
        // instead of adding to it.
        fuelLogic.OnUpgradeSuccessCallback = OnFuelUpgradeSuccess;
        armorLogic.OnUpgradeSuccessCallback = OnArmorUpgradeSuccess;

        CheckRequirement();

        Refresh();
    }

    void Update()
    {
        // The whole chain needs tappedObject set, so the close button, which is matched against
        // tappedUpObject, is only reached in a frame where tappedObject is also non-null.
        if (GUI_2D.Instance.tappedObject && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btnUpgradeFuel.btn)
            {
                // Coroutines run on GUI_2D.Instance, so they keep going if this menu's object is
                // deactivated mid-upgrade.
                GUI_2D.Instance.StartCoroutine(OnUpgradeFuel());
            }
            else if (GUI_2D.Instance.tappedObject == btnUpgradeArmor.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnUpgradeArmor());
            }
            else if (GUI_2D.Instance.tappedObject == btnEvolve.btn)
            {
                GUI_2D.Instance.StartCoroutine(OnEvolve());
            }
            else if (GUI_2D.Instance.tappedUpObject == btnCloseEvolveDisabled)
            {
                GUI_2D.Instance.StartCoroutine(OnCloseWeaponEvolveDisabled());
            }
        }   
    }

    void OnDisable()
    {
        // Highlights are hidden whenever the menu is disabled; they are shown again only by
        // CheckRequirement, which runs in Awake and after each upgrade.
        HideRequirementWarning();
    }

    public override void OnReactivate()
    {
        // Turning the effects off here lets the next PlayUpgrade call enable them from an inactive
        // state.
        go_upgradeFuelVFX.SetActive(false);
        go_upgradeArmorVFX.SetActive(false);
    }

    public override void Refresh()
	{
        // With no vehicle or vehicle data the method returns early and every label keeps what it
        // showed before.
        DVehicle dvehicle = User.Me.Inventory.GetVehicle(User.Me.SelectedVehicle);
        if (dvehicle == null || dvehicle.Data == null)
        {   
            return;
        }

        int maxLevel = dvehicle.evolveLevel;
		// evolveLevel counts from zero, so it is shown plus one: evolveLevel 2 is displayed as
		// level 3.
		lblLevel1.SetText(RC4.LocalizeFormatted("LBL_level", maxLevel + 1));
        fuelValue.SetText("" + dvehicle.GetVehicleParameterOnLevel(eVehicleParameters.fuel, dvehicle.fuelLevel));
        if (VIPSystem.Instance.FuelBonus > 0)
        {
            // The fuel bonus is cast to int before display, while the armor bonus below is printed
            // as it is.
            fuelVipValue.SetText(string.Format("{0} in PVP mode", Util.Colorize("+" + (int)VIPSystem.Instance.FuelBonus, 7)));
        }
        else
        {
            fuelVipValue.SetText(string.Empty);
        }
        // Five pips, filled below fuelLevel: fuelLevel 3 fills pips 0 to 2 and leaves 3 and 4
        // empty; the list needs at least five entries.
        for (int i = 0; i < 5; ++i)
            fuelSprites[i].Set(i < dvehicle.fuelLevel ? ZZSpriteData.eZZSprite.s_menu_unit_plus_area : ZZSpriteData.eZZSprite.s_menu_unit_plus);

        armorValue.SetText("" + dvehicle.GetVehicleParameterOnLevel(eVehicleParameters.armor, dvehicle.armorLevel));
        if (VIPSystem.Instance.ArmorBonus > 0)
        {
            armorVipValue.SetText(string.Format("{0} in PVP mode", Util.Colorize("+" + VIPSystem.Instance.ArmorBonus, 7)));
        }
        else
        {
            armorVipValue.SetText(string.Empty);
        }
        for (int i = 0; i < 5; ++i)
            armorSprites[i].Set(i < dvehicle.armorLevel ? ZZSpriteData.eZZSprite.s_menu_unit_plus_area : ZZSpriteData.eZZSprite.s_menu_unit_plus);

        // One variable is reused for fuel and then armor; it holds the next upgrade's value and
        // cost.
        GUI_Upgrade_Component.UpgradeProperties prop = null;
        if (fuelLogic != null)
        {
            prop = fuelLogic.GetProperties();
            if (prop != null && !prop.IsMaxed())
            {
                // The button shows the next upgrade value and its cost; it is hidden when
                // properties are missing or the stat is maxed.
                btnUpgradeFuel.Refresh(string.Format("{0}", prop.upgradeValue), prop.upgradeRequirement, false);
                btnUpgradeFuel.gameObject.SetActive(true);
            }
            else
            {
                btnUpgradeFuel.gameObject.SetActive(false);
            }
        }

        if (armorLogic != null)
        {
            prop = armorLogic.GetProperties();
            if (prop != null && !prop.IsMaxed())
            {
                btnUpgradeArmor.Refresh(string.Format("{0}", prop.upgradeValue), prop.upgradeRequirement, false);
                btnUpgradeArmor.gameObject.SetActive(true);
            }
            else
            {
                btnUpgradeArmor.gameObject.SetActive(false);
            }
        }

        // Default evolve state is locked with no highlight; the checks below unlock it or hide the
        // button.
        goEvolveLocked.SetActive(true);
        btnEvolve.gameObject.SetActive(true);
        goEvolveButtonHighLight.SetActive(false);

        if (dvehicle.Data.IsEvolveEnabled(dvehicle.evolveLevel))
        {
            // Evolve unlocks only when both levels reach the last index of their upgrade-value
            // lists for the current evolve level, e.g. six fuel values and six armor values need
            // fuelLevel 5 and armorLevel 5.
            if (dvehicle.armorLevel == (dvehicle.Data.GetArmorUpgradeValues(dvehicle.evolveLevel).Count - 1) && dvehicle.fuelLevel == (dvehicle.Data.GetFuelUpgradeValues(dvehicle.evolveLevel).Count - 1))
            {
                goEvolveLocked.SetActive(false);
                goEvolveButtonHighLight.SetActive(true);
            }
            // The evolve cost is shown on the button even while the locked overlay covers it.
            DReward reward = dvehicle.Data.GetEvolveRequirement(dvehicle.evolveLevel);
            btnEvolve.Refresh(null, reward, false);
        }
        else
        {
            // When evolve is not enabled at this level, the whole evolve button and its lock are
            // hidden.
            goEvolveLocked.SetActive(false);
            btnEvolve.gameObject.SetActive(false);
        }

        // Previews prestige for the next fuel and armor step (current level plus one) and for
        // evolving from the current evolve level.
        lblPrestigeGainFuelUpgrade.SetText("+" + Util.FormatCash(dvehicle.Data.GetFuelUpgradePrestigePoint(dvehicle.evolveLevel, dvehicle.fuelLevel + 1)));
        lblPrestigeGainArmorUpgrade.SetText("+" + Util.FormatCash(dvehicle.Data.GetArmorUpgradePrestigePoint(dvehicle.evolveLevel, dvehicle.armorLevel + 1)));
        lblPrestigeGainEvolve.SetText("+" + Util.FormatCash(dvehicle.Data.GetEvolvePrestigePoint(dvehicle.evolveLevel)));
    }

    // Requirement Value
    void CheckRequirement ()
    {
        // During these tutorial steps no requirement highlight is shown.
        if (User.Me.ActualTutorialId == MenuTutorial.eID.upgradeFuel || User.Me.ActualTutorialId == MenuTutorial.eID.upgradeArmor || User.Me.ActualTutorialId == MenuTutorial.eID.customization || User.Me.ActualTutorialId == MenuTutorial.eID.playAfterCustomization || User.Me.ActualTutorialId == MenuTutorial.eID.forge)
        {
            HideRequirementWarning();
            return;
        }
        
        DVehicle dvehicle = User.Me.Inventory.GetVehicle(User.Me.SelectedVehicle);
        var parts = User.Me.Inventory.GetParts(User.Me.SelectedVehicle);
        VehicleParameters param = VehicleParameters.GetVehicleParameter(dvehicle, null, parts);

        // Any missing vehicle, parts or parameters hides both highlights.
        if (dvehicle == null || parts == null || param == null)
        {
            HideRequirementWarning();
            return;
        }

        // Highlights apply only when the selected vehicle's tier matches the tier stored by
        // GUI_CarSelect_Popup.
        if (dvehicle.Data.tier != GUI_CarSelect_Popup.requirementValueTier)
        {
            HideRequirementWarning();
            return;
        }

        // Fuel
        if (GUI_CarSelect_Popup.requirementValueFuel > param.getFuel() && buttonHighlightFuel != null)
        {
            // Shown when the required fuel exceeds the vehicle's fuel with its parts, e.g. a
            // requirement of 120 against 100.
            buttonHighlightFuel.gameObject.SetActive(true);
            // Reparenting to the button and zeroing localPosition centres the highlight on that
            // button.
            buttonHighlightFuel.parent = btnUpgradeFuel.gameObject.transform;
            buttonHighlightFuel.localPosition = V3.zero;
        }
        else if (buttonHighlightFuel != null)
        {
            buttonHighlightFuel.gameObject.SetActive(false);
        }

        // Armor
        if (GUI_CarSelect_Popup.requirementValueArmor > param.getArmor() && buttonHighlightArmor != null)
        {
            // Same as fuel: armor below the required value shows the highlight on the armor
            // button.
            buttonHighlightArmor.gameObject.SetActive(true);
            buttonHighlightArmor.parent = btnUpgradeArmor.gameObject.transform;
            buttonHighlightArmor.localPosition = V3.zero;
        }
        else if (buttonHighlightArmor != null)
        {
            buttonHighlightArmor.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Both highlights are optional references, so each is null-checked.
    /// </summary>
    void HideRequirementWarning()
    {
        if (buttonHighlightFuel != null)
            buttonHighlightFuel.gameObject.SetActive(false);
        if (buttonHighlightArmor != null)
            buttonHighlightArmor.gameObject.SetActive(false);
    }

	IEnumerator OnUpgradeFuel()
    {
        if (isUpgrageFuelInProgress)
            yield break;
        isUpgrageFuelInProgress = true;
        if (fuelLogic != null)
        {
            // The menu highlight is closed first, and Refresh waits for the Upgrade coroutine to
            // finish so the new level is shown.
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return fuelLogic.Upgrade();
            Refresh();
        }
        // Rechecking after the upgrade hides a highlight once the stat meets the requirement.
        CheckRequirement();
        isUpgrageFuelInProgress = false;
    }

    IEnumerator OnUpgradeArmor()
    {
        if (isUpgrageArmorInProgress)
            yield break;
        isUpgrageArmorInProgress = true;
        if (armorLogic != null)
        {
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            yield return armorLogic.Upgrade();
            Refresh();
        }
        CheckRequirement();
        isUpgrageArmorInProgress = false;
    }

    public void PlayUpgradeFuelVFX()
    {
        // Switching off and then on re-enables the effect object, restarting it even when it is
        // already active.
        go_upgradeFuelVFX.SetActive(false);
        go_upgradeFuelVFX.SetActive(true);
    }

    public void PlayUpgradeArmorVFX()
    {
        go_upgradeArmorVFX.SetActive(false);
        go_upgradeArmorVFX.SetActive(true);
    }

    public IEnumerator OnEvolve()
    {
        // Returns at once while input is disabled, e.g. during an evolve that is still in
        // progress.
        if (!inputEnabled)
            yield break;

        // The locked overlay state set by Refresh picks the branch: locked shows the disabled
        // popup, unlocked tries to buy.
        if (goEvolveLocked.activeSelf)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowPopupAnim(goEvolveDisabled, goEvolveDisabledAnim, goEvolveDisabledBG);
        }
        else
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // Takes User.Me.Vehicle here, while Refresh looks the vehicle up by
            // User.Me.SelectedVehicle.
            DVehicle dvehicle = User.Me.Vehicle;
            if (dvehicle == null)
                yield break;

            // Input stays off from here until a shortage, a missing requirement, a failure
            // callback or OnUpdateVehicleSuccess turns it back on.
            inputEnabled = false;
            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
            DReward req = dvehicle.Data.GetEvolveRequirement(dvehicle.evolveLevel);
            if (req != null)
            {
                if (User.Me.Inventory.HasEnoughResources(req))
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                    yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                    // The Validating popup stays open until a callback closes it; dvehicle.Data
                    // and dvehicle arrive as p[0] and p[1] in OnEvolveSuccess.
                    User.Me.Inventory.ConsumeItem(req, OnEvolveSuccess, OnEvolveFailed, "Evolve " + dvehicle.Data.Name(), dvehicle.Data, dvehicle);
                }
                else
                {
                    SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                    inputEnabled = true;
                    // Input is re-enabled before the shortage warning is shown.
                    yield return GUI_2D.Instance.ShowWarining(req);
                }
            }
            else
                inputEnabled = true;
        }
    }

    IEnumerator OnEvolveSuccess(params object[] p)
    {
        // Arguments follow the order passed to ConsumeItem: vehicle data first, then the vehicle.
        VehicleDatas vd = (VehicleDatas)p[0];
        DVehicle vsd = (DVehicle)p[1];

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        // Stops when the next level would exceed the level count: with 3 evolve levels and
        // evolveLevel 3, nothing changes.
        if (vsd.evolveLevel + 1 > vd.GetEvolveLevels())
            yield break;

        // Evolving resets fuel and armor to 0, so the pips empty and upgrades restart at the new
        // level.
        vsd.evolveLevel++;
        vsd.armorLevel = 0;
        vsd.fuelLevel = 0;

        Refresh();

        // Saves the vehicle as a one-item reward; vd, vsd and the new evolveLevel become p[0],
        // p[1] and p[2] in OnUpdateVehicleSuccess.
        User.Me.Inventory.UpdateVehicle(new DReward(new System.Collections.Generic.Dictionary<DItem, int>() { { vsd, 1 } }), OnUpdateVehicleSuccess, OnUpdateVehicleFailed, vd, vsd, vsd.evolveLevel); 
    }

    void OnFuelUpgradeSuccess()
    {
        // The buy effect coroutine runs on this component, unlike the tap handlers, which run on
        // GUI_2D.
        StartCoroutine(btnUpgradeFuel.PlayBuyFx());
        PlayUpgradeFuelVFX();
    }

    void OnArmorUpgradeSuccess()
    {
        StartCoroutine(btnUpgradeArmor.PlayBuyFx());
        PlayUpgradeArmorVFX();
    }

    public IEnumerator OnUpdateVehicleSuccess(params object[] p)
    {
        VehicleDatas vd = (VehicleDatas)p[0];
        DVehicle vsd = (DVehicle)p[1];
        // level is the new evolveLevel, so level - 1 gives the evolve screen the level before
        // evolving.
        int level = (int)p[2];

        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return GUI_2D.Instance.ShowIE<GUI_Evolve_Car>(vd.vehicleID, level - 1);

		if (vd != null)
			User.AddPrestigePoint(vd.GetEvolvePrestigePoint(vsd.evolveLevel - 1), eRewardType.GarageEvolve);

        inputEnabled = true;
    }

    public void OnUpdateVehicleFailed(string error)
    {
        // Failure re-enables input and closes Validating through GUI_2D, since this method is not
        // a coroutine.
        inputEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    void OnEvolveFailed(string error)
    {
        // Same recovery as a failed vehicle update: input back on and Validating closed.
        inputEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    IEnumerator OnCloseWeaponEvolveDisabled()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
        yield return GUI_2D.Instance.HidePopupAnim(goEvolveDisabled, goEvolveDisabledAnim, goEvolveDisabledBG);
    }
}
