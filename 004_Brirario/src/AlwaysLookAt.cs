using UnityEngine;

/// <summary>
/// Billboard: keeps its transform turned towards target every frame (zombie markers face the
/// camera).
/// </summary>
public class AlwaysLookAt : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
