/// <summary>
/// The guild-war commands GuildWarManager sends: the numbers of the matching
/// DradeLix.Enums.eServerCommands GUILDWAR_* names.
/// </summary>
public enum eGuildWarCommands
{
    GetGuildWarInfo = 6001, // GUILDWAR_GetWarInfo
    GetBuildingInfo = 6002,
    BattleSim = 6003,
    RepairBuilding = 6004,
    GetWarLog = 6006,
    AddGuildItemToGuild = 6007,
    AddUserItemToBuilding = 6008,
    AddUserItemToPlayer = 6009,
    GetPlayerInfo = 6010,
    SetPlayerDefenders = 6011,
    GetWarResult = 6012,
    ResetAttackTime = 6013,
    RefillEnergy = 6014,
    GetMyGuildWarInfo = 6016,
    AttemptConquerCentralBuilding = 6018, // GUILDWAR_ConquerCentralBuilding
    AddGuildItemToBuilding = 6019,
    GetBattleReplay = 6022,
}
