// GameDatas: the game's settings that no part of the source defines, written from their callers.
using System.Collections.Generic;

/// <summary>
/// Game settings. Values the balance carries are read from it (general keys); the rest are the
/// plainest working settings, since the code does not hold their values.
/// </summary>
public static partial class GameDatas
{
	// Price and timer switches of the balance loaders: a cash switch that is off leaves the coin
	// price out of a requirement, a timer switch that is off makes the timer 0.
	public static bool USE_CASH_FOR_VEHICLE_BUY = true; // chosen: on
	public static bool USE_TIMER_FOR_VEHICLE_BUY = true; // chosen: on
	public static bool USE_CASH_FOR_VEHICLE_UPGRADE = true; // chosen: on
	public static bool USE_TIMER_FOR_VEHICLE_UPGRADE = true; // chosen: on
	public static bool USE_CASH_FOR_WEAPON_BUY = true; // chosen: on
	public static bool USE_TIMER_FOR_WEAPON_BUY = true; // chosen: on
	public static bool USE_CASH_FOR_WEAPON_UPGRADE = true; // chosen: on
	public static bool USE_TIMER_FOR_WEAPON_UPGRADE = true; // chosen: on
	public static bool USE_CASH_FOR_VEHICLE_PARTS = true; // chosen: on
	public static bool USE_TIMER_FOR_VEHICLE_PARTS = true; // chosen: on

	// Guild-war multipliers: the same quantities GW_Manager reads from the balance's general keys.
	public static float GUILD_WAR_HP_MULTILIER { get { return Balance.Instance.GetGeneralData(170); } }
	public static float GUILD_WAR_AP_MULTILIER { get { return Balance.Instance.GetGeneralData(171); } }
	public static float GUILD_WAR_BUILDING_ATTACK_BONUS_0_PERCENT { get { return Balance.Instance.GetGeneralData(150); } }
	public static float GUILD_WAR_BUILDING_ATTACK_BONUS_1_PERCENT { get { return Balance.Instance.GetGeneralData(151); } }

	// Rewarded-video payouts for play counts below 150, from 150 and from 300.
	public static int REWARDED_VIDEO_CASH_LVL_1 = 1000; // chosen: coins per video
	public static int REWARDED_VIDEO_CASH_LVL_20 = 2000; // chosen: coins per video
	public static int REWARDED_VIDEO_CASH_LVL_40 = 3000; // chosen: coins per video
	public static int REWARDED_VIDEO_GOLD_LVL_1 = 1; // chosen: gold per video
	public static int REWARDED_VIDEO_GOLD_LVL_20 = 2; // chosen: gold per video
	public static int REWARDED_VIDEO_GOLD_LVL_40 = 3; // chosen: gold per video

	// Tokens per higher token: the ForgeCount the balance gives the bronze and silver tokens.
	public static int FORGE_TOKEN_BRONZE_TO_SILVER { get { return ItemDatas.GetDatas<TokenDatas>(eItemID.token_vehicle_bronze).ForgeCount; } }
	public static int FORGE_TOKEN_SILVER_TO_GOLD { get { return ItemDatas.GetDatas<TokenDatas>(eItemID.token_vehicle_silver).ForgeCount; } }

	// Items always written into the server's item strings, whatever their category.
	public static List<eItemID> SERVER_USER_SAVED_ITEMS = new List<eItemID>();
	// The guild's cash is kept by the server (its store's coin, which pays the guild's items).
	public static List<eItemID> SERVER_GUILD_SAVED_ITEMS = new List<eItemID> { eItemID.coin };

	// Switches of the store and the game's features.
	public static bool USE_REQUIREMENT = true; // chosen: on
	public static bool USE_SPECIAL_OFFER = true; // chosen: on
	public static bool USE_FLASH_SALE = true; // chosen: on
	public static bool PVP_ENABLED = true; // chosen: on
	public static bool GUILD_ENABLED = true; // chosen: on
	public static bool GUILD_WAR_ENABLED = true; // chosen: on
	public static bool GUILD_WAR_USE_ATTACKER_PENALTY = true; // chosen: on
	public static bool GUILD_WAR_IS_SUDDEN_ATTACK_CONSUMES_ENERGY = true; // chosen: on
	public static bool FACEBOOK_LIKE_ENABLED = true; // chosen: on, the main menu offers the like

