namespace DradeLix.Enums
{
    /// <summary>
    /// The inventory commands UserInventory sends. Numbers are those of eServerCommands where the names
    /// match; ConsumeItems matches none, so it takes 1047, free of every other command.
    /// </summary>
    public enum eRequestCommands
    {
        StarterReward = 1028, // GAME_SendMyOldFullInventory (its sender is SendMyOldFullInventory)
        UpdateVehicle = 1031, // GAME_UpdateVehicle
        UpdateWeapon = 1032, // GAME_UpdateWeapons
        UpdateVehicleParts = 1033, // GAME_UpdateParts
        AddReward = 1040, // GAME_AddReward
        GetAllModifiers = 1042, // GAME_GetAllModifiers
        AddModifierToSlot = 1043, // GAME_AddModifierToSlot
        DonateToGuildCashBox = 1044, // Game_DonateToGuild
        MarketSellItem = 1045, // Game_SellItem
        ConsumeItems = 1047,
    }
}
