using UnityEngine;

/// <summary>
/// Drives the player's car without a physics engine: it accelerates towards the vehicle's top
/// speed (acceleration per second from its parameters), is steered by ControlManager.Steer
/// within the road's width, and moves its transform by velocity each frame while the run is in
/// progress; when the run has ended it brakes to a stop. Hits slow it down, explosions nearby too.
/// Beast mode fills from 0 to 100 with kills and pickups; once full (or forced) it lasts the base
/// beast time plus the vehicle's rage bonus, during which the car cannot lose life.
/// </summary>
public class VehiclePhysics : MonoBehaviour
{
    public const float BEAST_MODE_DURATION = 5f; // chosen: seconds
    public const float REVIVE_PROTECTION = 3f; // chosen: seconds
    public const float DEFAULT_SPEED = 30f; // chosen: a car's default speed
    public const float DEFAULT_ACCELERATION = 10f; // chosen: default acceleration
    public const float DEFAULT_TURN_SPEED = 10f; // chosen: default turn speed
    public const float DEFAULT_TURN_ANGLE = 30f; // chosen: default turn angle
    public const float BRAKE = 20f; // chosen: braking

    private Vehicle vehicle;
    private bool isGarage;

    [HideInInspector]
    public float currentSpeed;
    [HideInInspector]
    public Vector3 velocity;
    [HideInInspector]
    public float frontWheelSteerAngle;
    [HideInInspector]
    public bool needDriveTrough = false;
    [HideInInspector]
    public bool isGrounded = true;

    public bool IsBeastModeEnabled = true;
    public float BeastModeProgress { get; private set; }
    public bool IsInBeastMode { get; private set; }

    private float maxSpeed = DEFAULT_SPEED;
    private float acceleration = DEFAULT_ACCELERATION;
    private float turnSpeed = DEFAULT_TURN_SPEED;
    private float maxTurnAngle = DEFAULT_TURN_ANGLE;
    private float rageFillBonus;
    private float beastModeEnd;
    private float protectedUntil;
    private float lastPullTime = -10f;
    private bool beastModeTutorial;
    private float roadLeft = -9f;
    private float roadRight = 9f;

    public bool IsGrounded { get { return isGrounded; } }

    /// <summary>
    /// Speed in km/h (currentSpeed is in units per second).
    /// </summary>
    public float Speed { get { return currentSpeed * 3.6f; } }

    public bool isOutOfFuel
    {
        get { return vehicle != null && GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.FuelEnabled && vehicle._actualFuel <= 0; }
    }

    public bool isOutOfArmor
    {
        get { return vehicle != null && vehicle._actualArmor <= 0; }
    }

    public void Init(Vehicle vehicle, bool isGarage)
    {
        this.vehicle = vehicle;
        this.isGarage = isGarage;

        currentSpeed = 0;
        velocity = Vector3.zero;
        BeastModeProgress = 0;
        IsInBeastMode = false;
        protectedUntil = 0;

        if (isGarage)
            return;

        VehicleParameters vp = vehicle.Parameters;
        if (vp != null)
        {
            if (vp.getSpeed() > 0) maxSpeed = vp.getSpeed();
            if (vp.getAcceleration() > 0) acceleration = vp.getAcceleration();
            if (vp.getHandling() > 0) turnSpeed = vp.getHandling();
            rageFillBonus = vp.GetRageFillBonus();
        }

        IsBeastModeEnabled = GameLogic.Instance == null || GameLogic.Instance.gameMode == null || GameLogic.Instance.gameMode.IsBeastModeEnabled;
    }

