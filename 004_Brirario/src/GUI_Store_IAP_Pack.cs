/*
 * Drives one purchasable pack in the store. Set fills its child labels from the IAP record and the
 * store product info, Update watches for a tap, and OnIAP starts the purchase. Set must run before
 * taps or SetFree have any effect, because it caches the transform and game object they use. A
 * holiday multiplier adds a bonus line and moves the VIP block down from the position recorded in
 * Awake.
 */
using System.Collections;
using UnityEngine;

public class GUI_Store_IAP_Pack : MonoBehaviour
{
    /// <summary>
    /// Chosen per instance. The store pages look up IAP data by this value.
    /// </summary>
    public eIAP type;

    /// <summary>
    /// Null until Set runs, and SetFree dereferences it.
    /// </summary>
    private GameObject go;

    /// <summary>
    /// Stays null until Set, which keeps Update from reacting to taps too early.
    /// </summary>
    private Transform btn;
    private TextMesh lblTitle;
    private TextMesh lblValueCash;
    private TextMesh lblValueGold;
    private TextMesh lblBonus;
    private TextMesh lblPrice;

    private GameObject activeBadge;
    private TextMesh lblDuration;

    public GameObject goVIP;
    public TextMesh lblVipPoint;

    public GameObject goMul;
    public TextMesh lblMul;
    public TextMesh lblMulPrice;

    public GameObject goValueBadge;
    public TextMesh lblValueBadge;

    private DIAP iap;

    // Hack layout while holiday
    private Vector3 originalVIPPosition;

    private void Awake()
    {
        // Recorded once, so the holiday shift in Set starts from this base and does not add up
        // over repeated calls.
        originalVIPPosition = goVIP.transform.localPosition;
    }

