/*
 * Component that holds a single spawn probability, 100 by default.
 */
using UnityEngine;

public class RoadObjectPatternGroup : MonoBehaviour
{
	public float probability = 100f;
}
