/*
 * Keeps reusable prefab instances under one parent so they are reactivated rather than
 * re-instantiated. Init must run first: it records the prefab and parent and pre-creates the
 * starting amount. Spawn moves an idle object to the active list, and DeSpawn returns it disabled
 * and parked.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectPool
{
    private Transform parent;
    private GameObject prefab;
    /// <summary>
    /// Total instances created so far; Spawn compares it with maxCount to decide whether the pool
    /// may grow.
    /// </summary>
    private int count = 0;
    private int maxCount = 0;

    private List<GameObject> actived_objects = new List<GameObject>();
    private List<GameObject> deactived_objects = new List<GameObject>();

    /// <summary>
    /// Position where idle objects are parked while disabled.
    /// </summary>
    private static readonly Vector3 HIDE_POS = new Vector3(-10000, -10000, -10000);

    public GameObjectPool()
    {

    }

    public void Init(Transform parent, GameObject prefab, int count, int maxCount = -1)
    {
        if (parent == null || prefab == null)
        {
            Debug.LogError("Pool initialization failed!");
            return;
        }

        this.parent = parent;
        this.prefab = prefab;
        this.count = Mathf.Max(0, count);
        // Uses the raw count argument, so with the default -1 maxCount equals count; for example,
        // Init(p, prefab, 5) caps the pool at five unless Spawn is forced.
        this.maxCount = Mathf.Max(count, maxCount);

        if (this.count > 0)
        {
            PreWarm();
        }
    }

    private void PreWarm()
    {
        for (int i = 0; i < count; i++)
        {
            CreateNewObject();
        }
    }

    private void CreateNewObject()
    {
        GameObject go = GameObject.Instantiate(prefab, parent) as GameObject;
        go.transform.position = HIDE_POS;
        go.SetActive(false);
        deactived_objects.Add(go);
    }

    public GameObject Spawn(bool forceCreate = false)
    {
        GameObject go = null;

        // With no idle object, one is created only below the cap or when forced; otherwise go
        // stays null and the caller gets null.
        if (deactived_objects.Count == 0)
        {
            if (maxCount > count || forceCreate)
            {
                CreateNewObject();
                count++;
            }
        }

        if (deactived_objects.Count > 0)
        {
            go = deactived_objects[0];
            deactived_objects.RemoveAt(0);
            actived_objects.Add(go);
            go.SetActive(true);
        }

        return go;
    }

    public void DeSpawn(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        go.SetActive(false);
        go.transform.SetParent(parent);
        go.transform.position = HIDE_POS;

        actived_objects.Remove(go);
        // Stops a second DeSpawn of the same object from listing it twice as idle.
        if (!deactived_objects.Contains(go))
        {
            deactived_objects.Add(go);
        }
    }

    public void DeSpawnAll()
    {
        while (actived_objects.Count > 0)
        {
            DeSpawn(actived_objects[0]);
        }
    }

    public void Clear()
    {
        DeSpawnAll();

        for (int i = 0; i < deactived_objects.Count; i++)
        {
            GameObject.Destroy(deactived_objects[i]);
        }
        actived_objects.Clear();
        deactived_objects.Clear();
        // After Clear the pool has no prefab, so Init must run again before Spawn can create
        // objects.
        prefab = null;
        parent = null;
        count = maxCount = 0;
    }
}
