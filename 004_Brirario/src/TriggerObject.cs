using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger volume on the road; each one registers itself in triggerObjects while it exists, and
/// the list is emptied when the scene changes.
/// </summary>
public class TriggerObject : MonoBehaviour
{
    public static List<TriggerObject> triggerObjects = new List<TriggerObject>();

    void Awake()
    {
        triggerObjects.Add(this);
    }

    void OnDestroy()
    {
        triggerObjects.Remove(this);
    }
}
