/*
 * A trigger volume that trails the player's vehicle at a fixed distance and reports road objects
 * that pass it unharmed to the mission system. Update moves it every frame, OnTriggerEnter turns
 * each escaped object into mission progress events, and EnableVisual shows its visual marker after
 * a delay. The static instance points at whichever copy ran Awake last.
 */
using System.Collections;
using UnityEngine;

public class MissionDeadline : MonoBehaviour
{
	public static MissionDeadline instance;
	public GameObject visual;
	public float leftBehind = 5f;

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		if (GameLogic.Instance == null || GameLogic.Instance.vehicle == null)
		{
			return;
		}
		// Pinned to the road's centre line leftBehind units behind the vehicle: a vehicle at z =
		// 120 with leftBehind 5 puts it at z = 115.
		Vector3 pos = transform.position;
		pos.x = 0f;
		pos.y = 0f;
		pos.z = GameLogic.Instance.vehicle.transform.position.z - leftBehind;
		transform.position = pos;
	}

	public void EnableVisual()
	{
		if (visual == null)
		{
			return;
		}
		StartCoroutine(EnableVisualCo());
	}

	IEnumerator EnableVisualCo()
	{
		// The visual appears 3 seconds later, provided this object is not deactivated or destroyed
		// first.
		yield return new WaitForSeconds(3f);
		visual.SetActive(true);
	}

	void OnTriggerEnter(Collider other)
	{
		RoadObject roadObject = other.GetComponent<RoadObject>();
		if (roadObject == null)
		{
			return;
		}
		// Each check is a separate if, so an object matching several types reports to each. An
		// object still alive and not hit has escaped, so AvoidStrikers gains 1 while the kill-all
		// counters get -1, and a marker value of 2 also reports to the marked-target missions.
		if (roadObject.type == RoadObject.eRoadObjectType.zombie_striker)
		{
			if (roadObject.health > 0 && !roadObject.IsHit && other.isTrigger)
			{
				MissionSystem.OnEvent(Mission.eType.AvoidStrikers, 1f, true, false);
				MissionSystem.OnEvent(Mission.eType.KillAllStrikers, -1f, true, false);
				if (roadObject.useZombieMarker == 2)
				{
					MissionSystem.OnEvent(Mission.eType.KillMarkedZombies, -1f, true, false);
				}
			}
		}
		if (roadObject.type == RoadObject.eRoadObjectType.barrel)
		{
			if (roadObject.health > 0 && !roadObject.IsHit)
			{
				MissionSystem.OnEvent(Mission.eType.BlowUpAllBarrels, -1f, true, false);
				if (roadObject.useZombieMarker == 2)
				{
					MissionSystem.OnEvent(Mission.eType.DestroyMarkedBarrels, -1f, true, false);
				}
			}
		}
		if (roadObject.type == RoadObject.eRoadObjectType.roadblock_brick)
		{
			if (roadObject.health > 0 && !roadObject.IsHit)
			{
				if (roadObject.useZombieMarker == 2)
				{
					MissionSystem.OnEvent(Mission.eType.DestroyMarkedBarriers, -1f, true, false);
				}
			}
		}
		if ((int)roadObject.type >= 0 && (int)roadObject.type <= 100)
		{
			if (roadObject.health > 0 && !roadObject.IsHit)
			{
				MissionSystem.OnEvent(Mission.eType.KillAllZombies, -1f, true, false);
				if (roadObject.useZombieMarker == 2)
				{
					MissionSystem.OnEvent(Mission.eType.KillMarkedZombies, -1f, true, false);
				}
			}
		}
		if (roadObject.type ==  RoadObject.eRoadObjectType.zombie_jumper || roadObject.type == RoadObject.eRoadObjectType.zombie_jumper_2 || roadObject.type == RoadObject.eRoadObjectType.zombie_jumper_3)
		{
			if (roadObject.health > 0 && !roadObject.IsHit)
			{
				MissionSystem.OnEvent(Mission.eType.KillAllGrabbers, -1f, true, false);
				if (roadObject.useZombieMarker == 2)
				{
					MissionSystem.OnEvent(Mission.eType.KillMarkedZombies, -1f, true, false);
				}
			}
		}
	}
}
