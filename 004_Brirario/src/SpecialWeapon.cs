/*
 * Runs a slow-motion tap-to-kill mode that starts as soon as the component wakes. Time is slowed,
 * and active zombies and explosives get their colliders enabled so taps can raycast them. A
 * coroutine then handles taps until a real-time budget runs out, and finally eases time back to
 * its earlier scale.
 */
using UnityEngine;
using System.Collections;

public class SpecialWeapon : MonoBehaviour 
{
	public static SpecialWeapon instance;
	public LayerMask raycastLayerMask;
	
	public float waitBeforeActivation = 0.2f;
	public float specialWeaponTime = 5.0f;
	public float specialWeaponSlowFactor = 0.1f;
	public float damage = float.MaxValue;
	private float remainingSpecialWeaponTime;
	private float timeScaleBeforeActivateSpecialWeapon;
	
	void Awake()
	{
		instance = this;
		timeScaleBeforeActivateSpecialWeapon = Time.timeScale;
		// Both values shrink by the same factor, e.g. 0.1 with a 0.02 step gives 0.002, so physics
		// still steps about as often in real time.
		Time.timeScale = specialWeaponSlowFactor;
		Time.fixedDeltaTime *= specialWeaponSlowFactor;
		remainingSpecialWeaponTime = specialWeaponTime;
		foreach(RoadObject obj in RoadObjectGenerator.Instance.GetActiveExplosives())
			obj.collider.enabled = true;
		
		foreach(RoadObject obj in RoadObjectGenerator.Instance.GetActiveZombies())
			obj.collider.enabled = true;

		StartCoroutine(Function());
	}
	
	IEnumerator Function()
	{
		// WaitForSeconds counts scaled time, so 0.2 here lasts about 2 real seconds at factor 0.1.
		yield return new WaitForSeconds(waitBeforeActivation);
		while(true)
		{
			// Dividing scaled deltaTime by the factor gives roughly real seconds, so the 5 s
			// budget is measured in real time.
			remainingSpecialWeaponTime -= Time.deltaTime / specialWeaponSlowFactor;
			if(remainingSpecialWeaponTime < 0.0f)
			{
				StartCoroutine(DeactivateSpecialWeapon());
				break;
			}
			
			if(Input.GetMouseButtonDown(0))
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, float.MaxValue, raycastLayerMask))
				{
					RoadObject roadObject = hit.collider.GetComponent<RoadObject>();
					if(roadObject is RoadObject_ZombieNormal)
					{
						roadObject.OnHitByBullet(damage);
						
						RoadObject_ZombieNormal zombie = (RoadObject_ZombieNormal)roadObject;
						// Pushes a randomly chosen body from rd_bodies away from this object's
						// position.
						zombie.rd_bodies[Random.Range(0,zombie.rd_bodies.Length)].AddForce((zombie.transform.position - transform.position).normalized * 9999999f, ForceMode.Force);
					}
					else if(roadObject is RoadObject_Barrel)
						roadObject.OnHitByBullet(damage);
				}
			}
			yield return 0;
		}
	}
	
	IEnumerator DeactivateSpecialWeapon()
	{
		float t = 0.0f;
		float originalTimeScale = Time.timeScale;
		float originalFdt = Time.fixedDeltaTime;
		float targetTimeScale = timeScaleBeforeActivateSpecialWeapon;
		// Undoes Awake's multiply, restoring the earlier step as long as nothing changed it
		// meanwhile.
		float targetFdt = Time.fixedDeltaTime * (1.0f/specialWeaponSlowFactor);
		while(t < 1.0f)
		{
			Time.timeScale = Mathf.Lerp(originalTimeScale, targetTimeScale, t);
			Time.fixedDeltaTime = Mathf.Lerp(originalFdt, targetFdt, t);
			// t grows by twice the scaled delta, so the ramp spans 0.5 s of game time; the values
			// are set exactly to their targets once the loop ends.
			t += Time.deltaTime * 2.0f;
			yield return 0;
		}
		Time.timeScale = targetTimeScale;
		Time.fixedDeltaTime = targetFdt;
	}
}
