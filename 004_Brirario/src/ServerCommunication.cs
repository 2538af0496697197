/*
 * Builds signed form posts to the game backend, sends them as Unity coroutines and turns the
 * compressed JSON replies into callbacks. A request is assembled in the shared _params dictionary
 * and copied into a WWWForm with the p1–p3 fields. It is posted to the URL that FindUrlByCommand
 * picks from the CommandSwitch table and handled by WaitForRequest, which decompresses, parses,
 * records server time, latency and error state, and calls the success or failure delegate. Connect
 * runs the startup order: endpoints fill CommandSwitch, then the balance, then login, asset
 * bundles and the wait for the user. Every sender clears _params after building its form, so
 * callers add their own parameters such as cmd just before calling StartGameRequest.
 */
using System.Collections;
using System.Collections.Generic;
using DradeLix;
using DradeLix.Enums;
using System;
using Brirario.Json;
using System.Text;
using System.Security.Cryptography;
using UnityEngine.Networking;
using UnityEngine;
using Rewards;
using System.Diagnostics;

/// <summary>
/// Reached through Instance. The static fields (URLs, token, command table) are shared, while
/// _params, the flags and the error state live on the object, so requests and their callbacks must
/// use the same instance to see each other's state.
/// </summary>
public class ServerCommunication
{
    /// <summary>
    /// Sent as cv with every request. A reply whose sVersion is larger makes WaitForRequest set
    /// ERROR_HasNewVersion, and values of 3 or more make it decompress the raw bytes instead of the
    /// text.
    /// </summary>
    public static int CLIENT_VERSION = 38;
    /// <summary>
    /// Sent as pi and multiplied by CLIENT_VERSION in the h hash of GetServerEndPoints; with 0 that
    /// product is 0.
    /// </summary>
    public static int PLATFORM_ID = 0;

    /// <summary>
    /// Loop condition of CheckLogin; CheckConnection uses it to choose between logging in and a
    /// test ping.
    /// </summary>
    public bool IsLoggedIn = false;
    public bool IsGameplayEnabled;

    // The server's address is a setting (environment variable BRIRARIO_SERVER), this machine by default.
    public static string SERVER = (Environment.GetEnvironmentVariable("BRIRARIO_SERVER") ?? "http://127.0.0.1:5080").TrimEnd('/');

    public static string URL_ws = SERVER + "/test/";

    /// <summary>
    /// Fallback target: FindUrlByCommand returns it for any command that the endpoints reply did
    /// not assign to one of the three servers below.
    /// </summary>
    public static string URL_game = SERVER + "/live/game.php"; 
    /// <summary>
    /// Also the fixed target of GetBalance and GetServerEndPoints, which run before CommandSwitch
    /// is filled.
    /// </summary>
    public static string URL_GAME = SERVER + "/GameServer/";
    public static string URL_GW = SERVER + "/GWServer/";
    public static string URL_GUILD = SERVER + "/GuildServer/";

    /// <summary>
    /// Sent as bv by Login, GetBalance, GetServerEndPoints and StartGameRequest.
    /// </summary>
    public static int BALANCE_VERSION_ID = 16;
    /// <summary>
    /// Set only by OnBalanceArrived and never set back to false in this class, so once true, later
    /// CheckConnection calls skip the balance fetch; it also gates CheckLogin.
    /// </summary>
    private bool balanceArrived = false;
    /// <summary>
    /// Set only by OnGetServerEndPointsSuccess; CheckBalance and CheckLogin do nothing until it is
    /// true.
    /// </summary>
    private bool endpointsArrived = false;

    /// <summary>
    /// Retry counters for the two startup fetches: each failure handler retries while its counter
    /// is below 5, incrementing it first, so a fetch is tried at most six times before
    /// ERROR_Connection is set.
    /// </summary>
    private int getBalanceAttempt = 0;
    private int getEndPointsAttempt = 0;

    /// <summary>
    /// Sent as tk whenever it is not null; GetBalance masks it as *** in its debug log.
    /// </summary>
    public static string accessToken = null;

    /// <summary>
    /// Maps a command number to 1 (GameServer), 2 (GWServer) or 3 (GuildServer). It is replaced as
    /// a whole by OnGetServerEndPointsSuccess and read by FindUrlByCommand; while empty, every
    /// command goes to URL_game.
    /// </summary>
    static Dictionary<int, int> CommandSwitch = new Dictionary<int, int>();

    /// <summary>
    /// Scratch parameter set shared by all request builders; ordinal comparison makes keys
    /// case-sensitive. Each sender copies it into a form and then clears it.
    /// </summary>
    private Dictionary<string, string> _params = new Dictionary<string, string>(StringComparer.Ordinal);
    private static ServerCommunication _serverCommunication = null;
    /// <summary>
    /// Overwritten by each parsed reply in WaitForRequest and by the retry handlers; Connect skips
    /// asset bundle loading when it holds ERROR_Banned.
    /// </summary>
    public eErrorCodes ErrorCode = eErrorCodes.None;

