/*
 * Explosive barrel built on the road object base. In turret mode Init halves its health and adds a
 * highlight, and Activate shrinks its explosion and finds a child AudioSource that plays when the
 * barrel is spotted. Vehicle and other non-excluded hits, or lethal bullet damage, call Explode,
 * which shakes the camera, pushes the vehicle, plays effects, explodes nearby road objects and
 * deactivates the barrel.
 */
using UnityEngine;

public class RoadObject_Barrel : RoadObject
{
	public GameObject model;
	AudioSource audio;
	public Randomizer randomizer;
	public LmUpdater lmUpdater;

	/// <summary>
	/// Defaults used outside turret mode; Activate sets both to 10 in turret mode and nothing sets
	/// them back afterwards.
	/// </summary>
	private float explosionForce = 80;
	private float explosionRadius = 150;

	private ParticleSystem nightLights;

	protected override void Init()
	{
		base.Init();

		if (GameLogic.Instance != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
		{
			// Halved health, for example 100 becomes 50, also becomes startHealth, so every later
			// Activate restores the halved value.
			health = health / 2;
			startHealth = health;

			GameObject highlight = Instantiate<GameObject>(Resources.Load<GameObject>("Barrel_HighLight"), transform);
			highlight.transform.localPosition = V3.zero;
			highlight.transform.localScale = new Vector3(0.88f, 0.88f, 0.88f);
			highlight.transform.localRotation = V4.identity;
		}
	}

	public override void Activate()
	{
		base.Activate();

		randomizer.Init();
		lmUpdater.SetLM(true);

        // Night lights appear in night modes or when the weather asks for night effects; otherwise
        // any existing lights are destroyed.
        if(GameLogic.Instance.gameMode.IsNight)
        {
            EnableNightLights();
        }
        else if(Weather.Instance.NeedNightEffects)
        {
            EnableNightLights();
        }
        else
        {
            DisableNightLights();
        }

		if (GameLogic.Instance.gameMode.LevelMode == eLevelMode.turret)
		{
			explosionForce = 10;
			explosionRadius = 10;
			audio = GetComponentInChildren<AudioSource>(true);
		}
	}

	private void EnableNightLights()
	{
		// Created once and reused across activations until DisableNightLights destroys it.
		if(nightLights == null)
		{
			nightLights = Instantiate<ParticleSystem>(Resources.Load<ParticleSystem>("BarrelNightLights"), this.transform);
		}

		nightLights.transform.localPosition = new Vector3(0, 1.98f, 0);
		nightLights.transform.localEulerAngles = new Vector3(-90, 0, 0);
	}

	private void DisableNightLights()
	{
        if(nightLights != null)
        {
            Destroy(nightLights.gameObject);
        }
        nightLights = null;
	}

	public override void OnHit(eCollisionObject oType, Vector3 hitPosition)
	{
		if (oType == eCollisionObject.vehicle)
		{
			GameLogic.Instance.vehicle.OnCollideRoadObject(type);
		}

		// The barrel does not explode for strikers, standing objects, explosion force, zombies or
		// default contacts, but does for anything else, such as vehicles, moving cars, fat zombies
		// and slicers.
		if (oType != eCollisionObject.striker
			&& oType != eCollisionObject.standingObject
			&& oType != eCollisionObject.explosion_force
			&& oType != eCollisionObject.zombie
			&& oType != eCollisionObject.zombieNormal
			&& oType != eCollisionObject.defaultObject)
			Explode();
	}

	public override void OnSpotted()
	{
		base.OnSpotted();

		if (User.IsSoundEnabled && audio != null)
			audio.Play();
	}

	public override void OnHitByBullet(float damage)
	{
		if (!isActive)
			return;

		DoDamage(damage);

		// DoDamage sets isHit once health reaches zero, so the explosion and the shooting rewards
		// follow only from the killing shot.
		if (isHit)
		{
			Explode(true);
			MissionSystem.OnEvent(Mission.eType.ShootXExplosives, 1);
			GameLogic.Instance.AddBarrelsExploded();

			GameLogic.Instance.AddAchievementProgress(eAchievement.ShootBarrels_Level1, 1);
			GameLogic.Instance.AddAchievementProgress(eAchievement.ShootBarrels_Level2, 1);
			GameLogic.Instance.AddAchievementProgress(eAchievement.ShootBarrels_Level3, 1);
		}
	}

	private void Explode(bool byBullet = false)
	{
		// Must run before Deactivate, because RemoveZombieMarker may reset useZombieMarker to 0.
		if (useZombieMarker > 0)
			MissionSystem.OnEvent(Mission.eType.DestroySomeMarkedBarrels, 1);

		CameraLogic.Instance.OnExplosion(transform.position);

		GameLogic.Instance.vehicle.vehiclePhysics.OnExplosion(transform.position, explosionRadius, explosionForce);

		SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Explosion_Barrel_01, transform.position, 2, 1);
		RoadObjectGenerator.Instance.ExplodeObjectsInRadius(transform.position, explosionRadius, explosionForce, false, byBullet);
		ParticleManager.Instance.MakeParticle(eParticle.BarrelExplosion, transform.position + Vector3.up * 2, Quaternion.identity);

		Deactivate();
	}

	public override void OnExploded(Vector3 dir, float force, bool asShoot)
	{
		if (isHit) return;

		if (force < 20)
			return;
	}

	/// <summary>
	/// Night lights and the marker are removed before the base Deactivate, and the audio is stopped
	/// after it.
	/// </summary>
	public override void Deactivate()
	{
        DisableNightLights();
		RemoveZombieMarker();
		base.Deactivate();

		if (audio != null)
			audio.Stop();
	}
}
