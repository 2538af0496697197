/*
 * Shows a horizontally scrolling row of endurance cards, one for each available endurance game
 * mode, and lets the player open a card or close the screen. Show rebuilds the cards through
 * InitLevels. While input is blocked, it then eases the scroll list to a just-unlocked level or to
 * the player's actual endurance level and runs the tutorial checks. Update sends taps to the close
 * button or to a card's background, which starts that card's OnStart, and redraws a daily
 * countdown each frame. endurancePanels is the shared list that InitLevels fills and that the
 * scroll, lookup and refresh methods search.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GUI_Endurance : GUI_Base
{
	public Transform btnClose;
	public TextMesh lblNavigationTitle;
	public TextMesh lbl_time;
	public GUI_ScrollList_Simple scrollList;
	public GUI_Endurance_Panel pEndurancePanel;
	/// <summary>
	/// Clones of the template pEndurancePanel, kept in display order; InitLevels destroys and
	/// replaces them on every Show.
	/// </summary>
	private List<GUI_Endurance_Panel> endurancePanels=new List<GUI_Endurance_Panel>();
	/// <summary>
	/// Cards sit at local x = FIRST_CARD_POS + CARD_DIST * index, so the third card (index 2) lands
	/// at 175 + 540 = 715.
	/// </summary>
	private const float CARD_DIST=270;
	private const float FIRST_CARD_POS=175;
	/// <summary>
	/// The value 0 means no scroll target was picked, and Show then scrolls to the actual endurance
	/// level instead.
	/// </summary>
	private int justUnlockedLevelID=0;
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction=OnClose;
		DItem itemToScroll=null;
		// The first just-unlocked endurance item wins, and its SpecialID is used as the level ID
		// to scroll to.
		System.Collections.Generic.List<DItem> unlockedItems=GUI_MainMenu.GetJustUnlockedItems(eItemID.gameMode_endurance);
		if(unlockedItems!=null && unlockedItems.Count>0){
			itemToScroll=unlockedItems[0];
		}
		if(itemToScroll!=null){
			justUnlockedLevelID=itemToScroll.SpecialID;
		}else if(User.Me.ActualTutorialId==MenuTutorial.eID.showGameModeEndurance){
			justUnlockedLevelID=User.Me.GetActualmissionLevel(eTier.gm_endurance);
		}
		// Cards must exist before scrolling, because ScrollToLevelID searches endurancePanels.
		InitLevels();
		scrollList.SetScrolling(false);
		yield return base.Show(values);
		// Input stays off through the scroll and the tutorial checks, so a tap cannot open a card
		// or close the screen mid-animation.
		inputEnabled=false;
		if(justUnlockedLevelID!=0){
			yield return ScrollToLevelID(justUnlockedLevelID);
		}else{
			yield return ScrollToLevelID(User.Me.GetActualmissionLevel(eTier.gm_endurance));
		}
		GUI_MainMenu.RemoveJustUnlockedItem(eItemID.gameMode_endurance);
		yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.tournament);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeEndurance,1,false);
		inputEnabled=true;
		// When no tutorial is running and ForceShowGameMode is set, the actual level's card is
		// opened as if tapped; the flag is cleared afterwards in every case.
		if(User.Me.ActualTutorialId==MenuTutorial.eID.none && GUI_NotEnoughPopup.ForceShowGameMode){
			GUI_Endurance_Panel panel=GetEndurancePanel();
			if(panel!=null){
				GUI_2D.Instance.StartCoroutine(panel.OnStart());
			}
		}
		GUI_NotEnoughPopup.ForceShowGameMode=false;
	}

	/// <summary>
	/// Eases the container so that the card marked IsActual ends 250 aspect-scaled units from the
	/// container's position, clamped to the scroll limits. Because t grows by 2 * deltaTime, the
	/// animation takes about half a second.
	/// </summary>
	IEnumerator ScrollToActual ()
	{
		GUI_Endurance_Panel actual=endurancePanels.Find(l=>l.IsActual);
		if(actual!=null)
		{
			float dist=scrollList.container.position.x - actual.transform.position.x + 250 * CGame.GetWidthAspectScale();
			Vector3 cp=scrollList.container.localPosition;
			Vector3 target=cp;
			target.x+=dist;
			target.x=Mathf.Clamp(target.x,scrollList.minContainerPos,scrollList.maxContainerPos);
			Vector3 start=cp;
			// The start is pulled to at most 900 units right of the target, so the visible travel
			// is capped: target -1200 with the current x at 0 starts the ease at -300.
			start.x=Mathf.Min(target.x+900,cp.x);
			start.x=Mathf.Clamp(start.x,scrollList.minContainerPos,scrollList.maxContainerPos);
			float t=0;
			while(t<1)
			{
				t+=Time.deltaTime * 2f;
				cp.x=Util.Sinerp(start.x,target.x,Mathf.Clamp01(t));
				scrollList.container.localPosition=cp;
				yield return null;
			}
			cp.x=target.x;
			scrollList.container.localPosition=cp;
		}
	}
	/// <summary>
	/// Moves the container so the card whose LevelID matches sits at the scroll list's origin,
	/// using the same half-second sine ease as ScrollToActual. If no card matches, nothing moves.
	/// </summary>
	IEnumerator ScrollToLevelID (int levelID)
	{
		GUI_Endurance_Panel target=endurancePanels.Find(l=>l.LevelID==levelID);
		if(target!=null && scrollList!=null)
		{
			Vector3 cp=scrollList.container.localPosition;
			// Example: scroll list at local x 0 and card at 715 gives a container x of -715,
			// before clamping.
			Vector3 newpos=-(scrollList.transform.localPosition+target.transform.localPosition);
			Vector3 target2=cp;
			target2.x=Mathf.Clamp(newpos.x,scrollList.minContainerPos,scrollList.maxContainerPos);
			Vector3 start=cp;
			start.x=Mathf.Min(target2.x+900,cp.x);
			start.x=Mathf.Clamp(start.x,scrollList.minContainerPos,scrollList.maxContainerPos);
			float t=0;
			// scrollList is rechecked each frame so the coroutine stops quietly if the list is
			// destroyed mid-animation.
			while(t<1 && scrollList!=null)
			{
				t+=Time.deltaTime * 2f;
				cp.x=Util.Sinerp(start.x,target2.x,Mathf.Clamp01(t));
				scrollList.container.localPosition=cp;
				yield return null;
			}
			cp.x=target2.x;
			if(scrollList!=null){
				scrollList.container.localPosition=cp;
			}
		}
	}
	protected override void Update()
	{
		base.Update();
		if(inputEnabled && GUI_2D.Instance.tappedObject!=null)
		{
			if(GUI_2D.Instance.tappedObject==btnClose)
			{
				GUI_2D.Instance.StartCoroutine(OnClose());
			}
			else
			{
				foreach(GUI_Endurance_Panel panel in endurancePanels){
					if(GUI_2D.Instance.tappedObject==panel.btnBgr){
						// Scrolling is switched off before the card opens its follow-up screen.
						scrollList.SetScrolling(false);
						GUI_2D.Instance.StartCoroutine(panel.OnStart());
					}
				}
			}
		}
		// The label counts down to the next server midnight: at 18:30 server time it shows 24h -
		// 18:30 = 5:30. It stays empty while the server time is unknown (MinValue).
		DateTime t=ServerCommunication.Instance.GetServerTime();
		if(t==DateTime.MinValue){
			lbl_time.SetText(string.Empty);
		}else{
			lbl_time.SetText( Util.GetFormattedTime5(TimeSpan.FromHours(24) - t.TimeOfDay ));
		}
		// A running menu tutorial can freeze the scroller.
		scrollList.isScrollingEnabled = !MenuTutorial.freezescrollers;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	public override void OnReactivate()
	{
		base.OnReactivate();
		if(GUI_2D.Instance.guiTopBar!=null)
		{
			GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.none);
		}
	}
	/// <summary>
	/// Keeps only mission levels of tier gm_endurance that report IsAvailable, sorts them by
	/// displayOrder, and creates one card for each.
	/// </summary>
	private void InitLevels()
	{
		//endurance panels
		for(int i=0;i<endurancePanels.Count;i++){
			Destroy(endurancePanels[i].gameObject);
		}
		endurancePanels.Clear();
		List<GMEndurance> list= new List<GMEndurance>();
		for(int i=0;i<MissionSystem.MissionLevels.Count;i++){
			if(MissionSystem.MissionLevels[i].tier==eTier.gm_endurance && (MissionSystem.MissionLevels[i] as GMEndurance).IsAvailable())
			{
				list.Add(MissionSystem.MissionLevels[i] as GMEndurance);
			}
		}
		list.Sort((gm1,gm2)=>{return gm1.displayOrder.CompareTo(gm2.displayOrder);});
		int count=0;
		for(int i=0;i<list.Count;i++){
			if(list[i].IsUnlocked()){
				// Ranking groups are loaded only for unlocked levels; locked cards still get a
				// card.
				EnduranceManager.Instance.LoadGroup(list[i].levelID);
			}
			GUI_Endurance_Panel panel=Instantiate(pEndurancePanel,scrollList.container) as GUI_Endurance_Panel;
			panel.gameObject.SetActive(true);
			panel.Refresh(list[i], false);
			// The y and z positions come from the template, so only x varies between cards.
			Vector3 pos=pEndurancePanel.transform.localPosition;
			pos.x=FIRST_CARD_POS+(CARD_DIST*count);
			panel.transform.localPosition=pos;
			endurancePanels.Add(panel);
			count++;
		}
		// The template is hidden after cloning, so only the clones are visible; each clone is
		// activated explicitly because the template may already be inactive on a rebuild.
		pEndurancePanel.gameObject.SetActive(false);
		// Leftmost scroll limit that keeps the last card on screen: with a 1280 screen width and 5
		// cards, 1280 - (350 + 4*270) = -150. It is capped at maxContainerPos, so a short list
		// yields min = max.
		scrollList.minContainerPos = Mathf.Min( CGame.GetScreenWidth(true) - (350+(count-1) * CARD_DIST), scrollList.maxContainerPos);
	}
	public void Refresh()
	{
		if(endurancePanels!=null){
            foreach(GUI_Endurance_Panel panel in endurancePanels){
				if(panel!=null){
                    panel.Refresh();
                }
            }
		}
	}
	/// <summary>
	/// Returns the first card with the given level ID, or null.
	/// </summary>
	GUI_Endurance_Panel GetEndurancePanel(int levelID)
	{
		foreach(GUI_Endurance_Panel panel in endurancePanels){
			if(panel.LevelID==levelID){
				return panel;
			}
		}
		return null;
	}
	public GUI_Endurance_Panel GetEndurancePanel()
	{
		foreach(GUI_Endurance_Panel panel in endurancePanels){
			// Returns the card of the player's actual endurance level, or null if that level has
			// no card.
			if(panel.LevelID==User.Me.GetActualmissionLevel(eTier.gm_endurance)){
				return panel;
			}
		}
		return null;
	}
	public IEnumerator OnClose()
	{
		// The inputEnabled guard keeps a double tap from closing twice. If the main menu is not
		// open underneath, the player goes back to the map.
		if(inputEnabled){
			inputEnabled=false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_CrossFader.Show();
			yield return GUI_2D.Instance.CloseIE<GUI_Endurance>();
			if(GUI_2D.Instance.Get<GUI_MainMenu>()==null){
				yield return GUI_2D.Instance.OnMap();
			}
		}
	}
}
