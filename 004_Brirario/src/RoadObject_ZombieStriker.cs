/*
 * A road obstacle that, once spotted, moves at a fixed speed along negative z and explodes when
 * the vehicle hits it or bullets kill it, pushing the vehicle and nearby road objects away.
 * Activate resets the state for each use. OnSpotted starts the animation, the sound and the HUD
 * warning. FixedUpdate drives the rigidbody and plays a single shout when the vehicle is near.
 * OnHitByBullet applies damage and, once isHit is true, passes into OnHit, which reports missions
 * and score, spawns effects and deactivates the striker.
 */
using System;
using UnityEngine;

public class RoadObject_ZombieStriker : RoadObject
{
	public Animation actor;

	public SkinnedMeshRenderer smr;

	public AudioSource audio;

	private bool shouted;

	public LmUpdater lmUpdater;

	private Rigidbody rb;

	public SoftShadow_Striker shadow;

	public GameObject hatParent;

	private float explosionForce = 30f;

	private float explosionRadius = 80f;

	private float speed = 40f;

	private Vector3 _speedVector;

	public override void Activate()
	{
		base.Activate();
		// Strikers without an Animation get a random yaw. Animated ones start at identity, which
		// FixedUpdate keeps while they move.
		this.tr.rotation = ((!(this.actor != null)) ? Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) : Quaternion.identity);
		this.rb = base.GetComponent<Rigidbody>();
		// Cleared so the proximity shout in FixedUpdate can fire once per activation.
		this.shouted = false;
		this.lmUpdater.SetLM(true);
		if (this.hatParent != null)
		{
			// The hat shows only when Christmas content is enabled and the game is in winter.
			this.hatParent.SetActive(GameDatas.holidayContentsEnabled.isChristmas && CGame.isWinter);
		}
		// With speed 40 this is (0, 0, -40).
		this._speedVector = new Vector3(0f, 0f, -this.speed);
	}

	public override void OnSpotted()
	{
		base.OnSpotted();
		if (this.actor != null)
		{
			this.actor.enabled = true;
		}
		if (User.IsSoundEnabled)
		{
			this.audio.Play();
		}
		// No warning in challenge mode, or when game logic or its HUD is absent.
		if (GameLogic.Instance != null && GameLogic.Instance.hud != null && GameLogic.Instance.gameMode.LevelMode != eLevelMode.challenge)
		{
			GameLogic.Instance.hud.PlayStrikerWarning();
		}
	}

	public override void OnHitByBullet(float damage)
	{
		// A striker that is already dead ignores further bullets, so they grant no rewards again.
		if (this.health <= 0f)
		{
			return;
		}
		base.DoDamage(damage);
		// The kill, stats and achievements below run only if isHit is true after the damage.
		if (this.isHit)
		{
			this.OnHit(RoadObject.eCollisionObject.bullet, base.transform.position);
			Weapon equipedWeapon = GameLogic.Instance.vehicle.GetEquipedWeapon();
			VehiclePhysics vehiclePhysics = GameLogic.Instance.vehicle.vehiclePhysics;
			if (!vehiclePhysics.IsInBeastMode)
			{
				// Scaled by the weapon's percentage bonus: BeastModePlus 50 gives 1.5 times the
				// base progress.
				vehiclePhysics.AddBeastModeProgress(GameDatas.GL_ADDBEASTMODE_SHOT_ZOMBI_STRIKER * (1f + equipedWeapon.BeastModePlus / 100f), base.transform.position, false);
			}
			GameLogic.Instance.AddShootZombies();
			MissionSystem.OnEvent(Mission.eType.ShootXZombies, 1f, true, false);
			MissionSystem.OnEvent(Mission.eType.ShootXStriker, 1f, true, false);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Kill_Zombie_Level3, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.Shoot_Zombie_Level3, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.KillStriker_Level1, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.KillStriker_Level2, 1f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.KillStriker_Level3, 1f);
		}
	}

	public override void OnHit(RoadObject.eCollisionObject oType, Vector3 hitPosition)
	{
		// The marker state is read on entry, before base.OnHit and Deactivate run.
		bool flag = this.useZombieMarker > 0;
		if (oType == RoadObject.eCollisionObject.vehicle)
		{
			// The side comes from the sign of x, so x = 0 counts as the right side.
			if (base.transform.position.x < 0f)
			{
				MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1f, true, false);
				MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1f, true, false);
			}
			else
			{
				MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1f, true, false);
				MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1f, true, false);
			}
			Vector3 position = this.tr.position;
			GameLogic.Instance.vehicle.OnCollideRoadObject(base.type);
			GameLogic.Instance.vehicle.vehiclePhysics.OnExplosion(position, this.explosionRadius, this.explosionForce);
			VehiclePhysics vehiclePhysics = GameLogic.Instance.vehicle.vehiclePhysics;
			// A vehicle kill while the vehicle is airborne also scores as a jump.
			if (vehiclePhysics != null && !vehiclePhysics.IsGrounded)
			{
				ScoreManager.Instance.OnZombieJumped();
			}
		}
		if (oType == RoadObject.eCollisionObject.bullet)
		{
			if (base.transform.position.x < 0f)
			{
				MissionSystem.OnEvent(Mission.eType.KillXzombiesLeftSide, 1f, true, false);
				MissionSystem.OnEvent(Mission.eType.DontKillZombiesLeftSide, -1f, true, false);
			}
			else
			{
				MissionSystem.OnEvent(Mission.eType.KillXzombiesRightSide, 1f, true, false);
				MissionSystem.OnEvent(Mission.eType.DontKillZombiesRightSide, -1f, true, false);
			}
			GameLogic.Instance.vehicle.vehiclePhysics.OnExplosion(this.tr.position, this.explosionRadius, this.explosionForce);
			ScoreManager.Instance.OnZombieShot();
			// About a 10% chance of also scoring a headshot.
			if (UnityEngine.Random.value < 0.1f)
			{
				ScoreManager.Instance.OnZombieHeadshot();
			}
		}
		// Only vehicle and bullet hits detonate. The explosion_force hit that OnExploded sends
		// matches none of these branches and does nothing here.
		if (oType == RoadObject.eCollisionObject.vehicle || oType == RoadObject.eCollisionObject.bullet)
		{
			base.OnHit(oType, hitPosition);
			ParticleManager.Instance.MakeParticle(eParticle.StrikerExplosion, this.tr.position, Quaternion.identity);
			SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Explosion_Striker_01, base.transform.position, 4, 1);
			CameraLogic.Instance.OnExplosion(this.tr.position);
			CameraBlood.instance.PlayLotsOfBloodShot();
			// The final argument is true only for bullet kills.
			RoadObjectGenerator.Instance.ExplodeObjectsInRadius(this.tr.position, this.explosionRadius, this.explosionForce, true, oType == RoadObject.eCollisionObject.bullet);
			if (this.actor != null)
			{
				this.actor.enabled = false;
			}
			this.Deactivate();
			MissionSystem.OnEvent(Mission.eType.AvoidAllStrikers, -1f, true, false);
			GameLogic.Instance.AddKill(1);
			if (flag)
			{
				MissionSystem.OnEvent(Mission.eType.KillSomeMarkedZombies, 1f, true, false);
			}
			ScoreManager.Instance.OnZombieKilled();
		}
	}

	/// <summary>
	/// Called from the animation trigger collider. Default and standing objects blend into "hit2",
	/// zombies into "hit1", and any other type plays nothing.
	/// </summary>
	public void OnHitAnimation(RoadObject.eCollisionObject oType)
	{
		if (this.actor != null)
		{
			switch (oType)
			{
			case RoadObject.eCollisionObject.defaultObject:
			case RoadObject.eCollisionObject.standingObject:
				this.actor.Blend("hit2", 10f);
				break;
			case RoadObject.eCollisionObject.zombie:
				this.actor.Blend("hit1", 10f);
				break;
			}
		}
	}

	public override void OnExploded(Vector3 dir, float force, bool asShoot)
	{
		// Makes the chain explosion count only once per striker.
		if (this.isHit)
		{
			return;
		}
		this.isHit = true;
		this.OnHit(RoadObject.eCollisionObject.explosion_force, base.transform.position);
		if (asShoot)
		{
			GameLogic.Instance.AddShootZombies();
			MissionSystem.OnEvent(Mission.eType.ShootXZombies, 1f, true, false);
			MissionSystem.OnEvent(Mission.eType.ShootXStriker, 1f, true, false);
		}
	}

	private void FixedUpdate()
	{
		// While spotted, velocity is overwritten on every physics step and rotation is pinned, so
		// collisions cannot push or turn the striker.
		if (this.isSpotted && this.actor != null)
		{
			this.rb.velocity = this._speedVector;
			this.rb.rotation = V4.identity;
			this.shadow.CalcShadow();
		}
		// 3600 is 60 squared, so the check passes within 60 units of the vehicle. It triggers at
		// most once per activation, with a 70% chance of sound.
		if (this.isActive && !this.shouted && GameLogic.Instance != null && GameLogic.Instance.vehicle != null && Vector3.SqrMagnitude(GameLogic.Instance.vehicle.transform.position - base.transform.position) < 3600f)
		{
			this.shouted = true;
			if (User.IsSoundEnabled && UnityEngine.Random.value < 0.7f)
			{
				AudioSource audioSource = SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_zombiestrikershouts_01, base.transform.position, 4, 1);
				if (audioSource != null)
				{
					// Parented so the shout follows the moving striker.
					audioSource.transform.parent = base.transform;
				}
			}
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		// Stops the looping approach sound started in OnSpotted.
		this.audio.Stop();
	}
}
