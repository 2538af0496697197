/*
 * Drives a ParticleSystem by hand: Restart resets it to time 0, then each physics step advances it
 * by fixedDeltaTime until Stop.
 */
using UnityEngine;

public class ParticleFix : MonoBehaviour 
{
	private ParticleSystem ps;
	public bool playing;

	//-----

	void Awake()
	{
		ps = GetComponent<ParticleSystem>();
	}

	//-----

	public void Restart()
	{
		ps.Simulate(0);
		playing = true;
	}

	public void Stop()
	{
		playing = false;
	}
	
	void FixedUpdate()
	{
		if(playing)
		{
			ps.Simulate(Time.fixedDeltaTime, true, false);
		}
	}
}
