/*
 * Fills a purchase panel for a bundle whose item is a weapon. Show reads the bundle and a
 * flash-sale flag, sets prices, a live-ops sale percentage and VIP points, then spawns a weapon
 * battle card. It also writes damage, reload, prestige, ability and weapon stats. Update handles
 * buy and close taps while input is enabled and rewrites the countdown label when its whole-second
 * value changes. OnBuy stores the bundle and flag in static fields before the store purchase
 * starts, and OnClose turns input off before closing this instance.
 */
using System.Collections;
using UnityEngine;

public class GUI_SpecialOffer_Weapon : GUI_Base
{
    public GameObject go_anim;

    [Header("Buttons")]
    public Transform btn_buy;
    public Transform btn_close;

    [Header("Values")]
    public GameObject go_offer_ends;
    public TextMesh lbl_title;
    public TextMesh lbl_price;
    public TextMesh lbl_priceOriginal;
    public TextMesh lbl_duration;
    public GameObject go_sale;
    public TextMesh lbl_sale;
    public TextMesh lbl_vip;

    [Header("Battle Card")]
    public GameObject go_battlecard_parent;
    public GUI_BattleCard_Weapon p_slot;
    private GUI_BattleCard_Weapon battlecard;

    [Header("Stats")]
    public TextMesh lbl_stat_damage_value_min_max;
    public TextMesh lbl_stat_reload_value_min_max;
    public TextMesh lbl_stat_prestige_value_min_max;
    public TextMesh lbl_stat_socketslots;
    public GameObject[] go_spec_ability;
    public TextMesh[] lbl_carStat_spec_ability;
    public GameObject[] go_stats;

    private DBundle bundle;
    private bool isFlashSale;

