/*
 * Screen that lists finished PvP tournaments as horizontally scrolled cards. Show refreshes the
 * server time, requests positions and shows the loading state. Once the base show completes, it
 * calls InitLevels, which rebuilds one card per ended tournament that has top players. Update
 * closes the screen on a tap of the close button, and OnReactivate rebuilds the list when IsInited
 * is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GUI_PVP_History : GUI_Base
{
	public const float FIRST_POS_X = 175;
	public const float CARD_WIDTH = 350;
	
	public Transform btnClose;
	public TextMesh lblNavigationTitle;

	public GameObject go_Loading;
	public GameObject go_Done;
	
	public GUI_ScrollList_Simple scrollList;
	public GUI_PVP_History_Panel historyPanel;
	
	[System.NonSerialized]
	public bool IsInited = false;

    private List<GUI_PVP_History_Panel> pvpPanels = new List<GUI_PVP_History_Panel>();

	public override IEnumerator Show(params object[] values)
	{
		PvPManager.UpdateServerTime();
		PvPManager.GetPVPPositions ();
		this.gameObject.SetActive(true);
        go_Loading.gameObject.SetActive(true);
        go_Done.gameObject.SetActive(false);

		OnCloseAction = OnClose;

		yield return GUI_2D.Instance.StartCoroutine(base.Show(values));

		InitLevels();
	}
	
	public void InitLevels()
	{
        go_Loading.gameObject.SetActive(false);
        go_Done.gameObject.SetActive(true);

        // Cards from an earlier build are destroyed first, so rebuilding on reactivation does not
        // duplicate them.
        for (int i = 0; i < pvpPanels.Count; i++)
        {
            Destroy(pvpPanels[i].gameObject);
        }
        pvpPanels.Clear();
		
		int ending = 0;
        for (int i = 0; i < PvPManager.tournaments.Count; i++)
        {
			// Only ended tournaments with a non-empty top-player list get a card. ending counts
			// only the cards placed, so skipped tournaments leave no gap; for example, the third
			// card shown sits at 175 + 350 * 2 = 875.
			if (PvPManager.tournaments[i].IsEnded() && PvPManager.tournaments[i].GetTopPlayers() != null && PvPManager.tournaments[i].GetTopPlayers().Count > 0)
			{
	            GUI_PVP_History_Panel go = Instantiate(historyPanel);
	            go.gameObject.SetActive(true);
	            go.Init(PvPManager.tournaments[i]);
	            go.transform.parent = this.scrollList.container;
	            Vector3 pos = historyPanel.transform.localPosition;
	            pos.x = FIRST_POS_X + CARD_WIDTH * ending;
	            go.transform.localPosition = pos;
	
	            pvpPanels.Add(go);
				ending++;
			}
        }

        historyPanel.gameObject.SetActive(false);

        // Calc Scroll values
        this.scrollList.minContainerPos = Mathf.Min(CGame.GetScreenWidth() - (CARD_WIDTH * (pvpPanels.Count - 1) + CARD_WIDTH), this.scrollList.maxContainerPos);
        // The minimum lets the container scroll left by however much the cards exceed the screen
        // width, and the maximum is 0. For example, a 1000-wide screen with 4 cards gives 1000 -
        // 1400 = -400.
        this.scrollList.maxContainerPos = 0f;
	}

	protected override void Update()
	{
		base.Update();

		if (inputEnabled && GUI_2D.Instance.tappedObject != null && GUI_2D.Instance.tappedObject == btnClose)
		{
			GUI_2D.Instance.StartCoroutine(OnClose());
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

		if (IsInited)				// Has to be reinit?
		{
			InitLevels();
		}
	}
	
	public IEnumerator OnClose()
	{
		// Clearing inputEnabled at once keeps a second tap from running the close sequence twice.
		if (inputEnabled)
		{			
			inputEnabled = false;
			
			SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
			// A crossfade covers the screen before the history screen closes. If no main menu is
			// open afterwards, the map is opened.
			yield return GUI_2D.Instance.StartCoroutine(GUI_CrossFader.Show());		
			yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_PVP_History>());
			
			
			
			if (GUI_2D.Instance.Get<GUI_MainMenu>() == null)
			{
				yield return GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.OnMap());
			}
		}
	}


}
