/*
 * Lists the finished tournaments that have top players as cards in a horizontal scroll list.
 * InitLevels destroys the cards from its last run and filters PvPManager.tournaments. It sorts
 * them newest first, clones the historyPanel template into the scroll container at a fixed
 * spacing, then sets the scroll bounds. While input is on, Update passes each tap to every card's
 * OnUpdate. OnReactivate rebuilds the list when IsInited is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_PVP_HistoryPage : GUI_TabPage
{
	/// <summary>
	/// Card i sits at x = 180 + 350 * i, so the third card (i = 2) is at x = 880.
	/// </summary>
	public const float FIRST_POS_X = 180f;
	public const float CARD_WIDTH = 350f;

	public GameObject go_Loading;
	public GameObject go_Done;
	public GUI_ScrollList_Simple scrollList;
	public GUI_PVP_History_Panel historyPanel;

	[System.NonSerialized]
	public bool IsInited;

	private List<GUI_PVP_History_Panel> pvpPanels = new List<GUI_PVP_History_Panel>();

	////////////////////////////////////////////////////////////////
	///	INIT
	////////////////////////////////////////////////////////////////	
	public override IEnumerator Show(params object[] values)
	{
		PvPManager.GetPVPPositions();
		
		gameObject.SetActive(true);
		go_Loading.gameObject.SetActive(true);
		go_Done.gameObject.SetActive(false);
		OnCloseAction = OnClose;
		yield return base.Show(values);

		InitLevels();
	}

	public void InitLevels()
	{
		go_Loading.gameObject.SetActive(false);
		go_Done.gameObject.SetActive(true);

		// Clones from an earlier call are destroyed first, so repeated calls from Show and
		// OnReactivate do not stack cards.
		for (int i = 0; i < pvpPanels.Count; i++)
		{
			Destroy(pvpPanels[i].gameObject);
		}
		pvpPanels.Clear();

		#region Filter
		List <PVPTournamentData> historyEvents = new List<PVPTournamentData>();

		int NumTournaments = PvPManager.tournaments.Count;
		for (int i = 0; i < NumTournaments; i++)
		{
			// Only ended tournaments with a non-empty top-players list are kept.
			if (PvPManager.tournaments[i].IsEnded() && PvPManager.tournaments[i].GetTopPlayers() != null && PvPManager.tournaments[i].GetTopPlayers().Count > 0)
			{
				historyEvents.Add(PvPManager.tournaments[i]);
			}
		}
		#endregion

		NumTournaments = historyEvents.Count;

		historyEvents.Sort((t1, t2) => {
			// Sorted in descending order of EndTime ticks plus ID. Adding the ID separates equal
			// end times, so with the same EndTime, ID 7 comes before ID 5.
			return (t2.EndTime.Ticks + t2.ID).CompareTo(t1.EndTime.Ticks + t1.ID);
		});

		// The template is active while it is cloned and is hidden again after the loop, so only
		// the clones show.
		historyPanel.gameObject.SetActive(true);


		Vector3 positions;
		for (int i = 0; i < NumTournaments; i++)
		{
			GUI_PVP_History_Panel panel = (GUI_PVP_History_Panel)Instantiate(historyPanel, scrollList.container);
			panel.gameObject.SetActive(true);
			panel.Init(historyEvents[i]);

			// Each clone takes y and z from the template; only x depends on its index.
			positions = historyPanel.transform.localPosition;
			positions.x = FIRST_POS_X + (CARD_WIDTH * i);
			panel.transform.localPosition = positions;

			pvpPanels.Add(panel);
		}
		historyPanel.gameObject.SetActive(false);

		// The minimum uses the old maxContainerPos before it is set to 0. For example, with a
		// 1280-wide screen and 4 cards: 1280 - (350 * 3 + 360) = -130. With one card, 920 exceeds
		// the cap, so the minimum equals the maximum and the list cannot scroll.
		scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth() - ((CARD_WIDTH * (pvpPanels.Count - 1)) + 360), scrollList.maxContainerPos);
		scrollList.maxContainerPos = 0;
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
				// Every non-null card gets OnUpdate on any tap; the card decides whether the tap
				// is its own.
				foreach (GUI_PVP_History_Panel panel in pvpPanels)
				{
					if (panel != null)
					{
						panel.OnUpdate();
					}
				}
			}
		}
	}

	public override void OnReactivate()
	{
		base.OnReactivate();

		if (GUI_2D.Instance.guiTopBar != null)
		{
			GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.none);
		}

		if (IsInited)
		{
			InitLevels();
		}
	}

	public IEnumerator OnClose()
	{
		// Clearing inputEnabled first makes a repeated close tap do nothing while the fade and
		// close run.
		if (inputEnabled)
		{
			inputEnabled = false;

			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			yield return GUI_CrossFader.Show();
			yield return GUI_2D.Instance.CloseIE<GUI_PVP>();

			if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)
			{
				yield return GUI_2D.Instance.OnMap();
			}
		}
	}
}
