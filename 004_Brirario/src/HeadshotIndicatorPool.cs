/*
 * Keeps inactive headshot indicators as children of the pool's object. Fill clones the
 * "HeadshotIndicator" resource, and Get hands out the first inactive one or clones one more. Each
 * indicator's own timer deactivates it, which returns it to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of headshot indicators, in the manner of FloatingDamageIndicatorPool: a free (inactive)
/// one is reused, otherwise the pool grows by one.
/// </summary>
public class HeadshotIndicatorPool : MonoBehaviour
{
    public static HeadshotIndicatorPool instance;
    HeadshotIndicator sample;

    List<HeadshotIndicator> indicators = new List<HeadshotIndicator>();

    void Awake()
    {
        instance = this;
    }

    public void Fill(int count = 5)
    {
        if (sample == null)
        {
            sample = Resources.Load<HeadshotIndicator>("HeadshotIndicator");
        }

        for (int i = 0; i < count; i++)
        {
            HeadshotIndicator child = HeadshotIndicator.Instantiate(sample, transform);
            indicators.Add(child);
            child.gameObject.SetActive(false);
        }
    }

    public HeadshotIndicator Get()
    {
        for (int i = 0; i < indicators.Count; i++)
        {
            // A clone that its own timer has deactivated counts as free, and it is moved back
            // under the pool before it is shown.
            if (!indicators[i].gameObject.activeInHierarchy)
            {
                indicators[i].transform.parent = transform;
                indicators[i].gameObject.SetActive(true);
                return indicators[i];
            }
        }

        // With no free one, Fill adds a single clone, which becomes the list's last entry.
        Fill(1);
        indicators[indicators.Count - 1].gameObject.SetActive(true);
        return indicators[indicators.Count - 1];
    }

    public void DestroySelf()
    {
        instance = null;
        Destroy(gameObject);
    }
}
