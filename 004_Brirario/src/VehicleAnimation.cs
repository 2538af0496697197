/*
 * Drives a vehicle's visual pose and effects from public fields that an animation or the inspector
 * can set: wheel spin and front-wheel steering angles, body rotation and position, wheel heights,
 * and on/off toggles for wheel smoke, shift flames and engine smoke. Start collects the wheel
 * transforms from the model, spawns tire and rear smoke particles under a separate "follower"
 * object, and gathers the shift-flame particles that no added part blocks. Update then writes the
 * fields onto those transforms each frame, and it calls the Set methods only when a toggle differs
 * from its last applied value. Shooting runs as a coroutine that restarts itself until StopShoot,
 * and the engine methods forward to the vehicle's VehicleSound.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using UnityEngine;


/// <summary>
/// ExecuteInEditMode makes Start, Update and OnDestroy run in the editor as well, so pose fields
/// can be previewed without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class VehicleAnimation : MonoBehaviour
{
    #region Wheel
    /// <summary>
    /// Filled in Start from part dummies placed as Wheel; Update checks each entry against
    /// frontWheels to decide whether it also gets the steering angle.
    /// </summary>
    private List<Transform> wheels;
    /// <summary>
    /// Holds one tire smoke per wheel, with the single rear smoke appended last, all parented to
    /// the follower object.
    /// </summary>
    private List<ParticleSystem> wheelSmokes = new List<ParticleSystem>();
    private List<ParticleSystem> shiftFlames = new List<ParticleSystem>();
    public float wheelsRotationX; //유동적
    public float frontwheelsRotationY; //유동적
    public Vector3 bodyRotation;
    public Vector3 bodyPosition;
    public bool useWheelSmoke = false;
    public bool useShiftFlame = false;
    public bool useEngineSmoke = false;
    /// <summary>
    /// Last values applied by Update; comparing them with the public toggles restarts particles
    /// only on a change, not every frame.
    /// </summary>
    private bool lastUsedWheelSmoke = false;
    private bool lastUsedShiftFlame = false;
    private bool lastUsedEngineSmoke = false;
    private Vector3 wheelRot = V3.zero;
    /// <summary>
    /// Start seeds these from the first wheel's and first front wheel's local y, and Update then
    /// forces every wheel to them each frame.
    /// </summary>
    public float wheelHeightFront = 0;
    public float wheelHeightBack = 0;

    #endregion
    private List<Transform> frontWheels;
    private GameObject engineSmoke;
    private Transform body;
    /// <summary>
    /// Passes false to the VehicleSound engine calls, where the P2 variants pass true.
    /// </summary>
    public void StartPVPEngineP1()
    {
        VehicleSound vs = this.gameObject.GetComponent<Vehicle>().vehicleSound;
        vs.PlayPVPEngine(false);
    }

    public void MutePVPEngineP1()
    {
        VehicleSound vs = this.gameObject.GetComponent<Vehicle>().vehicleSound;
        vs.FadeOutPVPEngine(false);
    }

    public void StartPVPEngine2()
    {
        VehicleSound vs = this.gameObject.GetComponent<Vehicle>().vehicleSound;
        vs.PlayPVPEngine(true);
    }

    public void MutePVPEngineP2()
    {
        VehicleSound vs = this.gameObject.GetComponent<Vehicle>().vehicleSound;
        vs.FadeOutPVPEngine(true);
    }

    public void StopVehicleSound()
    {
        VehicleSound vs = this.gameObject.GetComponent<Vehicle>().vehicleSound;
        vs.StopEngine();
        Debug.Log("Stop Engine");
    }

    /// <summary>
    /// While SmokeLock is set, the call is ignored entirely. Turning smoke on also starts the
    /// engine sound. Play and Stop are called only on systems whose state differs, so a running
    /// emission is not restarted.
    /// </summary>
    public void SetWheelSmoke(bool b)
    {
        if (SmokeLock)
        {
            return;
        }

        if (b)
        {
            VehicleSound vs = this.gameObject.GetComponent<Vehicle>().vehicleSound;
            vs.StartEngine(false);
        }
        foreach (ParticleSystem ps in wheelSmokes)
        {
            if (b && !ps.isPlaying)
            {
                ps.Play();
            }
            else if (!b && ps.isPlaying)
            {
                ps.Stop();
            }
        }
    }

    /// <summary>
    /// Plays every wheel smoke unconditionally, bypassing both SmokeLock and the isPlaying check.
    /// </summary>
    public void ForceSetWheelSmoke()
    {
        foreach (ParticleSystem ps in wheelSmokes)
        {
            ps.Play();
        }
    }

    /// <summary>
    /// Null entries are logged with the vehicle id and skipped, so one missing particle does not
    /// stop the rest.
    /// </summary>
    public void SetShiftFlame(bool b)
    {
        foreach (ParticleSystem ps in shiftFlames)
        {
            if (ps == null)
            {
                Debug.LogError("Flame particle is null. Vehicle: " + gameObject.GetComponent<Vehicle>().vehicleID);
            }
            else
            {
                if (b)
                {
                    ps.Play();
                }
                else
                {
                    ps.Stop();
                }
            }
        }
    }

    /// <summary>
    /// engineSmoke is assigned in Start from the vehicle effects, so this needs Start to have run
    /// first.
    /// </summary>
    public void SetEngineSmoke(bool b)
    {
        engineSmoke.SetActive(b);
    }

    public void Start()
    {
        if (Application.isPlaying)
        {
            // In play mode the component removes itself when the active scene has build index 1,
            // or when a game mode exists whose level mode is neither pvp nor guild; with no
            // GameLogic or game mode it stays.
            if (SceneManager.GetActiveScene().buildIndex == 1 ||
                ((GameLogic.Instance != null && GameLogic.Instance.gameMode != null) &&
                 (GameLogic.Instance.gameMode.LevelMode != eLevelMode.pvp &&
                  (GameLogic.Instance.gameMode.LevelMode != eLevelMode.guild))))
            {
                Destroy(this);
                return;
            }
        }

        wheels = new List<Transform>();
        frontWheels = new List<Transform>();
        VehicleModel model = gameObject.GetComponent<Vehicle>().vehicleModel;
        ParticleDummy[] particleDummies = gameObject.GetComponent<Vehicle>().GetComponentsInChildren<ParticleDummy>();

        foreach (PartDummy pd in model.partDummies)
        {
            if (pd.placement == ePartPlacement.Wheel)
            {
                wheels.Add(pd.transform);
            }
        }

        // Only the first wheel's height is sampled; with no wheels the inspector value is kept.
        if (wheels.Count > 0)
        {
            wheelHeightBack = wheels[0].transform.localPosition.y;
        }

        foreach (Transform t in model.frontWheelDummies)
        {
            frontWheels.Add(t);
        }

        if (frontWheels.Count > 0)
        {
            wheelHeightFront = frontWheels[0].transform.localPosition.y;
        }

        #region vr

        vr = gameObject.GetComponent<Vehicle>().vehicleEffects;

        // The follower is a separate root object, not a child; Update copies the vehicle's
        // position and rotation onto it, and all smoke particles are parented to it.
        follower = new GameObject("follower");
        follower.transform.position = transform.position;
        follower.transform.rotation = transform.rotation;

        string particleAsset = CGame.isWinter ? "VFX_Particle_Winter_Arena_Tire" : "VFX_Particle_Sand_Arena_Tire";
        string backAsset = CGame.isWinter ? "VFX_Particle_Winter_Arena_Back" : "VFX_Particle_Sand_Arena_Back";
        ParticleSystem tire = Resources.Load<ParticleSystem>(particleAsset);
        ParticleSystem back = Resources.Load<ParticleSystem>(backAsset);
        foreach (Transform wheel in wheels)
        {
            ParticleSystem ws = (ParticleSystem)Instantiate(tire, follower.transform);
            Vector3 pos = wheel.transform.position;
            // Each tire smoke sits at its wheel's x and z but at world height 0.
            pos.y = 0;
            ws.transform.position = pos;
            wheelSmokes.Add(ws);
            ws.Stop();
        }

        ParticleSystem ws1 = (ParticleSystem)Instantiate(back, follower.transform);
        // The rear smoke sits 2.4 units behind the follower's origin along its local z axis.
        ws1.transform.localPosition = new Vector3(0f, 0f, -2.4f);
        ws1.Stop();
        wheelSmokes.Add(ws1);

        foreach (ParticleDummy pd in particleDummies)
        {
            if (pd != null &&
                pd.type == ParticleDummy.eParticleType.ShiftFX)
            {
                // A ShiftFX dummy is skipped when any added part's PartID appears in its
                // denyingParts list.
                bool isAvailable = true;
                foreach (Part denyingPart in gameObject.GetComponent<Vehicle>().addedParts)
                {
                    if (pd.denyingParts.Contains(denyingPart.resourceData.PartID))
                    {
                        isAvailable = false;
                        break;
                    }
                }

                if (isAvailable)
                {
                    shiftFlames.Add(pd.gameObject.GetComponent<ParticleSystem>());
                }
            }
        }
        #endregion
        engineSmoke = vr.engineSmoke;
        body = model.body;
        // All effects start off, which matches the lastUsed flags' initial false values.
        SetEngineSmoke(false);
        SetWheelSmoke(false);
        SetShiftFlame(false);

        weapon = GetComponentInChildren<Weapon>();
        if (weapon != null)
        {
            // The weapon component is disabled when there is no GameLogic or the level mode is
            // guild.
            if (GameLogic.Instance == null || (GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.guild))
            {
                weapon.enabled = false;
            }
        }
    }

    public Weapon weapon;
    private Vector3 weaponRot = new Vector3();
    private VehicleEffects vr;
    private GameObject follower;

    public void SetWeaponRot(Vector3 rot)
    {
        weaponRot = rot;
    }

    public bool SmokeLock;

    AudioSource minigun;
    AudioSource rifle;
    AudioSource shotgun;

    /// <summary>
    /// Nothing happens while the muzzle flash is already playing. The minigun's looping sound is
    /// kept so StopShoot can destroy it, and every shot sound is parented to the vehicle so it
    /// follows it.
    /// </summary>
    public void StartShoot()
    {
        if (weapon != null && weapon.muzzleFlash != null && !weapon.muzzleFlash.isPlaying)
        {
            Debug.Log(name + "Start Shoot");
            weapon.muzzleFlash.Play();

            MakeShotParticle();

            switch (weapon.type)
            {
                case eWeapon.Minigun:
                    minigun = SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_MachineGun_Loop, transform.position, 1000);
                    if (minigun != null)
                    {
                        minigun.transform.SetParent(transform);
                    }
                    break;
                case eWeapon.Rifle:
                    rifle = SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_Rifle, transform.position);
                    if (rifle != null)
                    {
                        rifle.transform.SetParent(transform);
                    }
                    break;
                case eWeapon.Shotgun:
                    shotgun = SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_Shotgun_01, transform.position);
                    if (shotgun != null)
                    {
                        shotgun.transform.parent = transform;
                    }

                    break;
            }

            StartCoroutine(IE_Shoot());
        }
    }
    /// <summary>
    /// Waits the rate for the weapon type, with the minigun rate used for any type other than rifle
    /// or shotgun. It then replays the one-shot sound and flash for rifle or shotgun, since the
    /// minigun loop keeps running. It spawns a hit particle and starts a fresh copy of itself,
    /// repeating until StopShoot calls StopAllCoroutines.
    /// </summary>
    IEnumerator IE_Shoot()
    {
        if (weapon.type == eWeapon.Rifle)
        {
            yield return new WaitForSeconds(GuildManager.cutSceneManager.settings.RifleRate);
        }
        else if (weapon.type == eWeapon.Shotgun)
        {
            yield return new WaitForSeconds(GuildManager.cutSceneManager.settings.ShotgunRate);
        }
        else
        {
            yield return new WaitForSeconds(GuildManager.cutSceneManager.settings.MinigunRate);
        }
        switch (weapon.type)
        {
            case eWeapon.Rifle:
                rifle = SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_Rifle, transform.position);
                weapon.muzzleFlash.Play();
                if (rifle != null)
                {
                    rifle.transform.parent = transform;
                }
                break;
            case eWeapon.Shotgun:
                shotgun = SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Weapon_Shotgun_01, transform.position);
                weapon.muzzleFlash.Play();
                if (shotgun != null)
                {
                    shotgun.transform.parent = transform;
                }

                break;
        }

        MakeShotParticle();
        StartCoroutine(IE_Shoot());
    }

    /// <summary>
    /// StopAllCoroutines ends every coroutine on this behaviour, not only the shooting loop. Rifle
    /// and shotgun sources are not destroyed here.
    /// </summary>
    public void StopShoot()
    {
        if (minigun != null)
        {
            Destroy(minigun.gameObject);
        }
        minigun = null;

        if (this != null)
        {
            StopAllCoroutines();
        }
        else
        {
            Debug.LogError("VehicleAnimation.StopShoot() - null");
        }

        if (weapon != null && weapon.muzzleFlash != null && weapon.muzzleFlash.isPlaying)
        {

            Debug.Log(name + "Stop Shoot");
            weapon.muzzleFlash.Stop();
        }
    }

    /// <summary>
    /// Casts up to 100 units forward from half a unit above the weapon root, against the Vehicle
    /// and Road layers. It picks the car-hit or ground-hit particle by the hit object's layer and
    /// destroys the clone after 0.8 seconds; a miss spawns nothing.
    /// </summary>
    void MakeShotParticle()
    {
        Vector3 fwd = weapon.rotationRoot.transform.forward;
        int layerMask = LayerMask.GetMask("Vehicle", "Road");
        RaycastHit hit;
        var dd = Physics.Raycast(weapon.rotationRoot.transform.position + Vector3.up / 2, fwd, out hit, 100, layerMask);
        if (dd)
        {
            Vector3 pos = hit.point;
            ParticleSystem origin2 = null;
            if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Vehicle"))
            {
                origin2 = GuildManager.cutSceneManager.ps_CarShot;
            }
            else
            {
                origin2 = GuildManager.cutSceneManager.ps_GroundShot;
            }
            ParticleSystem ps = Instantiate(origin2);
            ps.transform.position = pos;
            ps.gameObject.SetActive(true);
            ps.Play();
            Destroy(ps.gameObject, 0.8f);
        }
    }

    public void Update()
    {
        // In play mode, posing is skipped while GameLogic is missing or its state is inprogress;
        // in the editor it always runs.
        if (Application.isPlaying)
        {
            if (GameLogic.Instance == null ||
                GameLogic.Instance.State == GameLogic.eState.inprogress)
            {
                return;
            }
        }

        if (follower != null)
        {
            follower.transform.position = transform.position;
            follower.transform.rotation = transform.rotation;
        }

        wheelRot.x = wheelsRotationX;
        foreach (Transform wheel in wheels)
        {
            bool isFrontWheel = false;
            // A linear scan per wheel, so the cost is wheels times front wheels each frame.
            for (int i = 0; i < frontWheels.Count; i++)
            {
                if (frontWheels[i] == wheel)
                {
                    isFrontWheel = true;
                    break;
                }
            }

            if (isFrontWheel)
            {
                // Front wheels combine the spin in x with steering in y; other wheels take only
                // the spin angle in x.
                Vector3 rot = wheelRot;
                rot.y = frontwheelsRotationY;
                wheel.transform.localEulerAngles = rot;
            }
            else
            {
                wheel.transform.localEulerAngles = wheelRot;
            }
        }

        // body comes from the model in Start, so Update needs Start to have run.
        body.localEulerAngles = bodyRotation;
        body.localPosition = bodyPosition;

        if (useEngineSmoke != lastUsedEngineSmoke)
        {
            SetEngineSmoke(useEngineSmoke);

            lastUsedEngineSmoke = useEngineSmoke;
        }

        if (useShiftFlame != lastUsedShiftFlame)
        {
            SetShiftFlame(useShiftFlame);

            lastUsedShiftFlame = useShiftFlame;
        }

        if (useWheelSmoke != lastUsedWheelSmoke)
        {
            SetWheelSmoke(useWheelSmoke);

            lastUsedWheelSmoke = useWheelSmoke;
        }

        foreach (Transform t in wheels)
        {
            Vector3 pos = t.transform.localPosition;
            pos.y = wheelHeightBack;
            t.transform.localPosition = pos;
        }

        // This loop runs after the wheels loop, so a transform in both lists ends up with
        // wheelHeightFront.
        foreach (Transform t in frontWheels)
        {
            Vector3 pos = t.transform.localPosition;
            pos.y = wheelHeightFront;
            t.transform.localPosition = pos;
        }

        // weaponRot is set only through SetWeaponRot and is applied to the weapon's rotation root
        // every frame.
        if (weapon != null)
        {
            weapon.rotationRoot.transform.localEulerAngles = weaponRot;
        }
    }

    private void OnDestroy()
    {
        if (follower != null)
        {
            // Destroy is not allowed outside play mode, so the editor path uses DestroyImmediate
            // to avoid leaving the follower object behind in the scene.
            if (Application.isPlaying)
            {
                Destroy(follower);
            }
            else
            {
                DestroyImmediate(follower);
            }
        }
    }
}
