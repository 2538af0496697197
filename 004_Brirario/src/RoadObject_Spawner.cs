/*
 * A road object that releases a timed queue of other road objects at its own position and
 * rotation. Each frame it adds the frame time to its lifetime and, once the head entry's time is
 * reached, asks the game's road object generator to spawn that type.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadObject_Spawner: RoadObject
{
    [System.Serializable]
    public class Spawnable
    {
        /// <summary>
        /// Seconds after this spawner starts updating at which the entry is released.
        /// </summary>
        public float time;
        public RoadObject.eRoadObjectType roadObjectType;
        public bool isFixedRotation = true;
    }
    public List<Spawnable> spawnables;
    /// <summary>
    /// Accumulated frame time, compared against each entry's time.
    /// </summary>
    float lifetime;
    public RoadObject_Spawner()
    {
    }
    
    public override void UpdateObject()
    {
        base.UpdateObject();
        lifetime += Time.deltaTime;
        // Only the head is checked, so at most one entry spawns per frame and entries should be in
        // ascending time. For example, two entries both at 1.0 spawn on two successive frames.
        if(spawnables.Count>0 && spawnables[0].time <= lifetime)
        {
            var ro = GameLogic.Instance.roadObjectGenerator.SpawnRoadObject(spawnables[0].roadObjectType, transform.position, transform.rotation, spawnables[0].isFixedRotation, false);
            // A spawned normal zombie is set to attack.
            if(ro is RoadObject_ZombieNormal)
            {
                
                (ro as RoadObject_ZombieNormal).SetWillAttack(true);
            }
            // Removing the head lets the next entry be checked on the next frame.
            spawnables.RemoveAt(0);
            
        }
    }

    void Spawn(Spawnable so)
    {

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
