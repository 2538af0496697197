/*
 * Shows a bundle offer popup. Show takes the bundle and a flash-sale flag from its values, fills
 * name, description, store price and VIP points, derives an event sale from live-ops holiday
 * flags, and places the sorted reward items into the slots. Update handles buy and close taps and
 * rewrites the countdown label only when the whole number of seconds changes. OnBuy stores the
 * bundle id and flash-sale flag in shared static fields before starting the purchase. OnClose is
 * also registered as OnCloseAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DradeLix.Enums;
using System;

public class GUI_SpecialOffer_Mix : GUI_Base
{
    public GameObject go_anim;
	public Transform btn_buy;
    public Transform btn_close;

    public GameObject go_offer_ends;
    public TextMesh lbl_price;
	public TextMesh lbl_priceOriginal;
    public TextMesh lbl_sale;
    public TextMesh lbl_duration;

    public TextMesh lbl_bundleName;
    public TextMesh lbl_bundleDesc;

    public TextMesh lbl_slot0_name;
    public GUI_ItemDisplaySlot[] reward_slots;
    public GameObject[] bg_pictures;
    
    public TextMesh lbl_vip_point;
    public GameObject goSpecialOffer;
    public GameObject goFlashSale;
	
    private DBundle bundle;
    private bool isFlashSale = false;
    /// <summary>
    /// Starts at -1 so the first Update always writes the countdown label.
    /// </summary>
    private int lastTimeLeft = -1;
    private int timeLeft = 0;

    [Serializable]
    public class CompReward
    {
        public eItemID type;
        public GameObject go;
        public TextMesh lbl;

        public void Set( int cnt )
        {
            go.SetActive(true);
            lbl.SetText(Util.FormatCash(cnt, false));
        }

    }

    public override IEnumerator Show(params object[] values)
	{
        // !this catches a destroyed Unity object; values needs a DBundle at [0] and a bool at [1],
        // and the casts below throw on other types.
        if ( !this || values == null || values.Length < 2 ) yield break;

        SoundManager.Instance.Play2D (SoundManager.eSoundClip2D.GUI_StartPanel_Slide_01);
		
		gameObject.SetActive (true);
        OnCloseAction = OnClose;
        inputEnabled = false;

        bundle = (DBundle)values[0];
        isFlashSale = (bool)values[1];

        if (bundle == null)
        {
            yield break;
        }
        IAPProduct prod = PluginManager.iap.GetIAPProduct(bundle.IAP);

        goSpecialOffer.SetActive(!isFlashSale);
        goFlashSale.SetActive(isFlashSale);
        lbl_bundleName.SetText(bundle.Name);
        lbl_bundleDesc.SetText(bundle.Description);
        lbl_sale.SetText(RC4.LocalizeFormatted("SPECIALOFFER_sale", bundle.Sale));
        // The price stays - when the store has no product for the bundle.
        lbl_price.SetText("-");
        lbl_priceOriginal.SetText(string.Empty);

        if ( prod != null )
        {
            lbl_price.SetText(prod.formattedPrice);
            // Sale
            string formattedOriginalPrice = Util.GetFormattedPrice((int)bundle.Sale, prod.formattedPrice);
            lbl_priceOriginal.SetText(formattedOriginalPrice);
            lbl_priceOriginal.gameObject.SetActive(!string.IsNullOrEmpty(formattedOriginalPrice));
        }

        // Event sale check
        int salePercentage = 0;
        // The highest enabled holiday flag wins, e.g. with isSale50 and isSale30 both set the sale
        // is 50.
        LiveOpsDatas data = LiveOpsDatas.Get(LiveOpsDatas.eType.bundle, bundle.SpecialID);
        if (data != null && LiveOpsDatas.IsActiveNow(data, ServerCommunication.Instance.GetServerTime()))
        {
            if (GameDatas.holidayContentsEnabled.isSale50)
            {
                salePercentage = 50;
            }
            else if (GameDatas.holidayContentsEnabled.isSale40)
            {
                salePercentage = 40;
            }
            else if (GameDatas.holidayContentsEnabled.isSale30)
            {
                salePercentage = 30;
            }
            else if (GameDatas.holidayContentsEnabled.isSale20)
            {
                salePercentage = 20;
            }
            else if (GameDatas.holidayContentsEnabled.isSale10)
            {
                salePercentage = 10;
            }
        }
        if (salePercentage > 0)
        {
            lbl_sale.SetText(string.Format("{0}% sale off", salePercentage));
        }
        // These calls decide the final visibility, overriding the one set above: the sale label
        // shows only with an event sale, the original price only without one.
        lbl_sale.gameObject.SetActive(salePercentage > 0);
        lbl_priceOriginal.gameObject.SetActive(salePercentage <= 0);

        lbl_vip_point.SetText("+" + Util.FormatCash((int)bundle.GetVipPoint(VIPSystem.VIP_POINTS_TIER_1, VIPSystem.VIP_POINTS_TIER_100), false));

        if (bundle.Reward != null && bundle.Reward.Items != null)
        {
            List<DItem> listRewards = new List<DItem>();
            
            // copy list
            foreach (var item in bundle.Reward.Items)
            {
                // VIP points are left out of the slots because lbl_vip_point shows them.
                if (item.Key.ItemID == eItemID.vipPoint) continue;
                listRewards.Add(item.Key);
            }

            //soring
            listRewards.Sort((DItem i1, DItem i2) => { return i1.DisplayOrder.CompareTo(i2.DisplayOrder); });
            int idx = 0;
            foreach( var item in listRewards )
            {
                // Items with a zero or negative count are skipped and do not use a slot.
                int count = bundle.Reward.GetItem(item.ItemID, item.SpecialID).Value;
                if (count <= 0) continue;
                // Items beyond the last slot are dropped.
                if (reward_slots.Length <= idx)
                {
                    break;
                }
                
                reward_slots[idx].SetItem(item, count, false, true, false, true);

                // The first slot also fills the name label and loses its item background.
                if( idx == 0 )
                {
                    lbl_slot0_name.SetText(ItemDatasClient.GetItemName(item));
                    reward_slots[idx].GetItemDisplay().RemoveBackground();
                }

                idx++;
            }
            // Unused slots are hidden, e.g. 5 slots and 3 items hide slots 3 and 4.
            for( int i = idx; i < reward_slots.Length; ++i )
            {
                reward_slots[i].gameObject.SetActive(false);
            }
        }
        
        // The offer-ends marker shows only for bundles that are not permanent.
        go_offer_ends.SetActive(!bundle.IsPermanent());
        
        yield return base.Show();
    }
    
	protected override void Update ()
	{
		base.Update ();

		if (GUI_2D.Instance.tappedObject != null && inputEnabled) 
		{
			if (GUI_2D.Instance.tappedObject == btn_buy) 
			{
				GUI_2D.Instance.StartCoroutine (OnBuy ());
			}
			if (GUI_2D.Instance.tappedObject == btn_close) 
			{
				GUI_2D.Instance.StartCoroutine (OnClose ());
			}
		}

        if (bundle != null)
        {
            // Rounded up, so 12.3 s left shows as 13 and the label changes once per whole second.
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
        // Scales from zero to full size at speed 5; the hide animation reverses it at speed 7.
        yield return GUIAnimation.PlayScale(go_anim, Vector3.zero, new Vector3(1, 1, 1), 5);
    }

    public override IEnumerator PlayHideAnim()
    {
        yield return GUIAnimation.PlayScale(go_anim, new Vector3(1, 1, 1), Vector3.zero, 7);
    }

    IEnumerator OnBuy()
    {
        if (inputEnabled)
        {
            // Bundle id and flash-sale flag are stored before the purchase starts so later
            // purchase handling can read them.
            CGame.LastBundleID = bundle.SpecialID;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            yield return GUI_2D.Instance.ShowIE<GUI_PurchaseLoading>();
            
            IAPManager.LastIAPName = bundle.SpecialID.ToString();

            IAPManager.isFlashSale = isFlashSale;
            PluginManager.iap.PurchaseProduct(bundle.IAP);
        }
    }

    /// <summary>
    /// The inputEnabled guard stops a second close from running while the first is closing.
    /// </summary>
    IEnumerator OnClose()
    {
        if (inputEnabled)
        {
            inputEnabled = false;
            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_2D.Instance.CloseIE<GUI_SpecialOffer_Mix>();
        }
    }
}
