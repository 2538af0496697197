/*
 * A roadside zombie stands idle, faces the approaching vehicle, leaps onto a free side slot on it,
 * and then repeatedly pulls the vehicle until it is knocked off or killed. UpdateObject drives a
 * small state field: in state 0 CheckDistance watches for the vehicle to come within the jump
 * window and calls SetState(1). That starts the AttachJumperToVehicle coroutine, which either
 * returns to state 0 or settles into state 2, where PullTarget runs each update. Hits, explosions
 * and deactivation all go through RemoveJumperFromVehicle, which detaches from the slot, parks the
 * state at 10 and throws the ragdoll.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RoadObject_ZombieJumper : RoadObject_ZombieNormal 
{
	
	/// <summary>
	/// Besides the listed values, RemoveJumperFromVehicle sets 10, which no branch of UpdateObject
	/// handles, so a detached jumper stops checking distance and pulling.
	/// </summary>
	private int state = 0;		// 0: running, 1: attach anim, 2: attached
	/// <summary>
	/// Vehicle slot returned by AttachZombie; non-null exactly while hanging on the vehicle, and
	/// used by UpdateObject for zPos.
	/// </summary>
	private ZombieSlot dest = null;
	private float jumpSpeed = 10f;
	private float runSpeed = 0f;
	private Vector3 runDir = Vector3.zero;
	private Vector3 startPos = Vector3.zero;
	private float startTime = 0f;
	private float jumpT = 0f;
	/// <summary>
	/// Countdown in seconds to the next pull while attached; SetState(2) and each pull reset it to
	/// a random value.
	/// </summary>
	private float pullTime = 1.5f;
	/// <summary>
	/// Time.time until which the pull animation is treated as running, which blocks the filler
	/// Attack01 animation in PullTarget.
	/// </summary>
	private float pullAnimEndTime = 0f;
	
	public ParticleSystem leftWarning;
	public ParticleSystem rightWarning;
	
	private bool forceKill = false;
	
	private AudioSource as2 = null;
	
	/// <summary>
	/// Keeps the marker from being recreated once the jumper hangs on the vehicle; SetState(2)
	/// removes it.
	/// </summary>
	public override void CreateZombieMarker ()
	{
		if (state == 2)
			return;
		
		base.CreateZombieMarker ();
	}
	
	/// <summary>
	/// Always chooses the idle pose at a random start time with zero speed, and resizes a box
	/// collider to height 2.5 centred at 1.25 so it rests on the ground.
	/// </summary>
	protected override void SetRandomAnimation()
	{
		float r = UnityEngine.Random.value;
		float y = 2.5f;
		{
			actor["zombie_idle"].time = UnityEngine.Random.Range(0f, actor["zombie_idle"].length - 0.1f);
			actor.Play("zombie_idle");
			speed = 0.0f;			
			
			if (collider is BoxCollider)
			{
				BoxCollider bc = (BoxCollider)collider;
				bc.size = new Vector3 (bc.size.x, y, bc.size.z);
				bc.center = new Vector3 (bc.center.x, y / 2.0f, bc.center.z);
			}
		}
		
		walkVel = walkDir * speed;

		state = 0;
		
		if (speed > 0f && shadow != null) 
		{
			shadow.CalcShadow(bip0.position, true);
		}
	}
	
	/// <summary>
	/// Vehicle or slicer contact is ignored when the jumper is more to the side than in front or
	/// behind (x offset larger than z offset), and also while jumping or attached, so only head-on
	/// hits count.
	/// </summary>
	public override void OnHit (eCollisionObject oType, Vector3 hitPosition)
	{
		if (ragdollMode || die_animation)
			return;

		if (!forceKill)
		{
			if (oType == eCollisionObject.vehicle || oType == eCollisionObject.part_slicer)
			{
				if (Mathf.Abs(GameLogic.Instance.vehicle.transform.position.z - transform.position.z) < Mathf.Abs(GameLogic.Instance.vehicle.transform.position.x - transform.position.x))
					return;
			}
		
			if (oType == eCollisionObject.vehicle || oType == eCollisionObject.part_slicer)
			{
				if (state == 2 || state == 1)
					return;
			}
		}
		
		

		// An explosion while attached counts as a scrape-off here, and the death branch below
		// skips that case so it is not counted twice.
		if (oType == eCollisionObject.explosion_force)
		{
			if (state == 2)
			{
				MissionSystem.OnEvent(Mission.eType.ScrapeOffZombies, 1.0f, true);
				GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level1, 1.0f);
				GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level2, 1.0f);
				GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level3, 1.0f);
			}
		}
		
		if (oType == eCollisionObject.vehicle)
		{
			if (User.IsGoreModeEnabled)
			{
				ParticleManager.Instance.CreateParticle(eParticle.JumperExplode, transform.position, Quaternion.identity);
				
				Deactivate();
			}
			
			if (health <= 0f)
				MissionSystem.OnEvent(Mission.eType.DontKillGrabberZombies, -1f, true);
		}
		
		
		// Any other hit on an attached jumper cancels a pending pull and plays a hit reaction. In
		// state 2 it also deals 100 times (1 + zombieHP); for example, zombieHP 0.5 gives 150
		// damage.
		if (oType != eCollisionObject.standingObject || dest != null)
		{
			if (oType != eCollisionObject.zombieNormal && oType != eCollisionObject.zombie && oType != eCollisionObject.vehicle && isAttached)
			{
				abortPull = true;
				pullAnimEndTime = 0f;
			
				float mult = 1f + GameLogic.Instance.gameMode.zombieHP;
				
				if (state == 2)
				{					
					DoDamage(100f * mult);
				}				
				
				ParticleManager.Instance.MakeParticle(eParticle.ZombieHit, transform.position, Quaternion.identity);
				AudioSource splashSound = SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_Hit_Splash_Zombie_01, transform.position);
				
				// as2 is only filled once, so the hit voice is not restarted while an earlier one
				// is still referenced.
				if (as2 == null)
					as2 = SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Jumper_Voice_Hit_01, transform.position, 3);
				
				if (splashSound != null)
					splashSound.transform.parent = this.transform;
				
				if (as2 != null)
					as2.transform.parent = this.transform;
				
				if (UnityEngine.Random.value < 0.5f)
				{
					actor.CrossFade("Hit01", 0.1f);
					actor.CrossFadeQueued("Hanging", 0.1f);
				}
				else
				{
					if (this.transform.position.x < GameLogic.Instance.vehicle.transform.position.x)
						actor.CrossFade("HitLeft", 0.1f);
					else
						actor.CrossFade("HitRight", 0.1f);
					actor.CrossFadeQueued("Hanging", 0.1f);
				}
			}
		}
		
		if (forceKill)
		{
			DoDamage(10000f);
		}

		// On death, pending coroutines such as the delayed pull and the scream loop are stopped
		// before detaching. This keeps them from acting on a ragdoll.
		if (health <= 0)
		{
			StopAllCoroutines();
			
			bool attached = false;
			
			if (dest != null)
			{
				if (oType != eCollisionObject.explosion_force || state != 2)
				{
					MissionSystem.OnEvent(Mission.eType.ScrapeOffZombies, 1.0f, true);
					GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level1, 1.0f);
					GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level2, 1.0f);
					GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level3, 1.0f);
				}
				
				RemoveJumperFromVehicle();
				
				attached = true;
			}
			
			dest = null;
			
			if (actor != null)
				actor.enabled = false;
			
			if (attached)
			{
				RagdollMode(true);
				// Adds an upward impulse scaled by the vehicle's forward speed on top of the
				// forward impulse applied by RemoveJumperFromVehicle.
				bip0.GetComponent<Rigidbody>().AddForce(Vector3.up * 10f * GameLogic.Instance.vehicle.vehiclePhysics.velocity.z, ForceMode.Impulse);
			}
		}
		
		forceKill = false;
		
		base.OnHit(oType, hitPosition);
		
	}
	
	/// <summary>
	/// In gore mode, a fatal bullet bursts the body instead of leaving a corpse.
	/// </summary>
	public override void OnHitByBullet (float damage)
	{
		base.OnHitByBullet (damage);
		
		if (health <= 0f && User.IsGoreModeEnabled)
		{
			ParticleManager.Instance.CreateParticle(eParticle.JumperExplode, transform.position, Quaternion.identity);
						
			Deactivate();
		}
	}
	
	/// <summary>
	/// Each call that leaves health at or below zero reports -1 to the mission, including repeat
	/// calls on an already dead jumper.
	/// </summary>
	public override void DoDamage (float damage)
	{
		base.DoDamage (damage);
		
		if (health <= 0f)
			MissionSystem.OnEvent(Mission.eType.DontKillGrabberZombies, -1f, true);
	}
	
	/// <summary>
	/// Scrape-off credit is given before the lethal damage because base.OnExploded and death can
	/// change what counts as attached.
	/// </summary>
	public override void OnExploded (Vector3 dir, float force, bool asShoot)
	{
		if (state == 2)
		{
			MissionSystem.OnEvent(Mission.eType.ScrapeOffZombies, 1.0f, true);
			GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level1, 1.0f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level2, 1.0f);
			GameLogic.Instance.AddAchievementProgress(eAchievement.ScrapeOffGrabber_Level3, 1.0f);
		}
		
		base.OnExploded (dir, force, asShoot);
		
		DoDamage(9999999.0f);
		
		if (User.IsGoreModeEnabled)
		{
			ParticleManager.Instance.CreateParticle(eParticle.JumperExplode, transform.position, Quaternion.identity);
			
			Deactivate();
		}
	}
	
	public bool isAttached = false;
	bool abortPull = false;
	
	/// <summary>
	/// Movement and turning are only scripted here while no ragdoll exists. Turning toward the
	/// vehicle only happens while the jumper is more than 20 units ahead of it in z.
	/// </summary>
	void LateUpdate()
	{
		if (die_animation)
			return;
		
		if (!hasRagDollMode)
		{
			if (speed > 0f && isSpotted)
			{
				rb.MovePosition(rb.position + walkVel * Time.deltaTime);
			}
			
			if (attackState > 0 && GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
			{
				if (transform.position.z - GameLogic.Instance.vehicle.transform.position.z > 20f)
				{
					rb.MoveRotation(Quaternion.Lerp(rb.rotation, Quaternion.LookRotation(GameLogic.Instance.vehicle.transform.position - rb.position), Time.deltaTime * 5f));
					
					if (shadow != null)
						shadow.CalcShadow(bip0.position, true);
				}
			}
		}
		
		// The one-time roar at z distance under 50 switches the jumper into attack state and marks
		// it as screamed.
		if (roarState == 0)
		{
			if (Mathf.Abs(transform.position.z - GameLogic.Instance.vehicle.transform.position.z) < 50f)
			{
				roarState = 1;
				attackState = 1;			// set attack state
				screamed = true;
				AudioSource voice = SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_zombievoices_02, transform.position, 11);
				if (voice != null)
					voice.transform.parent = this.transform;
			}
		}
	}
	
	public override void UpdateObject()
	{
		// While attached, zPos follows the slot on the vehicle instead of the jumper's own
		// transform.
		zPos = dest == null ? (transform.position.z) : dest.transform.position.z;
		base.UpdateObject();
		// Refreshed every update, so damage timing in the base class always sees the jumper as
		// just hit.
		lastDamageTime = Time.time;

		if (state == 0 && runSpeed == 0)
		{
			if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
			{
				transform.LookAt(GameLogic.Instance.vehicle.transform);
			
				shadow.CalcShadow(transform.position, true);				
			}
		}
		
		switch (state)
		{
		case 0:
			CheckDistance();
			break;
		
		case 2:
			PullTarget();
			shadow.CalcShadow(transform.position, true);
			break;
		}
	}
	
	/// <summary>
	/// Jumping is only allowed during a running game, with a vehicle present and not in beast mode.
	/// </summary>
	bool CanJumpToVehicle()
	{
		return (
			GameLogic.Instance != null &&
			GameLogic.Instance.State == GameLogic.eState.inprogress &&
			GameLogic.Instance.vehicle != null &&
			!GameLogic.Instance.vehicle.vehiclePhysics.IsInBeastMode
			);
	}
	
	private void CheckDistance()
	{
		if (GameLogic.Instance == null || !CanJumpToVehicle())
			return;
	
		Vector3 a = transform.position;
		Vector3 b = GameLogic.Instance.vehicle.transform.position;
		Vector3 c = b - a;
		float distance = c.magnitude;
		float xdif = Mathf.Abs(a.x - b.x);
		float zdif = a.z - b.z;
		
		// Leads the vehicle by distance/40 seconds; for example, 20 units away aims at the
		// position predicted 0.5 s ahead.
		float predictionTime = distance / 40f;		
		Vector3 predictedPosition = GameLogic.Instance.vehicle.vehiclePhysics.GetPredictedPosition(predictionTime);

		runDir = (predictedPosition - tr.position).normalized;
		runDir.y = 0;
				
		// Jump window: 3 to 10 units to the side and 2 to 20 units ahead of the vehicle in z. The
		// bool passed on is true when the jumper is left of the vehicle.
		if (xdif < 10 && xdif > 3 && zdif < 20 && zdif > 2 && !isAttached)
		{
			if (GameLogic.Instance.vehicle.vehicleModel.HasZombieSlot(transform.position.x < GameLogic.Instance.vehicle.transform.position.x))
			{
				isAttached = true;
				SetState(1);
			}
		}		
	}
	
	/// <summary>
	/// Restarts itself after the clip length plus 2 to 5 seconds, and ends as soon as no audio
	/// source is returned.
	/// </summary>
	IEnumerator IE_CrazyScreaming()
	{
		AudioSource aS = SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Jumper_Voice_Crazy_01, transform.position, 4);
		
		if (aS != null)
		{
			aS.transform.parent = this.transform;
			
			yield return new WaitForSeconds(aS.clip.length + UnityEngine.Random.Range(2f, 5f));
			
			StartCoroutine(IE_CrazyScreaming());
		}
	}
	
	
	private IEnumerator AttachJumperToVehicle()
	{
		speed = 0f;
		actor.CrossFade("Jump", 0.1f);
		
		yield return new WaitForSeconds(0.2f);
		
		// The 0.2 s wait lets the jump animation start before the jumper snaps into the slot. A
		// null slot sends it back to state 0.
		dest = GameLogic.Instance.vehicle.vehicleModel.AttachZombie(this, transform.position.x < GameLogic.Instance.vehicle.transform.position.x);
		
		if (dest != null)
		{
			
			Util.CallWithDelay(0.2f, () =>
			{
				Debug.Log ("felugrott");
				actor.CrossFadeQueued("Hanging", 0.1f);
				SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Jumper_Attack_01, transform.position, 4);
				
				if (UnityEngine.Random.value < 1f)
					StartCoroutine(IE_CrazyScreaming());
			});
		
			
			
			// Lerping from the current local pose with t growing to 1 over about a second lands
			// exactly on the slot origin at t = 1.
			float t = 0f;
			
			while (t < 1)
			{
				t += Time.deltaTime * 1f;
				t = Mathf.Clamp01(t);
			
				transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.zero, t);
				transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.identity, t);
			
				shadow.CalcShadow(transform.position, true);
			
				yield return 0;
			}
			
			// The jumper tutorial is shown only if it was never completed and no other tutorial is
			// active.
			if (!User.Me.IsCompletedTutorial(MenuTutorial.eID.jumpeZombie) && User.Me.ActualTutorialId == MenuTutorial.eID.None)
			{
				User.Me.ActualTutorialId = MenuTutorial.eID.jumpeZombie;
				MenuTutorial.ActualTutorialIdx = 0;
				MenuTutorial.Show(MenuTutorial.eID.jumpeZombie);
			}
			
			SetState(2);
		}
		else
		{
			SetState(0);
		}
	}
	
	/// <summary>
	/// A pull needs the countdown to be expired, no hit reaction to be playing, and the vehicle's
	/// last pull (shared by all jumpers) to be over a second old.
	/// </summary>
	private void PullTarget()
	{pullTime -= Time.deltaTime;
	
		if (pullTime <= 0 && !actor.IsPlaying("Hit01") && !actor.IsPlaying("HitLeft") && !actor.IsPlaying("HitRight") && Time.time - GameLogic.Instance.vehicle.vehiclePhysics.GetLastPullTime() > 1f)
		{
			// A jumper with greater x than the vehicle plays leftWarning, any other plays
			// rightWarning.
			if (this.transform.position.x > GameLogic.Instance.vehicle.transform.position.x)			
				leftWarning.Play();
			else
				rightWarning.Play();
			
			GameLogic.Instance.vehicle.vehiclePhysics.SetPullTime();
			
			actor.CrossFade("Pulling", 0.1f);
			actor.CrossFadeQueued("Hanging", 0.1f);
			pullAnimEndTime = Time.time + 2f;
			pullTime = UnityEngine.Random.Range(2.5f, 4f);
			
			abortPull = false;
			
			// The pull is applied 1.05 s later so it matches the animation; a hit in between sets
			// abortPull and cancels it.
			StartCoroutine(PullTargetAfterDelay(1.05f));
		}
		else if (Time.time > pullAnimEndTime && Mathf.Repeat(pullTime, 0.5f) < 0.05f && UnityEngine.Random.value < 0.7f && !actor.IsPlaying("Attack01") && !actor.IsPlaying("Hit01") && !actor.IsPlaying("HitLeft") && !actor.IsPlaying("HitRight"))
		{
			actor.CrossFade("Attack01", 0.1f);
			actor.CrossFadeQueued("Hanging", 0.1f);
			Util.CallWithDelay(actor["Attack01"].length - 0.2f, () =>
			{
				SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Jumper_Attack_01, transform.position, 4);
			});
			GameLogic.Instance.vehicle.vehiclePhysics.JumperShake(0.5f);
		}
	}
	
	private IEnumerator PullTargetAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (abortPull)
			yield break;
		
		GameLogic.Instance.vehicle.vehiclePhysics.OnZombiePull(this);
	}
	
	/// <summary>
	/// Starts the attach coroutine for state 1; for state 2 it starts hanging with the first pull
	/// after 1 to 2 seconds.
	/// </summary>
	private void SetState(int s)
	{
		state = s;
		switch (s)
		{
		case 1:
			StartCoroutine(AttachJumperToVehicle());
			break;
			
		case 2:
			actor.CrossFade("Hanging", 0.1f);
			pullTime = UnityEngine.Random.Range(1f, 2f);
			
			RemoveZombieMarker();
			break;
		}
	}
	
	private void RemoveJumperFromVehicle()
	{
		if (dest != null)
		{
			GameLogic.Instance.vehicle.vehicleModel.DetachZombie(this);
			dest = null;
			
			
			// State 10 matches no case in UpdateObject, so a detached jumper neither re-jumps nor
			// pulls.
			state = 10;
			
			SoundManager.Instance.PlayRandom3D(SoundManager.eSoundClip3D.fx_Game_Hit_Zombie_01, transform.position, 8);
			
			RagdollMode(true);
				
			// Throws the ragdoll forward with 120 times the vehicle's forward speed.
			bip0.GetComponent<Rigidbody>().AddForce(Vector3.forward * 120f * GameLogic.Instance.vehicle.vehiclePhysics.velocity.z, ForceMode.Impulse);
		}
	}
	
	/// <summary>
	/// Detaches first, so a deactivated jumper never stays registered in a vehicle slot, and clears
	/// isAttached so it can attach again if reused.
	/// </summary>
	public override void Deactivate()
	{
		RemoveJumperFromVehicle();
		isAttached = false;
		base.Deactivate();
	}
}
