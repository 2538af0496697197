/*
 * Runs one pooled zombie on the road: it picks an idle, walk, chase, biting or crawl pose when
 * activated, may switch into an attack (roar, then charge the vehicle), can hang on the vehicle's
 * side, and turns into a physics ragdoll when hit. Per-frame logic is split across UpdateObject
 * (attack state machine, turret-mode approach, hanging upkeep), LateUpdate (rigidbody movement,
 * the one-time roar roll, the hang trigger) and FixedUpdate (velocity clamping of the ragdoll
 * pelvis). Every hit entry point ends in RagdollMode or Deactivate and reports kills to
 * MissionSystem, GameLogic and ScoreManager. The flags hasRagDollMode, attackState, hangingState
 * and hyperAttacked are shared by all these paths and are reset in Activate and Deactivate.
 */
using UnityEngine;
using System.Collections;

public class RoadObject_ZombieNormal : RoadObject
{
  public LmUpdater     lmUpdater;
  /// <summary>
  /// Legacy Animation component; RagdollMode keeps its enabled flag opposite to the ragdoll state
  /// so animation and physics never drive the bones at the same time.
  /// </summary>
  public Animation     actor;
  /// <summary>
  /// Root of the ragdoll bone hierarchy; its GameObject is active only while ragdolled, and its
  /// Rigidbody receives every knock-back force applied in this class.
  /// </summary>
  public Transform     bip0;
  /// <summary>
  /// Looked up by name in Init; shrunk to 1% on a lethal critical hit and restored to full scale in
  /// Activate.
  /// </summary>
  public Transform     bipHead;
  public SoftShadow_Zombie shadow;
  public ZombieRandomizer randomizer;
  public SkinnedMeshRenderer skinnedMeshRenderer;

  public Transform eyeParent;

  /// <summary>
  /// Movement speed in units per second: 0 standing, 0.5 walking or crawling, 1 chasing, 10 to 18
  /// while charging outside turret mode.
  /// </summary>
  protected float    speed;
  protected Vector3  walkDir;
  /// <summary>
  /// Always walkDir * speed, recomputed in SetRandomAnimation and every frame of attack state 2;
  /// LateUpdate moves the rigidbody by it outside turret mode.
  /// </summary>
  protected Vector3  walkVel;
  /// <summary>
  /// Mirrors hasRagDollMode once RagdollMode has run; it decides whether the ragdoll colliders are
  /// enabled and makes OnHit ignore further hits.
  /// </summary>
  protected bool     ragdollMode;

  /// <summary>
  /// Set by the first qualifying OnExploded of an activation so the explosion impulse and kill
  /// count happen once; also stops the turret push-away in RagdollMode.
  /// </summary>
  protected bool     isExploded;
  public bool        CanHanging = true;


  /// <summary>
  /// Distance ahead of the vehicle, in z, at which a spotted attacker starts its attack; rolled
  /// between 50 and 150 on each activation.
  /// </summary>
  protected float attackRadius;
  /// <summary>
  /// 0 = not attacking, 1 = start-up (animation and collider change, then a wait of
  /// attackRoarDuration), 2 = charging toward the vehicle.
  /// </summary>
  protected int   attackState;
  protected bool  willAttack;
  /// <summary>
  /// True while the slicing clip plays; it blocks OnHit and all of LateUpdate until the delayed
  /// callback switches to ragdoll.
  /// </summary>
  protected bool  die_animation;

  protected Rigidbody rb;
  /// <summary>
  /// 0 = roar not yet decided, 1 = roared, 2 = will never roar (lost the roll, or lying in the
  /// biting or crawl pose).
  /// </summary>
  protected int       roarState;
  protected bool      needActor;
  /// <summary>
  /// Set when a hyperAttack clip starts; from then on OnHit returns at once until the next Activate
  /// clears it.
  /// </summary>
  private   bool      hyperAttacked = false;


  public GameObject HatParent;
    
  /// <summary>
  /// Eye effect instance created lazily from the "GreenEye" resource and destroyed rather than
  /// hidden by DisableGreenEyes.
  /// </summary>
  private KeepAttached eye = null;

  public Rigidbody[] rd_bodies  = new Rigidbody[0];
  public Collider[]  rd_colliders = new Collider[0];
  /// <summary>
  /// Filled by RagdollMode with each ragdoll body's local position at the moment ragdoll is
  /// switched on.
  /// </summary>
  protected Vector3[]   localPos    = new Vector3[0];

  /// <summary>
  /// Accumulates time while attackState is above 0; it is reset only when state 1 hands over to
  /// state 2.
  /// </summary>
  private float attackStateTime = 0f;
  private float attackRoarDuration = 0f;

  /// <summary>
  /// Captured once, on the first Activate, from the bones of the skinned mesh under actor.
  /// </summary>
  protected Vector3[] snapshotPos = new Vector3[0];
  protected Quaternion[] snapshotRot = new Quaternion[0];

  /// <summary>
  /// Starts true so the RagdollMode(false) call in the first Activate is not skipped by the
  /// "already in this mode" check and fully switches to animation.
  /// </summary>
  protected bool hasRagDollMode = true;

  /// <summary>
  /// Makes the state-1 start-up (run clip, taller collider) happen only once per activation.
  /// </summary>
  protected bool screamed = false;
  /// <summary>
  /// Turret-mode result of the latest line-of-sight raycast to the vehicle; movement in turret mode
  /// only happens while it is true.
  /// </summary>
  private bool canMoveToVehicle = false;

  /// <summary>
  /// Countdown to the next turret raycast; reset to a random 0 to 2 seconds after each cast so
  /// zombies do not all cast on the same frame.
  /// </summary>
  private float raycastTime = 0f;

  /// <summary>
  /// -1 = free; 0 = the attach attempt for this activation has been made; 1 and 2 = attaching or
  /// attached to the vehicle. OnHit and OnHitByBullet ignore hits for any value above -1.
  /// </summary>
  protected int hangingState = -1;

  /// <summary>
  /// FixedUpdate's last sampled pelvis z and the time since sampling; -1 and 0 (see resetLastZ)
  /// mean no sample yet.
  /// </summary>
  protected float lastZPos = -1;
  protected float lastZPosUpdated = 0;

  /// <summary>
  /// Time.time of the last hit-reaction clip, or -1 if none; OnHitByBullet starts a new reaction
  /// only after more than one second.
  /// </summary>
  private float wasHit = -1;

  protected override void Init()
  {
    // The base class runs first, then the head lookup and collider changes build on what it set
    // up.
    base.Init();

    bipHead = Util.FindChildWithName(transform, "Bip001 Head"); // head in 'hierarchie' doesn't handel the transform correctly - use this

    // Turret mode narrows the box collider to 0.85 in x and z while keeping the prefab's height.
    if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
    {
      BoxCollider col = collider as BoxCollider;
      col.size = new Vector3(0.85f, col.size.y,0.85f);
    }
    if (HatParent != null)
    {
      // The hat is only shown when the Christmas holiday content is enabled and the game is in
      // winter.
      HatParent.SetActive(GameDatas.holidayContentsEnabled.isChristmas && CGame.isWinter);
    }
  }

  /// <summary>
  /// Counts voice lines played by StartZombieVoice chains; cleared only in Deactivate.
  /// </summary>
  private int sound;

  /// <summary>
  /// Mode last passed to RagdollMode: 0 plain, 1 sliced (with slice scoring), 2 random hit look.
  /// </summary>
  protected int ragdollModeNum = 0;

  protected void SetSnapshot() // to reset zombie after ragdoll (when in wave mode)
  {
    // Bone order comes from the skinned mesh's bones array, so snapshotPos[i] and snapshotRot[i]
    // refer to smr.bones[i].
    SkinnedMeshRenderer smr = actor.GetComponentInChildren<SkinnedMeshRenderer>();

    snapshotPos = new Vector3[smr.bones.Length];
    snapshotRot = new Quaternion[smr.bones.Length];

    for (int i=0; i<smr.bones.Length; i++)
    {
      snapshotPos[i] = smr.bones[i].localPosition;
      snapshotRot[i] = smr.bones[i].localRotation;
    }
  }

