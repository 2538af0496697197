/*
 * Keeps a static registry of live quality-aware components and pushes one quality tier to all of
 * them at once. Each instance registers in Awake, applies the stored user tier in Start and
 * unregisters in OnDestroy, so Set reaches the components that are currently alive. Set also
 * switches Unity's global quality level and re-initialises one side-mounted part. Get and
 * GetAutomaticQuality map Unity levels or device scores back to a tier.
 */
using System.Collections.Generic;
using UnityEngine;

public class QualitySetting : MonoBehaviour
{
    //-----------------------------------------------------------
    protected static List<QualitySetting> objects = new List<QualitySetting>();

    private void Awake()
    {
        objects.Add(this);
    }

    void Start()
    {
        SetQuality(User.Quality);
    }

    private void OnDestroy()
    {
        if (objects.Contains(this))
        {
            objects.Remove(this);
        }
    }

    public virtual void SetQuality(eQuality quality) { }

    public static void Set(eQuality quality)
    {
        Logger.Log("SetQuality:" + quality);
        foreach (QualitySetting Q in objects)
        {
            Q.SetQuality(quality);
        }

        // Tiers map to Unity quality levels 4 down to 0, and passing true applies the costly
        // changes such as anti-aliasing straight away.
        switch (quality)
        {
            case eQuality.max: QualitySettings.SetQualityLevel(4, true); break;
            case eQuality.ultra:
                QualitySettings.SetQualityLevel(3, true);
                // On low-memory devices ultra then halves texture resolution (masterTextureLimit
                // 1), after the level switch that would reset it.
                if (Benchmark.IsLowMemory())
                {
                    QualitySettings.masterTextureLimit = 1;
                }
                break;
            case eQuality.high: QualitySettings.SetQualityLevel(2, true); break;
            case eQuality.medium: QualitySettings.SetQualityLevel(1, true); break;
            case eQuality.low: QualitySettings.SetQualityLevel(0, true); break;
        }

        Part[] parts = FindObjectsOfType<Part>();
        Vehicle vehicle = FindObjectOfType<Vehicle>();
        if (parts != null && parts.Length > 0 && vehicle != null)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                if (parts[i].resourceData.PartPlacement == ePartPlacement.Side)
                {
                    parts[i].Init(vehicle, parts[i].resourceData, 0, false);
                    // The loop stops at the first side part it finds, so only one part is
                    // re-initialised.
                    break;
                }
            }
        }
    }

    public static eQuality Get()
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case 0: return eQuality.low;
            case 1: return eQuality.medium;
            case 2: return eQuality.high;
            case 3: return eQuality.ultra;
            case 4: return eQuality.max;
            // An unknown level falls back to high, because no device list is passed.
            default: return GetAutomaticQuality(null);
        }
    }

    public static eQuality GetAutomaticQuality(Devices devices = null)
    {
        if (devices == null)
            return eQuality.high;

        Device device = devices.FindDeviceByName(SystemInfo.deviceModel);
        if (device == null)
            return eQuality.high;

        // The thresholds are strict: a score of 150 or 120 gives high, and 70 gives low. This
        // method never returns max.
        if (device.avgPoint > 150)
            return eQuality.ultra;
        else if (device.avgPoint > 100)
            return eQuality.high;
        else if (device.avgPoint > 70)
            return eQuality.medium;

        return eQuality.low;
    }

}
