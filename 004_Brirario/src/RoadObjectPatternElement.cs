/*
 * Per-element spawn settings: object type, a probability defaulting to 100, fixed-rotation and
 * marker flags, and a group index defaulting to -1.
 */
using UnityEngine;

public class RoadObjectPatternElement : MonoBehaviour
{
	public bool isFixedRotation;

	public bool loadTargetMarker;

	public float probability = 100f;

	public RoadObject.eRoadObjectType type = RoadObject.eRoadObjectType.zombie_normal;

	public int group = -1;
}
