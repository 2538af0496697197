/*
 * Holds server replies with success and failure callbacks, keeps per-command traffic statistics,
 * and runs the guild-war WebSocket link. SocketConnection owns one socket at a time. It queues
 * outgoing messages while the socket is down, sends a keepalive on a timer, and reconnects with a
 * growing delay unless Close was called. ServerSocketCommunication is a lazily created singleton
 * that opens that connection. It keeps the wanted subscriptions in the GWNeedListen bitmask,
 * re-sends them after every reconnect, and hands each incoming push to the handler registered for
 * its cmd through ThreadHandler. Register handlers with AddAction before pushes arrive, because
 * unmatched commands are dropped.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable()]
public class ResponseMsg
{
	public int					userID = -1;
	public object				data;
	public DradeLix.Enums.eErrorCodes		errorCode;
	public int					stime;  //the duration of the command on server
	
	/// <summary>
	/// Returns an IEnumerator, so the callback body only runs when something enumerates it, such as
	/// StartCoroutine.
	/// </summary>
	public delegate IEnumerator dOnSuccess(params object[] values);
	
	public dOnSuccess			onSuccess;
	public Action<string>		onFailed;
	
	public object[]				retParams;
	
	/// <summary>
	/// Any arguments after onFail are gathered into retParams; with none, retParams is an empty
	/// array rather than null.
	/// </summary>
	public ResponseMsg(int u, object d, DradeLix.Enums.eErrorCodes error, int srvTime = 0, dOnSuccess onSuc = null, Action<string> onFail = null, params object[] retP)
	{
		userID = u;
		data = d;
		errorCode = error;
		stime = srvTime;
		onSuccess = onSuc;
		onFailed = onFail;
		
		retParams = retP;
	}

	/// <summary>
	/// Returns -1 when retParams is null, idx is out of range, or the entry is null or not a boxed
	/// int; e.g. with retParams {5, "x"}, idx 0 gives 5 and idx 1 or 2 gives -1. A stored -1 cannot
	/// be told apart from a miss.
	/// </summary>
	public int GetIntParam(int idx)
	{
		int ret = -1;	
		if(retParams != null	&& 
		   idx >= 0				&& 
		   retParams.Length > idx && 
		   retParams[idx] != null && 
           retParams[idx] is int)
			ret = (int)retParams[idx];
		
		return ret;
	}
	

}

public class ServerCommunicationProfiler 
{
	/// <summary>
	/// One recorded request: its command, byte counts and timing, grouped by command in Dump.
	/// </summary>
	private class Stream
	{
		public int id;
		public DradeLix.Enums.eServerCommands command;
		public int bytesSent;
		public int bytesReceived;
		
		public float startTime;
		public float duration;
	}
	
	private static int			NEXT_ID = 1;
	static List<Stream>			streams = new List<Stream>();
	
    public static int OnRequestSent(WWW www, DradeLix.Enums.eServerCommands command, int bytesSent)
    {
        return 0;
	}
	
	public static void OnRequestArrived(int id, WWW www)
	{
	}
	
	/// <summary>
	/// First pass collects the distinct commands in first-seen order; the second pass builds
	/// per-command averages and overall totals into one text report.
	/// </summary>
	public static string Dump()
	{
		string ret = string.Empty;
		List<DradeLix.Enums.eServerCommands> commands = new List<DradeLix.Enums.eServerCommands>();
		foreach(Stream u in streams)
		{
			if(!commands.Contains(u.command))
				commands.Add(u.command);
		}
		
		float total_sent = 0;
		float total_received = 0;
		
		foreach(DradeLix.Enums.eServerCommands command in commands)
		{
			int total = 0;
			float avg_sent = 0;
			float avg_received = 0;
			float avg_duration = 0;
			
			foreach(Stream u in streams)
			{
				if(u.command == command)
				{
					// Running mean, new = (n*old + x)/(n+1); e.g. sends of 100 then 300 bytes give
					// 100, then (1*100+300)/2 = 200. avg_sent is float, so the division is not
					// integer division.
					avg_sent = (total * avg_sent + u.bytesSent) / (total+1);
					avg_received = (total*avg_received + u.bytesReceived)/(total+1);
					avg_duration =  (total * avg_duration + u.duration)/(total+1);
					
					// Each stream matches exactly one command, so the grand totals count every
					// stream once even though they are summed inside the per-command loop.
					total_sent += u.bytesSent;
					total_received += u.bytesReceived;
					
					total++;
				}
			}
			
			ret += string.Format("COMMAND {0}:\n", command);
			ret += string.Format("\tTotal request:\t{0}\n", total);
			ret += string.Format("\tAvg duration:\t{0:F2}s\n", avg_duration);
			ret += string.Format("\tAvg bytes sent: {0:F0}\n", avg_sent);
			ret += string.Format("\tAvg bytes received: {0:F0}\n", avg_received);
		}
		
		// With an empty stream list no command sections are printed and both totals are 0.
		ret += "\n\nTotal www requests: "+ streams.Count + "\n";
		ret += string.Format("\tTotal bytes sent: {0:F0}\n", total_sent);
		ret += string.Format("\tTotal bytes received: {0:F0}\n", total_received);
		
		return ret;
	}
	
}

public class ServerCommunicationRecorder
{
	public ServerCommunicationRecorder()
	{

	}
}

public class MyWebSocket : WebSocketSharp.WebSocket
{
    /// <summary>
    /// Set by SocketConnection on open, close, error and Close, not by the base socket.
    /// </summary>
    public bool Connected;

    public DateTime LastMessageTime;

    public MyWebSocket(string url, params string[] protocols) : base(url, protocols)
    {
        Connected = false;
    }

    /// <summary>
    /// LastMessageTime is taken after Send returns.
    /// </summary>
    public void SendMessage(string msg)
    {
        this.Send(msg);
        LastMessageTime = DateTime.Now;
    }
}

public class SocketConnection
{
    private MyWebSocket    _socket;

    /// <summary>
    /// Attached to every socket CreateConnection builds and detached again in OnCloseInternal.
    /// </summary>
    private EventHandler<WebSocketSharp.MessageEventArgs> _OnMessage;

    public Action AfterConnect;
    public Action AfterClose;

    string          _Address;
    string          _Service;
    int             _Port;
    
    /// <summary>
    /// Set when the socket opens; OnCloseInternal subtracts it to log how long the connection
    /// lasted.
    /// </summary>
    DateTime starttime;
    TimeSpan ts;

    /// <summary>
    /// Drives the delay in ReConnect; reset to 0 on open and by Close.
    /// </summary>
    int reconnectAttempt;
    /// <summary>
    /// Stops Start from beginning a second connect while one is pending; cleared on open, on the
    /// close event and by Close.
    /// </summary>
    bool connecting;

    /// <summary>
    /// Seconds between keepalive messages.
    /// </summary>
    int KEEPALIVE_MESSAGE_TIMEOUT = 60;
    /// <summary>
    /// Close sets this false so its close event does not schedule a reconnect; Start and a
    /// successful open set it back to true.
    /// </summary>
    bool needReconnect = true;

    /// <summary>
    /// Messages sent while disconnected wait here, in order, until the next open or the next direct
    /// send.
    /// </summary>
    Queue<Brirario.Json.JObject> MessageQueue;
    Brirario.Json.JObject KeepAliveMsg;

	//--------------------------------------------------------------
	public SocketConnection(string address, string service, int port, EventHandler<WebSocketSharp.MessageEventArgs> OnMessage)
    {
		_Address = address;
		_Service = service;
        _Port = port;

        _OnMessage = OnMessage;

        MessageQueue = new Queue<Brirario.Json.JObject>();

        KeepAliveMsg = new Brirario.Json.JObject();

        KeepAliveMsg["cmd"] = (int)eServerSocketCommands.CS_KeepAlive;
    }
	//--------------------------------------------------------------
	private void CreateConnection()
    {
		// A still-open previous socket is closed on a thread-pool task, so CreateConnection does
		// not wait for the close handshake.
		if (_socket != null && _socket.ReadyState == WebSocketSharp.WebSocketState.Open){
            System.Threading.Tasks.Task.Run(_socket.Close);
        }
        _socket = null;

        _socket = new MyWebSocket("ws://" + _Address + ":" + _Port + _Service);

        _socket.OnOpen += OnOpenInternal;
        _socket.OnClose += OnCloseInternal;
        _socket.OnMessage += _OnMessage;
        _socket.OnError += OnErrorInternal;

        

        _socket.WaitTime = TimeSpan.FromSeconds(2);
    }
	//--------------------------------------------------------------
    private void OnCloseInternal(object sender, WebSocketSharp.CloseEventArgs e)
    {
        // The sender can be an older socket than _socket, so handlers are detached from the sender
        // itself.
        var ws = sender as MyWebSocket;

        if (ws == null)
            return;
        ws.Connected = false;

        ws.OnOpen -= OnOpenInternal;
        ws.OnClose -= OnCloseInternal;
        ws.OnMessage -= _OnMessage;
        ws.OnError -= OnErrorInternal;
        ws = null;

        connecting = false;

        ts = DateTime.Now.Subtract(starttime);
        // 1005 is the WebSocket status for a close frame with no status code, so it is logged as
        // info; other codes are logged as errors.
        if(e.Code != 1005)
            Debug.LogError("Socket connection closed. Time: " + ts + "  Code: " + e.Code + "  Reason: " + e.Reason);
        else
            Debug.Log("Socket connection closed. Time: " + ts + " Code: " + e.Code);

        if(AfterClose != null)
        {
            AfterClose();
        }

        if (needReconnect)
        {
            StartReconnect();
        }
    }

    /// <summary>
    /// Hands the coroutine start to ThreadHandler as an action; if no ThreadHandler instance
    /// exists, nothing is scheduled.
    /// </summary>
    void StartReconnect()
    {
        if (ThreadHandler.Instance != null)
        {
            ThreadHandler.ActionToRun atr = new ThreadHandler.ActionToRun();
            atr.dAction = (s) =>
            {
                ThreadHandler.Instance.StartCoroutine(ReConnect());
            };

            ThreadHandler.Instance.HandleAction(atr);
        }
    }

    void StartKeepAlive()
    {
        if (ThreadHandler.Instance != null)
        {
            ThreadHandler.ActionToRun atr = new ThreadHandler.ActionToRun();
            atr.dAction = (s) =>
            {
                ThreadHandler.Instance.StartCoroutine(KeepAlive());
            };

            ThreadHandler.Instance.HandleAction(atr);
        }
    }

    /// <summary>
    /// Delay grows with reconnectAttempt: 0 to 3 waits 1s, 4 to 16 waits 3s, later attempts wait
    /// 60s. The counter rises only after the wait, so the first retry after a close waits 1s.
    /// </summary>
    IEnumerator ReConnect()
    {
        int waittime = 1;

        if (reconnectAttempt <= 3)
        {
            waittime = 1;
        }
        else if (reconnectAttempt <= 16)
        {
            waittime = 3;
        }
        else
        {
            waittime = 60;
        }

        yield return new WaitForSeconds(waittime);

        // If a socket opened during the wait, the attempt is dropped and the counter is not
        // increased.
        if (_socket != null && _socket.ReadyState == WebSocketSharp.WebSocketState.Open)
        {
            yield break;
        }

        reconnectAttempt++;

        Debug.Log("Try to reconnect... " + waittime);

        // Start does nothing if connecting is still true.
        Start();
    }

    IEnumerator KeepAlive()
    {
        // Captures the current socket, so the loop stops once that socket's Connected flag clears,
        // even after _socket is replaced.
        MyWebSocket ws = _socket;
        while (ws != null && ws.Connected)
        {
            yield return new WaitForSeconds(KEEPALIVE_MESSAGE_TIMEOUT);

            // Checked again because the socket may have closed during the wait.
            if (ws == null || !ws.Connected)
                yield break;

            Debug.Log("Send KeepAlive msg...");

            if (ws != null && ws.ReadyState == WebSocketSharp.WebSocketState.Open)
            {
                ws.SendMessage(KeepAliveMsg.ToJson());
            }
            
        }

        yield return null;
    }

	//--------------------------------------------------------------
    private void OnErrorInternal(object sender, WebSocketSharp.ErrorEventArgs e)
    {
        // Works on _socket rather than the sender. If closing or starting the reconnect throws,
        // AfterClose runs instead.
        Debug.LogError("Socket connection error: " + e.Message);
        _socket.Connected = false;

        try
        {
            if (_socket.ReadyState == WebSocketSharp.WebSocketState.Open)
            {
                System.Threading.Tasks.Task.Run(_socket.Close);
            }

            _socket = null;

            StartReconnect();
        }
        catch
        {
            if (AfterClose != null)
            {
                AfterClose();
            }
        }

        _socket = null;
    }
	//--------------------------------------------------------------
    private void OnOpenInternal(object sender, EventArgs e)
    {
        // The connect message with the user id goes out first, then any queued messages, then
        // AfterConnect, which may send more, and finally the keepalive loop starts.
        _socket.Connected = true;
        connecting = false;
        reconnectAttempt = 0;
        needReconnect = true;

        starttime = DateTime.Now;
        
        Debug.Log("Socket connection ready...");        
        
        Brirario.Json.JObject connectMsg = new Brirario.Json.JObject();

        connectMsg["cmd"] = (int)eServerSocketCommands.CS_Connect;
        connectMsg["u"] = User.Me.ID;

        _socket.SendMessage(connectMsg.ToJson());
        
        SendQueuedMessages();

        if (AfterConnect != null)
        {
            AfterConnect();
        }

        StartKeepAlive();
    }

    /// <summary>
    /// Connect runs on a thread-pool task, so Start returns at once; the outcome arrives through
    /// the OnOpen, OnError and OnClose handlers.
    /// </summary>
    public void Start()
    {
        if (connecting)
            return;

        connecting = true;
        needReconnect = true;

        CreateConnection();

        if (_socket != null)
        {
            System.Threading.Tasks.Task.Run(_socket.Connect);
        }
    }
	//--------------------------------------------------------------
	public void Send(Brirario.Json.JObject msg, eServerSocketCommands cmd)
    {
        // Writes cmd and u into the caller's object, which is then sent or queued as is.
        msg["cmd"] = (int)cmd;
		msg["u"] = User.Me.ID;

        if (_socket != null && _socket.Connected)
        {
            // Queued messages are flushed first so they reach the server before this one.
            SendQueuedMessages();
            
            _socket.SendMessage(msg.ToJson());
        }
        else
        {
            // Also taken when no socket exists yet; the message waits for the next open.
            MessageQueue.Enqueue(msg);
        }
    }

    /// <summary>
    /// Drains the queue in first-in, first-out order through _socket.
    /// </summary>
    public void SendQueuedMessages()
    {
        while(MessageQueue.Count > 0)
        {
            Brirario.Json.JObject msg = MessageQueue.Dequeue();
            _socket.SendMessage(msg.ToJson());
        }
    }
    
    /// <summary>
    /// needReconnect is cleared before closing so the resulting close event does not reconnect.
    /// Queued messages stay in the queue.
    /// </summary>
    public void Close()
    {
        needReconnect = false;

        connecting = false;
        reconnectAttempt = 0;

        if (_socket != null)
        {
            _socket.Connected = false;

            if (_socket.ReadyState == WebSocketSharp.WebSocketState.Open)
            {
                System.Threading.Tasks.Task.Run(_socket.Close);
            }
        }
    }
}
public class ServerSocketCommunication
{
    public Action               OnGuildwarConnectionClose;
    public Action               OnGuildwarConnectionOpen;

    /// <summary>
    /// Maps an incoming cmd to its handler; only the first registration for each cmd is kept.
    /// </summary>
    Dictionary<int, Action<string>> GWActionList;

    //-------------------------------------------------------
    //GUILDWAR VARIABLES AND FUNCTIONS
    //-------------------------------------------------------
    private bool GWListening;
    private bool GWEventListening;

    /// <summary>
    /// The bits survive disconnects so GWAfterConnect can subscribe again; e.g. 3 means both.
    /// </summary>
    private int GWNeedListen; //||1==eventListen||2=GWListen

    /// <summary>
    /// Host and port come from the ServerCommunication.SERVER URI; with no explicit port, Uri gives
    /// the scheme's default, such as 80 for http.
    /// </summary>
    string GW_SocketServerAddress = new Uri(ServerCommunication.SERVER).Host;
    int GW_SocketServerPort = new Uri(ServerCommunication.SERVER).Port;
    string GW_SocketServerService = "/GuildWar";

    // The pushes the guild-war managers register for (AddAction), by their socket command.
    public static class ActionType
    {
        public const int GuildWar_Command = (int)eServerSocketCommands.SC_GuildWarUpdate;
        public const int GuildWarEvent_Command = (int)eServerSocketCommands.SC_GuildWarEventUpdate;
    }

    public ServerSocketCommunication()
    {
        GWActionList = new Dictionary<int, Action<string>>();
    }

    public SocketConnection GW_Connection
    {
        get;
        private set;
    }

    /// <summary>
    /// Created on first access.
    /// </summary>
    public static ServerSocketCommunication Instance
    {
        get
        {
            if (_serverSocketCommunication == null) {
				_serverSocketCommunication = new ServerSocketCommunication();
			}
            return _serverSocketCommunication;
        }
    }

    /// <summary>
    /// A later call with an already registered cmd is ignored rather than replacing the handler.
    /// </summary>
    public void AddAction(int cmd, Action<string> action)
    {
        if (!GWActionList.ContainsKey(cmd))
        {
            GWActionList.Add(cmd, action);
        }
    }

    /// <summary>
    /// Reuses an existing connection, attaches the open and close callbacks, then starts
    /// connecting.
    /// </summary>
    public void ConnectToGW()
    {
        if (GW_Connection == null)
        {
            GW_Connection = new SocketConnection(GW_SocketServerAddress, GW_SocketServerService, GW_SocketServerPort, GWOnMessage);
        }
        
        GW_Connection.AfterConnect += GWAfterConnect;
        GW_Connection.AfterClose += AfterConnectionEnded;
        GW_Connection.Start();
    }

    /// <summary>
    /// Only guild ids other than -1 and 0 subscribe. The bit is set before sending, so if the
    /// message is only queued or the link drops, GWAfterConnect requests the subscription again.
    /// </summary>
    public void GuildWarEventListenOn()
    {
        if (User.Me.GuildID != -1 && User.Me.GuildID != 0 && !GWEventListening)
        {
            if (GW_Connection == null)
                ConnectToGW();

            GWNeedListen |= 1;

            Brirario.Json.JObject dic = new Brirario.Json.JObject();
            dic["g"] = User.Me.GuildID;
            GW_Connection.Send(dic, eServerSocketCommands.CS_Event_ListenOn);

            GWEventListening = true;
        }
    }

    public void GuildWarEventListenOff()
    {
        // Clearing the bit stops later reconnects from subscribing again.
        GWNeedListen &= ~1;

        Brirario.Json.JObject dic = new Brirario.Json.JObject();

        dic["g"] = User.Me.GuildID;
        GW_Connection.Send(dic, eServerSocketCommands.CS_Event_ListenOff);

        GWEventListening = false;
    }

    public void GuildWarListenOn()
    {
        // Unlike the event variant, this connects before checking the guild id.
        if (GW_Connection == null)
            ConnectToGW();

        if (User.Me.GuildID != -1 && User.Me.GuildID != 0 && !GWListening)
        {
            GWNeedListen |= 2;

            Brirario.Json.JObject dic = new Brirario.Json.JObject();

            dic["g"] = User.Me.GuildID;
            GW_Connection.Send(dic, eServerSocketCommands.CS_GW_ListenOn);

            GWListening = true;
        }
    }

    public void GuildWarListenOff()
    {
        GWNeedListen &= ~2;

        Brirario.Json.JObject dic = new Brirario.Json.JObject();

        dic["g"] = User.Me.GuildID;
        GW_Connection.Send(dic, eServerSocketCommands.CS_GW_ListenOff);

        GWListening = false;
    }

    /// <summary>
    /// Re-sends the subscriptions whose bits are still set; the listening flags were cleared by
    /// AfterConnectionEnded, so these calls pass their guards.
    /// </summary>
    private void GWAfterConnect()
    {
        if (!GWEventListening)
            if ((GWNeedListen & 1) != 0)
            {
                GuildWarEventListenOn();
            }
        if (!GWListening)
            if ((GWNeedListen & 2) != 0)
            {
                GuildWarListenOn();
            }
        
        if (OnGuildwarConnectionOpen != null)
        {
            ThreadHandler.ActionToRun atr = new ThreadHandler.ActionToRun();
            atr.dAction = (s) =>
            {
                OnGuildwarConnectionOpen();
            };

            ThreadHandler.Instance.HandleAction(atr);
        }
    }

    /// <summary>
    /// Clears the listening flags but keeps GWNeedListen, so the next open subscribes again.
    /// </summary>
    private void AfterConnectionEnded()
    {
        GWListening = false;
        GWEventListening = false;
        
        if (OnGuildwarConnectionClose != null)
        {
            ThreadHandler.ActionToRun atr = new ThreadHandler.ActionToRun();
            atr.dAction = (s) =>
            {
                OnGuildwarConnectionClose();
            };

            ThreadHandler.Instance.HandleAction(atr);
        }
    }

    /// <summary>
    /// Commands other than the two guild-war updates log the prefix only.
    /// </summary>
    void LogCommand(int cmd)
    {
        string cmdStr = "New socket command: ";
        switch(cmd)
        {
            case (int)eServerSocketCommands.SC_GuildWarEventUpdate:
                cmdStr += "SC_GuildWarEventUpdate";
                break;
            case (int)eServerSocketCommands.SC_GuildWarUpdate:
                cmdStr += "SC_GuildWarUpdate";
                break;
        }
        Debug.Log(cmdStr);
    }
	//-------------------------------------------------------
    void GWOnMessage(object sender, WebSocketSharp.MessageEventArgs e)
    {
        // Expects a JSON object such as {"cmd":..., "p":{...}}. An error field is only logged, a
        // missing cmd ends processing, and a cmd with no registered handler is dropped. Otherwise
        // the "p" value is turned back into a JSON string and passed to the handler through
        // ThreadHandler.
        string str = e.Data.ToString();

        Brirario.Json.JObject jsonO = Brirario.Json.JsonParser.ParseObject(str);
        string error = jsonO["error"].AsString();
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogError(error);
        }
        int? cmd = jsonO["cmd"].AsInt();
        if (!cmd.HasValue)
            return;

        try
        {
            Action<string> action;

            GWActionList.TryGetValue(cmd.Value, out action);

            if (action == null)
                return;

            ThreadHandler.ActionToRun atr = new ThreadHandler.ActionToRun();
            atr.dAction = action;
            atr.parameters = jsonO["p"].ToJson();

            ThreadHandler.Instance.HandleAction(atr);
        }
        catch (Exception ex)
        {
            // Failures while looking up or scheduling the handler are logged, not rethrown.
            Debug.Log(ex.Message);
        }
    }
	//--------------------------------------------------------------------------
    public void CloseAllConnections()
    {
        // GWNeedListen is left as is, so OpenAllConnections leads GWAfterConnect to restore the
        // same subscriptions.
        GWListening = false;
        GWEventListening = false;

        if (GW_Connection != null)
        {
            GW_Connection.Close();
        }
    }

    public void OpenAllConnections()
    {
        // Does nothing until ConnectToGW has created the connection.
        if (GW_Connection != null)
        {
            GW_Connection.Start();
        }
    }

    static ServerSocketCommunication _serverSocketCommunication = null;
}
