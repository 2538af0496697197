/*
 * Holds one ambient effect's type, interval range and live timer; ResetTimer zeroes elapsed time
 * and draws the next interval between minTime and maxTime.
 */
using UnityEngine;


[System.Serializable]
public class AmbientEffect 
{
	public eParticle type;
	public float minTime;
	public float maxTime;

	[HideInInspector]
	public bool canShow = false;

	[HideInInspector]
	public float generateTime;

	[HideInInspector]
	public float nextGenTime;

	//-----

	public void ResetTimer()
	{
		generateTime = 0f;
		nextGenTime = UnityEngine.Random.Range(minTime, maxTime);
	}
}