    public void Set(DIAP iap, bool isActive, DIAP baseIap)
    {
        this.iap = iap;

        btn = transform;
        go = gameObject;

        IAPProduct iapInfo = PluginManager.iap.GetIAPProduct(iap.IapID);
        IAPProduct baseIapInfo = PluginManager.iap.GetIAPProduct(baseIap.IapID);

        Transform t;
        // Labels are found by child name. A pack that lacks a child skips that part.
        if ((t = go.transform.Find("lbl_title")) != null)
        {
            t.GetComponent<TextMesh>().SetText(IAPDatasExtensions.Name(iap));
        }

        if ((t = go.transform.Find("lbl_bonus")) != null)
        {
            t.GetComponent<TextMesh>().SetText(string.Empty);
        }

        if ((t = go.transform.Find("lbl_pricedrop")) != null)
        {
            t.GetComponent<TextMesh>().SetText(string.Format(Localization.Localize("IAP_bundle_bonus"), string.Empty));
        }

        if ((t = go.transform.Find("lbl_value_cash")) != null)
        {
            int value = iap.Reward.GetFirstItem().Value;
            t.GetComponent<TextMesh>().SetText(value > 0 ? "x" + Util.FormatCash(value) : string.Empty);

            // For example, a reward of 1000 with mul 20 shows +200 and +20% if GetRewardByMul(20)
            // yields 1200.
            int mul = GameDatas.GetHolidayContentIAPMul(iap.IapID);
            int activeValue = iap.GetRewardByMul(mul).GetFirstItem().Value;

            if (lblMulPrice != null)
            {
                lblMulPrice.SetText(string.Format("+{0}", Util.FormatCash(activeValue - value)));
            }

            if (lblMul != null)
            {
                lblMul.SetText(string.Format("+{0}%", Util.FormatCash(mul)));
            }
        }
        if ((t = go.transform.Find("lbl_value_gold")) != null)
        {
            int value = iap.Reward.GetFirstItem().Value;
            t.GetComponent<TextMesh>().SetText(value > 0 ? "x" + Util.FormatCash(value) : string.Empty);

            int mul = GameDatas.GetHolidayContentIAPMul(iap.IapID);
            int activeValue = iap.GetRewardByMul(mul).GetFirstItem().Value;

            if (lblMulPrice != null)
            {
                lblMulPrice.SetText(string.Format("+{0}", Util.FormatCash(activeValue - value)));
            }

            if (lblMul != null)
            {
                lblMul.SetText(string.Format("+{0}%", Util.FormatCash(mul)));
            }
        }

        if ((t = go.transform.Find("lbl_price")) != null)
        {
            // Shows "-" when the store has no product info for this IAP.
            t.GetComponent<TextMesh>().SetText(iapInfo != null ? iapInfo.formattedPrice : "-");

            if (goValueBadge != null)
            {
                // The badge compares this pack's price and reward with the base pack's, so it
                // needs both store prices.
                if (iapInfo != null && baseIapInfo != null)
                {

                    float extractPrice = Util.GetPrice(iapInfo.formattedPrice);
                    float basePrice = Util.GetPrice(baseIapInfo.formattedPrice);
                    float extractRewardValue = iap.Reward.GetFirstItem().Value;
                    float baseRewardValue = baseIap.Reward.GetFirstItem().Value;

                    if (extractPrice > 0 && basePrice > 0 && extractRewardValue > 0 && baseRewardValue > 0)
                    {
                        float extract = extractPrice / basePrice;
                        float reward = extractRewardValue / baseRewardValue;

                        // The ratio gain in percent is rounded and then cut down to a multiple of
                        // 5. For example, base 0.99 for 1000 and this pack 4.99 for 6000 give 6 /
                        // 5.04 ≈ 1.19, so 19 becomes 15.
                        int percent = extract == 0 ? 0 : (Mathf.RoundToInt((reward / extract - 1f) * 100f) / 5) * 5;
                        goValueBadge.SetActive(percent > 0);
                        // The text is set even when percent is zero or below. Only the badge's
                        // visibility depends on the sign.
                        lblValueBadge.SetText(RC4.LocalizeFormatted("STORE_more_value", new object[] { percent }));
                    }
                    else
                    {
                        goValueBadge.SetActive(false);
                    }
                }
                else
                {
                    goValueBadge.SetActive(false);
                }
            }
        }
        if ((t = go.transform.Find("goBadge")) != null)
        {
            // Shown only for an IAP the user already has.
            t.gameObject.SetActive(isActive);
        }

        if (lblVipPoint != null)
        {
            lblVipPoint.SetText(RC4.LocalizeFormatted("NOTIFICATION_title_vip", new[] { Util.FormatCash((int)iap.GetVipPoint(VIPSystem.VIP_POINTS_TIER_1, VIPSystem.VIP_POINTS_TIER_100)) }));
        }

        // A positive holiday multiplier shows goMul and lowers the VIP block 30 units below its
        // Awake position.
        if (GameDatas.GetHolidayContentIAPMul(iap.IapID) > 0)
        {
            if (goMul != null)
                goMul.gameObject.SetActive(true);

            if (goVIP != null)
            {
                Vector3 pos = originalVIPPosition;
                pos.y -= 30f;
                goVIP.transform.localPosition = pos;
            }
        }
        else
        {
            if (goMul != null)
                goMul.gameObject.SetActive(false);
        }

        Refresh();
    }

    public void SetFree()
    {
        Transform t;

        // Replaces the price with the localized free text. Call this after Set, since go is
        // assigned there.
        if ((t = go.transform.Find("lbl_price")) != null)
        {
            t.GetComponent<TextMesh>().SetText(RC4.Localize("LBL_free"));
        }
    }

    public void Refresh()
    {
    }

    private void Update()
    {
        // Polls the tap target every frame. The coroutine runs on GUI_2D, so disabling or
        // destroying this pack does not stop it.
        if (btn != null && GUI_2D.Instance.tappedObject == btn)
        {
            GUI_2D.Instance.StartCoroutine(OnIAP());
        }
    }

    public IEnumerator OnIAP()
    {
        // Taps on an owned IAP do nothing.
        bool isActive = User.Me.HasIAP(iap.IapID);

        if (isActive)
        {
            yield break;
        }

        if (GUI_2D.Instance.CheckInternet())
        {
            // These globals are set before PurchaseProduct, so when the purchase starts they
            // already hold this IAP's name and a non-flash-sale state.
            CGame.LastBundleID = -1;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

            // Waits until the loading screen is shown before asking the store plugin to purchase.
            yield return GUI_2D.Instance.ShowIE<GUI_PurchaseLoading>();

            IAPManager.LastIAPName = iap.Name;
            IAPManager.isFlashSale = false;
            PluginManager.iap.PurchaseProduct(iap.IapID);
        }

        yield break;
    }
}
