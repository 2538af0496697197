/*
 * Drives a weapon purchase panel for the user's selected weapon. Refresh sets which panels show
 * (locked, gift-only, IAP-only, limited-time, hot sale), fills one buy button with the weapon's
 * requirement and a second with a gold price derived from it, and caches that gold price. Update
 * checks each frame which object was tapped and starts the matching purchase or hot-sale coroutine
 * on GUI_2D. Both purchase paths share buyEnabled, which is cleared before ConsumeItem and set
 * back only by the failure callbacks. The success callbacks add a weapon timer, send analytics and
 * re-select the weapon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game;
using VehicleManaging = Brirario.Game.VehicleManaging;

public class GUI_Weapons_BuyGun : GUI_Weapons_MenuBase
{
    public GameObject go_anim_comp;
    public GameObject go_availableCar;
    public GameObject go_lockedCar;

    [Space(10)]
    public GameObject goBuy;
    public GUI_BuyButton btn_buy;

	public GameObject goBuyGold;
    public GUI_BuyButton btn_buy_gold;
	
    public GameObject goOnlyGift;
    public GameObject goOnlyIAP;
    public TextMesh lbl_unlockInfo;
    
    [HeaderAttribute("Prestige")]
    public TextMesh lblPrestigeGainBuy;
    public TextMesh lblPrestigeGainBuyGold;

    [HeaderAttribute("Limited")]
    public GameObject goOnlyLimited;
    public TextMesh lblOnlyLimited;

    [HeaderAttribute("Hot Sale")]
    public GameObject go_hotSale;
    public Transform btn_hotSale;
    public TextMesh lbl_hotSaleTimeLimit;
    public GameObject go_hotSaleWeapon;
    public MeshRenderer msh_hotSaleWeapon;
	

	public GUI_Weapons_GunStats pStats;

	private GUI_Weapons_GunStats stats;
	
	/// <summary>
	/// Derived in Refresh from the selected weapon's requirement; OnBuyGold reads it as is, so
	/// Refresh must run before the gold button is used.
	/// </summary>
	private DReward goldPrice;

    /// <summary>
    /// Blocks a second purchase while one is being validated. Both buy coroutines clear it before
    /// calling ConsumeItem, and only OnBuyFailed and OnBuyGoldFailed set it back to true.
    /// </summary>
    private bool buyEnabled = true;

    // Use this for initialization
    void Awake()
    {
        // Refresh does not use stats, so it can run before the stats panel is created below.
        Refresh();

		// Creates a copy of the pStats prefab as a child of this panel, set to show full info.
		stats = (GUI_Weapons_GunStats)Instantiate(pStats, transform);
		stats.ShowFullInfo(true);
		stats.transform.localPosition = V3.back;
    }

    // Update is called once per frame
    void Update()
    {
        // Only one button is handled per frame, and nothing happens while inputEnabled is false.
        // Coroutines run on GUI_2D rather than on this component, because a Unity coroutine stops
        // when the object that hosts it is deactivated.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_buy.btn)
            {
                // Let user know pressed.
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                GUI_2D.Instance.StartCoroutine(OnBuy());
            }
            else if (GUI_2D.Instance.tappedObject == btn_buy_gold.btn)
            {
                // Let user know pressed.
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                GUI_2D.Instance.StartCoroutine(OnBuyGold());
            }
            else if (GUI_2D.Instance.tappedObject == btn_hotSale)
            {
                GUI_2D.Instance.StartCoroutine(OnHotSale());
            }
        }
    }

    void OnDisable()
    {
    }

    public override void OnReactivate()
    {
    }

	public override void Refresh()
	{
		// First get selected player model data.
        DWeapon selectedWeapon = User.Me.Weapon;
        // On missing data it returns before touching any visuals, so the panel keeps whatever
        // state it last showed.
        if (selectedWeapon == null || selectedWeapon.Data == null)
            return;

        bool has_weapon = User.Me.Inventory.HasWeapon(selectedWeapon.Data.partID);
        bool is_unlocked = User.Me.IsWeaponUnlocked(selectedWeapon.Data);
		// Show / Hide buy button accordingly with the flags.
        go_availableCar.SetActive(!has_weapon);
        // The locked marker shows only for a weapon that is not owned and not unlocked. Gift-only
        // and IAP-only weapons are left out here because they show their own markers below.
        go_lockedCar.SetActive(!has_weapon && !is_unlocked && !selectedWeapon.Data.isOnlyGift && !selectedWeapon.Data.isOnlyIAP);

        // Set the buy information.
        btn_buy.Refresh(string.Empty, selectedWeapon.Data.Requirement, false);
        goldPrice = GameDatas.GetGolrPrice(selectedWeapon.Data.Requirement);
        btn_buy_gold.Refresh(string.Empty, goldPrice, false);

        // requiredTier is cast to int so the chapter shows as a number.
        lbl_unlockInfo.SetText(string.Format("Available after Chapter-{0} Stage-{1}", (int)selectedWeapon.Data.requiredTier, selectedWeapon.Data.requiredLevelId), eFont.Font1, true, true);

        goOnlyLimited.SetActive(false);
        var vsData = LiveOpsDatas.Get(LiveOpsDatas.eType.weapon, selectedWeapon.Data.partID);
        // The limited-time notice applies only to weapons that can be bought normally and that
        // have a LiveOps entry active at server time.
        if (!selectedWeapon.Data.isOnlyIAP && !selectedWeapon.Data.isOnlyGift && vsData != null && LiveOpsDatas.IsActiveNow(vsData,ServerCommunication.Instance.GetServerTime()))
        {
            // The "today" check compares the end date's year, month and day with the local clock.
            if (vsData.EndDate.Year == System.DateTime.Now.Year && vsData.EndDate.Month == System.DateTime.Now.Month && 
                vsData.EndDate.Day == System.DateTime.Now.Day)
            {
                lblOnlyLimited.SetText(string.Format("This weapon is available to buy only for today."), eFont.Font1, true, true);
            }
            else
            {
                // For example, an end date 3.5 days ahead gives TotalDays 3.5, and the int cast
                // shows "3 more days". A zero or negative span falls through to the "only for
                // today" text.
                System.TimeSpan timer = (vsData.EndDate - System.DateTime.Now);
                if (timer.TotalDays > 0)
                {
                    lblOnlyLimited.SetText(string.Format("This weapon is available to buy only for {0} more days.", (int)timer.TotalDays), eFont.Font1, true, true);
                }
                else
                {
                    lblOnlyLimited.SetText(string.Format("This weapon is available to buy only for today."), eFont.Font1, true, true);
                }
            }

            goOnlyLimited.SetActive(true);
        }

        goOnlyGift.SetActive(selectedWeapon.Data.isOnlyGift);
        goOnlyIAP.SetActive(selectedWeapon.Data.isOnlyIAP);
        // These two lines read activeSelf from the SetActive calls just above, so those calls must
        // come first. Both buy buttons appear or hide together.
        goBuy.SetActive(!goOnlyGift.activeSelf && !goOnlyIAP.activeSelf && !go_lockedCar.activeSelf);
        goBuyGold.SetActive(!goOnlyGift.activeSelf && !goOnlyIAP.activeSelf && !go_lockedCar.activeSelf);

        // Both buy options show the same prestige gain.
        lblPrestigeGainBuy.SetText("+" + Util.FormatCash(selectedWeapon.Data.prestigePoint), eFont.Font1, true, true);
        lblPrestigeGainBuyGold.SetText("+" + Util.FormatCash(selectedWeapon.Data.prestigePoint), eFont.Font1, true, true);

        RefreshHotSale();
	}

    public IEnumerator OnBuy()
    {
        if (!buyEnabled)
            yield break;

        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

        // The weapon is looked up again from User.Me.SelectedWeapon at tap time instead of reusing
        // what Refresh showed.
        WeaponDatas choosenWeapon = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
        if (choosenWeapon != null)
        {
            if (User.Me.Inventory.HasEnoughResources(choosenWeapon.Requirement))
            {
                buyEnabled = false;
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                // The weapon is passed as the last argument, and the success callback reads it
                // back as p[0], cast to WeaponDatas.
                User.Me.Inventory.ConsumeItem(choosenWeapon.Requirement, OnBuySuccess,
					OnBuyFailed, "Buy weapon: " + choosenWeapon.partID.ToString(), choosenWeapon);
            }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // If resources are short, only a warning is shown and buyEnabled stays true, so
                // the user can tap again.
                yield return GUI_2D.Instance.ShowWarining(choosenWeapon.Requirement);
            }
        }
    }

	private System.Collections.IEnumerator OnBuySuccess(params object[] p)
	{
        // Closes the validating screen and plays the buy effect, then registers the weapon timer,
        // sends analytics and re-selects the weapon. buyEnabled is not reset here.
        var choosenWeapon = (WeaponDatas)p[0];
		yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
		yield return btn_buy.PlayBuyFx();

        // The timer ends choosenWeapon.timer seconds after the current server time, stored as
        // ticks. For example, a timer of 3600 ends one hour after the purchase.
        var tsd = new TimerSaveData(eTimerType.weapon, choosenWeapon.partID, 0, choosenWeapon.timer, ServerCommunication.Instance.GetServerTime().AddSeconds(choosenWeapon.timer).Ticks, true, 0);
        User.Me.AddTimer(tsd);
        var Data = new Dictionary<string, object>
        {
            { "VehicleID", choosenWeapon.partID.ToString() },
            { "Tier", ((int)User.LastSelectedTier).ToString() },
            { "UserLevel", User.LastSelectedLevelId.ToString() },
            { "Early", "false" }
        };
        PluginManager.analytics.TrackEvent(eEvent.BuyNewWeapon, Data);

        GUI_2D.Instance.Get<GUI_Weapons>().SelectWeapon(choosenWeapon.partID, true);
    }

    private void OnBuyFailed(string error)
    {
        buyEnabled = true;
        // The failure callback is not a coroutine, so closing the validating screen is started as
        // one on GUI_2D.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    public IEnumerator OnBuyGold()
    {
        if (!buyEnabled)
            yield break;

        // A gold price whose first item is zero or less makes the gold button do nothing, with no
        // sound or warning.
        if (goldPrice.GetFirstItem().Value <= 0)
            yield break;

        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

        WeaponDatas choosenWeapon = WeaponDatas.GetDatas(User.Me.SelectedWeapon);
        // This is the gold price cached by the last Refresh; it is not worked out again here.
        var requirement = goldPrice;
        if (choosenWeapon != null)
        {
            if (User.Me.Inventory.HasEnoughResources(requirement))
            {
                buyEnabled = false;
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Buy_01);
                yield return GUI_2D.Instance.ShowIE<GUI_Validating>();
                User.Me.Inventory.ConsumeItem(requirement, OnBuyGoldSuccess,
                    OnBuyGoldFailed, "Buy weapon: " + choosenWeapon.partID.ToString(), choosenWeapon);
            }
            else
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                yield return GUI_2D.Instance.ShowWarining(requirement);
            }
        }

    }

    private System.Collections.IEnumerator OnBuyGoldSuccess(params object[] p)
    {
        var choosenWeapon = (WeaponDatas)p[0];
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();
        yield return btn_buy.PlayBuyFx();

        var tsd = new TimerSaveData(eTimerType.weapon, choosenWeapon.partID, 0, choosenWeapon.timer, ServerCommunication.Instance.GetServerTime().AddSeconds(choosenWeapon.timer).Ticks, true, 0);
        User.Me.AddTimer(tsd);
        // The same event as the normal purchase is sent, but with "Early" set to "true" to mark a
        // purchase made with gold.
        var Data = new Dictionary<string, object>
        {
            { "VehicleID", choosenWeapon.partID.ToString() },
            { "Tier", ((int)User.LastSelectedTier).ToString() },
            { "UserLevel", User.LastSelectedLevelId.ToString() },
            { "Early", "true" }
        };
        PluginManager.analytics.TrackEvent(eEvent.BuyNewWeapon, Data);

        GUI_2D.Instance.Get<GUI_Weapons>().SelectWeapon(choosenWeapon.partID, true);
    }

    private void OnBuyGoldFailed(string error)
    {
        buyEnabled = true;
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }

    private IEnumerator OnHotSale()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
        // Showing the current hot sale is left to HotSaleManager.
        yield return HotSaleManager.Instance.ShowCurrentHotSale();
    }

    private void RefreshHotSale()
    {
        bool vehicleInHotSale = false;
        DBundle hotSaleBundle = null;
        DItem hotSaleVehicle = null;
        // A hot sale counts only if the manager has a timer marked successful whose bundle holds a
        // vehicle item matching the user's selected vehicle.
        TimerSaveData timerSaveData = HotSaleManager.Instance.TimerSaveData;
        if (timerSaveData != null && timerSaveData.isSuccessful)
        {
            hotSaleBundle = BundleDatas.GetBundleData(timerSaveData.id);
            if (hotSaleBundle != null && (hotSaleVehicle = hotSaleBundle.GetItem(eItemID.vehicle)) != null)
                vehicleInHotSale = hotSaleVehicle.SpecialID == User.Me.SelectedVehicle;
            else
                vehicleInHotSale = false;
        }

        if (vehicleInHotSale && hotSaleVehicle != null)
        {
            GUI_2D.Instance.StartCoroutine(VehicleManaging.VehicleImageLoader.Load(hotSaleVehicle.SpecialID, hotSaleBundle.GetParts(hotSaleVehicle.SpecialID), 400, VehicleManaging.VehicleImageLoader.eVehicleSource.Bundle, OnVehicleImageLoaded, VehicleManaging.VehicleImageLoader.eCacheMode.OnlyDisk));
            // The flag is cleared on purpose, so the panel stays hidden (or is hidden below) until
            // OnVehicleImageLoaded turns it on once the image is ready.
            vehicleInHotSale = false;
        }

        // SetActive is called only when the state really changes.
        if (vehicleInHotSale != go_hotSale.activeSelf)
            go_hotSale.SetActive(vehicleInHotSale);
    }

    void OnVehicleImageLoaded (Sprite sp)
    {
        if (!go_hotSale.activeSelf)
            go_hotSale.SetActive(true);

        // Reading material gives this renderer its own material copy in Unity. Its shader is
        // swapped before the sprite's texture is applied.
        msh_hotSaleWeapon.material.shader = Shader.Find("DorleVio/GUI/cgTransparentAlphablended");
        msh_hotSaleWeapon.material.mainTexture = sp.GetTextureRGB();
    }
}
