/*
 * Cannon weapon that fires one BulletCannon from the pool whenever fireRate seconds have passed,
 * the trigger is held and the magazine has ammo. PullTrigger reports success whatever the base
 * class returns.
 */
using UnityEngine;

public class WeaponCannon : Weapon
{
    RoadObject target;

    public override void Init()
    {
        base.Init();
        FillBulletPool();
    }
    public override bool PullTrigger()
    {
        base.PullTrigger();
        
        return true;
    }
    public override void ReleaseTrigger()
    {
        base.ReleaseTrigger();
    }
    protected override void Update()
    {
        if (isShooting && ((Time.time - lastFireTime) >= fireRate) && (currentAmmoInMagazine > 0))
        {
            Shoot();
        }
        
    }
    protected void Shoot()
    {
        lastFireTime = Time.time;
        BulletCannon bullet = GetBulletFromPool() as BulletCannon;
        bullet.gameObject.SetActive(true);
        bullet.Init(bulletPos.position, bulletPos.transform.rotation);

        currentAmmoInMagazine--;

        // muzzleFlash is optional for this weapon.
        if (muzzleFlash != null)
        {
            muzzleFlash.Play();
        }
    }
}
