/*
 * Builds a burning car variant on top of the base car. When spotted, it has a 75% chance of
 * exploding after 0.1 to 0.5 seconds, which throws it upward and toward -z and sends explosion
 * events to the camera and the player vehicle's physics. Activate lights the model's fire, and
 * Deactivate stops the audio started on spotting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoadObject_CarExplosive : RoadObject_Car
{
    public AudioSource audio;
    protected override void Init()
    {
        base.Init();
    }
    public override void OnSpotted()
    {
        base.OnSpotted();
        if (Random.value < 0.75f)
            StartCoroutine(LateExplode());
        if (User.IsSoundEnabled)
            audio.Play();
    }
    private IEnumerator LateExplode()
    {
        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        ParticleManager.Instance.MakeParticle(eParticle.Explosion, tr.position, Quaternion.identity);
        SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Explosion_Car_01, this.transform.position, 4, 1);
        collider.enabled = true;
        rbody.useGravity = true;
        // 30% of the time the sideways direction is random; otherwise it is the sign of -x,
        // pushing the car toward x = 0. At x 4, xDir is -1.
        float xDir = Mathf.Sign(Random.value < 0.3f ? Random.value - 0.5f : -this.transform.position.x * 0.3f);
        // 70% of throws are moderate; the rest push harder backward and further sideways. All
        // forces scale with mass, so every model gets the same acceleration.
        if (Random.value < 0.7f)
        {
            rbody.AddForce(new Vector3(xDir * Random.Range(0f, 300f), Random.Range(1200f, 1700f), Random.Range(-1200f, -1700f)) * rbody.mass);

        }
        else
        {
            rbody.AddForce(new Vector3(xDir * Random.Range(0f, 700f), Random.Range(1200f, 1700f), Random.Range(-2500f, -3500f)) * rbody.mass);

        }
        rbody.AddTorque(new Vector3(Random.Range(300f, 700f) * Mathf.Sign(Random.value - 0.5f), Random.Range(-500f, 500f), Random.Range(400f, 700f)) * rbody.mass * 3f);
        CameraLogic.Instance.OnExplosion(tr.position);
        // The explosion is passed to the vehicle physics with radius and force 0.
        GameLogic.Instance.vehicle.vehiclePhysics.OnExplosion(tr.position, 0f, 0f);
    }
    public override void Activate()
    {
        base.Activate();
        usedModel.EnableFire();
    }
    public override void Deactivate()
    {
        base.Deactivate();
        audio.Stop();
    }
}