    /// <summary>
    /// long.MinValue means no server time yet; otherwise it holds server time minus local
    /// DateTime.Now in ticks, taken from the stime field of a reply.
    /// </summary>
    long serverDiffTimeTicks = long.MinValue;
    public bool hasValidServerTime = false;

    public static readonly DateTime BASE_DATETIME = new DateTime(1970, 1, 1);
    public static readonly long BASE_DATETIME_TICKS = BASE_DATETIME.Ticks;

    /// <summary>
    /// Byte length of the most recently built form. WaitForRequest hands it to the profiler before
    /// its first yield, which StartCoroutine runs at once, so it still belongs to the request being
    /// started.
    /// </summary>
    public static int lastWWWFormDataLength = 0;
    /// <summary>
    /// Progress marker of the latest WaitForRequest: the command number followed by a stage digit
    /// 0–8, e.g. command 1007 reaching the stime step gives "10073".
    /// </summary>
    public static string _errorCode = string.Empty;

    /// <summary>
    /// Holds request durations in milliseconds, each capped in WaitForRequest; GetLatency returns
    /// its Avg.
    /// </summary>
    ListAvg latencyHistory = new ListAvg(10);

    // Commands named only here; the numbers are those of DradeLix.Enums.eServerCommands where the
    // names match (the server stand-in answers the same numbers).
    public enum eCommands
    {
        ChallengeCompleted = 1007, // GAME_AddChallengeCount
        AddGuildMessage = 3025, // GUILD_ChatSendMessage
        GetGuildMessages = 3026, // GUILD_ChatGetMessages
    }

    /// <summary>
    /// FindUrlByCommand sends these to a dedicated server only if the endpoints reply lists their
    /// numbers; otherwise they go to URL_game.
    /// </summary>
    public enum GuildWarEvent_Commands
    {
        Get_GuildInfo = 5001, // GUILDWAR_EVENT_GetGuildWarEventGuildInfo
        Get_GuildWarStatus = 5002,
        Get_ActualEventInfo = 5003,
        Get_LastEventInfo = 5004,
        Get_NextEventInfo = 5005,
        Get_AllEventInfo = 5006,
        GetResults = 5009,
        GetLeaderboard = 5010,
        // No eServerCommands name matches these three: numbers picked free of every other command.
        GetWarReport = 5011,
        DeclareWar = 5012,
        CancelDeclareWar = 5013,
    }

    public ServerCommunication()
    {
    }

    /// <summary>
    /// Example: if the GWServer list of the endpoints reply held 5001, CommandSwitch[5001] is 2 and
    /// the command posts to URL_GW. A number not in the table leaves param at 0 from TryGetValue
    /// and falls back to URL_game.
    /// </summary>
    string FindUrlByCommand(int cmd)
    {
        string url = URL_game;
        int param = -1;
        CommandSwitch.TryGetValue(cmd,out param);
       
        if(param== 1)
        {
            url = URL_GAME;
        }
        else if (param == 2)
        {
            url = URL_GW;
        }
        else if (param == 3)
        {
            url = URL_GUILD;
        }


        return url;
    }

    /// <summary>
    /// Created on first access and reused afterwards; OnBalanceFailed_IE reaches the object through
    /// it for its retry.
    /// </summary>
    public static ServerCommunication Instance
    {
        get
        {
            if (_serverCommunication == null)
            {
                _serverCommunication = new ServerCommunication();
            }

            return _serverCommunication;
        }
    }

    /// <summary>
    /// Returns DateTime.MinValue until a reply has carried a nonzero stime, afterwards local time
    /// shifted by the stored difference. Example: stime 60 received when DateTime.Now is 1970-01-01
    /// 00:00:30 stores +30 s, so at local 00:01:00 this returns 00:01:30.
    /// </summary>
    public DateTime GetServerTime()
    {
        if (serverDiffTimeTicks == long.MinValue)
        {
            return DateTime.MinValue;
        }

        return DateTime.Now.AddTicks(serverDiffTimeTicks);
    }

    /// <summary>
    /// Zero while no server time is known, otherwise the same offset GetServerTime adds.
    /// </summary>
    public TimeSpan GetServerTimeDiff()
    {
        if (serverDiffTimeTicks == long.MinValue)
            return TimeSpan.Zero;

        return new TimeSpan(serverDiffTimeTicks);
    }

    public void ClearParams()
    {
        _params.Clear();
    }

    /// <summary>
    /// A later call with the same key replaces the value, so the last value added before a send
    /// wins.
    /// </summary>
    public void AddParams(string key, string val)
    {
        if (_params.ContainsKey(key))
        {
            _params[key] = val;
            return;
        }

        _params.Add(key, val);
    }

