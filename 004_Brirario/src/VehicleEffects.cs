/*
 * Drives a vehicle's visual effects: nitro and gear-shift effects, collision particles, skid
 * marks, wheel smoke, the post-destruction fire, power-up pickup flashes and delayed engine smoke.
 * Init must run first, because it builds the nitro and shift lists, caches the child particle
 * systems of both hit prefabs, builds the two velocity curves and subscribes to the vehicle's
 * shift event. After that, callers trigger effects through the public Play/Stop and Play… methods.
 * Wheel smokes are created one wheel at a time by AddWheelSmoke and kept in a shared list that
 * EnableWheelSmokes and ClearWheelSmokes then act on.
 */
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.ResourceManaging;
using MeltaRa.Effects.Trails;
using UnityEngine;

public class VehicleEffects : MonoBehaviour
{
	public enum eVehicleEffect
	{
		Hit,
		MetalHit,
		MAX_EFFECT = 100,
		Nitro,
		Shift
	}

	/// <summary>
	/// Indexed by the numeric value of eVehicleEffect, so Hit uses slot 0 and MetalHit uses slot 1.
	/// </summary>
	public ParticleSystem[] effects;

	[HideInInspector]
	public List<Animation> nitroFX;

	[HideInInspector]
	public List<ParticleSystem> shiftFX;

	public List<Trail> skidmarks;

	public VehicleSoftShadow softShadow;

	public Material carMat;

	public Material fuelEffectMaterial;

	public Material armorEffectMaterial;

	public Material ammoEffectMaterial;

	public Material beastEffectMaterial;

	public TextureScrollEffect powerupEffects;

	public ParticleSystem barrierHitParticle;

	public AnimationCurve barrierHitForceCurve;

	private ParticleSystem[] barrierHitParticles;

	public ParticleSystem carHitParticle;

	public AnimationCurve carHitForceCurve;

	private ParticleSystem[] carHitParticles;

	/// <summary>
	/// Built in Init as a flat curve at 1, so a MinMaxCurve using it keeps its multiplier constant
	/// over particle lifetime.
	/// </summary>
	private AnimationCurve curve;

	/// <summary>
	/// Built in Init to fall from 1 to 0, so a MinMaxCurve using it shrinks to zero by the end of
	/// particle lifetime.
	/// </summary>
	private AnimationCurve curve2;

	public Transform carFireParent;

	public ParticleSystem crusherHitParticle;

	/// <summary>
	/// Holds every smoke instance made by AddWheelSmoke; enable and clear operate only on what is
	/// in this list.
	/// </summary>
	private List<ParticleSystem> wheelSmokes = new List<ParticleSystem>();

	private Vehicle vehicle;

	private bool garage;

	public bool DontClearWheelSmokes;

	private bool wheelSmokeEnabled;

	private int fires;

	private float fireTimer;

	private bool fire;

	private ParticleSystem carFire;

	public GameObject engineSmoke;

	public void Init(Vehicle vehicle, bool isGarage = false)
	{
		garage = isGarage;
		this.vehicle = vehicle;
		nitroFX = new List<Animation>();
		shiftFX = new List<ParticleSystem>();
		AddNitroAndShiftEffects();
		barrierHitParticles = barrierHitParticle.GetComponentsInChildren<ParticleSystem>();
		carHitParticles = carHitParticle.GetComponentsInChildren<ParticleSystem>();
		curve = new AnimationCurve();
		curve.AddKey(0f, 1f);
		curve.AddKey(1f, 1f);
		curve2 = new AnimationCurve();
		curve2.AddKey(0f, 1f);
		curve2.AddKey(1f, 0f);
		// Each shift of the vehicle replays every collected shift particle system.
		this.vehicle.OnShifting += delegate
		{
			Play(eVehicleEffect.Shift);
		};
	}

	/// <summary>
	/// Appends to nitroFX and shiftFX rather than replacing them, so those lists must already
	/// exist, as Init creates them.
	/// </summary>
	public void GarageMode(Vehicle v)
	{
		vehicle = v;
		garage = true;
		int count = skidmarks.Count;
		for (int i = 0; i < count; i++)
		{
			skidmarks[i].gameObject.SetActive(false);
		}
		AddNitroAndShiftEffects();
	}

