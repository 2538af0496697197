/*
 * A guild game mode with fuel and zombie HP off, an empty available-car-tier list and a fixed cash
 * multiplier of 0.2; it is always available. Its battle info is created lazily or injected for a
 * replay, and its end-of-game handling runs once.
 */
using UnityEngine;
using System.Collections.Generic;
using DradeLio.Living;
using DradeLio.PropertyStorage;
using Brirario.Tracking.Enums;

public class GMGuild : GameMode 
{
	public float startPoint;

	private GuildWar_BattleInfo battleInfo;
	public GuildWar_BattleInfo BattleInfo
	{
		get
		{
			// Created on first read, so reads never return null. Setting null for a replay makes
			// the next read create a fresh one.
			if (battleInfo == null)
				battleInfo = new GuildWar_BattleInfo();
			return battleInfo;
		}
	}

	public GMGuild(eTier tier, int levelID = 0)
		: base(tier, levelID, 0, 0, null, null, null, null, null, false)
	{
		LevelMode = eLevelMode.guild;
		FuelEnabled = false;
		AvailableCarTier = new List<eTier>();
		IsZombieHPEnabled = false;
	}

	public override bool IsAvailable()
	{
		return true;
	}

	public override float GetCashMultiplier()
	{
		return 0.2f;
	}

	public override void OnStart()
	{
		base.OnStart();
	}

	public override void OnEvent(Mission.eType eventType, float param, bool isAddition)
	{
	}

	public override void OnDistanceTaken(float distance)
	{
		base.OnDistanceTaken(distance);
	}

	public override void OnZombieKilled(int count)
	{
		base.OnZombieKilled(count);
	}

	public override void OnEndGame()
	{
		// While isEnded stays set, later calls do nothing, so the base end-of-game logic runs only
		// once.
		if (isEnded)
			return;

		base.OnEndGame();
		isEnded = true;
	}

	public void SetBattleInfoForReplay(GuildWar_BattleInfo battleInfo)
	{
		this.battleInfo = battleInfo;
	}
}
