/*
 * Implements a mine that goes off either on contact or by itself once spotted. Spotting plays
 * audio, waits 0.05 to 0.2 seconds, plays its animation, then explodes after the clip length plus
 * 0.9 seconds. Explode sends a force of 15 in radius 15 to the player vehicle and nearby road
 * objects. It reports a landmine collision when the vehicle is close enough, then deactivates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadObject_Landmine : RoadObject
{
    public GameObject model;
    public AudioSource audio;
    public Animation anim;
    private float explosionForce = 15;
    private float explosionRadius = 15;
    public LmUpdater lmUpdater;
    public override void Activate()
    {
        base.Activate();
        lmUpdater.SetLM(true);
    }
    public override void OnHit(RoadObject.eCollisionObject oType, Vector3 hitPosition)
    {
        if (oType == eCollisionObject.vehicle)
        {
            GameLogic.Instance.vehicle.OnCollideRoadObject(this.type);
        }

        // Any contact other than a striker, a standing object or an explosion force detonates the
        // mine at once.
        if (oType != eCollisionObject.striker && oType != eCollisionObject.standingObject && oType != eCollisionObject.explosion_force)
            Explode();
    }
    public override void OnSpotted()
    {
        base.OnSpotted();
        if (User.IsSoundEnabled && audio != null)
            audio.Play();
        StartCoroutine(PlayExplode());
    }
    private IEnumerator PlayExplode()
    {
        yield return new WaitForSeconds(Random.Range(0.05f, 0.2f));
        anim.Play();

        yield return new WaitForSeconds(anim.clip.length + 0.9f);
        Explode();
    }
    public override void OnHitByBullet(float damage)
    {
        // Inactive mines ignore bullets.
        if (!isActive) return;
        DoDamage(damage);
    }
    private void Explode()
    {
        CameraLogic.Instance.OnExplosion(transform.position);
        GameLogic.Instance.vehicle.vehiclePhysics.OnExplosion(transform.position, explosionRadius, explosionForce);
        SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Explosion_Barrel_01, transform.position, 2, 1);
        RoadObjectGenerator.Instance.ExplodeObjectsInRadius(base.transform.position, 15f, explosionForce, true);

        ParticleManager.Instance.MakeParticle(eParticle.BarrelExplosion, this.transform.position + Vector3.up * 2f, Quaternion.identity);

        var delta = GameLogic.Instance.vehicle.transform.position - transform.position;
        Debug.Log("dist - " + delta);
        // The vehicle counts as caught when it is within 7 sideways, within 15 along z and within
        // 15 overall. Delta (5, 0, 10) qualifies (length about 11.2); delta (6, 0, 14) fails on
        // length (about 15.2).
        if (Mathf.Abs(delta.x) < 7f && Mathf.Abs(delta.z) < 15f && delta.magnitude < 15f)
            GameLogic.Instance.vehicle.OnCollideRoadObject(eRoadObjectType.landmine);
        Deactivate();

    }
    public override void OnExploded(Vector3 dir, float force, bool asShoot)
    {
        if (isHit)
            return;

        if (force < 20)
            return;
    }
    public override void Deactivate()
    {
        base.Deactivate();
        // The audio source is optional, so it is null-checked here as in OnSpotted.
        if (audio != null)
            audio.Stop();
    }

}
