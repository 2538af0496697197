/*
 * Holds tooltip text for an object. TooltipData is a plain carrier of target, title, description
 * and size, while the Tooltip component keeps the same fields on a GameObject. Text set in the
 * Inspector is passed through RC4.Localize in Start when autoLocalize is on, unless SetTooltip
 * already supplied it.
 */
using UnityEngine;
using System;

public class TooltipData
{
	public Tooltip.eType type;
	public string title;
	public string description;
	public Vector2 overrideSize;
	public Transform target;
	
	public TooltipData(Transform target, string title, string description, float sizeX=0, float sizeY=0)
	{
		this.target = target;
		this.title = title;
		this.description = description;
		overrideSize = new Vector2(sizeX, sizeY);
	}
}

public class Tooltip : MonoBehaviour {
	/// <summary>
	/// Numbering starts at 1, so the default value 0 of the type field matches no member.
	/// </summary>
	public enum eType
	{
        VIP = 1,
		PRESTIGE,
		ITEM,
    }

	public eType type;
	public string title;
	public string description;
    public bool autoLocalize;
	public Vector2 overrideSize;
	[HideInInspector] public object content;
    [HideInInspector] public Vector2 touchPos;
    
	private bool inited;
    // Use this for initialization
    public void Start()
    {
        if (!inited && autoLocalize)
        {
            if (!string.IsNullOrEmpty(title))
            {
                title = RC4.Localize(title);
            }
            if (!string.IsNullOrEmpty(description))
            {
                description = RC4.Localize(description);
            }
        }
    }

	public void SetTooltip(string title, string description, float sizeX=0, float sizeY=0)
	{
		this.title = title;
		this.description = description;
		overrideSize = new Vector2(sizeX, sizeY);
		inited = true;
	}	
	
	public void SetTooltip(eType type, object content, string title)
	{
		this.title = title;
		// The content overload clears any earlier description.
		this.description = String.Empty;
		this.content = content;
		inited = true;
	}
}