    /// <summary>
    /// Hex MD5 of the UTF-8 bytes: each of the 16 hash bytes becomes two lowercase digits, a byte
    /// 0x0A giving "0a", so the result already has 32 characters and the final PadLeft leaves it
    /// unchanged.
    /// </summary>
    public string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// Fire-and-forget request for the last attention data. It does not clear _params first, so
    /// entries a caller already added are sent too; the route comes from the literal 1017 while the
    /// cmd field holds GAME_GetLastAttention.
    /// </summary>
    public void GetAttention()
    {
        AddParams("userID", String.Empty + User.Me.ID);
        AddParams("cv", String.Empty + CLIENT_VERSION);
        AddParams("cmd", String.Empty + (int)eServerCommands.GAME_GetLastAttention);
        // ct counts 100-nanosecond ticks since 1970 UTC, not seconds.
        AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

        if (accessToken != null)
        {
            AddParams("tk", accessToken);
        }

        AddParams("pi", String.Empty + PLATFORM_ID);

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> item in _params)
        {
            form.AddField(item.Key, item.Value);
        }

        // p1 is the length of form.ToString(), p2 that string and p3 its MD5 hex from Md5Sum;
        // every builder appends these three after its own fields.
        form.AddField("p1", form.ToString().Length);
        form.AddField("p2", form.ToString());
        form.AddField("p3", Md5Sum(form.ToString()));

        // Recorded before the request starts so WaitForRequest can pass it to the profiler.
        lastWWWFormDataLength = form.data.Length;

        UnityEngine.WWW www = new UnityEngine.WWW(FindUrlByCommand(1017), form);
        // Cleared only after the form has been copied into the started WWW request.
        _params.Clear();

