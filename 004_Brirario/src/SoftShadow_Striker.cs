/*
 * On each CalcShadow call, moves two leg shadow pieces to lie under their leg bones horizontally
 * while each keeps its own height. Start disables the object on ultra quality when the system
 * supports shadows.
 */
using UnityEngine;

public class SoftShadow_Striker : MonoBehaviour
{
	private static Vector3 DEF_ANGLE = new Vector3(0f, 0f, 0f);

	private bool isVisible;

	public Transform leg1;

	public Transform leg2;

	public Transform leg1Bone;

	public Transform leg2Bone;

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

	public void CalcShadow()
	{
		leg1.position = new Vector3(leg1Bone.position.x, leg1.position.y, leg1Bone.position.z);
		leg2.position = new Vector3(leg2Bone.position.x, leg2.position.y, leg2Bone.position.z);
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
