/*
 * Tracks which special-offer bundle is current and manages its timed availability.
 * CurrentSpecialOfferID selects a DBundleSpecialOffer from BundleDatas.bundles. The start time
 * lives only in memory, while the one-time extension flag is kept in PlayerPrefs.
 * InitCurrentSpecialOfferAvailability compares elapsed time with the offer's duration and grants
 * one extension; on the next expiry it calls SetNextSpecialOffer, which also runs after a purchase
 * to step the chain and restart the timer.
 */
using System.Collections.Generic;

public class SpecialOfferDatas
{
    public static int CurrentSpecialOfferID = 1;
    public const int SPECIAL_OFFER_EXTRA_TIME_MINUTES = 10;

    /// <summary>
    /// A negative value means unset; the getter then stamps the current local time, so reading the
    /// property starts the clock.
    /// </summary>
    public static long _specialOfferStartTimeTicks = -1;
    public static long SpecialOfferStartTimeTicks
    {
        get
        {
            if (_specialOfferStartTimeTicks < 0)
            {
                _specialOfferStartTimeTicks = System.DateTime.Now.Ticks;
            }

            return _specialOfferStartTimeTicks;
        }
        set
        {
            _specialOfferStartTimeTicks = value;
        }
    }

    /// <summary>
    /// -1 means not yet loaded from PlayerPrefs. The value becomes 1 once extended and 0 after each
    /// restart.
    /// </summary>
    public static int _specialOfferWasExtended = -1;
    public static int SpecialOfferWasExtended
    {
        get
        {
            if (_specialOfferWasExtended < 0)
            {
                _specialOfferWasExtended = UnityEngine.PlayerPrefs.GetInt("SpecialOfferWasExtended", 0);
            }

            return _specialOfferWasExtended;
        }
        private set
        {
            _specialOfferWasExtended = value;
            UnityEngine.PlayerPrefs.SetInt("SpecialOfferWasExtended", _specialOfferWasExtended);
        }
    }

    public static void InitCurrentSpecialOfferAvailability()
    {
        if (!GameDatas.USE_SPECIAL_OFFER)
        {
            return;
        }

        DBundleSpecialOffer currentSpecialOffer = GetCurrentSpecialOffer();
        if (currentSpecialOffer != null)
        {
            if (SpecialOfferStartTimeTicks > 0)
            {
                System.DateTime specialOfferStartTime = new System.DateTime(SpecialOfferStartTimeTicks);
                // Value is now minus DurationHour plus 10 minutes. A start before it means more
                // than DurationHour minus 10 minutes have passed; for a 24-hour offer, 23 h 55 min
                // counts.
                System.DateTime specialOfferEndTime = System.DateTime.Now.AddHours(-currentSpecialOffer.DurationHour).AddMinutes(SPECIAL_OFFER_EXTRA_TIME_MINUTES);

                if (specialOfferStartTime < specialOfferEndTime)
                {
                    // Only one extension is granted: the first expiry re-inits from that moment
                    // and persists the flag, and the second moves to the smaller offer.
                    if (SpecialOfferWasExtended > 0)
                    {
                        SetNextSpecialOffer(currentSpecialOffer, false);
                    }
                    else
                    {
                        currentSpecialOffer.InitAvailability(specialOfferEndTime);
                        SpecialOfferWasExtended = 1;
                    }
                }
                else
                {
                    currentSpecialOffer.InitAvailability(specialOfferStartTime);
                }
            }
            else
            {
                // With no recorded start the offer begins now, and its StartTime ticks become the
                // stored start.
                currentSpecialOffer.InitAvailability(System.DateTime.Now);
                SpecialOfferStartTimeTicks = currentSpecialOffer.StartTime.Ticks;
                SpecialOfferWasExtended = 0;
                User.Me.AddSpecialOfferToBulk();
            }
        }
    }

    public static DBundleSpecialOffer GetCurrentSpecialOffer()
    {
        return GetSpecialOfferByID(SpecialOfferDatas.CurrentSpecialOfferID);
    }

    /// <summary>
    /// Scans linearly and returns the first special offer with that SpecialID, or null when none
    /// matches.
    /// </summary>
    public static DBundleSpecialOffer GetSpecialOfferByID(int id)
    {
        DBundleSpecialOffer specialOffer = null;

        List<DBundleSpecialOffer> allSpecialOffers = GetAllSpecialOffer();
        if (allSpecialOffers != null)
        {
            for (int i = 0; i < allSpecialOffers.Count; i++)
            {
                if (allSpecialOffers[i].SpecialID == id)
                {
                    specialOffer = allSpecialOffers[i];
                    break;
                }
            }
        }

        return specialOffer;
    }

    public static List<DBundleSpecialOffer> GetAllSpecialOffer()
    {
        List<DBundleSpecialOffer> list = new List<DBundleSpecialOffer>();
        for (int i = 0; i < BundleDatas.bundles.Count; i++)
        {
            if (BundleDatas.bundles[i] is DBundleSpecialOffer)
            {
                list.Add(BundleDatas.bundles[i] as DBundleSpecialOffer);
            }
        }
        return list;
    }

    public static List<DBundleSpecialOffer> GetSpecialOffersForShop()
    {
        List<DBundleSpecialOffer> list = new List<DBundleSpecialOffer>();
        for (int i = 0; i < BundleDatas.bundles.Count; i++)
        {
            if (BundleDatas.bundles[i].IsAvailableClient(ServerCommunication.Instance.GetServerTime()) && BundleDatas.bundles[i] is DBundleSpecialOffer)
            {
                list.Add(BundleDatas.bundles[i] as DBundleSpecialOffer);
            }
        }

        return list;
    }

    /// <summary>
    /// Calls for an offer other than the current one do nothing.
    /// </summary>
    public static void SetNextSpecialOffer(DBundleSpecialOffer current, bool bought = false)
    {
        if (current != null && current.SpecialID == SpecialOfferDatas.CurrentSpecialOfferID)
        {
            if (bought)
            {
                // Without a greater bundle the ID stays the same; the bought offer is re-inited
                // from DateTime.MinValue either way.
                if (current.GreaterBundleID > 0)
                {
                    SpecialOfferDatas.CurrentSpecialOfferID = current.GreaterBundleID;
                }

                current.InitAvailability(System.DateTime.MinValue);
            }
            else
            {
                // If no bundle has SmallerBundleID, GetCurrentSpecialOffer returns null and
                // nothing is inited below.
                SpecialOfferDatas.CurrentSpecialOfferID = current.SmallerBundleID;
            }

            DBundleSpecialOffer nextCurrentSpecialOffer = GetCurrentSpecialOffer();
            if (nextCurrentSpecialOffer != null)
            {
                nextCurrentSpecialOffer.InitAvailability(System.DateTime.Now);
            }

            // Restarting the clock and clearing the flag gives the next offer its own single
            // extension.
            SpecialOfferStartTimeTicks = System.DateTime.Now.Ticks;
            SpecialOfferWasExtended = 0;
            User.Me.AddSpecialOfferToBulk();
        }
    }
}
