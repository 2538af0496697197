/*
 * Runs a pooled fat-zombie road obstacle that leaps onto the road ahead of the player vehicle and
 * then falls as a ragdoll. Activate resets pose, animation, colliders and the jump marker. Each
 * UpdateObject checks how far ahead the jump marker is and starts the Jump_Co coroutine once per
 * activation; the coroutine arcs the body to the marker, spawns road cracks, reports mission
 * events and turns on ragdoll. OnHit, OnHitByBullet and OnExploded switch to ragdoll through
 * RagdollMode, apply forces and report kills, scores and achievements. Deactivate undoes the jump
 * and ragdoll state so the object can be reused.
 */
using UnityEngine;
using System.Collections;

public class RoadObject_ZombieFat : RoadObject {

	public LmUpdater lmUpdater;
    public RandomMaterial rm;
    public Animation actor;
    public Transform bip0;
    /// <summary>
    /// Multiplies the jumpHeightCurve output to give the absolute world y during a jump; the start
    /// height is not added.
    /// </summary>
    public float jumpHeightScale = 10f;
    public SoftShadow_Zombie shadow;
    public ZombieRandomizer randomizer;
    /// <summary>
    /// Marker whose local offset (targetOPos) sets the landing point; during a jump it is parented
    /// to GameLogic so it stays fixed in world space while this object moves.
    /// </summary>
    public GameObject jumpTarget;
    /// <summary>
    /// Used twice: as the rate at which jump progress t advances, so a jump lasts 1/jumpSpeed
    /// seconds, and in UpdateObject's trigger distance currentSpeed*jumpSpeed.
    /// </summary>
    public float jumpSpeed = 1f;
    public AnimationCurve jumpHeightCurve;
    public GameObject helmet;
    public GameObject shield;
    /// <summary>
    /// helmetParent and shieldParent receive the helmet and shield while ragdoll is on; the two
    /// original parents take them back when it is turned off.
    /// </summary>
    public Transform helmetParent;
    public Transform shieldParent;
    public Transform originalHelmetParent;
    public Transform originalShieldParent;
    /// <summary>
    /// Ragdoll limb bodies; their order matters in OnHit, where the first six get a smaller slicing
    /// impulse than the rest.
    /// </summary>
    public Rigidbody[] rd_bodies = new Rigidbody[0];
    public Collider[] rd_colliders = new Collider[0];

    protected Vector3[] localPos = new Vector3[0];

    /// <summary>
    /// Bone local transforms captured on the first Activate; a zero length means nothing has been
    /// captured yet.
    /// </summary>
    protected Vector3[] snapshotPos = new Vector3[0];
    protected Quaternion[] snapshotRot = new Quaternion[0];

    protected float speed;
    protected Vector3 walkDir;
    protected Vector3 walkVel;
    protected bool ragdollMode;
    /// <summary>
    /// Starts true so the RagdollMode(false, 0) call in the first Activate gets past its
    /// unchanged-state early return and fully sets up the animated state.
    /// </summary>
    protected bool hasRagDollMode = true;
    protected bool isExploded;
    protected float attackRadius;
    protected int attackState;
    protected bool willAttack;
    protected bool die_animation;
    protected Rigidbody rb;
    protected int roarState;
    protected bool needActor;
    protected Transform vhcTr;
    BoxCollider turretModeCollider;
    protected int hangingState = -1; //-1 : not initialized, 0 : not hanging, 1 : started, 2 : ended
    /// <summary>
    /// Together with lastZPosUpdated, drives the stillness sampling in FixedUpdate; -1 and 0 are
    /// the reset values from resetLastZ.
    /// </summary>
    protected float lastZPos = -1;
    protected float lastZPosUpdated;
    protected int ragdollModeNum;
    float attackStateTime = 0;
    float attackRoarDuration = 0;
    protected bool screamed = false;
    protected Coroutine cr_jump = null;
    /// <summary>
    /// Limits each activation to one jump; only Deactivate clears it.
    /// </summary>
    bool hasJumped = false;
    /// <summary>
    /// Local offset of jumpTarget captured in Init, used to put the marker back after each jump and
    /// on Deactivate.
    /// </summary>
    Vector3 targetOPos;
    /// <summary>
    /// Static, so all fat zombies share one scream throttle: once a scream plays, none plays again
    /// for a random 0.1 to 4.5 seconds.
    /// </summary>
    static float nextScreamTime;
    public Vector3 fromPos;
    public Vector3 toPos;

