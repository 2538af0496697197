/*
 * Serializable pair linking a level ID to a fixed ID, both -1 until set.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelFix
{
	public int levelID = -1;

	public int fixedID = -1;

	public LevelFix(int l, int f)
	{
		levelID = l;
		fixedID = f;
	}
}
