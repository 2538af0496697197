/*
 * Base weapon panel: an inputEnabled flag plus empty Refresh/OnReactivate hooks to override.
 */
using UnityEngine;

public class GUI_Weapons_MenuBase : MonoBehaviour
{
	public bool inputEnabled = true;
	
	public virtual void Refresh()
	{
	}		
	
	public virtual void OnReactivate()
	{
	}	
}
