/*
 * One bundle card in the store. Set fills the title, description, localized price, VIP points and
 * duration. It instantiates a vehicle, weapon or plain item content prefab, depending on what the
 * bundle holds, and places the remaining rewards into that content's slots. Update refreshes the
 * countdown each frame and turns a tap on the card or its buy button into OnBundle, which opens
 * the special offer popup that matches the bundle kind. OnIAP records the bundle, shows purchase
 * loading, locks all cards on the bundle page and starts the platform purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class GUI_Store_Bundle_Pack : MonoBehaviour
{
    private GameObject go;
    private Transform btn;
    public TextMesh lblTitle;
    public TextMesh lblDescription;
    public TextMesh lblPrice;
    public GameObject goDuration;
    public TextMesh lblDuration;
    public TextMesh lbl_vip_point;
    public Transform btn_buy;
    private DBundle bundle;
    private LiveOpsDatas liveOpsData;
    /// <summary>
    /// Height of one row of reward slots. The scroll range in Set counts three slots per row.
    /// </summary>
    private static float ITEM_CARD_HEIGHT = 120;

    /// <summary>
    /// Shared part of every content layout: the scroll list and reward slots that Set fills, plus
    /// the root object.
    /// </summary>
    [System.Serializable]
    public class Content
    {
        public GUI_ScrollList_Simple scrollList;
        public GUI_ItemDisplaySlot[] reward_slots;
        #region unity
        public GameObject go;
        #endregion
    }
    [System.Serializable]
    public class VehicleContent : Content
    {
        public ZZSprite zzPic;
        public TextMesh lblName;
        public TextMesh lblEvolveLevel;
        public TextMesh lblMoreItems;
        #region unity
        public GameObject iconLoading;
        public GameObject battlecard_slot;

        private GUI_BattleCard_Vehicle battlecard;
        public GUI_BattleCard_Vehicle Battlecard
        {
            get
            {
                // The battle card is spawned into its slot on first access and reused afterwards.
                if (battlecard == null)
                {
                    battlecard = GUI_BattleCard_Vehicle.Spawn(battlecard_slot.transform);
                }
                return battlecard;
            }
        }
        #endregion
    }
    [System.Serializable]
    public class WeaponContent : Content
    {
        public ZZSprite zzPic;
        public TextMesh lblName;
        public TextMesh lblEvolveLevel;
        public TextMesh lblMoreItems;
        #region unity
        public GameObject iconLoading;
        public GameObject battlecard_slot;
        #region unity
        private GUI_BattleCard_Weapon battlecard;
        public GUI_BattleCard_Weapon Battlecard
        {
            get
            {
                if (battlecard == null)
                {
                    battlecard = GUI_BattleCard_Weapon.Spawn(battlecard_slot.transform);
                }
                return battlecard;
            }
        }
        #endregion
        #endregion
    }
    [System.Serializable]
    public class ItemContent : Content
    {
        #region unity
        #endregion
    }

    /// <summary>
    /// The p_ fields are prefabs. Set stores the instantiated copy of the chosen one in the
    /// matching go_ field.
    /// </summary>
    public IAP_Bundle_ItemContent p_ItemContent;
    public IAP_Bundle_VehicleContent p_VehicleContent;
    public IAP_Bundle_WeaponContent p_WeaponContent;
    public IAP_Bundle_ItemContent go_ItemContent;
    public IAP_Bundle_VehicleContent go_VehicleContent;
    public IAP_Bundle_WeaponContent go_WeaponContent;
    /// <summary>
    /// Content of the instantiated prefab, whose reward slots and scroll list receive the rewards.
    /// </summary>
    private Content activeContent;
    private string durationStr = string.Empty;
    private int _timer;
    /// <summary>
    /// Switched off by the bundle page during a purchase. Both OnBundle and OnIAP do nothing while
    /// it is false.
    /// </summary>
    private bool inputEnabled = true;

    public DBundle GetBundle()
    {
        return bundle;
    }

    public void Set(DBundle bundle, bool isActive)
    {
        this.bundle = bundle;
        go = gameObject;

        var bundlePackage = PluginManager.iap.GetIAPProduct(bundle.IAP);
        liveOpsData = LiveOpsDatas.Get(LiveOpsDatas.eType.bundle, bundle.SpecialID);

        lblTitle.SetText(bundle.Name);
        lblDescription.SetText(bundle.Description);
        // A null product, for example one the store has not loaded, shows "-" instead of a price.
        lblPrice.SetText(bundlePackage != null ? bundlePackage.formattedPrice : "-");
        if (goDuration != null)
        {
            // Time-limited bundles show the duration block only when they have a start time other
            // than DateTime.MinValue. Other bundles show it only while their live-ops entry is
            // active at server time.
            if (bundle is DBundleTimeLimited)
            {
                goDuration.gameObject.SetActive(((DBundleTimeLimited)bundle).StartTime != DateTime.MinValue);
            }
            else
            {
                if(LiveOpsDatas.IsActiveNow(liveOpsData, ServerCommunication.Instance.GetServerTime()))
                {
                    goDuration.gameObject.SetActive(true);
                }
                else
                {
                    goDuration.gameObject.SetActive(false);
                }
            }
        }
        Refresh();

        int offset = 0;
        DVehicle iVehicle = bundle.GetItem(eItemID.vehicle) as DVehicle;
        DWeapon iWeapon = bundle.GetItem(eItemID.weapon) as DWeapon;
        // A vehicle takes precedence over a weapon. Both layouts clear the title and description
        // and sit 80 units lower than the plain item layout.
        if (iVehicle != null)
        {
            lblTitle.SetText(string.Empty);
            lblDescription.SetText(string.Empty);
            go_VehicleContent = Instantiate(p_VehicleContent, transform);
            go_VehicleContent.transform.localPosition = new Vector3(0, -80);
            activeContent = go_VehicleContent.vehicleContent;
            // The vehicle card gets the bundle's parts for that vehicle. The weapon card below
            // gets no parts.
            go_VehicleContent.vehicleContent.Battlecard.Init(iVehicle, bundle.GetParts(iVehicle.VehicleID), null, false);
        }
        else if (iWeapon != null)
        {
            lblTitle.SetText(string.Empty);
            lblDescription.SetText(string.Empty);
            go_WeaponContent = Instantiate(p_WeaponContent, transform);
            go_WeaponContent.transform.localPosition = new Vector3(0, -80);
            activeContent = go_WeaponContent.weaponContent;
            go_WeaponContent.weaponContent.Battlecard.Init(iWeapon, null, false);
        }
        else
        {
            go_ItemContent = Instantiate(p_ItemContent, transform);
            go_ItemContent.transform.localPosition = new Vector3(0, 0);
            activeContent = go_ItemContent.itemContent;
        }

        // VIP points are shown as "+" followed by the formatted whole number.
        lbl_vip_point.SetText("+" + Util.FormatCash((int)bundle.GetVipPoint(VIPSystem.VIP_POINTS_TIER_1, VIPSystem.VIP_POINTS_TIER_100)));

        if (bundle.Reward != null && bundle.Reward.Items != null)
        {
            List<DItem> items = new List<DItem>();
            foreach (var item in bundle.Reward.Items)
            {
                // VIP points, vehicles, weapons and vehicle parts are excluded from the reward
                // slots.
                if (item.Key.ItemID != eItemID.vipPoint
                    && item.Key.ItemID != eItemID.vehicle 
                    && item.Key.ItemID != eItemID.weapon 
                    && item.Key.ItemID != eItemID.vehiclePart)
                {
                    items.Add(item.Key);
                }
            }
            items.Sort((DItem i1, DItem i2) => i1.DisplayOrder.CompareTo(i2.DisplayOrder));

            foreach (var item in items)
            {
                // Rewards with a value of 0 or less are skipped without using a slot. The loop
                // stops as soon as every slot is filled.
                int value = bundle.Reward.GetItem(item.ItemID, item.SpecialID).Value;
                if (value > 0)
                {
                    if (activeContent.reward_slots.Length <= offset)
                    {
                        break;
                    }
                    activeContent.reward_slots[offset].SetItem(item, value, false);
                    ++offset;
                }
            }
            // The scroll range grows by one row height per started row of three beyond 370 units.
            // Example: 7 items make 3 rows, and 360 - 370 = -10, so max stays at min and nothing
            // scrolls. 12 items make 4 rows, so max = min + 110.
            activeContent.scrollList.maxContainerPos =
                Mathf.Max(activeContent.scrollList.minContainerPos,
                    Mathf.Ceil(offset / 3f) * ITEM_CARD_HEIGHT - 370 + activeContent.scrollList.minContainerPos);
        }
		// Visibility is set once here from the live-ops state. Update afterwards only rewrites the
		// text.
		var isLiveOpsActive = LiveOpsDatas.IsActiveNow(liveOpsData, ServerCommunication.Instance.GetServerTime());
		lblDuration.gameObject.SetActive(isLiveOpsActive);
		
		lblDuration.SetText(
                LiveOpsDatas.GetDuration(liveOpsData, ServerCommunication.Instance.GetServerTime()));
    }

    public void SetFree()
    {
        if (lblPrice != null)
        {
            // The localized free label replaces whatever price Set wrote.
            lblPrice.SetText(RC4.Localize("LBL_free"));
        }
    }

    public void Refresh()
    {
    }

    protected void Update()
    {
        if (lblDuration != null)
        {
            // Recomputed every frame from server time, so the countdown advances without calling
            // Set again.
            durationStr = LiveOpsDatas.GetDuration(liveOpsData, ServerCommunication.Instance.GetServerTime());
            if (durationStr != string.Empty)
            {
                lblDuration.SetText(durationStr);
            }
            else
            {
                lblDuration.SetText(string.Empty);
            }
        }

        // The tap itself is not gated here. OnBundle checks inputEnabled.
        if ((btn != null && GUI_2D.Instance.tappedObject == btn) ||
			(btn_buy != null && GUI_2D.Instance.tappedObject == btn_buy))
        {
            GUI_2D.Instance.StartCoroutine(OnBundle());
        }
    }

    public void SetInputEnabled(bool enabled)
    {
        inputEnabled = enabled;
    }

    public IEnumerator OnBundle()
    {
        if (inputEnabled)
        {
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            var iVehicle = bundle.GetItem(eItemID.vehicle);
            var iWeapon = bundle.GetItem(eItemID.weapon);
            // The popup kind follows the same precedence as Set: a vehicle first, then a weapon,
            // otherwise the mixed offer.
            if (iVehicle != null)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Vehicle>(bundle, false);
            }
            else if (iWeapon != null)
            {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Weapon>(bundle, false);
            }
            else
            {
                yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Mix>(bundle, false);
            }
        }
    }
    public IEnumerator OnIAP()
    {
        // Without an internet connection, CheckInternet(true) fails and the purchase is not
        // started.
        if (inputEnabled && 
            GUI_2D.Instance.CheckInternet(true))
        {
            CGame.LastBundleID = bundle.SpecialID;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowIE<GUI_PurchaseLoading>();
            IAPManager.LastIAPName = bundle.SpecialID.ToString();
            IAPManager.isFlashSale = false;
            // Every card on the bundle page is locked so a second purchase cannot begin while this
            // one is pending. Nothing here unlocks them again.
            if (GUI_2D.Instance.Get<GUI_Store_BundlePage>() != null)
            {
                GUI_2D.Instance.Get<GUI_Store_BundlePage>().SetBundleItemsInputEnabled(false);
            }
            PluginManager.iap.PurchaseProduct(bundle.IAP);
        }
    }
}
