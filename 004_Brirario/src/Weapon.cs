using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the vehicle guns. A weapon fires from its loaded magazine (currentAmmoInMagazine of
/// currentMagazineSize rounds, one every fireRate seconds while the trigger is held); magazines
/// counts the magazines left, the loaded one included. Emptying a magazine or reloading with
/// ResetCooldown uses it up, loads the next one and starts the reload (cooldown counts down from
/// maxCooldown seconds). Bullets come from bulletPool, whose first entry is the template the
/// subclasses copy in FillBulletPool.
/// </summary>
public abstract class Weapon : MonoBehaviour
{
    public eWeapon type;
    public ParticleSystem muzzleFlash;
    public Transform rotationRoot;
    public Transform bulletPos;
    public Transform bulletPoolTransform;
    public List<Bullet> bulletPool = new List<Bullet>();

    [HideInInspector]
    public DWeapon dWeapon;
    [HideInInspector]
    public int magazines;
    [HideInInspector]
    public int starterMagazines;

    public float fireRate = 0.1f;
    public int currentMagazineSize = 30;
    public float maxCooldown = 3f;

    protected int currentAmmoInMagazine;
    protected float cooldown;
    protected float lastFireTime;
    protected bool isShooting;
    protected bool isPaused;

    public WeaponDatas Datas
    {
        get { return dWeapon != null ? dWeapon.Data : null; }
    }

    /// <summary>
    /// Percent added to the beast-mode progress of kills with this weapon.
    /// </summary>
    public float BeastModePlus
    {
        get { return Datas != null ? Datas.beastModePlus : 0; }
    }

    /// <summary>
    /// Damage of one hit: the weapon's damage at its evolve and damage level, times the level's
    /// damage multiplier when it has one.
    /// </summary>
    public float Damage
    {
        get
        {
            float damage = 0;
            if (Datas != null)
            {
                damage = Datas.GetDamageUpgradeValue(dWeapon.evolveLevel, dWeapon.damageLevel);
            }
            if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.damageMultiplier > 0)
            {
                damage *= GameLogic.Instance.gameMode.damageMultiplier;
            }
            return damage;
        }
    }

    /// <summary>
    /// Whole seconds of reload left (0 when ready).
    /// </summary>
    public int Cooldown
    {
        get { return Mathf.CeilToInt(cooldown); }
    }

    public bool IsFullyLoaded
    {
        get { return currentAmmoInMagazine >= currentMagazineSize; }
    }

    public bool IsShooting
    {
        get { return isShooting; }
    }

    public virtual void Init()
    {
        if (Datas != null)
        {
            if (Datas.magazineSize > 0) currentMagazineSize = Datas.magazineSize;
            if (Datas.fireRate > 0) fireRate = Datas.fireRate;
            float reload = Datas.GetCooldownUpgradeValue(dWeapon.evolveLevel, dWeapon.reloadLevel);
            if (reload > 0) maxCooldown = reload;
        }

        isShooting = false;
        isPaused = false;
        cooldown = 0;
        lastFireTime = -fireRate;
        currentAmmoInMagazine = magazines > 0 ? currentMagazineSize : 0;
    }

    /// <summary>
    /// Starts shooting; false when paused, reloading or out of ammo.
    /// </summary>
    public virtual bool PullTrigger()
    {
        if (isPaused || cooldown > 0 || magazines <= 0)
            return false;

        if (currentAmmoInMagazine <= 0)
            currentAmmoInMagazine = currentMagazineSize;

        isShooting = true;
        return true;
    }

    public virtual void ReleaseTrigger()
    {
        isShooting = false;
    }

    /// <summary>
    /// Uses up the loaded magazine (when any of it was fired), loads the next one and starts the
    /// reload.
    /// </summary>
    public void ResetCooldown()
    {
        if (currentAmmoInMagazine < currentMagazineSize && magazines > 0)
        {
            magazines--;
        }
        currentAmmoInMagazine = magazines > 0 ? currentMagazineSize : 0;
        cooldown = maxCooldown;
        if (GameLogic.Instance != null && GameLogic.Instance.hud != null)
        {
            GameLogic.Instance.hud.SetWeaponProgress(0f, false, magazines);
        }
    }

    public void AddMagazine(int count)
    {
        magazines += count;
        if (currentAmmoInMagazine <= 0 && magazines > 0)
            currentAmmoInMagazine = currentMagazineSize;
    }

    public void Pause(bool pause)
    {
        isPaused = pause;
        if (pause && isShooting)
        {
            ReleaseTrigger();
        }
    }

    protected virtual void Update()
    {
        if (isShooting && !isPaused && Time.time - lastFireTime >= fireRate && currentAmmoInMagazine > 0)
        {
            lastFireTime = Time.time;
            currentAmmoInMagazine--;
            if (currentAmmoInMagazine <= 0)
            {
                ReleaseTrigger();
                ResetCooldown();
            }
        }

        if (!isShooting && cooldown > 0)
        {
            cooldown = Mathf.Max(0, cooldown - Time.deltaTime);
        }
    }

    /// <summary>
    /// Adds copies of the template so that one magazine can be in flight at once.
    /// </summary>
    protected virtual void FillBulletPool()
    {
        if (bulletPool.Count != 1)
            return;

        for (int i = 0; i < currentMagazineSize; i++)
        {
            Bullet bullet = Instantiate(bulletPool[0], bulletPoolTransform);
            bullet.gameObject.SetActive(false);
            bulletPool.Add(bullet);
        }
    }

    /// <summary>
    /// A bullet not in flight (the template at index 0 is only used when it is the only one); when
    /// all are flying another copy is made.
    /// </summary>
    protected Bullet GetBulletFromPool()
    {
        for (int i = bulletPool.Count > 1 ? 1 : 0; i < bulletPool.Count; i++)
        {
            if (bulletPool[i] != null && !bulletPool[i].gameObject.activeSelf)
                return bulletPool[i];
        }

        if (bulletPool.Count == 0)
            return null;

        Bullet bullet = Instantiate(bulletPool[0], bulletPoolTransform);
        bullet.gameObject.SetActive(false);
        bulletPool.Add(bullet);
        return bullet;
    }
}
