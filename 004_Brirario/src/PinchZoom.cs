using UnityEngine;

/// <summary>
/// Marks the garage camera that takes pinch zoom; GarageCamera looks it up on its object.
/// </summary>
public class PinchZoom : MonoBehaviour
{
}
