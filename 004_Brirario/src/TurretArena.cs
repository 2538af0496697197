/*
 * Sets up a turret-mode level from a TurretModeData once GameLogic and its vehicle exist,
 * switching the vehicle from physics driving to spline following and setting up HUD, spotlight,
 * lighting, sky, fog, post effects and camera. SetTurretModeData must be called before Init runs,
 * because Init reads data throughout. StartGame may arrive before Init, in which case the request
 * is remembered and replayed after Init completes. OutOfArmor and Finished both pause the mover
 * and disable the turret weapon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Brirario.Game.ResourceManaging;

public class TurretArena : MonoBehaviour
{
    /// <summary>
    /// Latest arena created; Awake destroys the previous holder's game object when a new one wakes.
    /// </summary>
    public static TurretArena instance;

    private TurretModeData data = null;

    private CatmullRomMover mover;

    ParticleSystem ps = null;

    private bool _inited = false;

    /// <summary>
    /// Set when StartGame is called before Init; the waiting coroutine calls StartGame again after
    /// Init.
    /// </summary>
    private bool _needToStart = false;

    public void SetTurretModeData(TurretModeData turretModeData)
    {
        data = turretModeData;
    }

    public TurretModeData GetTurretModeData()
    {
        return data;
    }

    void Awake()
    {
        if(instance != null)
		{
            Destroy(instance.gameObject);
		}
        instance = this;
    }

    void Start()
    {
        StartCoroutine(IE_WaitForGameLogic());
    }

    public void StartGame()
    {
        // mover only exists after Init, so an earlier start request is deferred rather than
        // dereferencing null.
        if (_inited)
        {
            mover.StartMoving();
            _needToStart = false;
        }
        else
        {
            _needToStart = true;
        }
    }

    IEnumerator IE_WaitForGameLogic()
    {
        // Polls once per frame, because Init dereferences both GameLogic.Instance and its vehicle.
        while (GameLogic.Instance == null || GameLogic.Instance.vehicle == null)
        {
            yield return null;
        }

        Init();
        if (_needToStart)
        {
            StartGame();
        }
    }

    public void Init()
    {
        DWeapon equippedWeapon = User.Me.Weapon;
        // A missing weapon, missing data or non-turret weapon switches the selection to 2011, and
        // the weapon is then read again.
        if (equippedWeapon == null || equippedWeapon.Data == null || !equippedWeapon.Data.IsTurret())
        {
            User.Me.SelectedWeapon = 2011;
            equippedWeapon = User.Me.Weapon;
        }
        // 1. init vehicle
        GameLogic.Instance.vehicle.InitTurretMode(equippedWeapon);
        GameLogic.Instance.vehicle.maxFuel = data.fuel;
        GameLogic.Instance.vehicle._actualFuel = data.fuel;
        GameLogic.Instance.vehicle.maxArmor = 1.0f;
        GameLogic.Instance.vehicle._actualArmor = 1.0f;

        // Each Init call adds a new CatmullRomMover to the vehicle and keeps only the latest in
        // mover.
        mover = GameLogic.Instance.vehicle.gameObject.AddComponent<CatmullRomMover>();
        mover.spline = GameLogic.Instance.roadObjectGenerator.GetSpline();
        mover.speed = data.splineMoverSpeed;
        mover.maxStep = data.splineMoverMaxStep;
        mover.threshold = data.splineMoverThreshold;
        mover.maxIterations = data.splineMoverMaxIterations;

        // With the vehicle scripts disabled and the Rigidbody kinematic, physics no longer moves
        // the vehicle, leaving the mover to position it.
        GameLogic.Instance.vehicle.vehiclePhysics.enabled = false;
        GameLogic.Instance.vehicle.enabled = false;
        GameLogic.Instance.vehicle.GetComponent<Rigidbody>().isKinematic = true;
        
        // 2. manage UIs
        GameLogic.Instance.hud.SetBeastModeVisible(false);
        GameLogic.Instance.hud.SetWeaponVisible(false);
        GameLogic.Instance.hud.SetTurretVisible(true);
        GameLogic.Instance.hud.SetControlsVisible(false);
        GameLogic.Instance.hud.go_armor.SetActive(false);

        // 3. init weapon
        Weapon weapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
        // The cast throws InvalidCastException if the equipped weapon is not a WeaponTurretArena.
        WeaponTurretArena wta = (WeaponTurretArena)weapon;
        if (data.useSpotlight)
        {
            wta.spotlight.range = data.spotlightRange;
            wta.spotlight.spotAngle = data.spotlightAngle;
            wta.spotlight.color = data.spotlightColor;
            wta.spotlight.intensity = data.spotlightIntensity;
            wta.spotlight.transform.localEulerAngles = data.spotlightRotation;
            wta.spotlightFireIntensity = data.spotlightFireIntensity;
        }
        else
        {
            // Only the spotlight component is disabled; the weapon itself stays active.
            wta.spotlight.enabled = false;
        }

        // 4. init level
        if(data.useDirectionalLight)
        {
            CameraLogic.Instance.sceneLight.color = data.directionalLightColor;
            CameraLogic.Instance.sceneLight.intensity = data.directionalLightIntensity;
            CameraLogic.Instance.sceneLight.transform.eulerAngles = data.directionalLightRotation;

            if (data.useDirectionalLightShadow)
            {
                CameraLogic.Instance.sceneLight.shadows = LightShadows.Hard;
                CameraLogic.Instance.sceneLight.shadowStrength = data.directionalLightShadowSrtength;
            }
            else
            {
                CameraLogic.Instance.sceneLight.shadows = LightShadows.None;
            }
        }
        else
        {
            CameraLogic.Instance.sceneLight.enabled = false;
        }
        // Ambient light and fog below are applied whatever the light and skybox flags are.
        RenderSettings.ambientIntensity = data.ambientLightIntensity;
        RenderSettings.ambientLight = data.ambientLightColor;

        // background
        if (data.useSkybox)
        {
            RenderSettings.skybox = AssetBundleManager.LoadResource<Material>(data.skyboxMaterial, "world", false); 
        }
        else
        {
            // Without a skybox, the camera clears to the fog colour, so the background matches the
            // fog.
            CameraLogic.Instance.mainCamera.backgroundColor = data.fogColor;
            CameraLogic.Instance.mainCamera.clearFlags = CameraClearFlags.SolidColor;
        }
        RenderSettings.fogColor = data.fogColor;
        RenderSettings.fogStartDistance = data.fogStart;
        RenderSettings.fogEndDistance = data.fogEnd;

        // set post effect
        if(ZZPostEffect.instance.enabled)
        {
            // LUTs are loaded only while the post effect is enabled; otherwise the existing
            // GameLogic LUTs are left untouched.
            GameLogic.Instance.ingameMainLUT = null;
            GameLogic.Instance.explosionLUT = null;

            GameLogic.Instance.ingameMainLUT = AssetBundleManager.LoadResource<Texture2D>(data.chromaticaMainLUT, "world", false);
            GameLogic.Instance.explosionLUT = AssetBundleManager.LoadResource<Texture2D>(data.chromaticaExplosionLUT, "world", false);
            ZZPostEffect.instance.ChangeLUTTexture(GameLogic.Instance.ingameMainLUT, 1.0f, 0f);
            ZZPostEffect.instance.Bloom_Threshold = data.bloomThreshold;
            ZZPostEffect.instance.Bloom_Intensity = data.bloomIntensity;
        }

        CameraLogic.Instance.mainCamera.fieldOfView = data.cameraFOV;

        // The dust effect is created only once per arena even if Init runs again; OnDestroy
        // removes it.
        if(ps == null)
        {
            ps = Instantiate(Resources.Load<ParticleSystem>("VFX_Turret_Desert_Dust"));
        }

        _inited = true;
    }

    public void OutOfArmor()
    {
        // Pauses rather than stops the mover, and disables the weapon component so it no longer
        // updates.
        mover.PauseMoving();
        Weapon weapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
        WeaponTurretArena wta = (WeaponTurretArena)weapon;
        wta.enabled = false;
    }

    public void Finished()
    {
        mover.PauseMoving();
        Weapon weapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
        WeaponTurretArena wta = (WeaponTurretArena)weapon;
        wta.enabled = false;
    }

    /// <summary>
    /// Only valid after Init, since mover is created there.
    /// </summary>
    public void SetSpeed(float newSpeed)
    {
        mover.speed = newSpeed;
    }

    public float GetSpeed()
    {
        return mover.speed;
    }

    void OnDestroy()
    {
        if(ps != null)
        {
            Destroy(ps.gameObject);
        }
    }
}
