/*
 * Makes a car that explodes when the player vehicle hits it, or when a critical hit brings its
 * health to zero. LateExplode hides the model and shows a wreck reparented to GameLogic, then
 * explodes nearby road objects. The wreck then sinks slowly for a few seconds before it goes back
 * under this object at its saved local pose and the object deactivates. Ordinary bullets and
 * incoming explosions are ignored; only critical hits apply damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadObject_ExplodableCar : RoadObject_Car
{
    public GameObject wreck;
    /// <summary>
    /// Local pose of the wreck captured at explosion time and written back by LateExplode and
    /// Deactivate.
    /// </summary>
    private Vector3 owlpos;
    private Quaternion owlrot;
    protected override void Init()
    {
        base.Init();
    }
    public override void OnSpotted()
    {
        base.OnSpotted();
    }
    private IEnumerator LateExplode()
    {
        ParticleManager.Instance.MakeParticle(eParticle.Explosion, tr.position, Quaternion.identity);
        SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Explosion_Car_01, this.transform.position, 4, 1);
        collider.enabled = true;
        rbody.useGravity = true;
        float xDir = Mathf.Sign(this.transform.position.x);
        // The collider stays off while the wreck sinks, so the exploded car takes no further
        // contacts.
        GetComponent<Collider>().enabled = false;

        usedModel.gameObject.SetActive(false);
        wreck.gameObject.SetActive(true);
        owlpos = wreck.transform.localPosition;
        owlrot = wreck.transform.localRotation;
        // Reparenting keeps the wreck's world pose, so it stays where the car exploded.
        wreck.gameObject.transform.parent = GameLogic.Instance.transform;
        wreck.gameObject.SetActive(true);

        CameraLogic.Instance.OnExplosion(tr.position);
        GameLogic.Instance.vehicle.vehiclePhysics.OnExplosion(tr.position, 0f, 0f);
        // Explodes road objects within radius 10 at force 15 around a point one unit below the
        // car.
        RoadObjectGenerator.Instance.ExplodeObjectsInRadius(transform.position - Vector3.up, 10, 15, false, false);
        if (usedModel != null && usedModel.shadow != null)
            usedModel.shadow.gameObject.SetActive(false);

        if (targetMarker != null)
        {
            Destroy(targetMarker.gameObject);
        }
        // Clears x tilt, since Activate may have placed the car on its side or roof, and rests the
        // wreck at y 0.2.
        var wrot = wreck.transform.eulerAngles;
        wrot.x = 0;
        wreck.transform.eulerAngles = wrot;

        var wp = wreck.transform.position;
        wp.y = 0.2f;
        wreck.transform.position = wp;
        // t grows by 0.15 per second, so the loop runs about 6.7 seconds. At 0.075 units per
        // second, the wreck sinks about 0.5 units in total.
        for (float t = 0; t < 1f; t += Time.deltaTime * 0.15f)
        {
            wreck.transform.Translate(0, -0.075f * Time.deltaTime, 0);
            yield return 0;
        }
        wreck.transform.parent = transform;
        wreck.transform.localPosition = owlpos;
        wreck.transform.localRotation = owlrot;
        GetComponent<Collider>().enabled = true;
        usedModel.gameObject.SetActive(true);
        Deactivate();
        yield break;
    }
    /// <summary>
    /// Explosions have no effect on this car, and no base handling runs.
    /// </summary>
    public override void OnExploded(Vector3 dir, float force, bool asShoot)
    {

    }
    public override void Activate()
    {
        base.Activate();
        wreck.gameObject.SetActive(false);
        usedModel.gameObject.SetActive(true);
    }
    public override void Deactivate()
    {
        base.Deactivate();
        wreck.transform.parent = this.transform;
        wreck.transform.localPosition = owlpos;
        wreck.transform.localRotation = owlrot;
    }
    public override void OnHit(RoadObject.eCollisionObject oType, Vector3 hitPosition)
    {
        base.OnHit(oType, hitPosition);
        if (oType == eCollisionObject.vehicle)
        {
            StartCoroutine(LateExplode());
        }
    }
    public override void OnHitByBullet(float damage)
    {
    }
    public override void OnCriticalHit(float damage)
    {
        // An already destroyed car ignores critical hits, so LateExplode cannot start twice.
        if (this.health <= 0) return;

        // Damage goes through the base bullet handling because this class's own OnHitByBullet
        // override does nothing.
        base.OnHitByBullet(damage);
        base.OnCriticalHit(damage);

        if (health_bar != null)
        {
            var p = health_bar.transform.position;
            // Places the health bar at height 5.
            p.y = 5;
            health_bar.transform.position = p;
        }

        if (this.health <= 0)
        {
            StartCoroutine(LateExplode());

        }

    }

}
