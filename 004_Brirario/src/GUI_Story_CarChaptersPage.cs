/*
 * Builds a horizontally scrolling row of story tier cards, one for each sorted vehicle whose
 * vehicle tier has a level at index 2, and turns taps on those cards or the close button into
 * actions. Show rebuilds the cards before the base show runs, then keeps input off while tutorials
 * are queued. Update reacts to taps only while input is on and no level-up is pending. Closing
 * fades out, closes the story screen and opens the main menu if none exists yet.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUI_Story_CarChaptersPage : GUI_TabPage
{
	const float CARD_DIST		= 260;
	const float FIRST_CARD_POS	= 130;
	
	[Header("Tier Selection")]
	public Transform btnClose;
	public GUI_ScrollList_Simple scrollList;
	public GUI_Story_Tier_Panel pStoryTier;
	
	[System.NonSerialized]
	List<GUI_Story_Tier_Panel> storyTiers = new List<GUI_Story_Tier_Panel>();
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction = OnClose;
		
		InitStoryTiers();
		yield return base.Show(values);
		
		inputEnabled = false;
		
		MenuTutorial.Show(MenuTutorial.eID.welcome,2,false);
		MenuTutorial.Show(MenuTutorial.eID.tierUnlock);
		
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
				// The loop does not break, so every card whose button matches the tapped object
				// reacts.
				foreach(var i in storyTiers)
				{
					if(i.btnBgr!=null && GUI_2D.Instance.tappedObject==i.btnBgr && User.Me.IsTierAvalilable(i.tier))
					{
						SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
						scrollList.SetScrolling(false);
						GUI_2D.Instance.StartCoroutine(i.OnBgr());
					}
					
					// The locked button also needs the tier to be available before its action
					// starts.
					if(i.btnLocked!=null && GUI_2D.Instance.tappedObject==i.btnLocked && User.Me.IsTierAvalilable(i.tier))
					{
						SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
						
						GUI_2D.Instance.StartCoroutine(i.OnLocked());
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
	
	void InitStoryTiers()
	{
		// Old cards are destroyed first so that showing the page again does not stack duplicate
		// cards; the null check skips cards that are already destroyed.
		foreach(var i in storyTiers)
		{
			if(i!=null)
			{
				Destroy(i.gameObject);
			}
		}
		storyTiers.Clear();
		
		var vehicles	= VehicleDatas.GetSortedVehicleDatas();
		var user		= User.Me;
		
		// Owned vehicles come first, and each group is ordered by sort value; an unowned vehicle
		// with value 1 still comes after an owned one with value 9.
		vehicles.Sort((i,j) =>
		{
			var hasI = user.Inventory.HasVehicle( i.vehicleID );
			var hasJ = user.Inventory.HasVehicle( j.vehicleID );
			
			if(hasI==hasJ)
			{
				return i.GetSortValue().CompareTo(j.GetSortValue());
			}
			return hasI ? -1 : 1;
			
		});
		
		int count = 0;
		foreach(var i in vehicles)
		{
			var tier	= eTier.vehicle + i.vehicleID;
			var gm		= MissionSystem.GetLevel( tier, 2);
			if(gm==null)
			{
				continue;
			}
			
			var storyTier	= Instantiate( pStoryTier, scrollList.container );
			storyTier.gameObject.SetActive(true);
			// Cards step 260 to the right and alternate depth: count 0 gives (130,-80,0), count 1
			// gives (390,-80,-4) and count 2 gives (650,-80,0).
			storyTier.transform.localPosition = new Vector3( FIRST_CARD_POS + count*CARD_DIST, -80, -4*(count%2) );
			storyTier.tier = gm.tier;
			storyTier.Refresh();
			storyTiers.Add(storyTier);
			
			count++;
		}
		
		// The template is hidden only after cloning; each clone was activated on its own, so it
		// stays visible.
		pStoryTier.gameObject.SetActive(false);
		// With a screen width of 1280 and 5 cards, the limit is 1280-(4*260+260) = -20; Min keeps
		// the lower limit from rising above maxContainerPos when all cards fit.
		scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth()-((storyTiers.Count-1)*CARD_DIST+CARD_DIST), scrollList.maxContainerPos);
	}
	
	public void RefreshStoryTiers()
	{
		foreach(var i in storyTiers)
		{
			i.Refresh();
		}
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
		// Clearing inputEnabled turns a second tap during the fade into a no-op.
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
