/*
 * Toggles a level's three badge objects: completed and active follow their flags, and normal shows
 * only when the level is neither.
 */
using UnityEngine;

public class GUI_Story_Level_Badge : MonoBehaviour
{
	public GameObject badge_normal;
	public GameObject badge_active;
	public GameObject badge_completed;

	public void Refresh(bool IsActual, bool IsCompleted, bool IsLocked) {
		badge_normal.SetActive(!IsActual && !IsCompleted);
		badge_completed.SetActive(IsCompleted);
		badge_active.SetActive(IsActual);
	}
}
