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
	public static bool USE_CASH_FOR_VEHICLE_BUY = true;
	public static bool USE_TIMER_FOR_VEHICLE_BUY = true;
	public static bool USE_CASH_FOR_VEHICLE_UPGRADE = true;
	public static bool USE_TIMER_FOR_VEHICLE_UPGRADE = true;
	public static bool USE_CASH_FOR_WEAPON_BUY = true;
	public static bool USE_TIMER_FOR_WEAPON_BUY = true;
	public static bool USE_CASH_FOR_WEAPON_UPGRADE = true;
	public static bool USE_TIMER_FOR_WEAPON_UPGRADE = true;
	public static bool USE_CASH_FOR_VEHICLE_PARTS = true;
	public static bool USE_TIMER_FOR_VEHICLE_PARTS = true;

	// Guild-war multipliers: the same quantities GW_Manager reads from the balance's general keys.
	public static float GUILD_WAR_HP_MULTILIER { get { return Balance.Instance.GetGeneralData(170); } }
	public static float GUILD_WAR_AP_MULTILIER { get { return Balance.Instance.GetGeneralData(171); } }
	public static float GUILD_WAR_BUILDING_ATTACK_BONUS_0_PERCENT { get { return Balance.Instance.GetGeneralData(150); } }
	public static float GUILD_WAR_BUILDING_ATTACK_BONUS_1_PERCENT { get { return Balance.Instance.GetGeneralData(151); } }

	// Rewarded-video payouts for play counts below 150, from 150 and from 300.
	public static int REWARDED_VIDEO_CASH_LVL_1 = 1000;
	public static int REWARDED_VIDEO_CASH_LVL_20 = 2000;
	public static int REWARDED_VIDEO_CASH_LVL_40 = 3000;
	public static int REWARDED_VIDEO_GOLD_LVL_1 = 1;
	public static int REWARDED_VIDEO_GOLD_LVL_20 = 2;
	public static int REWARDED_VIDEO_GOLD_LVL_40 = 3;

	// Tokens per higher token: the ForgeCount the balance gives the bronze and silver tokens.
	public static int FORGE_TOKEN_BRONZE_TO_SILVER { get { return ItemDatas.GetDatas<TokenDatas>(eItemID.token_vehicle_bronze).ForgeCount; } }
	public static int FORGE_TOKEN_SILVER_TO_GOLD { get { return ItemDatas.GetDatas<TokenDatas>(eItemID.token_vehicle_silver).ForgeCount; } }

	// Items always written into the server's item strings, whatever their category.
	public static List<eItemID> SERVER_USER_SAVED_ITEMS = new List<eItemID>();
	public static List<eItemID> SERVER_GUILD_SAVED_ITEMS = new List<eItemID>();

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
