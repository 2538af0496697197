/*
 * Orbit camera for the garage. This object's rotation acts as a pivot about the origin, and the
 * child camera sits along its local z axis, so the negated z offset is the viewing distance. In
 * free mode the player drags to orbit with inertia, and an idle sway returns the view to a default
 * yaw. Otherwise SetFreeCam starts an eased move to a preset pivot and camera rotation, which
 * FixPosUpdate plays out. Init must run first to read the screen height, take the vehicle's
 * distance and apply the default view.
 */
using UnityEngine;

public class GarageCamera : MonoBehaviour
{
    public static GarageCamera instance;

    public Camera cam;
    private float targetPos;
    private Quaternion sourceRot;
    private Quaternion targetRot;
    private Quaternion sourceRot2;
    private Quaternion targetRot2;
    private PinchZoom pZoom;
    private bool isDown;
    private Vector3 dragStart;
    private float dragVelX;
    private float dragVelY;
    private float lastYrotate;
    private float rotPercent;
    private float rotateTime;

    /// <summary>
    /// Pitch 5°, yaw 317°. Init uses it as the starting pivot angle, and the idle sway uses its
    /// pitch and roll.
    /// </summary>
    private Vector3 DEFAULT_ANGLES = new Vector3(5, 317, 0);
    public bool isGarage = true;
    private bool isFreeCam = true;
    public bool Rotate = true;

    private Vector3 rotationCenter = V3.zero;
    private float current_CamDistance = 8f;
    public float target_CamDistance = 8f;
    private float fixRotateSpeed = 10f;

    /// <summary>
    /// The x, y and z of vector are the pivot Euler angles and w is the target camera z;
    /// childCamRot is the camera's local rotation. Asking for free mode while already free does
    /// nothing. Leaving free mode stores the current yaw, and a later switch back uses that yaw
    /// instead of vector.y. A zero vector keeps the old targets but still restarts the transition.
    /// </summary>
    public void SetFreeCam(bool free, Vector4 vector, Vector3 childCamRot, bool instant)
    {
        if (isFreeCam && free)
            return;

        if (isFreeCam && !free)
            lastYrotate = base.transform.localEulerAngles.y;

        isFreeCam = free;

        if (vector != V4.zero)
        {
            targetPos = vector.w;
            sourceRot = base.transform.rotation;
            sourceRot2 = cam.transform.localRotation;
            targetRot = Quaternion.Euler(vector.x, (free ? lastYrotate : vector.y), vector.z);
            targetRot2 = Quaternion.Euler(childCamRot.x, childCamRot.y, childCamRot.z);
            rotPercent = 0f;
        }

        stopRot = false;

        if (instant)
        {
            base.transform.rotation = targetRot;
            cam.transform.localRotation = targetRot2;
            // Snaps both rotations. With rotPercent at 1, FixPosUpdate's next tick passes its 0.99
            // check and ends the transition.
            rotPercent = 1f;
        }
    }

    private void Awake() { instance = this; }

    public void Pause()
    {
        base.enabled = false;
        Animation animation = base.GetComponent<Animation>();
        animation.Stop();
    }

    public void Resume()
    {
        base.enabled = true;
        Animation animation = base.GetComponent<Animation>();
        animation.Play();
    }

    private Vector3 currentRot = Vector3.zero;

    private void Update()
    {
        if (isFreeCam)
            RotateUpdate();

        FixPosUpdate();
        RotateInputUpdate();

        // Each frame closes a 3·deltaTime fraction of the gap to the target distance.
        current_CamDistance = Mathf.Lerp(current_CamDistance, target_CamDistance, Time.deltaTime * 3f);

        // In the garage the distance overrides SetFreeCam's preset w, and free mode caps the
        // distance at 10. The preset applies only when neither flag is set.
        if (isGarage)
            targetPos = -current_CamDistance;
        if (isFreeCam)
            targetPos = -Mathf.Min(current_CamDistance, 10);

        float targetY = isFreeCam ? 0.5f : 0;
        float newY = cam.transform.localPosition.y + ((targetY - cam.transform.localPosition.y) * Time.deltaTime);

        // Moves camera z toward targetPos by 10·deltaTime of the gap each frame. Camera height
        // moves toward 0.5 in free mode or 0 otherwise, and x stays at 0.
        cam.transform.localPosition = new Vector3(0, newY, cam.transform.localPosition.z + ((targetPos - cam.transform.localPosition.z) * Time.deltaTime) * fixRotateSpeed);
    }

    private bool stopRot = true;

    public void Init()
    {
        base.transform.eulerAngles = DEFAULT_ANGLES;
        cam.transform.localEulerAngles = V3.zero;

        cam.transform.localPosition = new Vector3(10f, 0.5f, -9f);
        _screenHeight = Screen.height;

        pZoom = base.gameObject.GetComponent<PinchZoom>();

        Vehicle vehicle = CGame.Instance.GetVehicle();
        if (vehicle != null)
        {
            target_CamDistance = vehicle.cameraDistanceInGarage;
        }

        SetDefaultCamPos(true);
    }

    public void SetDefaultCamPos(bool instant)
    {
        Set(false, instant);
    }

