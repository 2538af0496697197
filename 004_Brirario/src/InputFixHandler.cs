/*
 * Turns the GUI_2D instance's input blocker off or on, and does nothing when no instance exists.
 */
using UnityEngine;

public class InputFixHandler : MonoBehaviour
{
	public static void EnableTouchFix()
	{
		if(GUI_2D.Instance != null)
			GUI_2D.Instance.inputBlocker.SetActive(false);
	}
	
	public static void DisableTouchFix()
	{
		if(GUI_2D.Instance != null)
			GUI_2D.Instance.inputBlocker.SetActive(true);
	}
}
