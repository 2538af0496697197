using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of every screen and popup. GUI_2D opens a screen with ShowIE (which runs Show) and closes it
/// with CloseIE (which runs Hide). Show places the screen in front of the ones already open, plays the
/// show animation and then enables input; Hide disables input and plays the hide animation.
/// </summary>
public abstract class GUI_Base : MonoBehaviour
{
	/// <summary>
	/// Z of the screen opened last; each new screen is placed Z_STEP nearer the camera. Reset when a
	/// scene starts.
	/// </summary>
	public static float actualZ = 0;
	const float Z_STEP = 50f;

	[System.NonSerialized] public bool inputEnabled;
	[System.NonSerialized] public bool isShown;

	/// <summary>
	/// Run by the close button (and the back key) of the screen.
	/// </summary>
	[System.NonSerialized] public dOnIEnumerator OnCloseAction;
	[System.NonSerialized] public dOnIEnumerator OnCustomAction;
	[System.NonSerialized] public bool isCloseActionAvailable = true;

	[System.NonSerialized] public List<GUI_Button_Highlight> highlight_buttons = new List<GUI_Button_Highlight>();

	[System.NonSerialized] public eTier gmTier = eTier.none;

	/// <summary>
	/// Dims the screens behind this one.
	/// </summary>
	public bool NeedPopupBG;
	/// <summary>
	/// The garage 3D camera renders while this screen is on top.
	/// </summary>
	public bool Enable3DCamera;

	protected Vector3 starterLocalPosition = Vector3.zero;
	protected bool instantShow;

	float showZ;

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	public virtual IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		if (!isShown)
		{
			actualZ -= Z_STEP;
			showZ = actualZ;
		}
		isShown = true;

		transform.localPosition = new Vector3(starterLocalPosition.x, starterLocalPosition.y, starterLocalPosition.z + showZ);

		GUI_CrossFader.Hide();

		PrepareShowAnim();
		if (!instantShow)
		{
			yield return GUI_2D.Instance.StartCoroutine(PlayShowAnim());
		}

		inputEnabled = true;

		foreach (GUI_Button_Highlight hb in highlight_buttons)
		{
			if (hb != null) hb.Play();
		}
	}

	public virtual IEnumerator Hide()
	{
		inputEnabled = false;

		if (isShown)
		{
			yield return GUI_2D.Instance.StartCoroutine(PlayHideAnim());
		}

		SetHidden();
	}

	public virtual void HideImmediate()
	{
		inputEnabled = false;
		SetHidden();
	}

	void SetHidden()
	{
		if (isShown)
		{
			actualZ += Z_STEP;
		}
		isShown = false;
		foreach (GUI_Button_Highlight hb in highlight_buttons)
		{
			if (hb != null) hb.Stop();
		}
	}

	/// <summary>
	/// Called when the screen on top of this one closed and this one is on top again.
	/// </summary>
	public virtual void OnReactivate()
	{
		inputEnabled = true;
		// The screen's buttons take taps again (the main menu stops them while a button's screen opens).
		isCloseActionAvailable = true;
	}

	public virtual void PrepareShowAnim()
	{
	}

	public virtual IEnumerator PlayShowAnim()
	{
		yield break;
	}

	public virtual IEnumerator PlayHideAnim()
	{
		yield break;
	}
}