	private void AddNitroAndShiftEffects()
	{
		// A Normal dummy adds its Animation to nitroFX and a ShiftFX dummy adds its ParticleSystem
		// to shiftFX. Either one is skipped if any part installed on the vehicle has its PartID in
		// that dummy's denyingParts.
		ParticleDummy[] dummies = vehicle.GetComponentsInChildren<ParticleDummy>();
		foreach (ParticleDummy particleDummy in dummies)
		{
			if (particleDummy != null && particleDummy.type == ParticleDummy.eParticleType.Normal)
			{
				bool allowed = true;
				foreach (Part addedPart in vehicle.addedParts)
				{
					if (particleDummy.denyingParts.Contains(addedPart.resourceData.PartID))
					{
						allowed = false;
						break;
					}
				}
				if (allowed)
				{
					nitroFX.Add(particleDummy.gameObject.GetComponent<Animation>());
				}
			}
			if (!(particleDummy != null) || particleDummy.type != ParticleDummy.eParticleType.ShiftFX)
			{
				continue;
			}
			bool shiftAllowed = true;
			foreach (Part addedPart2 in vehicle.addedParts)
			{
				if (particleDummy.denyingParts.Contains(addedPart2.resourceData.PartID))
				{
					shiftAllowed = false;
					break;
				}
			}
			if (shiftAllowed)
			{
				shiftFX.Add(particleDummy.gameObject.GetComponent<ParticleSystem>());
			}
		}
	}

	public void Play(eVehicleEffect effect)
	{
		switch (effect)
		{
		// Nitro and Shift go to the collected lists instead of effects, because their enum values
		// (101 and 102) lie past the slots used in effects.
		case eVehicleEffect.Nitro:
		{
			foreach (Animation nFX in nitroFX)
			{
				if (nFX != null)
				{
					nFX.Play("Start");
				}
			}
			break;
		}
		case eVehicleEffect.Shift:
		{
			foreach (ParticleSystem sFX in shiftFX)
			{
				if (sFX != null)
				{
					sFX.Play(true);
				}
			}
			break;
		}
		default:
			effects[(int)effect].Play();
			break;
		}
	}

	/// <summary>
	/// Indexes effects directly by the enum value with no Nitro or Shift branch, so only values
	/// that map to a slot in effects fit here.
	/// </summary>
	public void Play(eVehicleEffect effect, Vector3 localPos)
	{
		effects[(int)effect].transform.localPosition = localPos;
		effects[(int)effect].Play();
	}

	public void Stop(eVehicleEffect effect)
	{
		switch (effect)
		{
		case eVehicleEffect.Nitro:
		{
			foreach (Animation nFX in nitroFX)
			{
				if (nFX != null)
				{
					nFX.Play("Stop");
				}
			}
			break;
		}
		case eVehicleEffect.Shift:
		{
			foreach (ParticleSystem sFX in shiftFX)
			{
				if (sFX != null)
				{
					sFX.Stop(true);
				}
			}
			break;
		}
		default:
			effects[(int)effect].Stop();
			break;
		}
	}

	public void PlayBarrierHitParticle(Vector3 pos)
	{
		if (!(barrierHitParticle == null))
		{
			barrierHitParticle.transform.position = pos;
			ParticleSystem[] particles = barrierHitParticles;
			foreach (ParticleSystem particleSystem in particles)
			{
				if (!(particleSystem == null))
				{
					// Pushes particles along local z in proportion to the vehicle's forward speed.
					// At velocity.z = 50, z velocity is a constant 40 and the speed limit starts
					// at 7.5, easing to 0 over the particle's life through curve2.
					ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime = particleSystem.velocityOverLifetime;
					velocityOverLifetime.enabled = true;
					velocityOverLifetime.space = ParticleSystemSimulationSpace.Local;
					velocityOverLifetime.z = new ParticleSystem.MinMaxCurve(vehicle.vehiclePhysics.velocity.z * 0.8f, curve);
					ParticleSystem.LimitVelocityOverLifetimeModule limitVelocityOverLifetime = particleSystem.limitVelocityOverLifetime;
					limitVelocityOverLifetime.enabled = true;
					limitVelocityOverLifetime.limit = new ParticleSystem.MinMaxCurve(vehicle.vehiclePhysics.velocity.z * 0.15f, curve2);
				}
			}
			barrierHitParticle.Play();
		}
	}

