/*
 * Holds a road pattern's size, distance limits, elements and per-group spawn probabilities. It
 * decides once per group ID whether that group spawns and caches the answer until CleanUp or Reset
 * clears it. GetLength returns tmpLength when it has been set to anything other than -1, and
 * otherwise the authored length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoadObjectPattern : MonoBehaviour
{
	public enum ePattern
	{
		General,
		Alley
	}

	public ePattern patternType;

	public CatmullRomSpline spline;

	public float length = 40f;

	[HideInInspector]
	public float tmpLength = -1f;

	public float width = 10f;

	public float minDistance = -1f;

	public float maxDistance = 1E+05f;

	public RoadObjectPatternElement[] elements = new RoadObjectPatternElement[0];

	public List<float> GroupProbabilities = new List<float>();

	[HideInInspector]
	private Dictionary<int, bool> CanSpawnGroups = new Dictionary<int, bool>();

	public int GameModeLevelID = -1;

	public int ChallengeLevel = -1;

	public List<LevelFix> levelFixes = new List<LevelFix>();

	public bool CanSpawnGroupID(int id)
	{
		if (CanSpawnGroups.ContainsKey(id))
		{
			return CanSpawnGroups[id];
		}
		// The roll passes when Random.value * 100 is at most the group's value, so a value of 30
		// passes about 30% of the time. id must index GroupProbabilities.
		bool flag = UnityEngine.Random.value * 100f <= GroupProbabilities[id];
		CanSpawnGroups.Add(id, flag);
		return flag;
	}

	public void CleanUp()
	{
		CanSpawnGroups.Clear();
		tmpLength = -1f;
	}

	public float GetLength()
	{
		if (tmpLength != -1f)
		{
			return tmpLength;
		}
		return length;
	}

	public void Reset()
	{
		base.transform.position = new Vector3(0f, 0f, 0f);
		CleanUp();
	}
}
