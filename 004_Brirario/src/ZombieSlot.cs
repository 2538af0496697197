/*
 * Holds at most one zombie jumper and reparents it under this slot while it is attached,
 * remembering its former parent. Attach refuses when the slot is full. DeAttach acts only for the
 * zombie that is held.
 */
using UnityEngine;


public class ZombieSlot : MonoBehaviour {

	RoadObject_ZombieJumper zombie;
	Transform preParent;

	public bool Attach(RoadObject_ZombieJumper _zombie)
     {
		if (zombie != null)
			return false;

		zombie = _zombie;
		preParent = zombie.transform.parent;
		zombie.transform.parent = transform;
		
		return true;
	}

	public void DeAttach(RoadObject_ZombieJumper _zombie)
     {
		if (zombie == _zombie) {
			zombie.transform.parent = preParent;
			zombie = null;
		}
	}

	public bool IsEmpty()
     {
		return zombie == null;
	}

	public RoadObject_ZombieJumper GetZombie()
     {
		return zombie;
	}

    /// <summary>
    /// With onHit the zombie stays attached and the slot is not cleared; its health is zeroed and
    /// OnHit is called at its position.
    /// </summary>
    public void RemoveZombie(bool onHit = false)
    {
         if (zombie != null)
         {
             if (!onHit)
             {
                 zombie.transform.parent = preParent;
                 // After release the zombie is also moved 100 units along negative z.
                 zombie.transform.position += new Vector3(0, 0, -100);
                 zombie = null;
             }
             else
             {
                 zombie.health = 0;
                 zombie.OnHit(RoadObject.eCollisionObject.standingObject, zombie.tr.position);
             }
         }
    }
} 