	public void PlayCarHitParticle(Vector3 pos)
	{
		if (!(carHitParticle == null))
		{
			carHitParticle.transform.position = pos;
			// The push is 1.3 times forward speed, shaped by carHitForceCurve; at velocity.z = 20
			// the multiplier is 26.
			ParticleSystem.MinMaxCurve zacc = new ParticleSystem.MinMaxCurve(vehicle.vehiclePhysics.velocity.z * 1.3f, carHitForceCurve);
			ParticleSystem[] particles = carHitParticles;
			foreach (ParticleSystem particleSystem in particles)
			{
				ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime = particleSystem.velocityOverLifetime;
				velocityOverLifetime.z = zacc;
			}
			carHitParticle.Play();
		}
	}

	public void PlayCrusherHitParticle()
	{
		if (!(crusherHitParticle == null))
		{
			crusherHitParticle.Play();
		}
	}

	public void StopCrusherHitParticle()
	{
		if (!(crusherHitParticle == null))
		{
			crusherHitParticle.Stop();
		}
	}

	public void EmitSkidMarks(bool emit)
	{
		foreach (Trail skidmark in skidmarks)
		{
			skidmark.Emit = emit;
		}
	}

	public void SetSoftShadow(float y, float distY, float angleX)
	{
		if (softShadow != null)
		{
			softShadow.Set(y, distY, angleX, false);
		}
	}

	public List<ParticleSystem> GetWheelSmokes()
	{
		return wheelSmokes;
	}

	public void AddWheelSmoke(Transform wheel, int side, Road.eType type)
	{
		// Garage vehicles never get wheel smoke.
		if (garage)
		{
			return;
		}
		ParticleSystem leftSmoke = null;
		ParticleSystem rightSmoke = null;
		// Winter overrides the road type. A road type not handled below leaves both prefabs null,
		// and the method then returns without creating anything.
		if (CGame.isWinter)
		{
			leftSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeLeft_winter");
			rightSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeRight_winter");
		}
		else
		{
			switch (type)
			{
			case Road.eType.desert:
				leftSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeLeft_desert");
				rightSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeRight_desert");
				break;
			case Road.eType.forest:
				leftSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeRight_city");
				rightSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeRight_city");
				break;
			case Road.eType.urban:
				leftSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeRight_city");
				rightSmoke = Resources.Load<ParticleSystem>("zfx_TireSmokeRight_city");
				break;
			}
		}
		if (leftSmoke == null || rightSmoke == null)
		{
			return;
		}
		ParticleSystem smoke;
		// Only -1 selects the left prefab; any other side value uses the right one.
		if (side == -1)
		{
			smoke = Object.Instantiate(leftSmoke, base.transform);
		}
		else
		{
			smoke = Object.Instantiate(rightSmoke, base.transform);
		}
		// The instance is parented to this object and placed at the wheel's local position.
		smoke.transform.localPosition = wheel.localPosition;
		// Vehicle ID 3 has its smoke turned 180 degrees about Y.
		if (vehicle != null && vehicle.vehicleID == 3)
		{
			smoke.transform.Rotate(0f, 180f, 0f);
		}
		wheelSmokes.Add(smoke);
	}

	public void ClearWheelSmokes()
	{
		// When set, the smokes survive and the list keeps them.
		if (DontClearWheelSmokes)
		{
			return;
		}
		for (int i = 0; i < wheelSmokes.Count; i++)
		{
			Object.Destroy(wheelSmokes[i].gameObject);
		}
		wheelSmokes.Clear();
	}

