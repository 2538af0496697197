/*
 * Prepares one PvP arena before it is shown and hosts its three tab pages. Show takes a GMPvP in
 * values[0], picks the tournament range from the user's saved score, and configures zombie HP,
 * pattern, first-play flag and a random mission. It then shows the tabs and requests opponents for
 * the tournament and mission type. SetOpponents stores an arriving opponent and forwards it to the
 * race page. OnClose, guarded by inputEnabled, closes the highlight, cross-fades, closes itself
 * and reopens the PvP list if needed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUI_PVP_ArenaInfo : GUI_TabBase {

    GMPvP gameMode;
    PvPPlayer opponent;

    public override IEnumerator Show(params object[] values) {
        gameMode = (GMPvP)values[0];
        PVPSaveData psd = User.Me.GetPVPSaveData(gameMode.tournamentData.ID);
        PVPTournamentRange tr = gameMode.tournamentData.GetTournamentRange(psd.Score);

        // The range stores the multiplier as a percentage: 150 becomes 1.5f.
        gameMode.zombieHP = tr.ZombieHPMultiplier / 100f;
        gameMode.SetPattern(tr.PatternTier, tr.PatternLevel);
        gameMode.tournamentData.IsFirstPlay = !psd.IsPlayed;
        gameMode.SetRandomMission();
        yield return base.Show(gameMode);
        
        // Runs after the mission is set, because the mission type is part of the request.
        PvPManager.LoadOpponents(gameMode.tournamentData.ID, gameMode.mission.type);
    }

    protected override void SetDefaultTabs() {
        // The race page receives the opponent field as it stands, which is null until SetOpponents
        // has stored one.
        GetManager.GetTab(0).Set<GUI_PVP_ArenaInfo_RacePage>(gameMode, opponent);
        GetManager.GetTab(1).Set<GUI_PVP_ArenaInfo_TopPlayersPage>(gameMode);
        GetManager.GetTab(2).Set<GUI_PVP_ArenaInfo_OverViewPage>(gameMode);
    }

    public IEnumerator OnFailed() {
        inputEnabled = true;
        yield return 0;
    }

    public void SetOpponents(PvPPlayer player) {
        opponent = player;

        // The cast yields null when tab 0 holds no race page; the opponent is still kept in the
        // field for the next SetDefaultTabs.
        GUI_PVP_ArenaInfo_RacePage page = this.GetManager.GetTab(0).Page as GUI_PVP_ArenaInfo_RacePage;
        if(page != null) {
            StartCoroutine(page.SetOpponents(player));
        }
    }

    protected override IEnumerator OnClose() {
        // Clearing inputEnabled first stops a second close from starting while this coroutine is
        // still running.
        if (inputEnabled) {
            inputEnabled = false;

            yield return GUI_2D.Instance.CloseIE<GUI_MenuHighlight>();

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_Close_01);
            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE(this);

            // The PvP list is shown again only when no instance is already open.
            if (GUI_2D.Instance.Get<GUI_PVP>() == null) {
                yield return GUI_2D.Instance.ShowIE<GUI_PVP>();
            }
        }
    }
}
