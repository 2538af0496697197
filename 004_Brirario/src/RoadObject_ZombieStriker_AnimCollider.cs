/*
 * Classifies whatever enters the striker's animation trigger and passes the category to its hit
 * animation: the vehicle tag first, then the Zombie layer, then rigidbodies slower than 2 units
 * per second, otherwise defaultObject.
 */
using UnityEngine;

public class RoadObject_ZombieStriker_AnimCollider : MonoBehaviour
{
	public RoadObject_ZombieStriker striker;

	private void OnTriggerEnter(Collider collider)
	{
		RoadObject.eCollisionObject eCollisionObject = RoadObject.eCollisionObject.defaultObject;
		if (collider.gameObject.tag == "Vehicle")
		{
			eCollisionObject = RoadObject.eCollisionObject.vehicle;
		}
		else if (collider.gameObject.layer == LayerMask.NameToLayer("Zombie"))
		{
			eCollisionObject = RoadObject.eCollisionObject.zombie;
		}
		else if (collider.gameObject.GetComponent<Rigidbody>() != null && collider.gameObject.GetComponent<Rigidbody>().velocity.magnitude < 2f)
		{
			eCollisionObject = RoadObject.eCollisionObject.standingObject;
		}
		this.striker.OnHitAnimation(eCollisionObject);
	}
}
