using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;

namespace Brirario.Tests
{
    /// <summary>
    /// What the game's job tests share: the game-server stand-in started once in this process on a free loopback
    /// port (the client finds it through BRIRARIO_SERVER, set before any game code reads it), a fresh engine with
    /// its own data folder, and stepping frames.
    /// </summary>
    public static class TestWorld
    {
        static readonly int Port = FreePort();
        static GameServer.Server _server;
        static string _serverData = NewFolder();

        /// <summary>What the engine logged as exceptions (a script's message or coroutine that threw) since NewEngine.</summary>
        public static readonly List<string> Exceptions = new List<string>();

        /// <summary>The server commands whose replies the client has taken since NewEngine, as it logs each one
        /// ("WWW request finished: … cmd = GAME_Login").</summary>
        public static readonly List<string> Replies = new List<string>();

        [ModuleInitializer]
        internal static void PointTheClientAtTheStandIn()
        {
            Environment.SetEnvironmentVariable("BRIRARIO_SERVER", "http://127.0.0.1:" + Port);
            Application.logMessageReceived += (text, stack, type) =>
            {
                if (type == LogType.Exception)
                    Exceptions.Add(text);
                else if (text.StartsWith("WWW request finished"))
                    Replies.Add(text.Substring(text.IndexOf("cmd = ") + 6));
            };
        }

        /// <summary>Starts the game-server stand-in once for the whole test run, keeping its players in a data folder of its own.</summary>
        public static void StartServer()
        {
            if (_server == null)
                _server = GameServer.Server.Listen(Port.ToString(), _serverData);
        }

        /// <summary>A stand-in of the test's own, with no players yet (in a data folder of its own), for a test that reads
        /// what all players share, such as the arena's recorded runs that a race draws its opponent from.</summary>
        public static void NewServer()
        {
            if (_server != null)
                _server.Stop();
            _serverData = NewFolder();
            _server = GameServer.Server.Listen(Port.ToString(), _serverData);
        }

        /// <summary>Puts a message in a player's inbox as the README does: the stand-in stopped, the message added to the
        /// players.json it saved, the stand-in started again on that file (in a folder of its own, so nothing the stopped one
        /// still answers is written over it).</summary>
        public static void PlaceMessage(GameServer.InboxMessage message)
        {
            StartServer();
            _server.Stop();
            GameServer.State state = JsonSerializer.Deserialize<GameServer.State>(File.ReadAllText(Path.Combine(_serverData, "players.json")));
            message.ID = state.NextMessageID++;
            state.Messages.Add(message);
            _serverData = NewFolder();
            File.WriteAllText(Path.Combine(_serverData, "players.json"), JsonSerializer.Serialize(state));
            _server = GameServer.Server.Listen(Port.ToString(), _serverData);
        }

        /// <summary>Drops every engine object and scene, with an empty data folder (PlayerPrefs, persistentDataPath), and
        /// what a new process starts without: the game's flags that an earlier test left set, or whose clearing
        /// coroutine went with the engine (a menu tip's guard, a tutorial's step, the main menu reached, a sign-in's
        /// wait for the player's choice, the guild timers read, a race's opponent, the screen a war's end goes back to), and what
        /// CGame.RestartAll clears when the game starts again (the login, the run, the guild-war managers with the war they read
        /// and the dropped screens listening to them), the inbox with the dropped screens listening to it, and the guild-war
        /// channel.</summary>
        public static void NewEngine()
        {
            CloseGuildWarChannel();
            EngineHost.Reset();
            Exceptions.Clear();
            Replies.Clear();
            typeof(GUI_NewMenuTutorial).GetField("isTutorialShown", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
            MenuTutorial.ActualTutorialIdx = 0;
            MenuTutorial.freezescrollers = false;
            GUI_MainMenu.isMainMenuReached = false;
            GUI_TopBar.lastSelected = GUI_TopBar.eIndex.none;
            User.WaitForUserSelection = false;
            User.IsloggedIn = false;
            User.IsLogInFinished = false;
            ServerCommunication.Instance.IsLoggedIn = false;
            ServerCommunication.Instance.IsGameplayEnabled = false;
            QuestSystem.isQuestLoaded = false;
            GuildWarManager.Reset();
            GuildWarEventManager.Reset();
            typeof(MessageSystem).GetField("_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Brirario.Game.ResourceManaging.AssetBundleManager.initied = false;
            GuildManager.IsUsersGuildInited = false;
            GuildManager.guildTimers = null;
            GameLogic.Instance = null;
            PvPManager.selectedOpponent = null;
            EngineHost.DataFolder = NewFolder();
        }

        /// <summary>The last process's guild-war channel goes with it: a connection under way is let open, then closed, before
        /// the engine goes (what the channel receives is handed to the engine's main loop), and the next one starts anew.</summary>
        static void CloseGuildWarChannel()
        {
            System.Reflection.FieldInfo last = typeof(ServerSocketCommunication).GetField("_serverSocketCommunication", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            SocketConnection channel = last.GetValue(null) != null ? ServerSocketCommunication.Instance.GW_Connection : null;
            MyWebSocket socket = channel != null ? (MyWebSocket)typeof(SocketConnection).GetField("_socket", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(channel) : null;
            // Opened once it has sent its first message (its open handler would otherwise set it to reconnect after the close).
            if (socket != null)
                System.Threading.SpinWait.SpinUntil(() => socket.ReadyState != WebSocketSharp.WebSocketState.Connecting
                    && (socket.ReadyState != WebSocketSharp.WebSocketState.Open || socket.LastMessageTime != default(DateTime)), 2000);
            if (channel != null)
                channel.Close();
            if (socket != null)
                System.Threading.SpinWait.SpinUntil(() => socket.ReadyState == WebSocketSharp.WebSocketState.Closed, 2000);
            last.SetValue(null, null);
        }

        static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "brirario-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                EngineHost.Step(1f / 30f);
        }

        /// <summary>A touch on the object (a screen's button) at the next frame.</summary>
        public static void Tap(Component button)
        {
            string path = button.name;
            for (Transform t = button.transform.parent; t != null; t = t.parent)
                path = t.name + "/" + path;
            EngineHost.Tap(path);
        }

        /// <summary>Steps frames until the condition holds; false when it still doesn't after maxFrames. HTTP
        /// replies arrive on other threads, so a frame also waits a little.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                    return true;
                EngineHost.Step(1f / 30f);
                System.Threading.Thread.Sleep(2);
            }
            return condition();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
