/*
 * Init switches on this variant's objects and sets its camera to the stored local position and
 * rotation.
 */
using UnityEngine;

public class MonologueType : MonoBehaviour
{
	public enum MType
	{
		EmptySpaceCharacter,
		EmptySpaceVehicle,
		Desert,
		Urban
	}
	

	public Camera cam;
	public GameObject[] objects;
	public Vector3 camPos;
	public Vector3 camRot;


	public MType type;

	public void Init()
	{
		foreach (var item in objects)
		{
			if (item != null)
				item.SetActive(true);
		}
		cam.transform.localPosition = camPos;
		cam.transform.localEulerAngles = camRot;
	}
}
