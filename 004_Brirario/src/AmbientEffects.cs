/*
 * Runs a repeating random timer for each listed effect. Update adds frame time and, once an
 * interval elapses, raises canShow and draws a new interval; ShowEffect lowers the flag again.
 */
using UnityEngine;

using System.Collections.Generic;

public class AmbientEffects : MonoBehaviour 
{
	public List<AmbientEffect> effects= new List<AmbientEffect>();

	//-----

	void Start()
	{
		foreach(AmbientEffect effect in effects)
		{
			effect.ResetTimer();
		}
	}

	void Update()
	{
		for (int i = 0; i < effects.Count; i++) 
		{
			effects[i].generateTime += Time.deltaTime;
			if(effects[i].generateTime >= effects[i].nextGenTime)
			{
				effects[i].canShow = true;
                effects[i].ResetTimer();
            }
        }
	}

	//-----

	public void ShowEffect(eParticle type)
	{
		for (int i = 0; i < effects.Count; i++) 
		{
			if(effects[i].type == type) effects[i].canShow = false;
		}
	}

	public bool CanShowEffect(eParticle type)
	{
		for (int i = 0; i < effects.Count; i++) 
		{
			if(effects[i].type == type) return effects[i].canShow;
		}
		// Types not in the list are always allowed. With duplicate entries only the first one's
		// flag is read, though ShowEffect clears all of them.
		return true;
	}
}
