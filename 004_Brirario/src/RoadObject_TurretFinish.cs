/*
 * A road object whose only added behaviour is in hit handling: after the base hit handling, a
 * vehicle hit is passed on to the game's vehicle along with this object's type.
 */
using UnityEngine;

public class RoadObject_TurretFinish: RoadObject
{
    
    public RoadObject_TurretFinish()
    {
    }

    public override void UpdateObject()
    {
        base.UpdateObject();
    }

    public override void OnSpotted()
    {
        base.OnSpotted();
    }

    public override void Activate()
    {
        base.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }

    public override void OnHit(eCollisionObject oType, Vector3 hitPosition)
    {
        base.OnHit(oType, hitPosition);
        // Other collision kinds get only the base handling.
        if(oType ==  RoadObject.eCollisionObject.vehicle)
        {
            GameLogic.Instance.vehicle.OnCollideRoadObject(type);
        }
    }

    public override void OnHitByBullet(float damage)
    {
        base.OnHitByBullet(damage);
    }

    /// <summary>
    /// The empty body keeps the base explosion handling from running for this object.
    /// </summary>
    public override void OnExploded(Vector3 dir, float force, bool asShoot)
    {
        
    }
}
