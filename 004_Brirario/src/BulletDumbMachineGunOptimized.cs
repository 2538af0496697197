/*
 * Machine-gun bullet that chooses its target with sphere casts at spawn, then moves a visible
 * tracer toward it. Init tries up to three masks with growing radius and passes the first road
 * object it finds to FireBullet, or a point 100 units ahead. On arrival, the canHurt table decides
 * between full and zero damage. Barrier and car hits then borrow particles from the owning
 * weapon's pools.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BulletDumbMachineGunOptimized : Bullet
{

    /// <summary>
    /// One row of the per-type damage table. name is shown in the inspector; type is hidden there
    /// and filled in by OnValidate.
    /// </summary>
    [System.Serializable]
    public struct CanHurtObject
    {
        public string name;
        [HideInInspector]
        public RoadObject.eRoadObjectType type;
        public bool canHurt;
    }

    /// <summary>
    /// Needs at least three entries, because Init reads indices 0 to 2 in that order of priority.
    /// </summary>
    public LayerMask[] hitMask;
    WeaponDumbMachineGun weapon;
    public List<CanHurtObject> canHurt;
    public float damage = 40.0f;
    public float bulletRadius = 1.5f;
    public bool canDestroyBarrier = true;

    public void Init(Vector3 _startPos, Quaternion _rotation, WeaponDumbMachineGun _weapon)
    {
        transform.parent = GameLogic.Instance.transform;
        transform.position = (_weapon.transform.position);
        transform.rotation = _rotation;
        weapon = _weapon;
        damage = weapon.Damage;
        RaycastHit rch;
        Ray ray = new Ray(_startPos + new Vector3(0.0f, 0.0f, 8.0f), transform.forward);
        for(int i=0; i < 3; i++)
        {
            // Each pass widens the sphere to bulletRadius, then +1.5, then +3 (1.5, 3 and 4.5 with
            // defaults). The first mask that hits decides the shot, and the method returns without
            // trying the rest.
            if (Physics.SphereCast(ray, bulletRadius + i * 1.5f, out rch, 350.0f, hitMask[i].value))
            {
                RoadObject ro = rch.collider.gameObject.GetComponent(typeof(RoadObject)) as RoadObject;
                if (ro != null)
                {
                    StartCoroutine(FireBullet(ro, rch.point));
                }
                else
                {
                    // A hit on something without a RoadObject still fires, but toward a point 100
                    // units ahead rather than the hit point.
                    StartCoroutine(FireBullet(null, weapon.transform.position + transform.rotation * (Vector3.forward * 100.0f)));
                }
                return;
            }
        }
        StartCoroutine(FireBullet(null, weapon.transform.position + transform.rotation * (Vector3.forward * 100.0f)));
    }
    IEnumerator FireBullet(RoadObject ro, Vector3 hitPos)
    {
        Vector3 oPos = transform.position;
        float t = 0;
        float speed = lifeTime;
        //
        // bullets should be just a bit late
        // from target hits
        // (to be better seen)
        speed = Mathf.Min(Mathf.Lerp(0.0f, speed, Vector3.Distance(transform.position, hitPos) / 100.0f), speed);
        // speed becomes the inverse of the travel time, so t reaches 1 after exactly that many
        // seconds. For example, lifeTime 0.2 and a target 50 units away give 0.1 s and speed 10. A
        // zero distance gives infinite speed, which ends the loop after one frame.
        speed = 1.0f / speed;
        if(CGame.Instance.MainCamera == null)
        {
            gameObject.SetActive(false);
            yield break;
        }
        // The aim point is shifted by the road's Direction times the square of the target's depth
        // from the camera, measured in hundreds. A target 200 units ahead gives zOff 2 and a shift
        // of 4 times Direction.
        float zOff = hitPos.z - CGame.Instance.MainCamera.transform.position.z;
        zOff /= 100.0f;
        //
        hitPos.x += RoadControll.Instance.Direction.x * zOff * zOff;
        hitPos.y += RoadControll.Instance.Direction.y * zOff * zOff;
        transform.LookAt(hitPos);
        while (t < 1.0f)
        {
            transform.position = Vector3.Lerp(oPos, hitPos, t);
            t += Time.deltaTime * speed;
            yield return 0;
        }
        transform.position = hitPos;
        if (ro != null)
        {            
            // Types missing from canHurt fall through as zero damage.
            bool shouldHurt = false;
            foreach(var s in canHurt)
            {
                if(s.type == ro.type)
                {
                    shouldHurt = s.canHurt;
                    break;
                }
            }
            if(shouldHurt)
            {
                ro.OnHitByBullet(damage);
            }
            else
            {
                ro.OnHitByBullet(0.0f);   // zero damage
            }
            //
            // special case: zombie_normal
            if (ro is RoadObject_ZombieNormal) {
                RoadObject_ZombieNormal ron = ro as RoadObject_ZombieNormal;
                if (ron != null) {
					// Only killed zombies get an impulse of 1500 forward, applied to one randomly
					// chosen body.
					if(ron.health <= 0.0f ) {
						//
						// Make some moving forces
						// for the "lying down" bodies
						Vector3 pos = transform.position;
						pos.y = 0.0f;
						ron.rd_bodies[UnityEngine.Random.Range (0, ron.rd_bodies.Length)].AddForce (Vector3.forward.normalized * 1500, ForceMode.Impulse);
					}
                }
            }
            else
            {
                if (ro is RoadObject_Barrier)
                {
                    // Hit particles appear only for shots that travelled less than 100 units.
                    if (Vector3.Distance(oPos, transform.position) < 100.0f)
                    {
                        weapon.MakeBarrierHitParticle(hitPos);
                    }
                }
                else
                {
                    if (ro is RoadObject_Car)
                    {
                        if (Vector3.Distance(oPos, transform.position) < 100.0f)
                        {
                            weapon.MakeCarHitParticle(hitPos);
                        }
                    }
                }
            }
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Editor callback. It rewrites each existing entry's name and type from the enum in order,
    /// skipping MIN_ and MAX_ markers, and keeps any canHurt flag already set. The list length
    /// itself is left unchanged.
    /// </summary>
    void OnValidate()
    {
        string[] typeNames = Enum.GetNames(typeof(RoadObject.eRoadObjectType));
        Array types = Enum.GetValues(typeof(RoadObject.eRoadObjectType));
        List<CanHurtObject> correctCanHurt = new List<CanHurtObject>();
        for(int i=0; i < typeNames.Length; i++)
        {
            if(typeNames[i].StartsWith("MIN_") || typeNames[i].StartsWith("MAX_"))
            {
                continue;
            }
            CanHurtObject obj = new CanHurtObject();
            obj.name = typeNames[i];
            obj.type = (RoadObject.eRoadObjectType)types.GetValue(i);
            obj.canHurt = false;
            correctCanHurt.Add(obj);
        }
        for(int i=0; i < canHurt.Count; i++)
        {
            CanHurtObject obj = new CanHurtObject();
            obj.name = correctCanHurt[i].name;
            obj.type = correctCanHurt[i].type;
            obj.canHurt = canHurt[i].canHurt || correctCanHurt[i].canHurt;
            canHurt[i] = obj;
        }
    }
}