    /// <summary>
    /// Reads the bones of the first SkinnedMeshRenderer found under the actor and records each
    /// bone's local position and rotation, indexed like skin.bones.
    /// </summary>
    protected void SetSnapshot() {
        var skin = actor.GetComponentInChildren<SkinnedMeshRenderer>();
		snapshotPos = new Vector3[skin.bones.Length];
        snapshotRot = new Quaternion[skin.bones.Length];
        for (int i = 0; i < skin.bones.Length; i++) {
            snapshotPos[i] = skin.bones[i].localPosition;
            snapshotRot[i] = skin.bones[i].localRotation;
        }
    }

    protected void GetSnapshot()
    {
    }

    /// <summary>
    /// Records the marker's resting local offset before any jump moves it.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        targetOPos = jumpTarget.transform.localPosition;
    }

    /// <summary>
    /// Prepares the ragdoll so it is ready when needed: limb bodies become non-kinematic, the bip0
    /// ragdoll root is hidden and the animation is stopped until Activate.
    /// </summary>
    public override void PreWarm() {
        base.PreWarm();

        foreach (Rigidbody rdb in rd_bodies) {
            rdb.isKinematic = false;
        }

        bip0.gameObject.SetActive(false);
        rb = GetComponent<Rigidbody>();
        actor.enabled = false;
        lastRagdollTime = 0;

        // Includes inactive children, so every Rigidbody in the hierarchy gets heavier; for
        // example, a mass of 10 becomes 40, which the mass-scaled forces in OnHit and OnExploded
        // account for.
        var rds = transform.GetComponentsInChildren<Rigidbody>(true);
        foreach (var rd in rds)
        {
            rd.mass *= 4;
        }
    }
    public override void Activate()
    {
        // Bones are captured only once per object, on its first activation.
        if (snapshotRot.Length == 0) {
            SetSnapshot();
        }
        else {
            GetSnapshot();
        }

        vhcTr = GameLogic.Instance.vehicle.transform;

        isSpotted = false;
        base.Activate();
        willAttack = true;
        walkDir = tr.forward;
        // Forces the animated state before bip0 is posed, so the ragdoll root is hidden and the
        // main collider is on.
        RagdollMode(false, 0);
        bip0.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        bip0.localEulerAngles = new Vector3(-90f,90f,0f);
        hangingState = -1;
        resetLastZ();

        if (shadow != null) {
            shadow.CalcShadow(bip0.position, true);
        }

        isExploded = false;
        die_animation = false;

        speed = 0;
        // 250 normally, reduced to 80 in turret levels.
        attackRadius = 250;

        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
            attackRadius = 80;

        bip0.transform.localPosition = new Vector3(bip0.transform.localPosition.x, 0.7f, bip0.transform.localPosition.z);
        actor.enabled = true;

        roarState = 0;

        SetRandomAnimation();
        // Final bip0 local position for the activation is the origin, replacing the 0.7 height set
        // above.
        bip0.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        screamed = false;
        isActive = true;
        rm.Init();
        lmUpdater.SetLM(true);
        // Added only once per object and only in turret levels: a trigger copy of the existing
        // BoxCollider with the same center and size.
        if (turretModeCollider == null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
        {
            var bx = GetComponent<BoxCollider>();
            turretModeCollider = gameObject.AddComponent<BoxCollider>();
            turretModeCollider.center = bx.center;
            turretModeCollider.size = bx.size;
            turretModeCollider.isTrigger = true;
        }
        // The marker stays hidden until Jump_Co shows it as the landing indicator.
        jumpTarget.SetActive(false);
    }

    public override void OnSpotted()
    {
        base.OnSpotted();

        // Once hit, the zombie keeps its current collider and shadow state.
        if (isHit) return;

        // Limb colliders follow ragdoll state; RagdollMode toggles them only after the zombie has
        // been spotted, so this applies the deferred setting.
        foreach (Collider cc in rd_colliders) {
            cc.enabled = ragdollMode;
        }

        actor.enabled = true;

        if (shadow != null) {
            // The soft shadow is used unless quality is ultra and the system supports real
            // shadows.
            if (User.Quality != eQuality.ultra || !SystemInfo.supportsShadows) {
                shadow.gameObject.SetActive(true);
                shadow.CalcShadow(bip0.position, true);
            }
        }
    }

    public override void UpdateObject()
    {
        base.UpdateObject();

        if (health_bar != null) {
            // Follows the ragdoll root rather than the object's transform, since in ragdoll the
            // body moves away from tr.
            health_bar.transform.position = new Vector3(bip0.position.x, bip0.position.y + 2.55f, bip0.position.z);
        }

        if (isHit && shadow != null) {
            shadow.CalcShadow(bip0.position, false);
        }

        if (ragdollMode) {
            // In ragdoll the tracked z follows the falling body.
            zPos = bip0.transform.position.z;
        }

        if (isHit) return;

        if (GameLogic.Instance.State == GameLogic.eState.inprogress)
        {
            float playerZ = GameLogic.Instance.vehicle.transform.position.z;
            float targetZ = jumpTarget.transform.position.z;

            // Starts the jump once the marker's z lead over the vehicle is within what the vehicle
            // covers in 1/jumpSpeed seconds. For example, at vehicle z 100, marker z 125,
            // currentSpeed 30 and jumpSpeed 1, the lead of 25 is at most 30, so the jump starts.
            // The test repeats every frame; Jump ignores calls after the first.
            if(targetZ - playerZ <= GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed*jumpSpeed)
            {
                Jump();
            }
        }
    }

    /// <summary>
    /// Stops the jump if the object is disabled mid-jump, so cr_jump is not left pointing at a dead
    /// coroutine; the landing steps then do not run, and the marker stays under GameLogic until
    /// Deactivate restores it.
    /// </summary>
    private void OnDisable()
    {
        if(cr_jump != null)
        {
            StopCoroutine(cr_jump);
            cr_jump = null;
        }
    }

    void Jump()
    {
        // hasJumped makes this a one-shot per activation, even though UpdateObject keeps calling
        // it.
        if(!hasJumped)
        {
            hasJumped = true;
            if (cr_jump != null)
            {
                StopCoroutine(cr_jump);
                cr_jump = null;
            }
            cr_jump = StartCoroutine(Jump_Co());
        }
    }

    IEnumerator Jump_Co()
    {
        float t = 0f;
        // Resets the marker to its resting offset under this object so toPos is computed relative
        // to the current position, then reparents it to GameLogic so the landing point stays fixed
        // while this object moves.
        jumpTarget.transform.parent = transform;
        jumpTarget.transform.localPosition = targetOPos;
        jumpTarget.SetActive(true);

        fromPos = transform.position;
        toPos = jumpTarget.transform.position;
        targetOPos = jumpTarget.transform.localPosition;
        jumpTarget.transform.parent = GameLogic.Instance.transform;

        if (nextScreamTime < Time.time)
        {
            nextScreamTime = Time.time + Random.Range(0.1f, 4.5f);
            SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Crusher_Voice_Scream_01, transform.position + Vector3.up, 4);
        }

        actor.CrossFade("Jump", 0.25f);

        // t advances after each yield, so the last frame drawn uses t just below 1; after the loop
        // the position snaps exactly to toPos. At jumpSpeed 1 and 60 fps the arc takes about 60
        // frames.
        while (t < 1f)
        {
            Vector3 nextPos = Vector3.Lerp(fromPos, toPos, t);

            // Height comes only from the curve times jumpHeightScale; x and z are interpolated
            // between fromPos and toPos.
            nextPos.y = jumpHeightCurve.Evaluate(t)*jumpHeightScale;
            transform.position = nextPos;

            yield return 0;

            t += Time.deltaTime*jumpSpeed;
        }

        //landed
        //play landing sfx
        SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Crusher_Ground_01, transform.position, 3);

        Road.eID roadID = GameLogic.Instance.roadGenerator.GetRoad(transform.position.z).ID;
        ZParticle cracks = null;

        // Road IDs outside both listed ranges fall through to the forest cracks.
        if ((int)roadID <= 206 && (int)roadID >= 201)
        {//desert
            cracks = ParticleManager.Instance.CreateParticle(eParticle.Crusher_RoadCracks_Desert, transform.position, Quaternion.identity);
        }
        else if ((int)roadID <= 15 && (int)roadID >= 1)
        {//city
            cracks = ParticleManager.Instance.CreateParticle(eParticle.Crusher_RoadCracks_City, transform.position, Quaternion.identity);
        }
        else
        {//forest
            cracks = ParticleManager.Instance.CreateParticle(eParticle.Crusher_RoadCracks_Forest, transform.position, Quaternion.identity);
        }
        if(cracks != null)
        {
            Vector3 pos = cracks.transform.position;

            // The crack effect is put at y 0 so it lies on the road surface rather than at body
            // height.
            pos.y = 0f;
            cracks.transform.position = pos;
        }
        CameraLogic.Instance.OnCrusherLanded();
        transform.position = toPos;
        jumpTarget.transform.parent = transform;
        jumpTarget.transform.localPosition = targetOPos;
        jumpTarget.SetActive(false);
        // The avoid and kill mission counters change only if the zombie is still alive and unhit
        // when it lands.
        if(health > 0 && !IsHit)
        {//add mission
            MissionSystem.OnEvent(Mission.eType.AvoidFatZombies, 1);
            MissionSystem.OnEvent(Mission.eType.KillAllFatZombies, -1);
            if (useZombieMarker == 2)
            {
                MissionSystem.OnEvent(Mission.eType.KillMarkedZombies, -1);
            }
        }
        // Every landing ends in ragdoll mode 2, which applies randomizer.RandomHit.
        RagdollMode(true, 2);
        cr_jump = null;
    }

    protected void resetLastZ() {
        lastZPos = -1;
        lastZPosUpdated = 0;
    }

    /// <summary>
    /// While the ragdoll flag is set, samples bip0 z about every 0.3 s. If the body has moved less
    /// than 1 unit since the last sample and it is not hanging, each physics step returns early and
    /// keeps doing so until it moves, because the timer is not reset. This skips both the velocity
    /// clamp and the marker update.
    /// </summary>
    void FixedUpdate() {
        if (hasRagDollMode) {
            if (lastZPosUpdated > 0.3f) {
                if (Mathf.Abs(lastZPos - bip0.transform.position.z) < 1f && hangingState <= 0) { return; }
                lastZPos = bip0.position.z;
                lastZPosUpdated = 0;
            }
            else {
                lastZPosUpdated += Time.fixedDeltaTime;
            }
            // Keeps sideways speed within ±5 and upward speed at most 5; downward speed is not
            // limited.
            var velocity = bip0.GetComponent<Rigidbody>().velocity;
            velocity.x = Mathf.Clamp(velocity.x, -5f, 5f);
            velocity.y = Mathf.Min(velocity.y, 5f); //up velocity
            bip0.GetComponent<Rigidbody>().velocity = velocity;
        }

        if (zombieMarker != null) {
            // Keeps the zombie marker 0.5 below the body's height while leaving its x and z alone.
            zombieMarker.transform.position = new Vector3(zombieMarker.transform.position.x, bip0.position.y - 0.5f, zombieMarker.transform.position.z);
        }

    }
    void LateUpdate()
    {
        if (die_animation) return;
        if (hangingState > 0) return; //需要暂时阻止正常动作的都加这里
        // Movement through the root rigidbody applies only in the animated state.
        if (!hasRagDollMode) {
            //updates actor location using rigidbody
            if (speed > 0 && isSpotted) {
                rb.MovePosition(rb.position + walkVel * Time.deltaTime);
            }
            if (attackState > 0 && GameLogic.Instance != null && GameLogic.Instance.vehicle != null) {
                // Turns toward the vehicle only while more than 15 units ahead of it, easing at
                // Time.deltaTime * 5 per frame.
                if (rb.position.z - GameLogic.Instance.vehicle.transform.position.z > 15) {
                    rb.MoveRotation(Quaternion.Lerp(rb.rotation, Quaternion.LookRotation(GameLogic.Instance.vehicle.transform.position - rb.position), Time.deltaTime * 5));
                    if (shadow != null) {
                        shadow.CalcShadow(bip0.position, true);
                    }
                }
            }
        }
        // A one-time roll once the zombie is between 0 and 20 units ahead of the vehicle: a 20%
        // chance sets roarState to 1, otherwise it is set to 2; either value stops further rolls.
        if (roarState == 0) {
            float dist = this.transform.position.z - GameLogic.Instance.vehicle.transform.position.z;
            if (dist < 20 && dist > 0) {
                bool doAttack = UnityEngine.Random.value > 0.8f;
                roarState = doAttack ? 1 : 2;
            }
        }
    }
    protected virtual void SetRandomAnimation() {
        var n = UnityEngine.Random.value;
        float toH = 4.5f;
        if (n < 0f) {
            //walking_02
            actor["walking_02"].time = UnityEngine.Random.Range(0f, actor["walking_02"].length - 0.1f);
            actor.Play("walking_02");
            speed = 1;
        }
        else if (n < 0f) {
            //walking_01
            actor["walking_01"].time = UnityEngine.Random.Range(0f, actor["walking_01"].length - 0.1f);
            actor.Play("walking_01");
            speed = 1;
        }
        else {
            // Starts Idle at a random time, at most half a second before its end, so zombies on
            // screen do not move in step.
            actor["Idle"].time = UnityEngine.Random.Range(0, actor["Idle"].length - 0.5f);
            actor.Play("Idle");
            speed = 0;
        }
        // Sets the main box collider to 4.5 tall with its center at half that height, so the box
        // rises from the object's origin.
        if (collider is BoxCollider) {
            BoxCollider b = (BoxCollider)collider;
            b.size = new Vector3(b.size.x, toH, b.size.z);
            b.center = new Vector3(b.center.x, toH / 2, b.center.z);
        }
        walkVel = walkDir * speed;
        if (speed > 0 && shadow != null) {
            shadow.CalcShadow((Vector3)bip0.position, true);
        }

    }

    protected void ResetZombieAfterRagdoll() {
        // Gives a random yaw and re-poses the ragdoll root; the later assignment keeps x and z but
        // replaces the 1.7 height with 0.7.
        tr.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
        bip0.localPosition = new Vector3(0, 1.7f, 0);
        bip0.localEulerAngles = new Vector3(-90, 90, 0);
        bip0.transform.localPosition = new Vector3(bip0.transform.localPosition.x, 0.7f, bip0.transform.localPosition.z);
    }

    protected void PlaySmallVehicleCollisionEffect() {
        ParticleManager.Instance.MakeParticle(eParticle.ZombiHitSmall, transform.position, Quaternion.identity);
    }

    protected void PlayBigVehicleCollisionEffect() {
        ParticleManager.Instance.MakeParticle(eParticle.ZombieHit, transform.position, Quaternion.identity);
    }

    /// <summary>
    /// Static, so it holds the time of the latest ragdoll switch across all fat zombies; PreWarm
    /// resets it.
    /// </summary>
    static float lastRagdollTime = 0;

    public override void OnHit(eCollisionObject oType, Vector3 hitPosition)
    {
        // Already-ragdolled or dying zombies ignore further hits, as do hits from nothing, other
        // fat zombies and standing objects.
        if (ragdollMode) return;
        if (die_animation) return;
        if (oType == eCollisionObject.none) return;
        if (oType == eCollisionObject.fatzombie) return;
        if (oType == eCollisionObject.standingObject) { return; }
        bool useMarker = useZombieMarker > 0;

        if (oType == eCollisionObject.vehicle ||
            oType == eCollisionObject.vehicle ||
            oType == eCollisionObject.part_slicer ||
            oType == eCollisionObject.explosion_force) {
            base.OnHit(oType, hitPosition);
        }

        switch (oType)
        {
            case eCollisionObject.vehicle:
                break;
            case eCollisionObject.standingObject:
                break;
            default:
                if (ragdollMode && GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 20f)
                {
                    SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Zombie_01, transform.position, 8);
                    if (oType != eCollisionObject.part_slicer && oType != eCollisionObject.bullet)
                    {
                        if (oType != eCollisionObject.explosion_force || Random.value < .3f)
                        {
                            ParticleManager.Instance.MakeParticle(eParticle.ZombieHit, transform.position, Quaternion.identity);
                        }
                    }
                }
                break;
        }

        switch (oType) {
            case eCollisionObject.part_slicer:
                // AttachZombie is evaluated before the speed test, so it is called whenever the
                // vehicle has a slicer. die_animation blocks other hits and LateUpdate until the
                // slicing clip ends; the delayed callback then moves the body under the object
                // generator and turns on ragdoll mode 1.
                if (GameLogic.Instance.vehicle.anim_slicer != null &&
                    GameLogic.Instance.vehicle.anim_slicer.AttachZombie(this) &&
                    GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 20f) {                 
                    actor.Play("zombieslicing");
                    MissionSystem.OnEvent(Mission.eType.SawZombies, 1);
                    GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level1, 1);
                    GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level2, 1);
                    GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level3, 1);
                    die_animation = true;
                    Util.CallWithDelay(actor.GetClip("zombieslicing").length, delegate {
                        transform.parent = RoadObjectGenerator.Instance.transform;
                        RagdollMode(true, 1);
                        die_animation = false;
                    });
                }
                else {
                    if (GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 20f)
                    {
                        RagdollMode(true, 1);
                        SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Slice_Zombie_01, transform.position, 4);
                        int iLimb = 0;
                        foreach (var item in rd_bodies)
                        {
                            // iLimb is post-incremented, so bodies at indices 0 to 5 get 3000 and
                            // index 6 onward get 5000; both Random.Range calls have equal bounds
                            // and return those values.
                            if (iLimb++ > 5)
                                item.AddForce(0.0f, 0.0f, Random.Range(5000, 5000), ForceMode.Impulse);
                            else
                                item.AddForce(0.0f, 0.0f, Random.Range(3000, 3000), ForceMode.Impulse);
                        }
                    }                    
                    else
                    {
                        RagdollMode(true, 0);
                    }

                    // The slice effect is chosen by which side of the vehicle the zombie is on.
                    if (transform.position.x > GameLogic.Instance.vehicle.transform.position.x) {
                        ParticleManager.Instance.MakeParticle(eParticle.ZombieSlice_right, transform.position, Quaternion.identity);
                    }
                    else {
                        ParticleManager.Instance.MakeParticle(eParticle.ZombieSlice_left, transform.position, Quaternion.identity);
                    }
                }
                break;
            case eCollisionObject.standingObject:
                break;            
            case eCollisionObject.striker:
                RagdollMode(true,2);
                // A single force, mostly along +x with some +z and a little lift, scaled by the
                // body's mass and 7500.
                bip0.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(.3f, .7f), Random.Range(0f, .2f), Random.Range(.2f, .5f)) * bip0.GetComponent<Rigidbody>().mass * 7500f, ForceMode.Force);
                break;
            case eCollisionObject.vehicle:
                SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Zombie_01, transform.position, 8);
                // The small hit effect plays only above speed 45; in gore mode the zombie is
                // replaced by an explosion effect and deactivated.
                if (GameLogic.Instance.vehicle.vehiclePhysics.Speed > 45) {
                    PlaySmallVehicleCollisionEffect();
                }

                if (User.IsGoreModeEnabled)
                {
                    ParticleManager.Instance.CreateParticle(eParticle.CrusherExplode, transform.position, Quaternion.identity);
                    this.Deactivate();
                }
                else
                {
                    RagdollMode(true, 0);
                }
                
                // The impulse scales with the vehicle's forward velocity; for example, at velocity
                // z 20 and a roll of 200 it is 4000 along +z.
                bip0.GetComponent<Rigidbody>().AddForce(Vector3.forward * Random.Range(150f, 400f) * GameLogic.Instance.vehicle.vehiclePhysics.velocity.z, ForceMode.Impulse);
                break;
            case eCollisionObject.bullet:
                RagdollMode(true, 0);
                // Mostly forward and upward, scaled by 10000.
                bip0.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-0.2f, 0.25f), Random.Range(0.5f,0.75f), Random.Range(2f, 3f)) * 10000f, ForceMode.Impulse);
                break;            
            default:
                break;
        }
        //mission events
        if (oType == eCollisionObject.explosion_force) {
            if (useMarker) {
                MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
            }
            GameLogic.Instance.AddKill(1);
            VehiclePhysics vp = GameLogic.Instance.vehicle.vehiclePhysics;
            if (vp != null && !vp.IsGrounded) {
                ScoreManager.Instance.OnZombieJumped();
            }
            else {
                ScoreManager.Instance.OnZombieKilled();
            }
        }
        if (oType == eCollisionObject.vehicle) {
            GameLogic.Instance.vehicle.OnCollideRoadObject(type);
        }
        // The avoid-all counter drops on any vehicle contact, but for bullets and explosions only
        // when health has run out.
        if (oType == eCollisionObject.vehicle || ((oType == eCollisionObject.bullet || oType == eCollisionObject.explosion_force) && health <= 0)) {
            MissionSystem.OnEvent(Mission.eType.AvoidAllFatZombies, -1);
        }
    }
    /// <summary>
    /// Ignores bullets once health is at zero. Damage is clamped so health never drops below 0; a
    /// kill spawns a 2.5× shot effect 5 units behind the body, and a non-lethal hit spawns the
    /// small hit effect.
    /// </summary>
    public override void OnHitByBullet(float damage) {
        if (health <= 0) return;
        bool useMarker = useZombieMarker > 0;
        DoDamage(damage);
        if (health < 0) { health = 0; }
        if (health <= 0) {
            var par = ParticleManager.Instance.CreateParticle(eParticle.Zombie_Shot, transform.position - Vector3.forward * 5f, Quaternion.identity);
            if (par != null) {
                par.pSystem.transform.localScale *= 2.5f;
            }
        }
        else {
            ParticleManager.Instance.MakeParticle(eParticle.ZombiHitSmall, transform.position, Quaternion.identity);
        }
        // Once the zombie counts as hit, OnHit ragdolls it, and kill, shooting and crusher
        // achievements are reported. A 10% random roll adds a headshot score. Beast-mode progress
        // is scaled by the equipped weapon's BeastModePlus bonus unless beast mode is already
        // running.
        if (isHit) {
            OnHit(eCollisionObject.bullet, transform.position);
            MissionSystem.OnEvent(Mission.eType.ShootXZombies, 1);
            MissionSystem.OnEvent(Mission.eType.ShootXFatZombies, 1);
            if (GameLogic.Instance != null) {
                GameLogic.Instance.AddShootZombies();
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level3, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level3, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillCrusher_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillCrusher_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.KillCrusher_Level3, 1);
            }
            if (useMarker) {
                MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
            }
            GameLogic.Instance.AddKill(1);
            ScoreManager.Instance.OnZombieShot();
            if (Random.value < 0.1f) {
                ScoreManager.Instance.OnZombieHeadshot();
            }
            Weapon weapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
            VehiclePhysics vp = GameLogic.Instance.vehicle.vehiclePhysics;
            if (!vp.IsInBeastMode) {
                vp.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_SHOT_ZOMBI_NORMAL * (1.0f + weapon.BeastModePlus / 100), transform.position);
            }
            if (User.IsGoreModeEnabled)
            {
                ParticleManager.Instance.CreateParticle(eParticle.CrusherExplode, transform.position, Quaternion.identity);
                this.Deactivate();
            }
        }
    }

    /// <summary>
    /// base.OnHit and ragdoll mode 2 run on every call, but the impulse, kill count, rewards,
    /// explosion effect and Deactivate happen only once per activation, guarded by isExploded;
    /// Activate clears that flag.
    /// </summary>
    public override void OnExploded(Vector3 dir, float force, bool asShoot) {
        bool useMarker = useZombieMarker > 0;
        base.OnHit(eCollisionObject.explosion_force, transform.position);        
        RagdollMode(true,2);
        if (!isExploded) {
            isExploded = true;
            // Impulse along dir, scaled by force, the body's mass and 20.
            bip0.GetComponent<Rigidbody>().AddForce(dir * force * bip0.GetComponent<Rigidbody>().mass * 20f, ForceMode.Impulse);
            MissionSystem.OnEvent(Mission.eType.KillZombiesWithExplosives, 1);
            GameLogic.Instance.AddKill(1);
            if (useMarker) {
                MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
            }
            if (asShoot) {
                GameLogic.Instance.AddShootZombies();
                MissionSystem.OnEvent(Mission.eType.ShootXZombies, 1);
                MissionSystem.OnEvent(Mission.eType.ShootXFatZombies, 1);
            }
            VehiclePhysics vp = GameLogic.Instance.vehicle.vehiclePhysics;
            if (!vp.IsInBeastMode) {
                vp.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_EXPLODED_ZOMBIE_NORMAL, transform.position);
            }
            ParticleManager.Instance.CreateParticle(eParticle.CrusherExplode, transform.position, Quaternion.identity);
            
            Deactivate();
        }
    }
    /// <summary>
    /// Splits a force into ten impulses of 10% each, applied to the first limb body at the end of
    /// ten successive frames.
    /// </summary>
    IEnumerator IE_Explode(Vector3 force) {
        Vector3 f = force * 0.1f;
        for (int i = 0; i < 10; i++) {
            rd_bodies[0].AddForce(f, ForceMode.Impulse);
            yield return new WaitForEndOfFrame();
        }
    }
    public override void Deactivate()
    {
        // Repeated calls do nothing, so a zombie deactivated in gore mode is not reset twice.
        if (!isActive) return;
        RagdollMode(false, 0);
        // Sleeps the limb bodies after ragdoll is turned off so they carry no motion into the next
        // activation.
        foreach(var rd in rd_bodies)
        {
            rd.Sleep();
        }
        actor.enabled = false;
        attackState = 0;
        willAttack = false;
        DisableSoftShadow();
        // Returns the jump marker to its resting offset and clears hasJumped so the next
        // activation can jump again.
        jumpTarget.transform.parent = transform;
        jumpTarget.transform.localPosition = targetOPos;
        hasJumped = false;
        jumpTarget.SetActive(false);
        base.Deactivate();
    }

    protected void DisableSoftShadow() {
        shadow.gameObject.SetActive(false);
    }

    protected void RagdollMode(bool enable, int mode)
    {
        // Helmet and shield reparenting, the mode number and shadow hiding happen on every call;
        // the rest runs only when the ragdoll state actually changes. For example, OnExploded
        // calling (true, 2) on a zombie already ragdolled by a bullet sets ragdollModeNum to 2 but
        // skips RandomHit.
        if (enable) {
            lastRagdollTime = Time.time;
            helmet.transform.parent = helmetParent;
            shield.transform.parent = shieldParent;            
        }
        else {
            helmet.transform.parent = originalHelmetParent;
            shield.transform.parent = originalShieldParent;
        }

        ragdollModeNum = mode;

        if (enable) {
            DisableSoftShadow();
        }

        if (hasRagDollMode == enable) { return; }

        if (enable) {
            //cache local position
            localPos = new Vector3[rd_bodies.Length];
            for (int i = 0; i < rd_bodies.Length; i++) {
                localPos[i] = rd_bodies[i].transform.localPosition;
            }
        }
        hasRagDollMode = enable;
        ragdollMode = enable;
        // Animation and ragdoll are exclusive: the actor runs only while ragdoll is off.
        actor.enabled = enable == false;
        // Mode 1 is the saw slice. The slice-animation path in OnHit reports SawZombies and the
        // saw achievements itself, so they are counted here only outside that path.
        if (enable && mode == 1) {
            randomizer.SliceHorizontal();
            ScoreManager.Instance.OnZombieSliced();
            if (!die_animation) {
                MissionSystem.OnEvent(Mission.eType.SawZombies, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level1, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level2, 1);
                GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level3, 1);
            }
        }
        if (enable && mode == 2) {
            randomizer.RandomHit();
        }
        if (!enable) {
            // Turning ragdoll off reinitialises the randomizer so slice or hit changes from the
            // last ragdoll do not carry over.
            randomizer.ReInit();
        }

        bip0.gameObject.SetActive(enable);
        // Limb colliders are switched only for spotted zombies; OnSpotted applies the current
        // setting later for the others.
        if (isSpotted) {
            foreach (Collider cc in rd_colliders) {
                cc.enabled = ragdollMode;
            }
        }
        // The main collider is off during ragdoll so only the limb colliders take contacts.
        collider.enabled = (enable == false);
    }
    /// <summary>
    /// Sets needActor and turns the actor back on without changing ragdoll state or colliders.
    /// </summary>
    public void TurnAnimMode() {
        needActor = true;
        actor.enabled = true;
    }
}
