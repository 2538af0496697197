/*
 * Shows one card for each MissionSystem level whose tier is gm_explore, in a horizontal scroll
 * list. On show it scrolls either to the level of a just-unlocked explore item or to the user's
 * current explore level. Show builds and refreshes the cards and shows a just-unlocked card as
 * locked. It then runs the base show and the tutorial check with input and scrolling off, and
 * waits for the scroll. Next it plays the unlock animation, clears the just-unlocked flag and
 * turns input back on. The scroll coroutine is kept in cr_scrollAnim, so a new scroll and
 * OnDisable can stop it. Update handles the close button and card taps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Scavenge : GUI_TabPage
{
	/// <summary>
	/// Card k sits at x = 75 + 270 * k.
	/// </summary>
	public const float FIRST_POS_X = 75f;
	public const float CARD_DIST = 270f;

	public Transform btnClose;
	public GUI_ScrollList_Simple scrollList;
	public GUI_Scavenge_Panel pScavengePanel;

	private List<GUI_Scavenge_Panel> scavengePanels = new List<GUI_Scavenge_Panel>();

	/// <summary>
	/// Cleared by ScrollToLevelID when it finishes; stopped and cleared before a new scroll and in
	/// OnDisable.
	/// </summary>
	private Coroutine cr_scrollAnim;

	////////////////////////////////////////////////////////////////
	///	INIT
	////////////////////////////////////////////////////////////////	
	public override IEnumerator Show(params object[] values)
	{
		gameObject.SetActive(true);
		OnCloseAction = OnClose;
		InitPanels();
		RefreshPanels();

		DItem itemToScroll = null;
		// Only the first just-unlocked item is used; its SpecialID is matched against card
		// LevelIDs.
		List<DItem> unlockedItems = GUI_MainMenu.GetJustUnlockedItems(eItemID.gameMode_explore);
		if(unlockedItems != null && unlockedItems.Count > 0)
		{
			itemToScroll = unlockedItems[0];
		}

		if (itemToScroll != null)
		{
			// The target card is shown as locked so that PlayUnlockAnim, run after the scroll, can
			// reveal it.
			GUI_Scavenge_Panel targetPanel = GetScavengePanel(itemToScroll.SpecialID);
			if(targetPanel != null)
			{
				targetPanel.goLocked.SetActive(true);
				targetPanel.goUnlocked.SetActive(false);
			}
		}

		scrollList.isScrollingEnabled = false; // Prevent scrolling while show scroll anim
		yield return base.Show(values);

		inputEnabled = false;

		yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.scavenge);

		if (itemToScroll != null)
		{
			GUI_Scavenge_Panel panel = GetScavengePanel(itemToScroll.SpecialID);

			// Scroll to level if its not the level we already see
			if (cr_scrollAnim != null)
			{
				StopCoroutine(cr_scrollAnim);
				cr_scrollAnim = null;
			}

			// Unity's this != null check is false for a destroyed object, and StartCoroutine
			// cannot start on an inactive GameObject, hence the guard before each scroll.
			if (this != null && this.gameObject != null && gameObject.activeSelf)
			{
				// Yielding the Coroutine waits until the scroll animation finishes before the
				// unlock animation plays.
				yield return cr_scrollAnim = StartCoroutine(ScrollToLevelID(itemToScroll.SpecialID));
			}

			if(panel != null)
			{
				yield return panel.PlayUnlockAnim();
			}
		}
		else
		{
			// Scroll to current level
			if (cr_scrollAnim != null)
			{
				StopCoroutine(cr_scrollAnim);
				cr_scrollAnim = null;
			}

			if (this != null && this.gameObject != null && gameObject.activeSelf)
			{
				yield return cr_scrollAnim = StartCoroutine(ScrollToLevelID(User.Me.GetActualmissionLevel(eTier.gm_explore)));
			}
		}

		// Clearing the just-unlocked list makes the next Show scroll to the current level instead.
		GUI_MainMenu.RemoveJustUnlockedItem(eItemID.gameMode_explore);
		GUI_MainMenu mm = GUI_2D.Instance.Get<GUI_MainMenu>();
		if (mm != null && mm.btnEvents != null)
		{
			mm.btnEvents.PlayNewContentAvailable(false);
		}

		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 1);
		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 5);

		inputEnabled = true;
		scrollList.isScrollingEnabled = true;
	}

	private IEnumerator ScrollToLevelID(int levelID)
	{
		// If no card matches, nothing moves and only cr_scrollAnim is cleared.
		GUI_Scavenge_Panel target = scavengePanels.Find(l => l.LevelID == levelID);
		if (target != null && scrollList != null && scrollList.container != null)
		{
			Vector3 cp = scrollList.container.localPosition;
			// The target container x cancels the scroll list's own x and the card's x, then is
			// clamped to the scroll bounds.
			float x1 = -(scrollList.transform.localPosition.x + target.transform.localPosition.x);
			x1 = Mathf.Clamp(x1, scrollList.minContainerPos, scrollList.maxContainerPos);
			// The scroll starts from the current x, but no more than 900 past the target. For a
			// target at -600: from 0 it starts at min(300, 0) = 0; from 500 it starts at 300.
			float x0 = Mathf.Min(x1 + 900f, cp.x);
			x0 = Mathf.Clamp(x0, scrollList.minContainerPos, scrollList.maxContainerPos);
			float t = 0;

			while (t < 1f && (scrollList != null && scrollList.container != null))
			{
				// t grows by twice the frame time, so the eased move takes about half a second.
				t += Time.deltaTime * 2;
				cp.x = Util.Sinerp(x0, x1, Mathf.Clamp01(t));
				scrollList.container.localPosition = cp;
				yield return 0;
			}

			// The end position is set outright, guarded again because the list may have been
			// destroyed during the frames yielded above.
			cp.x = x1;
			if (scrollList != null && scrollList.container != null)
			{
				scrollList.container.localPosition = cp;
			}
		}

		cr_scrollAnim = null;
	}

	////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////

	protected override void Update()
	{
		base.Update();

		if (inputEnabled)
		{
			if (GUI_2D.Instance.tappedObject != null)
			{
				// The close button takes priority; card taps are checked only when it was not
				// tapped.
				if (GUI_2D.Instance.tappedObject == btnClose)
				{
					GUI_2D.Instance.StartCoroutine(OnClose());
				}
				else
				{
					foreach (GUI_Scavenge_Panel panel in scavengePanels)
					{
						if (GUI_2D.Instance.tappedObject == panel.btnBgr)
						{
							SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
							// Scrolling is turned off before the card's OnBgr coroutine starts on
							// GUI_2D.Instance.
							scrollList.SetScrolling(false);
							GUI_2D.Instance.StartCoroutine(panel.OnBgr());
						}
					}
				}
			}
		}
	}

	private void OnDisable()
	{
		// Stops a running scroll animation when the page is disabled.
		if (cr_scrollAnim != null)
		{
			StopCoroutine(cr_scrollAnim);
			cr_scrollAnim = null;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override void OnReactivate()
	{
		base.OnReactivate();

		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.none);
		}

		MenuTutorial.Show(MenuTutorial.eID.showGameModeExplore, 5);
	}

	private void InitPanels()
	{
		// Cards from an earlier build are destroyed so that repeated calls do not duplicate them.
		for (int i = 0; i < scavengePanels.Count; i++)
		{
			Destroy(scavengePanels[i].gameObject);
		}
		scavengePanels.Clear();

		int panelCounter = 0;
		for (int i = 0; i < MissionSystem.MissionLevels.Count; i++)
		{
			if (MissionSystem.MissionLevels[i].tier == eTier.gm_explore)
			{
				GUI_Scavenge_Panel panel = (GUI_Scavenge_Panel)Instantiate(pScavengePanel, scrollList.container);
				panel.gameObject.SetActive(true);
				// The explicit cast throws InvalidCastException if a gm_explore level is not a
				// GMExplore.
				panel.Init((GMExplore)MissionSystem.MissionLevels[i]);
				Vector3 pos = pScavengePanel.transform.localPosition;
				pos.x = FIRST_POS_X + CARD_DIST * panelCounter;
				pos.z = 0.1f;
				panel.transform.localPosition = pos;

				scavengePanels.Add(panel);

				panelCounter++;
			}
		}
		// The template is hidden after cloning. The minimum bound below uses panelCounter cards:
		// with a 1280-wide screen and 5 cards, 1280 - (270 * 5 + 75) = -145, capped at
		// maxContainerPos.
		pScavengePanel.gameObject.SetActive(false);

		// Calculate boundaries
		scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth() - (CARD_DIST * panelCounter + FIRST_POS_X), scrollList.maxContainerPos);
	}

	public void RefreshPanels()
	{
		foreach (GUI_Scavenge_Panel panel in scavengePanels)
		{
			panel.Refresh();
		}
	}

	public GUI_Scavenge_Panel GetScavengePanel()
	{
		// Matches the card for the user's current explore level; returns null if there is none.
		return scavengePanels.Find(l => l.LevelID == User.Me.GetActualmissionLevel(eTier.gm_explore));
	}

	public GUI_Scavenge_Panel GetScavengePanel(int levelID)
	{
		return scavengePanels.Find(l => l.LevelID == levelID);
	}

	#region Flow
	private IEnumerator OnClose()
	{
		if (inputEnabled)
		{
			inputEnabled = false;
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_CrossFader.Show();
			// Closing goes through GUI_Events rather than this page, then falls back to the map if
			// no main menu is open.
			yield return GUI_2D.Instance.CloseIE<GUI_Events>();

			if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)
			{
				yield return GUI_2D.Instance.OnMap();
			}
		}
	}
	#endregion
}
