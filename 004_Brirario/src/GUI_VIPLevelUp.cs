/*
 * Announces a reached VIP level. Show writes the level text and that level's benefits into a
 * scrolling label, calls User.InitEnergySystem, and then runs the base show. The show animation
 * waits for the GUI_VipLevelUP clip plus 0.1 s, the hide animation slides go_anim out, and OK or
 * the close action closes the screen once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_VIPLevelUp : GUI_Base 
{
	public GameObject go_anim;
	
	public Transform btn_ok;
	
	public TextMesh lbl_newLevel;
	public TextMesh lbl_benefits;
	public GUI_ScrollList_Simple scrollList;

	private int newLevel;
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		
		inputEnabled = false;
		OnCloseAction = OnOk;
		
		// values[0] must be a boxed int holding the new level; any other type makes the cast
		// throw.
		newLevel = (int)values[0];
		TextExtensions.SetText(lbl_newLevel, RC4.LocalizeFormatted("VIP_level_reached", Util.Colorize(newLevel, eColors.grinchGreen)));
		
		VIPSystem.VIPLevel lvlInf = VIPSystem.GetVIPLevelInfo(newLevel);
		if( lvlInf != null ) {
			TextExtensions.SetText(lbl_benefits, lvlInf.ToString(), eFont.Font1, false);
			
			scrollList.maxContainerPos = Mathf.Max(lbl_benefits.GetComponent<Renderer>().bounds.size.y - scrollList.GetComponent<BoxCollider2D>().size.y, 0);
			scrollList.container.localPosition = Vector3.zero;
		}

		User.InitEnergySystem();
		
		yield return base.Show();
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if( GUI_2D.Instance.tappedObject != null && inputEnabled == true ) {
			if( GUI_2D.Instance.tappedObject == btn_ok ) {
				GUI_2D.Instance.StartCoroutine(OnOk());
			} 
		}
	}
	
	/// <summary>
	/// Overridden with an empty body, replacing the base class's preparation step.
	/// </summary>
	public override void PrepareShowAnim ()
	{
	}
	
	public override IEnumerator PlayShowAnim ()
	{
		GetComponent<Animation>().Play("GUI_VipLevelUP");		
		float len = GetComponent<Animation>().GetClip("GUI_VipLevelUP").length;
		
		yield return new WaitForSeconds(len + 0.1f);
	}
	
	public override IEnumerator PlayHideAnim ()
	{
		yield return GUIAnimation.PlayHideAnim_BOTTOM(go_anim);
	}
	
	private IEnumerator OnOk()
	{
		if( inputEnabled == true ) {
			inputEnabled = false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_2D.Instance.CloseIE<GUI_VIPLevelUp>();
		}
	}	
}
