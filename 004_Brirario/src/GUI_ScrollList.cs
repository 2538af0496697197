/*
 * Abstract base for scrolling lists of GameObjects. Each entry is kept with its own size in the
 * elements list. Start calls Init and Update calls UpdateScroll every frame, but adding, removing,
 * resizing and scroll movement are left to subclasses, because those methods are empty here.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GUI_ScrollList : MonoBehaviour
{
	protected class ScrollListElement
	{
		public GameObject gameObject;

		public float size;

		public ScrollListElement(GameObject element, float size)
		{
			gameObject = element;
			this.size = size;
		}
	}

	public Vector2 boardSize;

	public Transform container;

	public float containerExtraSpace;

	protected float minContainerPos;

	protected float maxContainerPos;

	public float elementSpacing = 10f;

	public float scrMomentumFade = 20f;

	public float scrMaxScrollSpeed = 10f;

	public float scrollSpeed;

	protected List<ScrollListElement> elements = new List<ScrollListElement>();

	protected virtual void Start()
	{
		Init();
	}

	public virtual void Init()
	{
	}

	public virtual void Clear()
	{
		elements.Clear();
	}

	public Vector2 GetSize()
	{
		return boardSize;
	}

	public virtual void SetSize(Vector2 dimensions)
	{
	}

	public virtual void Add(GameObject element, float size)
	{
	}

	/// <summary>
	/// Returns the stored GameObject, not its size, and throws if index falls outside the elements
	/// list.
	/// </summary>
	public GameObject Get(int index)
	{
		return elements[index].gameObject;
	}

	public virtual void Remove(GameObject element)
	{
	}

	public virtual void Remove(int index)
	{
	}

	protected virtual void Update()
	{
		UpdateScroll();
	}

	protected virtual void UpdateScroll()
	{
	}
}
