/*
 * Every 1/fps seconds picks a random target within amplitude of the Awake position, keeping z at
 * the centre's z when lockZ is set. Each physics step eases the object toward that target with
 * SmoothDamp over about smooth seconds.
 */
using UnityEngine;

public class GUI_Wiggler2 : MonoBehaviour
{
	public bool lockZ;

	public float fps = 20f;

	public float smooth = 1f;

	public float amplitude = 2f;

	private Vector3 center;

	private Vector3 destination;

	private Vector3 vel = Vector3.zero;

	private float time;

	private void Awake()
	{
		center = transform.position;
	}

	private void FixedUpdate()
	{
		// time starts at 0, so the first step picks a target at once.
		time -= Time.deltaTime;
		if (time <= 0f)
		{
			time = 1f / fps;
			destination = center + Random.insideUnitSphere * amplitude;
			if (lockZ)
			{
				destination.z = center.z;
			}
		}
		transform.position = Vector3.SmoothDamp(transform.position, destination, ref vel, smooth);
	}
}
