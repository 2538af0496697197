/*
 * Lists the turret game mode levels as cards in a scroll list, opens a level when its card is
 * tapped, and closes to the map. Show chooses a level to focus on: the first just-unlocked turret
 * item, or the user's current turret level during the turret tutorial. It builds the cards with
 * that level drawn locked, scrolls to it and plays unlock animations; with no such level it
 * scrolls to the current level. Afterwards it clears the just-unlocked items, runs tutorials and
 * may start the current level on its own. Update handles taps and applies the tutorial's scroller
 * freeze every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GUI_Turret : GUI_TabPage
{
	public Transform btnClose;
	public TextMesh lblNavigationTitle;
	public GUI_ScrollList_Simple scrollList;
	public GUI_Turret_Panel pStoryLevel;

    [System.NonSerialized]
	public List<GUI_Turret_Panel> storyLevels = new List<GUI_Turret_Panel>();

    /// <summary>
    /// Zero means there is nothing to animate. It must be set before InitLevels, which passes it to
    /// each card's Refresh.
    /// </summary>
    private int justUnlockedLevelID   = 0;
	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction = OnClose;

        lblNavigationTitle.SetText(RC4.Localize("MAINMENU_turret"));

        DItem itemToScroll = null;
        var justUnlockedItems = GUI_MainMenu.GetJustUnlockedItems(eItemID.gameMode_turret);
        if(justUnlockedItems!=null && justUnlockedItems.Count>0)
        {
            itemToScroll = justUnlockedItems[0];
        }

        // Reset on every show so a level from an earlier visit is not animated again.
        justUnlockedLevelID = 0;
        if(itemToScroll!=null)
        {
            justUnlockedLevelID = itemToScroll.SpecialID;
        }
        else if(User.Me.ActualTutorialId == MenuTutorial.eID.showGameModeTurret)
        {
            justUnlockedLevelID = User.Me.GetActualmissionLevel( eTier.gm_turret );
        }
		
        InitLevels();
		scrollList.SetScrolling( false );
		
		yield return base.Show(values);
		
		inputEnabled = false;

        if(justUnlockedLevelID!=0)  // Just unlocked something. Scroll to the right place and play anim
        {
            yield return ScrollToLevelID(justUnlockedLevelID);

            if(justUnlockedItems!=null)
            {
                // Only the first animation is awaited; the others are started alongside it so all
                // cards unlock together.
                for(int i=0;i<justUnlockedItems.Count;i++)
                {
                    var panel = GetTurretPanel(justUnlockedItems[i].SpecialID);
                    if(panel!=null)
                    {
                        if(i==0)
                        {
                            yield return panel.PlayUnlockAnim();
                        }
                        else
                        {
                            GUI_2D.Instance.StartCoroutine( panel.PlayUnlockAnim() );
                        }
                    }
                }
            }
            else
            {
                // Reached when there is no just-unlocked list, as in the tutorial case, so only
                // the focused card is animated.
                var panel = GetTurretPanel(justUnlockedLevelID);
                if(panel!=null)
                {
                    yield return panel.PlayUnlockAnim();
                }
            }
        }
        else                                            // Scroll to current level
        {
            yield return ScrollToLevelID(User.Me.GetActualmissionLevel( eTier.gm_turret ));
        }
        // Removed only after the animations, so the items are not animated again on the next show.
        GUI_MainMenu.RemoveJustUnlockedItem(eItemID.gameMode_turret);

        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.turret);
        MenuTutorial.Show(MenuTutorial.eID.showGameModeTurret);
		
        inputEnabled = true;

        // Starts the current level without a tap, but only when no tutorial is active and the
        // force flag is set.
        if( User.Me.ActualTutorialId == MenuTutorial.eID.none &&
            GUI_NotEnoughPopup.ForceShowGameMode )
        {
            var currentPanel = GetTurretPanel();
            if(currentPanel!=null)
            {
                GUI_2D.Instance.StartCoroutine(currentPanel.OnStart());
            }
        }
        // The flag is cleared in every case, so the automatic start happens at most once.
        GUI_NotEnoughPopup.ForceShowGameMode = false;
	}

    IEnumerator ScrollToLevelID(int levelID)
    {
        // If no card has this level ID, the coroutine ends at once without scrolling.
        var target = storyLevels.Find((GUI_Turret_Panel l)=>{ return l.LevelID==levelID;});
        if(target!=null)
        {
            var cp = scrollList.container.localPosition;
            // Negating the card offset moves the container so the card sits at the scroll list's
            // origin; with the list at x 0 and the card at x 820, x1 is -820 before clamping.
            float x1 = -(scrollList.transform.localPosition.x+target.transform.localPosition.x);
            x1 = Mathf.Clamp(x1,scrollList.minContainerPos,scrollList.maxContainerPos);
            // The start point is at most 900 to the right of the target, which shortens long
            // scrolls. With cp.x 0 and x1 -2000, x0 is -1100, so the list jumps to -1100 and then
            // eases to -2000.
            float x0 = Mathf.Min(x1+900,cp.x);
            x0 = Mathf.Clamp(x0,scrollList.minContainerPos,scrollList.maxContainerPos);
            
            // A speed of 2 makes the blend last about half a second.
            const float blendSpeed = 2;
            for(float t=0;t<1;)
            {
                t += Time.deltaTime*blendSpeed;
                cp.x = Util.Sinerp(x0, x1, Mathf.Clamp01(t));
                
                if(scrollList!=null)
                {
                    scrollList.container.localPosition = cp;
                }
                yield return 0;
            }
            // The last frame can fall short of t = 1, so the exact target is set after the loop.
            if(scrollList!=null)
            {
                cp.x = x1;
                scrollList.container.localPosition = cp;
            }
        }
    }
	
	protected override void Update()
	{
		base.Update();
		
		if( inputEnabled && GUI_2D.Instance.tappedObject!=null )
		{
			if(GUI_2D.Instance.tappedObject==btnClose)
			{
				GUI_2D.Instance.StartCoroutine( OnClose() );
			}
            else
            {
                foreach(var i in storyLevels)
                {
                    // The loop does not break, and any card whose background matches the tapped
                    // object starts its level.
                    if(GUI_2D.Instance.tappedObject==i.btnBgr)
                    {
                        scrollList.SetScrolling(false);
                        GUI_2D.Instance.StartCoroutine( i.OnStart() );
                    }
                }
            }
		}
        // This runs every frame, even with input off, so a tutorial freeze takes effect at once.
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
			GUI_2D.Instance.guiTopBar.SetSelection( GUI_TopBar.eIndex.none );
		}
	}
	
	void InitLevels()
	{
		for(int i=0;i<storyLevels.Count;i++)
		{
			Destroy(storyLevels[i].gameObject);
		}
		storyLevels.Clear();
		
		var gmTurrets	= MissionSystem.GetLevels<GMTurret>();
        // Cards follow displayOrder, not the order in which the mission system returns the levels.
        gmTurrets.Sort( (GMTurret g1, GMTurret g2) =>
                        {
                            return g1.displayOrder.CompareTo(g2.displayOrder);   
                        });

        int count=0;
        for(int i=0;i<gmTurrets.Count;i++)
        {
            var panel = Instantiate( pStoryLevel, scrollList.container );
            panel.gameObject.SetActive(true);
            panel.Refresh(gmTurrets[i],gmTurrets[i].levelID==justUnlockedLevelID);
            // Y and z come from the template; x steps by 350 from 120, so the third card (count 2)
            // sits at 820.
            var pos = pStoryLevel.transform.localPosition;
            pos.x = 120 + 350 * count;
            panel.transform.localPosition = pos;
            storyLevels.Add(panel);
            count++;
        }

		pStoryLevel.gameObject.SetActive(false);

        // With a screen width of 1280 and 6 cards, the limit is 1280-2100-63 = -883, capped at
        // maxContainerPos when the cards fit.
        scrollList.minContainerPos  = Mathf.Min(CGame.GetScreenWidth() - (count * 350) - 63, scrollList.maxContainerPos);
    }
    GUI_Turret_Panel GetTurretPanel(int levelID)
    {
        return storyLevels.Find((GUI_Turret_Panel l)=>
        {
            return l.LevelID==levelID;
        });
    }
    /// <summary>
    /// Returns null when no card matches the user's current turret level.
    /// </summary>
    public GUI_Turret_Panel GetTurretPanel()
    {
        return storyLevels.Find((GUI_Turret_Panel l) =>
        {
            return l.LevelID == User.Me.GetActualmissionLevel(eTier.gm_turret);
        });
    }

    /// <summary>
    /// Unlike the tap handlers, closing has no inputEnabled guard. After the fade it closes
    /// GUI_Events and goes to the map if no main menu exists.
    /// </summary>
    public IEnumerator OnClose()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
		yield return GUI_CrossFader.Show();
		yield return GUI_2D.Instance.CloseIE<GUI_Events>();

		if(GUI_2D.Instance.Get<GUI_MainMenu>()==null)
		{
			yield return GUI_2D.Instance.OnMap();
		}
    }
}
