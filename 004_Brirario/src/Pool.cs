using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of prefab instances (road objects, particles), set up in the inspector: its prefabs
/// (one is picked at random for each new instance; prefab_lod holds the low-detail set used on
/// weak devices) and how many instances to create up front. Spawn hands out a free instance,
/// DeSpawn takes it back; unlike GameObjectPool it works on PoolObject components.
/// </summary>
[Serializable]
public class Pool
{
    public List<PoolObject> prefab = new List<PoolObject>();
    public List<PoolObject> prefab_lod = new List<PoolObject>();
    public int count = 5;
    public bool prewarm = true;

    [System.NonSerialized]
    public List<PoolObject> actived_objects = new List<PoolObject>();
    [System.NonSerialized]
    public List<PoolObject> deactived_objects = new List<PoolObject>();

    private Transform parent;

    private static readonly Vector3 HIDE_POS = new Vector3(-10000, -10000, -10000);

    /// <summary>
    /// Creates count instances under parent when prewarm is set; the low-detail prefabs take over
    /// on devices without high quality.
    /// </summary>
    public void Init(Transform parent)
    {
        this.parent = parent;

        if (actived_objects == null) actived_objects = new List<PoolObject>();
        if (deactived_objects == null) deactived_objects = new List<PoolObject>();

        if (prefab_lod != null && prefab_lod.Count > 0 && QualitySettings.GetQualityLevel() == 0)
        {
            prefab = prefab_lod;
        }

        if (prewarm)
        {
            for (int i = deactived_objects.Count + actived_objects.Count; i < count; i++)
            {
                CreateNewObject();
            }
        }
    }

    private PoolObject CreateNewObject()
    {
        if (prefab == null || prefab.Count == 0)
            return null;

        PoolObject sample = prefab[UnityEngine.Random.Range(0, prefab.Count)];
        if (sample == null)
            return null;

        PoolObject po = UnityEngine.Object.Instantiate(sample, parent);
        po.transform.position = HIDE_POS;
        po.PreWarm();
        po.gameObject.SetActive(false);
        deactived_objects.Add(po);
        return po;
    }

    /// <summary>
    /// Places a free instance at position/rotation; activate also calls its Activate. When none is
    /// free a new one is made, unless canGrow is off, and then null is returned.
    /// </summary>
    public PoolObject Spawn(Vector3 position, Quaternion rotation, bool activate, bool canGrow = true)
    {
        // Objects that deactivated themselves (particles after their duration) are free again.
        for (int i = actived_objects.Count - 1; i >= 0 && deactived_objects.Count == 0; i--)
        {
            if (actived_objects[i] == null || !actived_objects[i].isActive)
            {
                PoolObject free = actived_objects[i];
                actived_objects.RemoveAt(i);
                if (free != null)
                    deactived_objects.Add(free);
            }
        }

        if (deactived_objects.Count == 0)
        {
            if (!canGrow && actived_objects.Count + deactived_objects.Count >= count)
                return null;

            if (CreateNewObject() == null)
                return null;
        }

        PoolObject po = deactived_objects[0];
        deactived_objects.RemoveAt(0);
        actived_objects.Add(po);

        po.transform.position = position;
        po.transform.rotation = rotation;

        if (activate)
        {
            po.Activate();
        }

        return po;
    }

    public void DeSpawn(PoolObject po)
    {
        if (po == null)
            return;

        po.Deactivate();
        po.transform.parent = parent;
        po.transform.position = HIDE_POS;

        actived_objects.Remove(po);
        if (!deactived_objects.Contains(po))
        {
            deactived_objects.Add(po);
        }
    }
}
