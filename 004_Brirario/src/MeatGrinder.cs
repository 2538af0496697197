/*
 * When gore mode is on, DoParticle plays the sound and the particle systems, and Update stops them
 * about 1.3 seconds later.
 */
using UnityEngine;

public class MeatGrinder : MonoBehaviour {
	
	public ParticleSystem[] particles;
	public AudioSource sound;
	
	
	private float timer;
	
	public void DoParticle()
	{
		if (!User.IsGoreModeEnabled) return;
		
		sound.Play();
		
		foreach (ParticleSystem particle in particles)
		{
			if (!particle.isPlaying)
				particle.Play();
		}
		timer = 1.3f;
	}
	
	private void Update()
	{
		if (timer >= 0)
		{
			timer -= Time.deltaTime;
		}
		
		// A negative timer stays negative, so Stop runs every frame until DoParticle resets the
		// timer.
		if (timer < 0)
		{
			foreach (ParticleSystem particle in particles)
			{
				particle.Stop();
			}
		}
	}
}
