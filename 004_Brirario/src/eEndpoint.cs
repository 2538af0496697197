/// <summary>
/// Server endpoint ids run 1 to 3, so 0 names no endpoint.
/// </summary>
public enum eEndpoint
{
  ENDPOINT_Game = 1,
  ENDPOINT_GW = 2,//guildwars
  ENDPOINT_GUILD = 3
}
