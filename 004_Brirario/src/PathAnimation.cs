/*
 * Moves this object along a curved path from startTransform toward endTransform. Align places it
 * at the start, faces the end and stores their distance. Update then evaluates the three curves at
 * t, scales them by that distance and extraMultipliers, rotates them into the facing direction,
 * and offsets from the start. Play runs t from 0 to 1 over duration seconds; with isAnimationMode
 * on, t can also be scrubbed by hand, including in edit mode.
 */
using UnityEngine;
using DG.Tweening;

[ExecuteInEditMode]
public class PathAnimation : MonoBehaviour
{
	public Transform startTransform;
	public Transform endTransform;
	public Vector3 extraMultipliers = Vector3.one;
	public float duration = 1f;
	public AnimationCurve xAxis;
	public AnimationCurve yAxis;
	public AnimationCurve zAxis;
	public bool isAnimationMode;
	public bool realignOnEnable;
	[Range(0f,1f)]
	public float t;
	public bool isDynamicControlPoints;
	bool isPlaying = false;
	float multiplier;

	void OnEnable ()
	{
		if (realignOnEnable) {
			Align ();
		}
	}

	void Update ()
	{
		if (isPlaying || isAnimationMode) {
			if (isDynamicControlPoints) {
				Align ();
			}
			Vector3 direction;
			// The xAxis curve drives local z, which faces toward the end, and zAxis drives local
			// x. For example, with distance 10 and xAxis(0.5)=0.5, the object is 5 units forward.
			direction.z = xAxis.Evaluate (t) * multiplier * extraMultipliers.x;
			direction.y = yAxis.Evaluate (t) * multiplier * extraMultipliers.y;
			direction.x = zAxis.Evaluate (t) * multiplier * extraMultipliers.z;
			direction = transform.rotation * direction;
			transform.position = direction + startTransform.position;
			if (isPlaying) {
				t += Time.deltaTime * (1f / duration);
			}
			// t is clamped to 1, and reaching 1 stops playback.
			if (t > 1f)
				t = 1f;
			if (t == 1f)
				Stop ();
		}
	}
    
	public void Align()
	{
		transform.position = startTransform.position;
		transform.LookAt(endTransform);
		multiplier = Vector3.Distance (startTransform.position, endTransform.position);
	}

	public void Play ()
	{
		Align ();
		t = 0f;
		isPlaying = true;
	}

	public void Stop ()
	{
		isPlaying = false;
	}
}
