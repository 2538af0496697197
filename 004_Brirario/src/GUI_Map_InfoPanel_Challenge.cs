/*
 * Fills a map info panel for a challenge game mode and reacts to taps on it. Refresh hides every
 * state object, then turns on either the maxed state or the active state with its level label and
 * first mission text. It then writes one score label per entry of scores from ChallengeManager.
 * Update polls the tapped object each frame to fire recommendation buttons and to open or close
 * the info popup, hiding the start screen's left panel while the popup is open.
 */
using System;
using System.Linq;
using UnityEngine;

public class GUI_Map_InfoPanel_Challenge : GUI_Map_InfoPanel_Base
{
    [Header("Basic")]
    public TextMesh lbl_name;
    public TextMesh lbl_level;
    public Transform btn_info;
    public Transform btn_info_close;
    public GameObject go_info;

    [Header("Mission")]
    public TextMesh lbl_task;

    [Header("Recommendations")]
    public CompRecommendations compRecommendations;
    public GameObject go_play_with_token;
    public TextMesh lbl_tokens;

    public GameObject go_active;
    public GameObject go_maxed;

    [Header("Stats")]
    public TextMesh[] scores;
    

    private GMChallenge gmChallenge;
    private bool needtoRefreshAfterTimer;

    public override void Refresh(GameMode _gm)
    {
        if (_gm == null)
        {
            return;
        }
        base.Refresh(_gm);
      
        compRecommendations.Refresh(gm);

        // A mode that is not a GMChallenge throws InvalidCastException here, after the
        // recommendations have already been refreshed.
        gmChallenge = (GMChallenge)gm;

        lbl_name.SetText(gm.Name);
        lbl_tokens.SetText(Util.FormatCash(User.Params[RewardType.challengeTicket]));

        // All three state objects are switched off first, so only the branch below turns one back
        // on and the info popup always starts closed.
        go_active.SetActive(false);
        go_maxed.SetActive(false);
        go_info.SetActive(false);

        // Playing with a token is offered only while the current game level is the mission level.
        go_play_with_token.SetActive(CGame.Level == eLevel.Mission);

        // Proceed
        if (gmChallenge.IsMaxed())
        {
            lbl_level.SetText(Localization.Localize("CHALLENGE_level_max"));

            lbl_task.SetText(string.Empty);

            go_maxed.SetActive(true);
        }
        else
        {
            go_active.SetActive(true);
            // ActualLevel indexes a three-entry array, so it must be 0, 1 or 2: a value of 1 shows
            // CHALLENGE_level_2, while 3 would throw IndexOutOfRangeException.
            lbl_level.SetText(new[]{Localization.Localize("CHALLENGE_level_1"), Localization.Localize("CHALLENGE_level_2"), Localization.Localize("CHALLENGE_level_3")}[gmChallenge.ActualLevel]);
            lbl_task.SetText(gm.missions[0].ToString());
        }

        // Label i shows the completion count stored for this level and index i, or "0" when none
        // is found.
        for (int i = 0; i < scores.Length; i++)
        {
            ChallengeComplete _cc = ChallengeManager.Instance.GetChallengeComplete(gm.levelID, i);
            if (_cc != null)
            {
                scores[i].SetText(Util.FormatCash(_cc.Count));
            }
            else
            {
                scores[i].SetText("0");
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // Each frame, any recommendation whose button is the tapped object runs its OnBtn handler.
        compRecommendations.compRecommendations.ForEach(c =>
            {
                if (GUI_2D.Instance.tappedObject == c.btn)
                    c.OnBtn();
            });

        if (GUI_2D.Instance.tappedObject == btn_info)
        {
            go_info.SetActive(true);
            // The start screen may not exist, so it is looked up and null-checked before its left
            // panel is hidden.
            if (GUI_2D.Instance.Get<GUI_StartGame>() != null)
                GUI_2D.Instance.Get<GUI_StartGame>().SetLeftPanelVisible(false);
        }
        if (GUI_2D.Instance.tappedObject == btn_info_close)
        {
            go_info.SetActive(false);
            if (GUI_2D.Instance.Get<GUI_StartGame>() != null)
                GUI_2D.Instance.Get<GUI_StartGame>().SetLeftPanelVisible(true);
        }

        if (gmChallenge != null && needtoRefreshAfterTimer)
        {
            needtoRefreshAfterTimer = false;
            Refresh(gmChallenge);
        }
    }

    public override void OnReactivate()
    {
        base.OnReactivate();

        // close info panel
        go_info.SetActive(false);
    }
}
