/*
 * Fills a purchase panel for a bundle whose item is a vehicle. Show takes the bundle and a
 * flash-sale flag, prices it from the IAP product and picks a live-ops sale percentage. It then
 * spawns a battle card and writes fuel, armor, prestige, ability and performance stats. Update
 * polls taps on the buy and close buttons while input is enabled, and rewrites the countdown label
 * when its whole-second value changes. OnBuy stores the bundle in static fields before requesting
 * the store purchase, and OnClose turns input off before closing so only the first close request
 * proceeds.
 */
using System.Collections;
using UnityEngine;

public class GUI_SpecialOffer_Vehicle : GUI_Base
{
    public GameObject go_anim;

    [Header("Buttons")]
    public Transform btn_buy;
    public Transform btn_close;

    [Header("Values")]
    public GameObject go_offer_ends;
    public TextMesh lbl_price;
    public TextMesh lbl_priceOriginal;
    public TextMesh lbl_duration;
    public TextMesh lbl_sale;
    public TextMesh lbl_vip;
    [Header("Reward slots")]
    public GUI_ItemDisplaySlot[] reward_slots;

    [Header("Battle Card")]
    public GameObject go_battlecard_parent;
    private GUI_BattleCard_Vehicle battlecard;

    [Header("Stats")]
    public TextMesh lbl_carStat_fuel_value_min_max;
    public TextMesh lbl_carStat_armor_value_min_max;
    public TextMesh lbl_carStat_prestige_value_min_max;
    public TextMesh lbl_carStat_socketslots;
    public GameObject[] go_spec_ability;
    public TextMesh[] lbl_carStat_spec_ability;
    public GameObject[] go_stats;

    private DBundle bundle;
    private bool isFlashSale;

    public override IEnumerator Show(params object[] values)
    {
        // Unity's overloaded bool check is false once this component has been destroyed, so a Show
        // started on a destroyed panel stops before touching any field.
        if (!this)
        {
            yield break;
        }

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);

        OnCloseAction = OnClose;
        // Input stays off while the panel is being filled; Update, OnBuy and OnClose all ignore
        // taps until something sets inputEnabled true again.
        inputEnabled = false;

        // values must hold the DBundle at index 0 and a bool at index 1; a null bundle logs an
        // error and closes the panel instead of filling it.
        bundle = (DBundle)values[0];

        if (bundle == null)
        {
            Debug.LogError("GUI_SpecialOffer_Vehicle - bundle = null");
            yield return GUI_2D.Instance.CloseIE<GUI_SpecialOffer_Vehicle>();
            yield break;
        }

        var prod = PluginManager.iap.GetIAPProduct(bundle.IAP);
        isFlashSale = (bool)values[1];

        // The dash stays as the price whenever the store returns no product for bundle.IAP.
        lbl_price.SetText("-");
        lbl_priceOriginal.SetText("-");

        if (prod != null)
        {
            lbl_price.SetText(prod.formattedPrice);
            lbl_priceOriginal.SetText(Util.GetFormattedPrice((int)bundle.Sale, prod.formattedPrice));
        }

        // A holiday flag applies only when the bundle's live-ops entry is active at server time,
        // and the highest set flag wins: with isSale50 off and both isSale30 and isSale20 on, the
        // result is 30.
        var salePercentage = 0;
        var liveOpsData = LiveOpsDatas.Get(LiveOpsDatas.eType.bundle, bundle.SpecialID);
        if (liveOpsData != null && LiveOpsDatas.IsActiveNow(liveOpsData, ServerCommunication.Instance.GetServerTime()))
        {
            if (GameDatas.holidayContentsEnabled.isSale50)
                salePercentage = 50;
            else if (GameDatas.holidayContentsEnabled.isSale40)
                salePercentage = 40;
            else if (GameDatas.holidayContentsEnabled.isSale30)
                salePercentage = 30;
            else if (GameDatas.holidayContentsEnabled.isSale20)
                salePercentage = 20;
            else if (GameDatas.holidayContentsEnabled.isSale10)
                salePercentage = 10;
        }

        if (salePercentage > 0)
        {
            lbl_sale.SetText(string.Format("{0}% sale off", salePercentage));
        }
        // A positive sale shows the sale label and hides the original price; at 0 the original
        // price shows and the sale label is hidden.
        lbl_sale.gameObject.SetActive(salePercentage > 0);
        lbl_priceOriginal.gameObject.SetActive(salePercentage <= 0);

        lbl_vip.SetText(Util.FormatCash((int)bundle.GetVipPoint(VIPSystem.VIP_POINTS_TIER_1, VIPSystem.VIP_POINTS_TIER_100)));

