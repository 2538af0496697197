/*
 * Tracks one timed special offer for the current user through a lazily created singleton whose
 * constructor reads the special-offer timer record. CheckOffer decides whether an offer applies.
 * ShowOffer waits until no popup or pending level-up remains before branching on the offer type.
 * OnVehicleBought completes the timer when the bought vehicle matches the offer, and RemoveOffer
 * clears the record so later purchases have no effect.
 */
using UnityEngine;
using System.Collections;

public class SpecialOfferManager
{
    public const float DURATION = 0.5f;
    private static SpecialOfferManager _inst;
    public TimerSaveData tsd;

    /// <summary>
    /// Built on first access, so User.Me must already be loaded by then.
    /// </summary>
    public static SpecialOfferManager Instance
    {
        get
        {
            if (_inst == null)
            {
                _inst = new SpecialOfferManager();
            }
            return _inst;
        }
    }

    public SpecialOfferManager()
    {
        this.tsd = User.Me.GetTimerSaveData(eTimerType.special_offer);
    }

    /// <summary>
    /// Flags use each eIAP value as a bit index, e.g. value 3 tests mask 8. Values of 32 or more
    /// wrap, because C# masks int shift counts to five bits.
    /// </summary>
    private bool IsOfferShowed(int flags, eIAP iap)
    {
        return ((flags & (1 << (int)iap)) != 0);
    }

    private int SetOfferShowed(int flags, eIAP iap)
    {
        return (flags | (1 << (int)iap));
    }

    public bool CheckOffer()
    {
        // When special offers are off in game data, the check falls back to the first 150 plays,
        // inclusive.
        return (GameDatas.USE_SPECIAL_OFFER ? 
            (SpecialOfferDatas.CurrentSpecialOfferID > 0) : 
            (User.Me.PlayCount <= 150));
    }

    public IEnumerator ShowOffer()
    {
        // Checked once per frame, since yield return 0 resumes on the next frame.
        while (GUI_2D.Instance.HasPopup() || MissionSystem.needToHandleLevelUp)
        {
            yield return 0;
        }
        switch (((eIAP)this.tsd.id))
        {
            case eIAP.offer_mix_pack_1:
            case eIAP.offer_mix_pack_2:
            case eIAP.offer_mix_pack_3:
                {
                    break;
                }
            case eIAP.offer_vehicle_pack_mustang:
                {
                    break;
                }
            case eIAP.offer_vehicle_pack_hotrod:
                {
                    break;
                }
            case eIAP.offer_vehicle_pack_pickup:
                {
                    break;
                }
            case eIAP.offer_vehicle_pack_camaro:
                {
                    break;
                }
            case eIAP.offer_vehicle_pack_pickup_early:
                {
                    break;
                }
            default:
                {
                    yield break;
                }
        }

    }

    public void RemoveOffer()
    {
        this.tsd = null;
    }

    public void OnVehicleBought(int vhcId)
    {
        if (this.tsd != null)
        {
            eIAP eIAP = (eIAP)this.tsd.id;
            // Vehicle ids per offer: mustang 0, hotrod 5, pickup and pickup_early both 4, camaro
            // 3.
            if (((eIAP == eIAP.offer_vehicle_pack_mustang) && (vhcId == 0)) || (((eIAP == eIAP.offer_vehicle_pack_hotrod) && (vhcId == 5)) || (((eIAP == eIAP.offer_vehicle_pack_pickup) && (vhcId == 4)) || (((eIAP == eIAP.offer_vehicle_pack_camaro) && (vhcId == 3)) || ((eIAP == eIAP.offer_vehicle_pack_pickup_early) && (vhcId == 4))))))
            {
                User.CompleteTimer(this.tsd, false);
            }
        }
    }
}
