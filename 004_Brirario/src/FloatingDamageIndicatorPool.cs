/*
 * Keeps reusable FloatingDamageIndicator children under one static pool. Fill instantiates
 * inactive copies of a Resources prefab, Get hands out the first inactive one or grows the pool by
 * one, and Put returns an indicator by deactivating it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FloatingDamageIndicatorPool : MonoBehaviour 
{
	public static FloatingDamageIndicatorPool instance;
	FloatingDamageIndicator sample;

	List<FloatingDamageIndicator> indicators = new List<FloatingDamageIndicator>();

	//-----

	void Awake()
	{
		instance = this;
	}

	public void Fill(int count = 10)
	{
		if(sample == null)
		{
			sample = Resources.Load<FloatingDamageIndicator>("FloatingDamageIndicator");
		}
		
		for(int i = 0; i < count; i++)
		{
			FloatingDamageIndicator child = FloatingDamageIndicator.Instantiate(sample, transform);
			indicators.Add(child);
			child.gameObject.SetActive(false);
		}
	}

	//-----

	FloatingDamageIndicator Get()
	{
		for(int i = 0; i < indicators.Count; i++)
		{
			if(!indicators[i].gameObject.activeInHierarchy)
			{
				indicators[i].gameObject.SetActive(true);
				return indicators[i];
			}
		}

		// Every pooled indicator is active, so one more is made and taken from the end of the
		// list.
		Fill(1);
		indicators[indicators.Count-1].gameObject.SetActive(true);
		return indicators[indicators.Count-1];
	}

	public void Put(FloatingDamageIndicator indicator)
	{
		// Reparenting and deactivating make it free for Get again, which only picks inactive ones.
		indicator.transform.parent = transform;
		indicator.gameObject.SetActive(false);
	}

	//-----

	#region Interface

	public void Show(float damage, Vector3 pos)
	{ 
		FloatingDamageIndicator instance = Get();
		instance.Show(damage, 0.8f, pos);
	}

	public void DestroySelf()
    {
        instance = null;
		Destroy(gameObject);
	}
	#endregion
}