        // The callbacks are static handlers on User; WaitForRequest calls the success one only
        // when the reply has a userID and no error.
        CGame.Instance.StartCoroutine(WaitForRequest(www, eServerCommands.GAME_GetLastAttention, (RequestFinished)User.OnAttentionRequestCompleted, (Action<string>)User.OnAttentionRequestFailed));
    }

    /// <summary>
    /// Same shape as GetAttention, routed by the literal 1018 and reporting to User's what's-new
    /// handlers.
    /// </summary>
    public void GetWhatsNew()
    {
        AddParams("userID", String.Empty + User.Me.ID);
        AddParams("cv", String.Empty + CLIENT_VERSION);
        AddParams("cmd", String.Empty + (int)eServerCommands.GAME_GetWhatsNew);
        AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

        if (accessToken != null)
        {
            AddParams("tk", accessToken);
        }

        AddParams("pi", String.Empty + PLATFORM_ID);

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> item in _params)
        {
            form.AddField(item.Key, item.Value);
        }

        form.AddField("p1", form.ToString().Length);
        form.AddField("p2", form.ToString());
        form.AddField("p3", Md5Sum(form.ToString()));

        lastWWWFormDataLength = form.data.Length;

        UnityEngine.WWW www = new UnityEngine.WWW(FindUrlByCommand(1018), form);
        _params.Clear();

        CGame.Instance.StartCoroutine(WaitForRequest(www, eServerCommands.GAME_GetWhatsNew, (RequestFinished)User.OnWhatsNewRequestSuccess, (Action<string>)User.OnWhatsNewRequestFailed));
    }

    /// <summary>
    /// Fixed startup order: endpoints first because they fill CommandSwitch, balance next, then
    /// login. Each check polls its flag, so a fetch that never succeeds holds the chain at that
    /// step.
    /// </summary>
    public IEnumerator Connect()
    {
        yield return CheckServerEndPoints();

        yield return CheckBalance();

        yield return CheckLogin();

        // A banned result skips asset bundles but still waits for the user login to finish.
        if (ErrorCode != eErrorCodes.ERROR_Banned)
        {
            yield return Brirario.Game.ResourceManaging.AssetBundleManager.LoadAssetBundles();
        }

        yield return CheckUserLoggedIn();
    }

    /// <summary>
    /// Resets the retry counter, starts one fetch and then polls every 0.1 s. Retries come from
    /// OnGetServerEndPointsFailed, so the inner loop ends only when a fetch succeeds; after the
    /// retries are spent it keeps polling.
    /// </summary>
    IEnumerator CheckServerEndPoints()
    {
        while (!endpointsArrived)
        {
            getEndPointsAttempt = 0;
            yield return GetServerEndPoints();

            while (!endpointsArrived)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Runs only after endpoints have arrived. The attempt counter is reset only when the endpoints
    /// fetch needed at most 5 retries; further requests come from the retry chain in
    /// OnBalanceFailed_IE while this loop polls.
    /// </summary>
    IEnumerator CheckBalance()
    {
        while (!balanceArrived && endpointsArrived)
        {
            if (getEndPointsAttempt <= 5)
                getBalanceAttempt = 0;

            yield return GetBalance();

            while (!balanceArrived)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Sends one Login and polls every 0.1 s until IsLoggedIn is true; no resend happens here.
    /// </summary>
    IEnumerator CheckLogin()
    {
        while (!IsLoggedIn && endpointsArrived && balanceArrived)
        {
            Login();

            while (!IsLoggedIn)
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// Waits until User reports the login finished and no user selection is pending.
    /// </summary>
    IEnumerator CheckUserLoggedIn()
    {
        while (!User.IsLogInFinished || User.WaitForUserSelection) 
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Fire-and-forget: this method does not set IsLoggedIn, which CheckLogin waits on, and the
    /// result goes to User.OnLoggedIn or User.OnLoggedInFailed. Like GetAttention it does not clear
    /// _params first.
    /// </summary>
    public void Login()
    {
        AddParams("userID", String.Empty + User.Me.ID);
        AddParams("cv", String.Empty + CLIENT_VERSION);
        AddParams("lb", String.Empty + User.LastBalanceVersion);
        AddParams("cmd", String.Empty + (int)eServerCommands.GAME_Login);
        AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

        if (accessToken != null)
        {
            AddParams("tk", accessToken);
        }

        AddParams("aID", String.Empty + User.Me.AvatarID);
        AddParams("pi", String.Empty + PLATFORM_ID);
        AddParams("bv", String.Empty + BALANCE_VERSION_ID);

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> item in _params)
        {
            form.AddField(item.Key, item.Value);
        }

        form.AddField("p1", form.ToString().Length);
        form.AddField("p2", form.ToString());
        form.AddField("p3", Md5Sum(form.ToString()));

        lastWWWFormDataLength = form.data.Length;

        UnityEngine.WWW www = new UnityEngine.WWW(FindUrlByCommand((int)eServerCommands.GAME_Login), form);
        _params.Clear();

        CGame.Instance.StartCoroutine(WaitForRequest(www, eServerCommands.GAME_Login, (RequestFinished)User.OnLoggedIn, (Action<string>)User.OnLoggedInFailed));
    }

    /// <summary>
    /// Clears _params first so entries left by a caller are not sent, posts directly to URL_GAME
    /// and goes through WaitForRequestRaw. The reply is therefore handed over as a decompressed
    /// string without JSON parsing or errorCode checks.
    /// </summary>
    public IEnumerator GetBalance()
    {
        _params.Clear();
        AddParams("userID", String.Empty + User.Me.ID);
        AddParams("cv", String.Empty + CLIENT_VERSION);
        AddParams("lb", String.Empty + User.LastBalanceVersion);
        AddParams("cmd", String.Empty + (int)eServerCommands.GAME_GetBalance);
        AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

        if (accessToken != null)
        {
            AddParams("tk", accessToken);
        }

        AddParams("pi", String.Empty + PLATFORM_ID);
        AddParams("bv", String.Empty + BALANCE_VERSION_ID);
        AddParams("use_string","1");

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> item in _params)
        {
            Debug.Log(item.Key + " : " + (item.Key == "tk" ? "***" : item.Value));
            form.AddField(item.Key, item.Value);
        }

        form.AddField("p1", form.ToString().Length);
        form.AddField("p2", form.ToString());
        form.AddField("p3", Md5Sum(form.ToString()));

        lastWWWFormDataLength = form.data.Length;

        UnityEngine.WWW www = new UnityEngine.WWW(URL_GAME, form);
        _params.Clear();

        // WaitForRequestRaw takes the failure delegate before the success one, hence this order.
        yield return CGame.Instance.StartCoroutine(WaitForRequestRaw(www, eServerCommands.GAME_GetBalance, (Action<string>)OnBalanceFailed, (Action<string>)OnBalanceArrived));
    }

    /// <summary>
    /// Hands the string to User before setting the flag, so CheckBalance stops polling only after
    /// User has processed it; an exception in User.OnBalanceArrived leaves the flag false.
    /// </summary>
    private void OnBalanceArrived(string data)
    {
        User.OnBalanceArrived(data);
        balanceArrived = true;
        Debug.Log("Balance arrived");
    }

    private void OnBalanceFailed(string error)
    {
        Debug.LogError("OnBalanceFailedToArrived" + error);

        CGame.Instance.StartCoroutine(OnBalanceFailed_IE(error));
    }

    /// <summary>
    /// Attempts 0–4 increment the counter, wait 1 s and fetch again; at 5 it sets ERROR_Connection
    /// and yields to GUI_2D's connection check instead. Example: the first failure moves the
    /// counter from 0 to 1 and retries; the sixth failure finds 5 and stops.
    /// </summary>
    IEnumerator OnBalanceFailed_IE(string error)
    {
        if (getBalanceAttempt >= 5)
        {
            ErrorCode = eErrorCodes.ERROR_Connection;
            yield return GUI_2D.Instance.CheckConnection();
            yield break;
        }

        getBalanceAttempt++;
        yield return new WaitForSeconds(1f);
        yield return Instance.GetBalance();
    }

    /// <summary>
    /// Posts to URL_GAME directly, because CommandSwitch is filled from this reply. Besides the
    /// common fields it sends h, a check value built from the same ticks as ct.
    /// </summary>
    public IEnumerator GetServerEndPoints()
    {
        _params.Clear();
        AddParams("userID", String.Empty + User.Me.ID);
        AddParams("cv", String.Empty + CLIENT_VERSION);
        AddParams("lb", String.Empty + User.LastBalanceVersion);
        AddParams("cmd", String.Empty + (int)eServerCommands.GAME_GetServerEndPoints);
        long ticks = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks;
        AddParams("ct", String.Empty + ticks.ToString());

        if (accessToken != null)
        {
            AddParams("tk", accessToken);
        }

        // Multiplication binds before concatenation, so with ticks 100, user ID 7, CLIENT_VERSION
        // 38 and PLATFORM_ID 0 the hashed string is "93" + "0" = "930".
        AddParams("h", Md5Sum((ticks - User.Me.ID).ToString() + CLIENT_VERSION * PLATFORM_ID));
        AddParams("pi", String.Empty + PLATFORM_ID);
        AddParams("bv", String.Empty + BALANCE_VERSION_ID);

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> item in _params)
        {                     
            form.AddField(item.Key, item.Value);
        }

        form.AddField("p1", form.ToString().Length);
        form.AddField("p2", form.ToString());
        form.AddField("p3", Md5Sum(form.ToString()));

        lastWWWFormDataLength = form.data.Length;

        UnityEngine.WWW www = new UnityEngine.WWW(URL_GAME, form);
        _params.Clear();

        yield return CGame.Instance.StartCoroutine(WaitForRequest(www, eServerCommands.GAME_GetServerEndPoints, new RequestFinished(OnGetServerEndPointsSuccess), new Action<string>(OnGetServerEndPointsFailed)));
    }

    void OnGetServerEndPointsFailed(string error)
    {
        Debug.LogError("Error get server endpoins: " + error);
        CGame.Instance.StartCoroutine(OnGetServerEndPointsFailed_IE(error));
    }

    /// <summary>
    /// Same limit as OnBalanceFailed_IE: at most five retries one second apart, then
    /// ERROR_Connection.
    /// </summary>
    IEnumerator OnGetServerEndPointsFailed_IE(string error)
    {
        if (getEndPointsAttempt >= 5)
        {
            ErrorCode = eErrorCodes.ERROR_Connection;
            yield return GUI_2D.Instance.CheckConnection();
            yield break;
        }

        getEndPointsAttempt++;
        yield return new WaitForSeconds(1f);
        yield return GetServerEndPoints();
    }

    /// <summary>
    /// Builds a fresh table from three lists of command numbers and swaps it in at once, so
    /// FindUrlByCommand never sees a partial map. A missing list or a number listed twice throws
    /// inside WaitForRequest's try, which routes it to OnGetServerEndPointsFailed and its retry.
    /// Null data sets nothing and reports no failure.
    /// </summary>
    void OnGetServerEndPointsSuccess(ResponseMsg msg)
    {
        if (msg.data != null)
        {
            Hashtable response = (Hashtable)msg.data;
            if (response != null)
            {
                Dictionary<int, int> newCmdSw = new Dictionary<int, int>();
                ArrayList ips0 = response["GameServer"] as ArrayList;
                ArrayList ips1 = response["GWServer"] as ArrayList;
                ArrayList ips2 = response["GuildServer"] as ArrayList;
                for (int i = 0; i < ips0.Count; i++)
                {
                    int type = int.Parse(ips0[i].ToString());
                    newCmdSw.Add(type, 1);
                }
                for (int i = 0; i < ips1.Count; i++)
                {
                    int type = int.Parse(ips1[i].ToString());
                    newCmdSw.Add(type, 2);
                }
                for (int i = 0; i < ips2.Count; i++)
                {
                    int type = int.Parse(ips2[i].ToString());
                    newCmdSw.Add(type, 3);
                }

                CommandSwitch = newCmdSw;

                endpointsArrived = true;
            }
        }
    }

    /// <summary>
    /// Same shape as GetAttention, routed through CommandSwitch by GAME_GetNews.
    /// </summary>
    public void GetNews()
    {
        AddParams("userID", String.Empty + User.Me.ID);
        AddParams("cv", String.Empty + CLIENT_VERSION);
        AddParams("cmd", String.Empty + (int)eServerCommands.GAME_GetNews);
        AddParams("pi", String.Empty + PLATFORM_ID);
        AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

        if (accessToken != null)
        {
            AddParams("tk", accessToken);
        }

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> item in _params)
        {
            form.AddField(item.Key, item.Value);
        }

        form.AddField("p1", form.ToString().Length);
        form.AddField("p2", form.ToString());
        form.AddField("p3", Md5Sum(form.ToString()));

        lastWWWFormDataLength = form.data.Length;

        UnityEngine.WWW www = new UnityEngine.WWW(FindUrlByCommand((int)eServerCommands.GAME_GetNews), form);
        _params.Clear();

        CGame.Instance.StartCoroutine(WaitForRequest(www, eServerCommands.GAME_GetNews, (RequestFinished)User.OnNewsRequestSuccess, (Action<string>)User.OnNewsRequestFailed));
    }

    /// <summary>
    /// Generic sender: the caller must already have put cmd and any payload into _params. While
    /// User.Me.ID is -1 nothing is sent and the parameters are dropped. req receives the parsed
    /// reply, while onSuccess and retParams travel inside the ResponseMsg.
    /// </summary>
    public void StartGameRequest(RequestFinished req = null,  System.Action<string> onFailed = null, ResponseMsg.dOnSuccess onSuccess = null, params object[] retParams)
    {
        if (User.Me.ID != -1)
        {
            AddParams("userID", String.Empty + User.Me.ID);
            AddParams("cv", String.Empty + CLIENT_VERSION);
            AddParams("bv", String.Empty + BALANCE_VERSION_ID);
            AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

            if (accessToken != null)
            {
                AddParams("tk", accessToken);
            }

            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> item in _params)
            {
                form.AddField(item.Key, item.Value);
            }

            form.AddField("p1", form.ToString().Length);
            form.AddField("p2", form.ToString());
            form.AddField("p3", Md5Sum(form.ToString()));

            eServerCommands cmd = eServerCommands.GAME_none;

            if (_params.ContainsKey("cmd"))
            {
                // A cmd that is not an integer throws here, before _params is cleared; without a
                // cmd the request goes out as GAME_none and is routed by that number.
                cmd = (eServerCommands)int.Parse(_params["cmd"].ToString());
            }

            lastWWWFormDataLength = form.data.Length;

            // Copy taken before the clear; it is the cache key for both the lookup and the later
            // store.
            Dictionary<string, string> cacheparams = new Dictionary<string, string>(_params, StringComparer.Ordinal);
            _params.Clear();

            CGame.Instance.StartCoroutine(PerformGameRequest(form, cmd, cacheparams, req, onFailed, onSuccess, retParams));
        }
        else
        {
            _params.Clear();
        }
    }

    /// <summary>
    /// A cache hit answers from the stored reply using its userID and data, with no request and no
    /// latency sample; a hit that yields null calls nothing. On a miss the WWW is created here,
    /// after the cache check, and the params go along so a successful reply gets stored.
    /// </summary>
    IEnumerator PerformGameRequest(WWWForm wwwform, eServerCommands cmd, Dictionary<string, string> cacheparams, RequestFinished req,  System.Action<string> onFailed, ResponseMsg.dOnSuccess onSuccess = null, params object[] retParams)
    {
        Hashtable ht = null;

        if (ServerCommuicationCacher.Instance.LoadRequest((int)cmd, cacheparams,out ht))
        {
            if (ht != null)
            {
                req((new ResponseMsg(int.Parse(ht["userID"].ToString()), ht["data"], eErrorCodes.None, 0, onSuccess, onFailed, retParams)));
            }
            yield return 0;
            yield break;
        }

        UnityEngine.WWW www = new UnityEngine.WWW(FindUrlByCommand((int)cmd), wwwform);

        CGame.Instance.StartCoroutine(WaitForRequest(www, cmd, req, onFailed, onSuccess, cacheparams,  retParams));
        yield return 0;
    }

    /// <summary>
    /// Sends without userID, bv or pi, routed by command number 0 and reported as GAME_none, with
    /// no caching; it still requires User.Me.ID other than -1.
    /// </summary>
    public void StartGameRequestWithoutUser(RequestFinished req, System.Action<string> onFailed)
    {
        if (User.Me.ID != -1)
        {
            AddParams("cv", String.Empty + CLIENT_VERSION);
            AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

            if (accessToken != null)
            {
                AddParams("tk", accessToken);
            }

            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> item in _params)
            {
                form.AddField(item.Key, item.Value);
            }

            form.AddField("p1", form.ToString().Length);
            form.AddField("p2", form.ToString());
            form.AddField("p3", Md5Sum(form.ToString()));

            lastWWWFormDataLength = form.data.Length;

            UnityEngine.WWW www = new UnityEngine.WWW(FindUrlByCommand(0), form);
            _params.Clear();

            CGame.Instance.StartCoroutine(WaitForRequest(www, eServerCommands.GAME_none, req, onFailed));
        }
        else
        {
            _params.Clear();
        }
    }

    /// <summary>
    /// Reports a hashtable as JSON in the data field. Both callbacks are empty, but WaitForRequest
    /// still runs its own error handling and GUI checks if the report fails.
    /// </summary>
    public void LogError(Hashtable error)
    {
        string serialError = MiniJSON.JsonEncode(error);

        AddParams("userID", String.Empty + User.Me.ID);
        AddParams("cv", String.Empty + CLIENT_VERSION);
        AddParams("cmd", String.Empty + (int)eServerCommands.LOG_ERROR);
        AddParams("ct", String.Empty + DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks.ToString());

        if (accessToken != null)
        {
            AddParams("tk", accessToken);
        }

        AddParams("pi", String.Empty + PLATFORM_ID);
        AddParams("data", serialError);

        WWWForm form = new WWWForm();
        foreach (KeyValuePair<string, string> item in _params)
        {
            form.AddField(item.Key, item.Value);
        }

        form.AddField("p1", form.ToString().Length);
        form.AddField("p2", form.ToString());
        form.AddField("p3", Md5Sum(form.ToString()));

        lastWWWFormDataLength = form.data.Length;

        UnityEngine.WWW www = new UnityEngine.WWW(FindUrlByCommand((int)eServerCommands.LOG_ERROR), form);
        _params.Clear();

        CGame.Instance.StartCoroutine(WaitForRequest(www, eServerCommands.LOG_ERROR, new RequestFinished(OnErrorSent), new Action<string>(OnErrorFailedToReport)));
    }

    void OnErrorSent(ResponseMsg msg)
    {
    }

    void OnErrorFailedToReport(string msg)
    {
    }

    IEnumerator WaitForRequestRaw(UnityEngine.WWW www, eServerCommands command,  System.Action<string> onFailed,  System.Action<string> onSuccess = null)
    {
        yield return www;
        Debug.Log("RAW GECI");
        Debug.Log(www.url);
        Debug.Log(URL_GAME);
        Debug.Log(URL_game);
        Debug.Log(URL_GUILD);
        Debug.Log(URL_GW);
        Debug.Log(URL_ws);
        if (www.error != null && www.error != String.Empty)
        {
            Debug.LogError("Server Error (RAW) - " + www.error);

            if (onFailed != null)
                onFailed(www.error);

            yield break;
        }

        if (onSuccess != null)
        {
            onSuccess(Util.DecompressBytes(www.bytes));
        }
    }

    void TestFailed(string obj)
    {
        Debug.Log(obj);
    }

    void TestSuccess(ResponseMsg msg)
    {
        Debug.Log(msg);
    }

    /// <summary>
    /// Average held by latencyHistory, in milliseconds.
    /// </summary>
    public int GetLatency()
    {
        return latencyHistory.Avg;
    }

    public void ClearLatencyLogs()
    {
        latencyHistory.Clear();
    }

    /// <summary>
    /// Central reply handler: records latency, then reports the transport error, or decompresses
    /// and parses the body, updates server time and ErrorCode, and calls onFailed or req. Replies
    /// lacking both an error and a userID call neither delegate. Exceptions, including ones thrown
    /// by req, land in the catch and reach onFailed. The WWW is disposed at the end on every path.
    /// </summary>
    IEnumerator WaitForRequest(UnityEngine.WWW www, eServerCommands command, RequestFinished req, System.Action<string> onFailed, ResponseMsg.dOnSuccess onSuccess = null,  Dictionary<string,string> _paramsForCache = null, params object[] retParams)
    {
        if (PluginManager.Support != null)
        {
            PluginManager.Support.leaveBreadCrumb("Server Command: " + command);
        }

        int profilerID = ServerCommunicationProfiler.OnRequestSent(www, command, lastWWWFormDataLength);

        Stopwatch stopWatch = new Stopwatch();
        stopWatch.Start();
        yield return www;

        ServerCommunicationProfiler.OnRequestArrived(profilerID, www);

        stopWatch.Stop();

        // Durations are capped at CGame.healthyLatency + 500 ms; with healthyLatency 300, a 2000
        // ms request is stored as 800.
        latencyHistory.Add(
            (int)Mathf.Min( (float)stopWatch.ElapsedMilliseconds,  (float)(CGame.healthyLatency + 500))  
        );

        _errorCode = string.Concat((int)command, string.Empty, 0);
        string www_text = string.Empty;

        if (www.error == null)
        {
            Debug.Log("WWW request finished: " + www.bytes.Length + " .... cmd = " + command.ToString());

            if (www.bytes != null && www.bytes.Length > 0)
            {
                try
                {
                    // A 28-byte body is logged and then turned into a failure by throwing, so it
                    // ends in the catch with stage 1.
                    if (www.bytes.Length == 28)
                    {
                        string validPacket = Util.DecompressString(www.text);

                        if (validPacket != null)
                        {
                            Debug.Log("www = " + validPacket);
                        }

                        _errorCode = string.Concat((int)command, string.Empty, 1);
                        throw new Exception("exactly 28 bytes");
                    }

                    _errorCode = string.Concat((int)command, string.Empty, 2);
                    // Clients at version 3 or above decompress the raw bytes, older ones the text.
                    if (CLIENT_VERSION >= 3)
                    {
                        www_text = Util.DecompressBytes(www.bytes);
                    }
                    else
                    {
                        www_text = Util.DecompressString(www.text);
                    }

                    if (www_text != null && www_text != String.Empty)
                    {
                        Debug.Log("www = " + www_text);

                        JObject responseObject = JsonParser.ParseObject(www_text);

                        Hashtable response = (Hashtable)responseObject;

                        if (response != null)
                        {

                            // Reset for each reply so an earlier request's error does not carry
                            // over; only the checks below can set it again.
                            ErrorCode = eErrorCodes.None;

                            if (response["stime"] != null)
                            {
                                _errorCode = string.Concat((int)command, string.Empty, 3);
                                int seconds = int.Parse(response["stime"].ToString());
                                // A zero stime is ignored and keeps the previous offset.
                                if (seconds != 0)
                                {
                                    serverDiffTimeTicks = (BASE_DATETIME.AddSeconds(seconds) - System.DateTime.Now).Ticks;
                                    hasValidServerTime = true;
                                }
                            }

                            if (response["errorCode"] != null)
                            {
                                _errorCode = string.Concat((int)command, string.Empty, 4);
                                ErrorCode = (eErrorCodes)int.Parse(response["errorCode"].ToString());
                            }

                            if (response["sVersion"] != null)
                            {
                                int sVersion = int.Parse(response["sVersion"].ToString());
                                // Overrides any errorCode from the same reply.
                                if (sVersion > CLIENT_VERSION)
                                {
                                    _errorCode = string.Concat((int)command, string.Empty, 5);
                                    ErrorCode = eErrorCodes.ERROR_HasNewVersion;
                                }
                            }

                            // Any error also closes the validating and sync dialogs and restarts
                            // the GUI connection check.
                            if (ErrorCode != eErrorCodes.None)
                            {
                                if (onFailed != null)
                                {
                                    onFailed("error code: " + (int)ErrorCode);
                                }

                                if (PluginManager.Support != null)
                                {
                                    PluginManager.Support.leaveBreadCrumb("Server Error: ErrorCode" + (int)ErrorCode);
                                }
                                GUI_2D.Instance.CloseImmediate<GUI_Validating>();
                                GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();
                                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
                            }
                            else if (response["userID"] != null && req != null)
                            {
                                _errorCode = string.Concat((int)command, string.Empty, 6);
                                // Caches only after req returns; if req throws, the catch runs and
                                // nothing is stored.
                                req(new ResponseMsg(int.Parse(response["userID"].ToString()), response["data"], eErrorCodes.None, 0, onSuccess, onFailed, retParams));
                                if (_paramsForCache != null)
                                {
                                    ServerCommuicationCacher.Instance.AddRequest((int)command, _paramsForCache, response);
                                }
                            }
                        }
                        else
                        {
                            _errorCode = string.Concat((int)command, string.Empty, 7);
                            if (www.text != null)
                            {
                                Debug.LogError("www = " + www.text);
                            }
                            GUI_2D.Instance.CloseImmediate<GUI_Validating>();
                            GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();
                        }
                    }
                    else
                    {
                        _errorCode = string.Concat((int)command, string.Empty, 8);
                        if (www.text != null)
                        {
                            Debug.LogError("www = " + www.text);
                        }
                        GUI_2D.Instance.CloseImmediate<GUI_Validating>();
                        GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("Exception - " + ex.ToString());
                    Debug.Log("www: " + www.text);

                    if (onFailed != null)
                    {
                        onFailed(ex.Message);
                    }
                    GUI_2D.Instance.CloseImmediate<GUI_Validating>();
                    GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();

                    if (PluginManager.Support != null)
                        PluginManager.Support.leaveBreadCrumb("Server Error: " + ex.Message + ":" + ex.StackTrace);

                    // Before login a failed reply is treated as maintenance and triggers the GUI
                    // connection check; after login only onFailed learns of it.
                    if (!User.IsloggedIn)
                    {
                        ErrorCode = eErrorCodes.ERROR_Server_maintenance;
                        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
                    }
                }
            }
            else
            {
                // An empty body counts as success but calls no delegate.
                ErrorCode = eErrorCodes.None;
            }
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);

            if (onFailed != null)
            {
                onFailed(www.error);
            }
            GUI_2D.Instance.CloseImmediate<GUI_Validating>();
            GUI_2D.Instance.CloseImmediate<GUI_SyncInProgress>();

            // ERROR_Connection, set by the retry handlers, is kept; anything else becomes
            // ERROR_WWW and starts the GUI check again.
            if (ErrorCode != eErrorCodes.ERROR_Connection)
            {
                ErrorCode = eErrorCodes.ERROR_WWW;
                GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
            }
        }
        www.Dispose();
    }

    /// <summary>
    /// The endpoint and balance checks return at once when their flags are already set. If logged
    /// in, it pings TEST_RespondForConnection through StartGameRequest, clearing params first so
    /// only cmd joins the common fields.
    /// </summary>
    public IEnumerator CheckConnection()
    {
        yield return CheckServerEndPoints();
        yield return CheckBalance();

        if (!IsLoggedIn)
            yield return CheckLogin();
        else if (User.Me.ID != -1)
        {
            ClearParams();
            AddParams("cmd", String.Empty + (int)eServerCommands.TEST_RespondForConnection);
            StartGameRequest(new RequestFinished(OnServerConnectionChecked), new Action<string>(OnServerConnectionCheckedFailed));
        }
    }

    /// <summary>
    /// Success hands control back to GUI_2D's own connection check.
    /// </summary>
    void OnServerConnectionChecked(ResponseMsg msg)
    {
        GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
    }

    /// <summary>
    /// Failure only writes a Crashlytics log, and only when GDPR_consent is not 1.
    /// </summary>
    void OnServerConnectionCheckedFailed(string error)
    {
        if (User.Me.GDPR_consent != 1)
        {
            Fabric.Crashlytics.Crashlytics.Log("User - OnServerConnectionCheckedFailed: " + error);
        }
    }
}

// Named by a using above; it holds no type.
namespace Rewards { }
