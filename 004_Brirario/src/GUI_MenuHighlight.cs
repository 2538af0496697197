/*
 * Shows a tutorial overlay that highlights the given objects, places long or square pointer
 * effects on them, and slides in a text panel. Show reads its arguments by position: text, object
 * list, effect id, text offset, and an optional fifth value that is either a flag or an arrow
 * offset. The static needFade and enable3DCamera flags are read in Awake for the next instance and
 * reset to their defaults in OnDestroy. needFade is also reset after Show. Hide and HideImmediate
 * undo the highlighting before hiding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_MenuHighlight : GUI_Base
{
	public GameObject go_text;

	public MeshRenderer rend_background;
	public MeshRenderer rend_panel;
	public MeshRenderer rend_girl;

	public Transform btn_ok;
	
	public TextMesh lbl_text;
	
	public Transform effectLong;
	public Transform effectSquare;
	List<GameObject> highLightObjects;
	int effectId;
	
	Vector3 relativePosition = V3.zero;
	Vector3 relativeArrowPosition = V3.zero;

	Vector3 textPos = V3.zero;

	bool absoluteGoPos;

	/// <summary>
	/// Set this to false before opening the overlay to skip the dimmed background and fade-in for
	/// that one showing. Show sets it back to true when it finishes.
	/// </summary>
	public static bool needFade = true;

	public static bool enable3DCamera = false;

	protected override void Awake() 
	{
		base.Awake();
		NeedPopupBG = needFade;
		Enable3DCamera = enable3DCamera;
	}

	public override IEnumerator Show(params object[] values)
	{
		if (this == null || gameObject == null)
			yield break;

		gameObject.SetActive (true);

		// Parks the text far off screen so it stays unseen until the slide-in animation moves it
		// into place.
		go_text.transform.position = V3.down * 10000;

		effectLong.gameObject.SetActive(false);
		effectSquare.gameObject.SetActive(false);
		
		lbl_text.SetText((string)values[0]);
		
		highLightObjects = (List<GameObject>)values[1];
		
		effectId = (int)values[2];
		
		relativePosition = (Vector3)values[3];
		
		if (values.Length > 4)
		{
			// A value whose text parses as a bool sets absoluteGoPos. Anything else is cast to
			// Vector3 as the arrow offset, which otherwise keeps its previous value.
			bool parsedGoPos = bool.TryParse(values[4].ToString(), out absoluteGoPos);
			if (!parsedGoPos) relativeArrowPosition = (Vector3)values[4];
		}

		Color c = rend_background.material.color;
		c.a = 0;
		rend_background.material.color = c;
		rend_background.gameObject.SetActive(needFade);

		starterLocalPosition = new Vector3(0, 0, -20f);

		yield return base.Show();
						
		// Unity's overloaded equality makes this check true once the overlay is destroyed, so the
		// coroutine stops if that happens during base.Show.
		if (this == null || gameObject == null)
			yield break;

		if (highLightObjects != null)
		{
			for (int i = 0; i < highLightObjects.Count; i++)
			{
				if (highLightObjects[i] != null)
				{
					GUI_HighlightObject _highlightObject = highLightObjects[i].GetComponent<GUI_HighlightObject>();
					// A GUI_HighlightObject is added where missing, so every non-null entry can be
					// highlighted and later unhighlighted.
					if (_highlightObject == null)
						_highlightObject = highLightObjects[i].AddComponent<GUI_HighlightObject>();
					_highlightObject.Highlight(true, -100);
				}
			}
		}
		
		textPos = V3.zero;
		if (highLightObjects != null && highLightObjects.Count > 0)
		{
			// With absoluteGoPos set, the text offset is measured from the overlay itself instead
			// of the first object, and then shifted 10 units toward negative z.
			if (!absoluteGoPos)
				textPos = highLightObjects[0].transform.position + relativePosition + new Vector3(0, 0, -10);
			else
				textPos = transform.position + relativePosition + new Vector3(0, 0, -10);

			effectLong.transform.position = highLightObjects[0].transform.position + relativeArrowPosition + new Vector3(0, 0, -10);
			effectSquare.transform.position = highLightObjects[0].transform.position + relativeArrowPosition + new Vector3(0, 0, -10);
			
			// An effectId of 0 shows the long effect and 1 shows the square one; any other value
			// shows neither.
			effectLong.gameObject.SetActive(effectId == 0);
			effectSquare.gameObject.SetActive(effectId == 1);
		}
		
		if (highLightObjects != null && highLightObjects.Count > 1)
		{
			for (int i = 1; i < highLightObjects.Count; i++)
			{
				// Each extra object gets its own clones of both effects under the same parents,
				// and effectId enables one of each pair.
				Transform l = (Transform)GameObject.Instantiate(effectLong, effectLong.parent);
				Transform s = (Transform)GameObject.Instantiate(effectSquare, effectSquare.parent);

				l.transform.position = highLightObjects[i].transform.position + relativeArrowPosition + new Vector3(0, 0, -10);
				s.transform.position = highLightObjects[i].transform.position + relativeArrowPosition + new Vector3(0, 0, -10);
				
				l.gameObject.SetActive(effectId == 0);
				s.gameObject.SetActive(effectId == 1);
			}
		}
		
		if (lbl_text.text.Length > 0)
		{
			yield return new WaitForSeconds(0.1f);

			if (this == null || gameObject == null)
				yield break;
			
			if (go_text != null)
				StartCoroutine(GUIAnimation.PlayAnim(go_text, textPos + V3.left * 200 * Mathf.Sign(textPos.x), textPos, 2));

			if (needFade)
			{
				float alpha = 0;
				while (alpha < 1 && rend_panel != null && rend_girl != null && rend_background != null && lbl_text != null)
				{
					// Alpha grows by 2 per second, so the fade lasts about half a second and the
					// background stops at half opacity.
					alpha += Time.deltaTime * 2;
					
					c = rend_panel.material.color;
					c.a = alpha;
					rend_panel.material.color = c;
					rend_girl.material.color = c;
					
					c = rend_background.material.color;
					c.a = alpha * 0.5f;
					rend_background.material.color = c;
					
					c = lbl_text.color;
					c.a = alpha;
					lbl_text.SetText(lbl_text.text);
					
					yield return 0;

					if (this == null || gameObject == null)
						yield break;
				}
			}
		}		
		
		needFade = true;
	}
	
	protected override void Update()
	{
		base.Update ();
		
		if (GUI_2D.Instance.tappedObject != null && inputEnabled && GUI_2D.Instance.tappedObject == btn_ok)
		{
			GUI_2D.Instance.StartCoroutine(OnOk());	
		}
	}

	/// <summary>
	/// Clears the list afterwards, so a second call, such as Hide after HideImmediate, does
	/// nothing.
	/// </summary>
	public void UnHighLight()
	{
		if (highLightObjects != null)
		{
			for (int i = 0; i < highLightObjects.Count; i++)
			{
				if (highLightObjects[i] != null && highLightObjects[i].GetComponent<GUI_HighlightObject>() != null)
				{
					highLightObjects[i].GetComponent<GUI_HighlightObject>().Highlight(false, -50);
				}
			}
		}
		highLightObjects = null;
	}

	protected override void OnDestroy()
	{
		needFade = true;
		enable3DCamera = false;
		base.OnDestroy ();
	}

	public override IEnumerator Hide()
	{
		UnHighLight();
		yield return base.Hide();
	}

	public override void HideImmediate()
	{
		UnHighLight();
		base.HideImmediate();
	}
	
	IEnumerator OnOk()
	{
		// The OK button closes the GUI_MenuTutorial window through GUI_2D.
		GUI_2D.Instance.Close<GUI_MenuTutorial>();
		yield return 0;
	}
}
