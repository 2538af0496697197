/*
 * Stretches a frame to the target's x scale once, at start: top, bottom and background widen, and
 * the left and right sides move outward. Awake records the authored x scales and positions first,
 * so Start multiplies from those bases rather than from values that are already scaled.
 */
using UnityEngine;

public class ScaleToWidth : MonoBehaviour
{
	public Transform target;

	public Transform top;

	public Transform bottom;

	public Transform left;

	public Transform right;

	public Transform background;

	private float baseScaleTop;

	private float baseScaleBottom;

	private float basePosLeft;

	private float basePosRight;

	private Vector3 baseScaleBG;

	private void Awake()
	{
		baseScaleTop = top.localScale.x;
		baseScaleBottom = bottom.localScale.x;
		basePosLeft = left.localPosition.x;
		basePosRight = right.localPosition.x;
		baseScaleBG = background.localScale;
	}

	private void Start()
	{
		float x = target.localScale.x;
		// The y scale is kept as authored, so the top and bottom pieces keep their thickness.
		top.localScale = new Vector3(baseScaleTop * x, top.localScale.y, 1f);
		bottom.localScale = new Vector3(baseScaleBottom * x, bottom.localScale.y, 1f);
		// The sides are placed at y 0 and z -0.5 whatever their authored y and z. For example, a
		// base x of 2 with a target scale of 3 gives x 6.
		left.localPosition = new Vector3(basePosLeft * x, 0f, -0.5f);
		right.localPosition = new Vector3(basePosRight * x, 0f, -0.5f);
		background.localScale = new Vector3(baseScaleBG.x * x, baseScaleBG.y, baseScaleBG.z);
	}
}
