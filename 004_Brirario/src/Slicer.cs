/*
 * Drives a slicer on the vehicle. Outside the garage it registers itself with the vehicle, spins
 * its wheels every frame, and lets AttachZombie take a zombie once its cooldown has run out. A
 * grab picks the nearer of two dummy mounts, plays a sawing particle for that side and a sound
 * chosen by type, pins the zombie to the dummy, and later pushes its ragdoll bodies. The cooldown
 * starts at 2 seconds and is reset to a random 4 to 10 seconds on each grab.
 */
using System;
using UnityEngine;

public class Slicer : MonoBehaviour
{
	public Transform[] ZombieDummies;

	public Transform[] wheels;

	public int type;

	private float wheelSpeed = 1000f;

	private float timer = 2f;

	public void Start()
	{
		if (CGame.Level == eLevel.Garage)
		{
			// Destruction is deferred to the end of the frame, which is why Update checks the
			// level again.
			UnityEngine.Object.Destroy(this);
		}
		else if (GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
		{
			GameLogic.Instance.vehicle.anim_slicer = this;
		}
	}

	public void Update()
	{
		if (CGame.Level == eLevel.Garage)
		{
			return;
		}
		timer -= UnityEngine.Time.deltaTime;
		// direction flips before each wheel, so the first wheel turns at -1000 degrees per second
		// and the following wheels alternate sign.
		float direction = 1f;
		foreach (Transform wheel in wheels)
		{
			direction *= -1f;
			wheel.localEulerAngles = new Vector3(0f, wheel.eulerAngles.y + wheelSpeed * UnityEngine.Time.deltaTime * direction, 0f);
		}
	}

	public bool AttachZombie(RoadObject zombie)
	{
		// Still cooling down: the zombie is not taken and the caller gets false.
		if (timer > 0f)
		{
			return false;
		}
		timer = UnityEngine.Random.Range(4f, 10f);
		float distance0 = Vector3.Distance(zombie.transform.position, ZombieDummies[0].position);
		float distance1 = Vector3.Distance(zombie.transform.position, ZombieDummies[1].position);
		// Ties go to dummy 1, and at least two dummies are needed.
		Transform dummy = ((distance0 < distance1) ? ZombieDummies[0] : ZombieDummies[1]);
		if (distance0 < distance1)
		{
			ZParticle zParticle = ParticleManager.Instance.CreateParticle(eParticle.ZombieSawing_left, dummy.position, Quaternion.identity);
			if (zParticle != null)
			{
				zParticle.transform.parent = dummy;
				// Stopping before Play restarts the effect from its beginning.
				zParticle.pSystem.Stop();
				zParticle.pSystem.Play();
			}
		}
		else
		{
			ZParticle zParticle2 = ParticleManager.Instance.CreateParticle(eParticle.ZombieSawing_right, dummy.position, Quaternion.identity);
			if (zParticle2 != null)
			{
				zParticle2.transform.parent = dummy;
				zParticle2.pSystem.Stop();
				zParticle2.pSystem.Play();
			}
		}
		AudioSource audioSource = null;
		// type 0 plays the first sawing clip; any other value plays the second.
		audioSource = ((type != 0) ? SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_ZombieSawing_2, base.transform.position) : SoundManager.Instance.Play3D(SoundManager.eSoundClip3D.fx_Game_ZombieSawing, base.transform.position));
		if (audioSource != null && GameLogic.Instance != null && GameLogic.Instance.vehicle != null)
		{
			// Parenting the sound to the vehicle makes it travel with the vehicle while it plays.
			audioSource.transform.parent = GameLogic.Instance.vehicle.transform;
		}
		Animation animation = null;
		Transform rootBone = null;
		if (zombie is RoadObject_ZombieNormal)
		{
			animation = (zombie as RoadObject_ZombieNormal).actor;
			rootBone = (zombie as RoadObject_ZombieNormal).bip0;
		}
		// Jumpers expose the same actor and bip0 fields; any other zombie type leaves both null.
		if (zombie is RoadObject_ZombieJumper)
		{
			animation = (zombie as RoadObject_ZombieJumper).actor;
			rootBone = (zombie as RoadObject_ZombieJumper).bip0;
		}
		// Force is applied just after the slicing clip ends, flinging the ragdoll bodies up and
		// forward. A zombie that is not RoadObject_ZombieNormal has no animation here.
		Util.CallWithDelay((animation != null) ? (animation.GetClip("zombieslicing2").length + 0.01f) : 0f, delegate
		{
			// A zombie that is not RoadObject_ZombieNormal yields null here and gets no force.
			RoadObject_ZombieNormal roadObject_ZombieNormal = zombie as RoadObject_ZombieNormal;
			if (roadObject_ZombieNormal != null && roadObject_ZombieNormal.rd_bodies != null)
			{
				Rigidbody[] array = roadObject_ZombieNormal.rd_bodies;
				foreach (Rigidbody rigidbody in array)
				{
					if (rigidbody != null)
					{
						rigidbody.AddForce(0f, 15000f, 45000f);
					}
				}
			}
		});
		// The zombie snaps to the dummy's origin at a 180° yaw, and its root bone rotation is
		// cleared so the pose lines up with the dummy.
		zombie.transform.parent = dummy;
		zombie.transform.localPosition = Vector3.zero;
		zombie.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		if (rootBone != null)
			rootBone.localRotation = Quaternion.identity;
		return true;
	}
}
