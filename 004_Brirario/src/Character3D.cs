/*
 * Drives a 3D character with the legacy Animation component along waypoints placed in the
 * inspector, and Init picks one coroutine by type. The garage routine loops through its waypoints
 * forever. The mission routines walk one list from its first point to its last and then stop, and
 * the dialog routine only queues an idle clip. Each walking frame calls UpdateWalkAnim, which
 * turns the character toward the current target and moves it. Coming within 0.6 units plays an
 * idle clip, applies an optional rotation and, except at a mission's end, pauses before walking
 * on.
 */
using System.Collections;
using UnityEngine;

public class Character3D : MonoBehaviour
{
	public eCharacterId CharacterId;
	public Transform Shadow;
	
	protected eCharacter3DType Character3dType;
    public Animation character;
	public string[] walkingAnims;
	public string[] idleAnims;
	public WayPoint[] wayPoints;
	public WayPoint[] missionWayPoints;
	public WayPoint[] missionWayPoints2;
	
	[HideInInspector]
	public WayPoint[] actualWayPoints;
	
	[HideInInspector]
	public int currentDest=0;
	
	private float rotateLerp;
	protected float idleTime;
	
	public float walkingSpeed=1.0f;
	public bool isWalking;
	
	/// <summary>
	/// Types without a case here start no coroutine.
	/// </summary>
	public void Init(eCharacter3DType character3DType)
	{
		this.Character3dType=character3DType;
		switch (Character3dType)
		{
		case eCharacter3DType.garage:
			StartCoroutine(PlayGarageAnim());
			break;
		case eCharacter3DType.mission1:
		case eCharacter3DType.mission2:
			StartCoroutine(PlayMissionAnim());
			break;
		case eCharacter3DType.missionDialog:
			StartCoroutine(PlayMissionDialog());
			break;
		}
	}

	public IEnumerator PlayGarageAnim()
	{
		actualWayPoints = wayPoints;
		
		// Garage walks begin at a random waypoint. The walkingAnims, idleAnims and waypoint arrays
		// are indexed without length checks, so they must not be empty.
		int currentDest = UnityEngine.Random.Range(0, actualWayPoints.Length);
		
		// The character takes the waypoint's x and z but keeps its own height, then faces the next
		// point. With 4 waypoints, a start at index 3 wraps to target 0.
		character.transform.position = new Vector3(actualWayPoints[currentDest].transform.position.x, character.transform.position.y, actualWayPoints[currentDest].transform.position.z);
		currentDest+=1;
		if(currentDest==actualWayPoints.Length)
		{
			currentDest=0;
		}
		character.transform.LookAt(actualWayPoints[currentDest].transform.position, Vector3.up);

        // First pause of 5 to 15 seconds before any walking.
        yield return new WaitForSeconds(UnityEngine.Random.Range(5f,15f));		
		
		character.CrossFade(walkingAnims[UnityEngine.Random.Range(0, walkingAnims.Length)], 0.5f);
        // Resetting rotateLerp restarts the gradual turn in UpdateWalkAnim for each new leg.
        rotateLerp = 0;
		
        bool isPlaying = true;
        while (isPlaying)
        {
            UpdateWalkAnim(actualWayPoints[currentDest].transform);
            // Arrival is measured in 3D, height included, against a 0.6-unit radius.
            if (Vector3.Distance(character.transform.position, actualWayPoints[currentDest].transform.position) < 0.6f)
            {
				// A waypoint's own overrideAnims replace the shared idle clips when it has any.
				if(actualWayPoints[currentDest].overrideAnims.Length == 0)
				{
					PlayIdleAnim(idleAnims[UnityEngine.Random.Range(0, idleAnims.Length)]);
				}
				else
				{
					PlayIdleAnim(actualWayPoints[currentDest].overrideAnims[UnityEngine.Random.Range(0, actualWayPoints[currentDest].overrideAnims.Length)]);
				}
				
				if(actualWayPoints[currentDest].overrideRotation)
				{
					character.transform.rotation = actualWayPoints[currentDest].transform.rotation;
				}
				
				currentDest+=1;
				if(currentDest==actualWayPoints.Length)
				{
					currentDest=0;
				}

                yield return new WaitForSeconds(UnityEngine.Random.Range(5f,15f));
                character.CrossFade(walkingAnims[UnityEngine.Random.Range(0, walkingAnims.Length)], 0.5f);
                rotateLerp = 0;
            }
            else
                yield return 0;
        }
	}
	
