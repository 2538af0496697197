/*
 * Shows the player's guild on a tab page of a guild war event: guild name and flag, point totals,
 * rank, wars won and a member list. Show stores the event id, builds the page from cached manager
 * data and asks the manager for fresh guild info; when that arrives, OnGuildInfoArrived rebuilds
 * everything. Update turns taps into the leaderboard popup or a war report request. The reply or
 * failure for that request comes back through the handlers that OnEnable subscribes and OnDisable
 * removes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUI_GuildWarEvent_MyGuild : GUI_TabPage
{
    [Space(20)]
    public TextMesh lbl_guildName;
    public GuildFlag guildFlag;
    public TextMesh lbl_warPoints;
    public TextMesh lbl_warsWonPoints;
    public TextMesh lbl_rank;
    public TextMesh lbl_battlesWon;
    public Transform btn_leaderboard;
    public Transform btn_eventLog;
    public GameObject go_statsWarPoints;
    public Transform tr_statsWarsWon;

    [Header("Members")]
    public GUI_GuildWar_MemberInfoRow go_memberInfoRowPrefab;
    public GameObject go_members;
    public GUI_ScrollList_Simple scrollList;
    private static float ROW_HEIGHT = 67;

    private int eventID;
    private GuildWarEvent_EventInfo eventInfo;
    private GuildWarEvent_GuildInfo eventGuildInfo;

    private List<GUI_GuildWar_MemberInfoRow> guildMembers = new List<GUI_GuildWar_MemberInfoRow>();

    public override IEnumerator Show(params object[] values)
    {
        // values[0] must be the event id as a boxed int; it is kept for later refreshes and war
        // report requests.
        eventID = (int)values[0];

        // The prefab is kept inactive; each clone is switched on after it is created.
        go_memberInfoRowPrefab.gameObject.SetActive(false);
        RefreshGuildData();

        scrollList.SetScrollPositionY(0);

        // This only requests fresh data; the page is already filled from cache above and is
        // rebuilt again when the reply fires OnGuildInfoArrived.
        GuildWarEventManager.Instance.GuildWarEvent_GetGuildWarEventGuildInfo(User.Me.GuildID);

        yield return base.Show(values);
    }

    public override void OnReactivate()
    {
        base.OnReactivate();

        // Rebuilds from the manager's cached data when the page becomes active again.
        RefreshGuildData();
    }

    private void RefreshGuildData()
    {
        eventInfo = GuildWarEventManager.Instance.GetGuildWarEvent_EventInfo(eventID);
        eventGuildInfo = GuildWarEventManager.Instance.GetGuildWarEvent_GuildInfo(eventID, User.Me.GuildID);

        lbl_guildName.SetText("[" + User.Me.GuildTag + "]" + User.Me.GuildName, eFont.Font1);

        guildFlag.SetFlag(User.Me.guildData.logo);

        // Hide one stat if the event is in War Count modus
        if (GuildWarManager.Instance.GetLeaderboardType() == 2)
        {
            go_statsWarPoints.SetActive(false);
            // The wars-won block moves up 55 units into the space the hidden war points block
            // leaves; other modes put it back at the origin.
            tr_statsWarsWon.localPosition = new Vector3(0, 55, 0);
        }
        else
        {
            go_statsWarPoints.SetActive(true);
            tr_statsWarsWon.localPosition = V3.zero;
        }

        if (eventGuildInfo != null)
        {
            // WarsPoints includes the bonus for won wars, so the bonus is split out: with 3 wins,
            // the second label shows three times the per-win constant and the first shows the
            // total minus that.
            int winPoints = eventGuildInfo.WarsWon * GameDatas.GUILD_WAR_WARPOINT_FOR_WINNING_WAR;
            long warPoints = eventGuildInfo.WarsPoints - winPoints;
            // A guild with no wars played shows dashes rather than zeros.
            lbl_warPoints.SetText(eventGuildInfo.WarsPlayed != 0 ? Util.FormatCash(warPoints) : "-", eFont.Font1);
            lbl_warsWonPoints.SetText(eventGuildInfo.WarsPlayed != 0 && winPoints > 0 ? "+" + Util.FormatCash(winPoints) : "-", eFont.Font1);
            // A rank of 0 shows '-' instead of '#0'.
            lbl_rank.SetText(eventGuildInfo.CurrentRank != 0 ? "#" + Util.FormatCash(eventGuildInfo.CurrentRank) : "-", eFont.Font1);
            lbl_battlesWon.SetText(eventGuildInfo.WarsPlayed != 0 ? Util.FormatCash(eventGuildInfo.WarsWon) + "/" + eventGuildInfo.WarsPlayed : "-/-", eFont.Font1);
        }
        else
        {
            lbl_warPoints.SetText("-", eFont.Font1);
            lbl_warsWonPoints.SetText("-", eFont.Font1);
            lbl_rank.SetText("-", eFont.Font1);
            lbl_battlesWon.SetText("-/-", eFont.Font1);
        }

        RefreshMemberList();
    }

    private void RefreshMemberList()
    {
        // Rows from an earlier refresh are destroyed first, so repeated refreshes don't stack
        // duplicates.
        for (int i = 0; i < guildMembers.Count; i++)
        {
            Destroy(guildMembers[i].gameObject);
        }

        guildMembers.Clear();

        if (User.Me.guildData != null && User.Me.guildData.members != null)
        {
            int compareVal = 0;
            // Sorts the shared member list in place, most prestige points first, with ties broken
            // by ascending guild rank.
            User.Me.guildData.members.Sort(delegate (UserInfo m1, UserInfo m2)
            {
                compareVal = m2.Inventory.Get(eItemID.prestigePoint).CompareTo(m1.Inventory.Get(eItemID.prestigePoint));
                return compareVal == 0 ? m1.GuildRank.CompareTo(m2.GuildRank) : compareVal;
            });

            GUI_GuildWar_MemberInfoRow memberInfoRow;
            var members = User.Me.guildData.members;

            int memberCounter = 0;
            float posY = -50f;
            for (int i = 0; i < members.Count; ++i)
            {
                if (members[i] != null)
                {
                    // Instantiate object
                    memberInfoRow = GameObject.Instantiate(go_memberInfoRowPrefab, go_members.transform);

                    // Reset transform
                    memberInfoRow.transform.localScale = V3.one;

                    // Initialize method
                    memberInfoRow.gameObject.SetActive(true);
                    // The rank from the list index is provisional; the loop after the re-sort
                    // passes the final rank.
                    memberInfoRow.Init(i + 1, members[i], eventInfo.Data, eventGuildInfo);

                    // Setup objects
                    guildMembers.Add(memberInfoRow);

                    ++memberCounter;
                }
            }

            // Rows are re-ordered by their own sort value, highest first.
            guildMembers.Sort(delegate (GUI_GuildWar_MemberInfoRow m1, GUI_GuildWar_MemberInfoRow m2)
            {
                return m2.GetSortValue().CompareTo(m1.GetSortValue());
            });

            memberCounter = 0;
            foreach (GUI_GuildWar_MemberInfoRow go in guildMembers)
            {
                // Update position and depth
                go.transform.localPosition = new Vector3(0, posY - memberCounter * ROW_HEIGHT, .1f);
                // Each row is re-initialised with its position in the sorted order, so rank 1 goes
                // to the highest sort value.
                go.Init(memberCounter + 1, go.Player, eventInfo.Data, eventGuildInfo);

                ++memberCounter;
            }

            // The scroll range is the list height minus 205 units: 10 rows give 670 - 205 = 465,
            // and 3 rows give -4, which falls back to minContainerPos.
            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, memberCounter * ROW_HEIGHT - 205f);
        }
    }

    private void OnEnable()
    {
        // Each handler is removed before it is added, so enabling the page more than once never
        // registers it twice.
        GuildWarEventManager.Instance.OnGuildInfoArrived -= new System.Action<GuildWarEvent_GuildInfo>(OnGuildInfoArrived);
        GuildWarEventManager.Instance.OnGuildInfoArrived += new System.Action<GuildWarEvent_GuildInfo>(OnGuildInfoArrived);
        GuildWarEventManager.Instance.OnWarReportArrived -= new System.Action<GuildWarEvent_WarReport>(OnWarReportArrived);
        GuildWarEventManager.Instance.OnWarReportArrived += new System.Action<GuildWarEvent_WarReport>(OnWarReportArrived);
        GuildWarEventManager.Instance.OnWarReportFailed -= new System.Action<int>(OnWarReportFailed);
        GuildWarEventManager.Instance.OnWarReportFailed += new System.Action<int>(OnWarReportFailed);
    }

    private void OnDisable()
    {
        // While the page is inactive, replies no longer rebuild it or open popups from it.
        GuildWarEventManager.Instance.OnGuildInfoArrived -= new System.Action<GuildWarEvent_GuildInfo>(OnGuildInfoArrived);
        GuildWarEventManager.Instance.OnWarReportArrived -= new System.Action<GuildWarEvent_WarReport>(OnWarReportArrived);
        GuildWarEventManager.Instance.OnWarReportFailed -= new System.Action<int>(OnWarReportFailed);
    }

    void OnGuildInfoArrived(GuildWarEvent_GuildInfo guildInfo)
    {
        RefreshGuildData();
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_leaderboard)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnLeaderboard();
            }
            else if (GUI_2D.Instance.tappedObject == btn_eventLog)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                OnWarReport();
            }
        }
    }

    void OnLeaderboard()
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Guild_RankingPopup>());
    }

    void OnWarReport()
    {
        // A waiting popup covers the request; OnWarReportArrived or OnWarReportFailed closes it.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Validating>());
        GuildWarEventManager.Instance.GuildWarEvent_GetWarReport(eventID);
    }

    void OnWarReportArrived(GuildWarEvent_WarReport warReport)
    {
        GUI_2D.Instance.StartCoroutine(OnWarReportArrived_IE(warReport));
    }

    IEnumerator OnWarReportArrived_IE(GuildWarEvent_WarReport warReport)
    {
        // The waiting popup closes first, then the report popup opens with the received report.
        yield return GUI_2D.Instance.CloseIE<GUI_Validating>();

        yield return GUI_2D.Instance.ShowIE<GUI_GuildWarEvent_WarReportPopup>(warReport);
    }

    void OnWarReportFailed(int errorCode)
    {
        // On failure the error code is not used; only the waiting popup is closed.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CloseIE<GUI_Validating>());
    }
}
