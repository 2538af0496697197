/*
 * Builds the challenge game modes as cards in a horizontal scroll list and handles taps on them.
 * Show rebuilds the cards, then with input blocked it animates the list to a just-unlocked level
 * or the current mission level. It also clears the unlock marker, runs the tutorial checks, and
 * can start the current card when GUI_NotEnoughPopup asks for that. While inputEnabled is set,
 * Update routes taps either to the close button or to a card's OnStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Challenge : GUI_TabPage
{
    /// <summary>
    /// Horizontal spacing between cards, also used to work out how far the list can scroll.
    /// </summary>
    private const float CARD_OFFSET             = 330f;
    private List<GUI_Challenge_Panel> challengePanels = new List<GUI_Challenge_Panel> ();
    public Transform   btnClose; 
	public TextMesh    lblNavigationTitle;
    public GUI_ScrollList_Simple scrollList;
    public GUI_Challenge_Panel   pChallengePanel;

    /// <summary>
    /// Zero means there is no unlock target, and Show then scrolls to the current mission level.
    /// </summary>
    private int         justUnlockedLevelID;

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);

        OnCloseAction       = OnClose;

        DItem itemToScroll = null;
        // Only the first just-unlocked item is used, and its SpecialID is taken as the level ID.
        List<DItem> unlockedItems         = GUI_MainMenu.GetJustUnlockedItems(eItemID.gameMode_challenge);
        if (unlockedItems != null && unlockedItems.Count > 0)
        { 
            itemToScroll = unlockedItems[0];
        }
        if (itemToScroll != null)
        {
            justUnlockedLevelID = itemToScroll.SpecialID;
        }
        else if (User.Me.ActualTutorialId == MenuTutorial.eID.showGameModeChallenge)
        {
            justUnlockedLevelID = User.Me.GetActualmissionLevel(eTier.gm_challenge);
        }


        InitLevels();
        // Scrolling is off while the cards are rebuilt; the scroll coroutines turn it back on when
        // their animation ends.
        scrollList.SetScrolling(false);

        yield return base.Show(values);

        // Taps are ignored during the scroll animation and the tutorials, so no card can be
        // started in the middle of that sequence.
        inputEnabled = false;

        if (justUnlockedLevelID != 0)
        {
            yield return ScrollToLevelID(justUnlockedLevelID);
        }
        else
        {
            yield return ScrollToLevelID(User.Me.GetActualmissionLevel(eTier.gm_challenge));
        }
  
        // The unlock marker is removed after scrolling so that a later Show does not target the
        // same level again.
        GUI_MainMenu.RemoveJustUnlockedItem(eItemID.gameMode_challenge);

        yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.challenge);
        MenuTutorial.Show(MenuTutorial.eID.showGameModeChallenge, 1, false);

        inputEnabled = true;

        // The start is automatic only when no tutorial is active; the flag is reset after this
        // either way, so the auto-start happens at most once for each time the flag is set.
        if (User.Me.ActualTutorialId == MenuTutorial.eID.none && GUI_NotEnoughPopup.ForceShowGameMode)
        {

            GUI_Challenge_Panel targetPanel = GetChallengePanel();

            if (targetPanel != null)
            {
                // Runs on GUI_2D, so the coroutine is not tied to this page's GameObject.
                GUI_2D.Instance.StartCoroutine(targetPanel.OnStart());
            }
        }


        GUI_NotEnoughPopup.ForceShowGameMode = false;
    }


    public IEnumerator ScrollToActual()
    {
        GUI_Challenge_Panel actual = challengePanels.Find(l => l.IsActual);

        if (actual != null && scrollList != null)
        {
            scrollList.isScrollingEnabled   = false;

            // The target x moves the container by the world x gap to the actual card, plus 250
            // scaled by the screen aspect.
            float dist = scrollList.container.position.x - actual.transform.position.x + 250f * CGame.GetWidthAspectScale();

            Vector3 cp = scrollList.container.localPosition;

            float x1 = cp.x + dist;
            x1  = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);

            // The animation starts at most 900 units past the target. Example: x1 = -1000 and cp.x
            // = 200 give x0 = -100, so the list jumps there and then eases to -1000.
            float x0 = Mathf.Min(x1 + 900f, cp.x);
            x0  = Mathf.Clamp(x0, scrollList.minContainerPos, scrollList.maxContainerPos);

            float t = 0f;

            while (t < 1f && scrollList != null)
            {
                // Adding twice deltaTime makes the ease last about half a second; the loop ends
                // early if the scroll list is destroyed.
                t += Time.deltaTime * 2;
                cp.x = Util.Sinerp(x0, x1, Mathf.Clamp01(t));
                scrollList.container.localPosition = cp;
                yield return 0;
            }
            // Snaps to the exact target after the eased steps.
            cp.x    = x1;
            if (scrollList != null)
            {
                scrollList.container.localPosition = cp;
                scrollList.isScrollingEnabled = true;
            }
        }
    }

    public IEnumerator ScrollToLevelID(int levelID)
    {
        GUI_Challenge_Panel target = challengePanels.Find(l => l.LevelID == levelID);

        if (target != null && scrollList != null)
        { 
            scrollList.isScrollingEnabled   = false;

            Vector3 cp = scrollList.container.localPosition;

            // Target x is the negated sum of the list's and the card's local x. Example: list at 0
            // and the fourth card at 120 + 330*3 = 1110 give -1110, which is then clamped to the
            // scroll range.
            float x1 = -(scrollList.transform.localPosition.x + target.transform.localPosition.x);
            x1  = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);

            float x0 = Mathf.Min(x1 + 900f, cp.x);
            x0  = Mathf.Clamp(x0, scrollList.minContainerPos, scrollList.maxContainerPos);

            float t = 0f;

            while (t < 1f && scrollList != null)
            {
                t += Time.deltaTime * 2;
                cp.x = Util.Sinerp(x0, x1, Mathf.Clamp01(t));
                scrollList.container.localPosition = cp;
                yield return 0;
            }
            cp.x    = x1;
            if (scrollList != null)
            {
                scrollList.container.localPosition = cp;
                scrollList.isScrollingEnabled = true;
            }
        }
    }


    protected override void Update()
    {
        base.Update();
        if (inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject != null)
            {
                if (GUI_2D.Instance.tappedObject == btnClose)
                {
                    GUI_2D.Instance.StartCoroutine(OnClose());
                }
                else 
                {
                    // Scrolling stops before the tapped card's OnStart runs on GUI_2D.
                    foreach (GUI_Challenge_Panel panel in challengePanels)
                    {
                        if (GUI_2D.Instance.tappedObject == panel.btnBgr)
                        {
                            scrollList.SetScrolling(false);
                            GUI_2D.Instance.StartCoroutine(panel.OnStart());
                        }
                    }
                }
            }
        }
        // Recomputed every frame from the tutorial freeze flag, whether or not input is enabled.
        scrollList.isScrollingEnabled = !MenuTutorial.freezescrollers;

    }

	protected override void OnDestroy ()
	{
        base.OnDestroy ();


	}

    public override void OnReactivate ()
    {
        base.OnReactivate();
        if (GUI_2D.Instance.guiTopBar != null) 
        { 
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.none);
        }
    }

    private void InitLevels()
    {
        // Cards from an earlier Show are destroyed, so showing the page again does not duplicate
        // them.
        for (int i = 0; i < challengePanels.Count; i++) 
        {
            Destroy(challengePanels[i].gameObject);
        }
        challengePanels.Clear();



        List<GMChallenge>  gameModes = MissionSystem.GetLevels<GMChallenge>();

        // Cards are ordered by ascending displayOrder.
        gameModes.Sort((g1, g2) => {
            return g1.displayOrder.CompareTo(g2.displayOrder);   
        });

        int counter = 0;

        for (int i = 0; i < gameModes.Count; i++) 
        {
            GUI_Challenge_Panel panel = GameObject.Instantiate(pChallengePanel, scrollList.container);
            panel.gameObject.SetActive(true);
            panel.Refresh(gameModes[i], counter, false);

            // y and z come from the template; x is 120 + 330 * counter, so the cards sit at 120,
            // 450, 780 and so on.
            Vector3 pos = pChallengePanel.transform.localPosition;
            pos.x                       = 120f + CARD_OFFSET * counter;
            panel.transform.localPosition   = pos;

            challengePanels.Add(panel);
            counter++;
        }

            // The template is hidden after cloning; the clones were switched on one by one, so
            // they stay visible.
            pChallengePanel.gameObject.SetActive(false);

        // Example: width 1280 and 6 cards give 1280 - 1980 - 63 = -763. With few cards the result
        // is capped at maxContainerPos, so the list cannot scroll.
        scrollList.minContainerPos  = Mathf.Min(CGame.GetScreenWidth(true) - (counter * CARD_OFFSET) - 63f, scrollList.maxContainerPos);

    }

    private GUI_Challenge_Panel GetChallengePanel (int levelID)
    {
        return challengePanels.Find(l => l.LevelID == levelID);
    }

    public GUI_Challenge_Panel GetChallengePanel()
    {
        // Returns null when no card matches the current challenge mission level.
        return challengePanels.Find(l => l.LevelID == User.Me.GetActualmissionLevel(eTier.gm_challenge));
    }
       


	public IEnumerator OnClose()
	{
		// The guard stops a second close; inputEnabled is not set back on here.
		if( inputEnabled ) {
			inputEnabled = false;
			
			SoundManager.Instance.Play2D( SoundManager.eSoundClip2D.GUI_Button_Close_01 );

            yield return GUI_CrossFader.Show();

            yield return GUI_2D.Instance.CloseIE<GUI_Events>();

            // Goes to the map only when no main menu is open after GUI_Events closes.
            if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)
            {
                yield return GUI_2D.Instance.OnMap();
            }
		}
	}
}