	// Story level (tier, level id) at which a feature unlocks.
	public static sUnlockTier BEASTMODE_UNLOCKLEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 2 }; // chosen: unlock level
	public static sUnlockTier FAT_ZOMBIE_1_UNLOCKLEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 3 }; // chosen: unlock level
	public static sUnlockTier COMBO_TUTORIAL_LEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 3 }; // chosen: unlock level
	public static sUnlockTier JUMPER_ZOMBIE_1_UNLOCKLEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 4 }; // chosen: unlock level
	public static sUnlockTier CUSTOMIZATION_UNLOCKLEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 5 }; // chosen: unlock level
	public static sUnlockTier STRIKER_ZOMBIE_1_UNLOCKLEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 6 }; // chosen: unlock level
	public static sUnlockTier PVP_UNLOCK_LEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 7 }; // chosen: unlock level
	public static sUnlockTier BOUNTY_UNLOCK_LEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 8 }; // chosen: unlock level
	public static sUnlockTier CARSERIES_UNLOCK_LEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 10 }; // chosen: unlock level
	public static sUnlockTier GUILD_UNLOCK_LEVEL = new sUnlockTier { tier = eTier.tier1, levelID = 12 }; // chosen: unlock level
	public static int FORGE_TUTORIAL_LEVEL = 4; // chosen: story level
	public static int GUILD_UNLOCK_MINPRESTIGE = 100; // chosen: prestige points

	// Player and run values.
	public static int USER_STARTER_COIN = 1000; // chosen: coins
	public static int USER_STARTER_GOLD = 10; // chosen: gold
	public static int SAVEDATA_PLAYTIME_SEC = 60; // chosen: seconds
	public static float FUEL_CONSUMPTION_PER_SEC = 1f; // chosen: fuel a second
	public static int REVIVE_FUEL_1 = 50, REVIVE_ARMOR_1 = 50, REVIVE_FUEL_2 = 100, REVIVE_ARMOR_2 = 100; // chosen: revive fuel and armour
	public static int GL_ADDFUEL_POWERUP = 20, GL_ADDARMOR_POWERUP = 20, GL_ADDAMMO_POWERUP = 1; // chosen: power-up amounts
	public static int GL_ADDARMOR_HIT_NORMAL_ZOMBIE = -1, GL_ADDARMOR_HIT_FAT_ZOMBIE = -5, GL_ADDARMOR_HIT_STRIKER = -5, // chosen: armour lost per hit (to the ";" below)
		GL_ADDARMOR_HIT_BIG_CAR = -15, GL_ADDARMOR_HIT_CAR = -10, GL_ADDARMOR_HIT_EXPLODING_CAR = -15, GL_ADDARMOR_HIT_EXPLODABLE_CAR = -10,
		GL_ADDARMOR_HIT_BRICK = -5, GL_ADDARMOR_HIT_BRICK_HARD = -10, GL_ADDARMOR_HIT_BIG_ROCK = -15, GL_ADDARMOR_HIT_BARREL = -5,
		GL_ADDARMOR_HIT_LANDMINE = -20;
	public static int GL_ADDBEASTMODE_HIT_ZOMBI_NORMAL = 2, GL_ADDBEASTMODE_HIT_ZOMBI_FAT = 5, GL_ADDBEASTMODE_HIT_ZOMBI_JUMPER = 4, // chosen: beast-mode points (to the ";" below)
		GL_ADDBEASTMODE_HIT_ZOMBI_STRIKER = 5, GL_ADDBEASTMODE_SHOT_ZOMBI_NORMAL = 2, GL_ADDBEASTMODE_SHOT_ZOMBI_STRIKER = 4,
		GL_ADDBEASTMODE_EXPLODED_ZOMBIE_NORMAL = 2, GL_ADDBEASTMODE_POWERUP = 20;

	// Ads, videos, flash sales and the bounty shop (seconds, percents, gold).
	public static float ADS_SESSION_COOLDOWN_LVL_1 = 300f, ADS_SESSION_COOLDOWN_LVL_30 = 120f; // chosen: seconds
	public static int REWARDED_VIDEO_SPEEDUP_TIME_EXPLORE = 900; // chosen: seconds
	public static int FLASH_SALE_START_DELAY = 3600, FLASH_SALE_DURATION = 3600, FLASH_SALE_COOLDOWN = 86400; // chosen: seconds
	public static int FLASH_SALE_DISCOUNT = 1, FLASH_SALE_BIG_BUNDLE_CHANCE = 20; // chosen: discount step, percent
	public static int BOUNTY_SHOP_REFRESH_GOLD = 10, BOUNTY_SHOP_REFRESH_TIME = 86400; // chosen: gold, seconds
	public static int FACEBOOK_LIKE_GOLD = 10; // chosen: gold

	// PvP.
	public static int PVP_EASY_SCORE_WIN = 10, PVP_MEDIUM_SCORE_WIN = 20, PVP_HARD_SCORE_WIN = 30; // chosen: scores
	public static int PVP_SKULL_REWARD_WINNER = 3, PVP_SKULL_REWARD_LOSER = 1; // chosen: skulls
	public static int PVP_WINNER_CHEAT = 0, PVP_LOSER_CHEAT = 0, PVP_SCORE_SCATTER = 10; // chosen: cheat margins, scatter

	// Guilds and guild war.
	public static int GUILD_CREATION_COIN_PRICE = 10000, GUILD_DONATE_AMOUNT = 1; // chosen: coins, tokens
	public static int GUILD_WAR_ATTACKING_SAME_OPPONENT_PENALTY_SEC = 3600; // chosen: seconds
	public static int GUILD_WAR_BATTLE_EXTRA_ATTACK_HP_VALUE = 10; // chosen: hit points
	public static int GUILD_WAR_WARPOINT_FOR_WINNING_WAR = 100, GUILD_WAR_WARPOINT_FOR_CAPTURING_MIDDLE_BUILDING = 50; // chosen: war points
	public static DReward GUILD_WAR_ATTACKING_SAME_OPPONENT_SKIP_PRICE = new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), 10 } }); // chosen: gold
	public static DReward GUILD_WAR_BATTLE_EXTRA_ATTACK_PRICE = new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), 10 } }); // chosen: gold
	public static DReward GUILD_WAR_BATTLE_SHOW_WINNING_CHANCE_PRICE = new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), 5 } }); // chosen: gold

	// Timers: seconds a rewarded video takes off, and the gold price factor to finish early.
	public static float GetVideoSpeedUpTime(eTimerType type) { return 900f; } // chosen: seconds
	public static float GetSpeedUpMultiplier(eTimerType type) { return 1f; } // chosen: factor
	/// <summary>
	/// Extra percent on an IAP pack while a coin or gold multiplier event is on: the live-ops entry's
	/// first extra parameter (0 when no such event).
	/// </summary>
	public static int GetHolidayContentIAPMul(eIAP iap)
	{
		LiveOpsDatas lod = null;
		if (iap >= eIAP.coin_pack_1 && iap <= eIAP.coin_pack_4 && holidayContentsEnabled.isCoinMultiplier)
			lod = LiveOpsDatas.Get(LiveOpsDatas.eType.coinMultiplier, 0);
		else if (iap >= eIAP.gold_pack_1 && iap <= eIAP.gold_pack_4 && holidayContentsEnabled.isGoldMultiplier)
			lod = LiveOpsDatas.Get(LiveOpsDatas.eType.goldMultiplier, 0);
		return lod != null ? lod.ExtraParam : 0;
	}

	// Gold price to open forge slot idx.
	public static int GetForgeUnlockGoldPrice(int idx) { return 50 * (idx + 1); } // chosen: gold

	// Ticket packs sold for gold on the get-more-tickets popup (tickets, gold). The code holds no
	// values for them; these are plain picks.
	public static Dictionary<RewardType, int> BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_1_REWARD = new Dictionary<RewardType, int> { { RewardType.challengeTicket, 5 } }; // chosen: tickets
	public static Dictionary<RewardType, int> BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_2_REWARD = new Dictionary<RewardType, int> { { RewardType.challengeTicket, 15 } }; // chosen: tickets
	public static Dictionary<RewardType, int> BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_1_REWARD = new Dictionary<RewardType, int> { { RewardType.enduranceTicket, 5 } }; // chosen: tickets
	public static Dictionary<RewardType, int> BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_2_REWARD = new Dictionary<RewardType, int> { { RewardType.enduranceTicket, 15 } }; // chosen: tickets
	public static int BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_1_PRICE = 10, BUY_TICKET_CHALLENGE_PACK_FOR_GOLD_2_PRICE = 25; // chosen: gold
	public static int BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_1_PRICE = 10, BUY_TICKET_ENDURANCE_PACK_FOR_GOLD_2_PRICE = 25; // chosen: gold

	/// <summary>
	/// What a rewarded video gives, by the eIAP id the screens name it with: the coin and gold videos
	/// pay what IAPDatas' videos pay now (UpdateVideos sets them from the play count); a ticket video
	/// pays one ticket (a plain pick, the code holds no value). Null for any other id.
	/// </summary>
	public static IAP_Data GetIAPData(eIAP iap)
	{
		switch (iap)
		{
			case eIAP.watch_video_coin: return new IAP_Data(IAPDatas.GetVideo(Brirario.Game.DVideo.eType.coin).Reward);
			case eIAP.watch_video_gold: return new IAP_Data(IAPDatas.GetVideo(Brirario.Game.DVideo.eType.gold).Reward);
			case eIAP.watch_video_challenge_ticket: return new IAP_Data(new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.challengeTicket), 1 } })); // chosen: 1 ticket
			case eIAP.watch_video_endurance_ticket: return new IAP_Data(new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.enduranceTicket), 1 } })); // chosen: 1 ticket
		}
		return null;
	}

	/// <summary>A reward that GetIAPData hands out, read as coins, gold or amounts by RewardType.</summary>
	public class IAP_Data
	{
		private DReward reward;

		public IAP_Data(DReward reward) { this.reward = reward; }

		public int GetCash() { return reward.GetItemAmount(eItemID.coin); }
		public int GetGold() { return reward.GetItemAmount(eItemID.gold); }
		public Dictionary<RewardType, int> Convert() { return (LevelUpReward)reward; }
	}

	/// <summary>
	/// The gold price of a requirement, to have it at once: gold counts as itself, coins go at the
	/// rate of the store's first coin pack to its first gold pack (rounded up), and any other item at
	/// 1 gold each (a plain pick, the code holds no value). Always holds the gold entry, 0 when free.
	/// </summary>
	public static DReward GetGolrPrice(DReward requirement)
	{
		int coinsPerGold = IAPDatas.GetIAPData(eIAP.coin_pack_1).Reward.GetItemAmount(eItemID.coin) / IAPDatas.GetIAPData(eIAP.gold_pack_1).Reward.GetItemAmount(eItemID.gold);
		int gold = 0;
		if (requirement != null)
		{
			foreach (KeyValuePair<DItem, int> pair in requirement.Items)
			{
				if (pair.Value <= 0)
					continue;
				gold += pair.Key.ItemID == eItemID.coin ? (pair.Value + coinsPerGold - 1) / coinsPerGold : pair.Value; // chosen: 1 gold an item
			}
		}
		return new DReward(new Dictionary<DItem, int> { { new DItem(eItemID.gold), gold } });
	}

	/// <summary>
	/// The lower-grade tokens that forge (step by step) into the given one, from the forge data.
	/// </summary>
	public static List<eItemID> GetBeforeTokens(eItemID token)
	{
		List<eItemID> before = new List<eItemID>();
		IForgeableItem from = ItemDatas.GetForgeableItemByToItem(new DItem(token));
		while (from != null && !before.Contains(((DItem)from).ItemID)) {
			before.Add(((DItem)from).ItemID);
			from = ItemDatas.GetForgeableItemByToItem(new DItem(((DItem)from).ItemID));
		}
		return before;
	}

	/// <summary>
	/// Which live-ops events, seasons and sales are on; LiveOpsDatas.LoadBalance sets the flags.
	/// </summary>
	public class HolidayContent
	{
		public bool isHalloween, isThanksGiving, isChristmas, isNewYear, isChineseNewYear, isEaster, isIndependenceDay,
			isValentinesDay, isStPatricksDay, isBlackFriday;
		public bool isSeasonFall, isSeasonSpring, isSeasonSummer, isSeasonWinter;
		public bool isSale10, isSale20, isSale30, isSale40, isSale50;
		public bool isCoinMultiplier, isGoldMultiplier, isLaborDay, isBuyOneGetOneEvent;
	}

	public static HolidayContent holidayContentsEnabled = new HolidayContent();
}
