/// <summary>
/// The reward kinds the token and price screens count by. Each is the eItemID of the same name
/// (same value), so a RewardType and an eItemID convert into each other by a cast.
/// BUY_GUILD_ITEM is the eRewardType sent with a guild-item purchase.
/// </summary>
public enum RewardType
{
    none = eItemID.none,
    coin = eItemID.coin,
    gold = eItemID.gold,
    vehicle = eItemID.vehicle,
    weapon = eItemID.weapon,
    challengeTicket = eItemID.challengeTicket,
    enduranceTicket = eItemID.enduranceTicket,
    tier = eItemID.tier,
    forge = eItemID.forge,
    gameMode_challenge = eItemID.gameMode_challenge,
    gameMode_endurance = eItemID.gameMode_endurance,
    gameMode_explore = eItemID.gameMode_explore,
    token_vehicle_bronze = eItemID.token_vehicle_bronze,
    token_vehicle_silver = eItemID.token_vehicle_silver,
    token_vehicle_gold = eItemID.token_vehicle_gold,
    token_vehicle_upgrade_bronze = eItemID.token_vehicle_upgrade_bronze,
    token_vehicle_upgrade_silver = eItemID.token_vehicle_upgrade_silver,
    token_vehicle_upgrade_gold = eItemID.token_vehicle_upgrade_gold,
    token_vehicle_parts_bronze = eItemID.token_vehicle_parts_bronze,
    token_vehicle_parts_silver = eItemID.token_vehicle_parts_silver,
    token_vehicle_parts_gold = eItemID.token_vehicle_parts_gold,
    token_weapon_bronze = eItemID.token_weapon_bronze,
    token_weapon_silver = eItemID.token_weapon_silver,
    token_weapon_gold = eItemID.token_weapon_gold,
    token_weapon_upgrade_bronze = eItemID.token_weapon_upgrade_bronze,
    token_weapon_upgrade_silver = eItemID.token_weapon_upgrade_silver,
    token_weapon_upgrade_gold = eItemID.token_weapon_upgrade_gold,
    BUY_GUILD_ITEM = eRewardType.BuyGuildItem,
}
