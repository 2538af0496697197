/*
 * Runs one hot-sale offer at a time as the player's hot_sale timer. The first use of Instance
 * starts a sale if no timer is saved. CompleteTimer removes the current timer and starts the next
 * bundle, and the main menu is refreshed after every start attempt.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The hot sale: one bundle marked as hot sale is on offer for its DurationHour hours, kept as the
/// player's hot_sale timer (id = the bundle). When it ends the next hot-sale bundle follows.
/// </summary>
public class HotSaleManager
{
    private static HotSaleManager _instance;

    public static HotSaleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HotSaleManager();
                _instance.StartHotSale();
            }
            return _instance;
        }
    }

    public TimerSaveData tsd;
    private int lastBundleID = -1;

    public TimerSaveData TimerSaveData
    {
        get
        {
            // Fetched once and cached; CompleteTimer clears the cache so a removed timer is not
            // reused.
            if (tsd == null)
                tsd = User.Me.GetTimerSaveData(eTimerType.hot_sale);
            return tsd;
        }
    }

    public int SpecialID
    {
        // Gives -1 when no timer exists or the timer is not flagged successful.
        get { return TimerSaveData != null && tsd.isSuccessful ? tsd.id : -1; }
    }

    public double GetRechargeCountdown()
    {
        return TimerSaveData != null ? tsd.GetRechargeCountdown() : -1;
    }

    /// <summary>Ends the current hot sale (run out or bought) and starts the next one.</summary>
    public void CompleteTimer()
    {
        tsd = User.Me.GetTimerSaveData(eTimerType.hot_sale);
        if (tsd != null)
        {
            // Remembered so the next pick skips the bundle that just ended; only that one bundle
            // is skipped.
            lastBundleID = tsd.id;
            User.Me.RemoveTimer(eTimerType.hot_sale);
            tsd = null;
        }
        StartHotSale();
    }

    private void StartHotSale()
    {
        // An existing timer means a sale is still running, so no new one starts.
        if (TimerSaveData != null)
            return;
        DateTime now = DailyBonus.GetNow();
        foreach (DBundle bundle in BundleDatas.bundles)
        {
            // The first qualifying bundle in BundleDatas order wins; if none qualifies, no timer
            // is added.
            if (bundle.IsHotSale && bundle.SpecialID != lastBundleID && bundle.DurationHour > 0 && bundle.IsAvailableClient(now))
            {
                float seconds = bundle.DurationHour * 3600f;
                // For example, DurationHour 2 gives 7200 seconds and an end time 7200 s after now,
                // stored in ticks.
                tsd = new TimerSaveData(eTimerType.hot_sale, bundle.SpecialID, 0, seconds, now.AddSeconds(seconds).Ticks, true);
                User.Me.AddTimer(tsd, false);
                break;
            }
        }
        GUI_MainMenu mm = GUI_2D.Instance.Get<GUI_MainMenu>();
        if (mm != null)
            mm.RefreshHotSale();
    }

    public IEnumerator ShowCurrentHotSale()
    {
        DBundle bundle = BundleDatas.GetBundleData(SpecialID);
        if (bundle == null)
            yield break;
        yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();
        // Vehicle is tested before weapon, so a bundle holding both opens the vehicle offer.
        if (bundle.GetItem(eItemID.vehicle) != null) yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Vehicle>(bundle, true);
        else if (bundle.GetItem(eItemID.weapon) != null) yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Weapon>(bundle, true);
        else yield return GUI_2D.Instance.ShowIE<GUI_SpecialOffer_Mix>(bundle, true);
    }
}