	public void EnableWheelSmokes(bool e)
	{
		Debug.Log("EnableWheelSmokes - " + e, null);
		// Acts only on a change of state. Because wheelSmokeEnabled starts false, a first call
		// with false does nothing. Smokes added while enabled are not started until the state
		// toggles.
		if (wheelSmokeEnabled == e)
		{
			return;
		}
		wheelSmokeEnabled = e;
		for (int i = 0; i < wheelSmokes.Count; i++)
		{
			if (wheelSmokeEnabled)
			{
				wheelSmokes[i].Play(true);
			}
			else
			{
				wheelSmokes[i].Stop(true);
			}
		}
	}

	public void StartFireGround()
	{
		fires = 0;
		fireTimer = 0f;
		fire = true;
	}

	public void SetOnFire(bool b)
	{
		// Turning fire off destroys the current instance, if any; the carFire reference itself is
		// left as it is.
		if (!b)
		{
			if (carFire != null)
			{
				Object.Destroy(carFire.gameObject);
			}
			return;
		}
		VehicleResourceData resourceData = VehicleResourceData.GetVehicleResourceDataByVehicleID(vehicle.vehicleID);
		// A vehicle with no asset bundle gets its fire from Resources under its vehicleID folder.
		// Otherwise the fire is loaded from the bundle. Either way it is placed under
		// carFireParent.
		if (resourceData.AssetBundleName == null || resourceData.AssetBundleName == string.Empty)
		{
			// Random.Range with int arguments excludes the upper bound, so the variant suffix is
			// _01, _02 or _03.
			string path = "FireFXs/" + vehicle.vehicleID + "/zfx_FireCarAfterDeath_0" + Random.Range(1, 4);
			carFire = Object.Instantiate(Resources.Load<ParticleSystem>(path), carFireParent);
		}
		else
		{
			string assetName = "zfx_FireCarAfterDeath_0" + Random.Range(1, 4);
			GameObject original = AssetBundleManager.LoadResource<GameObject>(assetName, resourceData.AssetBundleName, false);
			carFire = Object.Instantiate(original, carFireParent).GetComponent<ParticleSystem>();
		}
		if (!(carFire == null))
		{
			// The fire sits at the origin of carFireParent.
			carFire.transform.localPosition = V3.zero;
		}
	}

	public void PlayPowerupEffect(RoadObject.eRoadObjectType type)
	{
		// Each pickup swaps the overlay material and then plays its own clip: fuel uses clip 02,
		// repair kit uses armor with 01, nitro uses beast with 04, and supply crate uses ammo with
		// 03. Any other type changes nothing.
		switch (type)
		{
		case RoadObject.eRoadObjectType.powerup_fuel:
			powerupEffects.renderer.material = fuelEffectMaterial;
			powerupEffects.GetComponent<Animation>().Play("Car_Item_Pickup_02");
			break;
		case RoadObject.eRoadObjectType.powerup_repairkit:
			powerupEffects.renderer.material = armorEffectMaterial;
			powerupEffects.GetComponent<Animation>().Play("Car_Item_Pickup_01");
			break;
		case RoadObject.eRoadObjectType.powerup_nitro:
			powerupEffects.renderer.material = beastEffectMaterial;
			powerupEffects.GetComponent<Animation>().Play("Car_Item_Pickup_04");
			break;
		case RoadObject.eRoadObjectType.supply_crate:
			powerupEffects.renderer.material = ammoEffectMaterial;
			powerupEffects.GetComponent<Animation>().Play("Car_Item_Pickup_03");
			break;
		}
	}

	public void SetEngineSmoke(bool b)
	{
		// Hiding is immediate, but showing waits for the coroutine. A false that arrives during
		// the wait does not stop the coroutine, so the smoke still appears once the wait ends.
		if (!b)
		{
			engineSmoke.SetActive(false);
		}
		else
		{
			StartCoroutine(DelayEngineSmoke());
		}
	}

	private IEnumerator DelayEngineSmoke()
	{
		yield return new WaitForSeconds(0.513f);
		// Activates only if the smoke is not already active in the hierarchy.
		if (!engineSmoke.activeInHierarchy)
		{
			engineSmoke.SetActive(true);
		}
	}

	public void Update()
	{
	}
}
