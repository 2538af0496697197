/*
 * Plays a narrated intro. Show builds a fixed list of lines, sizes the label to 80% of the screen
 * width, and runs ShowStory after the base show. For each line, ShowStory fades the text and
 * screen overlay in, holds for a time based on text length, fades out, pauses and moves the
 * cinematic camera; after the last line, a random camera shot repeats every 6 seconds. Until the
 * last line sets needToContinue, an OK tap only skips the current line; after that OnOk stops the
 * story and HideGUI closes it. On level 0 HideGUI starts the mission; on other levels it fades the
 * text and runs _onOk. Update also grows the label's scale every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_TutorialStory : GUI_Base
{
    public Transform btn_ok;
    public TextMesh lbl_text;
    dOnIEnumerator	_onOk;
    Story _story;
    
    /// <summary>
    /// Set after the last line, or at once when the debug skip is on; until then OnOk only skips
    /// the current line.
    /// </summary>
    bool needToContinue;
    float actualTutorialTime;
    /// <summary>
    /// Reset for each line; cuts the current fade-in and hold short and speeds up the fade-out.
    /// </summary>
    bool skipActualStory;
    /// <summary>
    /// Last camera index StartNewCameraAnim picked; it starts at 0, so the first random pick is
    /// never 0.
    /// </summary>
    int lastRandomCameraIdx;
    /// <summary>
    /// Once set, later OnOk calls do nothing, so HideGUI starts only once.
    /// </summary>
    private bool isOnOk = false;
	/// <summary>
	/// Text fades between transparent white and opaque white.
	/// </summary>
	private Color32 starterColor = new Color32(255, 255, 255, 0);
	private Color32 endColor = new Color32(255, 255, 255, 255);
	private float camFX_Intensity_min = 1.0f;
	private float camFX_Intensity_max = 1.0f;
	private float camFX_Opacity_min = 1.0f;
	/// <summary>
	/// Overlay opacity drops from 1 to 0.3 as a line fades in; intensity stays at 1 because its min
	/// and max are equal.
	/// </summary>
	private float camFX_Opacity_max = 0.3f;
	/// <summary>
	/// How fast the label's scale grows, per second.
	/// </summary>
	private float scaleSpeed = 0.025f;
	private bool needToUpdateStoryLabel = true;
	
	public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnOk;
        _onOk = OnOk1;
        _story = new Story(eCharacterId.me, new List<string>() {
            "The outbreak was fast. Real damn fast.",
            "The virus has reached every part of the world in only a few weeks.",
            "People lived their normal life in their arrogance that no virus can reach them so far from the epidemic.",
            "But it was their biggest mistake ever.\nSooner or later they all turned into something... evil;",
            "They've turned into mindless creatures with endless drive to devour meat.\nThey'd become zombies.",
            "I'm driving the whole dead country in my belief of finding the last sparkle of our civilization somewhere.",
            "This is my journey, my story."
        });
		
		// Sets the label width to 80% of the screen; a 1000-pixel-wide screen gives 800.
		lbl_text.GetComponent<GUI_TextMesh>().width = (int)(CGame.GetScreenWidth() * 0.8f);
		yield return GUI_2D.Instance.StartCoroutine(base.Show());
				
		
		 // The story starts only after the base show, and its animation, has finished.
		 yield return GUI_2D.Instance.StartCoroutine(ShowStory());
	}
	
	protected override void Update()
	{
		base.Update();
		
		if(GUI_2D.Instance.tappedObject != null && inputEnabled) {
			if(GUI_2D.Instance.tappedObject == btn_ok) {
				GUI_2D.Instance.StartCoroutine(OnOk());
			}
		}
		// Runs every frame, whether or not input is enabled.
		UpdateStoryLabel();
	}
	
	protected override void Start()
	{
		base.Start();
		// The overlay appears only while the tier-1 mission level is zero or below.
		if(User.ActualMissionLevel[eTier.tier1] <= 0) {
			ZZPostEffect.instance.ShowOverlay(true, false, 0.5f, 0.5f);
		}	
		ZZPostEffect.instance.Enable_RadialBlur = true;
	}

    IEnumerator OnOk1()
    {
        yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnGarage());
    }

    IEnumerator ShowStory()
    {
        if (DEBUG_Game.SkipStoryCinematicAndTexts)
        {
            needToContinue = true;
            yield break;
        }
        // Clears the label before the overlay turns on, so no old text flashes.
        lbl_text.SetText(string.Empty);
	    ZZPostEffect.instance.Enable_SimpleOverlay = true;
		ZZPostEffect.instance.SimpleOverlay_Opacity = this.camFX_Opacity_min;
		ZZPostEffect.instance.SimpleOverlay_Intensity = this.camFX_Intensity_min;
        if (_story != null && _story.Description != null)
        {
            for (int i = 0; i < _story.Description.Count; i++)
            {
				skipActualStory = false;
				// Resets the scale each line because UpdateStoryLabel keeps growing it.
				lbl_text.transform.localScale = new Vector3(1, 1, 1);
                lbl_text.SetText(_story.Description[i]);
                // Shot length matches this line's total time: 2 s fade in, hold, 2 s fade
                // out, 1 s pause. A 50-character line gives 2 + 3 + 2 + 1 = 8 s.
                StartCinematic.Instance.InitMissionCamera(i, 2f + (1f + lbl_text.text.Length / 25f) + 2f + 1f);
				// FADE ON
				float t = 0;
				while(t < 1f && !skipActualStory) {
		         	// A rate of 0.5 per second makes the fade-in last 2 seconds.
		         	t += Time.deltaTime * 0.5f;
					float tt = Mathf.Clamp01(t);
					lbl_text.color = Color32.Lerp(starterColor, endColor, tt);
					ZZPostEffect.instance.SimpleOverlay_Opacity = Mathf.Lerp(this.camFX_Opacity_min, this.camFX_Opacity_max, tt);
					ZZPostEffect.instance.SimpleOverlay_Intensity =  Mathf.Lerp(this.camFX_Intensity_min, this.camFX_Intensity_max, tt);
					yield return 0;
				}
				// The hold lasts 1 + length/25 seconds; a 100-character line holds for 5 seconds.
				actualTutorialTime = 1f + lbl_text.text.Length / 25f;
				t = 0;
				while(t < actualTutorialTime && !skipActualStory) {
					t += Time.deltaTime;
					yield return 0;
				}
				// FADE OUT
				Color tempEndColor = lbl_text.color;
				t = 0;
				while(t < 1f) {
					// Skipping shortens the fade-out from 2 seconds to 0.5.
					t += Time.deltaTime * (skipActualStory ? 2 : 0.5f);
					float tt = Mathf.Clamp01(t);
					// The last line's text stays visible while only the overlay fades back.
					if(i != _story.Description.Count - 1) {
		         		lbl_text.color = Color32.Lerp(tempEndColor, starterColor, Mathf.Clamp01(t));
					}
					ZZPostEffect.instance.SimpleOverlay_Opacity = Mathf.Lerp(this.camFX_Opacity_max, this.camFX_Opacity_min, tt);
					ZZPostEffect.instance.SimpleOverlay_Intensity = Mathf.Lerp(this.camFX_Intensity_max, this.camFX_Intensity_min, tt);
		        	yield return 0;
				}
				// A skipped line moves straight to the next one without the 1-second pause.
				if(!skipActualStory) {
					yield return new WaitForSeconds(1);
				}
				if(i == _story.Description.Count - 1) {
					needToUpdateStoryLabel = false;
					needToContinue = true;
					// needToContinue is already true here, so the OnOk started by a skip of the
					// last line takes the close branch.
					if(skipActualStory) {
						GUI_2D.Instance.StartCoroutine(OnOk());
					}
				}
            }
			// Once all lines have played, the camera switches every 6 seconds until OnOk cancels
			// the invoke.
			InvokeRepeating ("StartNewCameraAnim", 0f, 6f);
        }
    }
	void StartNewCameraAnim() {
		int rndIndx = _story.Description.Count -1;
		do {
			// Rerolls until the pick differs from the previous shot.
			rndIndx = UnityEngine.Random.Range(0, _story.Description.Count);
		} while (lastRandomCameraIdx == rndIndx);
		lastRandomCameraIdx = rndIndx;
		StartCinematic.Instance.InitMissionCamera(lastRandomCameraIdx, 6f);
    }
	void UpdateStoryLabel() {
		if (needToUpdateStoryLabel) {
			scaleSpeed = 0.03f;
		}
		else {
			// After the last line, growth slows by 0.01 per second; from 0.03 it stops after 3
			// seconds.
			scaleSpeed = Mathf.Max(scaleSpeed - Time.deltaTime * 0.01f, 0);
		}
		lbl_text.transform.localScale += new Vector3(scaleSpeed,scaleSpeed,scaleSpeed) *	Time.deltaTime;
	}

    public override void OnReactivate()
    {
		base.OnReactivate ();
		// Reactivation stops the running story and replays it from the first line.
		StopAllCoroutines();
		if(gameObject.activeInHierarchy) {
			StartCoroutine(ShowStory());
		}
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public IEnumerator OnOk()
    {
        if (!isOnOk)
        {
            if (needToContinue)
            {
                isOnOk = true;
				// Stops the story and the repeating camera call on this object; HideGUI runs
				// on GUI_2D so it is not cut off.
				StopAllCoroutines();
				CancelInvoke("StartNewCameraAnim");
				GUI_2D.Instance.StartCoroutine(HideGUI());
				ZZPostEffect.instance.Enable_RadialBlur = true;
            }
            else
            {
                // Before the last line, a tap only skips the line currently shown.
                skipActualStory = true;
            }
        }
        yield return 0;
    }

    IEnumerator HideGUI()
    {
		// On level 0 the GUI closes at once and the mission starts, with no text fade and without
		// _onOk.
		if(CGame.ActualLevelId == 0) {
			yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_TutorialStory>());
			yield return GUI_2D.Instance.StartCoroutine(GameLogic.Instance.StartMission());
		}
		else {
			// FADE OUT
			float t = 0;
			Color tempEndColor = lbl_text.color;
			while(t < 1f) {
				t += Time.deltaTime * 1f;
				if(lbl_text != null) {
					lbl_text.color = Color32.Lerp(tempEndColor, starterColor, Mathf.Clamp01(t));
				}
			   	yield return 0;
			}
		    yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_TutorialStory>());
			// _onOk is OnOk1 from Show, which opens the garage.
			if(_onOk != null) {
				yield return GUI_2D.Instance.StartCoroutine(_onOk());
			}
		}
    }
}
