/*
 * When the road activates, the gate's two doors turn about Y from plus and minus 102 degrees
 * toward zero as the vehicle nears. Deactivate snaps them back to the starting angles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoadGate : Road
{
	public GameObject go_left_door;

	public GameObject go_right_door;

	public override void Activate()
	{
		base.Activate();
		StartCoroutine(Open());
	}

	private IEnumerator Open()
	{
		Vector3 fromLeft = new Vector3(0f, 102f, 0f);
		Vector3 toLeft = new Vector3(0f, 0f, 0f);
		Vector3 fromRight = new Vector3(0f, -102f, 0f);
		Vector3 toRight = new Vector3(0f, 0f, 0f);
		while (true)
		{
			float dist = base.transform.position.z - GameLogic.Instance.vehicle.transform.position.z;
			if (dist > 350f)
			{
				yield return 0;
			}

			// t runs from 0.5 to 1: a gap of 350 or more gives 0.5, 200 gives 0.75, and 50 or less
			// gives 1, which ends the loop.
			float t = 0.5f + 0.5f * Mathf.Clamp01(1f - Mathf.Max(dist - 50f, 0f) / 300f);
			go_left_door.transform.localRotation = Quaternion.Euler(Util.Coserp(fromLeft, toLeft, t));
			go_right_door.transform.localRotation = Quaternion.Euler(Util.Coserp(fromRight, toRight, t));
			if (t >= 1f || dist < 0f)
			{
				break;
			}

			yield return 0;
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		Vector3 euler = new Vector3(0f, 102f, 0f);
		Vector3 euler2 = new Vector3(0f, -102f, 0f);
		go_left_door.transform.localRotation = Quaternion.Euler(euler);
		go_right_door.transform.localRotation = Quaternion.Euler(euler2);
	}
}
