/*
 * Drives a child VehicleAnimation from public fields that can be edited in the inspector, even
 * outside play mode. Each frame Update copies the wheel, body and weapon values across. It also
 * turns the PlayShootAnim, DoExplode, DoBeastMode and DoSkidding flags into start and stop calls
 * that fire only when a flag changes. Init must run first, because until it does Update returns at
 * once. Explode hands the vehicle to physics and clears the init flag, so the fields stop driving
 * the animation after that.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VehicleAnimationLayer : MonoBehaviour
{
    public VehicleAnimation anim;

    public float wheelHeightFront = 0F;
    public float wheelHeightBack = 0F;

    public Vector3 bodyRotation;
    public Vector3 bodyPosition;

    public float wheelRotation = 0F;
    public float frontWheelRotationY = 0F;

    /// <summary>
    /// Set by Init and cleared by Explode; Update does nothing while it is false.
    /// </summary>
    bool _initied;

    public Vector3 weaponRot = new Vector3(0, 0, 0);

    public bool PlayShootAnim = false;

    public bool DoExplode = false;
    /// <summary>
    /// Stays true after Explode, and Init does not reset it, so a later Init cannot set off a
    /// second explosion.
    /// </summary>
    bool wasExplode = false;

    public bool DoSkidding = false;
    public bool DoBeastMode = false;

    /// <summary>
    /// These hold the state last applied, while the public Do flags hold the requested state;
    /// effects are started or stopped only when the two differ.
    /// </summary>
    bool isSkidding = false;
    bool isBeastMode = false;

    bool isShooting = false;

    public void Init()
    {
        anim = GetComponentInChildren<VehicleAnimation>();

        // Reading the animation's current heights means the first Update writes them back
        // unchanged instead of overwriting them with the zero defaults.
        wheelHeightBack = anim.wheelHeightBack;
        wheelHeightFront = anim.wheelHeightFront;

        _initied = true;
    }

    public void Update()
    {
        if (!_initied)
        {
            return;
        }

        anim.wheelHeightFront = wheelHeightFront;
        anim.wheelHeightBack = wheelHeightBack;

        anim.bodyPosition = bodyPosition;
        anim.bodyRotation = bodyRotation;

        anim.wheelsRotationX = wheelRotation;
        anim.frontwheelsRotationY = frontWheelRotationY;

        anim.SetWeaponRot(weaponRot);

        // Both calls happen every frame, but the isShooting guard forwards only the transitions to
        // anim.
        if (PlayShootAnim)
        {
            StartShoot();
        }
        else
        {
            StopShoot();
        }

        if (DoExplode && !wasExplode)
        {
            Explode();
        }

        if (DoBeastMode && !isBeastMode)
        {
            // The lookup includes inactive children, so the effect is applied even when the
            // Vehicle object is disabled.
            var vehicle = GetComponentInChildren<Vehicle>(true);
            if (vehicle != null && vehicle.vehicleEffects != null)
            {
                vehicle.vehicleEffects.Play(VehicleEffects.eVehicleEffect.Nitro);
            }
            isBeastMode = true;
        }

        if (!DoBeastMode && isBeastMode)
        {
            var vehicle = GetComponentInChildren<Vehicle>(true);
            if (vehicle != null && vehicle.vehicleEffects != null)
            {
                vehicle.vehicleEffects.Stop(VehicleEffects.eVehicleEffect.Nitro);
            }
            isBeastMode = false;
        }

        if (DoSkidding && !isSkidding)
        {
            var vehicle = GetComponentInChildren<Vehicle>(true);
            if (vehicle != null)
            {
                if (vehicle.vehicleSound != null)
                {
                    vehicle.vehicleSound.Skidding(true);
                }

                if (vehicle.vehicleEffects != null)
                {
                    vehicle.vehicleEffects.EmitSkidMarks(true);
                }
            }
            isSkidding = true;
        }

        if (!DoSkidding && isSkidding)
        {
            var vehicle = GetComponentInChildren<Vehicle>(true);
            if (vehicle != null)
            {
                if (vehicle.vehicleSound != null)
                {
                    vehicle.vehicleSound.Skidding(false);
                }

                if (vehicle.vehicleEffects != null)
                {
                    vehicle.vehicleEffects.EmitSkidMarks(false);
                }
            }
            isSkidding = false;
        }
    }

    public void Explode()
    {
        // Detaching from the parent lets the body fly free of whatever carried it.
        transform.parent = null;
        wasExplode = true;
        var rb = gameObject.GetComponentInChildren<Rigidbody>();
        // The body is made non-kinematic and given gravity so that the torques and force below
        // take effect.
        rb.isKinematic = false;
        var vehicle = GetComponentInChildren<Vehicle>(true);
        rb.useGravity = true;
        rb.maxAngularVelocity = 30f;
        rb.angularDrag = .3f;
        rb.centerOfMass = V3.up;

        vehicle.transform.parent = null;

        ParticleManager.Instance.MakeParticle(eParticle.Explosion, transform.position, transform.rotation);
        vehicle.SetOnFire(true);

        rb.AddTorque(Quaternion.Euler(UnityEngine.Random.Range(0f, 30f), UnityEngine.Random.Range(-70f, 70f), UnityEngine.Random.Range(-30f, 30f)) * Vector3.forward * 10f * rb.mass, ForceMode.Impulse);
        rb.AddTorque(new Vector3(0f, 30f, (UnityEngine.Random.value - .5f) * 10f) * rb.mass, ForceMode.Impulse);
        // The force shrinks as upward speed grows: at rest it is -50000, and at a vertical
        // velocity of 4 it is -50000 / 5 = -10000.
        rb.AddExplosionForce(-50000f / (rb.velocity.y + 1f), rb.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), -1f, -3f), 100f, 0.2f, ForceMode.Impulse);

        vehicle.vehicleSound.StopEngine();
        vehicle.vehicleEffects.EnableWheelSmokes(false);
        vehicle.vehicleSound.Skidding(false);

        // Update now returns early, so the animation no longer overrides the tumbling body.
        _initied = false;
    }

    public void StartShoot()
    {
        // A repeat call while already shooting is ignored, so anim.StartShoot runs once per
        // shooting spell.
        if (!isShooting)
        {
            isShooting = true;
            anim.StartShoot();
        }
    }

    public void StopShoot()
    {
        if (isShooting)
        {
            isShooting = false;
            anim.StopShoot();
        }
    }
}
