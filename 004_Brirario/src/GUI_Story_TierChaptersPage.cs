/*
 * Shows a fixed, scene-placed list of story tier cards in a scroll list, refreshing them on each
 * show instead of building them. The scroll range is set from the card count, tutorials are
 * awaited one after the other, and taps open a card only when its tier is available. Closing fades
 * out, closes the story screen and falls back to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUI_Story_TierChaptersPage : GUI_TabPage
{
	const float CARD_DIST		= 360;
	const float FIRST_CARD_POS	= 170;
	
	[Header("Tier Selection")]
	public Transform btnClose;
	public GUI_ScrollList_Simple scrollList;
	public List<GUI_Story_Tier_Panel> storyTiers;
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction = OnClose;
		
		RefreshStoryTiers();
		yield return base.Show(values);
		
		// Input stays off until the tutorials are shown, so taps cannot trigger actions under
		// them; the tier a highlight points at is then tapped on this page.
		inputEnabled = false;
		
		// ShowIE is awaited, so the second tutorial starts only after the first one finishes.
		yield return MenuTutorial.ShowIE(MenuTutorial.eID.welcome,2,false);
		yield return MenuTutorial.ShowIE(MenuTutorial.eID.tierUnlock,0);
		
		inputEnabled = true;
	}
	
	protected override void Update()
	{
		base.Update();
		
		if( inputEnabled && GUI_2D.Instance.tappedObject!=null && !MissionSystem.needToHandleLevelUp)
		{
			if(GUI_2D.Instance.tappedObject==btnClose)
			{
				GUI_2D.Instance.StartCoroutine( OnClose() );
			}
			else
			{
				// The loop does not break, and every card whose background matches the tapped
				// object and whose tier is available runs OnBgr.
				foreach(var i in storyTiers)
				{
					if(GUI_2D.Instance.tappedObject==i.btnBgr && User.Me.IsTierAvalilable(i.tier))
					{
						SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
						scrollList.SetScrolling(false);
						GUI_2D.Instance.StartCoroutine(i.OnBgr());
					}
				}
			}
		}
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
			GUI_2D.Instance.guiTopBar.SetSelection( GUI_TopBar.eIndex.none );
		}
	}
	
	public void RefreshStoryTiers()
	{
		foreach(var i in storyTiers)
		{
			i.Refresh();
		}
		// With a screen width of 1280 and 4 cards, the limit is 1280-(3*360+170*2) = -140. Capping
		// it at maxContainerPos keeps the range from inverting when the cards fit on screen.
		scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth()-((storyTiers.Count-1)*CARD_DIST+FIRST_CARD_POS*2), scrollList.maxContainerPos);
	}
	
	public GUI_Story_Tier_Panel GetPanel( eTier tier )
	{
		foreach(var i in storyTiers)
		{
			if(i!=null && i.tier==tier)
			{
				return i;
			}
		}
		return null;
	}
	
	IEnumerator OnClose()
	{
		// The guard makes repeated close taps harmless once closing has begun.
		if(inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_Button_Close_01 );

			yield return GUI_CrossFader.Show();

			yield return GUI_2D.Instance.CloseIE<GUI_Story>();

			if(GUI_2D.Instance.Get<GUI_MainMenu>()==null)
			{
				yield return GUI_2D.Instance.ShowIE<GUI_MainMenu>();
			}
		}
	}
}
