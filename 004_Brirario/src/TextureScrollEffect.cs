/*
 * Scrolls the _Mask and _EffectTex texture offsets of a renderer's material for duration seconds,
 * starting from the set offsets. It runs in edit mode too, and from the inspector's Play menu.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode()]
public class TextureScrollEffect : MonoBehaviour
{
	public Renderer renderer;

	public float duration = 1;

	public float xSpeed_Mask = 1;
	public float ySpeed_Mask = 1;
	public Vector2 startOffset_Mask;

	public float xSpeed_Effect = 1;
	public float ySpeed_Effect = 1;
	public Vector2 startOffset_Effect;

	public bool playOnEnable;

	Material mat;

	bool hasMask;
	bool hasEffectTex;

	void OnEnable()
	{
		if(playOnEnable)
		{
			StartEffect();
		}
	}

	void Init()
	{
		// The shared material is changed, so every renderer using it scrolls. Missing properties
		// are skipped through the HasProperty flags.
		mat = renderer.sharedMaterial;
		hasMask = mat.HasProperty("_Mask");
		hasEffectTex = mat.HasProperty("_EffectTex");
	}

	[ContextMenu("Play")]
	public void StartEffect()
	{
		Init();
		StartCoroutine(Effect_Co());
	}

	//-----

	IEnumerator Effect_Co()
	{
		if(hasMask)
		{
			mat.SetTextureOffset("_Mask", startOffset_Mask);
		}

		if(hasEffectTex)
		{
			mat.SetTextureOffset("_EffectTex", startOffset_Effect);
		}

		float t = 0f;

		while(t < 1)
		{ 
			if(hasMask)
			{
				Vector2 offset1 = mat.GetTextureOffset("_Mask");
				offset1.x += Time.deltaTime * xSpeed_Mask;
				offset1.y += Time.deltaTime * ySpeed_Mask;
				mat.SetTextureOffset("_Mask", offset1);
			}

			if(hasEffectTex)
			{
				Vector2 offset2 = mat.GetTextureOffset("_EffectTex");
				offset2.x += Time.deltaTime * xSpeed_Effect;
				offset2.y += Time.deltaTime * ySpeed_Effect;
				mat.SetTextureOffset("_EffectTex", offset2);
			}

			// t gains deltaTime/duration each frame, so the loop lasts about duration seconds;
			// with speed 1 and duration 2, an offset moves about 2.
			t += Time.deltaTime * (1f/duration);
			yield return 0;
		}
	}
}
