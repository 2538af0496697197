/*
 * Data-only waypoint holding animation override names, a rotation flag and waiting time.
 */
using UnityEngine;

public class WayPoint : MonoBehaviour
{
	public string[] overrideAnims;
	public bool overrideRotation;
	public int waitingTime = -1;

	public WayPoint()
	{
	}
}
