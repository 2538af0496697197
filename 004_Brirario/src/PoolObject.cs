using UnityEngine;

/// <summary>
/// Base of everything a Pool hands out (road objects, particles): isActive tells whether the
/// object is in use. PreWarm runs once on each new instance when the pool creates it.
/// </summary>
public abstract class PoolObject : MonoBehaviour
{
    [HideInInspector]
    public bool isActive = false;

    public virtual void Activate()
    {
        isActive = true;
    }

    public virtual void Deactivate()
    {
        isActive = false;
    }

    public virtual void PreWarm()
    {
    }
}
