/*
 * Picks random decoration objects and animated cars for the guild war map, pairing each car with a
 * random animation name.
 */
using System;
using UnityEngine;

public class GUI_GuildWar_Building_Objects : MonoBehaviour 
{
	public GameObject[] objectList;
	public GameObject[] animatedObjects;

	/// <summary>
	/// Row i holds the animation names usable by animatedObjects[i].
	/// </summary>
	string[][] carAnims = new string[][] {
			new string[] {"GUI_GuildWar_Map_Car_01_v01_Car1", "GUI_GuildWar_Map_Car_01_v04_Car1", "GUI_GuildWar_Map_Car_01_v01_Car2", "GUI_GuildWar_Map_Car_01_v04_Car2", "GUI_GuildWar_Map_Car_01_v01_Car3", "GUI_GuildWar_Map_Car_01_v04_Car3", "GUI_GuildWar_Map_Car_01_v01_Car4", "GUI_GuildWar_Map_Car_01_v04_Car4", "GUI_GuildWar_Map_Car_01_v01_Car5", "GUI_GuildWar_Map_Car_01_v04_Car5", "GUI_GuildWar_Map_Car_01_v01_Car6", "GUI_GuildWar_Map_Car_01_v04_Car6"},
			new string[] {"GUI_GuildWar_Map_Car_02_v02_Car1", "GUI_GuildWar_Map_Car_02_v03_Car1", "GUI_GuildWar_Map_Car_02_v02_Car2", "GUI_GuildWar_Map_Car_02_v03_Car2", "GUI_GuildWar_Map_Car_02_v02_Car3", "GUI_GuildWar_Map_Car_02_v03_Car3", "GUI_GuildWar_Map_Car_02_v03_Car4", "GUI_GuildWar_Map_Car_02_v02_Car4", "GUI_GuildWar_Map_Car_02_v03_Car5", "GUI_GuildWar_Map_Car_02_v02_Car5", "GUI_GuildWar_Map_Car_02_v02_Car6", "GUI_GuildWar_Map_Car_02_v03_Car6"}
	};

	/// <summary>
	/// Returns null when the list is null or empty; Random.Range excludes its upper bound, so the
	/// index always stays in range.
	/// </summary>
	public GameObject GetRandomDecoration ()
	{
		if (objectList != null && objectList.Length > 0)
		{
			return objectList [UnityEngine.Random.Range (0, objectList.Length)];
		}

		return null;
	}

	/// <summary>
	/// Picks any animated object, but gives it an animation name only when its index has a row in
	/// carAnims, which has two rows; with three objects, index 2 returns the object with animName
	/// left null.
	/// </summary>
	public GameObject GetRandomCarAnim (out string animName)
	{
		animName = null;
		if (animatedObjects != null && animatedObjects.Length > 0)
		{
			int rnd = UnityEngine.Random.Range (0, animatedObjects.Length);

			if (rnd < carAnims.GetLength(0))
				animName = carAnims [rnd] [UnityEngine.Random.Range (0, carAnims [rnd].Length)];
				
			return animatedObjects [rnd];
		}

		return null;
	}
}