  protected void GetSnapshot()
  {
  }
    public override void PreWarm()
    {
        // Prepares the prefab before first use: physics is made non-kinematic but the ragdoll root
        // stays hidden and animation is off until Activate.
        base.PreWarm();
        foreach (Rigidbody r in rd_bodies)
            r.isKinematic = false;

        // all
        bip0.gameObject.SetActive(false);

        rb = GetComponent<Rigidbody>();
        actor.enabled = false;

        if (type == eRoadObjectType.zombie_jumper)
        {
            // Jumpers play their jump clip 1.55 times faster.
            actor["Jump"].speed *= 1.55f;
            actor["run"].speed *= 1f; // 1.4f viel zu schnell, so passt es als ob er auf dem Dach rennt
        }

        // The static timestamp is cleared so the first vehicle hit can pass the one-second check
        // in OnHit's vehicle branch.
        lastRagdollTime = 0; // so zombies can ragdoll on first hit

        // The true argument includes inactive children, so the hidden ragdoll bodies under bip0
        // are made four times heavier as well.
        Rigidbody[] rigs = transform.GetComponentsInChildren<Rigidbody>(true);
        foreach(Rigidbody r in rigs)
        {
            r.mass *= 4;
        }
    }

  /// <summary>
  /// Only sets intent; Activate keeps a true value and an attack then starts when the zombie is
  /// spotted and within attackRadius.
  /// </summary>
  public void SetWillAttack(bool b)
  {
    willAttack = b;
  }

  /// <summary>
  /// Enters state 1 directly, skipping the spotted and attackRadius checks in UpdateObject.
  /// </summary>
  public void StartAttack()
  {
    willAttack = true;
    attackState = 1;
  }

