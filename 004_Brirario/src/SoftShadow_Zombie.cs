/*
 * Moves a zombie's shadow over a given point with zero rotation, keeping its height, but only
 * while it is active and either visible or forced. Start disables it on ultra quality when shadows
 * are supported.
 */
using UnityEngine;

public class SoftShadow_Zombie : MonoBehaviour
{
	private static Vector3 DEF_ANGLE = new Vector3(0f, 0f, 0f);

	private bool isVisible;

	private void Start()
	{
		if (User.Quality == eQuality.ultra && SystemInfo.supportsShadows)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(true);
		}
	}

	public void CalcShadow(Vector3 pos, bool forceCalc = false)
	{
		if (base.gameObject.activeSelf && (isVisible || forceCalc))
		{
			base.transform.eulerAngles = DEF_ANGLE;
			base.transform.position = new Vector3(pos.x, base.transform.position.y, pos.z);
		}
	}

	private void OnBecameVisible()
	{
		isVisible = true;
	}

	private void OnBecameInisible()
	{
		isVisible = false;
	}
}
