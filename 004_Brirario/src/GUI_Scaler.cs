/*
 * Rescales the object on wake and on every enable from its starting scale. The factor is 0.9 times
 * the width aspect scale clamped to 1–1.25, so a factor of 1.1 gives 0.99.
 */
using UnityEngine;
public class GUI_Scaler : MonoBehaviour
{
	private Vector3 startScale = Vector3.zero;
	private void Awake()
	{
		// The starting scale is stored once, so repeated enables never compound.
		startScale = transform.localScale;
		Scale();
	}
	private void OnEnable()
	{
		Scale();
	}
	private void Scale()
	{
		transform.localScale = startScale * 0.9f * Mathf.Clamp(CGame.GetWidthAspectScale(), 1f, 1.25f);
	}
}
