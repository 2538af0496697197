/*
 * Every 1/fps seconds moves the object to a random offset of up to amount around its Awake
 * position, in x and y only, keeping the current z.
 */
using UnityEngine;

public class GUI_Wiggler : MonoBehaviour
{
	public float fps = 20f;

	public float amount = 5f;

	private Vector3 pos;

	private float invfps;

	private float time;

	private void Awake()
	{
		pos = transform.position;
		// For example, an fps of 20 gives a new offset every 0.05 seconds.
		invfps = 1f / fps;
		time = invfps;
	}

	private void Update()
	{
		time -= Time.deltaTime;
		if (time <= 0f)
		{
			time = invfps;
			pos.z = transform.position.z;
			Vector2 offset = Random.insideUnitCircle * amount;
			transform.position = pos + new Vector3(offset.x, offset.y, 0f);
		}
	}
}
