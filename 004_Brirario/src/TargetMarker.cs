using UnityEngine;

/// <summary>
/// Target reticle shown over a marked road object once the car is close enough; it faces the
/// target (the camera) and plays its appear animation.
/// </summary>
public class TargetMarker : MonoBehaviour
{
    public Transform target;
    public Animation anim;

    public void PlayAnim()
    {
        if (anim != null)
        {
            anim.Stop();
            anim.Play();
        }
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
