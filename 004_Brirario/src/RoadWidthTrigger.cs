/*
 * When any collider enters, logs this object's name and its parent's name. It then copies this
 * trigger's left and right road bounds into both the vehicle physics and the linked Road.
 */
using UnityEngine;

public class RoadWidthTrigger : MonoBehaviour
{
	public Road road;

	public RoadObjectPattern.ePattern patternModifier;

	public float roadLeft = -9f;

	public float roadRight = 9f;

	private void OnTriggerEnter(Collider collider)
	{
		Debug.Log(base.name + ":" + base.transform.parent.name);
		GameLogic.Instance.vehicle.vehiclePhysics.SetCurrentRoadWidth(roadLeft, roadRight);
		road.roadLeft = roadLeft;
		road.roadRight = roadRight;
	}
}
