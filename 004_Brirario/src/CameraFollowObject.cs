/*
 * Keeps this object at a fixed z offset from the main camera, either snapping there every
 * LateUpdate or easing toward it. Init places it at the offset using CGame's camera. In smooth
 * mode, x and y stay at their start values, and following stops once z reaches a positive
 * DistanceLimit.
 */
using UnityEngine;

public class CameraFollowObject : MonoBehaviour
{
	private Vector3 p;

	public float camRelZ;

	private float zNeed;

	public bool isSmooth = true;

	[HideInInspector]
	private float _distanceLimit;

	public float DistanceLimit
	{
		get
		{
			return this._distanceLimit;
		}
		set
		{
			this._distanceLimit = value;
		}
	}

	private void Awake()
	{
		this.p = base.transform.position;
	}

	private void Start()
	{
		this.Init();
	}

	public void Init()
	{
		if (CGame.Instance.MainCamera != null)
		{
			this.p.z = (this.zNeed = CGame.Instance.MainCamera.transform.position.z + this.camRelZ);
			base.transform.position = this.p;
		}
	}

	public bool CanFollow()
	{
		// True only while z is short of a positive limit; a limit of zero or less never allows
		// following.
		return this.p.z < this.DistanceLimit && this.DistanceLimit > 0f;
	}

	private void LateUpdate()
	{
		// Only smooth mode stops at the limit; snap mode ignores it.
		if (this.isSmooth && this.p.z >= this.DistanceLimit && this.DistanceLimit > 0f)
		{
			return;
		}
		if (this.isSmooth && Camera.main != null)
		{
			this.zNeed = Camera.main.transform.position.z + this.camRelZ;
			// Closes a deltaTime fraction of the gap each frame, e.g. a gap of 10 at deltaTime
			// 0.02 moves 0.2.
			this.p.z = this.p.z + (this.zNeed - this.p.z) * Time.deltaTime;
			base.transform.position = this.p;
		}
		else if (Camera.main != null)
		{
			// Snap mode keeps the current x and y and sets only z.
			base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, Camera.main.transform.position.z + this.camRelZ);
		}
	}
}
