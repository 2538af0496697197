/*
 * Turns a DItem, or a DMysteryBox, into the values the UI shows for it: a category, a category
 * label, a name, a tint colour, a signed effect string and a sprite enum. Every method is static
 * and the class declares no fields, so there is no shared state and no required call order; each
 * call reads only the object passed in. Most lookups switch on ItemID first, and several then
 * narrow the result by SpecialID, a weapon collection or a vehicle tier read from the same item.
 * Inputs that no switch case covers return a fixed default instead of throwing. Several methods
 * read their argument without a null check.
 */
using UnityEngine;

/// <summary>
/// Derives from ItemDatas and adds only static members. The inherited
/// ItemDatas.IsMultiplierModifierItem is used below to decide the effect-string format.
/// </summary>
public class ItemDatasClient : ItemDatas
{
	/// <summary>
	/// Maps an item's ItemID to its eItemCategory with one switch. Stacked case labels share a
	/// single return. The item must not be null, because ItemID is read without a check.
	/// </summary>
	public static eItemCategory GetItemCategoryByItemID (DItem item)
	{
		switch (item.ItemID)
		{
		// Each id in this block maps to the category with the same name. The ids further down
		// either map into a shared category or share one category with several other ids.
		case eItemID.coin:				return eItemCategory.cash;
		case eItemID.gold:				return eItemCategory.gold;
		case eItemID.mysteryBox:		return eItemCategory.mysteryBox;
		case eItemID.vehicle:			return eItemCategory.vehicle;
		case eItemID.weapon:			return eItemCategory.weapon;
		case eItemID.forge:				return eItemCategory.forge;
		case eItemID.bountySystem:		return eItemCategory.bountySystem;
		case eItemID.car_series:		return eItemCategory.car_series;
		case eItemID.bountyReward:		return eItemCategory.bountyReward;
		case eItemID.tier:				return eItemCategory.tier;
		case eItemID.iap:				return eItemCategory.iap;
		case eItemID.bundle:			return eItemCategory.bundle;
		case eItemID.vipPoint:			return eItemCategory.vipPoint;
		case eItemID.prestigePoint:		return eItemCategory.prestigePoint;
		case eItemID.gameMode_challenge:return eItemCategory.gameMode_challenge;
		case eItemID.gameMode_endurance:return eItemCategory.gameMode_endurance;
		case eItemID.gameMode_explore:	return eItemCategory.gameMode_explore;
		case eItemID.gameMode_turret:	return eItemCategory.gameMode_turret;
		case eItemID.gameMode_pvp:		return eItemCategory.gameMode_pvp;
		case eItemID.guild:				return eItemCategory.guild;
			
		// These ids do not have a category of their own name. noAds is grouped with iap purchases,
		// and specialVehicle is grouped with vehicle.
		case eItemID.noAds:				return eItemCategory.iap;
		case eItemID.specialVehicle:	return eItemCategory.vehicle;
		case eItemID.tokenConvert:		return eItemCategory.tokenConvert;
		case eItemID.video:				return eItemCategory.video;
				
		// All four ammo ids share one return. For example, ammo_rocket gives ammo the same way
		// ammo_minigun does.
		case eItemID.ammo_minigun:
		case eItemID.ammo_shotgun:
		case eItemID.ammo_rocket:
		case eItemID.ammo_rifle:
			return eItemCategory.ammo;

		// Fifteen token ids (five kinds, each in bronze, silver and gold) all fall through to
		// token. The blank lines between the groups hold no statement, so they do not end the
		// fall-through.
		case eItemID.token_vehicle_bronze:
		case eItemID.token_vehicle_silver:
		case eItemID.token_vehicle_gold:

		case eItemID.token_vehicle_upgrade_bronze:
		case eItemID.token_vehicle_upgrade_silver:
		case eItemID.token_vehicle_upgrade_gold:

		case eItemID.token_weapon_bronze:
		case eItemID.token_weapon_silver:
		case eItemID.token_weapon_gold:

		case eItemID.token_weapon_upgrade_bronze:
		case eItemID.token_weapon_upgrade_silver:
		case eItemID.token_weapon_upgrade_gold:

		case eItemID.token_vehicle_parts_bronze:
		case eItemID.token_vehicle_parts_silver:
		case eItemID.token_vehicle_parts_gold:
			return eItemCategory.token;
		
		// The six per-mode energy ids collapse into one energy category. The next two blocks do
		// the same for the unlimited and refill variants.
		case eItemID.energy_story:
		case eItemID.energy_challenge:
		case eItemID.energy_endurance:
		case eItemID.energy_pvp:
		case eItemID.energy_turret:
		case eItemID.energy_guild:
			return eItemCategory.energy;

		// Each unlimited-energy id maps to energyUnlimited, whatever game mode it names.
		case eItemID.unlimitedStoryEnergy:
		case eItemID.unlimitedTurretEnergy:
		case eItemID.unlimitedChallengeEnergy:
		case eItemID.unlimitedEnduranceEnergy:
		case eItemID.unlimitedPVPEnergy:
		case eItemID.unlimitedGuildEnergy:
			return eItemCategory.energyUnlimited;

		// Each refill-energy id maps to energyRefill, whatever game mode it names.
		case eItemID.refillStoryEnergy:
		case eItemID.refillTurretEnergy:
		case eItemID.refillChallengeEnergy:
		case eItemID.refillEnduranceEnergy:
		case eItemID.refillPVPEnergy:
		case eItemID.refillGuildEnergy:
			return eItemCategory.energyRefill;

		// Both skull ids share the skull category.
		case eItemID.bounty_skull_1:
		case eItemID.bounty_skull_2:
			return eItemCategory.skull;
		}

		// Any id without a case arrives here. eItemID.none returns none silently. Every other
		// unmatched id first logs an error naming the id, then also returns none. Callers
		// therefore see none in both cases and cannot tell the two apart from the return value.
		if (item.ItemID != eItemID.none)
			Debug.LogError("EZT AZ ITEM CATEGORY-T IS BOVITENI KELL!! - "+item.ItemID.ToString());
		
		return eItemCategory.none;
	}
	
