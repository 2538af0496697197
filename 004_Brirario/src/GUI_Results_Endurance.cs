/*
 * Shows the endurance results screen for the Result passed to Show. Show fills the score, name and
 * cash labels, hides every panel and runs the base Show. With input locked, it then flies in the
 * score and reveals cash, VIP cash, the league and the restart button in 0.25 s steps before
 * asking EnduranceManager to load the level's group. RefreshRanking fills the ranking slots and,
 * when the player's index differs from myRankIdxBeforeMatch, animates the player's slot from the
 * old place to the new one while the slots in between slide back. Update ticks a countdown every
 * frame and routes taps; while isRefreshing is set, restart, back and slot taps are refused.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_Results_Endurance : GUI_Base {

    [Space(10)]
    public Transform btn_restart;

    public TextMesh lbl_score;
    public TextMesh lbl_name;
    public Renderer avatar;

    public GameObject go_score_anim;

    public GameObject go_league;

    [Header("Cash")]
    public GameObject go_cash;
    public TextMesh lbl_cash;

    [Header("VIP Cash")]
    public GameObject go_vipCash;
    public TextMesh lbl_vipCash;

    [Header("General")]
    public TextMesh lbl_time;

    public TextMesh lbl_league_name;

    public GameObject goRanking;

    [Space(10)]
    public List<RankingSlot> rankingSlots;

    [Space(10)]
    public GameObject[] medals;

    private GMEndurance gm;
    private Result _results;

    [HideInInspector]
    public Coroutine cr_refresh;
    [HideInInspector]
    public bool isRefreshing;
    /// <summary>
    /// Zero-based index of the player's place before the match, static and so shared by all
    /// instances. A value of -1 means unknown, and RefreshRanking replaces it with the last index.
    /// </summary>
    static public int myRankIdxBeforeMatch = 0;

    public override IEnumerator Show(params object[] values) {
        GameLogic.Instance.vehicle.vehicleSound.StopMusic();
        gameObject.SetActive(true);
        _results = (Result)values[0];
        gm = (GMEndurance)_results.GameMode;

        // The localized metric text is the format string, and the score, truncated to int, fills
        // {0}.
        lbl_score.SetText(string.Format(Localization.Localize(gm.Metric), Util.FormatCash((int)gm.FinalScore)));

        lbl_name.SetText(gm.Name);
        lbl_cash.SetText(Util.FormatCash(_results.CashReward));
        lbl_vipCash.SetText(Util.FormatCash(_results.CashRewardVIP));

        avatar.material.mainTexture = Resources.Load<Texture2D>("avatar" + User.Me.AvatarID + "_basic");

        go_score_anim.SetActive(false);
        go_cash.SetActive(false);
        go_vipCash.SetActive(false);
        go_league.SetActive(false);
        goRanking.SetActive(false);
        btn_restart.gameObject.SetActive(false);

        yield return StartCoroutine(base.Show(values));

        inputEnabled = false;

        go_score_anim.SetActive(true);

        Vector3 scorePos = go_score_anim.transform.position;
        scorePos.x = scorePos.y = 0;
        go_score_anim.transform.position = scorePos;

        yield return new WaitForSeconds(0.15f);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_02);
        yield return GUIAnimation.PlayAnim(go_score_anim, go_score_anim.transform.position, go_score_anim.transform.parent.position, 10);
        yield return GUIAnimation.PlayShake(go_score_anim, 5, 10);

        yield return new WaitForSeconds(0.25f);

        go_cash.SetActive(true);

        yield return new WaitForSeconds(0.25f);

        go_vipCash.SetActive(true);

        yield return new WaitForSeconds(0.25f);
        
        go_league.SetActive(true);
        // For example, a league ID worth 2 shows medals[1] only.
        eLeagueID leagueID = EnduranceManager.Instance.GetLeagueID(gm.levelID);
        lbl_league_name.SetText(EnduranceManager.GetLeagueName(leagueID));
        for(int i=0; i<medals.Length; i++) {
            medals[i].SetActive(i + 1 == (int)leagueID);
        }

        yield return new WaitForSeconds(0.25f);
        
        btn_restart.gameObject.SetActive(true);

        SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Element_01);

        // Called after the restart button is shown and before input is unlocked.
        EnduranceManager.Instance.LoadGroup(gm.levelID);

        if (GUI_2D.Instance.guiTopBar != null) {
            GUI_2D.Instance.guiTopBar.RefreshParams();
        }

        inputEnabled = true;

        GUI_2D.Instance.guiNotification.ShowNotifications();

        // 3D sounds stop only once the run is over and no 3D camera is needed.
        if (GameLogic.Instance != null && GameLogic.Instance.State != GameLogic.eState.inprogress && !GUI_2D.Instance.Need3DCamera()) {

            SoundManager.Instance.StopAll3D();
        }
    }

    public IEnumerator RefreshRanking() {

        // Guards against overlapping runs; the flag is set right after and cleared at the end.
        if (isRefreshing) {
            yield break;
        }

        isRefreshing = true;

        goRanking.SetActive(true);

        if (gm != null) {
            List<RankData> rankDatas = EnduranceManager.Instance.GetRanks(gm.levelID);

            // Stays 0 when no returned entry is marked isMe.
            int myRankIdx = 0;
            List<Vector3> rankingSlotPos = new List<Vector3>();

            if (rankingSlots != null) {
                for (int i = 0; i < rankingSlots.Count; i++) {
                    // Positions are recorded before any slot moves, so they are the home spots the
                    // slides return to.
                    rankingSlotPos.Add(rankingSlots[i].go.transform.position);
                    if (rankDatas != null && i < rankDatas.Count) {
                        if (rankDatas[i].isMe) {

                            // Ranks are 1-based, so rank 3 becomes index 2.
                            myRankIdx = rankDatas[i].rank - 1;
                        }

                        rankingSlots[i].Set(rankDatas[i], rankDatas.Count);
                    }
                    else {
                        // Slots past the end of the rank list are set empty.
                        rankingSlots[i].Set(null, 0);
                    }
                }
            }

            // An unknown previous place counts as last; with 8 ranks it becomes 7, so the player's
            // slot rises from the bottom.
            if (myRankIdxBeforeMatch == -1 && rankDatas != null && rankDatas.Count > 0)
                myRankIdxBeforeMatch = rankDatas.Count - 1;

            eLeagueID leagueID = EnduranceManager.Instance.GetLeagueID(gm.levelID);
            lbl_league_name.SetText(EnduranceManager.GetLeagueName(leagueID));

            if (medals != null) {
                for (int i = 0; i < medals.Length; i++) {
                    medals[i].SetActive(i + 1 == (int)leagueID);
                }
            }

            if (myRankIdxBeforeMatch >= 0 && myRankIdxBeforeMatch != myRankIdx) {

                myRankIdxBeforeMatch = Mathf.Max(0, myRankIdxBeforeMatch);

                // For example, before 5 and now 2 gives dir -1, and the loop visits 5, 4 and 3.
                // Those slots are set to positions 4, 3 and 2, and slot 2, which now holds the
                // player, to position 5. The player's slot then slides from 5 to 2 while slots 5,
                // 4 and 3 slide back home 0.05 s apart.
                int dir = (int)Mathf.Sign(myRankIdx - myRankIdxBeforeMatch);
                for (int i = myRankIdxBeforeMatch; i != myRankIdx; i += dir) {
                    // Slot 0 is never moved here, and each index is checked against both lists.
                    if (i > 0 &&
                        rankingSlots.Count > i &&
                        rankingSlotPos.Count > i + dir &&
                        i + dir >= 0) {
                        rankingSlots[i].go.transform.position = rankingSlotPos[i + dir];
                    }
                }

                if (rankingSlots.Count > myRankIdx && rankingSlots[myRankIdx] != null &&
                    rankingSlots[myRankIdx].go != null && rankingSlotPos.Count > myRankIdxBeforeMatch) {
                    // RankingSlot_GoFront draws the player's slot in front while it passes the
                    // others; RankingSlot_GoBack returns it one second after the last slide
                    // starts.
                    rankingSlots[myRankIdx].go.transform.position = rankingSlotPos[myRankIdxBeforeMatch];

                    Animation goAnim = rankingSlots[myRankIdx].go.GetComponent<Animation>();
                    if (goAnim != null) {
                        goAnim.Play("RankingSlot_GoFront");
                    }
                }


                // Holds the shifted layout for 0.2 s before the slides begin.
                yield return new WaitForSeconds(0.2f);

                if (rankingSlots.Count > myRankIdx && rankingSlotPos.Count > myRankIdx) {
                    GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayAnim(rankingSlots[myRankIdx].go, rankingSlots[myRankIdx].go.transform.position, rankingSlotPos[myRankIdx], 5));
                }

                for (int i = myRankIdxBeforeMatch; i != myRankIdx; i += dir) {
                    if (rankingSlots.Count > i && rankingSlotPos.Count > i) {
                        GUI_2D.Instance.StartCoroutine(GUIAnimation.PlayAnim(rankingSlots[i].go, rankingSlots[i].go.transform.position, rankingSlotPos[i], 5));
                    }
                    yield return new WaitForSeconds(0.05f);
                }

                yield return new WaitForSeconds(1.0f);

                if (rankingSlots != null && rankingSlots.Count > myRankIdx && rankingSlots[myRankIdx] != null && rankingSlots[myRankIdx].go != null) {
                    Animation goAnim = rankingSlots[myRankIdx].go.GetComponent<Animation>();
                    if (goAnim != null) {
                        goAnim.Play("RankingSlot_GoBack");
                    }
                }
            }
        }

        // Reached whenever the guard at the top is passed, including when gm is null, so taps and
        // restarts are unlocked again.
        isRefreshing = false;
        cr_refresh = null;
    }

    protected override void Update() {
        base.Update();

        System.DateTime serverTime = ServerCommunication.Instance.GetServerTime();
        // MinValue means no server time is known, so the label is blanked.
        if (serverTime == System.DateTime.MinValue) {
            lbl_time.SetText(string.Empty);
        }
        else {
            // Counts down toward the end of the server day; for example, server time 14:20:05
            // shows 09:39:54.
            lbl_time.text = (23 - serverTime.Hour).ToString("00") + ":" + (59 - serverTime.Minute).ToString("00") + ":" + (59 - serverTime.Second).ToString("00");
        }

        if (GUI_2D.Instance.tappedObject != null) {
            if (inputEnabled) {
                if (GUI_2D.Instance.tappedObject == btn_restart) {
                    GUI_2D.Instance.StartCoroutine(OnRestart());
                }
                else {

                    // Slot taps are ignored while the ranking animates; a tapped slot opens the
                    // info of the user in its rank data.
                    if (!isRefreshing) {
                        // Ranking
                        foreach (RankingSlot rankSlot in rankingSlots) {
                            if (rankSlot != null && rankSlot != null && rankSlot.btnBgr != null && rankSlot.btnBgr == GUI_2D.Instance.tappedObject) {
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowUserInfo(rankSlot.GetRankData().userID));
                            }
                        }
                    }
                }
            }
        }
    }

    public IEnumerator OnBackToMenu() {
        if (inputEnabled) {

            // Leaving is refused while the ranking animates, and input stays on so the call can be
            // repeated.
            if (isRefreshing) {
                yield break;
            }

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GUI_2D.Instance.guiNotification.CloseNotification();

            yield return GUI_2D.Instance.CloseIE<GUI_Results_Endurance>();

            CGame.Instance.DestroyGamelogic();
            yield return GUI_2D.Instance.ShowIE<GUI_Loading>();

            CGame.SetLevel(eLevel.Garage);
        }
    }

    public IEnumerator OnRestart() {
        if (inputEnabled) {

            if (isRefreshing) {
                yield break;
            }
            // Locked only after the isRefreshing check, so a refused restart leaves input on.
            inputEnabled = false;

            SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
            GUI_2D.Instance.guiNotification.CloseNotification();
            yield return GUI_CrossFader.Show();
            yield return GUI_2D.Instance.CloseIE<GUI_Results_Endurance>();
            CGame.Instance.StartCoroutine(CGame.Instance.RestartGame());
        }
    }

    protected override void OnDestroy() {

        // Stops the ranking coroutine tracked in cr_refresh before the base cleanup.
        if (cr_refresh != null) {
            StopCoroutine(cr_refresh);
            cr_refresh = null;
        }

        base.OnDestroy();
    }
}
