using UnityEngine;

/// <summary>
/// Keeps an effect (the zombies' green eye) on its target transform after being unparented.
/// </summary>
public class KeepAttached : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = Vector3.zero;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = target.position + target.rotation * offset;
            transform.rotation = target.rotation;
        }
    }
}
