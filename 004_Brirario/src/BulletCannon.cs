/*
 * Fires an instant cannon shell. Init poses the pooled bullet under the game logic transform and
 * starts Flight. Flight casts once along the barrel, explodes where the cast lands, then
 * deactivates the bullet so the pool can hand it out again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletCannon : Bullet
{
    public LayerMask hitMask;
    public float explRadius = 100.0f;
    public float explForce = 25.0f;
    public float maxRange = 75.0f;
    public void Init(Vector3 _startPos, Quaternion _Rot)
    {
        transform.parent = GameLogic.Instance.transform;
        transform.position = _startPos;
        transform.rotation = _Rot;
        StartCoroutine(Flight());
    }
    IEnumerator Flight()
    {
        Ray ray = new Ray(transform.position, transform.forward);
        RaycastHit rch;
        // A single 1-unit sphere cast over maxRange, on hitMask layers only, decides the blast
        // point. A miss detonates in mid-air exactly maxRange ahead of the barrel.
        if (Physics.SphereCast(ray, 1.0f, out rch, maxRange, hitMask.value))
        {
            ParticleManager.Instance.MakeParticle(eParticle.Explosion, rch.point, Quaternion.identity);
            RoadObjectGenerator.Instance.ExplodeObjectsInRadius(rch.point, explRadius, explForce);
        }
        else
        {
            ParticleManager.Instance.MakeParticle(eParticle.Explosion, transform.position + (transform.forward * maxRange), Quaternion.identity);
            RoadObjectGenerator.Instance.ExplodeObjectsInRadius(transform.position + (transform.forward * maxRange), explRadius, explForce);
        }
        gameObject.SetActive(false);
        // Flight never waits: the whole shot resolves before this first yield, which only makes
        // the method a coroutine.
        yield return 0;
    }
}
