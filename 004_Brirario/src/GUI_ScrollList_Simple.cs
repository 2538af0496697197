using UnityEngine;

/// <summary>
/// A list moved by dragging: a touch that starts on this object's collider drags the container
/// between minContainerPos and maxContainerPos (along y, or x when horizontal).
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class GUI_ScrollList_Simple : MonoBehaviour
{
	public Transform container;
	public float minContainerPos;
	public float maxContainerPos;
	public bool horizontal;
	public bool isScrollingEnabled = true;

	bool dragging;
	Vector3 lastMousePos;

	public void SetScrolling(bool enabled)
	{
		isScrollingEnabled = enabled;
		if (!enabled) dragging = false;
	}

	public void SetScrollPositionX(float x)
	{
		Vector3 pos = container.localPosition;
		pos.x = -Mathf.Clamp(-x, minContainerPos, maxContainerPos);
		container.localPosition = pos;
	}

	public void SetScrollPositionY(float y)
	{
		Vector3 pos = container.localPosition;
		pos.y = Mathf.Clamp(y, minContainerPos, maxContainerPos);
		container.localPosition = pos;
	}

	void Update()
	{
		if (!isScrollingEnabled || container == null || GUI_2D.Instance == null) return;

		if (!Input.GetMouseButton(0))
		{
			dragging = false;
			return;
		}
		// Only a touch that went down on this list drags it.
		if (GUI_2D.Instance.tappedDownObject == transform)
		{
			dragging = true;
			lastMousePos = Input.mousePosition;
			return;
		}
		if (dragging)
		{
			Vector3 delta = Input.mousePosition - lastMousePos;
			lastMousePos = Input.mousePosition;
			if (horizontal)
				SetScrollPositionX(container.localPosition.x + delta.x);
			else
				SetScrollPositionY(container.localPosition.y + delta.y);
		}
	}
}