	/// <summary>
	/// Null-tolerant name lookup. A null item gives string.Empty instead of an exception.
	/// </summary>
	public static string GetItemName (DItem item)
	{
		if (item != null)
		{
			return item.Name;
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Builds a display label for an item's category. A null item gives string.Empty. An unmatched
	/// category also gives string.Empty.
	/// </summary>
	public static string GetItemCategoryName (DItem item)
	{
		if (item == null)
			return string.Empty;

		// The category comes from IAPDatasExtensions.Category, not from GetItemCategoryByItemID
		// above. That is why socketable, guild and war categories, which GetItemCategoryByItemID
		// never returns, can reach this switch.
		eItemCategory cat = IAPDatasExtensions.Category (item);
		switch (cat)
		{
		// Some labels are fixed English literals and others are keys passed to RC4.Localize. cash,
		// gold and token all share the literal "Currency".
		case eItemCategory.cash:							return "Currency";
		case eItemCategory.gold:							return "Currency";
		
		case eItemCategory.ammo:							return "Ammo";
			
		case eItemCategory.token:							return "Currency";
		
		// Both socketable categories share one label.
		case eItemCategory.socketableGeneralItem:			return "Socketable Item";
		case eItemCategory.socketableWarItem:				return "Socketable Item";

		// The four user guild war categories share "War Item" with guildWarBuildingActiveItem,
		// which follows below. The other guild categories each have a label of their own.
		case eItemCategory.userGuildWarItem:				return "War Item";
		case eItemCategory.userGuildWarBuildingActiveItem:	return "War Item";
		case eItemCategory.userGuildWarBuildingRepairItem:	return "War Item";
		case eItemCategory.userGuildWarEnergyItem:			return "War Item";
		case eItemCategory.guildBannerItem:					return "Guild Banner Logo";
		case eItemCategory.guildWarItem:					return "Guild War Item";
		case eItemCategory.guildGeneralItem:				return "General Item";
		case eItemCategory.guildBadge:						return "Guild Badge";

		case eItemCategory.guildWarBuildingActiveItem:		return "War Item";
			
		// From here on, most labels are the string returned by RC4.Localize for the given key.
		// Renaming a key here means the matching text entry must also exist.
		case eItemCategory.bundle:							return RC4.Localize ("ITEM_bundle");
		case eItemCategory.mysteryBox:						return RC4.Localize ("IAP_mysterybox_general");
		case eItemCategory.forge:							return RC4.Localize ("ITEMCATEGORY_forging");
		case eItemCategory.bountySystem:					return RC4.Localize ("ITEM_bounty");
		case eItemCategory.bountyReward:					return RC4.Localize ("ITEM_bounty_reward");
		case eItemCategory.weapon:							return RC4.Localize ("LBL_weapon");
			
		case eItemCategory.gameMode_challenge:				return RC4.Localize ("LBL_challenge");
		case eItemCategory.gameMode_endurance:				return RC4.Localize ("LBL_endurance");
		case eItemCategory.gameMode_explore:				return RC4.Localize ("ITEMCATEGORY_scavenge_location");
		case eItemCategory.gameMode_turret:					return RC4.Localize ("ITEMCATEGORY_turret_location");
		case eItemCategory.gameMode_pvp:					return RC4.Localize ("PVP_navigation_title");
			
		case eItemCategory.tier:							return RC4.Localize ("ITEMCATEGORY_new_chapter");
		case eItemCategory.iap:								return RC4.Localize ("ITEMCATEGORY_package");
		// tokenConvert returns a lowercase literal and does not go through RC4.Localize.
		case eItemCategory.tokenConvert:					return "token converter";
		
		// energy, energyRefill and energyUnlimited each use a separate key. This matches the three
		// separate energy categories produced by GetItemCategoryByItemID.
		case eItemCategory.energy:							return RC4.Localize ("ITEMCATEGORY_key");
		case eItemCategory.energyRefill:					return RC4.Localize ("ITEMCATEGORY_key_refill");
		case eItemCategory.energyUnlimited:					return RC4.Localize ("ITEMCATEGORY_unlimited_keys");

		case eItemCategory.video:							return RC4.Localize ("ITEMCATEGORY_video");

		case eItemCategory.vehicle:							return RC4.Localize ("ITEM_car");

		case eItemCategory.skull:							return RC4.Localize ("ITEMCATEGORY_skull");
			
		case eItemCategory.vipPoint:						return RC4.Localize ("ITEM_vip_point");
		case eItemCategory.prestigePoint:					return RC4.Localize ("ITEM_prestige_point");
		}
		
		// Same fallback rule as in GetItemCategoryByItemID. none yields an empty label silently.
		// Any other unlisted category is logged as an error before the empty label is returned.
		if (cat != eItemCategory.none)
			Debug.LogError("EZT A CATEGORY-T IS BOVITENI KELL!! - "+cat.ToString());
		
		return string.Empty;
	}

	/// <summary>
	/// Chooses a tint in two stages. ItemID is checked first for tokens and the two currencies.
	/// Only when that finds nothing is the item's Category checked for socketable items. The item
	/// must be non-null. Unity's three-argument Color constructor sets alpha to 1.
	/// </summary>
	public static Color GetItemColor (DItem item)
	{
		switch (item.ItemID)
		{
		// Bronze tokens from all five token kinds share one tint. Components are written as
		// value/255, so 210/255 is about 0.82.
		case eItemID.token_vehicle_bronze:
		case eItemID.token_vehicle_upgrade_bronze:
		case eItemID.token_weapon_bronze:
		case eItemID.token_weapon_upgrade_bronze:
		case eItemID.token_vehicle_parts_bronze:
			return new Color(210/255.0f, 190/255.0f, 170/255.0f);
		// coin is tinted like the silver tokens.
		case eItemID.token_vehicle_silver:
		case eItemID.token_vehicle_upgrade_silver:
		case eItemID.token_weapon_silver:
		case eItemID.token_weapon_upgrade_silver:
		case eItemID.token_vehicle_parts_silver:
		case eItemID.coin:
			return new Color(230/255.0f, 230/255.0f, 240/255.0f);
		// gold is tinted like the gold tokens.
		case eItemID.token_vehicle_gold:
		case eItemID.token_vehicle_upgrade_gold:
		case eItemID.token_weapon_gold:
		case eItemID.token_weapon_upgrade_gold:
		case eItemID.token_vehicle_parts_gold:
		case eItemID.gold:
			return new Color(220/255.0f, 1.275f, 140/255.0f);
		}
		
		// This point is reached only by ids not listed in the first switch. The second switch
		// reads item.Category rather than calling GetItemCategoryByItemID.
		eItemCategory cat = item.Category;
		
		switch (cat)
		{
		// Both socketable categories use the same six-step palette, indexed from SpecialID.
		case eItemCategory.socketableGeneralItem:
		case eItemCategory.socketableWarItem:
		{
			
			// Folds SpecialID into the range 1 to 6. For example, SpecialID 8 gives (7 % 6) + 1 =
			// 2, and SpecialID 6 gives (5 % 6) + 1 = 6. Because C#'s % keeps the sign of the
			// dividend, SpecialID 0 gives (-1 % 6) + 1 = 0, which falls to the default case.
			int diameterIndex = (item.SpecialID - 1)%6+1;
			switch (diameterIndex)
			{
				case 1: return new Color(200/255f, 255/255f, 200/255f);
				case 2: return new Color(100/255f, 0.9f, 100/255f);
				case 3: return new Color(150/255f, 0.75f, 220/255f);
				case 4: return new Color(200/255f, 0.85f, 50/255f);
				case 5: return new Color(230/255f, 0.5f, 200/255f);
				case 6: return new Color(240/255f, 1.15f, 100/255f);
				// Reached when the folded index is outside 1 to 6. It returns the same colour as
				// the final fallback below.
				default: return new Color(240/255f, 306/255f, 240/255f);
			}
		}
		}
		
		// Every item that neither switch handles gets this default tint.
		return new Color(240/255f, 306/255f, 240/255f);
	}

	/// <summary>
	/// Forwards to IAPDatasExtensions.Description and adds nothing of its own.
	/// </summary>
	public static string GetItemUsedForString (DItem item)
	{
		return IAPDatasExtensions.Description (item);
	}

	/// <summary>
	/// Forwards to IAPDatasExtensions.Description2 and adds nothing of its own.
	/// </summary>
	public static string GetItemHowToGetString (DItem item)
	{
		return IAPDatasExtensions.Description2 (item);
	}

	/// <summary>
	/// Formats an item's effect value as a signed display string. A null item or an effect of
	/// exactly 0 yields string.Empty.
	/// </summary>
	public static string GetSocketEffectString (DItem item)
	{
		if (item != null)
		{
			// Multiplier-type modifiers get a trailing percent sign. All other modifiers show the
			// bare number.
			bool isItMultiplier = ItemDatas.IsMultiplierModifierItem (item.ItemID);

			float effect = item.GetEffectValue();
			
			// Exact float comparison. Only a value of exactly 0 skips formatting. Anything
			// non-zero, however small, goes on to be formatted.
			if (effect != 0)
			{
				if (isItMultiplier)
				{
					// A positive value gets an explicit "+". The (int) cast truncates toward zero,
					// so 12.7 becomes "+12%", and 0.4 passes the non-zero check but is formatted
					// from 0.
					if (effect > 0)
						return string.Format("+{0}%", Util.FormatCash ((int)effect, false));
					else
						return string.Format("{0}%", Util.FormatCash ((int)effect, false));
				}
				else
				{
					// The negative branch adds no prefix of its own, so any minus sign comes from
					// what Util.FormatCash returns. For example, -3.9 truncates to -3 before
					// formatting.
					if (effect > 0)
						return string.Format("+{0}", Util.FormatCash ((int)effect, false));
					else
						return string.Format("{0}", Util.FormatCash ((int)effect, false));
				}
			}
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Chooses the sprite for a mystery box from its Type. The large flag picks between two
	/// parallel switches, so a new box type has to be added to both to behave the same at both
	/// sizes. mystery must not be null.
	/// </summary>
	public static ZZSpriteData.eZZSprite GetSpriteData (DMysteryBox mystery, bool large = false)
	{
		if (large)
		{
			switch (mystery.Type)
			{
				case DMysteryBox.eType.s_box:				return ZZSpriteData.eZZSprite.mysterybox_bronze_large;
				case DMysteryBox.eType.m_box:				return ZZSpriteData.eZZSprite.mysterybox_basic_large;
				// l_box reuses the car-token box sprite, the same one car_token_box gets two lines
				// below.
				case DMysteryBox.eType.l_box:				return ZZSpriteData.eZZSprite.mysterybox_car_token_large;
				case DMysteryBox.eType.xl_box:				return ZZSpriteData.eZZSprite.mysterybox_silver_large;
				case DMysteryBox.eType.xxl_box:				return ZZSpriteData.eZZSprite.mysterybox_gold_large;
				case DMysteryBox.eType.car_part_token_box:	return ZZSpriteData.eZZSprite.mysterybox_car_part_token_large;
				case DMysteryBox.eType.car_upgrade_token_box:	return ZZSpriteData.eZZSprite.mysterybox_car_upgrade_token_large;
				case DMysteryBox.eType.car_token_box:		return ZZSpriteData.eZZSprite.mysterybox_car_token_large;
				case DMysteryBox.eType.weapon_token_box:		return ZZSpriteData.eZZSprite.mysterybox_weapon_token_large;
				case DMysteryBox.eType.weapon_upgrade_token_box:return ZZSpriteData.eZZSprite.mysterybox_weapon_upgrade_token_large;
				case DMysteryBox.eType.ammo_box:			return ZZSpriteData.eZZSprite.icon_ammo_box_large;
				case DMysteryBox.eType.giant_loot:			return ZZSpriteData.eZZSprite.giant_loot_large;
				case DMysteryBox.eType.epic_loot:			return ZZSpriteData.eZZSprite.epic_loot_large;
				case DMysteryBox.eType.legendary_loot:		return ZZSpriteData.eZZSprite.legendary_loot_large;
				case DMysteryBox.eType.random_loot:			return ZZSpriteData.eZZSprite.random_loot_large;
				case DMysteryBox.eType.war_reward_box:		return ZZSpriteData.eZZSprite.mysterybox_guildwar_winnerreward_large;
				case DMysteryBox.eType.item_box:			return ZZSpriteData.eZZSprite.mysterybox_guildwar_item_large;
				case DMysteryBox.eType.war_box:				return ZZSpriteData.eZZSprite.mysterybox_guildwar_legendaryitem_large;
				// battle_reward_box has no sprite of its own and reuses the giant_loot one.
				case DMysteryBox.eType.battle_reward_box:	return ZZSpriteData.eZZSprite.giant_loot_large;
				// Unlisted box types fall back to the basic box sprite instead of failing.
				default:									return ZZSpriteData.eZZSprite.mysterybox_basic_large;
			}
		}
		else
		{
			switch (mystery.Type)
			{
				// Small-size mirror of the switch above. It has the same cases and the same
				// sharing, without the _large suffix.
				case DMysteryBox.eType.s_box:				return ZZSpriteData.eZZSprite.mysterybox_bronze;
				case DMysteryBox.eType.m_box:				return ZZSpriteData.eZZSprite.mysterybox_basic;
				case DMysteryBox.eType.l_box:				return ZZSpriteData.eZZSprite.mysterybox_car_token;
				case DMysteryBox.eType.xl_box:				return ZZSpriteData.eZZSprite.mysterybox_silver;
				case DMysteryBox.eType.xxl_box:				return ZZSpriteData.eZZSprite.mysterybox_gold;
				case DMysteryBox.eType.car_part_token_box:	return ZZSpriteData.eZZSprite.mysterybox_car_part_token;
				case DMysteryBox.eType.car_upgrade_token_box:	return ZZSpriteData.eZZSprite.mysterybox_car_upgrade_token;
				case DMysteryBox.eType.car_token_box:		return ZZSpriteData.eZZSprite.mysterybox_car_token;
				case DMysteryBox.eType.weapon_token_box:	return ZZSpriteData.eZZSprite.mysterybox_weapon_token;
				case DMysteryBox.eType.weapon_upgrade_token_box:return ZZSpriteData.eZZSprite.mysterybox_weapon_upgrade_token;
				case DMysteryBox.eType.ammo_box:			return ZZSpriteData.eZZSprite.icon_ammo_box;
				case DMysteryBox.eType.giant_loot:			return ZZSpriteData.eZZSprite.giant_loot;
				case DMysteryBox.eType.epic_loot:			return ZZSpriteData.eZZSprite.epic_loot;
				case DMysteryBox.eType.legendary_loot:		return ZZSpriteData.eZZSprite.legendary_loot;
				case DMysteryBox.eType.random_loot:			return ZZSpriteData.eZZSprite.random_loot;
				case DMysteryBox.eType.war_reward_box:		return ZZSpriteData.eZZSprite.mysterybox_guildwar_winnerreward;
				case DMysteryBox.eType.item_box:			return ZZSpriteData.eZZSprite.mysterybox_guildwar_item;
				case DMysteryBox.eType.war_box:				return ZZSpriteData.eZZSprite.mysterybox_guildwar_legendaryitem;
				case DMysteryBox.eType.battle_reward_box:	return ZZSpriteData.eZZSprite.giant_loot;
				default:									return ZZSpriteData.eZZSprite.mysterybox_basic;
			}
		}
	}
	
	
	/// <summary>
	/// Picks a reward icon by ItemID. Many modifier ids are then refined by SpecialID, weapon
	/// collection or vehicle tier. Any path that finds no sprite breaks out and ends at the final
	/// cash_big return. isBig defaults to true, and only some cases read it.
	/// </summary>
	public static ZZSpriteData.eZZSprite GetRewardIcon (DItem item, bool isBig = true)
	{
		switch (item.ItemID)
		{
		// The ammo ids ignore isBig. ammo_rocket has no case here, so it reaches the final
		// cash_big return.
		case eItemID.ammo_minigun:		return ZZSpriteData.eZZSprite.ammo_minigun;
		case eItemID.ammo_rifle:		return ZZSpriteData.eZZSprite.ammo_rifle;
		case eItemID.ammo_shotgun:		return ZZSpriteData.eZZSprite.ammo_shotgun;
			
		// coin and gold choose between the big and small sprite using isBig.
		case eItemID.coin:				return isBig ? ZZSpriteData.eZZSprite.cash_big : ZZSpriteData.eZZSprite.cash;
		case eItemID.gold:				return isBig ? ZZSpriteData.eZZSprite.gold_big : ZZSpriteData.eZZSprite.gold;
		// Ticket ids always return their big sprite, whatever isBig is.
		case eItemID.challengeTicket:	return ZZSpriteData.eZZSprite.challengeTicket_big;
		case eItemID.enduranceTicket:	return ZZSpriteData.eZZSprite.enduranceTicket_big;
			
		// Every token id has a big and a small sprite named by tier and kind. isBig selects
		// between them.
		case eItemID.token_vehicle_bronze:			return isBig ? ZZSpriteData.eZZSprite.token_bronze_vehicle_big : ZZSpriteData.eZZSprite.token_bronze_vehicle;
		case eItemID.token_vehicle_silver:			return isBig ? ZZSpriteData.eZZSprite.token_silver_vehicle_big : ZZSpriteData.eZZSprite.token_silver_vehicle;
		case eItemID.token_vehicle_gold:			return isBig ? ZZSpriteData.eZZSprite.token_gold_vehicle_big : ZZSpriteData.eZZSprite.token_gold_vehicle;
			
		case eItemID.token_vehicle_upgrade_bronze:	return isBig ? ZZSpriteData.eZZSprite.token_bronze_CarUpgrade_big : ZZSpriteData.eZZSprite.token_bronze_CarUpgrade;
		case eItemID.token_vehicle_upgrade_silver:	return isBig ? ZZSpriteData.eZZSprite.token_silver_CarUpgrade_big : ZZSpriteData.eZZSprite.token_silver_CarUpgrade;
		case eItemID.token_vehicle_upgrade_gold:	return isBig ? ZZSpriteData.eZZSprite.token_gold_CarUpgrade_big : ZZSpriteData.eZZSprite.token_gold_CarUpgrade;
			
		case eItemID.token_vehicle_parts_bronze:	return isBig ? ZZSpriteData.eZZSprite.token_bronze_spareParts_big : ZZSpriteData.eZZSprite.token_bronze_spareParts;
		case eItemID.token_vehicle_parts_silver:	return isBig ? ZZSpriteData.eZZSprite.token_silver_spareParts_big : ZZSpriteData.eZZSprite.token_silver_spareParts;
		case eItemID.token_vehicle_parts_gold:		return isBig ? ZZSpriteData.eZZSprite.token_gold_spareParts_big : ZZSpriteData.eZZSprite.token_gold_spareParts;
			
		case eItemID.token_weapon_bronze:			return isBig ? ZZSpriteData.eZZSprite.token_bronze_weapon_big : ZZSpriteData.eZZSprite.token_bronze_weapon;
		case eItemID.token_weapon_silver:			return isBig ? ZZSpriteData.eZZSprite.token_silver_weapon_big : ZZSpriteData.eZZSprite.token_silver_weapon;
		case eItemID.token_weapon_gold:				return isBig ? ZZSpriteData.eZZSprite.token_gold_weapon_big : ZZSpriteData.eZZSprite.token_gold_weapon;
			
		case eItemID.token_weapon_upgrade_bronze:	return isBig ? ZZSpriteData.eZZSprite.token_bronze_weaponUpgrade_big : ZZSpriteData.eZZSprite.token_bronze_weaponUpgrade;
		case eItemID.token_weapon_upgrade_silver:	return isBig ? ZZSpriteData.eZZSprite.token_silver_weaponUpgrade_big : ZZSpriteData.eZZSprite.token_silver_weaponUpgrade;
		case eItemID.token_weapon_upgrade_gold:		return isBig ? ZZSpriteData.eZZSprite.token_gold_weaponUpgrade_big : ZZSpriteData.eZZSprite.token_gold_weaponUpgrade;
		
		// The four timer tickets reuse the small loot-box sprites that GetSpriteData returns for
		// giant, epic, legendary and random loot.
		case eItemID.timerTicket0:					return ZZSpriteData.eZZSprite.giant_loot;
		case eItemID.timerTicket1:					return ZZSpriteData.eZZSprite.epic_loot;
		case eItemID.timerTicket2:					return ZZSpriteData.eZZSprite.legendary_loot;
		case eItemID.timerTicket3:					return ZZSpriteData.eZZSprite.random_loot;
			
		// doubleCoin and doubleCoinTime share the same pair of sprites.
		case eItemID.doubleCoin:					return isBig ? ZZSpriteData.eZZSprite.icon_double_cash_big : ZZSpriteData.eZZSprite.icon_double_cash;
		case eItemID.doubleCoinTime:				return isBig ? ZZSpriteData.eZZSprite.icon_double_cash_big : ZZSpriteData.eZZSprite.icon_double_cash;
		// In this entry and many below, both sides of the ternary name the same _big sprite, so
		// isBig makes no difference for them.
		case eItemID.noAds:							return isBig ? ZZSpriteData.eZZSprite.icon_no_ads_big : ZZSpriteData.eZZSprite.icon_no_ads_big;
		case eItemID.forge:							return isBig ? ZZSpriteData.eZZSprite.upgrade_big : ZZSpriteData.eZZSprite.upgrade_big;
			
		// The energy, refill and unlimited groups use the same per-mode icon. The three kinds of
		// each mode cannot be told apart by icon.
		case eItemID.energy_story:					return isBig ? ZZSpriteData.eZZSprite.icon_energy_story_big : ZZSpriteData.eZZSprite.icon_energy_story_big;
		case eItemID.energy_turret:					return isBig ? ZZSpriteData.eZZSprite.icon_energy_turret_big : ZZSpriteData.eZZSprite.icon_energy_turret_big;
		case eItemID.energy_challenge:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_challenge_big : ZZSpriteData.eZZSprite.icon_energy_challenge_big;
		case eItemID.energy_endurance:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_endurance_big : ZZSpriteData.eZZSprite.icon_energy_endurance_big;
		case eItemID.energy_pvp:					return isBig ? ZZSpriteData.eZZSprite.icon_energy_pvp_big : ZZSpriteData.eZZSprite.icon_energy_pvp_big;
		// Guild energy reuses the turret energy icon. The guild refill and unlimited entries below
		// do the same.
		case eItemID.energy_guild:					return isBig ? ZZSpriteData.eZZSprite.icon_energy_turret_big : ZZSpriteData.eZZSprite.icon_energy_turret_big;
			
		case eItemID.refillStoryEnergy:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_story_big : ZZSpriteData.eZZSprite.icon_energy_story_big;
		case eItemID.refillTurretEnergy:			return isBig ? ZZSpriteData.eZZSprite.icon_energy_turret_big : ZZSpriteData.eZZSprite.icon_energy_turret_big;
		case eItemID.refillChallengeEnergy:			return isBig ? ZZSpriteData.eZZSprite.icon_energy_challenge_big : ZZSpriteData.eZZSprite.icon_energy_challenge_big;
		case eItemID.refillEnduranceEnergy:			return isBig ? ZZSpriteData.eZZSprite.icon_energy_endurance_big : ZZSpriteData.eZZSprite.icon_energy_endurance_big;
		case eItemID.refillPVPEnergy:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_pvp_big : ZZSpriteData.eZZSprite.icon_energy_pvp_big;
		case eItemID.refillGuildEnergy:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_turret_big : ZZSpriteData.eZZSprite.icon_energy_turret_big;
		
		case eItemID.unlimitedStoryEnergy:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_story_big : ZZSpriteData.eZZSprite.icon_energy_story_big;
		case eItemID.unlimitedTurretEnergy:			return isBig ? ZZSpriteData.eZZSprite.icon_energy_turret_big : ZZSpriteData.eZZSprite.icon_energy_turret_big;
		case eItemID.unlimitedChallengeEnergy:			return isBig ? ZZSpriteData.eZZSprite.icon_energy_challenge_big : ZZSpriteData.eZZSprite.icon_energy_challenge_big;
		case eItemID.unlimitedEnduranceEnergy:			return isBig ? ZZSpriteData.eZZSprite.icon_energy_endurance_big : ZZSpriteData.eZZSprite.icon_energy_endurance_big;
		case eItemID.unlimitedPVPEnergy:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_pvp_big : ZZSpriteData.eZZSprite.icon_energy_pvp_big;
		case eItemID.unlimitedGuildEnergy:				return isBig ? ZZSpriteData.eZZSprite.icon_energy_turret_big : ZZSpriteData.eZZSprite.icon_energy_turret_big;
			
		case eItemID.gameMode_challenge:			return isBig ? ZZSpriteData.eZZSprite.icon_modeChallenge_big : ZZSpriteData.eZZSprite.icon_modeChallenge_big;
		case eItemID.gameMode_endurance:			return isBig ? ZZSpriteData.eZZSprite.icon_modeEndurance_big : ZZSpriteData.eZZSprite.icon_modeEndurance_big;
		case eItemID.gameMode_explore:				return isBig ? ZZSpriteData.eZZSprite.icon_modeExplore_big : ZZSpriteData.eZZSprite.icon_modeExplore_big;
		case eItemID.gameMode_turret:				return isBig ? ZZSpriteData.eZZSprite.icon_modeTurret_big : ZZSpriteData.eZZSprite.icon_modeTurret_big;
		case eItemID.gameMode_pvp:					return isBig ? ZZSpriteData.eZZSprite.icon_modePVP_big : ZZSpriteData.eZZSprite.icon_modePVP_big;
		// guild shares the PVP mode icon.
		case eItemID.guild:							return isBig ? ZZSpriteData.eZZSprite.icon_modePVP_big : ZZSpriteData.eZZSprite.icon_modePVP_big;
			
		// bountySystem and bounty_skull_1 both show skull 6. bounty_skull_2 shows skull 5.
		case eItemID.bountySystem:					return ZZSpriteData.eZZSprite.icon_skull_6;
		case eItemID.bounty_skull_1:				return ZZSpriteData.eZZSprite.icon_skull_6;
		case eItemID.bounty_skull_2:				return ZZSpriteData.eZZSprite.icon_skull_5;
			
		case eItemID.car_series:					return ZZSpriteData.eZZSprite.icon_car_category_muscle;
			
		case eItemID.mysteryBox:					return ZZSpriteData.eZZSprite.mysterybox_basic;
			
		case eItemID.vipPoint:						return ZZSpriteData.eZZSprite.icon_vip_badge;
		case eItemID.prestigePoint:					return isBig ? ZZSpriteData.eZZSprite.icon_vipParticle_big : ZZSpriteData.eZZSprite.icon_vipParticle;

		// Both hit-point modifier ids branch on the weapon collection the item targets, then on
		// SpecialID. Each collection owns its own SpecialID range: none 19 to 24, rifle 1 to 6,
		// shotgun 7 to 12, minigun 13 to 18. For example, shotgun with SpecialID 9 gives shotgun3,
		// while rifle with SpecialID 9 matches nothing and ends at cash_big.
		case eItemID.modifier_battle_hitPointAdd:
		case eItemID.modifier_battle_hitPointPercentage:
		{
			switch (item.GetAgainstWeaponCollection())
			{
			case eWeaponCollection.none:
				switch (item.SpecialID)
				{
				case 19: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint1;
				case 20: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint2;
				case 21: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint3;
				case 22: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint4;
				case 23: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint5;
				case 24: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint6;
				}
				// This break only leaves the inner SpecialID switch. The break further down is
				// what leaves the outer case, since C# does not allow falling through into the
				// next case label.
				break;

			case eWeaponCollection.rifle:
				switch (item.SpecialID)
				{
				case 1: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_rifle1;
				case 2: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_rifle2;
				case 3: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_rifle3;
				case 4: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_rifle4;
				case 5: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_rifle5;
				case 6: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_rifle6;
				}
				break;

			case eWeaponCollection.shotgun:
				switch (item.SpecialID)
				{
				case 7: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_shotgun1;
				case 8: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_shotgun2;
				case 9: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_shotgun3;
				case 10: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_shotgun4;
				case 11: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_shotgun5;
				case 12: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_shotgun6;
				}
				break;

			case eWeaponCollection.minigun:
				switch (item.SpecialID)
				{
				case 13: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_minigun1;
				case 14: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_minigun2;
				case 15: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_minigun3;
				case 16: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_minigun4;
				case 17: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_minigun5;
				case 18: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_against_minigun6;
				}
				break;
			}

			// Reached when the collection or SpecialID had no match. Control then goes to the
			// final cash_big return.
			break;
		}
		// SpecialID 1 to 6 selects sprite 1 to 6. Any other value breaks out to cash_big.
		case eItemID.modifier_battle_hitPointsAdd_afterEnemyDodge:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_when_enemy_dodge1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_when_enemy_dodge2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_when_enemy_dodge3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_when_enemy_dodge4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_when_enemy_dodge5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_hitPoint_when_enemy_dodge6;
			}
			break;
		case eItemID.modifier_battle_attackAdd:
		case eItemID.modifier_battle_attackPercentage:
				
			// Attack modifiers are split by target vehicle tier, each tier owning six SpecialIDs:
			// tier1 1 to 6, tier2 7 to 12, tier3 13 to 18, tier4 19 to 24. For example, tier3 with
			// SpecialID 14 gives class3Car2. GetAgainstVehicleTier is called twice, once for the
			// test and once for the switch.
			if (item.GetAgainstVehicleTier() != eTier.none)
			{
                                switch (item.GetAgainstVehicleTier())
				{
				case eTier.tier1:
					switch (item.SpecialID)
					{
					case 1: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class1Car1;
					case 2: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class1Car2;
					case 3: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class1Car3;
					case 4: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class1Car4;
					case 5: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class1Car5;
					case 6: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class1Car6;
					}
					break;
				case eTier.tier2:
					switch (item.SpecialID)
					{
					case 7: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class2Car1;
					case 8: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class2Car2;
					case 9: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class2Car3;
					case 10: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class2Car4;
					case 11: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class2Car5;
					case 12: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class2Car6;
					}
					break;
				case eTier.tier3:
					switch (item.SpecialID)
					{
					case 13: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class3Car1;
					case 14: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class3Car2;
					case 15: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class3Car3;
					case 16: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class3Car4;
					case 17: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class3Car5;
					case 18: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class3Car6;
					}
					break;
				case eTier.tier4:
					switch (item.SpecialID)
					{
					case 19: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class4Car1;
					case 20: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class4Car2;
					case 21: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class4Car3;
					case 22: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class4Car4;
					case 23: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class4Car5;
					case 24: return ZZSpriteData.eZZSprite.modifier_increase_attack_against_class4Car6;
					}
					break;
				}
			}
			else
			{
				// When no vehicle tier is set, ammo_minigun is returned whichever weapon
				// collection the item names, because both branches return it.
				if (item.GetAgainstWeaponCollection() != eWeaponCollection.none)
				{
					return ZZSpriteData.eZZSprite.ammo_minigun;
				}
				else
				{
					return ZZSpriteData.eZZSprite.ammo_minigun;
				}
			}
			// Reached only when a tier is set but SpecialID lies outside that tier's range, or the
			// tier is not one of the four listed.
			break;
		// This case and the chance-based ones after it share one pattern. SpecialID 1 to 6 maps to
		// the sprite with suffix 1 to 6, and any other value breaks out to cash_big.
		case eItemID.modifier_battle_dodgeChance:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance6;
			}
			break;
		case eItemID.modifier_battle_criticalChance:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance6;
			}
			break;
		case eItemID.modifier_battle_criticalChance_afterDodge:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_after_dodge1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_after_dodge2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_after_dodge3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_after_dodge4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_after_dodge5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_after_dodge6;
			}
			break;
		case eItemID.modifier_battle_counterChance:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance6;
			}
			break;
		case eItemID.modifier_battle_counterChance_whenEnemyCrits:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_after_enemy_critical1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_after_enemy_critical2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_after_enemy_critical3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_after_enemy_critical4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_after_enemy_critical5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_after_enemy_critical6;
			}
			break;
		case eItemID.modifier_battle_dodgeChance_increasePerTurn:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance_every_turn1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance_every_turn2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance_every_turn3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance_every_turn4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance_every_turn5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_dodge_chance_every_turn6;
			}
			break;
		case eItemID.modifier_battle_criticalChance_increasePerTurn:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_every_turn1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_every_turn2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_every_turn3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_every_turn4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_every_turn5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_critical_chance_every_turn6;
			}
			break;
		case eItemID.modifier_battle_counterChance_increasePerTurn:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_every_turn1;
			case 2: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_every_turn2;
			case 3: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_every_turn3;
			case 4: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_every_turn4;
			case 5: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_every_turn5;
			case 6: return ZZSpriteData.eZZSprite.modifier_increase_counter_chance_every_turn6;
			}
			break;
		// The vehicle modifiers below follow the same SpecialID 1 to 6 pattern as the battle
		// modifiers above.
		case eItemID.modifier_vhc_cashMultiplier:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_cash1;
			case 2: return ZZSpriteData.eZZSprite.item_add_cash2;
			case 3: return ZZSpriteData.eZZSprite.item_add_cash3;
			case 4: return ZZSpriteData.eZZSprite.item_add_cash4;
			case 5: return ZZSpriteData.eZZSprite.item_add_cash5;
			case 6: return ZZSpriteData.eZZSprite.item_add_cash6;
			}
			break;
		case eItemID.modifier_vhc_scoreMultiplier:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_score1;
			case 2: return ZZSpriteData.eZZSprite.item_add_score2;
			case 3: return ZZSpriteData.eZZSprite.item_add_score3;
			case 4: return ZZSpriteData.eZZSprite.item_add_score4;
			case 5: return ZZSpriteData.eZZSprite.item_add_score5;
			case 6: return ZZSpriteData.eZZSprite.item_add_score6;
			}
			break;
		case eItemID.modifier_vhc_comboTimeAdd:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_combo_time1;
			case 2: return ZZSpriteData.eZZSprite.item_add_combo_time2;
			case 3: return ZZSpriteData.eZZSprite.item_add_combo_time3;
			case 4: return ZZSpriteData.eZZSprite.item_add_combo_time4;
			case 5: return ZZSpriteData.eZZSprite.item_add_combo_time5;
			case 6: return ZZSpriteData.eZZSprite.item_add_combo_time6;
			}
			break;
		case eItemID.modifier_vhc_hitResistMultiplier:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_hit_resist1;
			case 2: return ZZSpriteData.eZZSprite.item_add_hit_resist2;
			case 3: return ZZSpriteData.eZZSprite.item_add_hit_resist3;
			case 4: return ZZSpriteData.eZZSprite.item_add_hit_resist4;
			case 5: return ZZSpriteData.eZZSprite.item_add_hit_resist5;
			case 6: return ZZSpriteData.eZZSprite.item_add_hit_resist6;
			}
			break;
		case eItemID.modifier_vhc_speedAdd:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_speed1;
			case 2: return ZZSpriteData.eZZSprite.item_add_speed2;
			case 3: return ZZSpriteData.eZZSprite.item_add_speed3;
			case 4: return ZZSpriteData.eZZSprite.item_add_speed4;
			case 5: return ZZSpriteData.eZZSprite.item_add_speed5;
			case 6: return ZZSpriteData.eZZSprite.item_add_speed6;
			}
			break;
		// Beast-mode time and beast-mode speed share the beast_time sprites.
		case eItemID.modifier_vhc_beastModeTimeAdd:
		case eItemID.modifier_vhc_beastModeSpeedMultiplier:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_beast_time1;
			case 2: return ZZSpriteData.eZZSprite.item_add_beast_time2;
			case 3: return ZZSpriteData.eZZSprite.item_add_beast_time3;
			case 4: return ZZSpriteData.eZZSprite.item_add_beast_time4;
			case 5: return ZZSpriteData.eZZSprite.item_add_beast_time5;
			case 6: return ZZSpriteData.eZZSprite.item_add_beast_time6;
			}
			break;
		// The PVP modifiers use the same SpecialID 1 to 6 mapping.
		case eItemID.modifier_PVP_winPointsAdd:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_pvp_score1;
			case 2: return ZZSpriteData.eZZSprite.item_add_pvp_score2;
			case 3: return ZZSpriteData.eZZSprite.item_add_pvp_score3;
			case 4: return ZZSpriteData.eZZSprite.item_add_pvp_score4;
			case 5: return ZZSpriteData.eZZSprite.item_add_pvp_score5;
			case 6: return ZZSpriteData.eZZSprite.item_add_pvp_score6;
			}
			break;
		case eItemID.modifier_PVP_prestigeAdd:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_add_pvp_prestige1;
			case 2: return ZZSpriteData.eZZSprite.item_add_pvp_prestige2;
			case 3: return ZZSpriteData.eZZSprite.item_add_pvp_prestige3;
			case 4: return ZZSpriteData.eZZSprite.item_add_pvp_prestige4;
			case 5: return ZZSpriteData.eZZSprite.item_add_pvp_prestige5;
			case 6: return ZZSpriteData.eZZSprite.item_add_pvp_prestige6;
			}
			break;
		// nameChanger has a single sprite and does not read SpecialID.
		case eItemID.nameChanger:
			return ZZSpriteData.eZZSprite.item_name_changer;
		// Guild war kits have only three levels, so only SpecialID 1 to 3 maps to a sprite.
		case eItemID.user_guild_war_defense_repair_kit:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_building_repair1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_building_repair2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_building_repair3;
			}
			break;
        // Both defense-trap ids share the three trap sprites.
        case eItemID.guid_war_defense_trap:
		case eItemID.user_guild_war_defense_trap:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_defense_trap1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_defense_trap2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_defense_trap3;
			}
			break;
		case eItemID.user_guild_war_battle_energy_kit:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_add_energy1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_add_energy2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_add_energy3;
			}
			break;
		case eItemID.guild_name_changer:
			return ZZSpriteData.eZZSprite.item_gw_guild_name_changer;
		// The guild war player buffs have five levels, SpecialID 1 to 5. SpecialID 6 or more falls
		// through to cash_big.
		case eItemID.guild_war_hitpointPercentage:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_add_player_hitpont1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_add_player_hitpont2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_add_player_hitpont3;
			case 4: return ZZSpriteData.eZZSprite.item_gw_add_player_hitpont4;
			case 5: return ZZSpriteData.eZZSprite.item_gw_add_player_hitpont5;
			}
			break;
		// Both sabotage kit ids reuse the defense-trap sprites rather than having sprites of their
		// own.
		case eItemID.guild_war_sabotage_kit:
		case eItemID.user_guild_war_sabotage_kit:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_defense_trap1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_defense_trap2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_defense_trap3;
			}
			break;
		case eItemID.guild_war_attackPercentage:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_add_player_attack1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_add_player_attack2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_add_player_attack3;
			case 4: return ZZSpriteData.eZZSprite.item_gw_add_player_attack4;
			case 5: return ZZSpriteData.eZZSprite.item_gw_add_player_attack5;
			}
			break;
		case eItemID.guild_war_critical_chance:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_add_player_critical1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_add_player_critical2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_add_player_critical3;
			case 4: return ZZSpriteData.eZZSprite.item_gw_add_player_critical4;
			case 5: return ZZSpriteData.eZZSprite.item_gw_add_player_critical5;
			}
			break;
		case eItemID.guild_war_dodge_chance:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_add_player_dodge1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_add_player_dodge2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_add_player_dodge3;
			case 4: return ZZSpriteData.eZZSprite.item_gw_add_player_dodge4;
			case 5: return ZZSpriteData.eZZSprite.item_gw_add_player_dodge5;
			}
			break;
		case eItemID.guild_war_counter_chance:
			switch (item.SpecialID)
			{
			case 1: return ZZSpriteData.eZZSprite.item_gw_add_player_counter1;
			case 2: return ZZSpriteData.eZZSprite.item_gw_add_player_counter2;
			case 3: return ZZSpriteData.eZZSprite.item_gw_add_player_counter3;
			case 4: return ZZSpriteData.eZZSprite.item_gw_add_player_counter4;
			case 5: return ZZSpriteData.eZZSprite.item_gw_add_player_counter5;
			}
			break;
		}

		// Final fallback. It is returned for any ItemID without a case, and for any handled id
		// whose SpecialID, weapon collection or tier matched no sprite.
		return ZZSpriteData.eZZSprite.cash_big;
	}




}
