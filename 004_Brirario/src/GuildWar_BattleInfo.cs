/*
 * Fills one battle record in parts. SetResults reads the result numbers, SetScenes builds the
 * scene list in play order, and SetStartParams reads both fighters' start values through the
 * static StartParams helper. A missing key leaves its field at 0.
 */
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.GuildWar;

/// <summary>
/// One guild-war battle: the two fighters, their start values, the cut scenes in the order played,
/// and the result, as BattleSim (6003) returns them ("battleResult", "battleInfo", "playersData")
/// or a replay (6022) carries them.
/// </summary>
public class GuildWar_BattleInfo
{
	public GuildWar_PlayerInfo AttackerPlayerInfo;
	public GuildWar_PlayerInfo DefenderPlayerInfo;
	public GuildWar_PlayerInfo.StartParams _AttackerStartParams;
	public GuildWar_PlayerInfo.StartParams _DefenderStartParams;
	public List<CutSceneData> scenesOrdered = new List<CutSceneData>();
	public bool isReplay;

	public int AttackerWon;
	public int BuildingHitPoints;
	public int TotalDamage;
	public int TotalWarPoints;
	public int TotalDamageWarPoints;
	public int ConsecutiveWins;
	public int ConsecutiveWinsWarPoints;

	/// <summary>
	/// Tests for exactly 1, so 0 (also what a missing "win" key gives) or any other value counts as
	/// a defender win.
	/// </summary>
	public bool IsAttackerWon()
	{
		return AttackerWon == 1;
	}

	public void SetResults(Hashtable ht)
	{
		if (ht == null) return;
		AttackerWon = ht["win"] != null ? Util.Int_TryParse(ht["win"].ToString()) : 0;
		BuildingHitPoints = ht["bhp"] != null ? Util.Int_TryParse(ht["bhp"].ToString()) : 0;
		TotalDamage = ht["dmg"] != null ? Util.Int_TryParse(ht["dmg"].ToString()) : 0;
		TotalWarPoints = ht["twp"] != null ? Util.Int_TryParse(ht["twp"].ToString()) : 0;
		TotalDamageWarPoints = ht["dwp"] != null ? Util.Int_TryParse(ht["dwp"].ToString()) : 0;
		ConsecutiveWins = ht["cw"] != null ? Util.Int_TryParse(ht["cw"].ToString()) : 0;
		ConsecutiveWinsWarPoints = ht["cwp"] != null ? Util.Int_TryParse(ht["cwp"].ToString()) : 0;
	}

	public void SetScenes(ArrayList al)
	{
		// The new list is made before the null check, so a null argument clears earlier scenes
		// instead of keeping them; entries that are not Hashtables are skipped.
		scenesOrdered = new List<CutSceneData>();
		if (al == null) return;
		foreach (object o in al)
		{
			if (o is Hashtable)
				scenesOrdered.Add(new CutSceneData(o as Hashtable));
		}
	}

	/// <summary>
	/// The attacker's values first, then the defender's.
	/// </summary>
	public void SetStartParams(ArrayList al)
	{
		if (al == null) return;
		// With a single entry only the attacker's values are set and the defender's keep their
		// previous value. An entry that is not a Hashtable becomes null through "as", and
		// StartParams then returns all zeros.
		if (al.Count > 0) _AttackerStartParams = StartParams(al[0] as Hashtable);
		if (al.Count > 1) _DefenderStartParams = StartParams(al[1] as Hashtable);
	}

	static GuildWar_PlayerInfo.StartParams StartParams(Hashtable ht)
	{
		GuildWar_PlayerInfo.StartParams sp = new GuildWar_PlayerInfo.StartParams();
		if (ht != null)
		{
			sp.startHP = ht["hp"] != null ? Util.Int_TryParse(ht["hp"].ToString()) : 0;
			sp.startAP = ht["ap"] != null ? Util.Int_TryParse(ht["ap"].ToString()) : 0;
			sp.dodgeChance = ht["dodge"] != null ? Util.Int_TryParse(ht["dodge"].ToString()) : 0;
			sp.critChance = ht["crit"] != null ? Util.Int_TryParse(ht["crit"].ToString()) : 0;
			sp.counterChance = ht["counter"] != null ? Util.Int_TryParse(ht["counter"].ToString()) : 0;
		}
		return sp;
	}
}
