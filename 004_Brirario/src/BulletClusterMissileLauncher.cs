/*
 * Flies a cluster missile along an arc from its launch point to a ground target over lifeTime
 * seconds. It then explodes there with a fixed force of 20 and deactivates for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletClusterMissileLauncher : Bullet
{
    public float explRadius = 100.0f;
    public float flightAltitude = 15.0f;
    public void Init(Vector3 _startPos, Vector3 _destPos)
    {
        transform.parent = GameLogic.Instance.transform;
        transform.position = _startPos;
        StartCoroutine(Flight(_destPos));
    }
    IEnumerator Flight(Vector3 dest)
    {        
        float t = 0.0f;
        Vector3 startPos = transform.position;
        while (t < lifeTime)
        {
            Vector3 pos = Vector3.Lerp(startPos, dest, t / lifeTime);
            // The height bonus is flightAltitude at mid-flight and falls to zero at both ends. At
            // t/lifeTime = 0.25 the blend factor is 0.5, which gives half the altitude.
            pos.y += Mathf.Lerp(flightAltitude, 0.0f, Mathf.Abs((t / lifeTime - 0.5f)) * 2.0f);
            transform.position = pos;
            t += Time.deltaTime;
            yield return 0;
        }

        transform.position = dest;
        ParticleManager.Instance.MakeParticle(eParticle.Explosion, transform.position, Quaternion.identity);
        RoadObjectGenerator.Instance.ExplodeObjectsInRadius(transform.position, explRadius, 20.0f);
        gameObject.SetActive(false);

    }



}
