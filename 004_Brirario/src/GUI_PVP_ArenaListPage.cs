/*
 * Shows the PvP arena list, with running tournaments in pooled panels and side panels for the
 * latest finished and the next upcoming tournament. Show asks PvPManager for positions and top
 * players and turns on the loading object. It then runs the base show and the PvP tutorial check
 * with input off, and lays everything out through InitLevels. InitLevels sorts the shared
 * PvPManager.tournaments list in place and sorts each entry into one of three groups: ended, not
 * started or running. IsInited lets OnReactivate rebuild the layout only after one full layout has
 * run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_PVP_ArenaListPage : GUI_TabPage
{
	public GameObject go_Loading;
	public GameObject go_Done;
	public GUI_PVP_Panel_ComingSoon pvpPanelComingSoon;
	public GUI_PVP_Panel_LastResult pvpPanelLastResult;

	[System.NonSerialized]
	public bool IsInited;

	public List<GUI_PVP_Panel> pvpPanels = new List<GUI_PVP_Panel>();

	////////////////////////////////////////////////////////////////
	///	INIT
	////////////////////////////////////////////////////////////////	
	public override IEnumerator Show(params object[] values)
	{
		// Both PvPManager calls run before anything is shown; InitLevels later reads
		// PvPManager.tournaments.
		PvPManager.GetPVPPositions();
		PvPManager.UpdateTopPlayers();

		gameObject.SetActive(true);
		go_Loading.gameObject.SetActive(true);
		go_Done.gameObject.SetActive(false);
		// Registering OnClose here routes the base page's close handling to the fade-and-close
		// flow below.
		OnCloseAction = OnClose;
		yield return base.Show(values);

		// Input stays off during the tutorial check, so Update ignores panel taps and OnClose does
		// nothing until it ends.
		inputEnabled = false;

		yield return GUI_NewMenuTutorial.Check(GUI_NewMenuTutorial.eType.PvP);

		inputEnabled = true;

		// InitLevels runs first because it activates and refreshes the panels; the two refresh
		// calls then walk every pooled panel, hidden ones included.
		InitLevels();
		RefreshPositions();
		RefreshPlayerCount();
	}

	public void InitLevels()
	{
		go_Loading.gameObject.SetActive(false);
		go_Done.gameObject.SetActive(true);

		//-----------------------------------------------
		//Reset all
		pvpPanelComingSoon.gameObject.SetActive(false);
		pvpPanelLastResult.gameObject.SetActive(false);
		//-----------------------------------------------

		//-----------------------------------------------
		//Determin last and next tournament
		PVPTournamentData lastEnded = null;
		PVPTournamentData nextUp = null;
		//-----------------------------------------------

		PvPManager.tournaments.Sort((t1, t2) => {
			return t1.GetSortValue().CompareTo(t2.GetSortValue());
		});

		int NumTournaments = PvPManager.tournaments.Count;

		//-----------------------------------------------
		//Go over arenas
		int panelIdx = 0;
		for (int i = 0; i < NumTournaments; i++)
		{
			// A tournament that is neither ended nor unstarted counts as running; running ones
			// beyond pvpPanels.Count get no panel.
			if (PvPManager.tournaments[i].IsEnded())
			{
				pvpPanelLastResult.gameObject.SetActive(true);

				// The latest EndTime wins, and the panel may be refreshed several times: with
				// ended tournaments ending at A then B (A earlier), it is refreshed with A, then
				// with B, and shows B.
				if (lastEnded == null || lastEnded.EndTime < PvPManager.tournaments[i].EndTime)
				{
					lastEnded = PvPManager.tournaments[i];
					pvpPanelLastResult.Refresh(PvPManager.tournaments[i]);
				}
			}
			else if (!PvPManager.tournaments[i].IsStarted())
			{
				pvpPanelComingSoon.gameObject.SetActive(true);

				// The earliest StartTime wins, by the same repeated-refresh pattern as the
				// last-result panel.
				if (nextUp == null || nextUp.StartTime > PvPManager.tournaments[i].StartTime)
				{
					nextUp = PvPManager.tournaments[i];
					pvpPanelComingSoon.Refresh(PvPManager.tournaments[i]);
				}
			}
			else if (panelIdx < this.pvpPanels.Count)
			{
				GUI_PVP_Panel panel = this.pvpPanels[panelIdx];
				panel.gameObject.SetActive(true);
				panel.Refresh(PvPManager.tournaments[i], i);
				panelIdx++;
			}
		}
		//-----------------------------------------------
		//Hide other tournament panels
		for (int i = panelIdx; i < this.pvpPanels.Count; i++)
		{
			this.pvpPanels[i].gameObject.SetActive(false);
		}
		//-----------------------------------------------

		//Only 1 Tournament then its lower
		if (panelIdx == 1)
		{
			// With exactly one running tournament, its panel is moved to y = -65.
			this.pvpPanels[0].transform.localPosition = this.pvpPanels[0].transform.localPosition.SetY(-65f);
		}

		//Position it
		if (!pvpPanelComingSoon.gameObject.activeSelf && !pvpPanelLastResult.gameObject.activeSelf)
		{
			// With neither side panel visible, every pooled panel gets x = 0. When both side
			// panels are visible, nothing is moved.
			for (int i = 0; i < this.pvpPanels.Count; i++)
			{
				this.pvpPanels[i].transform.localPosition = this.pvpPanels[i].transform.localPosition.SetX(0f);
			}
		}
		else if (pvpPanelComingSoon.gameObject.activeSelf && !pvpPanelLastResult.gameObject.activeSelf)
		{
			pvpPanelComingSoon.transform.localPosition = pvpPanelComingSoon.transform.localPosition.SetY(-65f);
		}
		else if (!pvpPanelComingSoon.gameObject.activeSelf && pvpPanelLastResult.gameObject.activeSelf)
		{
			pvpPanelLastResult.transform.localPosition = pvpPanelLastResult.transform.localPosition.SetY(-65f);
		}

		// Set only after a full layout, so OnReactivate never calls InitLevels before Show has
		// reached this point.
		IsInited = true;
	}

	public void RefreshPositions()
	{
		if (pvpPanels != null)
		{
			foreach (GUI_PVP_Panel panel in pvpPanels)
			{
				panel.RefreshPositions();
			}
		}
	}

	public void RefreshPlayerCount()
	{
		if (pvpPanels != null)
		{
			foreach (GUI_PVP_Panel panel in pvpPanels)
			{
				panel.RefreshPlayerCount();
			}
		}
	}

	////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////


	protected override void Update()
	{
		base.Update();

		if (inputEnabled)
		{
			// Each panel whose background was tapped starts OnStart on GUI_2D.Instance, so the
			// coroutine does not depend on this page staying active.
			if (GUI_2D.Instance.tappedObject != null)
			{
				//-------------------------------------------------------------
				//Background
				foreach (GUI_PVP_Panel panel in pvpPanels)
				{
					if (GUI_2D.Instance.tappedObject == panel.btnBgr)
					{
						GUI_2D.Instance.StartCoroutine(panel.OnStart());
					}
				}
				//-------------------------------------------------------------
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

		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.none);
		}

		// Rebuilding here re-sorts the tournaments and reassigns panels, picking up tournaments
		// that have started or ended since the last layout.
		if (IsInited)
		{
			InitLevels();
		}
	}

	public IEnumerator OnClose()
	{
		// inputEnabled is cleared first, so a second close tap during the fade starts no second
		// close.
		if (inputEnabled)
		{
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
			yield return GUI_CrossFader.Show();
			yield return GUI_2D.Instance.CloseIE<GUI_PVP>();

			// If closing GUI_PVP leaves no main menu open, the map is opened instead.
			if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)
			{
				yield return GUI_2D.Instance.OnMap();
			}
		}
	}
}