        // Car
        DVehicle car = bundle.GetItem(eItemID.vehicle) as DVehicle;
        // A bundle without a vehicle item skips the battle card and every stat label, leaving them
        // as they were.
        if (car != null)
        {
            // Get weapons
            var parts = bundle.GetParts(car.VehicleID);

            // Spawn battlecard
            battlecard = GUI_BattleCard_Vehicle.Spawn(go_battlecard_parent.transform);
            battlecard.Init(car, parts);
            battlecard.SetMaskEnabled(false);

            // Stats are computed from the car together with the bundle's parts for it; fuel and
            // armor each print the current value, then a colorized slash and the maximum upgrade
            // value.
            var vehicleParameters = VehicleParameters.GetVehicleParameter(car, null, parts);

            // Fuel, Armor, Prestige
            lbl_carStat_fuel_value_min_max.SetText(Util.FormatCash((int)vehicleParameters.getFuel())
                + Util.Colorize("/" + Util.FormatCash((int)car.Data.GetMaxFuelUpgradeValue()), 5));

            lbl_carStat_armor_value_min_max.SetText(Util.FormatCash((int)vehicleParameters.getArmor())
                + Util.Colorize("/" + Util.FormatCash((int)car.Data.GetMaxArmorUpgradeValue()), 5));

            // Prestige pairs what the user has already gained on this car with the car's total.
            lbl_carStat_prestige_value_min_max.SetText(Util.FormatCash(User.GetVehiclePrestigeAlreadyGained(car, car.Data))
                + Util.Colorize("/" + Util.FormatCash(User.GetVehiclePrestigeTotal(car.Data), true), 5)
                + "");

            lbl_carStat_socketslots.SetText(Util.FormatCash(car.Data.socketSlotCount));

            // Spec abilities
            foreach (var go in go_spec_ability)
            {
                go.SetActive(false);
            }

            // All ability slots were hidden first, then one is shown per ability in order; the
            // number of abilities must not exceed the length of go_spec_ability or
            // lbl_carStat_spec_ability, and labels left over are blanked below.
            var i = 0;
            if (vehicleParameters != null)
            {
                if (vehicleParameters.abilities != null)
                {
                    foreach (var d in vehicleParameters.abilities.Items.Keys)
                    {
                        go_spec_ability[i].SetActive(true);
                        lbl_carStat_spec_ability[i].SetText(d.Description);
                        i++;
                    }
                }
            }

            for (var j = i; j < lbl_carStat_spec_ability.Length; j++)
            {
                lbl_carStat_spec_ability[j].SetText(string.Empty);
            }

            // Stats
            var lbl_value = string.Empty;
            var value = 0f;
            var increase = 0f;
            var fillRate = 0f;

            // Each go_stats index maps to a fixed stat: 0 handling, 1 speed, 2 cash bonus, 3 score
            // bonus, 4 hit resist, 5 rage fill, 6 rage duration, 7 combo time; increase is set to
            // 0 in every case, so each bar shows the base value alone.
            for (var j = 0; j < go_stats.Length; j++)
            {
                switch (j)
                {
                    // Handling 80 gives "80%" and a fill of 0.8; anything above 100 clamps the bar
                    // to full.
                    case 0:
                        value = vehicleParameters.getDisplayHandling();
                        increase = 0;
                        lbl_value = string.Format("{0}%", Mathf.RoundToInt(value + increase));
                        fillRate = Mathf.Clamp01((value + increase) / 100);
                        break;
                    case 1:
                        value = vehicleParameters.GetSpeedInMPH();
                        increase = 0;
                        lbl_value = string.Format("{0}", ((value + increase).ToString("0.#")));
                        // Speed maps onto a 50 to 180 span without clamping: 115 gives (115 - 50)
                        // / 130 = 0.5, and a speed under 50 yields a negative fill.
                        fillRate = (value + increase - 50) / 130;
                        break;
                    case 2:
                        value = vehicleParameters.GetCashBonus();
                        increase = 0;
                        lbl_value = string.Format("+{0}%", ((value + increase).ToString("0.#")));
                        // A bonus of 75 reads "+75%" and fills 0.5; the bar is full at 150.
                        fillRate = Mathf.Clamp01((value + increase) / 150);
                        break;
                    case 3:
                        value = vehicleParameters.GetScoreBonus();
                        increase = 0;
                        lbl_value = string.Format("+{0}%", ((value + increase).ToString("0.#")));
                        fillRate = Mathf.Clamp01((value + increase) / 150);
                        break;
                    case 4:
                        value = vehicleParameters.GetHitResist();
                        increase = 0;
                        // The label is clamped to 0–100 as well as the bar, so a resist of 120
                        // reads "100%".
                        lbl_value = string.Format("{0}%", Mathf.Clamp(value + increase, 0f, 100f).ToString("0.#"));
                        fillRate = Mathf.Clamp01((value + increase) / 100f);
                        break;
                    case 5:
                        value = vehicleParameters.GetRageFillBonus();
                        increase = 0;
                        lbl_value = string.Format("+{0}%", ((value + increase).ToString("0.#")));
                        fillRate = Mathf.Clamp01((value + increase) / 100);
                        break;
                    case 6:
                        value = vehicleParameters.GetRageDuration();
                        increase = 0;
                        lbl_value = string.Format("{0}s", ((value + increase).ToString("0.#")));
                        // Rage duration fills against 12 seconds, unclamped: 6 gives "6s" and 0.5.
                        fillRate = (value + increase) / 12;
                        break;
                    case 7:
                        // Two is added before display: a combo time of 1.5 reads "3.5s" and fills
                        // 3.5 / 5 = 0.7.
                        value = vehicleParameters.GetComboTime() + 2;
                        increase = 0;
                        lbl_value = string.Format("{0}s", ((value + increase).ToString("0.#")));
                        fillRate = (value + increase) / 5f;
                        break;
                    // Indexes past 7 change nothing, so such a row repeats the previous row's
                    // label and fill, because these variables live outside the loop.
                    default:
                        break;
                }

                // Each stat object needs children named lbl_value, go_progressbar,
                // go_progressbar_higher, go_progressbar_lower and go_progressbar_vip; the last
                // three bars are reset to 0 as no comparison is shown here.
                go_stats[j].transform.Find("lbl_value").GetComponent<TextMesh>().SetText(lbl_value);
                go_stats[j].transform.Find("go_progressbar").GetComponent<Progressbar>().SetProgress(fillRate);
                go_stats[j].transform.Find("go_progressbar_higher").GetComponent<Progressbar>().SetProgress(0);
                go_stats[j].transform.Find("go_progressbar_lower").GetComponent<Progressbar>().SetProgress(0);
                go_stats[j].transform.Find("go_progressbar_vip").GetComponent<Progressbar>().SetProgress(0);
            }
        }

