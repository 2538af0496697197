/*
 * Fires pooled bullets from bulletPos while the trigger is held, each shot taking one round from
 * the magazine. Emptying the magazine releases the trigger and resets the cooldown, which Update
 * then drains while not shooting; the muzzle flash starts and stops with the trigger.
 */
using UnityEngine;

/// <summary>
/// Rifle whose shots (BulletAlternateRifleGun) seek a target near the aim and remember it as
/// PreviousTarget for the next shot; hit effects come from the particle manager.
/// </summary>
public class WeaponAlternateRifleGun : Weapon
{
    [HideInInspector]
    public RoadObject PreviousTarget;

    public override void Init()
    {
        base.Init();
        PreviousTarget = null;
        FillBulletPool();
    }

    public override bool PullTrigger()
    {
        if (base.PullTrigger() == false)
            return false;

        if (muzzleFlash != null)
            muzzleFlash.Play();
        return true;
    }

    public override void ReleaseTrigger()
    {
        base.ReleaseTrigger();
        if (muzzleFlash != null)
            muzzleFlash.Stop();
    }

    protected override void Update()
    {
        // At most one shot per frame: with fireRate 0.1 and the last shot at 2.00 s, the next
        // fires on the first frame at 2.10 s or later, and only while rounds remain.
        if (isShooting && !isPaused && Time.time - lastFireTime >= fireRate && currentAmmoInMagazine > 0)
        {
            Shoot();
        }

        if (!isShooting && cooldown > 0)
        {
            // Clamped so cooldown never drops below zero.
            cooldown = Mathf.Max(0, cooldown - Time.deltaTime);
        }
    }

    protected void Shoot()
    {
        lastFireTime = Time.time;
        BulletAlternateRifleGun bullet = GetBulletFromPool() as BulletAlternateRifleGun;
        if (bullet != null)
        {
            bullet.gameObject.SetActive(true);
            bullet.Init(bulletPos.position, bulletPos.rotation, this);
        }

        currentAmmoInMagazine--;
        if (currentAmmoInMagazine <= 0)
        {
            ReleaseTrigger();
            ResetCooldown();
        }
    }

    public void MakeBarrierHitParticle(Vector3 pos)
    {
        if (ParticleManager.Instance != null)
            ParticleManager.Instance.MakeParticle(eParticle.BarrierHit, pos, Quaternion.identity);
    }

    public void MakeCarHitParticle(Vector3 pos)
    {
        if (ParticleManager.Instance != null)
            ParticleManager.Instance.MakeParticle(eParticle.CarHit, pos, Quaternion.identity);
    }
}
