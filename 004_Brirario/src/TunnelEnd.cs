/*
 * Tints the renderer's material between minColor and maxColor by how far the vehicle has moved
 * through a z range set back from this object.
 */
using UnityEngine;

public class TunnelEnd : MonoBehaviour
{
    public Renderer rend;
    public float minDistance;
    public float maxDistance;
    public Color minColor;
    public Color maxColor;

    // Update is called once per frame
    void Update()
    {
        if (GameLogic.Instance == null || GameLogic.Instance.vehicle == null)
            return;

        float value = 0;
        Vector3 vehicle = GameLogic.Instance.vehicle.transform.position;
        float min = this.transform.position.z - minDistance;
        float max = this.transform.position.z - maxDistance;
        // For example, with z = 100, minDistance 20 and maxDistance 5, a vehicle at z 87.5 gives
        // 0.5.
        value = Mathf.InverseLerp(min, max, vehicle.z);
        value = Mathf.Clamp01(value);
        rend.material.color = Color.Lerp(minColor, maxColor, value);
    }
}