    public void Set(bool isFreeView, bool instant)
    {
        if (isFreeView)
        {
            SetFreeCam(
                true,
                new Vector4(5, 317, 0, -11),
                new Vector3(0, 0, 0),
                instant
            );
        }
        else
        {
            // The fixed view scales with CGame's width aspect factor: the distance by its inverse
            // and the camera yaw directly.
            SetFreeCam(
                false,
                new Vector4(13, -25, 0, -11.5f * (1f / CGame.GetWidthAspectScale_WildScreen())),
                new Vector3(-0.75f, 12f * CGame.GetWidthAspectScale_WildScreen(), -2),
                instant
            );
        }
    }

    private void FixPosUpdate()
    {
        if (stopRot)
            return;

        // rotPercent grows 1.3 per second, so a transition takes about 0.76 s. Easing with
        // sin(rotPercent·π/2) slows the end; rotPercent 0.5 is about 0.71 of the way. Past 0.99
        // both rotations snap to their targets and the transition stops.
        rotPercent += Time.deltaTime * 1.3f;
        base.transform.rotation = Quaternion.Slerp(sourceRot, targetRot, Mathf.Sin((rotPercent * Mathf.PI) * 0.5f));
        cam.transform.localRotation = Quaternion.Slerp(sourceRot2, targetRot2, Mathf.Sin((rotPercent * Mathf.PI) * 0.5f));

        if (rotPercent <= 0.99f)
            return;
 
        stopRot = true;
        base.transform.rotation = targetRot;
        cam.transform.localRotation = targetRot2;
    }

    float _screenHeight = 768f;
    float _screenHeightMinus = 100f;

    private bool IsValidInputPosition()
    {
        // A press counts only if it is more than 100 px from both the bottom and the top of the
        // screen height read in Init, or of 768 before Init runs.
        return _screenHeightMinus < Input.mousePosition.y && _screenHeight - _screenHeightMinus > Input.mousePosition.y;
    }

    private void RotateInputUpdate()
    {
        if (!isFreeCam)
            return;

        if (Input.GetMouseButtonDown(0) && IsValidInputPosition())
        {
            if (Input.mousePosition.x < Screen.width)
            {
                isDown = true;
                dragStart = Input.mousePosition;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // On release the roll is zeroed, dropping any roll the orbiting built up.
            Vector3 angles = base.transform.localRotation.eulerAngles;
            angles.z = 0f;
            base.transform.localRotation = Quaternion.Euler(angles);

            isDown = false;
        }

        if (!Rotate)
            return;

        if (isDown)
        {
            // The drag is the per-frame mouse delta as a fraction of the screen. Moving 1% of the
            // width in one frame gives 40°/s of yaw, capped at ±200. Pitch uses 2500 per screen
            // height, capped at ±150. Resetting dragStart makes each frame measure only its own
            // movement.
            Vector3 dragValue = (dragStart - Input.mousePosition);
            dragValue.x /= Screen.width;
            dragValue.y /= Screen.height;

            dragVelX = Mathf.Clamp(dragValue.x * 4000f, -200, 200);
            dragVelY = Mathf.Clamp(dragValue.y * 2500f, -150, 150);

            dragStart = Input.mousePosition;

            base.transform.RotateAround(rotationCenter, V3.down, Time.deltaTime * dragVelX);

            // Pitch is applied only if localEulerAngles.x would stay strictly between 5° and 40°;
            // otherwise this frame's pitch is dropped.
            if ((base.transform.localEulerAngles.x + (Time.deltaTime * dragVelY)) > 5f)
                if ((base.transform.localEulerAngles.x + (Time.deltaTime * dragVelY)) < 40f)
                    base.transform.RotateAround(rotationCenter, base.transform.rotation * V3.right, Time.deltaTime * dragVelY);
        }
        else
        {
            // After release, both velocities shrink by a factor of 1 − 5·deltaTime per frame
            // toward 0 without changing sign, and the orbit keeps moving. This branch runs only
            // while the horizontal velocity is nonzero.
            if (dragVelX != 0)
            {
                if (dragVelX > 0f)
                    dragVelX = Mathf.Max(dragVelX * (1 - (Time.deltaTime * 5f)), 0f);
                else
                    dragVelX = Mathf.Min(dragVelX * (1 - (Time.deltaTime * 5f)), 0f);


                if (dragVelY > 0f)
                    dragVelY = Mathf.Max(dragVelY * (1 - (Time.deltaTime * 5f)), 0f);
                else
                    dragVelY = Mathf.Min(dragVelY * (1 - (Time.deltaTime * 5f)), 0f);

                base.transform.RotateAround(rotationCenter, V3.down, Time.deltaTime * dragVelX);

                if ((base.transform.localEulerAngles.x + (Time.deltaTime * dragVelY)) > 5f)
                    if ((base.transform.localEulerAngles.x + (Time.deltaTime * dragVelY)) < 40f)
                        base.transform.RotateAround(rotationCenter, base.transform.rotation * V3.right, Time.deltaTime * dragVelY);
            }
        }
    }

    /// <summary>
    /// Idle sway. While not dragging, rotateTime climbs, and a press sets it to -2. Sway therefore
    /// resumes 2 s after release and fades in over the next 3 s. The target yaw swings 305 ± 30°
    /// with a period of about 63 s.
    /// </summary>
    private void RotateUpdate()
    {
        if (!isDown)
        {
            rotateTime += Time.deltaTime;
            if (rotateTime > 0)
                base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(DEFAULT_ANGLES.x, 305f + 30f * Mathf.Sin(Time.time * 0.1f), DEFAULT_ANGLES.z), Time.deltaTime * 0.15f * Mathf.Clamp01(rotateTime / 3));
        }
        else
            rotateTime = -2;
    }
}
