/*
 * Shows the guild's current war event, its stats and a member list, and runs a local declare-war
 * search timer. Show copies the manager's current event and guild info, then Init picks the
 * started or not-started panel, and RefreshStarted fills the labels and rebuilds the member rows.
 * A declare tap starts a coroutine on GUI_2D that sends the request and counts seconds for up to
 * 15 seconds, and a cancel tap stops it. The isDeclared and isSearhing flags these taps set decide
 * which panels RefreshStarted shows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;

public class GUI_GuildWar_WarPage : GUI_TabPage
{
    #region Not Started
    [Header("NotSarted")]
    public GameObject go_notStarted;
    public TextMesh lbl_warFor;
    public TextMesh lbl_warStartTime;
    /// <summary>
    /// Vertical spacing between member rows; both the row positions and the scroll limit in
    /// RefreshMemberList use it.
    /// </summary>
    static float ROW_HEIGHT = 150f;

    public Transform btn_notify;
    public ZZSprite zzs_notify;
    #endregion

    #region Started
    [Header("Started")]
    public GameObject go_started;
    public TextMesh lbl_warName;
    public TextMesh lbl_warEndTime;
    public Transform btn_Leaderboard;
    public TextMesh lbl_guildName;
    public TextMesh lbl_guildTag;
    public TextMesh lbl_totalWarPoints;
    public TextMesh lbl_currentRank;
    public TextMesh lbl_battlesWon;
    public GuildFlag guildFlag;

    public GameObject go_search;
    public TextMesh lbl_searchTime;

    public GameObject go_waitingForDeclareWar;
    public GameObject go_declareWar;
    public Transform btn_declareWar;
    public Transform btn_cancel;

    public GUI_GuildWar_MemberInfoRow go_memberInfoRowPrefab;
    public GameObject go_members;
    public GUI_ScrollList_Simple scrollList; 
    #endregion

    /// <summary>
    /// Local flags only. DeclareWar sets them and a cancel tap clears both; isSearhing is also
    /// cleared when the 15-second search ends.
    /// </summary>
    private bool isDeclared;
    private bool isSearhing;
    private bool notify;

    private GuildWarEvent_EventInfo eventInfo;
    private GuildWarEvent_GuildInfo eventGuildInfo;

    List<GUI_GuildWar_MemberInfoRow> guildMembers = new List<GUI_GuildWar_MemberInfoRow>();

    /// <summary>
    /// Starts true and no code in this class sets it false, so Init takes the started branch.
    /// </summary>
    private bool isStarted = true;

    public override IEnumerator Show(params object[] values)
    {
        // Taken from the manager rather than from values. eventInfo must not be null, because
        // RefreshStarted and RefreshMemberList read eventInfo.Data.
        eventInfo = GuildWarEventManager.Instance.actualGuildWarEvent;
        eventGuildInfo = GuildWarEventManager.Instance.actualGuildWarEventGuildInfo;

        Init();

        yield return base.Show(values);
        // Removing before adding keeps one subscription across repeated Show calls; OnDestroy
        // removes it.
        GuildWarEventManager.Instance.OnDeclareWarFailed -= OnDeclareWarFailed;
        GuildWarEventManager.Instance.OnDeclareWarFailed += OnDeclareWarFailed;

    }

    private void Init()
    {
        if (go_search != null)
            go_search.SetActive(false);

        if (go_started != null)
            go_started.SetActive(isStarted);
        if (go_notStarted != null)
            go_notStarted.SetActive(!isStarted);

        // The template row stays hidden. RefreshMemberList clones it and activates each clone.
        go_memberInfoRowPrefab.gameObject.SetActive(false);
        btn_cancel.gameObject.SetActive(User.Me.HasRight(eGuildRights.declareWar));

        if (isStarted)
            RefreshStarted();
        else
            RefreshNotStarted();
    }
    private void RefreshStarted()
    {
        // Before declaring, members with the right see the declare panel and others see the
        // waiting panel. After declaring, both are hidden.
        if (go_declareWar != null)
            go_declareWar.SetActive(!isDeclared && User.Me.HasRight(eGuildRights.declareWar));
        if (go_waitingForDeclareWar != null)
            go_waitingForDeclareWar.SetActive(!isDeclared && !User.Me.HasRight(eGuildRights.declareWar));
        if (go_search != null)
            go_search.SetActive(isSearhing);

        lbl_guildName.SetText(User.Me.GuildName);
        

        guildFlag.SetFlag(User.Me.guildData.logo);

        // The not-started labels are filled too, so both panels hold current text.
        if (eventInfo.Data != null)
        {
            lbl_warName.SetText(eventInfo.Data.Name);
            lbl_warFor.SetText(eventInfo.Data.Name);
            lbl_warStartTime.SetText(eventInfo.StartDate.ToString());
            lbl_warEndTime.SetText(eventInfo.EndDate.ToString());
        }

        if(eventGuildInfo != null)
        {
            lbl_totalWarPoints.SetText(Util.FormatCash(eventGuildInfo.WarsPoints, false));
            lbl_currentRank.SetText(Util.FormatCash(eventGuildInfo.CurrentRank, false));
            lbl_battlesWon.SetText(eventGuildInfo.WarsWon + "/" + eventGuildInfo.WarsPlayed);
        }

        RefreshMemberList();
        
    }

    private void RefreshNotStarted()
    {
        scrollList.SetScrollPositionY(0);
    }

    private void RefreshMemberList()
    {
        // Old rows are destroyed first, so repeated refreshes don't pile up clones.
        for (int i = 0; i < guildMembers.Count; i++)
            Destroy(guildMembers[i].gameObject);
        guildMembers.Clear();

        if (User.Me.guildData != null && User.Me.guildData.members != null)
        {
            int cmp = 0;
            // List.Sort reorders guildData.members in place, so other code reading that list sees
            // the new order. Nulls go last, more prestige points come first, and ties go to the
            // lower GuildRank. For example, 800 comes before 500, and of two members at 500 with
            // ranks 1 and 2, rank 1 comes first.
            User.Me.guildData.members.Sort((m1, m2) =>
            {
                if (m1 == null || m2 == null)
                    return m1 == null ? (m2 == null ? 0 : 1) : -1;
                cmp = m2.Inventory.Get(eItemID.prestigePoint).CompareTo(m1.Inventory.Get(eItemID.prestigePoint));
                return cmp == 0 ? m1.GuildRank.CompareTo(m2.GuildRank) : cmp;
            }
            );

            GUI_GuildWar_MemberInfoRow row;
            int n = 0;
            float yScrollPos = 0;
            // Nulls were sorted to the end, so i equals n for every row created. Because n counts
            // only non-null members, rows leave no gaps; the third row sits at y = -300.
            for (int i = 0; i < User.Me.guildData.members.Count; i++)
            {
                if (User.Me.guildData.members[i] != null)
                {
                    row = GameObject.Instantiate<GUI_GuildWar_MemberInfoRow>(go_memberInfoRowPrefab, go_members.transform);
                    row.transform.localScale = V3.one;
                    row.transform.localPosition = new Vector3(0, yScrollPos - n * ROW_HEIGHT, 0.1f);
                    row.gameObject.SetActive(true);

                    row.Init(i, User.Me.guildData.members[i], eventInfo.Data, eventGuildInfo);

                    guildMembers.Add(row);
                    n++;
                }
            }

            // The scroll range covers all rows minus 530 units and never drops below
            // minContainerPos. For example, with go_members at y 0, 10 rows give 1500 - 530 = 970,
            // while 3 rows give -80, so minContainerPos is used.
            scrollList.maxContainerPos = Mathf.Max(scrollList.minContainerPos, -go_members.transform.localPosition.y + (n * ROW_HEIGHT) - 530);
            scrollList.SetScrollPositionY(0);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GUI_2D.Instance.tappedObject != null)
        {
            if (GUI_2D.Instance.tappedObject == btn_declareWar)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                GUI_2D.Instance.StartCoroutine(DeclareWar());
            }
            else if (GUI_2D.Instance.tappedObject == btn_notify)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                SetNotify(!notify);
            }
            else if (GUI_2D.Instance.tappedObject == btn_cancel)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);

                // cr_declare is null when no search is running or the last one ended by itself.
                // The flags are reset and the panels redrawn either way.
                if (cr_declare != null)
                    GUI_2D.Instance.StopCoroutine(cr_declare);

                isDeclared = false;
                isSearhing = false;
                RefreshStarted();
            }
        }
    }

    protected override void OnDestroy()
    {
        GuildWarEventManager.Instance.OnDeclareWarFailed -= OnDeclareWarFailed;
        base.OnDestroy();
    }

    private void SetNotify(bool needNotify)
    {
        // Changes only the local flag and its icon; nothing in this class sends it anywhere.
        notify = needNotify;
        zzs_notify.Set(notify ? ZZSpriteData.eZZSprite.ui_action_16x16_active : ZZSpriteData.eZZSprite.ui_action_16x16_inactive);
    }

    Coroutine cr_declare;
    private IEnumerator DeclareWar()
    {
        isDeclared = true;
        isSearhing = true;

        // Any running search is stopped first, so only one counter writes to lbl_searchTime. Both
        // start and stop go through GUI_2D, since a coroutine must be stopped on the object that
        // started it.
        if (cr_declare != null)
        {
            GUI_2D.Instance.StopCoroutine(cr_declare);
            cr_declare = null;
        }

        cr_declare = GUI_2D.Instance.StartCoroutine(OnDeclare());

        yield return null;
    }

    private IEnumerator OnDeclare()
    {
        // The request is sent once, at the start. The loop below is only a local timer and doesn't
        // wait for a server answer.
        GuildWarEventManager.Instance.DeclacreWar(User.Me.guildData.id);
        go_declareWar.SetActive(false);
        go_waitingForDeclareWar.SetActive(false);
        if (go_search != null)
            go_search.SetActive(true);

        float st = Time.realtimeSinceStartup;
        int _lastTime = -1;
        int time = 0;
        while (true)
        {
            time = (int)(Time.realtimeSinceStartup - st);
            // Ends after 15 whole seconds, so the label shows 0 through 14. Clearing cr_declare
            // tells a later cancel tap there is nothing to stop.
            if (time >= 15)
            {
                cr_declare = null;
                break;
            }

            if (time != _lastTime)
            {
                _lastTime = time;
                lbl_searchTime.SetText(Util.ToTimeString(time, true));
            }
            yield return null;
        }

        // isDeclared stays true, so RefreshStarted now hides the search panel and keeps both
        // declare panels hidden.
        isSearhing = false;
        RefreshStarted();
    }

    private void OnDeclareWarFailed(int errorCode)
    {
        // Only 202 and 1 show a popup; every other code, listed or not, is ignored. Neither the
        // flags nor the panels are changed here.
        switch (errorCode)
        {
            case 202:
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", "You don't have rights to declare war!"));
                break;
            case -2:
                break;
            case -1:
                break;
            case 1:
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", "Not enough members in your guild, to declare war!"));
                break;
            case 2:
                break;
            case 3:
                break;
            case 4:
                break;
            default:
                break;
        }
    }
}
