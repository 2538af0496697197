using System.Collections;

/// <summary>
/// A recorded battle of the war log (GetBattleReplay 6022): both fighters ("a", "d" player
/// records) and the battle as BattleSim gave it, ready to be played again as a replay.
/// </summary>
public class GuildWar_BattleReplayData
{
	public GuildWar_BattleInfo BattleInfo = new GuildWar_BattleInfo();

	public GuildWar_BattleReplayData(Hashtable ht)
	{
		BattleInfo.isReplay = true;
		if (ht != null)
		{
			BattleInfo.AttackerPlayerInfo = new GuildWar_PlayerInfo(ht["a"] as Hashtable);
			BattleInfo.DefenderPlayerInfo = new GuildWar_PlayerInfo(ht["d"] as Hashtable);
			BattleInfo.SetResults(ht["battleResult"] as Hashtable);
			BattleInfo.SetScenes(ht["battleInfo"] as ArrayList);
			BattleInfo.SetStartParams(ht["playersData"] as ArrayList);
		}
	}
}
