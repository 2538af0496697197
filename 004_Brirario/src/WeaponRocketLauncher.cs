/*
 * Fires one rocket per trigger pull from a pool of inactive clones and reports cooldown progress
 * to the game HUD. Init fills the pool from a single template entry. Update fires once the trigger
 * is held and the fire-rate interval has passed. Shoot activates a pooled rocket, spends a round,
 * clears the shooting flag and sets cooldown to its maximum.
 */
using UnityEngine;

public class WeaponRocketLauncher : Weapon
{
    public ParticleSystem trail_prefab;

    RoadObject target;
    
    public WeaponRocketLauncher() : base() { }

    #region Init

    public override void Init()
    {
        base.Init();
        FillBulletPool();
    }

    #endregion Init   

    //------------------------ Public Methods ---------------//
    #region Public_Methods
    public override bool PullTrigger()
    {
        if (base.PullTrigger() == false) return false;

        return true;
    }

    public override void ReleaseTrigger()
    {
        base.ReleaseTrigger();
    }
    #endregion Public_Methods

    //------------------------ Private Methods --------------//

    #region Private_Methods

    protected override void FillBulletPool()
    {
        // The first entry is the template for every clone, so the pool must hold exactly that one
        // entry before filling.
        if (bulletPool.Count != 1)
        {
            Debug.Log("Bad Bullet pool for " + this.gameObject.name + "!!!");
            return;
        }
        // For example, a magazine size of 4 with 3 magazines makes 12 clones, leaving 13 entries
        // including the template.
        int startAmmo = currentMagazineSize * magazines;
        for (int i = 0; i < startAmmo; i++)
        {
            Bullet newBullet = Instantiate(bulletPool[0], bulletPoolTransform);
            newBullet.gameObject.SetActive(false);
            bulletPool.Add(newBullet);
        }
    }

    protected override void Update()
    {
        #region Game

        if (isShooting)
        {
            if (Time.time - lastFireTime >= fireRate)
            {
                // An empty magazine ends the pull and resets cooldown instead of firing.
                if (currentAmmoInMagazine <= 0)
                {
                    ReleaseTrigger();
                    ResetCooldown();
                }
                else
                    Shoot();
            }
            // calculates cooldown accordingly
            cooldown += Time.deltaTime / ((currentMagazineSize) * fireRate) * maxCooldown;
            GameLogic.Instance.hud.SetWeaponProgress(1 - cooldown / maxCooldown, isShooting, magazines);
        }
        if (GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.inprogress)
        {
            // LookAt sets world rotation, so the launcher faces world forward during play whatever
            // its parent does.
            this.transform.LookAt(this.transform.position + Vector3.forward * 1000);
        }
        #endregion
        //When weapon is not in use
        if (GameLogic.Instance != null && GameLogic.Instance.hud != null && isShooting == false)
        {
            // Idle cooldown drains one unit per second and is clamped at zero, so the HUD fraction
            // reaches exactly 1.
            cooldown -= Time.deltaTime;
            if (cooldown <= 0f)
            {
                cooldown = 0f;
            }
            GameLogic.Instance.hud.SetWeaponProgress(1 - cooldown / maxCooldown, isShooting, magazines);
        }
    }

    protected void Shoot()
    {
        SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_RocketLauncher, this.transform.position);
        lastFireTime = Time.time;
        muzzleFlash.Play();
        BulletRocketLauncher currentBullet = GetBulletFromPool() as BulletRocketLauncher;
        currentBullet.gameObject.SetActive(true);
        currentBullet.Init(bulletPos.position, bulletPos.rotation, trail_prefab, this);
        
        currentAmmoInMagazine -= 1;

        // Clearing the flag limits each trigger pull to a single rocket.
        isShooting = false;

        cooldown = maxCooldown;
    }


    #endregion

}