  public override void Activate()
  {
    // Pooled objects may receive Activate twice; a second call would re-roll pose and attack
    // intent.
    if (isActive) return;

    // The bone pose is captured only once, on the first activation, while the prefab is still in
    // its animated pose.
    if (snapshotRot.Length == 0) SetSnapshot();
    else GetSnapshot();

    isSpotted =	false;

    base.Activate();

    // A value already set by SetWillAttack is kept; otherwise 35% of zombies attack, and jumpers
    // always do.
    willAttack = willAttack || Random.value < 0.35f || type == eRoadObjectType.zombie_jumper;

    tr.eulerAngles = new Vector3(0, Random.Range(0.0f,360.0f),0);

    if (willAttack || type == eRoadObjectType.zombie_jumper)
    {
      // Attackers are turned to a yaw of 160 to 200 degrees, roughly along -z, the side from which
      // the vehicle approaches in the z checks of UpdateObject and LateUpdate.
      tr.localEulerAngles = new Vector3(0, Random.Range(160.0f,200.0f), 0);
    }

    walkDir		= tr.forward;

    // Leaving ragdoll first re-enables animation and the main collider and hides bip0, so
    // resetting bip0's local pose below starts from a clean skeleton.
    RagdollMode(false, 0);

    bip0.localPosition = Vector3.zero;
    bip0.localEulerAngles = new Vector3(-90, 90, 0);

    hangingState = -1;

    resetLastZ();

    if (shadow != null) shadow.CalcShadow(bip0.position, true);
    isExploded      =	false;
    die_animation   = false;

    // Cleared so SetRandomAnimation below alone decides the starting speed.
    speed = 0.0f;

    attackRadius = Random.Range(50f, 150f);
    actor.enabled = true;

    roarState = 0;

    SetRandomAnimation();
    screamed = false;
    canMoveToVehicle = false;

    isActive = true;

    bipHead.transform.localScale = Vector3.one;

    // Re-applied on every activation because a pooled zombie may have been deactivated in a
    // different state.
    lmUpdater.SetLM(true);

    // Turret levels always show the eyes; elsewhere they follow the weather's night effects.
    if(GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
      EnableGreenEyes();
    else
    {
      if(Weather.Instance.NeedNightEffects)
        EnableGreenEyes();
      else
        DisableGreenEyes();
    }

    hyperAttacked = false;
    raycastTime = Random.Range(0, 2f);

    collider.enabled = true;
  }

  /// <summary>
  /// Reuses the existing eye if there is one, only re-showing it if it was hidden (as OnCriticalHit
  /// does); otherwise it instantiates a new one parented to this zombie and tracking eyeParent.
  /// </summary>
  public void EnableGreenEyes()
  {
    if (eye != null)
    {
      if (!eye.gameObject.activeSelf)
        eye.gameObject.SetActive(true);
      return;
    }

    eye = Instantiate(Resources.Load<KeepAttached>("GreenEye"),transform);
    eye.target = eyeParent;
  }

  /// <summary>
  /// Destroys the eye instead of hiding it, so the next EnableGreenEyes instantiates a fresh one.
  /// </summary>
  public void DisableGreenEyes()
  {
    if (eye == null)
      return;

    Destroy(eye.gameObject);
    eye = null;
  }

  /// <summary>
  /// Turns smoothly toward the vehicle: LookAt computes the full target rotation, then only yaw is
  /// kept and blended from the previous yaw by Time.deltaTime. At 60 frames per second that is
  /// about 1.7% of the remaining angle per frame; pitch and roll are forced to 0 so the zombie
  /// stays upright.
  /// </summary>
  private void LookAtVehicle()
  {
    Vector3 beforeRotation = transform.eulerAngles;
    tr.LookAt(GameLogic.Instance.vehicle.transform);

    Vector3 newRot = tr.eulerAngles;
    newRot.x = 0;
    newRot.y = Mathf.LerpAngle(beforeRotation.y, newRot.y, (Time.deltaTime * 1f));
    newRot.z = 0;
    tr.eulerAngles = newRot;
    // walkDir follows the new facing so walkVel computed later points toward the vehicle.
    walkDir = transform.forward;
  }

  public override void OnSpotted()
  {
    base.OnSpotted();

    // A zombie already hit keeps its current collider and shadow setup.
    if (isHit) return;

    // Ragdoll colliders are only live while ragdolled, otherwise they would overlap the main
    // collider.
    foreach(Collider c in rd_colliders)
    {
      c.enabled = ragdollMode;
    }

    actor.enabled   = true;

    if (shadow != null)
    {
      // The soft shadow is used as a fallback when quality is not ultra or the device has no
      // shadow support.
      if (User.Quality != eQuality.ultra || !SystemInfo.supportsShadows)
      {
        shadow.gameObject.SetActive(true);
        shadow.CalcShadow(bip0.position, true);
      }
    }
  }
 
  /// <summary>
  /// Per-frame game logic, reached through the base class's update. Order matters: cutscene states
  /// bail out first, hanging zombies are handled and return, ragdolled or hit zombies only update
  /// tracking, and only healthy zombies (health 100 or more) run the turret approach and the attack
  /// state machine.
  /// </summary>
  public override void UpdateObject()
  {	
    if (GameLogic.Instance == null)
      return;
    
    if (GameLogic.Instance.State == GameLogic.eState.pvpintro || GameLogic.Instance.State == GameLogic.eState.pvpoutro ||
        GameLogic.Instance.State == GameLogic.eState.guildintro || GameLogic.Instance.State == GameLogic.eState.guildoutro)
    {
		  return; // stop updating to avoid anomalies during cutscene
    }

    base.UpdateObject();

    if (HatParent != null && HatParent.activeInHierarchy)
    {
      // The hat is copied to the head bone every frame instead of being parented to it.
      HatParent.transform.position = bipHead.transform.position;
      HatParent.transform.rotation = bipHead.transform.rotation;
    }

    // While hanging, the zombie's logical z tracks the vehicle and its own body is put to sleep so
    // physics does not fight the parenting.
    if (hangingState > 0)
    {
      Vehicle v = GameLogic.Instance.vehicle;
      if (v == null) return;
      zPos = v.transform.position.z;
      if(rb != null) rb.Sleep();

      // Below a vehicle speed of 20 the zombie drops off; RemoveHangingFromVehicle only acts once
      // hangingState has reached 2.
      if (v.vehiclePhysics != null && v.vehiclePhysics.currentSpeed < 20)
      {
        RemoveHangingFromVehicle();
      }
      
      return;
    }

    if (isHit && shadow != null)
    {
      shadow.CalcShadow(bip0.position, false);
    }

    // A ragdolled body is tracked by its pelvis, since the root transform stays where the fall
    // started.
    if (ragdollMode && bip0 != null)
    {
      zPos = bip0.transform.position.z;
    }

    if (isHit ) return;

    if (health >= 100 && GameLogic.Instance != null)
    {
      // Attacks only run while the game is in progress or the vehicle has run out of fuel.
      if (GameLogic.Instance.State == GameLogic.eState.inprogress || GameLogic.Instance.State == GameLogic.eState.endedFuel)
      {
        Vehicle v = GameLogic.Instance.vehicle;
        if (v == null) return;

        // Turret mode: within 40 units of the vehicle, the zombie walks toward it only while
        // nothing blocks the line of sight.
        if(GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret && Vector3.Distance(v.transform.position, transform.position) < 40)
        {
          if(raycastTime < 0)
          {
            // The ray runs from half a unit above the zombie toward half a unit above the vehicle;
            // its origin is then pulled back one unit so colliders right at the zombie's position
            // are not skipped, and its length is the ground distance, so it ends about one unit
            // short of the vehicle point.
            Ray ray = new Ray(transform.position + Vector3.up * 0.5f, v.transform.position + Vector3.up * 0.5f - (transform.position + Vector3.up * 0.5f));
            ray.origin -= ray.direction.normalized * 1;
            RaycastHit hit;
            // Only colliders in layer mask 512 block; no hit within the distance means a clear
            // path.
            if(!Physics.Raycast(ray, out hit, Vector3.Distance(tr.position, GameLogic.Instance.vehicle.transform.position), 512))
            {
              canMoveToVehicle = true;
            }
            else
            {
              canMoveToVehicle = false;
            }

            raycastTime = Random.Range(0, 2f);
          }

          raycastTime -= Time.deltaTime;

          if (canMoveToVehicle)
          {
            // Only a standing zombie picks a new clip, so an already moving one keeps its
            // animation; it is a 50/50 choice between walking at 0.5 and chasing at 1, each
            // starting at a random time in the clip.
            if (speed == 0)
            {
              float rand = Random.Range(0, 1f);
              if (rand < 0.5f)
              {
                int count = 4;
                int id = Random.Range(0, count) + 1;
                actor["walking_" + id].time = Random.Range(0f, actor["walking_" + id].length - 0.1f);
                actor.Play("walking_" + id);
                speed = 0.5f;
              }
              else
              {
                int count = 4;
                int id = Random.Range(0, count) + 1;
                actor["chase_" + id].time = Random.Range(0f, actor["chase_" + id].length - 0.1f);
                actor.Play("chase_" + id);
                speed = 1;
              }
            }

            LookAtVehicle();
          }
        }

        // Starts the attack once, while in state 0, for spotted zombies that intend to attack.
        if (isSpotted && attackState == 0 && willAttack && GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.vehicle != null)
        {
          // Triggers when the zombie is less than attackRadius ahead of the vehicle; for example
          // with the vehicle at z 1000 and a radius of 80, at any zPos below 1080.
          if (zPos < GameLogic.Instance.vehicle.transform.position.z + attackRadius)
          {
            if(GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
            {
              // In turret mode the attack also needs a clear line of sight.
              if (canMoveToVehicle)
              {
                attackState = 1;
                attackRoarDuration = 1f;
              }
            }
            else
            {
              attackState = 1;
              attackRoarDuration = 0f;
            }
          }
        }

        if (attackState > 0)
        {
          if (shadow != null)
          {
            shadow.CalcShadow(bip0.position, false);
          }
          attackStateTime += Time.deltaTime;
        }


        switch (attackState)
        {
          case 1:
            {
              if (!screamed)
              {
                // Runs on the first state-1 frame only, guarded by screamed; jumpers run, turret
                // zombies stand in idle_2, others pick one of three run clips at about one third
                // each.
                attackRoarDuration = 0;

                if(type == eRoadObjectType.zombie_jumper)
                {
                  actor.CrossFade("run", 0.2f);
                }
                else
                {
                  if(GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
                  {
                    string id = "idle_2";
                    actor.CrossFade(id, 0.3f);
                  }
                  else
                  {
                    float rnd = Random.value;

                    if (rnd < 0.33f)
                      actor.CrossFade("run", 0.3f); //run tank
                    else if (rnd < 0.66f)
                      actor.CrossFade("run3", 0.3f); // skip tank
                    else
                      actor.CrossFade("run2", 0.3f); // run tank low
                  }
                }
                
                // Restores a standing 2.75-unit collider with its center at half height, so the
                // bottom stays on the ground even if SetRandomAnimation had lowered it.
                if (collider != null && collider is BoxCollider)
                {
                  float colliderHeight = 2.75f;

                  BoxCollider col = collider as BoxCollider;
                 
                  col.size = new Vector3(col.size.x, colliderHeight, col.size.z);
                  col.center = new Vector3(col.center.x, colliderHeight / 2, col.center.z);
                }

                screamed = true;
              }

              // Once the wait has passed, the zombie starts charging; in turret mode speed stays 0
              // so the turret approach above picks a walk or chase clip on the next frame.
              if (attackStateTime > attackRoarDuration)
              {
                attackStateTime = 0f;
                attackState = 2;
                if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
                  speed = Random.Range(10f, 18f);
                else
                  speed = 0;
              }
            }
            break;
          case 2:
            {
              if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
              {
                // The zombie steers toward the vehicle only while more than 20 units ahead of it,
                // or after fuel has run out; closer than that walkDir is left unchanged and the
                // zombie keeps running along it.
                if (transform.position.z - GameLogic.Instance.vehicle.transform.position.z > 20 || GameLogic.Instance.State == GameLogic.eState.endedFuel)
                {
                  Vector3 vPos = GameLogic.Instance.vehicle.transform.position;
                  vPos.y = transform.position.y;
                  // The target is one unit ahead of the vehicle at the zombie's own height, so the
                  // direction stays level.
                  Vector3 toVehicle = (vPos + Vector3.forward) - transform.position;
                  walkDir = toVehicle.normalized;

                  // Within 3 units, a normal zombie by a stopped, out-of-fuel vehicle starts one
                  // hyperAttack with a voice chain; in every other case it stops and idles.
                  if (toVehicle.magnitude < 3)
                  {
                    if (GameLogic.Instance.State == GameLogic.eState.endedFuel && type == eRoadObjectType.zombie_normal && GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed == 0)
                    {
                      if (!hyperAttacked)
                      {
                        hyperAttacked = true;
                        speed = 0;
                        actor.CrossFade("hyperAttack_" + (Random.Range(0, 4) + 1), 0.3f);

                        StartCoroutine(StartZombieVoice());
                      }
                    }
                    else
                    {
                      speed = 0;
                      if (type != eRoadObjectType.zombie_jumper) actor.CrossFade("idle_2");
                      else actor.CrossFade("zombie_idle");
                    }
                  }
                }
              }

              // Recomputed every frame of state 2 so LateUpdate uses the current direction and
              // speed.
              walkVel = walkDir * speed;
            }
            break;
        }
      }
    }
  }

  /// <summary>
  /// Puts FixedUpdate's pelvis sampling back to its initial "no sample" values.
  /// </summary>
  protected void resetLastZ()
  {
    lastZPos = -1;
    lastZPosUpdated = 0;
  }

  /// <summary>
  /// Keeps a ragdoll from flying off: pelvis velocity is cleaned of NaN, sideways x is clamped to
  /// plus or minus 5 and upward y is capped at 5, while z is left free.
  /// </summary>
  void FixedUpdate()
  {
    if (GameLogic.Instance == null)
      return;
    if (GameLogic.Instance.State == GameLogic.eState.pvpintro || GameLogic.Instance.State == GameLogic.eState.pvpoutro ||
        GameLogic.Instance.State == GameLogic.eState.guildintro || GameLogic.Instance.State == GameLogic.eState.guildoutro)
    {
      return; // stop updating to avoid anomalies during cutscene
    }

    if (hasRagDollMode)
    {
      // Sampling runs every 0.3 seconds: when a sample is due and the pelvis has moved less than
      // one unit in z since the last one (and the zombie is not attached), the step returns
      // without clamping and the sample stays due; once it has moved one unit or more, the new z
      // is stored and the timer restarts.
      if (lastZPosUpdated > 0.3f)
      {
        if (System.Math.Abs(lastZPos - bip0.position.z) < 1 && hangingState <= 0) return;

        lastZPos = bip0.position.z;
        lastZPosUpdated = 0;
      }
      else
      {
        lastZPosUpdated += Time.fixedDeltaTime;
      }

      Vector3 velocity = bip0.GetComponent<Rigidbody>().velocity;
      if (float.IsNaN(velocity.x)) velocity.x = 0;
      if (float.IsNaN(velocity.y)) velocity.y = 0;
      if (float.IsNaN(velocity.z)) velocity.z = 0;
      velocity.x = Mathf.Clamp(velocity.x, -5f, 5f);
      velocity.y = Mathf.Min(velocity.y, 5f);

      bip0.GetComponent<Rigidbody>().velocity = velocity;
    }
  }

  /// <summary>
  /// Moves and turns the animated body through its rigidbody, then rolls the one-time roar and
  /// checks whether the zombie should grab the vehicle. It runs after animation, and it is skipped
  /// during the slicing clip and while hanging.
  /// </summary>
  void LateUpdate()
  {
    if (GameLogic.Instance == null ||
        GameLogic.Instance.State == GameLogic.eState.pvpintro || GameLogic.Instance.State == GameLogic.eState.pvpoutro ||
        GameLogic.Instance.State == GameLogic.eState.guildintro || GameLogic.Instance.State == GameLogic.eState.guildoutro)
    {
		  return; // stop updating to avoid anomalies during cutscene
    }

    if (GameLogic.Instance == null || GameLogic.Instance.vehicle == null) return;
    if (die_animation) return;

    if (hangingState > 0) return;


    Transform tr = transform;
    Transform vehicleTr = GameLogic.Instance.vehicle.transform;

    // Only a non-ragdolled zombie is moved here; ragdolls are left to physics.
    if (!hasRagDollMode) // move rb only not at ragdoll
    {
      if (speed > 0 && isSpotted)
      {
        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
        {
          if (canMoveToVehicle)
          {
            // Turret zombies move along their own forward, which LookAtVehicle keeps pointed at
            // the vehicle.
            rb.MovePosition(rb.position + (tr.forward * speed * Time.deltaTime));
          }
        }
        else
        {
          rb.MovePosition(rb.position + walkVel * Time.deltaTime);
        }
      }

      if (attackState > 0)
      {
        Vector3 vPos = vehicleTr.position;
        vPos.y = rb.position.y;

        // Turning toward the vehicle follows the same rule as steering in UpdateObject: only while
        // more than 20 units ahead or after fuel ran out, at a Lerp rate of 5 times deltaTime.
        if (tr.position.z - vehicleTr.position.z > 20 || GameLogic.Instance.State == GameLogic.eState.endedFuel)
        {
          rb.MoveRotation(Quaternion.Lerp(rb.rotation, Quaternion.LookRotation(vPos - rb.position), Time.deltaTime * 5f));

          if (shadow != null)
          {
            shadow.CalcShadow(bip0.position, true);
          }
        }
      }
    }

    //-------------------------------------------
    // Let's roar !!!
    if (roarState == 0)
    {
      // The roar is decided once, when the zombie is 0 to 20 units ahead of the vehicle.
      float dist = tr.position.z - vehicleTr.position.z;
      if (dist < 20 && dist > 0)
      {
        float roarProbabillity = 0.2f;
        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
          roarProbabillity = 0.35f;

        // Random.value > 1 - p succeeds with probability p: 20%, or 35% in turret mode.
        bool doRoar = (Random.value > 1 - roarProbabillity);
        roarState = doRoar ? 1 : 2;
        // The sound only plays while the main camera is in use, and is parented to the zombie so
        // it moves with it.
        if (doRoar && CameraLogic.Instance.mainCamera.enabled && CameraLogic.Instance.mainCamera.gameObject.activeSelf)
        {
          AudioSource a = SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_zombievoices_02, tr.position, 11, 1);
          if (a != null) a.transform.parent = tr;
        }
      }
    }

    //-------------------------------------------
    // Let's hang it into the vehicle
    if (hangingState == -1 && health >= 100 && !isHit)
    {
      float xDist = vehicleTr.position.x - tr.position.x;
      float zDist = vehicleTr.position.z - tr.position.z;

      // The window is z within 2 units and the zombie 1 to 3 units at lower x than the vehicle;
      // for example with the vehicle at x 0, a zombie at x -2 qualifies and one at x +2 does not.
      if (zDist > -2 && zDist < 2 &&
        xDist > 1f && xDist < 3
        && attackState > 0)
      {
        // Set before the check so this zombie never tries again in this activation, even when
        // attaching is refused.
        hangingState = 0;
        if (CanAttachZombieToVehicle())
        {
          StartCoroutine(IE_StartHanging());
          // The vehicle is told about the contact only when the zombie actually attaches.
          GameLogic.Instance.vehicle.OnCollideRoadObject(type);
        }
      }
    }
  }

  /// <summary>
  /// Picks the starting pose from one random roll and sets speed, collider height and attack intent
  /// to match. Turret mode fixes the roll at 0.7, which always lands in the idle branch. Ranges:
  /// below 0.25 walk, below 0.5 chase, below 0.92 idle, below 0.96 biting, otherwise crawl; when
  /// lying zombies are disabled the idle branch takes every roll from 0.5 up.
  /// </summary>
  protected virtual void SetRandomAnimation()
  {
    float prob = Random.value;

    float colliderHeight = 2.75f;
    if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
      prob = 0.7f;

    if (prob < 0.25f)
    {
      int count = 4;
      int id = Random.Range(0, count) + 1;
      // Starting at a random point in the clip keeps neighbouring zombies out of step.
      actor["walking_" + id].time = Random.Range(0f, actor["walking_" + id].length-0.1f);
      actor.Play("walking_" + id);
      speed = 0.5f;
    }
    else if (prob < 0.5f)
    {

      int count = 4;
      int id = Random.Range(0, count) + 1;
      actor["chase_" + id].time = Random.Range(0f, actor["chase_" + id].length - 0.1f);
      actor.Play("chase_" + id);
      speed = 1;
    }
    else if (prob < 0.92f || !GameLogic.Instance.gameMode.IsLayZombieEnabled)
    {

      int count = 5;
      int id = Random.Range(0, count) + 1;
      actor["idle_" + id].time = Random.Range(0f, actor["idle_" + id].length - 0.5f);
      actor.Play("idle_" + id);
      speed = 0;
    }
    else if (prob < 0.96f)
    {
      // The biting pose is lower, never attacks or roars, and places a dead body from the pool
      // just below the zombie, facing its yaw.
      colliderHeight = 1f;
      actor.Play("biting");
      speed = 0;
      willAttack = false;

      DeadBodyPool.Instance.PutBody(transform.position - 0.171f * Vector3.up, Quaternion.Euler(0, transform.eulerAngles.y, 0));
      roarState = 2;
    }
    else
    {
      // The crawler keeps moving at 0.5 with a half-unit collider, and never attacks or roars.
      colliderHeight = 0.5f;
      actor.Play("crawl");
      speed = 0.5f;
      willAttack = false;
      roarState = 2;
    }


    // Height changes keep the collider bottom at the origin by setting the center to half the
    // height.
    if (collider is BoxCollider)
    {
      BoxCollider col = collider as BoxCollider;
      col.size = new Vector3(col.size.x, colliderHeight, col.size.z);
      col.center = new Vector3(col.center.x, colliderHeight / 2, col.center.z);
    }

    walkVel = walkDir * speed;

    // Moving zombies update their shadow at once so it starts under the body.
    if (speed > 0)
    {
      if (shadow != null) shadow.CalcShadow(bip0.position, true);
    }
  }

  /// <summary>
  /// Gives a random yaw and puts the pelvis back to its standard rotation; the second position
  /// assignment overrides the first, leaving bip0 at local (0, 0.7, 0).
  /// </summary>
  protected void ResetZombieAfterRagdoll()
  {
    tr.eulerAngles = new Vector3(0, Random.Range(0.0f, 360.0f), 0);

    bip0.localPosition = new Vector3(0, 1.7f, 0);
    bip0.localEulerAngles = new Vector3(-90, 90, 0);
    bip0.localPosition = new Vector3(bip0.localPosition.x, 0.7f, bip0.localPosition.z);

  }

  /// <summary>
  /// A 30% chance of a shout plus the small hit particle; the Big variant below differs only in the
  /// particle.
  /// </summary>
  protected void PlaySmallVehicleCollisionEffect()
  {
    if (Random.value < 0.3f)
      SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_zombieshouts_01, transform.position, 10, 1);

    ParticleManager.Instance.MakeParticle(eParticle.ZombiHitSmall, transform.position, Quaternion.identity);
  }

  protected void PlayBigVehicleCollisionEffect()
  {
    if (Random.value < 0.3f)
      SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_zombieshouts_01, transform.position, 10, 1);

    ParticleManager.Instance.MakeParticle(eParticle.ZombieHit, transform.position, Quaternion.identity);
  }

