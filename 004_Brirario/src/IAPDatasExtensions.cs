/*
 * Extension methods on DItem that give display-friendly values. Name localizes with a fallback to
 * the raw name. Category infers a category from the item ID when none is set. Both description
 * methods pass the stored fields through unchanged.
 */
using UnityEngine;

//extentions
public static class IAPDatasExtensions
{
    public static string Name(this DItem item)
    {
        // If Localize gives null or an empty string, the raw item name is shown instead.
        string name = Localization.Localize(item.Name);
        return name != string.Empty && name != null ? name : item.Name;
    }

    public static eItemCategory Category(this DItem item)
    {
        // Only the game-mode IDs and tier are mapped here. Any other ID keeps the unknow category.
        if (item.Category == eItemCategory.unknow)
        {
            switch (item.ItemID)
            {
                case eItemID.gameMode_challenge: return eItemCategory.gameMode_challenge;
                case eItemID.gameMode_endurance: return eItemCategory.gameMode_endurance;
                case eItemID.gameMode_explore: return eItemCategory.gameMode_explore;
                case eItemID.gameMode_pvp: return eItemCategory.gameMode_pvp;
                case eItemID.gameMode_turret: return eItemCategory.gameMode_turret;
                case eItemID.tier: return eItemCategory.tier;
            }
        }
        return item.Category;
    }

    public static string Description(this DItem item)
    {
        return item.Description;
    }

    public static string Description2(this DItem item)
    {
        return item.Description2;
    }
}
