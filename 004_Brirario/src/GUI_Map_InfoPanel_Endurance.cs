/*
 * Fills the map info panel for an endurance mode with its name, description, ticket count, a daily
 * countdown, the player's league and a ranked list. Refresh derives a loading state from the user
 * id, server errors, connectivity and group loading, and toggles the start button and ranking
 * parts to match. It then asks EnduranceManager to load the group and calls RefreshRanking.
 * RefreshRanking maps ranks onto a fixed pool of RankingSlot rows in the scroll list, lights the
 * medal for the league and relabels the start button as join when there are no ranks. Update
 * redraws the countdown from server time each frame and opens or closes the info popup on taps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUI_Map_InfoPanel_Endurance : GUI_Map_InfoPanel_Base
{
    [Header("General")]
    public TextMesh lbl_name;
    public TextMesh lbl_description;
    public TextMesh lbl_time;
    public TextMesh lbl_league_name;
    [Space(10)]
    public Transform btn_info;
    public Transform btn_info_close;
    public GameObject go_info;

    [Space(10)]
    public List<RankingSlot> rankingSlots;
    /// <summary>
    /// Wraps one row object. Set fills named children of go, skips any child that is not found, and
    /// hides the whole row when the data is null.
    /// </summary>
    [Serializable]
    public class RankingSlot
    {
        public GameObject go;

        public void Set(Score socialScore)
        {
            // Converts a social score into RankData, and the row counts as the player's own when
            // the score's friend equals the local player returned by the social plugin.
            Set(new RankData(-1, 0, socialScore.friend == PluginManager.social.GetMe(), (int)socialScore.rank, socialScore.friend.name, 0, (int)socialScore.score));
        }

        public void Set(RankData data)
        {
            if (data != null)
            {
                go.SetActive(true);

                Transform t;
                if ((t = go.transform.FindChild("goMe")) != null)
                    t.gameObject.SetActive(data.isMe);

                // Stripe backgrounds are only set for other players' rows, so the player's own row
                // keeps its current stripe state. For example, rank 3 turns on goOdd and turns off
                // goEven.
                if (!data.isMe)
                {
                    if ((t = go.transform.FindChild("goOdd")) != null)
                        t.gameObject.SetActive(data.rank % 2 == 1);
                    if ((t = go.transform.FindChild("goEven")) != null)
                        t.gameObject.SetActive(data.rank % 2 == 0);
                }

                if ((t = go.transform.FindChild("lbl_rank")) != null)
                    t.GetComponent<TextMesh>().SetText("#" + data.rank + ".");

                if ((t = go.transform.FindChild("lbl_name")) != null)
                    t.GetComponent<TextMesh>().SetText(data.isMe ? User.Name : data.name);

                if ((t = go.transform.FindChild("lbl_value")) != null)
                    t.GetComponent<TextMesh>().SetText(data.GetScoreString());

                if ((t = go.transform.FindChild("goCoin")) != null)
                {
                    t.gameObject.SetActive(data.cashReward > 0);
                    // The reward label is written even when its parent is hidden because the
                    // reward is zero.
                    t.FindChild("lbl_reward").GetComponent<TextMesh>().SetText(Util.FormatCash(data.cashReward));
                }
                if ((t = go.transform.FindChild("goGold")) != null)
                {
                    t.gameObject.SetActive(data.goldReward > 0);
                    t.FindChild("lbl_reward").GetComponent<TextMesh>().SetText(Util.FormatCash(data.goldReward));
                }

                if ((t = go.transform.FindChild("goAvatar")) != null)
                    t.FindChild("GUI_Avatar").GetComponent<GUI_Avatar>().Init(data.isMe ? User.SelectedAvatar : data.avatarID);

            }
            else
            {
                go.SetActive(false);
            }
        }
    }

    [Space(10)]
    public GameObject[] medals;

    [Space(10)]
    public GameObject go_play_with_token;
    public GameObject go_tokens;
    public TextMesh lbl_tokens;

    public GameObject go_loading;
    public GameObject go_ranking;
    public GameObject go_join_info;

    public GUI_ScrollListVertical scrollList;

    private GMEndurance gmEndurance;
    private bool needtoRefreshAfterTimer;

    public override void Refresh(GameMode _gm)
    {
        if (_gm == null)
        {
            return;
        }
        base.Refresh(_gm);

        gmEndurance = (GMEndurance)_gm;

        lbl_name.SetText(gm.Name);
        lbl_description.SetText(gm.Description);
        lbl_tokens.SetText(Util.FormatCash(User.Params[RewardType.enduranceTicket]));

        // Loading is assumed if any of these holds: no user id (ID of zero or less), a server
        // error code, no internet, or the group is still loading.
        bool _isLoading = User.ID <= 0 || ServerCommunication.Instance.ErrorCode != DradeLix.Enums.eErrorCodes.None || !GUI_2D.Instance.IsInternetReachable() || EnduranceManager.Instance.IsGroupLoading;
        go_loading.SetActive(_isLoading);

        btnStart.gameObject.SetActive(!_isLoading);
        go_ranking.SetActive(!_isLoading);
        go_tokens.SetActive(!_isLoading);
        go_play_with_token.SetActive(CGame.Level == eLevel.Mission && !_isLoading);

        go_info.SetActive(false);

        // The group load is requested on every refresh, loading or not, and RefreshRanking then
        // shows whatever GetRanks returns at this moment.
        EnduranceManager.Instance.LoadGroup(gmEndurance.levelID);
        RefreshRanking();

        // While loading, the join hint is hidden even if RefreshRanking has just turned it on.
        if (_isLoading)
        {
            go_join_info.SetActive(false);
        }
    }

    public override void RefreshRanking()
    {
        List<RankData> _ranks = EnduranceManager.Instance.GetRanks(gmEndurance.levelID);

        // Every slot is visited: slot i shows rank i and is added to the scroll list, while slots
        // past the rank count are hidden and removed. Ranks beyond the number of slots are not
        // shown.
        scrollList.Init();
        for (int i = 0; i < rankingSlots.Count; i++)
        {
            if (_ranks != null && i < _ranks.Count)
            {
                rankingSlots[i].Set(_ranks[i]);
                scrollList.Add(rankingSlots[i].go, 25);
            }
            else
            {
                rankingSlots[i].Set((RankData)null); 
                scrollList.Remove(rankingSlots[i].go);
            }
        }

        eLeagueID _leagueID = EnduranceManager.Instance.GetLeagueID(gm.levelID);
        lbl_league_name.SetText(EnduranceManager.GetLeagueName(_leagueID));
        for (int i = 0; i < medals.Length; i++)
        {
            // Medal i is shown only when i + 1 equals the league id's numeric value. For example,
            // a value of 2 lights medals[1], and 0 or a value above medals.Length lights none.
            medals[i].SetActive((i + 1) == (int)_leagueID);
        }

        // The join label and hint appear only when there are no ranks and no start screen is open.
        if ((_ranks == null || _ranks.Count == 0) && GUI_2D.Instance.Get<GUI_StartGame>() == null)
        {
            btnStart.transform.FindChild("lbl_play").GetComponent<TextMesh>().SetText(Localization.Localize("BUTTON_join_play"));
            go_join_info.SetActive(true);
        }
        else
        {
            btnStart.transform.FindChild("lbl_play").GetComponent<TextMesh>().SetText(Localization.Localize("BUTTON_play"));
            go_join_info.SetActive(false);
        }
    }

    protected override void Update()
    {
        base.Update();

        System.DateTime _dateTime = ServerCommunication.Instance.GetServerTime();
        // MinValue means no server time is available, so the countdown is left blank.
        if (_dateTime == DateTime.MinValue)
        {
            lbl_time.SetText(string.Empty);
        }
        else
        {
            // Counts down to the end of the server day, with each field computed separately. For
            // example, 14:20:05 shows 09:39:54.
            lbl_time.text = (23 - _dateTime.Hour).ToString("00") + ":" + (59 - _dateTime.Minute).ToString("00") + ":" + (59 - _dateTime.Second).ToString("00");
        }

        if (GUI_2D.Instance.tappedObject == btn_info)
        {
            go_info.SetActive(true);
            if (GUI_2D.Instance.Get<GUI_StartGame>() != null)
                GUI_2D.Instance.Get<GUI_StartGame>().SetLeftPanelVisible(false);
        }
        if (GUI_2D.Instance.tappedObject == btn_info_close)
        {
            go_info.SetActive(false);
            if (GUI_2D.Instance.Get<GUI_StartGame>() != null)
                GUI_2D.Instance.Get<GUI_StartGame>().SetLeftPanelVisible(true);
        }
    }
    
    public override void OnReactivate()
    {
        base.OnReactivate();

        // close info panel
        go_info.SetActive(false);
    }
}