  #region Hanging On Vehicle

  /// <summary>
  /// Drops an attached zombie (hangingState 2 and up) or, when forced, any zombie: it clears the
  /// vehicle's reference, returns it under the road generator, switches to ragdoll and throws it
  /// along +z. The impulse is 100 times the vehicle's z velocity, so at 15 units per second it is
  /// 1500.
  /// </summary>
  public void RemoveHangingFromVehicle(bool forceRemove = false)
  {
    if (hangingState > 1 || forceRemove)
    {
      GameLogic.Instance.vehicle.connectedZombie = null;
      transform.parent = RoadObjectGenerator.Instance.transform;
      hangingState = -1;
      RagdollMode(true, 0);
      bip0.GetComponent<Rigidbody>().AddForce(Vector3.forward * 100 * GameLogic.Instance.vehicle.vehiclePhysics.velocity.z, ForceMode.Impulse);
    }
  }

 

  /// <summary>
  /// Parents the zombie to the vehicle's connection point and eases it into place over about a
  /// third of a second (t grows by 3 per second).
  /// </summary>
  protected IEnumerator AttachZombieToVehicle()
  {
    transform.parent = GameLogic.Instance.vehicle.vehicleModel.ZombieConnectionPoint;

    // All colliders are switched off so the attached zombie does not collide with the vehicle
    // carrying it.
    foreach (Collider c in rd_colliders)
    {
      c.enabled = false;
    }
    collider.enabled = false;

    actor.CrossFade("hanging_02", 0.3f);

    if (shadow != null)
    {
      shadow.gameObject.SetActive(false);
    }

    float t = 0;
    while (t < 1)
    {
      t += Time.deltaTime * 3;

      // Each frame lerps from the current, already moved position toward V3.zero, so the approach
      // speeds up; the sine adds a hop peaking 0.2 units up at t = 0.5.
      transform.localPosition = Vector3.Lerp(transform.localPosition, V3.zero, t) + Vector3.up * 0.2f * Mathf.Sin(t * Mathf.PI);
      transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(new Vector3(0, 180, 0)), t);

      if (shadow != null)
      {
        shadow.CalcShadow(bip0.position, true);
      }

      yield return 0;
    }
  }

  /// <summary>
  /// Attaching needs: no guild cinematic, no zombie marker, hanging allowed, vehicle not out of
  /// fuel, a connection point, no other zombie already attached, and the vehicle on the ground.
  /// </summary>
  protected bool CanAttachZombieToVehicle()
  {
    if (GameLogic.Instance.State == GameLogic.eState.guildcinematic) return false;

    if (useZombieMarker != 0)
    {
      return false; // no zombi hanging with zombielures
    }

    if (CanHanging == false || GameLogic.Instance.vehicle.vehiclePhysics.isOutOfFuel) return false;
    return (GameLogic.Instance.vehicle.vehicleModel.ZombieConnectionPoint != null &&
       GameLogic.Instance.vehicle.connectedZombie == null &&
       GameLogic.Instance.vehicle.vehiclePhysics.IsGrounded);
  }
  #endregion

  public override void DoDamage(float damage)
  {
    base.DoDamage(damage);
  }

  /// <summary>
  /// Reacts to a collision or hit of a given kind. The early return leaves ragdolled, dying,
  /// hanging or hyper-attacking zombies untouched. The second switch chooses ragdoll, deactivation
  /// or a knock-back animation per hit kind, and the blocks at the end post kill and mission events
  /// for the kinds that count there.
  /// </summary>
  public override void OnHit(eCollisionObject oType, Vector3 hitPosition)
  {
    // The side is taken from the position before any force moves the body; negative x counts as
    // the left side.
    bool isLeftSide = transform.position.x < 0;
    if (ragdollMode || die_animation || hangingState > -1 || hyperAttacked) return;

    base.OnHit(oType, hitPosition);

    RemoveHangingFromVehicle();

    switch (oType)
    {
      case eCollisionObject.vehicle:
      case eCollisionObject.standingObject:
        // no blood pool
        break;
      default:
        if (ragdollMode && GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 20)
        {
          SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Zombie_01, transform.position, 8, 1);
          if (oType != eCollisionObject.part_slicer && oType != eCollisionObject.bullet && GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
          {
            if (oType != eCollisionObject.explosion_force || Random.value < 0.3f)
            {
              ParticleManager.Instance.MakeParticle(eParticle.ZombieHit, transform.position, Quaternion.identity); // roadObjectCenter.position
            }
          }
        }
        break;
    }

    // Read before RagdollMode, which calls RemoveZombieMarker.
    bool hasZombieMarker = useZombieMarker > 0;

    switch (oType)
    {
	  
      case eCollisionObject.part_slicer:
        // Jumpers skip slicing entirely and fall through to the kill counting after the switch.
        if(type == eRoadObjectType.zombie_jumper) break;

        if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
        {
          // Out of fuel or armor the slicer has no effect and nothing is counted.
          if (GameLogic.Instance.vehicle.vehiclePhysics.isOutOfFuel || GameLogic.Instance.vehicle.vehiclePhysics.isOutOfArmor) return;
        }

        // With gore on and the slicer accepting the zombie, a fast vehicle (over 20) or a guild
        // intro or cinematic plays the full slicing clip before ragdolling.
        if (User.IsGoreModeEnabled && GameLogic.Instance.vehicle.anim_slicer != null && GameLogic.Instance.vehicle.anim_slicer.AttachZombie(this))
        {
          if (GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 20 ||
            GameLogic.Instance.State == GameLogic.eState.guildintro ||
            GameLogic.Instance.State == GameLogic.eState.guildcinematic)
          {
            actor.CrossFade("zombieslicing2", 0.1f);
            die_animation = true;

            // The ragdoll and kill counting wait for the clip's length; the return below skips the
            // counting after the switch so the kill is counted only once, here.
            Util.CallWithDelay(actor.GetClip("zombieslicing2").length, () =>
            {
              transform.parent = RoadObjectGenerator.Instance.transform;
              RagdollMode(true, 1);
              die_animation = false;

              if (isLeftSide)
              {
                MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1);
                MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1);
              }
              else
              {
                MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1);
                MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1);
              }

              GameLogic.Instance.AddKill(1);
              if (hasZombieMarker)
              {
                MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
              }
              VehiclePhysics vehiclePhysics = GameLogic.Instance.vehicle.vehiclePhysics;
              // A kill while the vehicle is airborne scores as a jumped kill instead of a normal
              // one.
              if (vehiclePhysics != null && vehiclePhysics.IsGrounded == false)
              {
                ScoreManager.Instance.OnZombieJumped();
              }
              else
              {
                ScoreManager.Instance.OnZombieKilled();
              }
            });
            return;
          }
        }

        // Fast slicing uses ragdoll mode 1 (sliced, with slice scoring) when gore is on; otherwise
        // a plain ragdoll.
        if (GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed > 20 || GameLogic.Instance.State == GameLogic.eState.guildintro || GameLogic.Instance.State == GameLogic.eState.guildcinematic)
        {
          RagdollMode( true, User.IsGoreModeEnabled ? 1 : 0 );

          SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Slice_Zombie_01, transform.position, 4, 1);

          if (User.IsGoreModeEnabled)
          {
            int cnt = 0;
            foreach (Rigidbody r in rd_bodies)
            {
              // cnt++ > 5 compares before incrementing, so the first six bodies get 9000 to 12000
              // and every later body 16000 to 25000 along +z.
              if (cnt++ > 5) r.AddForce(0, 0, Random.Range(16000, 25000), ForceMode.Impulse);
              else r.AddForce(0, 0, Random.Range(9000, 12000), ForceMode.Impulse);
            }
          }

        }
        else
        {
          RagdollMode( true, 0 );
        }

        // The slice particle is mirrored to whichever side of the vehicle the zombie is on.
        if (transform.position.x > GameLogic.Instance.vehicle.transform.position.x)
          ParticleManager.Instance.MakeParticle(eParticle.ZombieSlice_right, transform.position, Quaternion.identity);
        else
          ParticleManager.Instance.MakeParticle(eParticle.ZombieSlice_left, transform.position, Quaternion.identity);

        break;
      case eCollisionObject.standingObject:
        // Bumping a standing object does not take the zombie out of play: isHit is cleared so
        // UpdateObject keeps running, and the attack is cancelled.
        isHit = false;
        if (type != eRoadObjectType.zombie_jumper && !hyperAttacked)
        {
          attackState = 0;
          willAttack = false;
          actor.CrossFade("knockback", 0.1f);
          // Next to a stopped, out-of-fuel vehicle the knock-back is followed by a hyperAttack,
          // otherwise by idle_1.
          if (GameLogic.Instance.State == GameLogic.eState.endedFuel && GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed == 0)
          {
            if (!hyperAttacked)
            {
              actor.CrossFadeQueued("hyperAttack_" + (Random.Range(0, 4) + 1), 0.3f);
              StartCoroutine(StartZombieVoice());
            }
            hyperAttacked = true;
          }
          else
          {
            actor.CrossFadeQueued("idle_1", 0.3f);
          }

        }
        else if (!(this as RoadObject_ZombieJumper).isAttached)
        {
          actor.Play("zombie_idle");
        }
        speed = 0;
        break;
      case eCollisionObject.striker:
      case eCollisionObject.fatzombie:
        if(type != eRoadObjectType.zombie_jumper)
        {
          RagdollMode(true, 2);
          // A one-step force of 20000 times the pelvis mass pushes it mostly along +x and +z with
          // a small upward part.
          bip0.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(0.3f, 0.7f), Random.Range(0.0f, 0.2f), Random.Range(0.2f, 0.5f)) * bip0.GetComponent<Rigidbody>().mass * 20000, ForceMode.Force);
        }
        break;
      case eCollisionObject.vehicle:
        // A stopped, out-of-fuel vehicle is attacked instead of hitting the zombie; the return
        // skips all kill counting.
        if (GameLogic.Instance.State == GameLogic.eState.endedFuel && GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed == 0 && type != eRoadObjectType.zombie_jumper)
        {
          if (!hyperAttacked)
          {
            attackState = 0;
            willAttack = false;
            speed = 0;

            hyperAttacked = true;
            actor.CrossFade("hyperAttack_" + (Random.Range(0, 4) + 1), 0.3f);

            StartCoroutine(StartZombieVoice());
          }
          return;
        }
        else if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
        {
          SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Zombie_01, transform.position, 8, 1);
          RagdollMode(true, 0);
          GameLogic.Instance.AddKill(1);
          return;
        }
        else
        {
          // Reads as A || ((B && C) || D): below speed 35, or for jumpers, always ragdoll;
          // otherwise 70% ragdoll when no zombie of this class ragdolled in the last second, and
          // the rest splash and vanish. The static lastRagdollTime is shared by all zombies.
          if (GameLogic.Instance.vehicle.vehiclePhysics.currentSpeed < 35 || (Random.value < 0.7f && Time.time - lastRagdollTime > 1.0f || type == eRoadObjectType.zombie_jumper))
          {
            SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Zombie_01, transform.position, 8, 1);
            PlaySmallVehicleCollisionEffect();
            RagdollMode(true, 0);
            bip0.GetComponent<Rigidbody>().AddForce(Vector3.forward * Random.Range(150f, 400f) * GameLogic.Instance.vehicle.vehiclePhysics.velocity.z, ForceMode.Impulse);
          }
          else
          {
            GameLogic.Instance.vehicle.vehicleModel.OnZombieSplash();
            SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Splash_Zombie_01, transform.position, 5, 1);
            PlayBigVehicleCollisionEffect();

            // The screen blood effect only plays for splashes within 45 units of the camera and
            // outside the intro.
            if (Vector3.Distance(CameraLogic.Instance.mainCamera.transform.position, this.transform.position) < 45 && !GameLogic.Instance.IsPlayingIntro)
            {
              CameraBlood.instance.PlayBloodShot();
            }

            Deactivate();
          }
        }
        break;
      case eCollisionObject.bullet:
        if (isLeftSide)
        {
          MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1);
          MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1);
        }
        else
        {
          MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1);
          MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1);
        }

        // Turret bullets ragdoll the body and, 75% of the time, push it away from the vehicle with
        // an impulse applied at the hit point.
        if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
        {
          RagdollMode(true, 0);
          if (Random.value < 0.75f)
          {
            Vector3 dir = transform.position - GameLogic.Instance.vehicle.transform.position;
            dir.Normalize();
            bip0.GetComponent<Rigidbody>().AddForceAtPosition(dir * Random.Range(15000f, 30000f), hitPosition, ForceMode.Impulse);
          }
        }
        else
        {
          // Outside turret mode a bullet kill removes the zombie with a splash effect instead of
          // ragdolling it.
          PlayBigVehicleCollisionEffect();
          Deactivate();
        }
        break;
      case eCollisionObject.moving_car:
        // do not count as kill -> do not do anything except ragdoll mode
        if(type != eRoadObjectType.zombie_jumper)
        {
          SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Splash_Zombie_01, transform.position, 5, 1);
          PlayBigVehicleCollisionEffect();
          Deactivate();
        }
        break;
      default:
        if (type != eRoadObjectType.zombie_jumper)
        {
          attackState = 0;
          willAttack = false;
          actor.CrossFade("knockback", 0.1f);
          actor.CrossFadeQueued("idle_1", 0.3f);
          speed = 0;
        }
        else if (!(this as RoadObject_ZombieJumper).isAttached)
        {
          actor.Play("zombie_idle");
        }
        break;
    }

    // These hit kinds reach here without an early return and post the side, kill, marker and score
    // events; bullets are counted by OnHitByBullet and vehicle hits by the block below.
    if (oType == eCollisionObject.part_slicer ||
       oType == eCollisionObject.moving_car ||
       oType == eCollisionObject.car ||
       oType == eCollisionObject.explosion_force)
    {
      if (isLeftSide)
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1);
      }
      else
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1);
      }

      GameLogic.Instance.AddKill(1);
      if (hasZombieMarker)
      {
        MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
      }

      VehiclePhysics vehiclePhysics = GameLogic.Instance.vehicle.vehiclePhysics;
      if (vehiclePhysics != null && vehiclePhysics.IsGrounded == false)
      {
        ScoreManager.Instance.OnZombieJumped();
      }
      else
      {
        ScoreManager.Instance.OnZombieKilled();
      }
    }


	  // Only the normal road vehicle hit reaches here, since the hyper-attack and turret branches
	  // returned.
	  if (oType == eCollisionObject.vehicle)
    {

      if (isLeftSide)
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1);
      }
      else
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1);
      }

      if (hasZombieMarker)
      {
        MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
      }

      GameLogic.Instance.vehicle.OnCollideRoadObject(type);
    }
  }

 

  /// <summary>
  /// Plays one voice line, waits 1.5 seconds and restarts itself while the counter is below 4. From
  /// a fresh counter that is four lines: the counter goes 1, 2, 3 with a restart each time and
  /// stops at 4.
  /// </summary>
  public IEnumerator StartZombieVoice()
  {
    sound++;

    if (Random.value < 0.3f)
      SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Jumper_Attack_01, transform.position, 4, 1);
    else
      SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_zombievoices_02, transform.position, 11, 1);

    yield return new WaitForSeconds(1.5f);

    if (sound < 4)
      StartCoroutine(StartZombieVoice());
  }

  public override void OnHitByBullet(float damage)
  {
    // Attached zombies and zombies already at zero health ignore bullets.
    if (hangingState > -1) return;
    if (this.health <= 0) return;

    bool hasZombieMarker = useZombieMarker > 0;

    DoDamage(damage);

    if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
    {
      if (FloatingDamageIndicatorPool.instance != null)
      {
        // Turret damage numbers float 3 units above the zombie with a random sideways offset of up
        // to one unit.
        FloatingDamageIndicatorPool.instance.Show(damage, this.transform.position + new Vector3(Random.Range(-1f, 1f), 3f, 0f));
      }
    }

    if (health <= 0)
    {
      if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
      {
        // The kill particle is offset randomly within one unit in the x-y plane.
        Vector3 dir = UnityEngine.Random.insideUnitSphere;
        dir.z = 0;
        ParticleManager.Instance.MakeParticle(eParticle.Zombie_Shot, transform.position + dir, Quaternion.identity);
      }
    }
    else
    {
      if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
      {
        ParticleManager.Instance.MakeParticle(eParticle.ZombiHitSmall, transform.position, Quaternion.identity);
      }

      string h = "hit_" + (Random.Range(0, 2) + 1);
      Coroutine rush = null;

      // Hit reactions skip jumpers and zombies already in a hit, crawl or biting clip, and are
      // spaced more than one second apart by wasHit.
      if (type != eRoadObjectType.zombie_jumper && !actor.IsPlaying("hit_1") && !actor.IsPlaying("hit_2") && !actor.IsPlaying("crawl") && !actor.IsPlaying("biting"))
      {
        if (wasHit == -1 || Time.time - wasHit > 1)
        {
          if (rush != null)
            CGame.Instance.StopCoroutine(rush);

          wasHit = Time.time;

          actor.CrossFade(h, 0.03f);

          // The follow-up runs 0.3 seconds before the hit clip ends so the walk or chase blend
          // starts while it is still playing.
          rush = Util.CallWithDelay(actor[h].clip.length - 0.3f, () =>
            {
              if (!isActive || damage <= 0) return; // for turret - but gets still called (delay!)

              float prob = Random.Range(0, 1f);

              if (prob < 0.5f)
              {
                int count = 4;
                int id = Random.Range(0, count) + 1;

                actor["walking_" + id].time = Random.Range(0f, actor["walking_" + id].length - 0.1f);
                actor.CrossFade("walking_" + id, 0.3f);
                speed = 0.5f;
              }
              else
              {
                int count = 4;
                int id = Random.Range(0, count) + 1;

                actor["chase_" + id].time = Random.Range(0f, actor["chase_" + id].length - 0.1f);
                actor.CrossFade("chase_" + id, 0.3f);
                speed = 1;
              }

              speed = 0;
            });
        }
      }
    }

    // When the damage left the zombie hit, OnHit applies the bullet outcome (turret ragdoll or
    // splash) and the kill and shooting counters are updated here.
    if (isHit)
    {
      OnHit(eCollisionObject.bullet, transform.position);

      MissionSystem.OnEvent(Mission.eType.ShootXZombies, 1);
	  
      GameLogic.Instance.AddShootZombies();
      GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level1, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level2, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level3, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level1, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level2, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level3, 1);

      if(type == eRoadObjectType.zombie_jumper || type == eRoadObjectType.zombie_jumper_2 || type == eRoadObjectType.zombie_jumper_3)
      {
        MissionSystem.OnEvent(Mission.eType.ShootXJumpers, 1);
      }
                                                 
      GameLogic.Instance.AddKill(1);
      if (hasZombieMarker)
      {
        MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
      }

      ScoreManager.Instance.OnZombieShot();
      if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
      {
        // Outside turret mode 10% of bullet kills also score as a headshot.
        float headshotPropability = 0.1f;
        if (Random.value < headshotPropability)
          ScoreManager.Instance.OnZombieHeadshot();
      }
      Weapon weapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
	    VehiclePhysics vehiclePhysics = GameLogic.Instance.vehicle.vehiclePhysics;
      // Beast mode progress grows with the weapon's percent bonus: with BeastModePlus 25 the base
      // amount is multiplied by 1.25.
      if (!vehiclePhysics.IsInBeastMode)
		    vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_SHOT_ZOMBI_NORMAL * (1.0f + weapon.BeastModePlus / 100.0f), base.transform.position, false);

    }
  }
  /// <summary>
  /// Headshot handling: outside turret mode it deals the given damage, while in turret mode it
  /// deals 100000000 so any headshot kills, posts a HeadShot mission event and hides the eye.
  /// </summary>
  public override void OnCriticalHit(float damage)
  {
    if (health <= 0) return;

    bool hasZombieMarker = useZombieMarker > 0;

    if (GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret)
    {
      DoDamage(damage);
    }
    else
    {
      DoDamage(100000000f);
      MissionSystem.OnEvent(Mission.eType.HeadShot, 1);

      if(eye != null)
        eye.gameObject.SetActive(false);
    }

    ParticleManager.Instance.MakeParticle(eParticle.Zombie_HeadShot, bipHead.position, V4.identity);
    if (health <= 0)
    {
      // The head is shrunk to 1% to show it destroyed; Activate restores the scale.
      bipHead.transform.localScale = V3.one * 0.01f;
      RagdollMode(true, 0);

      SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_HeadShot_01, bipHead.transform.position, 3, 1);

      if( User.IsGoreModeEnabled )
      {
        ZParticle effect = ParticleManager.Instance.CreateParticle( eParticle.Zombie_HeadBlood, bipHead.position, V4.identity);
        // Parenting the blood to the head keeps it on the head while the ragdoll moves.
        if (effect != null) effect.transform.parent = bipHead; //head might be move a bit, so the effect should move along
      }
      HeadshotIndicator hIndicator = HeadshotIndicatorPool.instance.Get();
      hIndicator.transform.parent = transform;
      hIndicator.transform.localPosition = new Vector3(0, 3, 0);
    }

    // When health reached zero above, RagdollMode has already set ragdollMode, so the OnHit call
    // below returns at its first check; the side mission events are therefore posted here.
    if (isHit)
    {
      if (transform.position.x < 0)
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1);
      }
      else
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1);
      }

      OnHit(eCollisionObject.bullet, transform.position);
      GameLogic.Instance.AddShootZombies();

      MissionSystem.OnEvent(Mission.eType.ShootXZombies, 1);

      GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level1, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level2, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level3, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level1, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level2, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level3, 1);

      if(type == eRoadObjectType.zombie_jumper || type == eRoadObjectType.zombie_jumper_2 || type == eRoadObjectType.zombie_jumper_3)
      {
        MissionSystem.OnEvent(Mission.eType.ShootXJumpers, 1);
      }

      GameLogic.Instance.AddKill(1);
      if (hasZombieMarker)
      {
        MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
      }
      ScoreManager.Instance.OnZombieShot();
      Weapon weapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
	    VehiclePhysics vehiclePhysics = GameLogic.Instance.vehicle.vehiclePhysics;
      if (!vehiclePhysics.IsInBeastMode)
		    vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_SHOT_ZOMBI_NORMAL * (1.0f + weapon.BeastModePlus / 100.0f), base.transform.position, false);

    }
  }
  /// <summary>
  /// Applies an explosion: outside turret mode forces below 35 are ignored. It calls base.OnHit
  /// directly, which bypasses this class's OnHit guards and switch, then always ragdolls with the
  /// random hit look; the impulse and kill counting run only on the first explosion of an
  /// activation.
  /// </summary>
  public override void OnExploded(Vector3 dir, float force, bool asShoot)
  {
    if (force < 35.0f && GameLogic.Instance.gameMode.LevelMode != eLevelMode.turret) return;

    bool hasZombieMarker = useZombieMarker > 0;

    // Side events are only posted for a zombie still alive, so a corpse caught in a blast does not
    // count again.
    if (health > 0)
    {
      if (transform.position.x < 0)
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1);
      }
      else
      {
        MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1);
        MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1);
      }
    }

    base.OnHit(eCollisionObject.explosion_force, transform.position);

    if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
    {
      ParticleManager.Instance.MakeParticle(eParticle.Zombie_Exploded_Turret, transform.position, Quaternion.identity);
    }
    else
    {
      ParticleManager.Instance.MakeParticle(eParticle.ZombieHit, transform.position, Quaternion.identity);
    }

    RagdollMode(true, 2);

    if (!isExploded)
    {

      isExploded = true;
      // The impulse is direction × force × pelvis mass × 20; a force of 50 gives 1000 times the
      // mass.
      bip0.GetComponent<Rigidbody>().AddForce(dir * force * bip0.GetComponent<Rigidbody>().mass * 20, ForceMode.Impulse);

      // The kill, marker and optional shot counters run only if the zombie was alive before health
      // is forced to 0.
      if (health > 0)
      {
		MissionSystem.OnEvent(Mission.eType.KillZombiesWithExplosives, 1);

        GameLogic.Instance.AddKill(1);
        if (hasZombieMarker)
        {
          MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1);
        }

        if (asShoot)
        {
          GameLogic.Instance.AddShootZombies();
          MissionSystem.OnEvent(Mission.eType.ShootXZombies, 1);
        }
      }

      health = 0;

	    VehiclePhysics vehiclePhysics = GameLogic.Instance.vehicle.vehiclePhysics;
      if (!vehiclePhysics.IsInBeastMode)  //Exploded zombie
        vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_EXPLODED_ZOMBIE_NORMAL, base.transform.position, false);
    }
  }

  /// <summary>
  /// Spreads an impulse over ten frames on the first ragdoll body, 10% each, so the total equals
  /// the given force.
  /// </summary>
  IEnumerator IE_Explode(Vector3 force)
  {
    Vector3 vec = force * 0.1f;
    for (int i = 0; i < 10; i++)
    {
      rd_bodies[0].AddForce(vec, ForceMode.Impulse);

      yield return new WaitForEndOfFrame();
    }
  }

  /// <summary>
  /// Marks the zombie as attached on the vehicle before the easing animation, so the vehicle has
  /// one connected zombie from the first frame. It holds on for 3 to 6 whole seconds (the integer
  /// Random.Range excludes 7), then drops if still active.
  /// </summary>
  IEnumerator IE_StartHanging()
  {
    DisableGreenEyes();
    hangingState = 1;
    GameLogic.Instance.vehicle.connectedZombie = this;
    hangingState = 2;

    yield return AttachZombieToVehicle();

    yield return new WaitForSeconds((float)Random.Range(3, 7));
    if (isActive) RemoveHangingFromVehicle();
  }

  public override void Deactivate()
  {
    // Runs before the isActive check, so the marker is removed even for an already inactive
    // zombie.
    RemoveZombieMarker();

    if (!isActive) return;

    // Leaving ragdoll first restores the animated skeleton and main collider for the next
    // activation from the pool.
    RagdollMode(false, 0);

    foreach (Rigidbody rd in rd_bodies) {
        rd.Sleep();
    }
    

    actor.enabled = false;
    attackState = 0;
    willAttack = false;

    DisableSoftShadow();

    sound = 0;

    base.Deactivate();
  }

  protected void DisableSoftShadow()
  {
    shadow.gameObject.SetActive(false);
  }

  /// <summary>
  /// Switches between animation and ragdoll physics. The timestamp, health bar return, marker
  /// removal, mode number and shadow hiding run on every call, while the rest is skipped when
  /// already in the requested state, so slice scoring for mode 1 happens only on the actual switch
  /// into ragdoll.
  /// </summary>
  protected void RagdollMode(bool enable, int mode = 0)
  {
    if( enable )
      lastRagdollTime = Time.time;

    // bip on and animation off
    if( enable )
    {
      if (health_bar != null)
      {
        HealthBarPool.Instance.Put(health_bar);
        health_bar = null;
      }

      RemoveZombieMarker();
    }

    ragdollModeNum = mode;

    if ( enable ) {
      DisableSoftShadow();
    }
    if ( hasRagDollMode == enable )
    {
      return; // already out of work
    }

    if (enable)
    {
      // The local positions of the ragdoll bodies are stored just before physics takes over.
      localPos = new Vector3[rd_bodies.Length];
      for (int i = 0; i < rd_bodies.Length; i++) localPos[i] = rd_bodies[i].transform.localPosition;
    }

    hasRagDollMode	=	enable;

    ragdollMode		  = enable;
    actor.enabled    = !enable;

    // Mode 1 is the sliced death: it cuts the mesh, and scores and counts the saw kill and its
    // achievements.
    if (enable && mode == 1)
    {
      randomizer.SliceHorizontal();

      ScoreManager.Instance.OnZombieSliced();

      MissionSystem.OnEvent(Mission.eType.SawZombies, 1);

      GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level1, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level2, 1);
      GameLogic.Instance.AddAchievementProgress(eAchievement.Saw_Zombie_Level3, 1);

	  //Hit Zombi
      GameLogic.Instance.vehicle.vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_HIT_ZOMBI_NORMAL, base.transform.position, false);
    }

    if( enable && mode == 2 )
    {
      randomizer.RandomHit();
    }

    if( !enable )
    {
      // Leaving ragdoll restores the randomizer's look, undoing a slice or hit look.
      randomizer.ReInit();
    }

    bip0.gameObject.SetActive(enable);

    if (enable && criticalHitTrigger != null)
    {
      criticalHitTrigger.gameObject.SetActive(false);
    }


    // Ragdoll colliders follow the mode only for spotted zombies; OnSpotted sets them for the
    // others later.
    if (isSpotted)
    {
      foreach (Collider c in rd_colliders)
      {
        c.enabled = ragdollMode;
      }
    }
    // In turret mode a fresh ragdoll is pushed away from the vehicle by 30 to 100 times its mass,
    // unless an explosion already threw it.
    if (enable && GameLogic.Instance.gameMode is GMTurret && !isExploded)
    {
      Vector3 force = (transform.position - GameLogic.Instance.vehicle.transform.position).normalized * Random.Range(30f, 100f);
      bip0.GetComponent<Rigidbody>().AddForce(force * bip0.GetComponent<Rigidbody>().mass, ForceMode.Impulse);
    }
    // The main collider is only used while animated, so it does not fight the ragdoll colliders.
    collider.enabled = !enable;
  }
  /// <summary>
  /// Static, so one timestamp is shared by every zombie of this class; the vehicle branch in OnHit
  /// uses it to limit ragdolls to one per second at high speed.
  /// </summary>
  private static float lastRagdollTime = 0;

  /// <summary>
  /// Turns animation back on and sets needActor; the ragdoll state is left as it is.
  /// </summary>
  public void TurnAnimMode( )
  {
    needActor = true;
    actor.enabled = true;
  }
}
