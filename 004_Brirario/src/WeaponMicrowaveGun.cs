/*
 * Microwave weapon that, while shooting, spawns a pulse at bulletPos every fireRate seconds and
 * reports the remaining ammo to the HUD.
 */
using UnityEngine;

public class WeaponMicrowaveGun : Weapon
{
    RoadObject target;

    public override void Init()
    {
        base.Init();
        FillBulletPool();
    }
    public override bool PullTrigger()
    {
        if (base.PullTrigger() == false)
        {
            return false;
        }
        muzzleFlash.Play();
        return true;
    }
    public override void ReleaseTrigger()
    {
        base.ReleaseTrigger();
        muzzleFlash.Stop();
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
        BulletMicrowaveGun bullet = GetBulletFromPool() as BulletMicrowaveGun;
        bullet.gameObject.SetActive(true);
        // Init sets no position, so the pulse is moved to bulletPos afterwards.
        bullet.Init(this);
        
        bullet.transform.position = bulletPos.position;

        currentAmmoInMagazine--;

        // The HUD receives the raw ammo count here, rather than the 0..1 value the machine gun
        // passes.
        GameLogic.Instance.hud.SetWeaponProgress(currentAmmoInMagazine, isShooting, magazines);

        if (muzzleFlash != null)
        {
            muzzleFlash.Play();
        }
    }
}
