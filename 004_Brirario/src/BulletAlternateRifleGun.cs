/*
 * Drives one rifle shot: Init places the bullet at the weapon's muzzle, picks a target (keeping
 * the weapon's previous one while it still qualifies) and starts the FireBullet coroutine.
 * GetTarget takes spotted explosives and zombies from the generator, trims them with the
 * range-and-cone filter, ranks them by type and distance, and returns the first whose ray along
 * the bullet's forward axis is not blocked. FireBullet moves the bullet to the hit point over a
 * time scaled by distance. It then either damages the target or, with none, raycasts for a barrier
 * or car, and finally deactivates the bullet.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BulletAlternateRifleGun : Bullet
{
    
    /// <summary>
    /// When true, a targetless shot that reaches a barrier also damages it; when false it only
    /// spawns the hit particle.
    /// </summary>
    public bool canDamageBarrier;
    /// <summary>
    /// Layers tested by both the line-of-sight raycast in GetTarget and the barrier/car raycast in
    /// FireBullet.
    /// </summary>
    public LayerMask blockMask;

    /// <summary>
    /// Half-angle in degrees of the aiming cone in the XZ plane; the previous target is tested
    /// against 1.5 times this.
    /// </summary>
    public float angle = 10f;
    public float range = 100f;
    private WeaponAlternateRifleGun weapon;
    public GameObject tmpTarget;

    /// <summary>
    /// Replaced by the weapon's Damage in Init.
    /// </summary>
    public float damage = 40f;
    public float bulletRadius = 1.5f;


    public BulletAlternateRifleGun()
    {
    }
    
    public void Init(Vector3 _startPos, Quaternion _rotation, WeaponAlternateRifleGun _weapon)
	{
		transform.parent = GameLogic.Instance.transform;
        
		transform.position = _weapon.bulletPos.transform.position;
        
		transform.rotation = _rotation;

        weapon = _weapon;
        damage = weapon.Damage;
		// Passing the weapon's last target as priority keeps consecutive bullets on the same
		// object, and storing the result back, null included, sets the priority for the next shot.
		RoadObject primaryTarget = GetTarget(weapon.PreviousTarget);
		weapon.PreviousTarget = primaryTarget;
		
		if(primaryTarget != null)
		{
			StartCoroutine(FireBullet(primaryTarget, primaryTarget.transform.position));
		}
		else
		{
			// With no target the bullet flies 11000 units along world forward, and FireBullet then
			// takes its barrier/car raycast branch.
			StartCoroutine(FireBullet(primaryTarget, transform.position+Vector3.forward*11000));
		}
	}

	/// <summary>
	/// Returns the priority target if it still qualifies, otherwise the best-ranked unblocked
	/// candidate, or null when every candidate is blocked or none exists.
	/// </summary>
	RoadObject GetTarget(RoadObject priority)
	{
		if(priority != null && priority.isActive)
		{
			// The priority must be active, more than 10 units ahead on z and inside a wider cone
			// (15 degrees with the default angle of 10).
			if(priority.transform.position.z > transform.position.z+10)
			{
				List<RoadObject> tmp = new List<RoadObject>();
				tmp.Add(priority);
				FilterTargetsByRangeAndDirection(ref tmp, range, transform.forward, angle * 1.5f);
				if(tmp.Count > 0)
				{
					return tmp[0];
				}
			}
		}
		List<RoadObject> targets = new List<RoadObject>();
		
		List<RoadObject> explosiveTargets = FindExplosiveTargets(range, transform.forward, angle);
		SortRoadObjectsByDistance(ref explosiveTargets);
		
		List<RoadObject> zombieTargets = FindZombieTargets(range, transform.forward, angle);
		SortRoadObjectsByDistance(ref zombieTargets);

        // Fat, striker and jumper zombies are moved out of the sorted list so they outrank
        // explosives and ordinary zombies; each group keeps nearest-first order.
        List<RoadObject> fatZombies = new List<RoadObject>();
        List<RoadObject> strikers = new List<RoadObject>();
        List<RoadObject> jumpers = new List<RoadObject>();

        for (int i = 0; i < zombieTargets.Count; i++)
        {
            RoadObject ro = zombieTargets[i];

            if (ro.type == RoadObject.eRoadObjectType.zombie_fat)
            {
                // Decrementing i after RemoveAt makes the next iteration read the element that
                // shifted into slot i; the same pattern recurs in the other filter loops.
                zombieTargets.RemoveAt(i);
                --i;

                fatZombies.Add(ro);
            }
            else if (ro.type == RoadObject.eRoadObjectType.zombie_striker)
            {
                zombieTargets.RemoveAt(i);
                --i;

                strikers.Add(ro);
            }
            else if (ro.type == RoadObject.eRoadObjectType.zombie_jumper)
            {
                zombieTargets.RemoveAt(i);
                --i;

                jumpers.Add(ro);
            }
        }

        targets.AddRange(fatZombies);
        targets.AddRange(strikers);
        targets.AddRange(jumpers);
        targets.AddRange(explosiveTargets);
        targets.AddRange(zombieTargets);

        for (int i = 0; i < targets.Count; i++)
        {
            // Targets with health at or below zero are dropped so no shot is aimed at one already
            // dead.
            if (targets[i].health <= 0)
            {
                targets.RemoveAt(i);
                --i;
            }
        }

        
		RaycastHit hit;
        Ray ray;

        for (int i = 0; i < targets.Count; i++)
        {
            // The ray runs along the bullet's forward axis, not toward the target, up to the
            // target's distance; a hit on any other collider skips that target, while no hit or a
            // hit on the target itself accepts it.
            ray = new Ray(transform.position, transform.forward);
            if (Physics.Raycast(ray, out hit, Vector3.Distance(transform.position, targets[i].transform.position), blockMask.value))
            {
                if (hit.collider.gameObject != targets[i].gameObject)
                {
                    continue;
                }
            }
            return targets[i];
        }

        return null;
    }

	
	protected List<RoadObject> FindExplosiveTargets(float range, Vector3 direction, float angle)
	{
		// Only spotted explosives are kept before the shared range and cone filter runs.
		List<RoadObject> explosives = RoadObjectGenerator.Instance.GetActiveExplosives();

		for(int i = 0; i < explosives.Count; i++)
		{
			if(!explosives[i].isSpotted)
			{
				explosives.RemoveAt(i);
				--i;
			}
		}
		FilterTargetsByRangeAndDirection (ref explosives, range, direction, angle);
		
		return explosives;
	}
	
	protected List<RoadObject> FindZombieTargets(float range, Vector3 direction, float angle)
	{
		List<RoadObject> zombies = RoadObjectGenerator.Instance.GetActiveZombies();
		for(int i = 0; i < zombies.Count; i++)
		{
			if(!zombies[i].isSpotted)
			{
				zombies.RemoveAt(i);
				--i;
			}
		}
		FilterTargetsByRangeAndDirection (ref zombies, range, direction, angle);
		
		return zombies;
	}
	
	/// <summary>
	/// Removes in place the entries farther than range in 3D, then those whose XZ angle from
	/// direction exceeds angle. The angle is measured from a point 30 units behind the bullet along
	/// world z, which widens acceptance for targets close to the bullet. Example: a target 10 units
	/// to the side at the bullet's z gives the vector (10, 30), about 18.4 degrees, so it is
	/// removed at both 10 and 15 degrees.
	/// </summary>
	protected void FilterTargetsByRangeAndDirection(ref List<RoadObject> list, float range, Vector3 direction, float angle)
	{
		Vector3 pos = transform.position;
		
		for(int i = 0; i < list.Count; i++)
		{
			if(Vector3.Distance(pos, list[i].transform.position) > range)
			{
				list.RemoveAt(i);
				--i;
				
				continue;
			}

			Vector3 a = list[i].transform.position - (pos-Vector3.forward*30);
			Vector2 tmpVec = new Vector2(a.x, a.z);
			Vector2 forwardVec = new Vector2(direction.x, direction.z);					// Two dimensional

			tmpVec.Normalize();
			forwardVec.Normalize();
			// Both vectors are normalized first, so the dot product is the cosine and Acos yields
			// 0 to 180 degrees.
			float newAngle = Mathf.Acos(Vector3.Dot(tmpVec, forwardVec))*Mathf.Rad2Deg;

			if(newAngle > angle)
			{
				list.RemoveAt(i);
				--i;
				
				continue;
			}

		}
		
	}
	//debug
	[ContextMenu("Compute Angle")]
	public void ComputeAngle()
	{
		// Run from the context menu; needs tmpTarget assigned and logs the XZ angle between world
		// forward and the direction from the bullet to it, without the 30-unit offset the filter
		// uses.
		Vector3 tmp = tmpTarget.transform.position - transform.position;
		Vector2 tmpVec = new Vector2(tmp.x, tmp.z);
		Vector2 forwardVec = new Vector2(Vector3.forward.x, Vector3.forward.z);
		
		tmpVec.Normalize();
		forwardVec.Normalize();
		Debug.Log("Angle: "+Mathf.Acos(Vector3.Dot(tmpVec, forwardVec))*Mathf.Rad2Deg);
	}
	
	/// <summary>
	/// Sorts ascending by distance from the bullet's current position, so index 0 is the nearest.
	/// </summary>
	protected void SortRoadObjectsByDistance(ref List<RoadObject> list)
	{
		Vector3 pos = transform.position;
		list.Sort(
			delegate(RoadObject r1, RoadObject r2)
			{
				return Vector3.Distance(r1.transform.position, pos).CompareTo(Vector3.Distance(r2.transform.position, pos));
			}
		);
	}


    private IEnumerator FireBullet (RoadObject ro, Vector3 hitPos)
    {
        Vector3 oPos = this.transform.position;        
        Vector3 fwd = this.transform.forward;

        float t = 0f;

		float speed = lifeTime;
        
        // Flight time is lifeTime scaled by distance/100, capped at lifeTime. With lifeTime 2, a
        // 50-unit shot takes Lerp(0, 2, 0.5) = 1 s, so speed is 1; a 300-unit shot clamps to 2 s,
        // speed 0.5. At zero distance the time is 0, 1/0 gives infinity and the loop ends on the
        // first frame.
        speed = Mathf.Min(Mathf.Lerp(0, speed, Vector3.Distance(transform.position, hitPos) / 100.0f), speed);
        
        speed = 1.0f / speed;

		// Without a main camera the shot ends at once and no damage is applied.
		if(CGame.Instance.MainCamera == null)
		{
			this.gameObject.SetActive(false);
			yield break;
		}



        if (ro != null)
        {
            // Target hits are shifted by the road direction times the square of the z distance
            // from the camera over 100; a point 200 units ahead is moved by 4 times Direction on x
            // and y.
            float distanceProgress = (hitPos.z - CGame.Instance.MainCamera.transform.position.z) / 100.0f;
            hitPos.x += RoadControll.Instance.Direction.x * distanceProgress * distanceProgress;
            hitPos.y += RoadControll.Instance.Direction.y * distanceProgress * distanceProgress;
        }
        
        transform.LookAt(hitPos);
        
        // t grows by elapsed time times speed each frame, and yield return 0 waits one frame
        // between steps.
        while (t < 1.0f)
        {
            this.transform.position = Vector3.Lerp(oPos, hitPos, t);
            
            t += Time.deltaTime * speed;
            
            yield return 0;
        }

        // Snaps to the exact hit point because the last lerp step stops short of t = 1.
        this.transform.position = hitPos;

        if (ro != null)
        {
            // A normal zombie killed by this hit gets an impulse of 1500 along world forward on
            // one random ragdoll body.
            ro.OnHitByBullet(damage);
            if (ro is RoadObject_ZombieNormal)
            {
                RoadObject_ZombieNormal z = (RoadObject_ZombieNormal)ro;
                if (z != null && z.health <= 0)
                {
                    Vector3 tmpPos = transform.position;
                    tmpPos.y = 0;
                    z.rd_bodies[UnityEngine.Random.Range(0, z.rd_bodies.Length)].AddForce(Vector3.forward.normalized*1500, ForceMode.Impulse);
                }
            }

        }
        else
        {
            // Check Barrier
            oPos.y = 1.0f; // Raycast problem @ 0

            RaycastHit hit;
            // Starts at the launch point with y forced to 1 and follows the original forward for
            // 500 units, but only hits within 100 units give particles or damage; colliders
            // without a barrier or car RoadObject produce nothing.
            Ray ray = new Ray(oPos, fwd);
            if (Physics.Raycast(ray, out hit, 500.0f, blockMask.value))
            {
                RoadObject ro2 = hit.collider.gameObject.GetComponent<RoadObject>();
                if (ro2 is RoadObject_Barrier)
                {
                    if (Vector3.Distance(oPos, hit.point) < 100.0f)
                    {
                        weapon.MakeBarrierHitParticle(hit.point);
                        if(canDamageBarrier)
                        {
                            ro2.OnHitByBullet(damage);
                        }
                    }
                }
                else if (ro2 is RoadObject_Car)
                {
                    if (Vector3.Distance(oPos, hit.point) < 100.0f)
                    {
                        weapon.MakeCarHitParticle(hit.point);
                    }
                }
            }
        }

		
		// Every path that reaches the end deactivates the bullet, as the missing-camera branch
		// also does.
		this.gameObject.SetActive(false);
	}
}
