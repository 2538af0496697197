/*
 * Lets the player pick one of three PvP opponents for a tournament. Show takes the tournament data
 * and a game mode, then asks PvPManager to load opponents for that tournament and the mode's
 * mission type; SetOpponents hides the loading view and fills the three slots. Tapping a slot
 * stores that opponent in PvPManager.selectedOpponent, Start opens car selection, and Close goes
 * back to the arena info screen behind a cross-fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_PVP_ChooseOpponent : GUI_Base {

    public GameObject go_Loading;
    public GameObject go_Opponents;
    public GameObject go_Start;
    public Transform btnStart;
    public Transform btnClose;
    public TextMesh lblNavigationTitle;

    private PVPTournamentData tournamentData;
    private GameMode gameMode;

    private List<PvPPlayer> opponents;

    public List<GUI_PVP_Opponent> pvpOpponents = new List<GUI_PVP_Opponent>();

    public override IEnumerator Show(params object[] values)
    {
        gameObject.SetActive(true);
        OnCloseAction = OnClose;

        lblNavigationTitle.SetText(RC4.Localize("PVP_arena") + " / " + RC4.Localize("PVP_race"));

        yield return base.Show(values);

        // The arguments are read only after base.Show; values[1] must be a GMPvP, or the cast on
        // the next line throws.
        tournamentData = (PVPTournamentData)values[0];
        gameMode = (GameMode)values[1];

        PvPManager.LoadOpponents(tournamentData.ID, ((GMPvP)gameMode).mission.type);
    }

    /// <summary>
    /// Needs at least three players and three slots: slots 0, 1 and 2 are paired with the easy,
    /// medium and hard winning scores, and any further players are ignored.
    /// </summary>
    public void SetOpponents(List<PvPPlayer> players)
    {
        opponents = players;

        go_Loading.SetActive(false);
        go_Opponents.SetActive(true);
        go_Start.SetActive(true);

        pvpOpponents[0].Refresh(players[0], GameDatas.PVP_EASY_SCORE_WIN);
        pvpOpponents[1].Refresh(players[1], GameDatas.PVP_MEDIUM_SCORE_WIN);
        pvpOpponents[2].Refresh(players[2], GameDatas.PVP_HARD_SCORE_WIN);
    }

    protected override void Update()
    {
        base.Update();
        if (inputEnabled && GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btnClose)
            {
                GUI_2D.Instance.StartCoroutine(OnClose());
            }
            else if (GUI_2D.Instance.tappedObject == btnStart)
            {
                GUI_2D.Instance.StartCoroutine(OnStart());
            }
            else
            {
                // Slot i maps to opponents[i]; the tap only records the choice, and nothing here
                // changes the display.
                for (int i = 0; i < 3; i++)
                {
                    if(GUI_2D.Instance.tappedObject == pvpOpponents[i].transform)
                    {
                        PvPManager.selectedOpponent = opponents[i];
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
        if (GUI_2D.Instance.guiTopBar != null)
        {
            GUI_2D.Instance.guiTopBar.SetSelection(GUI_TopBar.eIndex.none);
        }
    }

	public IEnumerator OnStart()
	{
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
		if (GUI_2D.Instance.Get<GUI_PVP_Opponent>() == null) {
			yield return GUI_2D.Instance.ShowIE<GUI_CarSelect_Popup>(gameMode);
		}
	}

	public IEnumerator OnClose()
    {
        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
        // The cross-fade starts before this screen closes, and arena info is opened only if it
        // isn't already showing.
        yield return GUI_CrossFader.Show();
        // Hide & destroy myself
        yield return GUI_2D.Instance.CloseIE<GUI_PVP_ChooseOpponent>();
        
        // Show info popup
        if (GUI_2D.Instance.Get<GUI_PVP_ArenaInfo>() == null)
        {
            yield return GUI_2D.Instance.ShowIE<GUI_PVP_ArenaInfo>();
        }
    }
}
