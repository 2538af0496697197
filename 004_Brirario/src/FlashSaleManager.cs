/*
 * Runs a repeating flash sale cycle on the user's flash_sale timer. The lazily created singleton
 * drops any saved timer, then adds a start-delay timer or starts a sale one frame later. When a
 * timer ends, CompleteTimer removes it. StartFlashSale then either adds a cooldown timer or offers
 * a discounted copy of a bundle chosen by GetNewFlashSale, with a timer ending with it.
 * ShowCurrentOffer opens the panel matching that bundle's contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlashSaleManager
{
	private static FlashSaleManager _instance = null;

    public TimerSaveData tsd = null;
    
    /// <summary>
    /// FLASH_SALE_DURATION is read as seconds here, so 3600 gives one hour from server time for
    /// each copied bundle.
    /// </summary>
    public TimeSpan flashSaleTime = new TimeSpan(0,0,GameDatas.FLASH_SALE_DURATION);

    /// <summary>
    /// Passed as exceptID, so a new sale never repeats the bundle just offered.
    /// </summary>
    private int lastBundleID = -1;

    //-----
    public FlashSaleManager()
    {

        // Any saved flash_sale timer is removed, so each new manager restarts the cycle rather
        // than resuming it.
        tsd = User.Me.GetTimerSaveData(eTimerType.flash_sale);
        if (tsd != null)
        {
            User.Me.RemoveTimer(eTimerType.flash_sale);
            tsd = null;
        }

       
        if (GameDatas.USE_FLASH_SALE)
        {
            if (GameDatas.FLASH_SALE_START_DELAY > 0)
            {
                tsd = new TimerSaveData(eTimerType.flash_sale,
                                        0, 0, GameDatas.FLASH_SALE_START_DELAY, 
               ServerCommunication.Instance.GetServerTime().AddSeconds(GameDatas.FLASH_SALE_START_DELAY).Ticks,
               false);
                User.Me.AddTimer(tsd);
            }
            else
            {
                
                // FlashSaleManager is not a MonoBehaviour, so the coroutine is hosted on GUI_2D.
                GUI_2D.Instance.StartCoroutine(TimerCompleted());
            }        
        }
    }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static FlashSaleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new FlashSaleManager();
            }
            return _instance;
        }
    }

    //-----

    public DBundleTimeLimited CurrentFlashSaleBundle { get; private set; }

    public TimerSaveData TimerSaveData
    {
        get
        {
            if (tsd == null)
            {
                tsd = User.Me.GetTimerSaveData(eTimerType.flash_sale);
            }
            return tsd;
        }
    }

    public double GetRechargeCountdown()
    {
        if (tsd == null) tsd = User.Me.GetTimerSaveData(eTimerType.flash_sale);
        if (tsd != null)
        {
            return tsd.GetRechargeCountdown();
        }
        return -1;
    }

    //-----

    public IEnumerator TimerCompleted(bool delayed = false)
    {
        // By the next frame CompleteTimer has removed the finished timer, so StartFlashSale's
        // existence check lets the new step through.
        yield return null;
        StartFlashSale(delayed);
    }

    private void StartFlashSale(bool delayed = false)
    {
        // An existing timer means a delay, cooldown or sale is already running, so this returns
        // without starting another.
        tsd = User.Me.GetTimerSaveData(eTimerType.flash_sale);
        if (tsd != null)
        {
            return;
        }

        CurrentFlashSaleBundle = null;

        if (GameDatas.USE_FLASH_SALE)
        {
            // delayed comes from the ended timer's isSuccessful. With a positive cooldown, this
            // inserts a wait timer instead of a sale.
            if (delayed && GameDatas.FLASH_SALE_COOLDOWN > 0)
            {
                tsd = new TimerSaveData(eTimerType.flash_sale, 0, 0, GameDatas.FLASH_SALE_COOLDOWN,
                    ServerCommunication.Instance.GetServerTime().AddSeconds(GameDatas.FLASH_SALE_COOLDOWN).Ticks, 
                    false);
                User.Me.AddTimer(tsd);
            }
            else if (GameDatas.FLASH_SALE_DURATION > 0)
            {
                CurrentFlashSaleBundle = GetNewFlashSale(lastBundleID);

                if (CurrentFlashSaleBundle != null)
                {
                    lastBundleID = CurrentFlashSaleBundle.SpecialID;
                    tsd = new TimerSaveData(eTimerType.flash_sale, CurrentFlashSaleBundle.SpecialID, 0, GameDatas.FLASH_SALE_DURATION, CurrentFlashSaleBundle.EndTime.Ticks, true);
                    User.Me.AddTimer(tsd);
                }
            }

            var mm = GUI_2D.Instance.Get<GUI_MainMenu>();
            if (mm != null)
            {
                mm.RefreshFlashSale();
            }
        }
    }

    public int SpecialID
    {
        get
        {
            // Reading the property loads tsd when it is null. An id is returned only for a timer
            // with isSuccessful set, else -1.
            if (TimerSaveData != null && tsd.isSuccessful)
            { return tsd.id; }
            else return -1;
        }
    }

    //-----

    public DBundleTimeLimited GetNewFlashSale(int exceptID = -1)
    {
        DBundleTimeLimited result = null;

        List<DBundle> flashSaleOfferList = new List<DBundle>();

        for (int i = 0; i < BundleDatas.bundles.Count; i++)
        {
            DBundle bundle = BundleDatas.bundles[i];
            if (bundle.IsAvailableInFlashSale && bundle.SpecialID != exceptID)
            {
                // A candidate must not be the current special offer (when those are used) or the
                // hot sale. Its IAP index must also be above 0, which rules out both the lowest
                // price tier and tiers missing from bundlePrices.
                if ((!GameDatas.USE_SPECIAL_OFFER ||
                bundle.SpecialID != SpecialOfferDatas.CurrentSpecialOfferID) && (bundle.SpecialID != HotSaleManager.Instance.SpecialID) && BundleDatas.bundlePrices.IndexOf(bundle.IAP) > 0)
                {
               
                    // Special offer bundles skip the client availability check at server time.
                    if (bundle is DBundleSpecialOffer)
                    {
                        flashSaleOfferList.Add(bundle);
                    }
                    
                    else if (bundle.IsAvailableClient(ServerCommunication.Instance.GetServerTime()))
                    {
                        flashSaleOfferList.Add(bundle);
                    }
                   
                }
            }
        }

        if (flashSaleOfferList.Count > 0)
        {
            // This index is -1 when bundle_tier_25 is missing, which makes every candidate a big
            // offer.
            int firstBigOfferTierIndex = BundleDatas.bundlePrices.IndexOf(eIAP.bundle_tier_25);

            flashSaleOfferList.Sort((DBundle a, DBundle b) =>
            {
                return BundleDatas.bundlePrices.IndexOf(a.IAP).CompareTo(BundleDatas.bundlePrices.IndexOf(b.IAP));
            });

            // Candidates are sorted by price tier, so the loop stops at the first one at or above
            // bundle_tier_25. Example: tier indexes 2, 4, 7, 9, 12 with bundle_tier_25 at 7 give
            // anchor 1, small offers 0–1 and big offers 2–4.
            int offerAnchorIndex = -1;
            for (int i = 0; i < flashSaleOfferList.Count; i++)
            {
                if (BundleDatas.bundlePrices.IndexOf(flashSaleOfferList[i].IAP) < firstBigOfferTierIndex)
                {
                    offerAnchorIndex = i;
                }
                else
                {
                    break;
                }
            }

            bool hasSmallOffers = offerAnchorIndex >= 0;
            bool hasBigOffers = offerAnchorIndex + 1 < flashSaleOfferList.Count;
            // Random.Range(0, 100) yields 0–99, so a chance of 30 picks a big offer 30% of the
            // time when both kinds exist.
            bool showBigOffer = UnityEngine.Random.Range(0, 100) < GameDatas.FLASH_SALE_BIG_BUNDLE_CHANCE;
            int offerIndex = -1;

            if (hasBigOffers && (showBigOffer || !hasSmallOffers))
            {
                int seekOffset = Mathf.Clamp(offerAnchorIndex + 1, 0, flashSaleOfferList.Count - 1);
                offerIndex = UnityEngine.Random.Range(seekOffset, flashSaleOfferList.Count);
            }
            else if (hasSmallOffers)
            {
                offerIndex = UnityEngine.Random.Range(0, offerAnchorIndex + 1);
            }


            if (offerIndex >= 0)
            {
                result = CopyBundle(flashSaleOfferList[offerIndex], ServerCommunication.Instance.GetServerTime(), ServerCommunication.Instance.GetServerTime() + flashSaleTime, GameDatas.FLASH_SALE_DISCOUNT);
            }
        }

        return result;
    }

    /// <summary>
    /// Copies a bundle as a time-limited one. Sale is multiplied by 1.1 per discount level and
    /// truncated, so 100 at level 1 gives 110, and the IAP drops that many price tiers.
    /// Availability flags are taken at the current server time.
    /// </summary>
    public static DBundleTimeLimited CopyBundle(DBundle db, DateTime startTime, DateTime endTime, int discountLevel = 0)
    {
        if (db == null) return null;
        DateTime srvTime = ServerCommunication.Instance.GetServerTime();
        return new DBundleTimeLimited(db.ItemID, db.SpecialID, db.Name, db.Description,
                                                (int)(db.Sale * Mathf.Pow(1.1f, discountLevel)),
                                                GetLowerBundleTier(db.IAP, discountLevel), db.Price,
                                                db.DisplayOrder,
                                                db.Reward,
                                                db.IsAvailableClient(srvTime),
                                                db.IsAvailableInFlashSale,
                                                db.IsAvailableInStoreClient(srvTime),
                                                db.IsHotSale, startTime, endTime);
    }

    //-----

    public static eIAP GetLowerBundleTier(eIAP tier, int discountLevel = 1)
    {
        // Moves discountLevel places down bundlePrices, clamped to the first entry: index 5 at
        // level 2 gives index 3, and index 1 gives index 0. An IAP not in the list comes back
        // unchanged.
        return BundleDatas.bundlePrices.Contains(tier) ?
               BundleDatas.bundlePrices[Mathf.Clamp(BundleDatas.bundlePrices.IndexOf(tier) - discountLevel, 0, BundleDatas.bundlePrices.Count - 1)] :
               tier;
    }

	/// <summary>
	/// Does nothing without a current bundle. Otherwise it closes the highlight menu, shows the
	/// vehicle, weapon or mixed offer panel (checked in that order) and tracks a TapFlashSale
	/// event.
	/// </summary>
	public IEnumerator ShowCurrentOffer()
    {
        var b = CurrentFlashSaleBundle;
        if (b != null)
        {
            DItem iVehicle = b.GetItem(eItemID.vehicle);
            DItem iWeapon = b.GetItem(eItemID.weapon);

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

            if (iVehicle != null) yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Vehicle>(b, true);
            else if (iWeapon != null) yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Weapon>(b, true);
            else yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Mix>(b, true);

            var data = new Dictionary<string, object>();
            data.Add("FlashSaleItemID", b.SpecialID.ToString());
            data.Add("FlashSaleName", b.Name);
            data.Add("TierID", ((int) User.LastSelectedTier).ToString());
            data.Add("LevelID", User.LastSelectedLevelId.ToString());

            PluginManager.analytics.TrackEvent(eEvent.TapFlashSale, data);
        }
    }

    /// <summary>
    /// Removes the finished timer and restarts the cycle a frame later. It passes the timer's
    /// isSuccessful as delayed, which StartFlashSale uses to choose between a cooldown and a sale.
    /// </summary>
    public void CompleteTimer()
    {
        tsd = User.Me.GetTimerSaveData(eTimerType.flash_sale);
        if (tsd != null)
        {
            User.Me.RemoveTimer(eTimerType.flash_sale);
            GUI_2D.Instance.StartCoroutine(TimerCompleted(tsd.isSuccessful));
            tsd = null;
        }
    }
}
