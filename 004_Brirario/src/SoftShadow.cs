/*
 * Keeps a flat blob shadow under a body. The shadow sits at height 0.1 under center, turns toward
 * the body's heading and fades with center's height. Init must supply the Rigidbody whose
 * transform is followed before FixedUpdate can refresh. Start turns the shadow off on ultra
 * quality where the system supports shadows, and the visibility callbacks only set the priority
 * field.
 */
using UnityEngine;

public class SoftShadow : MonoBehaviour
{
	public enum ePriority
	{
		none,
		low,
		high,
		realtime
	}

	private Transform par;

	private Transform tr;

	private Rigidbody rb;

	private Vector3 relPos;

	private Vector3 parPos;

	private Vector3 lastParPos;

	private Vector3 parRot;

	private Vector3 lastParRot;

	private Transform camTr;

	public Material material;

	public Transform center;

	public ePriority priority = ePriority.high;

	public bool calcRotate = true;

	private MeshRenderer meshRenderer;

	private float lowPriTime;

	private int frameCount;

	private Vector3 lastPos = V3.zero;

	private Quaternion lastRot = V4.identity;

	private void Awake()
	{
		tr = base.transform;
	}

	public void Init(Rigidbody rigb)
	{
		rb = rigb;
		par = rb.transform;
	}

	private Transform GetCameraTransform()
	{
		if (CGame.Instance.MainCamera != null)
		{
			return CGame.Instance.MainCamera.transform;
		}
		return null;
	}

	private void Start()
	{
		if (par != null)
		{
			parPos = par.position;
		}
		tr.position = new Vector3(center.position.x, 0.1f, center.position.z);
		camTr = GetCameraTransform();
		meshRenderer = GetComponent<MeshRenderer>();
		if (User.Quality == eQuality.ultra && SystemInfo.supportsShadows)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(true);
		}
	}

	private void FixedUpdate()
	{
		if (!(par == null) && (!(lastPos == par.position) || !(lastRot == par.rotation)))
		{
			lastPos = base.transform.position;
			lastRot = base.transform.rotation;
			Refresh();
		}
	}

	public void Refresh()
	{
		parPos = par.position;
		// center is first zeroed locally so its forward and up follow the parent's orientation;
		// both points are then flattened to center's height.
		center.localEulerAngles = V3.zero;
		Vector3 forwardPoint = center.position + center.forward * 3f;
		Vector3 upPoint = center.position + center.up * 3f;
		center.rotation = V4.identity;
		forwardPoint.y = center.position.y;
		upPoint.y = center.position.y;
		float forwardLength = Vector2.Distance(new Vector2(forwardPoint.x, forwardPoint.z), new Vector2(center.position.x, center.position.z));
		float upLength = Vector2.Distance(new Vector2(upPoint.x, upPoint.z), new Vector2(center.position.x, center.position.z));
		// Whichever axis lies flatter on the ground gives the heading, so a body pitched onto its
		// nose or tail still gets a usable direction.
		if (forwardLength > upLength)
		{
			center.LookAt(forwardPoint, V3.up);
		}
		else
		{
			center.LookAt(upPoint, V3.up);
		}
		tr.position = new Vector3(center.position.x, 0.1f, center.position.z);
		// The rotation moves halfway toward the target on each call, which smooths sudden turns.
		tr.rotation = Quaternion.Lerp(tr.rotation, center.rotation, 0.5f);
		if (meshRenderer != null)
		{
			// Alpha peaks with center at height 1.2 and reaches 0 two units away: height 2.7 gives
			// 0.25. The result is also capped at 0.5.
			float alpha = Mathf.Clamp01(1f - Mathf.Abs(center.position.y - 1.2f) / 2f);
			if (alpha == 0f)
			{
				// At zero alpha the renderer switches back to the shared material instead of
				// tinting its per-renderer copy.
				meshRenderer.sharedMaterial = material;
			}
			else
			{
				meshRenderer.material.color = new Color(0f, 0f, 0f, Mathf.Clamp(alpha, 0f, 0.5f));
			}
		}
	}

	public void SetStart()
	{
		// Snaps straight to the parent's yaw without smoothing; Init must have run first.
		tr.eulerAngles = new Vector3(0f, par.eulerAngles.y, 0f);
		tr.position = new Vector3(center.position.x, 0.1f, center.position.z);
	}

	private void OnBecameVisible()
	{
		priority = ePriority.realtime;
	}

	private void OnBecameInvisible()
	{
		priority = ePriority.none;
	}
}
