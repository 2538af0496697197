/*
 * Each frame, after the Update calls, places the main camera at the player vehicle's position plus
 * its cameraOffset, pitched by its cameraAngle, and adds a random jitter while the shake amount
 * decays. Shake and OnExplosion can only raise that amount, never lower it. Turret mode leaves the
 * camera alone.
 */
using UnityEngine;

/// <summary>
/// The in-race camera rig: follows the player's vehicle with the vehicle's camera offset and
/// angle, and shakes on explosions (stronger the closer they are) and crusher landings.
/// </summary>
public class CameraLogic : MonoBehaviour
{
    public enum eShakeType
    {
        Explosion,
        CrusherLanded,
    }

    private static CameraLogic instance;
    public static CameraLogic Instance
    {
        get
        {
            if (instance == null)
            {
                // Adding the component runs Awake, which sets instance and adds a Light when
                // sceneLight is unset.
                instance = new GameObject("CameraLogic").AddComponent<CameraLogic>();
            }
            return instance;
        }
    }

    public Camera mainCamera;
    public Light sceneLight;

    public float explosionShake = 0.6f;
    public float crusherShake = 0.4f;
    public float explosionShakeDistance = 60f;
    public float shakeDamping = 2f;

    private float shake;

    void Awake()
    {
        instance = this;
        if (mainCamera == null)
            mainCamera = Camera.main;
        if (sceneLight == null)
            sceneLight = gameObject.AddComponent<Light>();
    }

    void LateUpdate()
    {
        // Camera.main is looked up again every frame until one is found, so a camera created after
        // Awake is still picked up.
        if (mainCamera == null)
            mainCamera = Camera.main;
        if (mainCamera == null || GameLogic.Instance == null || GameLogic.Instance.vehicle == null)
            return;
        if (GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
            return;

        Vehicle v = GameLogic.Instance.vehicle;
        Vector3 pos = v.transform.position + v.cameraOffset;
        if (shake > 0)
        {
            pos += Random.insideUnitSphere * shake;
            // The shake falls linearly. With shakeDamping 2, a full explosion shake of 0.6 lasts
            // 0.3 s.
            shake = Mathf.Max(0, shake - shakeDamping * Time.deltaTime);
        }
        mainCamera.transform.position = pos;
        mainCamera.transform.rotation = Quaternion.Euler(v.cameraAngle, 0, 0);
    }

    public void Shake(eShakeType type)
    {
        switch (type)
        {
            case eShakeType.Explosion:
                // Max keeps a stronger shake that is already running instead of replacing it with
                // a weaker one.
                shake = Mathf.Max(shake, explosionShake);
                break;
            case eShakeType.CrusherLanded:
                shake = Mathf.Max(shake, crusherShake);
                break;
        }
    }

    /// <summary>
    /// The shake fades out linearly with the distance from the camera; at explosionShakeDistance
    /// or farther there is none.
    /// </summary>
    public void OnExplosion(Vector3 position)
    {
        if (mainCamera == null)
            return;

        float d = Vector3.Distance(position, mainCamera.transform.position);
        // With the default 60, an explosion 30 units away gives 0.6 × 0.5 = 0.3.
        float s = explosionShake * Mathf.Clamp01(1f - d / explosionShakeDistance);
        shake = Mathf.Max(shake, s);
    }

    public void OnCrusherLanded()
    {
        Shake(eShakeType.CrusherLanded);
    }
}
