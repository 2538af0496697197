/*
 * Keeps the client's view of the guild war event: the current, last and next event, the player's
 * guild entry in the current event, and a cache of guild entries. It tells listeners about changes
 * through public callback fields. Each request method clears the shared parameter set on
 * ServerCommunication, adds a command number and its keys, then starts a game request. The success
 * handler parses the reply Hashtable, stores the result and raises the matching Arrived callback;
 * an error key or a failed request raises the matching Failed callback with a code. Socket
 * messages are handled by UpdateGuildWarEventInfo, which changes the stored guild status and
 * triggers fresh requests. Handlers also chain requests: event info showing a running event
 * fetches the guild's status or guild info.
 */
using Brirario.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton whose constructor wires the two socket handlers, so each new instance
/// built through Instance registers them again.
/// </summary>
public class GuildWarEventManager
{
    #region Properties

    /// <summary>
    /// Backing field for Instance; the event-channel socket handler reads it when a message
    /// arrives, not when the handler is registered.
    /// </summary>
    private static GuildWarEventManager _instance = null;

    #region Constants

    /// <summary>
    /// Evaluates to 900 (15.0 × 60.0).
    /// </summary>
    public const float EVENT_START_NOTIFICATION_TIME = 15.0f * 60.0f;

    #endregion

    #region Callback Actions

    /// <summary>
    /// Each Arrived/Failed pair is raised by the matching request's handlers. Failed receives
    /// either the server's error value parsed from the reply or ErrorCodes.General. Every
    /// invocation is null-checked, so leaving a callback unset is allowed.
    /// </summary>
    public System.Action<GuildWarEvent_GuildInfo> OnGuildInfoArrived;
    public System.Action<int> OnGuildInfoFailed;

    public System.Action<GuildWarEvent_GuildInfo> OnGuildWarStatusArrived;
    public System.Action<int> OnGuildWarStatusFailed;

    public System.Action<GuildWarEvent_EventInfo> OnActualEventInfoArrived;
    public System.Action<int> OnActualEventInfoFailed;

    public System.Action<GuildWarEvent_EventInfo> OnLastEventInfoArrived;
    public System.Action<int> OnLastEventInfoFailed;

    public System.Action<GuildWarEvent_EventInfo> OnNextEventInfoArrived;
    public System.Action<int> OnNextEventInfoFailed;

    public System.Action<GuildWarEvent_WarReport> OnWarReportArrived;
    public System.Action<int> OnWarReportFailed;

    public System.Action<GuildWarEvent_Results> OnResultsArrived;
    public System.Action<int> OnResultsFailed;

    public System.Action<GuildWarEvent_Leaderboard> OnLeaderboardArrived;
    public System.Action<int> OnLeaderboardFailed;

    /// <summary>
    /// Declare and cancel raise Arrived with no argument; any guild entry their reply carries is
    /// stored in actualGuildWarEventGuildInfo before that.
    /// </summary>
    public System.Action OnDeclareWarArrived;
    public System.Action<int> OnDeclareWarFailed;

    public System.Action OnCancelDeclareWarArrived;
    public System.Action<int> OnCancelDeclareWarFailed;

    /// <summary>
    /// These four are raised only from UpdateGuildWarEventInfo, on socket messages, never from
    /// request replies.
    /// </summary>
    public System.Action OnGuildWarEventStarted;
    public System.Action OnGuildWarEventEnded;

    public System.Action OnGuildWarEventMatchMakingStarted;
    public System.Action OnGuildWarEventMatchMakingCancelled;

    /// <summary>
    /// OnGuildWarStarted gets the war id taken from the message's event field; OnGuildWarEnded gets
    /// that id and the rank parsed from the message text, 0 when absent.
    /// </summary>
    public System.Action<int> OnGuildWarStarted;
    public System.Action<int, int> OnGuildWarEnded;

    #endregion

    /// <summary>
    /// Current event, set by the actual-event and all-event handlers; both clear it first on each
    /// reply that passes the validity check, and the all-event handler drops it again when its
    /// status is finished.
    /// </summary>
    public GuildWarEvent_EventInfo actualGuildWarEvent = null;
    /// <summary>
    /// The player's guild entry in the current event; replaced by guild info, declare-war and
    /// cancel replies, and updated in place by status replies and socket messages. Null means no
    /// entry is known.
    /// </summary>
    public GuildWarEvent_GuildInfo actualGuildWarEventGuildInfo = null;
    public GuildWarEvent_EventInfo lastGuildWarEvent = null;
    public GuildWarEvent_EventInfo nextGuildWarEvent = null;    

    /// <summary>
    /// Set to the event's StartDate while inactive, to DateTime.MinValue while running, and to
    /// server time plus 60 seconds after a failed actual or all-event request; other statuses leave
    /// it unchanged.
    /// </summary>
    public DateTime actualGuildWarEventNextCheckTime = DateTime.MinValue;
    /// <summary>
    /// Cache of guild entries, holding one entry per GuildID as long as entries are added only
    /// through AddGuildInfos.
    /// </summary>
    public List<GuildWarEvent_GuildInfo> guildwarEventGuildInfos = new List<GuildWarEvent_GuildInfo>();

    public int actualGuildWarEventGuildCount = 0;
    public int actualGuildWarEventGuildLimit = 0;

    #endregion

    #region Constructor

