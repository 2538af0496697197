/*
 * Keeps static tables of in-app purchase packs and rewarded videos and offers lookups over them.
 * UpdateVideos rewrites the amounts of the shared video rewards in place from a play count, so
 * later GetVideo calls return the updated rewards. GetIAPData finds a pack by its ID.
 * GetIAPDataByValue picks the first pack in list order whose first reward item matches and reaches
 * a wanted amount, and otherwise falls back to the largest coin or gold pack. Every lookup scans
 * its list from the start.
 */
using System.Collections.Generic ;
using Brirario.Game;

public class IAPDatas {


	//===============================================================================================================
	// Methods
	//===============================================================================================================
	public static void UpdateVideos (int playcount) {

		// A null videos list makes this method do nothing.
		if (videos != null) {
			foreach (DVideo video in videos) {
				// Video types with no case here keep their current reward amounts.
				switch (video.Type) {
				case DVideo.eType.coin:
					// Tiers are tested highest first: a play count of 200 fails the 300 test and
					// takes the 150 tier, and 149 falls to the base tier.
					if (playcount >= 300) {
						video.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_CASH_LVL_40);
					}
					else if (playcount >= 150) {
						video.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_CASH_LVL_20);
					}
					else {
						video.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_CASH_LVL_1);
					}
					break;

				// Gold uses the same 300 and 150 thresholds as coin, with its own amounts.
				case DVideo.eType.gold:
					if (playcount >= 300) {
						video.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_GOLD_LVL_40);
					}
					else if (playcount >= 150) {
						video.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_GOLD_LVL_20);
					}
					else {
						video.Reward.SetAllItemAmount(GameDatas.REWARDED_VIDEO_GOLD_LVL_1);
					}
					break;

				// Energy videos always grant 1, whatever the play count.
				case DVideo.eType.energy_story:
				case DVideo.eType.energy_challenge:
				case DVideo.eType.energy_endurance:
				case DVideo.eType.energy_pvp:
				case DVideo.eType.energy_turret:
				case DVideo.eType.energy_guild:
					video.Reward.SetAllItemAmount(1);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first pack whose IapID matches, or null if none does.
	/// </summary>
	public static DIAP GetIAPData (eIAP iapId) {
		foreach (DIAP iap in iaps) {
			// Null entries are skipped rather than compared.
			if(iap != null)
			if(iap.IapID == iapId)
				return iap;
		}
		
		return null ;
	}

	/// <summary>
	/// Returns a pack of the given item that grants at least the given amount.
	/// </summary>
	public static DIAP GetIAPDataByValue(eItemID itemID, int value) {
		foreach (DIAP iap in iaps) {
			if(iap != null) {
				// Only the first reward item of each pack is compared.
				KeyValuePair<DItem,int> reward = iap.Reward.GetFirstItem() ;
				// Within each currency the list is ordered by rising amount, so the first hit is
				// the smallest pack that covers the value. Asking for 200 gold skips the 100 pack
				// and returns gold_pack_2 with 550.
				if(reward.Key.ItemID == itemID && reward.Value >= value)
					return iap ;
			}
		}

		// If no pack is large enough, coin and gold fall back to pack 4, the largest of each, and
		// other item IDs yield null. Asking for 2000000 coins returns coin_pack_4 with 1500000.
		switch(itemID) {
		case eItemID.coin:
			return GetIAPData(eIAP.coin_pack_4);
		case eItemID.gold:
			return GetIAPData(eIAP.gold_pack_4);
		default:
			return null ;
		}
	}
	
	/// <summary>
	/// Returns the first video of the given type, or null when the list is null or has no such
	/// video.
	/// </summary>
	public static DVideo GetVideo (DVideo.eType type) {
		if (videos != null) {
			foreach (DVideo video in videos) {
				if (video.Type == type)
					return video;
			}
		}
		
		return null;
	}

	//===============================================================================================================
	// Datas
	//===============================================================================================================
	public static List<DIAP> iaps = new List<DIAP> {
		new DIAP(eIAP.coin_pack_1,    "IAP_coin_pack_1_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.coin,0), 25000 }     }), 1),
		new DIAP(eIAP.coin_pack_2,    "IAP_coin_pack_2_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.coin,0), 150000 }    }), 5),
		new DIAP(eIAP.coin_pack_3,    "IAP_coin_pack_3_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.coin,0), 600000 }     }), 15),
		new DIAP(eIAP.coin_pack_4,    "IAP_coin_pack_4_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.coin,0), 1500000 }    }), 30),
		new DIAP(eIAP.gold_pack_1,    "IAP_gold_pack_1_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.gold,0), 100 }       }), 1),
		new DIAP(eIAP.gold_pack_2,    "IAP_gold_pack_2_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.gold,0), 550 }       }), 5),
		new DIAP(eIAP.gold_pack_3,    "IAP_gold_pack_3_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.gold,0), 800 }       }), 15),
		new DIAP(eIAP.gold_pack_4,    "IAP_gold_pack_4_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.gold,0), 4000 }      }), 30),
		
		new DIAP(eIAP.noAds,                   "IAP_no_more_ads_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.noAds,0), 1 }                   }), 7),
		new DIAP(eIAP.unlimitedStoryEnergy,    "IAP_coin_pack_1_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.unlimitedStoryEnergy,0), 1 }    }), 4),
		new DIAP(eIAP.unlimitedTurretEnergy,   "IAP_coin_pack_1_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.unlimitedTurretEnergy,0), 1 }   }), 4),
		new DIAP(eIAP.unlimitedChallengeEnergy,"IAP_coin_pack_1_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.unlimitedChallengeEnergy,0), 1 }}), 4),
		new DIAP(eIAP.unlimitedEnduranceEnergy,"IAP_coin_pack_1_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.unlimitedEnduranceEnergy,0), 1 }}), 4),
		new DIAP(eIAP.unlimitedPVPEnergy,      "IAP_coin_pack_1_title",    "", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.unlimitedPVPEnergy,0), 1 }     }), 4),
	};

	//-------------------------------------------------------------------------------------------
	public static List<DVideo> videos = new List<DVideo> {
		new DVideo(DVideo.eType.coin,           "IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.coin,0), 1000 }            }), 1),
		new DVideo(DVideo.eType.gold,           "IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.gold,0), 3 }               }), 1),
		new DVideo(DVideo.eType.energy_challenge,"IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.energy_challenge,0), 1 }   }), 1),
		new DVideo(DVideo.eType.energy_endurance,"IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.energy_endurance,0), 1 }   }), 1),
		new DVideo(DVideo.eType.energy_guild,   "IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.energy_guild,0), 1 }       }), 1),
		new DVideo(DVideo.eType.energy_pvp,     "IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.energy_pvp,0), 1 }         }), 1),
		new DVideo(DVideo.eType.energy_story,   "IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.energy_story,0), 1 }       }), 1),
		new DVideo(DVideo.eType.energy_turret,  "IAP_video_title", new DReward( new Dictionary<DItem, int> { { new DItem(eItemID.energy_turret,0), 1 }      }), 1),
	};
}
