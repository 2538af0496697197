/*
 * Shows one guild war event's details and drives the guild's declare-war, matchmaking and join
 * flow from data cached by the managers. Show and OnReactivate call RefreshState, which re-reads
 * the event and guild info from GuildWarEventManager and toggles the ready, matching and in-war
 * panels. GetEventInfo then asks the server for fresh guild info at most once per second. Most
 * server events subscribed in OnEnable just rerun RefreshState, so the panels follow whatever the
 * manager last cached. Button taps in Update send declare or cancel requests or switch to the war
 * map, and a once-per-second check keeps the end-time label counting down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using P31RestKit;

public class GUI_GuildWarEvent_ActiveInfoPage : GUI_TabPage
{
    [Space(20)]
    public TextMesh lbl_warName;
    public TextMesh lbl_warDescription;
    public TextMesh lbl_warEndTime;
    public TextMesh lbl_duration;

    public GameObject go_guildLimit;
    public TextMesh lbl_guildLimit;
    public TextMesh lbl_guildLimit2;
    public Transform btn_leaderboard;
    public Transform btn_eventLog;
    public ZZSprite zz_war_icon;

    #region STATE
    [Header("States")]
    //Ready
    public GameObject go_ready;
    public GameObject go_ready_hasPermission;
    public GameObject go_ready_noPermission;
    public GameObject go_ready_wrongPrestige;
    public Transform btn_declareWar;

    //Searching
    [Space(20)]
    public GameObject go_matching;
    public GameObject go_matching_hasPermission;
    public GameObject go_matching_noPermission;
    public TextMesh lbl_searchTime;
    public Transform btn_cancel;

    //GuildInfo
    [Space(20)]
    public GameObject go_inWar;
    public Transform btn_join;
    #endregion

    private int eventID;

    private GuildWarEvent_EventInfo eventInfo;
    private GuildWarEvent_GuildInfo eventGuildInfo;

    List<GUI_GuildWar_MemberInfoRow> guildMembers = new List<GUI_GuildWar_MemberInfoRow>();

    static float ROW_HEIGHT = 62f;

    public override IEnumerator Show(params object[] values)
    {
        // values[0] must be a boxed int event ID; it keys every manager lookup in RefreshState.
        eventID = (int)values[0];

        // Hidden up front so the prestige-limit block stays off when RefreshState finds no event
        // data to fill it.
        go_guildLimit.SetActive(false);
        // Draws from whatever the managers already cached, before the request in GetEventInfo has
        // had any answer.
        RefreshState();
        GetEventInfo();

        yield return base.Show(values);
    }

    /// <summary>
    /// Returning to the app re-requests guild info. When focus and unpause both fire on resume, the
    /// one-second throttle in GetEventInfo lets only the first one through.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if(focus)
            GetEventInfo();
    }

    private void OnApplicationPause(bool pause)
    {
        if(!pause)
            GetEventInfo();
    }

    /// <summary>
    /// Starting at -1 makes the first GetEventInfo call and the first end-time refresh in Update
    /// pass their time checks at once.
    /// </summary>
    private float _lastEventInfoTime = -1;
    private float _nextGuildCountRefresh = -1;
    private float _nextEndTimeRefresh = -1;

    private void GetEventInfo()
    {
        // Throttle: a request goes out only if more than one second has passed since the last one.
        // For example, calls at 10.2 s and 10.9 s send one request, and a call at 11.3 s sends
        // another.
        if (Time.realtimeSinceStartup > _lastEventInfoTime + 1)
        {
            _lastEventInfoTime = Time.realtimeSinceStartup;
            // Answers come back through the manager events subscribed in OnEnable, which rerun
            // RefreshState.
            GuildWarEventManager.Instance.GuildWarEvent_GetGuildWarEventGuildInfo(User.Me.GuildID);
        }
    }

    protected override void Update()
    {
        base.Update();

        // Taps are ignored while inputEnabled is false. Only one button is handled per frame,
        // since tappedObject holds a single object.
        if (GUI_2D.Instance.tappedObject != null && inputEnabled)
        {
            if (GUI_2D.Instance.tappedObject == btn_declareWar)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                DeclareWar();
            }
            else if (GUI_2D.Instance.tappedObject == btn_cancel)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                CancelDeclareWar();
            }
            else if (GUI_2D.Instance.tappedObject == btn_join)
            {
                SoundManager.Instance.Play2D(SoundManager.eSoundClip2D.GUI_Button_01);
                // Joining needs at least one weapon. Without one, an error popup is shown and the
                // screen stays open.
                if (User.Me.Inventory.HasAnyWeapon())
                {
                    // Started on GUI_2D rather than on this page, so the coroutine keeps running
                    // after JoinWar closes the event screen that holds this page.
                    GUI_2D.Instance.StartCoroutine(JoinWar());
                }
                else
                {
                    GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("ERROR", "You can't join the war without gun."));
                }
            }
        }

        // Rewrites the countdown at most once per second, and only after event info has been
        // loaded.
        if (Time.realtimeSinceStartup > _nextEndTimeRefresh && eventInfo != null)
        {
            _nextEndTimeRefresh = Time.realtimeSinceStartup + 1;
            // EndDate is converted to local time before the local DateTime.Now is subtracted, so
            // both sides of the difference use the same time zone.
            lbl_warEndTime.SetText(Util.GetFormattedTime5(eventInfo.EndDate.ToLocalTime() - DateTime.Now));
        }
    }

    /// <summary>
    /// Coming back to this tab redraws from the cache and re-requests info, subject to the same
    /// throttle.
    /// </summary>
    public override void OnReactivate()
    {
        base.OnReactivate();
        RefreshState();
        GetEventInfo();
    }

    /// <summary>
    /// Recomputes every label and panel from the managers' cached event and guild info. Everything
    /// is derived from the cache each time, so repeated calls with the same cache give the same
    /// result. The one side effect is a war-info request while the guild is in war.
    /// </summary>
    private void RefreshState()
    {
        eventInfo = GuildWarEventManager.Instance.GetGuildWarEvent_EventInfo(eventID);
        eventGuildInfo = GuildWarEventManager.Instance.GetGuildWarEvent_GuildInfo(eventID, User.Me.GuildID);

        bool hasDeclareWarPermission = User.Me.HasRight(eGuildRights.declareWar);

        // Cancel stays visible only for members with the declare-war right. This also brings back
        // the button that CancelDeclareWar hid.
        btn_cancel.gameObject.SetActive(hasDeclareWarPermission);

        //TEXTS
        if (eventInfo != null && eventInfo.Data != null)
        {
            lbl_warName.SetText(eventInfo.Data.Name);
            lbl_warDescription.SetText(eventInfo.Data.Description);
            lbl_warEndTime.SetText(string.Format("{0}", Util.GetFormattedTime5(eventInfo.EndDate.ToLocalTime() - DateTime.Now)));
            // .Days keeps only whole days, so a 6-day, 20-hour event reads "Duration: 6 days".
            lbl_duration.SetText(string.Format("Duration: {0} days", (eventInfo.EndDate - eventInfo.StartDate).Days));
            
            zz_war_icon.Set(eventInfo.Data.zzBuildingSpriteID);
            zz_war_icon.UpdateColor(GuildWarManager.centerColor);

            // A limit of 0 or less means no bound on that side. For example, min 1000 with max 0
            // gives the "min." text, and both at 0 hide the limit block. Both labels always get
            // the same text.
            if (eventInfo.Data.MinGuildPrestige > 0 && eventInfo.Data.MaxGuildPrestige > 0)
            {
                go_guildLimit.SetActive(true);
                lbl_guildLimit.SetText(string.Format("{0} - {1}", Util.FormatCash(eventInfo.Data.MinGuildPrestige), Util.FormatCash(eventInfo.Data.MaxGuildPrestige)));
                lbl_guildLimit2.SetText(string.Format("{0} - {1}", Util.FormatCash(eventInfo.Data.MinGuildPrestige), Util.FormatCash(eventInfo.Data.MaxGuildPrestige)));
            }
            else if (eventInfo.Data.MinGuildPrestige > 0)
            {
                go_guildLimit.SetActive(true);
                lbl_guildLimit.SetText(string.Format("min. {0}", Util.FormatCash(eventInfo.Data.MinGuildPrestige)));
                lbl_guildLimit2.SetText(string.Format("min. {0}", Util.FormatCash(eventInfo.Data.MinGuildPrestige)));

            }
            else if (eventInfo.Data.MaxGuildPrestige > 0)
            {
                go_guildLimit.SetActive(true);
                lbl_guildLimit.SetText(string.Format("max. {0}", Util.FormatCash(eventInfo.Data.MaxGuildPrestige)));
                lbl_guildLimit2.SetText(string.Format("max. {0}", Util.FormatCash(eventInfo.Data.MaxGuildPrestige)));
            }
            else
            {
                go_guildLimit.SetActive(false);
            }
        }

        //STATE
        bool hasCorrectPrestige = true;
        // Prestige counts as correct unless a set bound is broken, and also when no event data is
        // loaded. For example, guild prestige 500 fails a min of 1000, and 500 also fails a max of
        // 400.
        if (eventInfo != null && eventInfo.Data != null)
        {
            if (eventInfo.Data.MinGuildPrestige > 0 && User.Me.guildData.prestige < eventInfo.Data.MinGuildPrestige)
            {
                hasCorrectPrestige = false;
            }

            if (eventInfo.Data.MaxGuildPrestige > 0 && User.Me.guildData.prestige > eventInfo.Data.MaxGuildPrestige)
            {
                hasCorrectPrestige = false;
            }
        }

        //READY
        go_ready.SetActive(eventGuildInfo == null || eventGuildInfo.Status == eGuildWarEvent_GuildStatus.ready);
        // These are set whatever go_ready's state is, and exactly one of the three is active:
        // wrong prestige overrides the permission split.
        go_ready_hasPermission.SetActive(hasDeclareWarPermission && hasCorrectPrestige);
        go_ready_noPermission.SetActive(!hasDeclareWarPermission && hasCorrectPrestige);
        go_ready_wrongPrestige.SetActive(!hasCorrectPrestige);
        //MATCHING
        if (eventGuildInfo != null)
        {
            // When the guild is in war but no war details are cached, they are requested.
            // GuildWarManager's OnGuildWarInfoArrived, subscribed in OnEnable, reruns this method
            // when they arrive.
            if (eventGuildInfo.Status == eGuildWarEvent_GuildStatus.in_war && GuildWarManager.Instance.actualGuildWar_WarInfo == null)
            {
                GuildWarManager.Instance.GuildWar_GetGuildWarInfo(User.Me.GuildID);
            }

            go_matching.SetActive(eventGuildInfo.Status == eGuildWarEvent_GuildStatus.maching);
            // Like the ready sub-panels, these depend only on the permission flag, not on the
            // status.
            go_matching_hasPermission.SetActive(hasDeclareWarPermission);
            go_matching_noPermission.SetActive(!hasDeclareWarPermission);

            //IN_WAR
            go_inWar.SetActive(eventGuildInfo.Status == eGuildWarEvent_GuildStatus.in_war);
        }
        else
        {
            // With no guild info, only the ready panel can be showing.
            go_matching.SetActive(false);
            go_inWar.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Removing each handler before adding it keeps a single subscription even if OnEnable runs
        // twice with no OnDisable between. Removing a handler that isn't subscribed does nothing.
        GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnEventInfoArrived;
        GuildWarEventManager.Instance.OnActualEventInfoArrived += OnEventInfoArrived;
        GuildWarEventManager.Instance.OnGuildInfoArrived -= OnGuildInfoArrived;
        GuildWarEventManager.Instance.OnGuildInfoArrived += OnGuildInfoArrived;
        GuildWarEventManager.Instance.OnDeclareWarArrived -= OnDeclareWarArrived;
        GuildWarEventManager.Instance.OnDeclareWarArrived += OnDeclareWarArrived;
        GuildWarEventManager.Instance.OnDeclareWarFailed -= OnDeclareWarFailed;
        GuildWarEventManager.Instance.OnDeclareWarFailed += OnDeclareWarFailed;
        GuildWarEventManager.Instance.OnGuildWarStatusArrived -= OnGuildWarStatusArrived;
        GuildWarEventManager.Instance.OnGuildWarStatusArrived += OnGuildWarStatusArrived;
        GuildWarManager.Instance.OnGuildWarInfoArrived -= OnGuildWarInfoArrived;
        GuildWarManager.Instance.OnGuildWarInfoArrived += OnGuildWarInfoArrived;
        GuildWarEventManager.Instance.OnCancelDeclareWarArrived -= OnCancelDeclareWarArrived;
        GuildWarEventManager.Instance.OnCancelDeclareWarArrived += OnCancelDeclareWarArrived;
        GuildWarEventManager.Instance.OnCancelDeclareWarFailed -= OnCancelDeclareWarFailed;
        GuildWarEventManager.Instance.OnCancelDeclareWarFailed += OnCancelDeclareWarFailed;
        GuildWarEventManager.Instance.OnGuildWarEventMatchMakingStarted -= OnGuildWarEventMatchMakingStarted;
        GuildWarEventManager.Instance.OnGuildWarEventMatchMakingStarted += OnGuildWarEventMatchMakingStarted;
        GuildWarEventManager.Instance.OnGuildWarEventMatchMakingCancelled -= OnGuildWarEventMatchMakingCancelled;
        GuildWarEventManager.Instance.OnGuildWarEventMatchMakingCancelled += OnGuildWarEventMatchMakingCancelled;
        GuildWarEventManager.Instance.OnGuildWarStarted -= OnGuildWarStarted;
        GuildWarEventManager.Instance.OnGuildWarStarted += OnGuildWarStarted;

        ServerSocketCommunication.Instance.OnGuildwarConnectionOpen -= OnGuildwarConnectionOpen;
        ServerSocketCommunication.Instance.OnGuildwarConnectionOpen += OnGuildwarConnectionOpen;
    }

    private void OnDisable()
    {
        // Mirrors every subscription made in OnEnable, so a disabled page gets no callbacks.
        GuildWarEventManager.Instance.OnActualEventInfoArrived -= OnEventInfoArrived;
        GuildWarEventManager.Instance.OnGuildInfoArrived -= OnGuildInfoArrived;
        GuildWarEventManager.Instance.OnDeclareWarArrived -= OnDeclareWarArrived;
        GuildWarEventManager.Instance.OnGuildWarStatusArrived -= OnGuildWarStatusArrived;
        GuildWarManager.Instance.OnGuildWarInfoArrived -= OnGuildWarInfoArrived;
        GuildWarEventManager.Instance.OnDeclareWarFailed -= OnDeclareWarFailed;
        GuildWarEventManager.Instance.OnCancelDeclareWarArrived -= OnCancelDeclareWarArrived;
        GuildWarEventManager.Instance.OnCancelDeclareWarFailed -= OnCancelDeclareWarFailed;
        GuildWarEventManager.Instance.OnGuildWarEventMatchMakingStarted -= OnGuildWarEventMatchMakingStarted;
        GuildWarEventManager.Instance.OnGuildWarEventMatchMakingCancelled -= OnGuildWarEventMatchMakingCancelled;
        GuildWarEventManager.Instance.OnGuildWarStarted -= OnGuildWarStarted;

        ServerSocketCommunication.Instance.OnGuildwarConnectionOpen -= OnGuildwarConnectionOpen;
    }

    /// <summary>
    /// The payload is ignored here and in the handlers below; RefreshState re-reads the managers'
    /// cache instead.
    /// </summary>
    private void OnEventInfoArrived(GuildWarEvent_EventInfo eventInfo)
    {
        RefreshState();
    }

    private void OnGuildInfoArrived(GuildWarEvent_GuildInfo guildInfo)
    {
        RefreshState();
    }

    private void OnCancelDeclareWarArrived()
    {
        RefreshState();
    }

    private void OnGuildWarEventMatchMakingStarted()
    {
        RefreshState();
    }

    private void OnGuildWarEventMatchMakingCancelled()
    {
        RefreshState();
    }

    private void OnCancelDeclareWarFailed(int errorCode)
    {
        RefreshState();
    }

    private void OnDeclareWarArrived()
    {
        RefreshState();
    }

    private void OnGuildWarStatusArrived(GuildWarEvent_GuildInfo guildInfo)
    {
        RefreshState();
    }

    private void OnGuildWarInfoArrived(GuildWar_WarInfo warInfo, List<GuildWar_GuildInfo> guildInfos, List<GuildWar_BuildingInfo> buildingInfos)
    {
        RefreshState();
    }

    private void OnDeclareWarFailed(int errorCode)
    {
        // Refreshing first brings back the ready panel that DeclareWar hid, as long as the cached
        // guild status is still ready.
        RefreshState();
        // Codes -3, 1, 2 and 5, and any code not listed, show a popup. Codes -2, -1, 3 and 4 show
        // nothing.
        switch (errorCode)
        {
            case -3:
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
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Error", "Event not found. Please try again later."));
                break;
            case 3:
                break;
            case 4:
                break;
            case 5:
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Error", "Your guild doesn't have the required Guild Prestige."));
                break;
            default:
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>("Error", "Unknown error. Please try again later."));
                break;
        }
    }

    /// <summary>
    /// When a war starts and the user has a weapon, the page goes straight to the war map. Without
    /// a weapon, nothing happens here.
    /// </summary>
    void OnGuildWarStarted(int warID)
    {
        if(User.Me.Inventory.HasAnyWeapon())
        {
            GUI_2D.Instance.StartCoroutine(JoinWar());
        }
    }

    /// <summary>
    /// Requests directly, bypassing the one-second throttle in GetEventInfo, so every socket
    /// reconnect refetches guild info.
    /// </summary>
    private void OnGuildwarConnectionOpen()
    {
        GuildWarEventManager.Instance.GuildWarEvent_GetGuildWarEventGuildInfo(User.Me.GuildID);
    }

    private void OnGuildWarEventGuildCountChanged(int guildCount, int guildLimit)
    {
        
    }

    private void DeclareWar()
    {
        // The ready panel is hidden at once as feedback. The next RefreshState shows whichever
        // panel the server's answer calls for.
        go_ready.SetActive(false);
        GuildWarEventManager.Instance.DeclacreWar(User.Me.guildData.id);
    }

    private void CancelDeclareWar()
    {
        // Hidden so it can't be tapped again. RefreshState shows it again for members with the
        // declare-war right.
        btn_cancel.gameObject.SetActive(false);
        GuildWarEventManager.Instance.CancelDeclacreWar(User.Me.GuildID);
    }

    private IEnumerator JoinWar()
    {
        go_inWar.SetActive(false);
        // The steps run in order: the cross-fade finishes, then the whole event screen closes,
        // then the guild war map opens.
        yield return GUI_CrossFader.Show();
        yield return GUI_2D.Instance.CloseIE<GUI_GuildWarEvent>();
        yield return GUI_2D.Instance.OnGuildWarMap();
    }

    IEnumerator OnDeclare()
    {
        // Counts whole seconds from the start and rewrites the label only when the count changes,
        // at 0, 1, 2 s and so on. The loop has no exit, so it runs until the coroutine is stopped.
        float st = Time.realtimeSinceStartup;
        int _lastTime = -1;
        int time = 0;
        while (true)
        {
            time = (int)(Time.realtimeSinceStartup - st);
            if (time != _lastTime)
            {
                _lastTime = time;
                lbl_searchTime.SetText(Util.ToTimeString(time, true));
            }
            yield return null;
        }
    }
}
