/*
 * Shows progress by scaling its own transform along x, either set once through SetProgress
 * (clamped to 0..1) or, while isAnimated, copied every frame from progress_for_animation.
 */
using UnityEngine;

public class Progressbar : MonoBehaviour
{
	public bool isAnimated;

	public float progress_for_animation;

	private Vector3 sc;

	public void SetProgress(float p)
	{
		if (!(base.transform == null))
		{
			sc = base.transform.localScale;
			sc.x = Mathf.Clamp01(p);
			base.transform.localScale = sc;
		}
	}

	private void Update()
	{
		if (isAnimated && !(base.transform == null))
		{
			sc = base.transform.localScale;
			sc.x = progress_for_animation;
			base.transform.localScale = sc;
		}
	}
}
