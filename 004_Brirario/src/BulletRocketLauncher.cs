/*
 * Rocket that flies forward at flySpeed while holding a low altitude. Each frame it sweeps a
 * sphere between its previous and current positions to find hits. Normal and jumper zombies are
 * damaged directly, strikers and other objects cause Explode, and running out of lifeTime explodes
 * in place. Explode moves the camera and vehicle, flings roadblock cars within explRadius, damages
 * bricks and deactivates nearby explosives. Init must run first, because it creates the trail and
 * copies the weapon's damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletRocketLauncher : Bullet
{
    public float flySpeed = 50.0f;
    public float explRadius = 100.0f;
    public LayerMask collisionLayer;
    ParticleSystem trail;
    /// <summary>
    /// Vertical speed, kept across frames so that the last correction still holds while height is
    /// between 0.5 and 1.
    /// </summary>
    float dy;
    private float damage = 100.0f;

    public void Init(Vector3 _startPos, Quaternion _rotation, ParticleSystem trailSample, WeaponRocketLauncher weapon)
    {
        transform.parent = GameLogic.Instance.transform;
        transform.position = (_startPos);
        transform.rotation = _rotation;
        // Each Init creates a new trail instance as a child of the rocket.
        trail = GameObject.Instantiate(trailSample, transform) as ParticleSystem;
        trail.transform.localPosition = V3.zero;
        damage = weapon.Damage;
        StartCoroutine(Flight());
    }
    IEnumerator Flight()
    {
        trail.Play();
        Vector3 prevPos = transform.position;
        float currentLifeTime = lifeTime;
        while (true)
        {
            currentLifeTime -= Time.deltaTime;
            // to avoid hitting the ground
            if (transform.position.y < 0.5f)
            {
                dy = 2.0f;
            }
            if (transform.position.y > 1.0f)
            {
                // Above 1 the rocket sinks faster the higher it is; at y = 2, dy is -4.
                dy = (1.0f - transform.position.y) * 3.0f - 1.0f;
            }
            transform.Translate(0, dy * Time.deltaTime, flySpeed * Time.deltaTime);
            RoadObject ro = null;
            Vector3 p1 = prevPos;
            // Both ends of the sweep are flattened to y = 0.5, so hits are tested on a fixed plane
            // whatever the rocket's height.
            p1.y = 0.5f;
            Vector3 p2 = transform.position;
            p2.y = 0.5f;
            Ray ray = new Ray(p1, p2-p1);
            RaycastHit rch;
            // The sweep length is this frame's travel plus 0.5 units.
            bool isHit = Physics.SphereCast(ray, 1.0f, out rch, Vector3.Distance(transform.position, prevPos) + 0.5f, collisionLayer);
            if(isHit == false)
            {
                rch.point = transform.position;
            }
            else
            {
                ro = rch.transform.GetComponent<RoadObject>();
            }
            // if should explode if lifetime ran out or hit something
            if ((currentLifeTime <= 0.0f) || isHit)
            {
                // if hit nothing, then just explode
                if (ro == null)
                {
                    // Both a timeout and a hit on an object without RoadObject explode at the
                    // rocket itself.
                    Explode(transform.position);
                    break;
                }
                else
                {
                    // ignore coins
                    if (ro.type != RoadObject.eRoadObjectType.powerup_coin)
                    {
                        // for zombies - just hurt
                        if (ro.type == RoadObject.eRoadObjectType.zombie_normal || ro.type == RoadObject.eRoadObjectType.zombie_jumper)
                        {
                            // Normal and jumper zombies are hurt, but the rocket keeps flying, so
                            // one rocket can pass through several of them.
                            RoadObject_ZombieNormal ron = ro as RoadObject_ZombieNormal;
                            ron.OnHitByBullet(damage);
                        }
                        else
                        {
                            // striker zombie - hurt and explode
                            if (ro.type == RoadObject.eRoadObjectType.zombie_striker || ro.type == RoadObject.eRoadObjectType.zombie_striker_idle)
                            {
                                RoadObject_ZombieStriker rozs = ro as RoadObject_ZombieStriker;
                                rozs.OnHitByBullet(damage);
                                Vector3 p = rch.point;
                                // Explosions at hit points are placed at y = -1, below the sweep
                                // plane.
                                p.y = -1.0f;
                                // After hitting a striker the rocket explodes and stops flying.
                                Explode(p);
                                break;
                            }
                            else
                            {
                                // other object - just explode
                                Vector3 p = rch.point;
                                p.y = -1.0f;
                                Explode(p);
                                break;
                            }
                        }
                    }
                }
            }
            prevPos = transform.position;
            yield return 0;
        }
        // detach child trail
        trail.transform.parent = null;
        trail.Stop();
        // The detached trail is destroyed 4 seconds later, while the rocket itself is only
        // deactivated for reuse.
        Destroy(trail.gameObject, 4.0f);
        gameObject.SetActive(false);
    }

    void Explode(Vector3 pos)
    {
        ParticleManager.Instance.MakeParticle(eParticle.ExplosionRocketLauncher, pos + Vector3.back, Quaternion.identity);

        // The camera and vehicle reactions use the rocket's current position, not pos.
        CameraLogic.Instance.OnExplosion(transform.position);
        GameLogic.Instance.vehicle.vehiclePhysics.OnExplosion(transform.position, 0.0f, 0.0f);

        List<RoadObject> rolist = RoadObjectGenerator.Instance.GetActiveRoadObjects();
        for(int i=0; i < rolist.Count; i++)
        {
            if (rolist[i].type == RoadObject.eRoadObjectType.roadblock_car || rolist[i].type == RoadObject.eRoadObjectType.roadblock_bigcar || rolist[i].type == RoadObject.eRoadObjectType.roadblock_explodingcar)
            {
                Rigidbody rb = rolist[i].GetComponent<Rigidbody>();
                if (rb != null)
                {
                    if(Vector3.Distance(transform.position, rolist[i].transform.position) <= explRadius)
                    {
                        float dx = Mathf.Sign(rolist[i].transform.position.x-transform.position.x);
                        // Cars are pushed away from the blast along x, and also upward and
                        // forward, with forces scaled by mass. For example, a car left of the
                        // blast gets dx = -1.
                        rb.AddForce(new Vector3(dx * Random.Range(500.0f, 1000.0f), Random.Range(1500.0f, 2000.0f), Random.Range(1000.0f, 1500.0f)) * rb.mass * 1.0f);
                        rb.AddTorque(new Vector3(Random.Range(-300.0f, -700.0f)*Mathf.Sign(Random.value-0.5f), Random.Range(-500.0f, 500.0f), Random.Range(400.0f, 700.0f)) * rb.mass * 3.0f);
                    }
                }

            }
            if (rolist[i].type == RoadObject.eRoadObjectType.roadblock_brick)
            {
                if (Vector3.Distance(transform.position, rolist[i].transform.position) <= explRadius)
                {
                    // Brick roadblocks are cast to RoadObject_Barrier to take the rocket's damage.
                    RoadObject_Barrier roBarrier = rolist[i] as RoadObject_Barrier;
                    roBarrier.OnHitByBullet(damage);
                }
            }
        }

        List<RoadObject> explosives = RoadObjectGenerator.Instance.GetActiveExplosives();
        for(int i=0; i < explosives.Count; i++)
        {
            float rad = Vector3.Distance(transform.position, explosives[i].transform.position);
            if (rad <= explRadius)
            {
                // Explosives within explRadius are deactivated rather than damaged.
                explosives[i].Deactivate();
            }
        }
    }
}
