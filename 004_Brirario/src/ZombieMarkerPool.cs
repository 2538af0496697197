/*
 * Keeps marker objects under this transform, inactive until used. Fill loads them from the
 * ZombieMarker resource, or builds a bare AlwaysLookAt with a Marker when that resource is
 * missing. Get returns the first free one and grows the pool by one when none is free; Put clears
 * the target, reparents and deactivates it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of zombie marker arrows (AlwaysLookAt with a Marker), in the manner of
/// FloatingDamageIndicatorPool.
/// </summary>
public class ZombieMarkerPool : MonoBehaviour
{
    public static ZombieMarkerPool instance;
    AlwaysLookAt sample;

    List<AlwaysLookAt> markers = new List<AlwaysLookAt>();

    void Awake()
    {
        instance = this;
    }

    public void Fill(int count = 5)
    {
        if (sample == null)
        {
            sample = Resources.Load<AlwaysLookAt>("ZombieMarker");
        }

        for (int i = 0; i < count; i++)
        {
            AlwaysLookAt child;
            if (sample != null)
            {
                child = AlwaysLookAt.Instantiate(sample, transform);
            }
            else
            {
                child = new GameObject("ZombieMarker").AddComponent<AlwaysLookAt>();
                child.gameObject.AddComponent<Marker>();
                child.transform.parent = transform;
            }
            markers.Add(child);
            child.gameObject.SetActive(false);
        }
    }

    public AlwaysLookAt Get()
    {
        for (int i = 0; i < markers.Count; i++)
        {
            // A marker is free only while inactive and still under the pool, so one reparented
            // elsewhere is never handed out twice.
            if (!markers[i].gameObject.activeSelf && markers[i].transform.parent == transform)
            {
                return markers[i];
            }
        }

        Fill(1);
        // Fill(1) appends, so the new marker is the last entry.
        return markers[markers.Count - 1];
    }

    public void Put(AlwaysLookAt marker)
    {
        if (marker == null)
            return;

        marker.target = null;
        marker.transform.parent = transform;
        marker.gameObject.SetActive(false);
    }
}
