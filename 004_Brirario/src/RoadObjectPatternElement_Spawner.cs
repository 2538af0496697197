/*
 * Pattern element that also carries the list of spawnables for a spawner object.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadObjectPatternElement_Spawner : RoadObjectPatternElement
{
	public List<RoadObject_Spawner.Spawnable> spawnables;
}
