/*
 * Plays a blood particle effect when gore mode is on. Other code reaches the component through a
 * static instance set in Awake. A single shot fires at a percent chance that is higher in beast
 * mode, and a burst plays the particle five times. Awake tints the shared material white with gore
 * on and black with it off.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraBlood : MonoBehaviour
{
	public static CameraBlood instance;

	public ParticleSystem particle;

	public Material bloodMaterial;

	[Range(0f, 100f)]
	public float normalChance = 10f;

	[Range(0f, 100f)]
	public float beastModeChance = 80f;

	private void Awake()
	{
		CameraBlood.instance = this;
		if (User.IsGoreModeEnabled)
		{
			this.bloodMaterial.color = new Color(1f, 1f, 1f, 1f);
		}
		else
		{
			this.bloodMaterial.color = new Color(0f, 0f, 0f, 1f);
		}
	}

	public void PlayBloodShot()
	{
		if (!User.IsGoreModeEnabled)
		{
			return;
		}
		float num = this.normalChance;
		if (GameLogic.Instance.vehicle.vehiclePhysics.IsInBeastMode)
		{
			num = this.beastModeChance;
		}
		if ((float)UnityEngine.Random.Range(0, 100) < num)
		{
			this.particle.Play();
		}
	}

	public void PlayLotsOfBloodShot()
	{
		if (!User.IsGoreModeEnabled)
		{
			return;
		}
		// A coroutine cannot start on an inactive object, so the burst is skipped in that case.
		if (base.gameObject != null && base.gameObject.activeInHierarchy)
		{
			base.StartCoroutine(this.enPlayLotsOfBloodShot());
		}
	}

	private IEnumerator enPlayLotsOfBloodShot()
	{
		int num;
		// Five plays 0.13 seconds apart, about 0.52 seconds from the first to the last.
		for (int i = 0; i < 5; i = num + 1)
		{
			this.particle.Play();
			yield return new WaitForSeconds(0.13f);
			num = i;
		}
		yield break;
	}
}
