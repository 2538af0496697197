/*
 * Turns pointer drags along the line between two control points into a number, shows it with a
 * prefix and postfix on a text label, and lets a tap on the label open a numeric keyboard to type
 * the value. The value is read through an editable curve, so drag fraction and value need not be
 * proportional. Update handles pointer input each frame, the SetValue overloads clamp and redraw
 * the label, and UpdateSliderPosition moves the button to match a value set from code or the
 * keyboard. The integer and float pairs of value and range fields are kept side by side, and
 * isInteger picks which pair a drag writes and the label shows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Slider : MonoBehaviour {
	
	public Transform tr_minControlPoint;
	public Transform tr_maxControlPoint;
	public Transform tr_SliderButton;
	public Transform tr_Input;
	public TextMesh lbl_Input;

	public AnimationCurve valueDistributionCurve;

	public bool isInteger = true;
	private string inputPrefix = string.Empty;
	private string inputPostfix = string.Empty;
	
	private Camera cam;
	
	private float value = 0.0f;
	private float minValue = 0.0f;
	private float maxValue = 100.0f;
	
	private int valueInt = 0;
	private int minValueInt = 0;
	private int maxValueInt = 100;

	private bool isDragging = false;
	private bool isDownOnInput = false;
	TouchScreenKeyboard tskb;

	/// <summary>
	/// With the default range of 0 to 100 this starts the value at 50.
	/// </summary>
	void Awake(){
		value = valueInt = (minValueInt + (maxValueInt-minValueInt))/2;
	}

	// Use this for initialization
	void Start () {
		if (GUI_2D.Instance != null && GUI_2D.Instance.GUICamera != null)
		{
			this.cam = GUI_2D.Instance.GUICamera;
		}
		else
		{
			this.cam = Camera.main;
		}

		this.SetValue(valueInt);
	}
	
	public void Update(){
		bool mouseDown = Input.GetMouseButtonDown(0);
		if(mouseDown){
			RaycastHit2D[] hits = Physics2D.RaycastAll(this.cam.ScreenToWorldPoint(Input.mousePosition), V2.zero);
			if(hits.Length>0){
				// Only the first hit counts, and the flags are OR-ed in so a press elsewhere never
				// clears them.
				this.isDragging |= (hits[0].transform == this.tr_SliderButton); 		
				this.isDownOnInput |= (hits[0].transform == this.tr_Input); 		
			}
		}
		// Releasing ends a drag in the same frame, before the position update below.
		this.isDragging &= !Input.GetMouseButtonUp(0);
		if(Input.GetMouseButtonUp(0)){
			RaycastHit2D[] hits= Physics2D.RaycastAll(this.cam.ScreenToWorldPoint(Input.mousePosition), V2.zero);
			if(hits.Length>0){
				// A tap must both start and end on the label to open the keyboard; the pending
				// flag is cleared on a release over any collider.
				if(hits[0].transform == this.tr_Input && this.isDownOnInput){
					GUI_2D.Instance.StartCoroutine(OnInput());
				}
				this.isDownOnInput = false;		
			}
		}
		if(this.isDragging){
			Vector3 wpos = this.cam.ScreenToWorldPoint(Input.mousePosition);
			float ax = 0.0f;
			float ay = 0.0f;
			float rabs = 0.0f;
			// The slider follows whichever axis its control points are farther apart on, and the
			// same fraction places the button on both axes. InverseLerp clamps the fraction to
			// 0..1, so the button stays between the points.
			if(Mathf.Abs(this.tr_minControlPoint.position.x-this.tr_maxControlPoint.position.x)>Mathf.Abs(this.tr_minControlPoint.position.y-this.tr_maxControlPoint.position.y)){
				float a = Mathf.InverseLerp(this.tr_minControlPoint.position.x, this.tr_maxControlPoint.position.x, wpos.x);
				ax = a;
				ay = a;
				rabs = a;
			}else{
				float a = Mathf.InverseLerp(this.tr_minControlPoint.position.y, this.tr_maxControlPoint.position.y, wpos.y);
				ay = a;
				ax = a;
				rabs = a;
			}
			Vector3 sliderPos = this.tr_SliderButton.position;
			sliderPos.x = Mathf.Lerp(this.tr_minControlPoint.position.x, this.tr_maxControlPoint.position.x, ax);
			sliderPos.y = Mathf.Lerp(this.tr_minControlPoint.position.y, this.tr_maxControlPoint.position.y, ay);
			this.tr_SliderButton.position = sliderPos;
			
			if(this.isInteger){
				// The curve maps the drag fraction to a fraction of the range; the clamp keeps
				// curves whose output leaves 0..1 inside the integer bounds.
				this.value = this.valueInt = Mathf.Clamp(Mathf.RoundToInt(Mathf.Lerp(minValueInt, maxValueInt, valueDistributionCurve.Evaluate(rabs))), this.minValueInt, this.maxValueInt);
				this.lbl_Input.SetText(this.inputPrefix + Util.FormatCash(this.valueInt) + this.inputPostfix);
			}else{
				this.value = Mathf.Lerp(minValue, maxValue, valueDistributionCurve.Evaluate(rabs));
				this.lbl_Input.SetText(this.inputPrefix + this.value.ToString("#0.##") + this.inputPostfix);
			}
		}			
	}
	
	public void SetPrefix(string pref)
	{
		this.inputPrefix = pref;
	}
	public void SetPostfix(string postf)
	{
		this.inputPostfix = postf;
	}

	
	/// <summary>
	/// Sets the minimum value of this slider
	/// </summary>
	/// <param name='minV'>
	/// value
	/// </param>
	public void SetMinValue(float minV){
		this.minValue = minV;
		// The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
		this.minValueInt = (int)this.minValue;
	}
	
	public void SetMaxValue(float maxV){
		this.maxValue = maxV;
		this.maxValueInt = (int)this.maxValue;
	}
	
	public void SetMinValue(int minV){
		this.minValue	= this.minValueInt = minV;
	}
	
	public void SetMaxValue(int maxV){
		this.maxValue	= this.maxValueInt = maxV;
	}
	
	public float GetValue(){
		return this.value;
	}
	public int GetValueInt(){
		return this.valueInt;
	}
	
	public void SetValue(int val){
		this.value = this.valueInt = Mathf.Clamp(val, minValueInt, maxValueInt);
		this.lbl_Input.SetText((this.inputPrefix + Util.FormatCash(this.valueInt) + this.inputPostfix));
		
		this.UpdateSliderPosition();
	}
	
	public void SetValue(float val){
		this.value = Mathf.Clamp(val, minValue, maxValue);
		// The integer copy is truncated, not rounded, so 7.9 stores 7.
		this.valueInt = (int)this.value;
		this.lbl_Input.SetText(this.inputPrefix + this.value.ToString("#0.##") + this.inputPostfix);
		
		this.UpdateSliderPosition();
	}
	
	
	/// <summary>
	/// Finds the drag fraction whose curve output matches the current value by searching outward
	/// from 0.5, with a step of 0.25 that halves whenever the search reverses direction. It stops
	/// once within 1 of the value or after 20 steps. For 0 to 100 with a straight curve and a value
	/// of 80: 0.5 gives 50, so step up to 0.75 (75), then to 1.0 (100); now 20 too high, it steps
	/// back to 0.875 and the step becomes 0.125.
	/// </summary>
	private void UpdateSliderPosition(){
		float rabs = 0.5f;
		float radius = 1;
		float addAmt = 0.25f;

		int tries = 20;
		int lastSide = 0;
		float diff = this.value - Mathf.Lerp(minValue, maxValue, valueDistributionCurve.Evaluate(rabs));
		// Ranges of 30 or less skip the search and use a straight linear fraction, ignoring the
		// curve.
		if(Mathf.Abs(this.maxValue-this.minValue)>30){
			while(Mathf.Abs(diff) > radius && tries>0){
				if(diff<0){
					rabs -= addAmt;
					if(lastSide==1)
						addAmt /= 2;
					lastSide = -1;
				}else if(diff>0){
					rabs += addAmt;
					if(lastSide==-1)
						addAmt /= 2;
					lastSide = 1;
				}else{
					break;
				}
				tries--;
				diff = this.value - Mathf.Lerp(minValue, maxValue, valueDistributionCurve.Evaluate(rabs));
			}
		}else{
			rabs = Mathf.InverseLerp(minValue, maxValue, this.value);
		}
		
		Vector3 sliderPos = this.tr_SliderButton.position;
		sliderPos.x = Mathf.Lerp(this.tr_minControlPoint.position.x, this.tr_maxControlPoint.position.x, rabs);
		sliderPos.y = Mathf.Lerp(this.tr_minControlPoint.position.y, this.tr_maxControlPoint.position.y, rabs);
		this.tr_SliderButton.position = sliderPos;
	}


	public void SetValueDistributionCurve(AnimationCurve newCurve){
		this.valueDistributionCurve = newCurve;
	}

	private IEnumerator OnInput(){
		// The touch fix stays off while the keyboard is open and is turned back on when the
		// coroutine ends.
		InputFixHandler.DisableTouchFix();
		yield return 0;

		// Play clip
		SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

		// The keyboard opens with the current value in the same form the label uses.
		this.tskb = TouchScreenKeyboard.Open(this.isInteger?(this.valueInt.ToString()):this.value.ToString("#0.##"), TouchScreenKeyboardType.NumberPad);
		while(this.tskb.active)
			yield return 0;
		// Text that fails to parse leaves the value unchanged; parsed input goes through SetValue,
		// which clamps it and moves the button.
		if(!this.tskb.wasCanceled){
			if(this.isInteger){
				int parsed = 0;
				if(int.TryParse(this.tskb.text.Trim(), out parsed)){
					this.SetValue(parsed);
				}
			}else{
				float parsf = 0.0f;
				if(float.TryParse(this.tskb.text.Trim(), out parsf)){
					this.SetValue(parsf);
				}
			}
		}
		InputFixHandler.EnableTouchFix();
	}
}
