/*
 * Pooled base for objects placed along the road (zombies, roadblocks, explosives, power-ups and
 * similar), told apart by a type whose numeric ranges group them. Awake gives each instance an ID,
 * records its starting health and leaves it hidden and disabled until Activate; Deactivate undoes
 * that and hands the health bar and markers back. While active, UpdateObject is driven from
 * outside each frame, OnSpotted turns on the collider and wakes the rigidbody, and Unity collision
 * and trigger callbacks funnel into OnCollided, which classifies the other collider and calls
 * OnHit. Bullet damage goes through DoDamage, which scales damage by a mode-dependent HP factor,
 * shows a pooled health bar and marks the object hit at zero health.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadObject : PoolObject
{
    /// <summary>
    /// Counter shared by all instances; each Awake takes the current value as mID and then
    /// increments it, so IDs follow creation order.
    /// </summary>
    static int ID = 0;


    /// <summary>
    /// Values are grouped into ranges bounded by MIN_ and MAX_ entries (zombies 1 to 99, roadblocks
    /// 102 to 199, explosives 202 to 299 and so on), so a category can be tested by comparing
    /// against those bounds.
    /// </summary>
    public enum eRoadObjectType
    {
        Unknown = -1,
        MIN_ZOMBIE = 0,
        zombie_normal = 1,
        zombie_striker = 2,
        zombie_bull = 3,
        zombie_jumper = 7,
        zombie_striker_idle = 8,
        zombie_fat = 9,

        zombie_jumper_2 = 10,
        zombie_jumper_3 = 11,

        zombie_fat_2 = 12,
        zombie_fat_3 = 13,

        zombie_striker_2 = 14,
        zombie_striker_3 = 15,

        MAX_ZOMBIE = 100,

        MIN_ROADBLOCK = 101,
        roadblock_car = 102,
        roadblock_explodingcar = 103,
        roadblock_brick = 104,
        roadblock_bigcar = 110,
        roadblock_meteor = 112,
        roadblock_garbage_container = 113,
        roadblock_bigrock = 114,
        roadblock_bus_half_front = 115,
        roadblock_bus_half_back = 116,
        roadblock_truck_half_front = 117,
        roadblock_truck_half_back = 118,
        roadblock_schoolbus_half_front = 119,
        roadblock_schoolbus_half_back = 120,
        roadblock_brick_hard = 121,
        MAX_ROADBLOCK = 200,

        MIN_EXPLOSIVE = 201,
        barrel = 202,
        landmine = 203,
        explodable_car = 204,
        MAX_EXPLOSIVE = 300,

        MIN_POWERUP = 301,
        powerup_repairkit = 302,
        powerup_fuel = 303,
        powerup_nitro = 304,
        powerup_ammo = 305,
        powerup_mysterybox = 306,
        powerup_in_pattern = 307,
        powerup_coin = 308,
        supply_crate = 309,
        supply_crate_challenge = 310,
        MAX_POWERUP = 400,

        MIN_SPECIAL = 401,
        ramp = 402,
        death_trigger = 403,
        MAX_SPECIAL = 500,

        MIN_MISSION = 501,
        crater = 502,
        challenge_finish = 503,
        turret_finish = 504,
        MAX_MISSION = 600,

        MIN_MISC = 601,
        spawner = 602,
        shoot_sign = 603,
        MAX_MISC = 700,
    };

    /// <summary>
    /// Classification of whatever this object touched; OnCollided picks one and passes it to OnHit,
    /// and subclasses decide how to react to each.
    /// </summary>
    public enum eCollisionObject
    {
        defaultObject = 0,
        vehicle = 1,
        striker = 2,
        standingObject = 3,
        explosion_force = 4,
        bullet = 5,
        zombie = 6,	//general
        moving_car = 7,
        fatzombie = 8,
        zombieNormal = 9,
        MIN_PART = 10,
        part_slicer = 11,
        MAX_PART = 12,
        car = 13,
        none = 14
    };

    public eRoadObjectType type;
    /// <summary>
    /// When true, Activate enables the collider at once; otherwise it stays off until OnSpotted.
    /// </summary>
    public bool isColliderAlwaysActive;

    public float slowDownFactor;
    public int armorDecrease;

    [HideInInspector]
    public Transform tr;

    /// <summary>
    /// Set at Activate and refreshed by UpdateObject only after the object has been hit, so it then
    /// follows the object as it is knocked away.
    /// </summary>
    public float zPos;
    public bool isSpotted;
    public float spotDistance = 80;

    [HideInInspector]
    public Collider collider;

    public float health = 100;
    [HideInInspector]
    public bool isFixedRotation;

    protected bool isHit;
    protected bool isHitWithVehicle;

    /// <summary>
    /// Captured in Awake before Init, which may overwrite it; Activate restores health to this
    /// value and the health bar uses it as its maximum.
    /// </summary>
    protected float startHealth;

    //health bar
    protected HealthBar health_bar;
    private int mID = -1;
    public float healthBarHeight = 3;

    //zombie marker
    protected AlwaysLookAt zombieMarker;

    [HideInInspector]
    public int useZombieMarker; //WARNING no enum, values 0 = NONE, 1 = NORMAL, 2 = BOSS

    //target marker
    public Transform targetMarkerParent;
    public Mission.eType markedMission;
    protected TargetMarker targetMarker;
    protected float targetMarkerActivationDistance;
    /// <summary>
    /// Kept squared so UpdateObject can compare against SqrMagnitude without a square root.
    /// </summary>
    protected float sqrTargetMarkerActivationDistance;

    //critical hit detection
    public List<GameObject> particles = new List<GameObject>();
    /// <summary>
    /// Time of the last DoDamage call; UpdateObject returns the health bar to its pool once more
    /// than 3 seconds have passed since then.
    /// </summary>
    protected float lastDamageTime = 0;

    public GameObject criticalHitTrigger;
    public LayerMask criticalHitLayer;
    private Transform criticalHitTriggerParent;
    private Vector3 criticalHitTriggerLocalPosition;


    public bool IsHit { get { return isHit; } }

    public bool IsHitWithVehicle { get { return isHitWithVehicle; } }


    public int GetID()
    {
        return mID;
    }

    /// <summary>
    /// Runs once per pooled instance. Collider, particles and the component itself are switched off
    /// so a new object stays inert until Activate, and Init runs only after startHealth has been
    /// recorded.
    /// </summary>
    void Awake()
    {
        mID = ID++;
        tr = this.transform;

        isSpotted = false;
        isActive = false;

        collider = GetComponent<Collider>();
        if(collider != null)
            collider.enabled = false;

        startHealth = health;

        Init();

        foreach (GameObject g in particles)
            g.SetActive(false);

        this.enabled = false;
    }

    public float GetMaxHealth()
    {
        return startHealth;
    }

    /// <summary>
    /// Not a Unity message; it has to be called by whatever updates active road objects. Nothing
    /// happens during the PvP and guild intro, outro and cinematic states.
    /// </summary>
    public virtual void UpdateObject()
    {
        if (GameLogic.Instance.State == GameLogic.eState.pvpintro || GameLogic.Instance.State == GameLogic.eState.pvpoutro || 
            GameLogic.Instance.State == GameLogic.eState.guildintro || GameLogic.Instance.State == GameLogic.eState.guildoutro ||
            GameLogic.Instance.State == GameLogic.eState.guildcinematic)
            return;

        if(tr == null)
            return;

        if (isHit)
            zPos = tr.position.z;

        if (health_bar != null)
        {
            if (Time.time - lastDamageTime > 3)
            {
                HealthBarPool.Instance.Put(health_bar);
                health_bar = null;
            }
            else
            {
                // The bar grows with Z distance from the camera so it stays readable: 60 units
                // away gives 1 + 60 / 60 = 2.
                float bar_scale = 1 + Mathf.Abs(tr.position.z - CGame.Instance.MainCamera.transform.position.z) / 60;
                health_bar.transform.localScale = new Vector3(bar_scale, bar_scale, bar_scale);
            }
        }

        // The activeInHierarchy check makes this fire once, the first time the vehicle comes
        // within the activation distance, instead of replaying the animation every frame.
        if(targetMarker != null && !targetMarker.gameObject.activeInHierarchy &&
            Vector3.SqrMagnitude(tr.position - GameLogic.Instance.vehicle.transform.position) < sqrTargetMarkerActivationDistance)
        {
            targetMarker.gameObject.SetActive(true);
            targetMarker.PlayAnim();
        }
    }

    protected virtual void Init()
    {
        this.enabled = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored while already active. Health and isHit are reset here for reuse from the pool, while
    /// isHitWithVehicle is cleared in Deactivate.
    /// </summary>
    public override void Activate()
    {
        if (isActive) return;

        base.Activate();

        gameObject.SetActive(true);

        if (collider != null)
            collider.enabled = isColliderAlwaysActive;

        this.enabled = true;

        zPos = tr.position.z;

        isHit = false;
        health = startHealth;

        foreach (GameObject g in particles)
            g.SetActive(true);
    }

    /// <summary>
    /// Ignored while inactive. The rigidbody is put to sleep so a pooled object keeps no motion.
    /// The target marker is destroyed rather than pooled, so LoadTargetMarker has to be called
    /// again for a later activation.
    /// </summary>
    public override void Deactivate()
    {
        if (!isActive) return;

        gameObject.SetActive(false);

        isSpotted = false;
        isHit = false;
        isHitWithVehicle = false;

        if (collider != null)
            collider.enabled = false;

        if (GetComponent<Rigidbody>() != null)
            GetComponent<Rigidbody>().Sleep();

        foreach (GameObject g in particles)
            g.SetActive(false);

        if (health_bar != null)
        {
            HealthBarPool.Instance.Put(health_bar);
            health_bar = null;
        }
        RemoveZombieMarker();

        if (targetMarker != null)
            Object.Destroy(targetMarker.gameObject);

        base.Deactivate();

        this.enabled = false;
    }

    /// <summary>
    /// Acts only once per activation, because Deactivate clears isSpotted. An object already hit is
    /// marked spotted but its collider and rigidbody are left as they are.
    /// </summary>
    public virtual void OnSpotted()
    {
        if (isSpotted) return;

        isSpotted = true;

        if (isHit) return;

        if (collider != null)
            collider.enabled = true;

        if (GetComponent<Rigidbody>() != null)
            GetComponent<Rigidbody>().WakeUp();
    }

    public virtual void CreateZombieMarker()
    {
        if (ZombieMarkerPool.instance != null)
        {
            zombieMarker = ZombieMarkerPool.instance.Get();
            zombieMarker.transform.parent = transform;
            // Placed one unit above the health bar height so the two do not overlap.
            zombieMarker.transform.localPosition = Vector3.up * (healthBarHeight + 1);

            zombieMarker.target = CGame.Instance.MainCamera.transform;

            zombieMarker.gameObject.GetComponent<Marker>().SetType(useZombieMarker - 1);
            zombieMarker.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// With useZombieMarker equal to 1 the marker stays attached and is only hidden, and the
    /// setting is kept. Any other value sends the marker back to the pool and resets the setting to
    /// 0, even when no marker exists.
    /// </summary>
    public virtual void RemoveZombieMarker()
    {
        if (zombieMarker != null)
        {
            if (useZombieMarker != 1)
            {
                useZombieMarker = 0;
                if (ZombieMarkerPool.instance != null)
                    ZombieMarkerPool.instance.Put(zombieMarker);
                zombieMarker = null;
            }
            else
            {
                zombieMarker.gameObject.SetActive(false);
            }
        }
        else if (useZombieMarker != 1)
        {
            useZombieMarker = 0;
        }
    }

    /// <summary>
    /// Each call instantiates a new marker from Resources under targetMarkerParent, starting
    /// hidden; UpdateObject reveals it once the vehicle is within activationDistance.
    /// </summary>
    public virtual void LoadTargetMarker(float activationDistance)
    {
        targetMarker = Instantiate<TargetMarker>(Resources.Load<TargetMarker>("TargetMarker"), targetMarkerParent);
        targetMarker.transform.localPosition = V3.zero;
        targetMarker.gameObject.SetActive(false);

        targetMarkerActivationDistance = activationDistance;
        sqrTargetMarkerActivationDistance = activationDistance * activationDistance;

        targetMarker.target = CameraLogic.Instance.mainCamera.transform;
    }

    /// <summary>
    /// The base version only records the hit; subclasses override it to react by collision type.
    /// </summary>
    public virtual void OnHit(eCollisionObject oType, Vector3 hitPosition)
    {
        if (!isActive) return;

        isHit = true;

        if (oType == eCollisionObject.vehicle)
            isHitWithVehicle = true;
    }

    public virtual void OnHitByBullet(float damage)
    {
        // Coins ignore bullets in the base version.
        if (!isActive || type == eRoadObjectType.powerup_coin) return;

        DoDamage(damage);
    }

    public virtual void OnCriticalHit(float damage)
    {
        if (!isActive) return;

        OnHitByBullet(damage);
    }

    /// <summary>
    /// Damage is divided by 1 plus the zombie HP factor from the PvP mode or from the selected
    /// mission level: with a factor of 0.5, a 30 damage hit removes 20. Health is clamped at 0, and
    /// reaching 0 sets isHit, which subclasses check after calling this.
    /// </summary>
    public virtual void DoDamage(float damage)
    {
        float pvp_adjust = 0;

        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.pvp)
        {
            pvp_adjust = PvPManager.gameMode.zombieHP;
        }
        else
        {
            pvp_adjust = MissionSystem.GetLevel(User.LastSelectedTier, User.LastSelectedLevelId).zombieHP;
        }

        lastDamageTime = Time.time;

        damage = damage / (1 + pvp_adjust);

        health -= damage;
        if (health < 0)
            health = 0;

        // A bar is fetched only while health is strictly between 0 and the maximum, so a first
        // shot that kills outright never shows one.
        if (health < startHealth && health > 0)
        {
            if (health_bar == null)
            {
                health_bar = HealthBarPool.Instance.Get(transform, healthBarHeight);
                if (health_bar != null)
                    health_bar.Init(startHealth);
            }
        }

        if (health_bar != null)
        {
            health_bar.SetHealth(health);

            if (health <= 0)
            {
                HealthBarPool.Instance.Put(health_bar);
                health_bar = null;
            }
        }

        if (health <= 0)
        {
            isHit = true;
        }
    }

    /// <summary>
    /// Saves the original parent and local position so DisableCriticalHitTrigger can put the
    /// trigger back where it was.
    /// </summary>
    protected virtual GameObject EnableCriticalHitTrigger()
    {
        if (criticalHitTrigger == null) return null;

        criticalHitTriggerParent = criticalHitTrigger.transform.parent;
        criticalHitTriggerLocalPosition = criticalHitTrigger.transform.localPosition;

        //Move the collider to root so we don't have scale issues!
        criticalHitTrigger.transform.parent = this.transform;
        criticalHitTrigger.SetActive(true);

        return criticalHitTrigger;
    }

    protected virtual void DisableCriticalHitTrigger()
    {
        if (criticalHitTrigger == null) return;

        //Move the collider to its original place!
        criticalHitTrigger.transform.parent = criticalHitTriggerParent;
        criticalHitTrigger.transform.localPosition = criticalHitTriggerLocalPosition;
        criticalHitTrigger.SetActive(false);
    }

    /// <summary>
    /// The trigger is active only for this raycast. The result is true only when the first hit
    /// within 1000 units on criticalHitLayer is this object's own trigger, and both paths restore
    /// the trigger before returning.
    /// </summary>
    public virtual bool IsCriticalHit(Ray ray)
    {
        GameObject hitTrigger = EnableCriticalHitTrigger();

        RaycastHit info;
        if (Physics.Raycast(ray, out info, 1000, criticalHitLayer.value) && info.collider.gameObject == hitTrigger)
        {
            DisableCriticalHitTrigger();
            return true;
        }

        DisableCriticalHitTrigger();
        return false;
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
		if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Road")) return;
        if (collision.gameObject.CompareTag("Bullet")) return;

        // Uses the first contact point when there is one, otherwise this object's own position.
        if (collision.contacts != null && collision.contacts.Length > 0)
            OnCollided(collision.collider, collision.contacts[0].point);
        else
            OnCollided(collision.collider, transform.position);
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Road") || collider.gameObject.layer == LayerMask.NameToLayer("Deadline")) return;
        if (collider.gameObject.CompareTag("Bullet")) return;

        OnCollided(collider, transform.position);
    }

    /// <summary>
    /// With asShoot the explosion counts as a bullet of float.MaxValue damage, which still kills
    /// after the HP division; otherwise it is an explosion_force hit.
    /// </summary>
    public virtual void OnExploded(Vector3 dir, float force, bool asShoot)
    {
        if (asShoot)
            OnHitByBullet(float.MaxValue);
        else
            OnHit(eCollisionObject.explosion_force, transform.position);
    }

    /// <summary>
    /// The order of checks matters. Known tags are matched first. Then any collider with no
    /// rigidbody, or one slower than 2, counts as standingObject before the Zombie layer test, so a
    /// slow zombie-layer object is standing. A rigidbody moving between 2 and 10 on another layer
    /// stays defaultObject, and only one faster than 10 is moving_car.
    /// </summary>
    public virtual void OnCollided(Collider collider, Vector3 collisionPoint)
    {
        if (!isActive) return;

        eCollisionObject cObject = eCollisionObject.defaultObject;

        Rigidbody otherRb = collider.gameObject.GetComponent<Rigidbody>();

        if (collider.gameObject.layer == LayerMask.NameToLayer("ZombieStrikerAnimCollider"))
            return;

        if (collider.gameObject.tag == "Striker")
        {
            cObject = eCollisionObject.striker;
        }
        else if(collider.gameObject.tag == "FatZombie")
        {
            cObject = eCollisionObject.fatzombie;
        }
        else if (collider.gameObject.tag == "Vehicle")
        {
            cObject = eCollisionObject.vehicle;
        }
        else if (collider.gameObject.tag == "Vehicle_RO")
        {
            cObject = eCollisionObject.vehicle;
        }
        else if (collider.gameObject.tag == "CarPenis")
        {
            cObject = eCollisionObject.vehicle;
        }
        else if (collider.gameObject.tag == "Slicer")
        {
            cObject = eCollisionObject.part_slicer;
        }
        else if (collider.gameObject.tag == "Zombie")
        {
            cObject = eCollisionObject.zombieNormal;
        }
        else if ((otherRb != null && otherRb.velocity.magnitude < 2) || otherRb == null)
        {
            cObject = eCollisionObject.standingObject;
        }
        else if (collider.gameObject.layer == LayerMask.NameToLayer("Zombie"))
        {
            cObject = eCollisionObject.zombie;
        }
        else if (otherRb != null)
        {
            if (otherRb.velocity.magnitude > 10)
                cObject = eCollisionObject.moving_car;
        }

        // Hits are forwarded only once spotted, except when a striker is on either side.
        if (isSpotted || cObject == eCollisionObject.striker || type == eRoadObjectType.zombie_striker)
        {
            OnHit(cObject, collisionPoint);
        }
    }
}
