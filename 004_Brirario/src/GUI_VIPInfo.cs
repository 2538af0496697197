/*
 * Shows the player's VIP status. Show fills every label through RefreshVIP, which also hides the
 * benefits popup, and then waits until the screen is hidden. RefreshVIP reads the current and next
 * level thresholds, sets a progress bar and a marker between them, and locks the buttons above the
 * current level. Tapping a level button opens a popup with that level's benefits in a scroll list.
 * Back closes the screen behind a cross-fade and opens the main menu when nothing else is open.
 */
using UnityEngine;
using System.Collections;

public class GUI_VIPInfo : GUI_Base 
{
	public Transform btn_back;
	
	public TextMesh lblVipLevel;
	
	public TextMesh lblVipPrevLevel;
	public TextMesh lblVipPrevPoint;
	
	public TextMesh lblVipNextLevel;
	public TextMesh lblVipNextPoint;
	public GameObject goVipActualPoint;
	public TextMesh lblVipActualPoint;
	
	public GameObject[] vipButtons;
	
	public Progressbar pbProgress;
	
	public GameObject goBenefits;
	public GameObject goBenefitsAnim;
	public GameObject goBenefitsBgr;
	public TextMesh lblbenefitsTitle;
	public TextMesh lblBenefitsDesc;
	public Transform btnCloseBenefits;
	public GUI_ScrollList_Simple scrollList;
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		
		inputEnabled = false;
		OnCloseAction = OnBack;
		
		RefreshVIP();
		
		yield return base.Show();
		
		while( isShown == true ) {
			yield return 0;
		}
	}
	
	protected override void Update ()
	{
		base.Update();
		
		if( GUI_2D.Instance.tappedObject != null && inputEnabled == true ) {
			
			if( GUI_2D.Instance.tappedObject == btn_back ) {
				GUI_2D.Instance.StartCoroutine( OnBack() );
			} else if( GUI_2D.Instance.tappedObject == btnCloseBenefits ) {
				SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
				HideBenefits();
			} else {
				for( int i = 0; i < vipButtons.Length; i++ ) {
					if( GUI_2D.Instance.tappedObject == vipButtons[i].transform ) {
						SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
						// Button index i maps to VIP level i + 1, so the first button shows level
						// 1.
						ShowBenefits(i + 1);
						break;
					}
				}
			}
		}
	}
	
	public void RefreshVIP()
	{
		int level = VIPSystem.Instance.Level;
		VIPSystem.VIPLevel lvlInf = VIPSystem.GetVIPLevelInfo(level);
		VIPSystem.VIPLevel nextLvlInf = VIPSystem.GetVIPLevelInfo(level + 1);
		// At the top level there is no next level, so the current one is used for both ends, and
		// the previous-level labels are hidden below.
		if( nextLvlInf == null ) {
			nextLvlInf = lvlInf;
		}
		
		float reqPoint = lvlInf.pointRequirement;
		float reqNextPoint = nextLvlInf.pointRequirement;
				
		TextExtensions.SetText(lblVipLevel, lvlInf.level + string.Empty);
		
		TextExtensions.SetText(lblVipPrevLevel, string.Format(Localization.Localize("VIP_level"), lvlInf.level));
		TextExtensions.SetText(lblVipPrevPoint, "(" + Util.FormatCash((int)reqPoint) + ")");
		TextExtensions.SetText(lblVipNextLevel, string.Format(Localization.Localize("VIP_level"), nextLvlInf.level));
		TextExtensions.SetText(lblVipNextPoint, "(" + Util.FormatCash((int)reqNextPoint) + ")");

		TextExtensions.SetText(lblVipActualPoint, "(" + Util.FormatCash(User.Me.Inventory.Get(eItemID.vipPoint)) + ")");
		
		
		if( lvlInf.level == nextLvlInf.level ) {
			lblVipPrevLevel.gameObject.SetActive(false);
			lblVipPrevPoint.gameObject.SetActive(false);
		}
		
		// Progress is the share of the gap between the two thresholds that the player's points
		// cover, clamped to 0..1. Example: thresholds 1000 and 3000 with 2000 points give (2000 -
		// 1000) / 2000 = 0.5.
		float progress = Mathf.Clamp01((User.Me.Inventory.Get(eItemID.vipPoint) - reqPoint) / (reqNextPoint - reqPoint));
		pbProgress.SetProgress(progress);
		
		Vector3 goVipActualPointNewPos = lblVipPrevPoint.transform.position;
		// The marker moves from the previous-point label to 3 units left of the next-point label
		// and sits 80 units below; at progress 0.5 it lands halfway.
		goVipActualPointNewPos.x = Mathf.Lerp(lblVipPrevPoint.transform.position.x, lblVipNextPoint.transform.position.x - 3, progress);
		goVipActualPointNewPos.y -= 80;
		goVipActualPoint.transform.position = goVipActualPointNewPos;
		
		goBenefits.SetActive(false);
		
		for( int i = 0; i < vipButtons.Length; i++ ) {
			// Buttons whose index is at or above the current level show the locked background; at
			// level 2, buttons 0 and 1 are unlocked. The children are found by the names
			// bgr_locked and lbl_title.
			vipButtons[i].transform.Find("bgr_locked").gameObject.SetActive(i >= level);
			TextExtensions.SetText(vipButtons[i].transform.Find("lbl_title").GetComponent<TextMesh>(), string.Format(Localization.Localize("VIP_level"), i + 1));
		}
	}
	
	private void ShowBenefits(int lvl)
	{
		VIPSystem.VIPLevel lvlInf = VIPSystem.GetVIPLevelInfo(lvl);
		
		if( lvlInf != null ) {
			
			TextExtensions.SetText(lblbenefitsTitle, string.Format(Localization.Localize("VIP_level"), lvl));
			TextExtensions.SetText(lblBenefitsDesc, lvlInf.ToString(), eFont.Font1, false);
			
			// The scroll range is the text height minus the visible collider height, never below
			// 0, and the list is reset to the top.
			scrollList.maxContainerPos = Mathf.Max(lblBenefitsDesc.GetComponent<Renderer>().bounds.size.y - scrollList.GetComponent<BoxCollider2D>().size.y, 0);
			scrollList.container.localPosition = Vector3.zero;
			
			GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowPopupAnim(goBenefits, goBenefitsAnim, goBenefitsBgr));
		}
	}
	
	private void HideBenefits()
	{
		GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.HidePopupAnim(goBenefits, goBenefitsAnim, goBenefitsBgr));
	}
	
	public IEnumerator OnBack()
	{
		if( inputEnabled == true ) {
			inputEnabled = false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_CrossFader.Show();
			yield return GUI_2D.Instance.CloseIE(this);
			
			// The main menu is opened only when no GUI remains open and the main menu is not
			// already shown.
			if( GUI_2D.Instance.GetGUICount() == 0 && GUI_2D.Instance.Get<GUI_MainMenu>() == null ) {
				yield return GUI_2D.Instance.ShowIE<GUI_MainMenu>();
			}
		}
	}
}
