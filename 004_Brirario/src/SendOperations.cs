/// <summary>
/// The guild-inventory commands GuildInventory sends. GUILD_ADD_ITEM and GUILD_BUY_ITEM take the numbers of
/// eServerCommands GUILD_AddItem and GUILD_BuyGuildItem; GUILD_CONSUME_ITEM matches no name, so it takes
/// 3047, free of every other command.
/// </summary>
public enum SendOperations
{
    GUILD_ADD_ITEM = 3042,
    GUILD_BUY_ITEM = 3044,
    GUILD_CONSUME_ITEM = 3047,
}