    void Update()
    {
        if (isGarage || vehicle == null || GameLogic.Instance == null)
            return;

        float dt = Time.deltaTime;
        bool driving = GameLogic.Instance.State == GameLogic.eState.inprogress && !isOutOfFuel && !isOutOfArmor;

        if (driving)
        {
            float target = IsInBeastMode ? maxSpeed * 1.3f : maxSpeed;
            currentSpeed = Mathf.MoveTowards(currentSpeed, target, acceleration * dt);

            float steer = GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.IsInverseControl ? -ControlManager.Steer : ControlManager.Steer;
            frontWheelSteerAngle = steer * maxTurnAngle;
            Vector3 pos = transform.position;
            pos.x = Mathf.Clamp(pos.x + steer * turnSpeed * dt, roadLeft, roadRight);
            transform.position = pos;
        }
        else if (GameLogic.Instance.State != GameLogic.eState.paused)
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0, BRAKE * dt);
            frontWheelSteerAngle = 0;
        }

        velocity = Vector3.forward * currentSpeed;
        if (GameLogic.Instance.State != GameLogic.eState.paused)
        {
            transform.position += velocity * dt;
        }

        if (IsInBeastMode && Time.time >= beastModeEnd)
        {
            IsInBeastMode = false;
            BeastModeProgress = 0;
            if (GameLogic.Instance.hud != null)
                GameLogic.Instance.hud.SetBeastModeProgress(0f, false, true);
        }
    }

    public bool CanLoseLife()
    {
        return !IsInBeastMode && Time.time >= protectedUntil;
    }

    /// <summary>
    /// A hit takes the given part of the speed away, less the vehicle's hit resistance.
    /// </summary>
    public void Slowdown(RoadObject.eRoadObjectType type, float amount)
    {
        float resist = 0;
        if (vehicle != null && vehicle.Parameters != null)
            resist = Mathf.Clamp01(vehicle.Parameters.GetHitResist() / 100f);
        currentSpeed *= 1f - Mathf.Clamp01(amount * (1f - resist));
    }

    /// <summary>
    /// Adds beast-mode progress (raised by the vehicle's rage-fill bonus, in percent); start also
    /// starts beast mode at once.
    /// </summary>
    public void AddBeastModeProgress(float amount, Vector3 position, bool start = false)
    {
        if (!IsBeastModeEnabled || IsInBeastMode)
            return;

        BeastModeProgress = Mathf.Clamp(BeastModeProgress + amount * (1f + rageFillBonus / 100f), 0, 100);

        if (GameLogic.Instance != null && GameLogic.Instance.hud != null)
        {
            GameLogic.Instance.hud.SetBeastModeProgress(BeastModeProgress, false, BeastModeProgress >= 100);
            GameLogic.Instance.hud.PlayBeastModeAddEffect(BeastModeProgress, position);
        }

        if (start)
        {
            BeastModeProgress = 100;
            StartBeastMode(true);
        }
    }

    /// <summary>
    /// Starts beast mode when the meter is full, or always when forced.
    /// </summary>
    public void StartBeastMode(bool force = false)
    {
        if (IsInBeastMode || (!force && BeastModeProgress < 100))
            return;

        IsInBeastMode = true;
        BeastModeProgress = 100;
        beastModeEnd = Time.time + BEAST_MODE_DURATION + (vehicle != null ? vehicle._extraBeastModeTime : 0);

        MissionSystem.OnEvent(Mission.eType.BeastModeXTimes, 1);
        if (GameLogic.Instance != null && GameLogic.Instance.hud != null)
            GameLogic.Instance.hud.SetBeastModeProgress(100f, true, true);
    }

    public void SetBestmodeTutorial(bool enable)
    {
        beastModeTutorial = enable;
    }

    public void OnExplosion(Vector3 position, float radius, float force)
    {
        if (IsInBeastMode)
            return;

        // Without a radius only the car's own explosions count, which always shake it.
        if (radius <= 0 || Vector3.Distance(position, transform.position) <= radius)
        {
            currentSpeed *= 0.8f;
            if (vehicle != null && vehicle.vehicleSound != null)
                vehicle.vehicleSound.CarHit(force > 0 ? force : 1f);
        }
    }

    public Vector3 GetPredictedPosition(float time)
    {
        return transform.position + velocity * time;
    }

    public float GetLastPullTime()
    {
        return lastPullTime;
    }

    public void SetPullTime()
    {
        lastPullTime = Time.time;
    }

    /// <summary>
    /// A jumper on the car pulls it sideways towards its side.
    /// </summary>
    public void OnZombiePull(RoadObject zombie)
    {
        if (zombie == null)
            return;

        Vector3 pos = transform.position;
        pos.x = Mathf.Clamp(pos.x + Mathf.Sign(zombie.transform.position.x - pos.x) * 1f, roadLeft, roadRight);
        transform.position = pos;
    }

    public void JumperShake(float amount)
    {
        currentSpeed *= 1f - Mathf.Clamp01(amount * 0.1f);
    }

    public void MuteSoundEffects()
    {
        if (vehicle != null && vehicle.vehicleSound != null)
        {
            vehicle.vehicleSound.StopEngine();
            vehicle.vehicleSound.Skidding(false);
        }
    }

    public void SetCurrentRoadWidth(float left, float right)
    {
        roadLeft = left;
        roadRight = right;
    }

    public void Revive()
    {
        protectedUntil = Time.time + REVIVE_PROTECTION;
        enabled = true;
    }
}
