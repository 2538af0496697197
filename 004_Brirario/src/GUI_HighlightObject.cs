using UnityEngine;

/// <summary>
/// Brings an object in front of the tutorial's dark overlay (z moved toward the camera) and puts it
/// back.
/// </summary>
public class GUI_HighlightObject : MonoBehaviour
{
	bool isHighlighted;
	float originalZ;

	public void Highlight(bool highlight, int z = -100)
	{
		if (highlight)
		{
			if (!isHighlighted) originalZ = transform.localPosition.z;
			Vector3 pos = transform.localPosition;
			pos.z = originalZ + z;
			transform.localPosition = pos;
			isHighlighted = true;
		}
		else if (isHighlighted)
		{
			Vector3 pos = transform.localPosition;
			pos.z = originalZ;
			transform.localPosition = pos;
			isHighlighted = false;
		}
	}
}
