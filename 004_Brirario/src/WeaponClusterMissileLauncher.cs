/*
 * Launcher that, while shooting, drops a missile on a random road point ahead at each fireRate
 * interval. It releases the trigger itself when the magazine empties. PullTrigger and
 * ReleaseTrigger start and stop the muzzle flash, so it must be assigned.
 */
using UnityEngine;

public class WeaponClusterMissileLauncher : Weapon
{
    public LayerMask roadLayer;
    RoadObject target;
    public float minRange = 20.0f;
    public float maxRange = 75.0f;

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
        BulletClusterMissileLauncher bullet = GetBulletFromPool() as BulletClusterMissileLauncher;
        bullet.gameObject.SetActive(true);
        // The target is found by casting straight down from height 1000 at a random integer x from
        // -25 to 24, minRange to maxRange ahead. If the road layer isn't hit, the missile lands
        // straight ahead at a random range.
        Ray ray = new Ray(new Vector3(Random.Range(-25, 25), 1000.0f, transform.position.z + Random.Range(minRange, maxRange)), Vector3.down);
        RaycastHit rch;
        if (Physics.Raycast(ray, out rch, float.MaxValue, roadLayer))
        {
            bullet.Init(bulletPos.position, rch.point);
        }
        else
        {
            bullet.Init(bulletPos.position, transform.position + (Vector3.forward * Random.Range(minRange, maxRange)));
        }

        currentAmmoInMagazine--;
        if(currentAmmoInMagazine <= 0)
        {
            ReleaseTrigger();
        }
    }

}