    public GuildWarEventManager()
    {
        // Event-channel messages are parsed in a coroutine started on CGame; _instance is read at
        // the moment the message arrives.
        Action<string> ACT_EventInfo = (string s) =>
        {
            CGame.Instance.StartCoroutine(_instance.UpdateGuildWarEventInfo(s));
        };

        ServerSocketCommunication.Instance.AddAction(ServerSocketCommunication.ActionType.GuildWarEvent_Command, ACT_EventInfo);

        // War-channel messages go to GuildWarManager rather than to this class.
        Action<string> ACT_WarInfo = (string s) =>
        {
            CGame.Instance.StartCoroutine(GuildWarManager.Instance.UpdateGuildWarInfo(s));
        };

        ServerSocketCommunication.Instance.AddAction(ServerSocketCommunication.ActionType.GuildWar_Command, ACT_WarInfo);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Creates the instance on first access, which runs the constructor and registers the socket
    /// handlers.
    /// </summary>
    public static GuildWarEventManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GuildWarEventManager();
            }

            return _instance;
        }
    }

    #endregion    

    #region Public Methods

    /// <summary>
    /// Drops the singleton so the next Instance access builds a new one and runs the constructor
    /// again; stored events, cached entries and callback subscriptions of the old object are not
    /// carried over.
    /// </summary>
    public static void Reset()
    {
        _instance = null;
    }

    /// <summary>
    /// Checks current, then last, then next event for the ID; the first match wins, and null is
    /// returned when none matches or all three are null.
    /// </summary>
    public GuildWarEvent_EventInfo GetGuildWarEvent_EventInfo(int eventID)
    {
        if (actualGuildWarEvent != null && actualGuildWarEvent.ID == eventID)
        {
            return actualGuildWarEvent;
        }

        if (lastGuildWarEvent != null && lastGuildWarEvent.ID == eventID)
        {
            return lastGuildWarEvent;
        }

        if(nextGuildWarEvent != null && nextGuildWarEvent.ID == eventID)
        {
            return nextGuildWarEvent;
        }

        return null;
    }

    /// <summary>
    /// When eventID matches the current event, returns actualGuildWarEventGuildInfo directly
    /// without comparing guildID. Otherwise eventID plays no part: the cache is searched by
    /// guildID, returning the first entry found or null.
    /// </summary>
    public GuildWarEvent_GuildInfo GetGuildWarEvent_GuildInfo(int eventID, int guildID)
    {
        if (actualGuildWarEvent != null && actualGuildWarEvent.ID == eventID)
        {
            return actualGuildWarEventGuildInfo;
        }

        foreach (GuildWarEvent_GuildInfo info in guildwarEventGuildInfos)
        {
            if (info.GuildID == guildID)
            {
                return info;
            }
        }

        return null;
    }

    /// <summary>
    /// Upserts by GuildID: every cached entry with the same GuildID is replaced by the given
    /// object, and the object is appended only when none matched. Example: with guilds 3 and 7
    /// cached, a new entry for 7 replaces the second slot, while 9 is appended as a third.
    /// guildInfo must not be null once the cache has entries, because its GuildID is read.
    /// </summary>
    public void AddGuildInfos(GuildWarEvent_GuildInfo guildInfo)
    {
        bool found = false;
        for (int i = 0; i < guildwarEventGuildInfos.Count; i++)
        {
            if (guildwarEventGuildInfos[i].GuildID == guildInfo.GuildID)
            {
                guildwarEventGuildInfos[i] = guildInfo;
                found = true;
            }
        }

        if (!found)
        {
            guildwarEventGuildInfos.Add(guildInfo);
        }
    }

    /// <summary>
    /// Asks the server for the given guild's entry in the event; the reply lands in
    /// OnGuildWarEvent_GetGuildWarEventGuildInfoSuccess or in the failed handler.
    /// </summary>
    public void GuildWarEvent_GetGuildWarEventGuildInfo(int guildID)
    {
        // Parameters accumulate on the shared ServerCommunication object, so they are cleared
        // before this request's keys are added and the request is started.
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.Get_GuildInfo).ToString());
        ServerCommunication.Instance.AddParams("guildID", guildID.ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetGuildWarEventGuildInfoSuccess,
                                                      OnGuildWarEvent_GetGuildWarEventGuildInfoFailed);
    }

    /// <summary>
    /// A reply is valid only with a message, a userID other than -1 and data. The stored guild
    /// entry is cleared before parsing, so a reply without an actual entry leaves it null and still
    /// raises OnGuildInfoArrived with null. An error key raises OnGuildInfoFailed with the server's
    /// code and returns; any other invalid reply raises it with ErrorCodes.General. Declare-war
    /// replies carrying an entry are also routed through here.
    /// </summary>
    public void OnGuildWarEvent_GetGuildWarEventGuildInfoSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            actualGuildWarEventGuildInfo = null;
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnGuildInfoFailed != null)
                    {
                        OnGuildInfoFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }
                ok = true;
                if (data["actual"] != null)
                {
                    // The parsed entry becomes both the current entry and a cache entry, so the
                    // two refer to the same object.
                    actualGuildWarEventGuildInfo = new GuildWarEvent_GuildInfo(data["actual"] as Hashtable);
                    AddGuildInfos(actualGuildWarEventGuildInfo);
                    // From here the guild's event news (matchmaking, its war started or ended) come over the guild-war channel.
                    ServerSocketCommunication.Instance.GuildWarEventListenOn();
                }
                if (OnGuildInfoArrived != null)
                {
                    OnGuildInfoArrived(actualGuildWarEventGuildInfo);
                }
            }
        }

        if(!ok)
        {
            if (OnGuildInfoFailed != null)
            {
                OnGuildInfoFailed((int)ErrorCodes.General);
            }
        }
    }

    /// <summary>
    /// Transport failure: the message text is ignored and listeners get ErrorCodes.General.
    /// </summary>
    public void OnGuildWarEvent_GetGuildWarEventGuildInfoFailed(string message)
    {
        Debug.LogError("OnGuildWarEvent_GetGuildWarEventInfoFailed");
        if (OnGuildInfoFailed != null)
        {
            OnGuildInfoFailed((int)ErrorCodes.General);
        }
    }

    /// <summary>
    /// Processes one socket payload of numbered commands. The payload is a JSON object keyed "1",
    /// "2" and so on, and the loop walks those keys in order until one reads as "null". Numbering
    /// must therefore have no gaps, since commands after a missing number are never reached. A key
    /// whose value can't be cast to an object is skipped. Each command needs an integer icmd and a
    /// non-empty data string, or it is skipped.
    /// </summary>
    public IEnumerator UpdateGuildWarEventInfo(string parameters)
    {
        // Waits one frame before parsing, so the work runs on the frame after the socket handler
        // starts the coroutine.
        yield return null;

        JObject parsed = JsonParser.ParseObject(parameters);

        int cmdcount = 1;
        while (parsed["" + cmdcount].ToString() != "null")
        {
            JObject currentCmd;
            try
            {
                currentCmd = (JObject)parsed["" + cmdcount];
            }
            catch
            {
                cmdcount += 1;
                continue;
            }
            // The counter moves on before the checks below, so a command skipped by them never
            // stalls the loop.
            cmdcount += 1;

            int? icmd = currentCmd["icmd"].AsInt();
            if (!icmd.HasValue)
            {
                continue;
            }
            string data = currentCmd["data"].AsString();
            if (string.IsNullOrEmpty(data))
            {
                continue;
            }


            // data holds '$'-separated fields: guild id, a date parsed with the invariant culture,
            // event id and message text. With fewer than four fields the command is skipped, and
            // fields after the fourth are ignored. Example: "a$b$c$d" gives four fields and is
            // used, while "a$b$c" gives three and is skipped.
            string[] dataSplit = data.Split('$');
            int guildID;
            DateTime dateTime;
            int eventID;
            string msg;
            int warID;
            if (dataSplit.Length > 3)
            {
                guildID = Util.Int_TryParse(dataSplit[0]);
                dateTime = DateTime.Parse(dataSplit[1], System.Globalization.CultureInfo.InvariantCulture);
                eventID = Util.Int_TryParse(dataSplit[2]);
                msg = dataSplit[3];
            }
            else
            {
                continue;
            }

            if (icmd.HasValue)
            {
                // icmd is cast to GuildWarEvent_Message; values matching none of the cases below
                // pass through the switch with no effect.
                GuildWarEvent_Message mode = (GuildWarEvent_Message)icmd.Value;
                switch (mode)
                {
                    // Clears the player's guild entry only when its status is ready, then
                    // re-requests all event info and raises OnGuildWarEventEnded; an entry in any
                    // other status is kept.
                    case GuildWarEvent_Message.WarEvent:
                        {
                            if (actualGuildWarEventGuildInfo != null && actualGuildWarEventGuildInfo.Status == eGuildWarEvent_GuildStatus.ready)
                            {
                                actualGuildWarEventGuildInfo = null;
                            }

                            GuildWarEvent_GetAllEventInfo();
                            if (OnGuildWarEventEnded != null)
                            {
                                OnGuildWarEventEnded();
                            }
                        }
                        break;
                    case GuildWarEvent_Message.Start:
                        {
                            GuildWarEvent_GetAllEventInfo();
                            if (OnGuildWarEventStarted != null)
                            {
                                OnGuildWarEventStarted();
                            }
                        }
                        break;
                    // Matchmaking and its cancel only switch the local status between maching and
                    // ready and raise their callback; no request is sent.
                    case GuildWarEvent_Message.Matchmaking:
                        {
                            if (actualGuildWarEventGuildInfo != null)
                            {
                                actualGuildWarEventGuildInfo.Status = eGuildWarEvent_GuildStatus.maching;
                            }

                            if (OnGuildWarEventMatchMakingStarted != null)
                            {
                                OnGuildWarEventMatchMakingStarted();
                            }                            
                        }
                        break;
                    case GuildWarEvent_Message.MatchmakingCancelled:
                        {
                            if (actualGuildWarEventGuildInfo != null)
                            {
                                actualGuildWarEventGuildInfo.Status = eGuildWarEvent_GuildStatus.ready;
                            }

                            if (OnGuildWarEventMatchMakingCancelled != null)
                            {
                                OnGuildWarEventMatchMakingCancelled();
                            }
                        }
                        break;
                    // Marks the guild as in war with the current server time, and clears
                    // GuildWarManager's war log and last attacked building so the new war starts
                    // from empty war state. The message's event field serves as the war id.
                    case GuildWarEvent_Message.WarStart:
                        {
                            if (actualGuildWarEventGuildInfo != null)
                            {
                                actualGuildWarEventGuildInfo.Status = eGuildWarEvent_GuildStatus.in_war;
                                actualGuildWarEventGuildInfo.StatusChangedTime = ServerCommunication.Instance.GetServerTime();
                            }
                            if (GuildWarManager.Instance.warLog != null)
                            {
                                GuildWarManager.Instance.warLog.Clear();
                            }
                            if (GuildWarManager.Instance.lastAttackedBuildingInfo != null)
                            {
                                GuildWarManager.Instance.lastAttackedBuildingInfo = null;
                            }

                            warID = eventID;
                            if (OnGuildWarStarted != null)
                            {
                                OnGuildWarStarted(warID);
                            }
                        }
                        break;
                    // Sets the guild back to ready with the current server time, takes the rank
                    // from the message text, and clears GuildWarManager's current war info, its
                    // guild, building and player lists, and its last attacked building.
                    case GuildWarEvent_Message.WarFinished:
                        {
                            if (actualGuildWarEventGuildInfo != null)
                            {
                                actualGuildWarEventGuildInfo.Status = eGuildWarEvent_GuildStatus.ready;
                                actualGuildWarEventGuildInfo.StatusChangedTime = ServerCommunication.Instance.GetServerTime();
                            }

                            // msg is split on ';' and its third part is the rank: "x;y;4" gives
                            // rank 4, while "x;y" leaves it at 0.
                            string[] msgArgs = msg.Split(';');
                            int rank = 0;
                            if (msgArgs.Length >= 3)
                            {
                                rank = Util.Int_TryParse(msgArgs[2]);
                            }
                            warID = eventID;

                            GuildWarManager.Instance.actualGuildWar_WarInfo = null;
                            if (GuildWarManager.Instance.actualGuildWar_guildInfos != null)
                            {
                                GuildWarManager.Instance.actualGuildWar_guildInfos.Clear();
                            }

                            if (GuildWarManager.Instance.actualGuildWar_buildingInfos != null)
                            {
                                GuildWarManager.Instance.actualGuildWar_buildingInfos.Clear();
                            }

                            if (GuildWarManager.Instance.actualGuildWar_playerInfos != null)
                            {
                                GuildWarManager.Instance.actualGuildWar_playerInfos.Clear();
                            }

                            if (GuildWarManager.Instance.lastAttackedBuildingInfo != null)
                            {
                                GuildWarManager.Instance.lastAttackedBuildingInfo = null;
                            }

                            // The war id is kept for results only while the running game mode is
                            // the guild level mode; each link of the chain is null-checked because
                            // no level may be loaded.
                            if (GameLogic.Instance != null && GameLogic.Instance.gameMode != null && GameLogic.Instance.gameMode.LevelMode == eLevelMode.guild)
                            {
                                GuildWarManager.Instance._lastWarIDforResults = warID;
                            }

                            if (OnGuildWarEnded != null)
                            {
                                OnGuildWarEnded(warID, rank);
                            }

                            // The messages are requested again once the war is over; the war's result
                            // arrives as one.
                            MessageSystem.Instance.MessageSystem_GetMessages(100);
                        }
                        break;

                }
            }
        }
    }

    #region Guildwar Status

    /// <summary>
    /// Polls the server for the guild's status in the event; the reply is merged into the stored
    /// entry rather than replacing it.
    /// </summary>
    public void GuildWarEvent_GetGuildWarStatus(int guildID)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.Get_GuildWarStatus).ToString());
        ServerCommunication.Instance.AddParams("guildID", guildID.ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetGuildWarStatusSuccess,
                                                      OnGuildWarEvent_GetGuildWarStatusFailed);
    }

    /// <summary>
    /// Merges only an actual entry whose GuildID matches the stored entry, and only when a stored
    /// entry exists. Without a stored entry, ok stays false and the failure path runs; a different
    /// GuildID sets ok but raises nothing. When the status changed, a full guild info request is
    /// also sent, while status, change time and check time are copied now so listeners see the new
    /// status at once.
    /// </summary>
    public void OnGuildWarEvent_GetGuildWarStatusSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if(data["error"] != null)
                {
                    if (OnGuildWarStatusFailed != null)
                    {
                        OnGuildWarStatusFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }
                if (data["actual"] != null)
                {
                    if (actualGuildWarEventGuildInfo != null)
                    {
                        ok = true;
                        GuildWarEvent_GuildInfo guildInfo = new GuildWarEvent_GuildInfo(data["actual"] as Hashtable);
                        if (guildInfo.GuildID == actualGuildWarEventGuildInfo.GuildID)
                        {
                            if (guildInfo.Status != actualGuildWarEventGuildInfo.Status)
                            {
                                // The refetch replaces actualGuildWarEventGuildInfo when its reply
                                // arrives; the fields copied below go to the object held at this
                                // moment.
                                GuildWarEvent_GetGuildWarEventGuildInfo(actualGuildWarEventGuildInfo.GuildID);
                            }
                            actualGuildWarEventGuildInfo.Status = guildInfo.Status;
                            actualGuildWarEventGuildInfo.StatusChangedTime = guildInfo.StatusChangedTime;
                            // LastCheckTime is stamped with server time on both success and
                            // failure, so it records the latest attempt whatever its outcome.
                            actualGuildWarEventGuildInfo.LastCheckTime = ServerCommunication.Instance.GetServerTime();
                            AddGuildInfos(actualGuildWarEventGuildInfo);

                            if (OnGuildWarStatusArrived != null)
                            {
                                OnGuildWarStatusArrived(actualGuildWarEventGuildInfo);
                            }
                        }
                    }
                }
            }
        }
        if (!ok)
        {
            OnGuildWarEvent_GetGuildWarStatusFailed("General Error");
        }
    }

    /// <summary>
    /// Serves both transport failures and replies that couldn't be used; it stamps LastCheckTime
    /// before raising OnGuildWarStatusFailed with ErrorCodes.General.
    /// </summary>
    public void OnGuildWarEvent_GetGuildWarStatusFailed(string message)
    {
        Debug.LogError("OnGuildWarEvent_GetGuildWarStatusFailed");
        if (actualGuildWarEventGuildInfo != null)
        {
            actualGuildWarEventGuildInfo.LastCheckTime = ServerCommunication.Instance.GetServerTime();
        }
        if (OnGuildWarStatusFailed != null)
        {
            OnGuildWarStatusFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region ActualGuildWarEvent

    /// <summary>
    /// Requests the current event; the gid key comes from User.Me, not from a parameter.
    /// </summary>
    public void GuildWarEvent_GetActualEventInfo()
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString());
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.Get_ActualEventInfo).ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetActualEventInfoSuccess,
                                                      OnGuildWarEvent_GetActualEventInfoFailed);
    }

    /// <summary>
    /// The stored current event is cleared once the reply passes the validity check. Only an actual
    /// value that is a Hashtable is parsed; otherwise, and for an invalid reply, neither Arrived
    /// nor Failed is raised. Inactive sets the next check to the start date. Running and
    /// waiting_to_finish fetch guild status when an entry is stored, or full guild info for the
    /// player's guild otherwise. Finished does nothing extra.
    /// </summary>
    public void OnGuildWarEvent_GetActualEventInfoSuccess(ResponseMsg msg)
    {
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            actualGuildWarEvent = null;
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnActualEventInfoFailed != null)
                    {
                        OnActualEventInfoFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }

                if (data["actual"] != null && data["actual"] is Hashtable)
                {
                    actualGuildWarEvent = new GuildWarEvent_EventInfo(data["actual"] as Hashtable);
                    switch (actualGuildWarEvent.Status)
                    {
                        case eGuildWarEvent_Status.inactive:
                            {
                                actualGuildWarEventNextCheckTime = actualGuildWarEvent.StartDate;
                            }
                            break;
                        case eGuildWarEvent_Status.running:
                            {
                                actualGuildWarEventNextCheckTime = DateTime.MinValue;
                                if (actualGuildWarEventGuildInfo != null)
                                {
                                    GuildWarEvent_GetGuildWarStatus(actualGuildWarEventGuildInfo.GuildID);
                                }
                                else
                                {
                                    GuildWarEvent_GetGuildWarEventGuildInfo(User.Me.GuildID);
                                }
                            }
                            break;
                        case eGuildWarEvent_Status.finished:
                            {

                            }
                            break;
                        case eGuildWarEvent_Status.waiting_to_finish:
                            {
                                if (actualGuildWarEventGuildInfo != null)
                                {
                                    GuildWarEvent_GetGuildWarStatus(actualGuildWarEventGuildInfo.GuildID);
                                }
                                else
                                {
                                    GuildWarEvent_GetGuildWarEventGuildInfo(User.Me.GuildID);
                                }
                            }
                            break;
                    }
                    if (OnActualEventInfoArrived != null)
                    {
                        OnActualEventInfoArrived(actualGuildWarEvent);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the next check time 60 seconds past the current server time, for example 10:00:00
    /// becomes 10:01:00, then reports ErrorCodes.General.
    /// </summary>
    public void OnGuildWarEvent_GetActualEventInfoFailed(string message)
    {
        Debug.LogError("OnGuildWarEvent_GetActualEventInfoFailed");
        actualGuildWarEventNextCheckTime = ServerCommunication.Instance.GetServerTime().AddSeconds(60);
        if (OnActualEventInfoFailed != null)
        {
            OnActualEventInfoFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region LastEventInfo

    /// <summary>
    /// Requests the last event; unlike the current-event request, no guild key is sent.
    /// </summary>
    public void GuildWarEvent_GetLastEventInfo()
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.Get_LastEventInfo).ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetLastEventInfoSuccess,
                                                      OnGuildWarEvent_GetLastEventInfoFailed);
    }

    /// <summary>
    /// Clears lastGuildWarEvent on a valid reply and sets it only when a last entry is present. A
    /// reply without one counts as a failure and goes through the failed handler, which reports
    /// ErrorCodes.General.
    /// </summary>
    public void OnGuildWarEvent_GetLastEventInfoSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            lastGuildWarEvent = null;
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnLastEventInfoFailed != null)
                    {
                        OnLastEventInfoFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }
                if (data["last"] != null)
                {
                    ok = true;
                    lastGuildWarEvent = new GuildWarEvent_EventInfo(data["last"] as Hashtable);
                    if (OnLastEventInfoArrived != null)
                    {
                        OnLastEventInfoArrived(lastGuildWarEvent);
                    }
                }
            }
        }
        if (!ok)
        {
            OnGuildWarEvent_GetLastEventInfoFailed("General Error");
        }
    }

    public void OnGuildWarEvent_GetLastEventInfoFailed(string message)
    {
        Debug.LogError("OnGuildWarEvent_GetLastEventInfoFailed");
        if (OnLastEventInfoFailed != null)
        {
            OnLastEventInfoFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region NextEventInfo

    /// <summary>
    /// Same flow as the last-event request, with the next event under the next key.
    /// </summary>
    public void GuildWarEvent_GetNextEventInfo()
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.Get_NextEventInfo).ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetNextEventInfoSuccess,
                                                      OnGuildWarEvent_GetNextEventInfoFailed);
    }

    /// <summary>
    /// A reply without a next entry leaves nextGuildWarEvent null and is reported as a failure with
    /// ErrorCodes.General.
    /// </summary>
    public void OnGuildWarEvent_GetNextEventInfoSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            nextGuildWarEvent = null;
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnNextEventInfoFailed != null)
                    {
                        OnNextEventInfoFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }
                if (data["next"] != null)
                {
                    ok = true;
                    nextGuildWarEvent = new GuildWarEvent_EventInfo(data["next"] as Hashtable);
                    if (OnNextEventInfoArrived != null)
                    {
                        OnNextEventInfoArrived(nextGuildWarEvent);
                    }
                }
            }
        }
        if (!ok)
        {
            OnGuildWarEvent_GetNextEventInfoFailed("General Error");
        }
    }

    public void OnGuildWarEvent_GetNextEventInfoFailed(string message)
    {
        Debug.LogError("OnGuildWarEvent_GetNextEventInfoFailed");
        if (OnNextEventInfoFailed != null)
        {
            OnNextEventInfoFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region GetAll
    /// <summary>
    /// Fetches current, last and next events in one request; the socket handler calls it on start
    /// and WarEvent messages.
    /// </summary>
    public void GuildWarEvent_GetAllEventInfo()
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString());
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.Get_AllEventInfo).ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetAllEventInfoSuccess,
                                                      OnGuildWarEvent_GetAllEventInfoFailed);
    }

    /// <summary>
    /// On a valid reply all three stored events are cleared first, so a section missing from the
    /// reply stays null and raises no callback. An error key is reported to all three Failed
    /// callbacks with the same code. The current event follows the actual-event status rules,
    /// except that a finished one is dropped and OnActualEventInfoArrived then receives null. The
    /// last event is always marked finished, whatever status it arrived with.
    /// </summary>
    public void OnGuildWarEvent_GetAllEventInfoSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            actualGuildWarEvent = null;
            nextGuildWarEvent = null;
            lastGuildWarEvent = null;
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnActualEventInfoFailed != null)
                    {
                        OnActualEventInfoFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    if (OnNextEventInfoFailed != null)
                    {
                        OnNextEventInfoFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    if (OnLastEventInfoFailed != null)
                    {
                        OnLastEventInfoFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }

                ok = true;
                if (data["actual"] != null)
                {
                    actualGuildWarEvent = new GuildWarEvent_EventInfo(data["actual"] as Hashtable);
                    switch (actualGuildWarEvent.Status)
                    {
                        case eGuildWarEvent_Status.inactive:
                            {
                                actualGuildWarEventNextCheckTime = actualGuildWarEvent.StartDate;
                            }
                            break;
                        case eGuildWarEvent_Status.running:
                            {
                                actualGuildWarEventNextCheckTime = DateTime.MinValue;
                                if (actualGuildWarEventGuildInfo != null)
                                {
                                    GuildWarEvent_GetGuildWarStatus(actualGuildWarEventGuildInfo.GuildID);
                                } else
                                {
                                    GuildWarEvent_GetGuildWarEventGuildInfo(User.Me.GuildID);
                                }
                            }
                            break;
                        case eGuildWarEvent_Status.finished:
                            {
                                actualGuildWarEvent = null;
                            }
                            break;
                        case eGuildWarEvent_Status.waiting_to_finish:
                            {
                                if (actualGuildWarEventGuildInfo != null)
                                {
                                    GuildWarEvent_GetGuildWarStatus(actualGuildWarEventGuildInfo.GuildID);
                                } else
                                {
                                    GuildWarEvent_GetGuildWarEventGuildInfo(User.Me.GuildID);
                                }
                            }
                            break;
                    }
                    if (OnActualEventInfoArrived != null)
                    {
                        OnActualEventInfoArrived(actualGuildWarEvent);
                    }
                }
                if (data["last"] != null)
                {
                    lastGuildWarEvent = new GuildWarEvent_EventInfo(data["last"] as Hashtable);
                    lastGuildWarEvent.Status = eGuildWarEvent_Status.finished;
                    if (OnLastEventInfoArrived != null)
                    {
                        OnLastEventInfoArrived(lastGuildWarEvent);
                    }
                }

                if (data["next"] != null)
                {
                    nextGuildWarEvent = new GuildWarEvent_EventInfo(data["next"] as Hashtable);
                    if (OnNextEventInfoArrived != null)
                    {
                        OnNextEventInfoArrived(nextGuildWarEvent);
                    }
                }
            }
        }
        if (!ok)
        {
            OnGuildWarEvent_GetAllEventInfoFailed("General Error");
        }
    }

    /// <summary>
    /// Reports ErrorCodes.General to all three event listeners and sets the next check time 60
    /// seconds past server time, as the actual-event failure does.
    /// </summary>
    public void OnGuildWarEvent_GetAllEventInfoFailed(string message)
    {
        Debug.LogError("OnGuildWarEvent_GetAllEventInfoFailed");
        actualGuildWarEventNextCheckTime = ServerCommunication.Instance.GetServerTime().AddSeconds(60);
        if (OnActualEventInfoFailed != null)
        {
            OnActualEventInfoFailed((int)ErrorCodes.General);
        }
        if (OnNextEventInfoFailed != null)
        {
            OnNextEventInfoFailed((int)ErrorCodes.General);
        }
        if (OnLastEventInfoFailed != null)
        {
            OnLastEventInfoFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region GuildWarEvent_WarReport

    /// <summary>
    /// Requests the war report of the given event for the player's guild.
    /// </summary>
    public void GuildWarEvent_GetWarReport(int eventID)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.GetWarReport).ToString());

        ServerCommunication.Instance.AddParams("eid", eventID.ToString());
        ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetWarReportSuccess,
                                                      OnGuildWarEvent_GeWarReportFailed);
    }

    /// <summary>
    /// Needs a wr entry; without one the failed handler reports ErrorCodes.General. The report goes
    /// to listeners and is not stored.
    /// </summary>
    public void OnGuildWarEvent_GetWarReportSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnWarReportFailed != null)
                    {
                        OnWarReportFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }
                if (data["wr"] != null)
                {
                    GuildWarEvent_WarReport report = new GuildWarEvent_WarReport(data["wr"] as Hashtable);
                    ok = true;
                    if (OnWarReportArrived != null)
                    {
                        OnWarReportArrived(report);
                    }
                }
            }
        }
        if (!ok)
        {
            OnGuildWarEvent_GeWarReportFailed("General Error");
        }
    }

    public void OnGuildWarEvent_GeWarReportFailed(string message)
    {
        Debug.LogError("OnGuildWarEvent_GeWarLogFailed");
        if (OnWarReportFailed != null)
        {
            OnWarReportFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region GuildWarEvent_DeclacreWAr

    /// <summary>
    /// Sends the declare-war command for the given guild.
    /// </summary>
    public void DeclacreWar(int guildID)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.DeclareWar).ToString());
        ServerCommunication.Instance.AddParams("guildID", guildID.ToString());

        ServerCommunication.Instance.StartGameRequest(GuildWarEvent_DeclareWarSuccess,
                                                      GuildWarEvent_DeclareWarFailed);
    }

    /// <summary>
    /// When the reply has an actual entry, the whole message goes to the guild info success
    /// handler. That handler stores the entry, caches it, turns on socket listening and raises
    /// OnGuildInfoArrived before OnDeclareWarArrived runs here. An invalid reply raises neither the
    /// Arrived nor the Failed callback.
    /// </summary>
    private void GuildWarEvent_DeclareWarSuccess(ResponseMsg msg)
    {
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnDeclareWarFailed != null)
                    {
                        OnDeclareWarFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }

                if (data["actual"] != null)
                {
                    OnGuildWarEvent_GetGuildWarEventGuildInfoSuccess(msg);
                }

                if (OnDeclareWarArrived != null)
                {
                    OnDeclareWarArrived();
                }
            }
        }
    }

    /// <summary>
    /// Listeners get ErrorCodes.General first. The errorCode text is then parsed as an integer and
    /// mapped to a popup text; 0, unparsable text and unlisted values all show the unknown-error
    /// text. Example: "3" shows the already-in-war text.
    /// </summary>
    private void GuildWarEvent_DeclareWarFailed(string errorCode)
    {
        Debug.LogError("GuildWarEvent_DeclareWarFailed");
        if (OnDeclareWarFailed != null)
        {
            OnDeclareWarFailed((int)ErrorCodes.General);
        }

        int error = 0;
        int.TryParse(errorCode, out error);

        string text;
        switch (error)
        {
            case 1:
                text = "Not Enough Members!";
                break;
            case 2:
                text = "No Running Event!";
                break;
            case 3:
                text = "Your Guild is in War already!";
                break;
            case 4:
                text = "Your guild is in Matchmaking already!";
                break;
            case 5:
                text = "Event Limit Reached! Try Again Later!";
                break;
            case -3:
                text = "Permission Denied!";
                break;
            case -2:
                text = "Matchmaking Unavailable!";
                break;
            default:
                text = "Unknown Error!";
                break;
        }

        // The popup opens through a GUI_2D coroutine, with a fixed title and the chosen text as
        // arguments.
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_InfoPopup>(new object[] { "Matchmaking", text }));

        Debug.LogError("REPLACE MATCHMAKING ERRORLOGGING");
    }

    #endregion

    #region GuildWarEvent_CancelDeclacreWAr

    /// <summary>
    /// Sends the cancel command for the guild; a reply entry replaces the stored guild entry.
    /// </summary>
    public void CancelDeclacreWar(int guildID)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.CancelDeclareWar).ToString());
        ServerCommunication.Instance.AddParams("guildID", guildID.ToString());
        ServerCommunication.Instance.StartGameRequest(GuildWarEvent_CancelDeclareWarSuccess,
                                                      GuildWarEvent_CancelDeclareWarFailed);
    }

    /// <summary>
    /// Unlike declare-war, the actual entry is stored here directly, with no socket listening
    /// turned on and no OnGuildInfoArrived raised. Invalid replies report ErrorCodes.General.
    /// </summary>
    private void GuildWarEvent_CancelDeclareWarSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnCancelDeclareWarFailed != null)
                    {
                        OnCancelDeclareWarFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }
                ok = true;
                if (data["actual"] != null)
                {
                    actualGuildWarEventGuildInfo = new GuildWarEvent_GuildInfo(data["actual"] as Hashtable);
                    AddGuildInfos(actualGuildWarEventGuildInfo);
                }

                if (OnCancelDeclareWarArrived != null)
                {
                    OnCancelDeclareWarArrived();
                }
            }
        }
        if (!ok)
        {
            if (OnCancelDeclareWarFailed != null)
            {
                OnCancelDeclareWarFailed((int)ErrorCodes.General);
            }
        }
    }

    /// <summary>
    /// Transport failure: listeners get ErrorCodes.General, and no popup is shown, unlike the
    /// declare-war failure.
    /// </summary>
    private void GuildWarEvent_CancelDeclareWarFailed(string errorCode)
    {
        Debug.LogError("GuildWarEvent_DeclareWarFailed");
        if (OnCancelDeclareWarFailed != null)
        {
            OnCancelDeclareWarFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region GuildWarEvent_Leaderboard

    /// <summary>
    /// Requests the event's leaderboard for the player's guild; pre and post are sent as fixed
    /// values of 10.
    /// </summary>
    public void GuildWarEvent_GetLeaderboard(int eventID)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.GetLeaderboard).ToString());
        ServerCommunication.Instance.AddParams("pre", "10");
        ServerCommunication.Instance.AddParams("post", "10");
        ServerCommunication.Instance.AddParams("gid", User.Me.GuildID.ToString());
        ServerCommunication.Instance.AddParams("eid", eventID.ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetLeaderboardSuccess,
                                                      OnGuildWarEvent_GetLeaderboardFailed);
    }

    /// <summary>
    /// The lead entry is read as an ArrayList, and without one the request counts as failed. The
    /// leaderboard goes to listeners and is not stored.
    /// </summary>
    public void OnGuildWarEvent_GetLeaderboardSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnLeaderboardFailed != null)
                    {
                        OnLeaderboardFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }
                if (data["lead"] != null)
                {
                    ok = true;
                    GuildWarEvent_Leaderboard leaderboard = new GuildWarEvent_Leaderboard(data["lead"] as ArrayList);
                    if (OnLeaderboardArrived != null)
                    {
                        OnLeaderboardArrived(leaderboard);
                    }
                }
            }
        }
        if (!ok)
        {
            if (OnLeaderboardFailed != null)
            {
                OnLeaderboardFailed((int)ErrorCodes.General);
            }
        }
    }

    public void OnGuildWarEvent_GetLeaderboardFailed(string errorCode)
    {
        Debug.LogError("OnGuildWarEvent_GetLeaderboardFailed");
        if (OnLeaderboardFailed != null)
        {
            OnLeaderboardFailed((int)ErrorCodes.General);
        }
    }

    #endregion

    #region GuildWarEvent_GuildWarResults

    /// <summary>
    /// Requests an event's results for the given guild; here the event id goes under evt, not eid
    /// as in the report and leaderboard requests.
    /// </summary>
    public void GuildWarEvent_GetResults(int eventID, int guildID)
    {
        ServerCommunication.Instance.ClearParams();
        ServerCommunication.Instance.AddParams("cmd", ((int)ServerCommunication.GuildWarEvent_Commands.GetResults).ToString());
        ServerCommunication.Instance.AddParams("gid", guildID.ToString());
        ServerCommunication.Instance.AddParams("evt", eventID.ToString());

        ServerCommunication.Instance.StartGameRequest(OnGuildWarEvent_GetResultsSuccess,
                                                      OnGuildWarEvent_GetResultsFailed);
    }

    /// <summary>
    /// Any valid reply without an error key counts as success. The leaderboard is built from lead
    /// and the guild entry from actual, and that entry is cached even when it belongs to another
    /// guild. The results go to listeners and are not stored.
    /// </summary>
    public void OnGuildWarEvent_GetResultsSuccess(ResponseMsg msg)
    {
        bool ok = false;
        if (msg != null && msg.userID != -1 && msg.data != null)
        {
            Hashtable data = msg.data as Hashtable;
            if (data != null)
            {
                if (data["error"] != null)
                {
                    if (OnResultsFailed != null)
                    {
                        OnResultsFailed(Util.Int_TryParse(data["error"].ToString()));
                    }
                    return;
                }

                ok = true;
                GuildWarEvent_Results results = new GuildWarEvent_Results();
                results.LeaderBoard = new GuildWarEvent_Leaderboard(data["lead"] as ArrayList);
                results.GuildInfo = new GuildWarEvent_GuildInfo(data["actual"] as Hashtable);
                AddGuildInfos(results.GuildInfo);

                if (OnResultsArrived != null)
                {
                    OnResultsArrived(results);
                }
            }
        }
        if (!ok)
        {
            if (OnResultsFailed != null)
            {
                OnResultsFailed((int)ErrorCodes.General);
            }
        }
    }

    public void OnGuildWarEvent_GetResultsFailed(string errorCode)
    {
        Debug.LogError("OnGuildWarEvent_GetResultsFailed");
        if (OnResultsFailed != null)
        {
            OnResultsFailed((int)ErrorCodes.General);
        }
    }

    #endregion
    #endregion
}
