/*
 * Holds the tuning of one turret level as a serializable record that TurretArena applies. Every
 * field has a default, so a level that sets nothing still gets 100 fuel, a directional light
 * without shadows, no spotlight, no skybox, grey fog from 50 to 300 and a 60 degree camera.
 */
using System;
using UnityEngine;

/// <summary>
/// Tuning of a turret level (fuel, how the car follows the spline, lights, fog, skybox, post
/// effects, camera), applied by TurretArena.
/// </summary>
[Serializable]
public class TurretModeData
{
    public float fuel = 100f;
    /// <summary>
    /// The distance from the car at which a target marker over a marked road object is shown.
    /// </summary>
    public float targetMarkerActivationDistance = 80f;

    public float splineMoverSpeed = 0.5f;
    public float splineMoverMaxStep = 0.5f;
    public float splineMoverThreshold = 0.5f;
    /// <summary>
    /// An iteration count, though it is held as a float.
    /// </summary>
    public float splineMoverMaxIterations = 100f;

    public bool useSpotlight = false;
    public float spotlightRange = 100f;
    public float spotlightAngle = 45f;
    public Color spotlightColor = Color.white;
    public float spotlightIntensity = 1f;
    public Vector3 spotlightRotation = Vector3.zero;
    public float spotlightFireIntensity = 2f;

    public bool useDirectionalLight = true;
    public Color directionalLightColor = Color.white;
    public float directionalLightIntensity = 1f;
    public Vector3 directionalLightRotation = new Vector3(50f, -30f, 0f);
    public bool useDirectionalLightShadow = false;
    public float directionalLightShadowSrtength = 1f;

    public float ambientLightIntensity = 1f;
    public Color ambientLightColor = Color.gray;

    public bool useSkybox = false;
    public string skyboxMaterial = string.Empty;

    public Color fogColor = Color.gray;
    public float fogStart = 50f;
    public float fogEnd = 300f;

    public string chromaticaMainLUT = string.Empty;
    public string chromaticaExplosionLUT = string.Empty;

    public float bloomThreshold = 0.25f;
    public float bloomIntensity = 0.75f;

    public float cameraFOV = 60f;
}