	IEnumerator PlayMissionAnim()
	{
		// mission1 and mission2 pick different waypoint lists. Both always start at index 0, so a
		// given mission walk is the same every time.
		if(Character3dType == eCharacter3DType.mission1)
		{
			actualWayPoints = missionWayPoints;
		}
		
		if(Character3dType == eCharacter3DType.mission2)
		{
			actualWayPoints = missionWayPoints2;
		}
		
		int currentDest = 0;
		
		character.transform.position = new Vector3(actualWayPoints[currentDest].transform.position.x, character.transform.position.y, actualWayPoints[currentDest].transform.position.z);
		currentDest+=1;
		if(currentDest==actualWayPoints.Length)
		{
			currentDest=0;
		}
		character.transform.LookAt(actualWayPoints[currentDest].transform.position, Vector3.up);
		character.CrossFade(walkingAnims[UnityEngine.Random.Range(0, walkingAnims.Length)], 0.5f);
        rotateLerp = 0;
		
        bool isPlaying = true;
        while (isPlaying)
        {
            UpdateWalkAnim(actualWayPoints[currentDest].transform);
            if (Vector3.Distance(character.transform.position, actualWayPoints[currentDest].transform.position) < 0.6f)
            {
				// A non-negative waitingTime gives a fixed pause in seconds at this point. A
				// negative one falls back to a random 5 to 15 seconds.
				int waitTime = actualWayPoints[currentDest].waitingTime;
				
				if(actualWayPoints[currentDest].overrideAnims.Length == 0)
				{
					PlayIdleAnim(idleAnims[UnityEngine.Random.Range(0, idleAnims.Length)]);
				}
				else
				{
					PlayIdleAnim(actualWayPoints[currentDest].overrideAnims[UnityEngine.Random.Range(0, actualWayPoints[currentDest].overrideAnims.Length)]);
				}
				
				if(actualWayPoints[currentDest].overrideRotation)
				{
					character.transform.rotation = actualWayPoints[currentDest].transform.rotation;
				}
				
				// After the last waypoint the loop ends with the idle clip still playing, so a
				// mission walk runs only once.
				currentDest+=1;
				if(currentDest==actualWayPoints.Length)
				{
					isPlaying=false;
				}
				else
				{
	                yield return new WaitForSeconds(waitTime >= 0 ? waitTime : UnityEngine.Random.Range(5f,15f));
	                character.CrossFade(walkingAnims[UnityEngine.Random.Range(0, walkingAnims.Length)], 0.5f);
	                rotateLerp = 0;
				}
			}
            else
                yield return 0;
		}
	}	
	
	IEnumerator PlayMissionDialog()
	{
		// Queues the first idle clip to start once the current clip ends. This runs only when
		// idleAnims has more than one entry.
		if(idleAnims.Length > 1)
		{
			character.CrossFadeQueued(idleAnims[0]);
		}
		yield return 0;
	}
	
	public void PlayIdleAnim(string idleAnim)
	{
        character.CrossFade(idleAnim);
	}	

	/// <summary>
	/// Moves the character one frame toward the target. LookAt gives the full facing, and the
	/// rotation is then blended from the previous one by rotateLerp, which grows by the frame time
	/// and is clamped to 1. At rotateLerp 0.25 the character turns a quarter of the remaining angle
	/// this frame; after one second of walking it faces the target outright.
	/// </summary>
	public void UpdateWalkAnim(Transform target)
	{
        Quaternion curRot = character.transform.rotation;
		
        character.transform.LookAt(target, Vector3.up);

        Quaternion desRot = character.transform.rotation;
		
        rotateLerp += Time.deltaTime;
        character.transform.rotation = Quaternion.Lerp(curRot, desRot, Mathf.Clamp01(rotateLerp));
        // Zeroing the x Euler angle drops any pitch from LookAt, so a target above or below the
        // character does not tilt it.
        character.transform.localEulerAngles = new Vector3(0, character.transform.localEulerAngles.y, character.transform.localEulerAngles.z);
        Vector3 dir = target.transform.position - character.transform.position;

        float keep_y = character.transform.position.y;
		
        // Each step is walkingSpeed times the frame time, about 0.017 units at speed 1 and 60
        // frames per second. The height is restored afterwards, so only x and z change.
        character.transform.position += dir.normalized * Time.deltaTime * walkingSpeed;
        character.transform.position = new Vector3(character.transform.position.x, keep_y, character.transform.position.z);
		// The optional shadow follows on x and z and keeps its own height.
		if(Shadow != null) 
	        Shadow.position = new Vector3(character.transform.position.x, Shadow.position.y, character.transform.position.z);
	}
}
