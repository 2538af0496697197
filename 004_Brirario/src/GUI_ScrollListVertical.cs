using UnityEngine;

/// <summary>
/// A GUI_ScrollList whose elements are stacked top down in the container, each elementSpacing
/// below the one before.
/// </summary>
public class GUI_ScrollListVertical : GUI_ScrollList
{
	public override void Init()
	{
		minContainerPos = 0;
		maxContainerPos = 0;
	}

	public override void Add(GameObject element, float size)
	{
		element.transform.parent = container;
		elements.Add(new ScrollListElement(element, size));
		Layout();
	}

	public override void Remove(GameObject element)
	{
		int idx = elements.FindIndex(e => e.gameObject == element);
		if (idx >= 0) Remove(idx);
	}

	public override void Remove(int index)
	{
		elements.RemoveAt(index);
		Layout();
	}

	void Layout()
	{
		float y = 0;
		foreach (ScrollListElement e in elements)
		{
			Vector3 pos = e.gameObject.transform.localPosition;
			pos.y = y - e.size / 2f;
			e.gameObject.transform.localPosition = pos;
			y -= e.size + elementSpacing;
		}
		maxContainerPos = Mathf.Max(minContainerPos, -y - boardSize.y + containerExtraSpace);
	}
}
