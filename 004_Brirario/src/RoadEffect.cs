/*
 * Tracks the fog colour and range last taken from a Road and starts a ChangeFog coroutine when
 * they should change. Each started change records that road's values, so later calls with
 * unchanged settings start nothing, and Reset clears the record.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadEffect : MonoBehaviour
{
	private float distance;
	private float lastRFogMin = -1f;

	private float lastRFogMax = -1f;

	private Color lastRColor = Color.white;

	private void Start()
	{
	}

	public void Init()
	{
	}

	public void Reset()
	{
		lastRFogMin = -1f;
		lastRFogMax = -1f;
		lastRColor = Color.white;
		distance = 0f;
	}

	public void UpdateRoadEffects(Road road, float rDist, float rRoadDist, float d, float dDiff)
	{
		distance = d;
		if (road == null)
		{
			return;
		}

		bool flag = false;
		// A distance of zero stops running coroutines and asks for an instant change.
		if (d == 0f)
		{
			StopAllCoroutines();
			StartCoroutine(ChangeFog(road, lastRColor, lastRFogMin, lastRFogMax, 0f, true));
			flag = true;
		}
		else if (lastRColor != road.fogColor || lastRFogMin != road.GetFogMin() || lastRFogMax != road.GetFogMax())
		{
			// Otherwise a change starts only when rDist is positive, at least rRoadDist, and dDiff
			// is non-negative.
			if (rDist > 0f && rDist >= rRoadDist && dDiff >= 0f)
			{
				StartCoroutine(ChangeFog(road, lastRColor, lastRFogMin, lastRFogMax, dDiff, false));
				flag = true;
			}
		}

		if (flag)
		{
			lastRColor = road.fogColor;
			lastRFogMax = road.GetFogMax();
			lastRFogMin = road.GetFogMin();
		}
	}

	public IEnumerator ChangeFog(Road from, Color lastC, float lastFogMin, float lastFogMax, float dDiff, bool instant = false)
	{
		Debug.Log("cucc");
		yield break;
	}
}