        // offer ends?
        go_offer_ends.SetActive(!bundle.IsPermanent());

        yield return base.Show();
    }

    /// <summary>
    /// Starts at -1, a value no non-negative countdown rounds up to, so the first frame writes the
    /// label.
    /// </summary>
    private int lastTimeLeft = -1;
    private int timeLeft;

    protected override void Update()
    {
        base.Update();

        // Buy and close are checked independently against the tapped transform, and each coroutine
        // runs on GUI_2D rather than on this panel.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_buy)
            {
                GUI_2D.Instance.StartCoroutine(OnBuy());
            }

            if (GUI_2D.Instance.tappedObject == btn_close)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
        }

        if (bundle != null)
        {
            // Rounding up means 3599.2 seconds left shows as 3600, and the label is rewritten only
            // when that whole-second value changes, not every frame.
            timeLeft = Mathf.CeilToInt((float)bundle.GetRechargeCountdown());
            if (timeLeft != lastTimeLeft)
            {
                lbl_duration.SetText(Util.ToTimeString(timeLeft));
                lastTimeLeft = timeLeft;
            }
        }
    }

    public override void PrepareShowAnim()
    {
        GUIAnimation.PrepareAnimation(go_anim);
    }

    /// <summary>
    /// Scales go_anim up from zero on show, and PlayHideAnim scales it back to zero.
    /// </summary>
    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayScale(go_anim, Vector3.zero, new Vector3(1, 1, 1), 5);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayScale(go_anim, new Vector3(1, 1, 1), Vector3.zero, 7);
    }

    /// <summary>
    /// OnBuy leaves input enabled; it records the bundle's SpecialID and the flash-sale flag in
    /// static fields, waits for the purchase-loading panel to finish showing, then asks the IAP
    /// plugin to buy bundle.IAP.
    /// </summary>
    IEnumerator OnBuy()
    {
        if (!inputEnabled)
        {
            yield break;
        }
        CGame.LastBundleID = bundle.SpecialID;

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

        yield return GUI_2D.Instance.ShowIE<GUI_PurchaseLoading>();

        IAPManager.LastIAPName = bundle.SpecialID.ToString();
        IAPManager.isFlashSale = isFlashSale;

        PluginManager.iap.PurchaseProduct(bundle.IAP);
    }

    /// <summary>
    /// The guard plus the immediate inputEnabled = false make a second tap, or a second call
    /// through OnCloseAction, return without closing again.
    /// </summary>
    private IEnumerator OnClose()
    {
        if (!inputEnabled)
        {
            yield break;
        }

        inputEnabled = false;
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

        yield return GUI_2D.Instance.CloseIE<GUI_SpecialOffer_Vehicle>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