    public override IEnumerator Show(params object[] values)
    {
        // Unity reports a destroyed component as false here, so Show on a destroyed panel returns
        // at once.
        if (!this)
        {
            yield break;
        }

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
        gameObject.SetActive(true);

        OnCloseAction = OnClose;
        inputEnabled = false;

        bundle = (DBundle)values[0];
        // Both casts run before the null check, so values needs a bool at index 1 even when index
        // 0 holds null.
        isFlashSale = (bool)values[1];

        if (bundle == null)
        {
            Debug.LogError("GUI_SpecialOffer_Weapon - bundle = null");
            yield return GUI_2D.Instance.CloseIE<GUI_SpecialOffer_Weapon>();
            yield break;
        }

        var prod = PluginManager.iap.GetIAPProduct(bundle.IAP);

        lbl_price.SetText("-");
        lbl_priceOriginal.SetText("-");

        // Without a store product for bundle.IAP, both price labels keep their dash.
        if (prod != null)
        {
            lbl_price.SetText(prod.formattedPrice);
            lbl_priceOriginal.SetText(Util.GetFormattedPrice((int)bundle.Sale, prod.formattedPrice));
        }

        // Only an active live-ops entry lets a holiday flag count: with just isSale10 set, the
        // result is 10, while a missing or inactive entry leaves 0 whatever flags are set.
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
        // Only the sale label toggles; the original price label stays as it is whether or not a
        // sale applies.
        lbl_sale.gameObject.SetActive(salePercentage > 0);

        lbl_vip.SetText(Util.FormatCash((int)bundle.GetVipPoint(VIPSystem.VIP_POINTS_TIER_1, VIPSystem.VIP_POINTS_TIER_100)));

        // Weapon
        DWeapon weapon = bundle.GetItem(eItemID.weapon) as DWeapon;
        // A bundle without a weapon item leaves the battle card and all stat labels untouched.
        if (weapon != null)
        {
            // spawn battlecard
            battlecard = GUI_BattleCard_Weapon.Spawn(go_battlecard_parent.transform);
            battlecard.Init(weapon);

            // Parameters are built from the weapon alone, with no car and no parts; damage and
            // reload print the current value before a colorized slash and the maximum upgrade
            // value.
            var vehicleParameters = VehicleParameters.GetVehicleParameter(null, weapon, null);

            // Damage, Reload, Prestige
            lbl_stat_damage_value_min_max.SetText(Util.FormatCash((int)vehicleParameters.getDamage())
                + Util.Colorize("/" + Util.FormatCash((int)weapon.Data.GetMaxDamageUpgradeValue()), 5));

            lbl_stat_reload_value_min_max.SetText(Util.FormatCash((int)vehicleParameters.getReload())
                + Util.Colorize("/" + Util.FormatCash((int)weapon.Data.GetMaxCooldownUpgradeValue()), 5));

            // Prestige pairs what is already gained on this weapon with what is still available on
            // it.
            lbl_stat_prestige_value_min_max.SetText(Util.FormatCash(User.GetWeaponPrestigeAlreadyGained(weapon, weapon.Data))
                + Util.Colorize("/" + Util.FormatCash(User.GetWeaponPrestigeStillAvailable(weapon, weapon.Data), true), 5)
                + "");

            lbl_stat_socketslots.SetText(Util.FormatCash(weapon.Data.socketSlotCount));

            // Spec abilities
            foreach (var go in go_spec_ability)
            {
                go.gameObject.SetActive(false);
            }

            // The number of abilities must not exceed the length of go_spec_ability or
            // lbl_carStat_spec_ability; each ability takes the next slot, and leftover labels are
            // blanked below.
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

            // Rows map by index: 0 magazine size, 1 a rate derived from fireRate, 2 angle; none of
            // these fills is clamped, and increase is 0 throughout.
            for (int j = 0; j < go_stats.Length; j++)
            {
                // A weapon without Data gets an empty label and zero fill on every row.
                if (weapon.Data == null)
                {
                    value = increase = 0;
                    lbl_value = string.Empty;
                    fillRate = 0;
                }
                else
                {
                    switch (j)
                    {
                        case 0:
                            value = weapon.Data.magazineSize;
                            increase = 0;
                            lbl_value = string.Format("{0}", Mathf.RoundToInt(value + increase));
                            // A magazineSize of 30 reads "30" and fills 0.3; above 100 the fill
                            // exceeds 1.
                            fillRate = (value + increase) / 100;
                            break;
                        case 1:
                            // A fireRate of 0.1 gives 1 / 0.1 × 60 = 600, shown as "600" and
                            // filling 600 / 750 = 0.8.
                            value = (1f / weapon.Data.fireRate) * 60;
                            increase = 0;
                            lbl_value = string.Format("{0}", ((value + increase).ToString("0.#")));
                            fillRate = (value + increase) / 750;
                            break;
                        case 2:
                            value = weapon.Data.angle;
                            increase = 0;
                            // An angle of 5 reads "5'" and fills 0.5.
                            lbl_value = string.Format("{0}'", ((value + increase).ToString("0.#")));
                            fillRate = (value + increase) / 10;
                            break;
                        // Rows past 2 keep the previous row's label and fill, since these
                        // variables are declared outside the loop.
                        default:
                            break;
                    }
                }

                // Each stat object needs children named lbl_value, go_progressbar,
                // go_progressbar_higher, go_progressbar_lower and go_progressbar_vip; the last
                // three are reset to 0.
                go_stats[j].transform.Find("lbl_value").GetComponent<TextMesh>().SetText(lbl_value);
                go_stats[j].transform.Find("go_progressbar").GetComponent<Progressbar>().SetProgress(fillRate);
                go_stats[j].transform.Find("go_progressbar_higher").GetComponent<Progressbar>().SetProgress(0);
                go_stats[j].transform.Find("go_progressbar_lower").GetComponent<Progressbar>().SetProgress(0);
                go_stats[j].transform.Find("go_progressbar_vip").GetComponent<Progressbar>().SetProgress(0);
            }
        }

        // offer ends?
        if (bundle.IsPermanent())
            go_offer_ends.SetActive(false);
        else
            go_offer_ends.SetActive(true);

        yield return base.Show();
    }

    /// <summary>
    /// Starts at -1, which no non-negative countdown rounds up to, so the first frame always writes
    /// the label.
    /// </summary>
    private int lastTimeLeft = -1;
    private int timeLeft;

    protected override void Update()
    {
        base.Update();

        // Taps count only while inputEnabled is true; each handler coroutine is started on GUI_2D.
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
            // Rounding up means 59.01 seconds left shows as 60, and the label changes only when
            // that whole-second value does.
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

    public override IEnumerator PlayShowAnim()
    {
        yield return GUIAnimation.PlayScale(go_anim, Vector3.zero, new Vector3(1, 1, 1), 5);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayScale(go_anim, new Vector3(1, 1, 1), Vector3.zero, 7);
    }

    /// <summary>
    /// Input stays enabled here; SpecialID and the flash-sale flag reach the static fields after
    /// the loading panel has finished showing and before PurchaseProduct is called.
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
    /// Turning input off before the close finishes makes any later tap or OnCloseAction call return
    /// early.
    /// </summary>
    private IEnumerator OnClose()
    {
        if (!inputEnabled)
        {
            yield break;
        }

        inputEnabled = false;
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);

        yield return GUI_2D.Instance.CloseIE(this);
    }
}
