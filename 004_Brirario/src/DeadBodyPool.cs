using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Zombie corpses lying on the road: PutBody places a body (the oldest one is reused when all are
/// out), UpdatePool hides the bodies the car has left behind, Teleport shifts them with the
/// floating origin.
/// </summary>
public class DeadBodyPool : MonoBehaviour
{
    private static DeadBodyPool instance;
    public static DeadBodyPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("DeadBodyPool").AddComponent<DeadBodyPool>();
            }
            return instance;
        }
    }

    public int maxBodies = 10;
    public float removeDistance = 50f;

    GameObject sample;
    List<GameObject> bodies = new List<GameObject>();
    int next = 0;

    void Awake()
    {
        instance = this;
    }

    public void PutBody(Vector3 position, Quaternion rotation)
    {
        GameObject body;
        if (bodies.Count < maxBodies)
        {
            if (sample == null)
            {
                sample = Resources.Load<GameObject>("DeadBody");
            }
            body = sample != null ? (GameObject)Instantiate(sample, transform) : new GameObject("DeadBody");
            body.transform.parent = transform;
            bodies.Add(body);
        }
        else
        {
            body = bodies[next];
            next = (next + 1) % bodies.Count;
        }

        body.transform.position = position;
        body.transform.rotation = rotation;
        body.SetActive(true);
    }

    /// <summary>
    /// distance is the run's distance in the generator's (shifted) coordinates.
    /// </summary>
    public void UpdatePool(float distance)
    {
        foreach (GameObject body in bodies)
        {
            if (body.activeSelf && body.transform.position.z + removeDistance < distance)
            {
                body.SetActive(false);
            }
        }
    }

    public void Teleport(float distance)
    {
        Vector3 move = new Vector3(0, 0, distance);
        foreach (GameObject body in bodies)
        {
            body.transform.position -= move;
        }
    }
}
