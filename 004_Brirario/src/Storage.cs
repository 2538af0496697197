using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scene's asset registry (CGame.storage): the prefabs, atlases and colour tables the screens
/// spawn and look up, set in the scene.
/// </summary>
public class Storage : MonoBehaviour
{
    public List<TierData> tierDatas = new List<TierData>();
    public List<WeaponCollectionData> weaponCollectionDatas = new List<WeaponCollectionData>();
    public List<Vehicle> vehicles = new List<Vehicle>();

    public Color[] challengeDifficultyTextColors = new Color[0];
    public List<FlagAtlas> BorderAtlases = new List<FlagAtlas>();
    public List<FlagAtlas> LogoAtlases = new List<FlagAtlas>();
    public List<FlagAtlas> PatternAtlases = new List<FlagAtlas>();

    public GUI_BattleCard_Vehicle pBattleCardVehicle;
    public GUI_BattleCard_Weapon pBattleCardWeapon;
    public GUI_GuildBadge pGuildBadge;
    public GUI_MyGuild_FlagProp pGuildFlagProp;
    public GUI_GuildWar_BuildingComp pGuildWarBuildingComponent;
    public GUI_GuildWar_Building_VFX pGuildWarBuildingVFX;
    public GUI_ItemDisplay pModifierItem;

    /// <summary>The tier's look; a tier the scene lists none for gets a blank one.</summary>
    public TierData GetTierData(eTier tier)
    {
        TierData data = tierDatas.Find(t => t != null && t.id == tier);
        if (data == null)
        {
            data = new TierData { id = tier };
            tierDatas.Add(data);
        }
        return data;
    }

    public WeaponCollectionData GetWeaponCollectionData(eWeaponCollection collection)
    {
        WeaponCollectionData data = weaponCollectionDatas.Find(w => w != null && w.id == collection);
        if (data == null)
        {
            data = new WeaponCollectionData { id = collection };
            weaponCollectionDatas.Add(data);
        }
        return data;
    }

    /// <summary>The vehicle prefab of the id, or null.</summary>
    public Vehicle GetVehicle(int vehicleID)
    {
        return vehicles.Find(v => v != null && v.vehicleID == vehicleID);
    }

    public ZZSpriteData.eZZSprite GetRewardIcon(RewardType type, bool isBig = true)
    {
        return ItemDatasClient.GetRewardIcon(new DItem((eItemID)type), isBig);
    }
}
