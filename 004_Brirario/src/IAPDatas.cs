/*
 * Keeps a static catalogue of purchase packs and rewarded videos, built once in the static
 * constructor. UpdateVideos changes the video reward amounts in place according to a play count,
 * so later GetVideo calls see the new amounts. GetIAPDataByValue returns the first pack in list
 * order whose first reward item matches and covers the requested amount. When none does, it falls
 * back to the fourth coin or gold pack. The other lookups scan their list and return the first
 * match or null.
 */
using System;
using System.Collections.Generic;

public class IAPDatas
{
    /// <summary>
    /// The coin and gold packs are listed in ascending amounts, so the first pack GetIAPDataByValue
    /// finds is the smallest one that covers the request.
    /// </summary>
    public static List<DIAP> iaps;
    public static List<Brirario.Game.DVideo> videos;

    /// <summary>
    /// Coin and gold videos get their LVL_40 constant at 300 plays or more, LVL_20 from 150 to 299,
    /// and LVL_1 below 150; a play count of 200 picks LVL_20. The six energy videos always get 1.
    /// Video types not listed here are left unchanged.
    /// </summary>
    public static void UpdateVideos(int playcount)
    {
        if(videos != null)
        {
            foreach(Brirario.Game.DVideo v in videos)
            {
                switch (v.Type)
                {
                    case Brirario.Game.DVideo.eType.coin:
                        // The 300 check has to come first, because any count of 300 or more also
                        // passes the 150 check.
                        if (playcount >= 300)
                            v.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_CASH_LVL_40);
                        else if (playcount >= 150)
                            v.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_CASH_LVL_20);
                        else
                            v.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_CASH_LVL_1);
                        break;
                    case Brirario.Game.DVideo.eType.gold:
                        if (playcount >= 300)
                            v.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_GOLD_LVL_40);
                        else if (playcount >= 150)
                            v.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_GOLD_LVL_20);
                        else
                            v.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_GOLD_LVL_1);
                        break;
                    // All six energy types fall through to the same amount of 1, whatever the play
                    // count.
                    case Brirario.Game.DVideo.eType.energy_story:
                    case Brirario.Game.DVideo.eType.energy_challenge:
                    case Brirario.Game.DVideo.eType.energy_endurance:
                    case Brirario.Game.DVideo.eType.energy_pvp:
                    case Brirario.Game.DVideo.eType.energy_turret:
                    case Brirario.Game.DVideo.eType.energy_guild:
                        v.Reward.SetAllItemAmount(1);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first pack with this ID, or null when there is none.
    /// </summary>
    public static DIAP GetIAPData(eIAP iapId)
    {
        foreach (DIAP data in iaps)
        {
            if (data != null && data.IapID == iapId)
                return data;
        }

        return null;
    }

    /// <summary>
    /// Example for gold: a request of 600 skips 100 and 550 and returns gold_pack_3 (800). A
    /// request of 5000 matches nothing and falls back to gold_pack_4, which holds 4000, less than
    /// requested. Any other item type with no match returns null.
    /// </summary>
    public static DIAP GetIAPDataByValue(eItemID itemID, int value)
    {
        foreach (DIAP data in iaps)
        {
            if (data != null)
            {
                var r = data.Reward.GetFirstItem();
                if (r.Key.ItemID == itemID && r.Value >= value)
                {
                    return data;
                }
            }
        }

        switch (itemID)
        {
            case eItemID.coin: return GetIAPData(eIAP.coin_pack_4);
            case eItemID.gold: return GetIAPData(eIAP.gold_pack_4);
            default: return null;
        }
    }

    /// <summary>
    /// Returns the first video of this type, or null.
    /// </summary>
    public static Brirario.Game.DVideo GetVideo(Brirario.Game.DVideo.eType type)
    {
        if (videos != null)
        {
            foreach (Brirario.Game.DVideo data in videos)
            {
                if (data.Type == type)
                    return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Runs before the first use of the class, so iaps and videos are filled before any of its
    /// methods read them.
    /// </summary>
    static IAPDatas()
    {
        // Coin packs hold 25000, 150000, 600000 and 1500000, and gold packs hold 100, 550, 800 and
        // 4000, in ascending order within each currency.
        iaps = new List<DIAP>()
        {
            new DIAP(eIAP.coin_pack_1, "IAP_coin_pack_1_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.coin, 0), 25000} }), 1),
            new DIAP(eIAP.coin_pack_2, "IAP_coin_pack_2_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.coin, 0), 150000} }), 5),
            new DIAP(eIAP.coin_pack_3, "IAP_coin_pack_3_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.coin, 0), 600000} }), 15),
            new DIAP(eIAP.coin_pack_4, "IAP_coin_pack_4_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.coin, 0), 1500000} }), 30),
            new DIAP(eIAP.gold_pack_1, "IAP_gold_pack_1_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.gold, 0), 100} }), 1),
            new DIAP(eIAP.gold_pack_2, "IAP_gold_pack_2_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.gold, 0), 550} }), 5),
            new DIAP(eIAP.gold_pack_3, "IAP_gold_pack_3_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.gold, 0), 800} }), 15),
            new DIAP(eIAP.gold_pack_4, "IAP_gold_pack_4_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.gold, 0), 4000} }), 30),
            new DIAP(eIAP.no_more_ads, "IAP_no_more_ads_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.noAds, 0), 1} }), 7),
            new DIAP(eIAP.unlimited_story_energy, "IAP_coin_pack_1_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.unlimitedStoryEnergy, 0), 1} }), 4),
            new DIAP(eIAP.unlimited_turret_energy, "IAP_coin_pack_1_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.unlimitedTurretEnergy, 0), 1} }), 4),
            new DIAP(eIAP.unlimited_challenge_energy, "IAP_coin_pack_1_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.unlimitedChallengeEnergy, 0), 1} }), 4),
            new DIAP(eIAP.unlimited_endurance_energy, "IAP_coin_pack_1_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.unlimitedEnduranceEnergy, 0), 1} }), 4),
            new DIAP(eIAP.unlimited_pvp_energy, "IAP_coin_pack_1_title", string.Empty, new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.unlimitedPVPEnergy, 0), 1} }), 4)
        };

        // These starting amounts (1000 coin, 3 gold, 1 for each energy type) stay until
        // UpdateVideos overwrites them.
        videos = new List<Brirario.Game.DVideo>()
        {
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.coin, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.coin, 0), 1000 } }), 1),
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.gold, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.gold, 0), 3 } }), 1),
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.energy_challenge, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.energy_challenge, 0), 1 } }), 1),
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.energy_endurance, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.energy_endurance, 0), 1 } }), 1),
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.energy_guild, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.energy_guild, 0), 1 } }), 1),
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.energy_pvp, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.energy_pvp, 0), 1 } }), 1),
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.energy_story, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.energy_story, 0), 1 } }), 1),
            new Brirario.Game.DVideo(Brirario.Game.DVideo.eType.energy_turret, "IAP_video_title", new DReward(new Dictionary<DItem, int>(){ {new DItem(eItemID.energy_turret, 0), 1 } }), 1)
        };
    }
}
