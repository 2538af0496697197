/*
 * Shows the tournament leaderboard. Show displays the loading view and makes sure enough row
 * panels exist: the three top rows, the template row and clones stacked below it. It hides them
 * all and requests that many top players. RefreshPlayers, called through Refresh, sorts the
 * players by score, fills one row each, repeats the user's own row in panelMe and sets the scroll
 * bounds. When the user's place is inside the reward range, it also scrolls that place into view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_PVP_ArenaInfo_TopPlayersPage : GUI_TabPage {
    //#########################################################################################
    //
    //  CONSTANTS
    //
    //#########################################################################################
    #region CONSTANTS
    private const float PANEL_HEIGHT = 50f;
    #endregion
    //#########################################################################################
    //
    //  EDITOR FIELDS
    //
    //#########################################################################################
    #region EDITOR FIELDS
    public GameObject goLoading;
    public GameObject goDone;

    [Header("ScrollList")]
    public GUI_ScrollList_Simple scrollList;
    /// <summary>
    /// panel1 to panel3 are the first three rows; panel is the fourth row and the template for
    /// every further row.
    /// </summary>
    public GUI_PVP_AreneInfo_TopPlayersPage_Panel panel1;
    public GUI_PVP_AreneInfo_TopPlayersPage_Panel panel2;
    public GUI_PVP_AreneInfo_TopPlayersPage_Panel panel3;
    public GUI_PVP_AreneInfo_TopPlayersPage_Panel panel;
    public GUI_PVP_AreneInfo_TopPlayersPage_Panel panelMe;
    #endregion

    //#########################################################################################
    //
    //  PRIVATE MEMBERS
    //
    //#########################################################################################
    #region PRIVATE MEMBERS
    private GMPvP gameMode;
    #endregion

    //#########################################################################################
    //
    //  PUBLIC MEMBERS
    //
    //#########################################################################################
    #region PUBLIC MEMBERS
    List<GUI_PVP_AreneInfo_TopPlayersPage_Panel> panels = new List<GUI_PVP_AreneInfo_TopPlayersPage_Panel>();
    #endregion

    //#########################################################################################
    //
    //  PUBLIC METHODS
    //
    //#########################################################################################
    #region PUBLIC METHODS
    public override IEnumerator Show(params object[] values) {
        gameMode = (GMPvP)values[0];
        scrollList.SetScrolling(false);

        goLoading.SetActive(true);
        goDone.SetActive(false);

        // create the objects
        int playerCount = Mathf.Max(10, gameMode.tournamentData.Rewards.Count);
        // The count is at least 10; with 25 reward entries, 25 rows exist. The four placed rows
        // are added only once, and later Show calls reuse them and clone only what is missing.
        if (panels.Count == 0) {
            panels.Add(panel1);
            panels.Add(panel2);
            panels.Add(panel3);
            panels.Add(panel);
        }
        // Clone i sits (i - 3) rows below the template: i = 4 is 50 units down, i = 5 is 100.
        for (int i = panels.Count; i < playerCount; i++) {
            GUI_PVP_AreneInfo_TopPlayersPage_Panel obj = Instantiate<GUI_PVP_AreneInfo_TopPlayersPage_Panel>(panel, scrollList.container);
            Vector3 lp = panel.transform.localPosition;
            lp.y += -PANEL_HEIGHT * (i + 1 - 4);
            obj.transform.localPosition = lp;
            panels.Add(obj);
        }

        // set them disabled to disable layoutgroup
        foreach (var pnl in panels) {
            // All rows stay hidden, and loading stays visible, until RefreshPlayers runs.
            pnl.gameObject.SetActive(false);
        }

        panelMe.gameObject.SetActive(false);

        PvPManager.GetTopPlayers(gameMode.tournamentData, playerCount);

        yield return base.Show(values);
    }

    /// <summary>
    /// Empty override, so the base Update never runs for this page.
    /// </summary>
    protected override void Update() {
    }

    public override void Refresh() {
        base.Refresh();
        RefreshPlayers();
    }
    #endregion

    //#########################################################################################
    //
    //  PUBLIC METHODS
    //
    //#########################################################################################
    #region PUBLIC METHODS
    public void RefreshPlayers() {
        // Loading is hidden even when there is no data and the method returns early.
        goLoading.SetActive(false);
        goDone.SetActive(true);
        if (gameMode == null || gameMode.tournamentData == null) { return; }

        List<PvPPlayer> players = gameMode.tournamentData.GetTopPlayers();
        // Sorts the returned list in place, highest score first: scores 300 and 500 become 500,
        // 300.
        players.Sort(delegate (PvPPlayer t1, PvPPlayer t2) { return t2.Score.CompareTo(t1.Score); });

        panelMe.gameObject.SetActive(false);
        // Without reward entries, no rows are filled.
        if (gameMode.tournamentData.Rewards != null && gameMode.tournamentData.Rewards.Count > 0) {
            int n = 0;
            for (n = 0; n < players.Count; n++) {
                // One row per player, so the list must not hold more players than there are
                // panels. Rows beyond the reward entries get a null reward.
                GUI_PVP_AreneInfo_TopPlayersPage_Panel pnl = panels[n];
                pnl.gameObject.SetActive(true);
                pnl.Init(gameMode.tournamentData, n < players.Count ? players[n] : null, n < gameMode.tournamentData.Rewards.Count ? gameMode.tournamentData.Rewards[n] : null, n + 1);

                // The user's own row is also shown in panelMe.
                if (players[n].ID == User.Me.ID) {
                    panelMe.gameObject.SetActive(true);
                    panelMe.Init(gameMode.tournamentData, n < players.Count ? players[n] : null, n < gameMode.tournamentData.Rewards.Count ? gameMode.tournamentData.Rewards[n] : null, n + 1);
                }
            }

            // The scroll range covers every filled row minus the visible height. Example: 10 rows
            // with a 300-high view and min 0 give max 200. A shorter list is held at min.
            scrollList.maxContainerPos = scrollList.minContainerPos + (n * PANEL_HEIGHT) - scrollList.GetComponent<BoxCollider2D>().size.y;
            scrollList.maxContainerPos = Mathf.Max(scrollList.maxContainerPos, scrollList.minContainerPos);

            if (gameMode.tournamentData.UserCurrentPosition > 0 && gameMode.tournamentData.UserCurrentPosition <= gameMode.tournamentData.Rewards.Count) {
                // Centres the user's row in the view. Example: place 6 with a 300-high view gives
                // 4.5 * 50 - 150 = 75, then clamped.
                float pos = (gameMode.tournamentData.UserCurrentPosition - 1.5f) * PANEL_HEIGHT - scrollList.GetComponent<BoxCollider2D>().size.y * 0.5f;
                pos = Mathf.Clamp(pos, scrollList.minContainerPos, scrollList.maxContainerPos);
                scrollList.SetScrollPositionY(pos);
            }
        }
    }
    #endregion

}
