/*
 * Stretches only the x axis by the unclamped width aspect scale, on wake and on each enable,
 * always from the stored starting scale.
 */
using UnityEngine;
public class GUI_Scaler_Width : MonoBehaviour
{
	private Vector3 startScale = Vector3.zero;
	private void Awake()
	{
		// Capturing the scale before the first `Scale` call keeps later calls from multiplying an
		// already stretched value.
		startScale = transform.localScale;
		Scale();
	}
	private void OnEnable()
	{
		Scale();
	}
	private void Scale()
	{
		transform.localScale = new Vector3(startScale.x * CGame.GetWidthAspectScale(), startScale.y, startScale.z);
	}
}
