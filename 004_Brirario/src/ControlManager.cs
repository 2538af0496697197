using UnityEngine;

/// <summary>
/// Steering input, polled once a frame by CGame: Steer runs from -1 (left) to 1 (right). Touch
/// controls steer with a touch on the left or right half of the screen, tilt with the device's
/// sideways tilt; the arrow keys steer too.
/// </summary>
public static class ControlManager
{
    public static float Steer;

    public static void UpdateInput()
    {
        float steer = 0;

        if (Input.GetKey(KeyCode.LeftArrow)) steer -= 1;
        if (Input.GetKey(KeyCode.RightArrow)) steer += 1;

        if (User.Me != null && User.Me.Control == eControl.tilt)
        {
            steer += Input.acceleration.x * 2f;
        }
        else
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                steer += Input.touches[i].position.x < Screen.width / 2f ? -1 : 1;
            }
        }

        Steer = Mathf.Clamp(steer, -1f, 1f);
    }
}
