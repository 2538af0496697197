/*
 * Lends health bars: each bar is reparented onto the damaged object while in use, and Put moves it
 * back under the pool. If no pool exists in the scene, Instance creates one on first use. Bars are
 * cloned from the "HealthBar" resource as they are needed.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of health bars, in the manner of FloatingDamageIndicatorPool. Get puts a free bar over
/// the given transform at the given height; Put hands it back.
/// </summary>
public class HealthBarPool : MonoBehaviour
{
    private static HealthBarPool instance;
    public static HealthBarPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("HealthBarPool").AddComponent<HealthBarPool>();
            }
            return instance;
        }
    }

    HealthBar sample;
    List<HealthBar> bars = new List<HealthBar>();

    void Awake()
    {
        instance = this;
    }

    public void Fill(int count = 5)
    {
        if (sample == null)
        {
            sample = Resources.Load<HealthBar>("HealthBar");
        }

        for (int i = 0; i < count; i++)
        {
            // Without the resource, a bare HealthBar with no fill is made, so its SetHealth only
            // records Progress.
            HealthBar child = sample != null ? HealthBar.Instantiate(sample, transform) : new GameObject("HealthBar").AddComponent<HealthBar>();
            child.transform.parent = transform;
            bars.Add(child);
            child.gameObject.SetActive(false);
        }
    }

    public HealthBar Get(Transform parent, float height)
    {
        HealthBar bar = null;
        for (int i = 0; i < bars.Count; i++)
        {
            // activeSelf is used here, so a lent bar sitting under a hidden object still counts as
            // in use.
            if (!bars[i].gameObject.activeSelf)
            {
                bar = bars[i];
                break;
            }
        }

        if (bar == null)
        {
            Fill(1);
            bar = bars[bars.Count - 1];
        }

        bar.transform.parent = parent;
        // The height is in the parent's local space; for example, 2 puts the bar 2 local units
        // above the parent's origin.
        bar.transform.localPosition = Vector3.up * height;
        bar.gameObject.SetActive(true);
        return bar;
    }

    public void Put(HealthBar bar)
    {
        if (bar == null)
            return;

        bar.transform.parent = transform;
        bar.gameObject.SetActive(false);
    }
}
