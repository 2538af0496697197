// Stand-in for the game's server, not a rebuild of it: it holds players and their items and answers the client's form posts (gzip JSON) and the guild-war WebSocket on 127.0.0.1, with none of the server's own rules beyond what the client's replies need.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    /// <summary>One item stack of a player or a guild: the client's (itemID, ep1..ep5) and its amount.</summary>
    public class Row
    {
        public int ItemID { get; set; }
        public int[] Ep { get; set; } = new int[5];
        public int Amount { get; set; }

        public JsonObject ToJson(bool success = true)
        {
            return new JsonObject { ["itemID"] = ItemID, ["ep1"] = Ep[0], ["ep2"] = Ep[1], ["ep3"] = Ep[2], ["ep4"] = Ep[3], ["ep5"] = Ep[4], ["newAmount"] = Amount, ["success"] = success ? 1 : 0 };
        }
    }

    public class Player
    {
        public int ID { get; set; }
        public string Token { get; set; }
        public Dictionary<string, string> Record { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, Row> Items { get; set; } = new Dictionary<string, Row>();
        public Dictionary<string, JsonObject> Modifiers { get; set; } = new Dictionary<string, JsonObject>();
    }

    public class Transaction
    {
        public int UserID { get; set; }
        public int IapID { get; set; }
        public int BundleID { get; set; }
        public bool Finished { get; set; }
    }

    /// <summary>A guild's profile and people; its store is State.Guilds under the same ID.</summary>
    public class GuildRec
    {
        public int ID { get; set; }
        public string Name { get; set; } = "";
        public string Abbrev { get; set; } = "";
        public string Description { get; set; } = "";
        public string Motd { get; set; } = "";
        public int Region { get; set; }
        public long Logo { get; set; }
        public int MinPrestige { get; set; }
        /// <summary>Member ID to rank: 0 leader, 1 officer, 2 member.</summary>
        public Dictionary<int, int> Members { get; set; } = new Dictionary<int, int>();
        public List<int> Requests { get; set; } = new List<int>();
        public List<TokenRequest> Tokens { get; set; } = new List<TokenRequest>();
    }

    /// <summary>A member's request for tokens: granted by one member, then redeemed by the requester.</summary>
    public class TokenRequest
    {
        public int ID { get; set; }
        public int ItemID { get; set; }
        public int Amount { get; set; }
        public int RequesterID { get; set; }
        public int GranterID { get; set; }
        public bool Redeemed { get; set; }
    }

    public class ChatLine
    {
        public long ID { get; set; }
        public int Channel { get; set; }
        public int GuildID { get; set; }
        public int WarID { get; set; }
        public int Type { get; set; }
        public string Message { get; set; } = "";
        public int UserID { get; set; }
        public string Name { get; set; } = "";
        public int Avatar { get; set; }
        public string Date { get; set; } = "";
    }

    /// <summary>A player's last PvP run of one tournament and mission type, raced by others as an opponent.</summary>
    public class PvpRun
    {
        public int UserID { get; set; }
        public int Tournament { get; set; }
        public int MissionType { get; set; }
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>();
    }

    /// <summary>A war between two guilds: their buildings, points and log, and which building each member stands in.</summary>
    public class War
    {
        public int ID { get; set; }
        public int GuildID1 { get; set; }
        public int GuildID2 { get; set; }
        public string Start { get; set; } = "";
        public string End { get; set; } = "";
        public List<Building> Buildings { get; set; } = new List<Building>();
        /// <summary>Guild or player ID to war points.</summary>
        public Dictionary<int, long> GuildPoints { get; set; } = new Dictionary<int, long>();
        public Dictionary<int, long> PlayerPoints { get; set; } = new Dictionary<int, long>();
        public Dictionary<int, int> PlayerBuilding { get; set; } = new Dictionary<int, int>();
        /// <summary>Player ID to the battles fought, each spending one of the war's battle energy.</summary>
        public Dictionary<int, int> PlayerBattles { get; set; } = new Dictionary<int, int>();
        public List<WarLogRow> Log { get; set; } = new List<WarLogRow>();
        /// <summary>Set once the war is over and its members have their messages; the winning guild (0 for a draw).</summary>
        public bool Ended { get; set; }
        public int Winner { get; set; }
    }

    /// <summary>An unread inbox message (the client's ServerMessage): its type, p1, and rewards as "itemID,amount,p1,p2;...".</summary>
    public class InboxMessage
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int Type { get; set; }
        public string Title { get; set; } = "";
        public string Text { get; set; } = "";
        public string Arrive { get; set; } = "";
        public int P1 { get; set; }
        public string Rewards { get; set; } = "";
    }

    public class Building
    {
        public int GuildID { get; set; }
        public int ID { get; set; }
        public int HitPoints { get; set; }
        public int MaxHitPoints { get; set; }
    }

    /// <summary>One war log event: its type (the client's eLogType) and its five numbers and text, as the log reads them.</summary>
    public class WarLogRow
    {
        public long ID { get; set; }
        public string Date { get; set; } = "";
        public int Type { get; set; }
        public int GuildID { get; set; }
        public int[] Ip { get; set; } = new int[5];
        public string Sp2 { get; set; } = "";
    }

    /// <summary>A client on the guild-war channel and the guilds it listens on: their event news and their war.</summary>
    public class Listener
    {
        public WebSocket Socket { get; set; }
        public HashSet<int> Events { get; } = new HashSet<int>();
        public HashSet<int> War { get; } = new HashSet<int>();
        public SemaphoreSlim Sending { get; } = new SemaphoreSlim(1);
    }

    /// <summary>A frame for the listeners on a guild: cmd 6 (event news) or 4 (war).</summary>
    public class SocketFrame
    {
        public int GuildID { get; set; }
        public int Cmd { get; set; }
        public string Frame { get; set; } = "";
    }

    public class State
    {
        public int NextID { get; set; } = 1;
        public Dictionary<int, Player> Players { get; set; } = new Dictionary<int, Player>();
        public Dictionary<int, Dictionary<string, Row>> Guilds { get; set; } = new Dictionary<int, Dictionary<string, Row>>();
        public Dictionary<string, Transaction> Transactions { get; set; } = new Dictionary<string, Transaction>();
        public int NextGuildID { get; set; } = 1;
        public Dictionary<int, GuildRec> GuildRecs { get; set; } = new Dictionary<int, GuildRec>();
        public int NextTokenID { get; set; } = 1;
        public long NextChatID { get; set; } = 1;
        public List<ChatLine> Chat { get; set; } = new List<ChatLine>();
        /// <summary>Player ID to (guild-timer type to expiry, "yyyy-MM-dd HH:mm:ss").</summary>
        public Dictionary<int, Dictionary<int, string>> Timers { get; set; } = new Dictionary<int, Dictionary<int, string>>();
        public List<PvpRun> PvpRuns { get; set; } = new List<PvpRun>();
        /// <summary>"tournament:player" to the player's tournament score.</summary>
        public Dictionary<string, float> PvpScores { get; set; } = new Dictionary<string, float>();
        /// <summary>Guilds waiting for an opponent, and the wars.</summary>
        public List<int> Matchmaking { get; set; } = new List<int>();
        public int NextWarID { get; set; } = 1;
        public long NextWarLogID { get; set; } = 1;
        public List<War> Wars { get; set; } = new List<War>();
        public int NextMessageID { get; set; } = 1;
        public List<InboxMessage> Messages { get; set; } = new List<InboxMessage>();
        /// <summary>Endurance level to (player to the player's best score); everyone plays in one bronze group.</summary>
        public Dictionary<int, Dictionary<int, int>> LeagueScores { get; set; } = new Dictionary<int, Dictionary<int, int>>();
    }

    public class Server
    {
        // The client's numbers (003 DradeLix.Enums.eServerCommands and the 004 command enums).
        const int ItemVehicle = 2, ItemWeapon = 3, ItemCoin = 0, ItemVehiclePart = 401;
        // eErrorCodes: userNotFound (top-level errorCode); gameDataCannotUpdate and InsufficientResources (a command's data.error).
        const int ErrUserNotFound = 12, ErrCannotUpdate = 19, ErrInsufficientResources = 109;
        // eErrorCodes of the guild commands.
        const int ErrNotInGuild = 100, ErrGuildName = 101, ErrGuildAbbrevLength = 102, ErrUnknownGuild = 103, ErrGuildFull = 104,
            ErrAlreadyInGuild = 105, ErrGuildNameTaken = 107, ErrGuildCashLimitReached = 110, ErrPermissionDenied = 202;
        // Item ids: vip and prestige points; the guild's limits.
        const int ItemVipPoint = 15, ItemPrestigePoint = 16, GuildMemberLimit = 30, GuildCashLimit = 1000000;
        // eChatChannel guild, eChatMessageType of the lines the stand-in writes, eGuildTimer token (hours until the next request).
        const int ChannelGuild = 1, ChannelWarCommon = 3, ChatTokenRequest = 2, ChatTokenSent = 3, ChatMemberJoin = 4, ChatMemberKick = 5, ChatMemberLeave = 6,
            ChatMemberPromote = 7, ChatMemberDemote = 8, ChatDonate = 11, TimerToken = 1, TokenRequestHours = 8, ChatHistory = 100;

        readonly object _lock = new object();
        readonly string _saveFile;
        readonly string _balance;
        readonly Dictionary<string, int> _sellPrices = new Dictionary<string, int>();
        /// <summary>The balance's mystery boxes and their items, as MysteryBoxDatas reads them ('#' fields).</summary>
        readonly List<string[]> _boxes = new List<string[]>(), _boxItems = new List<string[]>();
        State _state = new State();

        public Server(string dataFolder)
        {
            string balanceFile = Path.Combine(AppContext.BaseDirectory, "Data", "balance.txt");
            _balance = File.Exists(balanceFile) ? File.ReadAllText(balanceFile) : null;
            ReadSellPrices();

            if (dataFolder != null)
            {
                Directory.CreateDirectory(dataFolder);
                _saveFile = Path.Combine(dataFolder, "players.json");
                if (File.Exists(_saveFile))
                    _state = JsonSerializer.Deserialize<State>(File.ReadAllText(_saveFile));
            }
        }

        /// <summary>Item sell prices (in coins) from the balance's item section, as ItemDatas.LoadBalance reads it, and the mystery boxes.</summary>
        void ReadSellPrices()
        {
            string[] sections = _balance == null ? new string[0] : _balance.Split(new[] { "|||" }, StringSplitOptions.None);
            if (sections.Length < 22)
                return;
            foreach (string record in sections[21].Split(';'))
            {
                string[] f = record.Split('#');
                if (f.Length >= 18)
                    _sellPrices[Int(f[1]) + ":" + Int(f[2])] = Int(f[16]);
            }
            string[] boxes = sections[1].Trim().Split('|');
            for (int i = 0; i < boxes.Length && i < 2; i++)
                foreach (string record in boxes[i].Split(';', StringSplitOptions.RemoveEmptyEntries))
                    (i == 0 ? _boxes : _boxItems).Add(record.Trim().Split('#'));
        }

        public static int Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("BRIRARIO_PORT") ?? "5080";
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = args[i + 1];
                if (args[i] == "--data") data = args[i + 1];
            }

            Server server = Listen(port, data);
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/" + (server._balance == null ? " (no Data/balance.txt)" : ""));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        HttpListener _listener;

        /// <summary>Starts answering on 127.0.0.1:port (also for a test that starts the stand-in); Stop ends it.</summary>
        public static Server Listen(string port, string dataFolder)
        {
            Server server = new Server(dataFolder) { _listener = new HttpListener() };
            server._listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server._listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (server._listener.IsListening)
                    {
                        HttpListenerContext ctx = server._listener.GetContext();
                        Task.Run(() => server.Handle(ctx));
                    }
                }
                catch (Exception) { } // stopped
            }) { IsBackground = true }.Start();
            return server;
        }

        public void Stop()
        {
            _listener.Close();
        }

        async Task Handle(HttpListenerContext ctx)
        {
            try
            {
                if (ctx.Request.IsWebSocketRequest)
                {
                    await GuildWarSocket(new Listener { Socket = (await ctx.AcceptWebSocketAsync(null)).WebSocket });
                    return;
                }

                if (ctx.Request.Url.AbsolutePath.StartsWith("/bundles/"))
                {
                    // A pack's file: its name only; the engine stand-in makes its assets.
                    byte[] pack = Encoding.UTF8.GetBytes(Path.GetFileName(ctx.Request.Url.AbsolutePath));
                    ctx.Response.OutputStream.Write(pack, 0, pack.Length);
                    ctx.Response.Close();
                    return;
                }

                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                NameValueCollection form = HttpUtility.ParseQueryString(body);
                form.Add(ctx.Request.QueryString);
                byte[] reply;
                List<SocketFrame> pushes;
                lock (_lock)
                {
                    reply = Answer(form);
                    if (_saveFile != null)
                        File.WriteAllText(_saveFile, JsonSerializer.Serialize(_state));
                    pushes = new List<SocketFrame>(_pushes);
                    _pushes.Clear();
                }
                // Pushed before the reply, so what a request changed has gone to the listeners when its reply arrives.
                await Send(pushes);
                ctx.Response.StatusCode = reply == null ? 404 : 200;
                if (reply != null)
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                ctx.Response.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine("Request failed: " + e.Message);
                try { ctx.Response.StatusCode = 500; ctx.Response.Close(); } catch { }
            }
        }

        static byte[] Gzip(string text)
        {
            MemoryStream ms = new MemoryStream();
            using (GZipStream gz = new GZipStream(ms, CompressionLevel.Optimal))
            {
                byte[] b = Encoding.UTF8.GetBytes(text);
                gz.Write(b, 0, b.Length);
            }
            return ms.ToArray();
        }

        static int Int(string s)
        {
            int v;
            return int.TryParse(s, out v) ? v : 0;
        }

        byte[] Answer(NameValueCollection form)
        {
            int cmd = Int(form["cmd"]);
            int userID = form["userID"] == null ? -1 : Int(form["userID"]);

            if (cmd == 1039) // GAME_GetBalance: the balance text itself, gzip.
                return _balance == null ? null : Gzip(_balance);

            Player me = null;
            _state.Players.TryGetValue(userID, out me);
            EndWars();
            int errorCode = 0;
            JsonNode data = new JsonObject();

            if (cmd == 1004) // GAME_Login: a new player for an unknown id.
            {
                if (me == null)
                {
                    me = new Player { ID = userID > 0 ? userID : _state.NextID };
                    _state.NextID = Math.Max(_state.NextID, me.ID + 1);
                    _state.Players.Add(me.ID, me);
                }
                me.Token = Guid.NewGuid().ToString("N");
                if (form["aID"] != null && !me.Record.ContainsKey("av"))
                    me.Record["av"] = form["aID"];
                data = GuildFields(UserRecord(me), me.ID);
                data["tkn"] = me.Token;
                userID = me.ID;
            }
            else if (me == null && cmd != 100 && cmd != 9999)
                errorCode = ErrUserNotFound;
            else
                data = Command(cmd, me, form);

            JsonObject response = new JsonObject { ["userID"] = userID, ["data"] = data, ["stime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["errorCode"] = errorCode, ["sVersion"] = 38 };
            string json = response.ToJsonString();
            byte[] bytes = Gzip(json);
            // The client takes a reply of exactly 28 bytes for an error.
            return bytes.Length == 28 ? Gzip(json + " ") : bytes;
        }

        JsonNode Command(int cmd, Player me, NameValueCollection form)
        {
            switch (cmd)
            {
                case 100: // GAME_GetServerEndPoints: every command on this one address.
                    return new JsonObject { ["GameServer"] = new JsonArray(), ["GWServer"] = new JsonArray(), ["GuildServer"] = new JsonArray() };
                case 1046: // GAME_GetAvailableAssetBundles: the packs the client loads by name (music, world), served at /bundles/.
                    return new JsonObject { ["asset_bundles"] = new JsonArray(new JsonObject { ["name"] = "music", ["version"] = 1 }, new JsonObject { ["name"] = "world", ["version"] = 1 }) };
                case 1034: // GAME_GetUserInfo
                    Player other;
                    return _state.Players.TryGetValue(Int(form["uid"]), out other) ? GuildFields(UserRecord(other), other.ID) : null;
                case 1005: // GAME_UpdateUser: the client's progress, stored as sent.
                    foreach (string kv in (form["userData"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
                    {
                        int i = kv.IndexOf(',');
                        if (i > 0) me.Record[kv.Substring(0, i)] = kv.Substring(i + 1);
                    }
                    // Values are JSON: a ';' splits entries only where a "key#" follows.
                    foreach (string kv in Regex.Split(form["otherData"] ?? "", ";(?=[A-Za-z0-9_]+#)"))
                    {
                        int i = kv.IndexOf('#');
                        if (i > 0) me.Record[kv.Substring(0, i)] = kv.Substring(i + 1);
                    }
                    return me.Record.ContainsKey("n") ? new JsonObject { ["name"] = me.Record["n"] } : new JsonObject();
                case 1036: // GAME_LoginToFacebook
                    return new JsonObject { ["tkn"] = me.Token };
                case 1047: // ConsumeItems
                    return Consume(me.Items, form["items"], out _);
                case 1040: // GAME_AddReward
                case 1028: // StarterReward (GAME_SendMyOldFullInventory)
                    return AddReward(me, form);
                case 1031: // GAME_UpdateVehicle
                case 1032: // GAME_UpdateWeapons
                    return UpdateLevels(me, form["items"], cmd == 1031 ? ItemVehicle : ItemWeapon);
                case 1033: // GAME_UpdateParts: the equipped parts of each vehicle named.
                    return EquipParts(me, form["items"]);
                case 1041: // GAME_GetModifiers
                case 1042: // GAME_GetAllModifiers
                    return new JsonObject { ["modifiers"] = Modifiers(me) };
                case 1043: // GAME_AddModifierToSlot
                    return AddModifier(me, form);
                case 1044: // Game_DonateToGuild
                    return Donate(me, form);
                case 1045: // Game_SellItem
                    return Sell(me, form);
                case 3047: // GUILD_CONSUME_ITEM (SendOperations): rows of the guild's store
                    return GuildRows(Consume(Guild(form["guildID"]), form["items"], out _));
                case 3042: // GUILD_AddItem
                    return new JsonObject { ["git"] = GuildRows(Add(Guild(form["guildID"]), form["it"])) };
                case 3044: // GUILD_BuyGuildItem: the guild pays the price, then gets the items (the rows of both).
                    bool paid;
                    JsonArray price = Consume(Guild(form["guildID"]), form["price"], out paid);
                    if (paid)
                        foreach (JsonNode row in Add(Guild(form["guildID"]), form["items"]))
                            price.Add(row.DeepClone());
                    return new JsonObject { ["git"] = GuildRows(price) };
                case 4001: // IAP_StartPurchase
                    string trid = Guid.NewGuid().ToString("N");
                    _state.Transactions[trid] = new Transaction { UserID = me.ID, IapID = Int(form["iapID"]), BundleID = Int(form["bundleID"]) };
                    return new JsonObject { ["transactionID"] = trid, ["iapID"] = Int(form["iapID"]) };
                case 1012: // GAME_ValidateReceiptAndroid: valid only for an open transaction of this player
                           // with a receipt, i.e. when the client's billing said paid.
                    Transaction t;
                    bool valid = _state.Transactions.TryGetValue(form["transactionID"] ?? "", out t) && t.UserID == me.ID && !t.Finished
                        && !string.IsNullOrEmpty(form["receipt"]);
                    return valid ? new JsonObject { ["valid"] = "1", ["iap"] = t.IapID, ["bundleID"] = t.BundleID } : new JsonObject { ["valid"] = "0" };
                case 4002: // IAP_FinishedPurchase
                    if (_state.Transactions.TryGetValue(form["transactionID"] ?? "", out t) && t.UserID == me.ID)
                        t.Finished = true;
                    return new JsonObject();
                case 4003: // IAP_GetPendingPurchases
                    return new JsonObject { ["purchases"] = new JsonArray() };
                case 2501: // MESSAGESYSTEM_GetMessages: the player's unread messages.
                    return Inbox(me);
                case 2502: // MESSAGESYSTEM_ReadMessage
                    return ReadMessage(me, Int(form["msgID"]));
                case 3001: // GUILD_UsersGuildID
                    return new JsonObject { ["gid"] = GuildOf(me.ID) != null ? GuildOf(me.ID).ID : 0 };
                case 3002: // GUILD_Create
                    return CreateGuild(me, form);
                case 3003: // GUILD_RequestMembership
                case 3004: // GUILD_CancelRequest
                    return RequestMembership(me, form, cmd == 3003);
                case 3007: // GUILD_RespondToRequest
                    return RespondToRequest(me, form);
                case 3008: // GUILD_LeaveGuild (the player, or a member the player removes)
                    return LeaveGuild(me, form);
                case 3009: // GUILD_PromoteMember
                    return PromoteMember(me, form);
                case 3010: // GUILD_SearchGuilds
                case 3045: // GUILD_OfferGuilds
                    return SearchGuilds(me, form, cmd == 3045);
                case 3017: // GUILD_SendResource
                case 3018: // GUILD_RequestResource
                case 3024: // GUILD_RedeemResource
                    return TokenCommand(me, form, cmd);
                case 3020: // GUILD_GetGuildData
                    return GuildData(me, form);
                case 3025: // GUILD_ChatSendMessage
                case 3026: // GUILD_ChatGetMessages
                    return ChatCommand(me, form, cmd == 3025);
                case 3027: // GUILD_GetUserTimers
                    return UserTimers(me);
                case 3030: // GUILD_UpdateMOTD
                case 3031: // GUILD_UpdateDescription
                case 3032: // GUILD_UpdateAbbrev
                case 3033: // GUILD_UpdateMinPrestige
                case 3036: // GUILD_UpdateName
                case 3037: // GUILD_UpdateRegion
                case 3038: // GUILD_UpdateBanner
                    return EditGuild(me, form, cmd);
                case 1014: // GAME_PVP_LoadOpponents
                    return PvpOpponents(me, form);
                case 1016: // GAME_PVP_SendScore
                    return PvpSendScore(me, form);
                case 1021: // GAME_PVP_GetTopPlayers
                    return PvpTopPlayers(form);
                case 1022: // GAME_PVP_GetPositions
                    return PvpPositions(me);
                case 1002: // GAME_SendLeagueScore
                case 1003: // GAME_GetLeagueScores
                    return LeagueScores(me, form, cmd == 1002);
                case 5006: // GUILDWAR_EVENT_GetAllEventInfo: the one event, running.
                    return new JsonObject { ["actual"] = WarEvent(), ["last"] = null, ["next"] = null };
                case 5003: // GUILDWAR_EVENT_GetActualEventInfo
                    return new JsonObject { ["actual"] = WarEvent() };
                case 5001: // GUILDWAR_EVENT_GetGuildWarEventGuildInfo
                case 5002: // GUILDWAR_EVENT_GetGuildWarStatus: the guild's status, read from the same info.
                    return new JsonObject { ["actual"] = EventGuildInfo(Int(form["guildID"])) };
                case 5010: // GetLeaderboard
                    return new JsonObject { ["lead"] = Leaderboard(Int(form["gid"]), Int(form["pre"]), Int(form["post"])) };
                case 5012: // DeclareWar (GuildWarEvent_Commands)
                case 5013: // CancelDeclareWar
                    return DeclareWar(me, Int(form["guildID"]), cmd == 5012);
                case 6001: // GetGuildWarInfo (eGuildWarCommands)
                    return WarInfo(me, Int(form["gid"]));
                case 6002: // GetBuildingInfo
                    return BuildingInfo(me, form);
                case 6003: // BattleSim
                    return Battle(me, form);
                case 6010: // GetPlayerInfo: a player standing in a building of the player's war
                    return PlayerInfo(me, Int(form["userID2"]), Int(form["guildID"]), Int(form["bid"]));
                case 6006: // GetWarLog
                    return WarLog(Int(form["gid"]), form["maxid"]);
                case 6012: // GetWarResult
                    return WarResult(Int(form["wid"]));
                case 5009: // GetResults: the event's ranking around the guild and its own standing.
                    return new JsonObject { ["lead"] = Leaderboard(Int(form["gid"]), 10, 10), ["actual"] = EventGuildInfo(Int(form["gid"])) };
                default: // ping (1013), attention, what's new, news, error log and the rest: nothing to say.
                    return new JsonObject();
            }
        }

        static JsonObject UserRecord(Player p)
        {
            JsonObject ht = new JsonObject();
            foreach (KeyValuePair<string, string> kv in p.Record)
                ht[kv.Key] = kv.Value;
            ht["id"] = p.ID;
            JsonArray inv = new JsonArray();
            foreach (Row r in p.Items.Values)
                if (r.Amount > 0)
                    inv.Add(r.ToJson());
            ht["inv"] = inv;
            ht["mf"] = new JsonObject { ["modifiers"] = Modifiers(p) };
            return ht;
        }

        static JsonArray Modifiers(Player p)
        {
            JsonArray a = new JsonArray();
            foreach (JsonObject m in p.Modifiers.Values)
                a.Add(m.DeepClone());
            return a;
        }

        /// <summary>Vehicles and weapons are one stack each, whatever their levels; parts one per vehicle and part.</summary>
        static string Key(int itemID, int[] ep)
        {
            if (itemID == ItemVehicle || itemID == ItemWeapon)
                return itemID + ":" + ep[0];
            return itemID + ":" + ep[0] + ":" + ep[1] + (itemID == ItemVehiclePart ? "" : ":" + ep[2]);
        }

        static Row Get(Dictionary<string, Row> items, int itemID, int[] ep)
        {
            Row r;
            if (!items.TryGetValue(Key(itemID, ep), out r))
            {
                r = new Row { ItemID = itemID, Ep = (int[])ep.Clone() };
                items[Key(itemID, ep)] = r;
            }
            return r;
        }

        /// <summary>"itemID,amount,sp1,sp2,..." to (itemID, amount, ep[5]).</summary>
        static int[] Fields(string entry, out int itemID, out int amount, int epFrom = 2)
        {
            string[] f = entry.Split(',');
            itemID = Int(f[0]);
            amount = f.Length > 1 ? Int(f[1]) : 0;
            int[] ep = new int[5];
            for (int i = epFrom; i < f.Length && i - epFrom < 5; i++)
                ep[i - epFrom] = Int(f[i]);
            return ep;
        }

        /// <summary>Takes every entry or none: when one is short each row comes back with success 0.</summary>
        static JsonArray Consume(Dictionary<string, Row> items, string list, out bool paid)
        {
            Dictionary<Row, int> need = new Dictionary<Row, int>();
            foreach (string entry in (list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int itemID, amount;
                int[] ep = Fields(entry, out itemID, out amount);
                Row r = Get(items, itemID, ep);
                need[r] = (need.ContainsKey(r) ? need[r] : 0) + Math.Abs(amount);
            }
            paid = true;
            foreach (KeyValuePair<Row, int> n in need)
                paid &= n.Key.Amount >= n.Value;
            JsonArray rows = new JsonArray();
            foreach (KeyValuePair<Row, int> n in need)
            {
                if (paid)
                    n.Key.Amount -= n.Value;
                rows.Add(n.Key.ToJson(paid));
            }
            return rows;
        }

        JsonNode AddReward(Player me, NameValueCollection form)
        {
            JsonObject reply = new JsonObject();
            foreach (string list in new[] { "it", "items", "vh", "wp", "pr", "parts" })
            {
                if (form[list] == null)
                    continue;
                JsonArray rows = new JsonArray();
                foreach (string entry in form[list].Split(';', StringSplitOptions.RemoveEmptyEntries))
                {
                    int itemID, amount;
                    int[] ep;
                    if (list == "pr" || list == "parts") // "vehicleID,partID,equipped"
                    {
                        string[] f = entry.Split(',');
                        itemID = ItemVehiclePart;
                        amount = 1;
                        ep = new[] { Int(f[0]), f.Length > 1 ? Int(f[1]) : 0, f.Length > 2 ? Int(f[2]) : 0, 0, 0 };
                    }
                    else
                        ep = Fields(entry, out itemID, out amount);
                    Row r = Get(me.Items, itemID, ep);
                    if (itemID == ItemVehicle || itemID == ItemWeapon || itemID == ItemVehiclePart)
                        r.Ep = ep;
                    r.Amount = itemID == ItemVehiclePart ? 1 : r.Amount + amount;
                    rows.Add(r.ToJson());
                }
                reply[list == "items" ? "it" : list == "parts" ? "pr" : list] = rows;
            }
            // StarterReward's reply is read as one list of rows.
            return form["cmd"] == "1028" ? (reply["it"] ?? new JsonArray()).DeepClone() : reply;
        }

        static JsonArray UpdateLevels(Player me, string list, int itemID)
        {
            JsonArray rows = new JsonArray();
            foreach (string entry in (list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int id, amount;
                int[] ep = Fields(entry, out id, out amount);
                Row r;
                bool owned = id == itemID && me.Items.TryGetValue(Key(itemID, ep), out r) && r.Amount > 0;
                r = Get(me.Items, itemID, ep);
                if (owned)
                    r.Ep = ep;
                rows.Add(r.ToJson(owned));
            }
            return rows;
        }

        static JsonNode EquipParts(Player me, string list)
        {
            HashSet<string> equip = new HashSet<string>();
            foreach (string entry in (list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = entry.Split(',');
                string key = Key(ItemVehiclePart, new[] { Int(f[0]), f.Length > 1 ? Int(f[1]) : 0, 0, 0, 0 });
                if (!me.Items.ContainsKey(key))
                    return new JsonObject { ["error"] = ErrCannotUpdate };
                equip.Add(key);
            }
            foreach (string key in equip)
            {
                int vehicleID = me.Items[key].Ep[0];
                foreach (Row r in me.Items.Values)
                    if (r.ItemID == ItemVehiclePart && r.Ep[0] == vehicleID)
                        r.Ep[2] = equip.Contains(Key(ItemVehiclePart, r.Ep)) ? 1 : 0;
            }
            return new JsonObject();
        }

        static JsonNode AddModifier(Player me, NameValueCollection form)
        {
            int holderID = Int(form["holderID"]), slot = Int(form["slot"]), itemID = Int(form["itemID"]), sp1 = Int(form["sp1"]);
            bool holder = me.Items.ContainsKey(Key(ItemVehicle, new[] { holderID })) || me.Items.ContainsKey(Key(ItemWeapon, new[] { holderID }));
            bool paid = false;
            JsonArray it = holder ? Consume(me.Items, itemID + ",-1," + sp1, out paid) : null;
            if (it == null || !paid)
                return null;
            me.Modifiers[holderID + ":" + slot] = new JsonObject { ["holderID"] = holderID, ["slot"] = slot, ["itemID"] = itemID, ["sp1"] = sp1 };
            return new JsonObject { ["it"] = it, ["modifiers"] = Modifiers(me) };
        }

        JsonNode Donate(Player me, NameValueCollection form)
        {
            bool paid;
            int coins = 0;
            foreach (string entry in (form["items"] ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int itemID, amount;
                Fields(entry, out itemID, out amount);
                if (itemID == ItemCoin) coins += Math.Abs(amount);
            }
            if (Get(Guild(form["gid"]), ItemCoin, new int[5]).Amount + coins > GuildCashLimit)
                return new JsonObject { ["error"] = ErrGuildCashLimitReached };
            JsonArray it = Consume(me.Items, form["items"], out paid);
            if (!paid)
                return new JsonObject { ["error"] = ErrInsufficientResources };
            GuildRec g;
            if (coins > 0 && _state.GuildRecs.TryGetValue(Int(form["gid"]), out g))
                AddChat(me, ChannelGuild, g.ID, 0, ChatDonate, "0," + coins + ",0");
            return new JsonObject { ["it"] = it, ["git"] = GuildRows(Add(Guild(form["gid"]), form["items"])) };
        }

        /// <summary>The guild's store rows carry the amount as "value", the name GuildInventory reads.</summary>
        static JsonArray GuildRows(JsonArray rows)
        {
            foreach (JsonNode r in rows)
                r["value"] = r["newAmount"].DeepClone();
            return rows;
        }

        Dictionary<string, Row> Guild(string gid)
        {
            if (!_state.Guilds.ContainsKey(Int(gid)))
                _state.Guilds[Int(gid)] = new Dictionary<string, Row>();
            return _state.Guilds[Int(gid)];
        }

        static JsonArray Add(Dictionary<string, Row> items, string list)
        {
            JsonArray rows = new JsonArray();
            foreach (string entry in (list ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int itemID, amount;
                int[] ep = Fields(entry, out itemID, out amount);
                Row r = Get(items, itemID, ep);
                r.Amount += Math.Abs(amount);
                rows.Add(r.ToJson());
            }
            return rows;
        }

        JsonNode Sell(Player me, NameValueCollection form)
        {
            int itemID = Int(form["itemID"]), sp1 = Int(form["sp1"]), am = Math.Abs(Int(form["am"]));
            bool paid;
            JsonArray it = Consume(me.Items, itemID + "," + (-am) + "," + sp1, out paid);
            if (!paid || am == 0)
                return new JsonObject { ["success"] = 0 };
            int price;
            _sellPrices.TryGetValue(itemID + ":" + sp1, out price);
            Row coin = Get(me.Items, ItemCoin, new int[5]);
            coin.Amount += price * am;
            it.Add(coin.ToJson());
            return new JsonObject { ["it"] = it };
        }

        // ---- Guilds: profile, members, requests, tokens; the store is Guild(gid). ----

        GuildRec GuildOf(int userID)
        {
            foreach (GuildRec g in _state.GuildRecs.Values)
                if (g.Members.ContainsKey(userID))
                    return g;
            return null;
        }

        string PlayerName(int userID)
        {
            Player p;
            return _state.Players.TryGetValue(userID, out p) && p.Record.ContainsKey("n") ? p.Record["n"] : "Player" + userID;
        }

        int Amount(int userID, int itemID)
        {
            Player p;
            int sum = 0;
            if (_state.Players.TryGetValue(userID, out p))
                foreach (Row r in p.Items.Values)
                    if (r.ItemID == itemID) sum += r.Amount;
            return sum;
        }

        long Prestige(GuildRec g)
        {
            long sum = 0;
            foreach (int id in g.Members.Keys)
                sum += Amount(id, ItemPrestigePoint);
            return sum;
        }

        /// <summary>The guild record the client's Guild reads; the lists only when asked for.</summary>
        JsonObject GuildJson(GuildRec g, Player me, bool members, bool requests, bool tokens)
        {
            List<GuildRec> ranking = new List<GuildRec>(_state.GuildRecs.Values);
            ranking.Sort((a, b) => Prestige(b).CompareTo(Prestige(a)));
            JsonObject ht = new JsonObject
            {
                ["id"] = g.ID, ["n"] = g.Name, ["ab"] = g.Abbrev, ["desc"] = g.Description, ["motd"] = g.Motd, ["reg"] = g.Region,
                ["logo"] = g.Logo, ["pres"] = Prestige(g), ["mp"] = g.MinPrestige, ["mc"] = g.Members.Count, ["ml"] = GuildMemberLimit,
                ["pos"] = ranking.IndexOf(g) + 1, ["ww"] = WarsWon(g.ID), ["tw"] = WarsPlayed(g.ID), ["wf"] = 0, ["cl"] = GuildCashLimit, ["rc"] = g.Requests.Count,
                ["app"] = g.Requests.Contains(me.ID) ? 1 : 0,
            };
            JsonArray git = new JsonArray();
            foreach (Row r in Guild(g.ID.ToString()).Values)
                if (r.Amount > 0)
                {
                    JsonObject row = r.ToJson();
                    row["value"] = r.Amount;
                    git.Add(row);
                }
            ht["git"] = git;
            if (g.Members.ContainsKey(me.ID))
                ht["myr"] = g.Members[me.ID];
            if (members)
            {
                JsonArray mem = new JsonArray();
                foreach (KeyValuePair<int, int> m in g.Members)
                {
                    Player p;
                    if (!_state.Players.TryGetValue(m.Key, out p))
                        continue;
                    JsonObject rec = UserRecord(p);
                    rec["gid"] = g.ID; rec["gna"] = g.Name; rec["gta"] = g.Abbrev; rec["glo"] = g.Logo; rec["rank"] = m.Value;
                    mem.Add(rec);
                }
                ht["mem"] = mem;
            }
            if (requests)
            {
                JsonArray req = new JsonArray();
                foreach (int id in g.Requests)
                {
                    int cars = 0, weapons = 0;
                    Player p;
                    if (_state.Players.TryGetValue(id, out p))
                        foreach (Row r in p.Items.Values)
                        {
                            if (r.ItemID == ItemVehicle && r.Amount > 0) cars++;
                            if (r.ItemID == ItemWeapon && r.Amount > 0) weapons++;
                        }
                    req.Add(new JsonObject { ["id"] = id, ["uid"] = id, ["n"] = PlayerName(id), ["a"] = p != null && p.Record.ContainsKey("av") ? Int(p.Record["av"]) : 0,
                        ["vip"] = Amount(id, ItemVipPoint), ["pres"] = Amount(id, ItemPrestigePoint), ["cars"] = cars, ["weap"] = weapons });
                }
                ht["req"] = req;
            }
            if (tokens)
            {
                JsonArray tok = new JsonArray();
                foreach (TokenRequest t in g.Tokens)
                {
                    int shown = t.GranterID > 0 ? t.GranterID : t.RequesterID;
                    Player p;
                    _state.Players.TryGetValue(shown, out p);
                    tok.Add(new JsonObject { ["id"] = t.ID, ["itemID"] = t.ItemID, ["am"] = t.Amount, ["rid"] = t.RequesterID, ["gr"] = t.GranterID,
                        ["red"] = t.Redeemed ? 1 : 0, ["n"] = PlayerName(shown), ["a"] = p != null && p.Record.ContainsKey("av") ? Int(p.Record["av"]) : 0 });
                }
                ht["tok"] = tok;
            }
            return ht;
        }

        /// <summary>The player's guild, tag, logo and rank in a user record (gid 0 without a guild).</summary>
        JsonObject GuildFields(JsonObject record, int userID)
        {
            GuildRec g = GuildOf(userID);
            record["gid"] = g != null ? g.ID : 0;
            if (g != null)
            {
                record["gna"] = g.Name; record["gta"] = g.Abbrev; record["glo"] = g.Logo; record["rank"] = g.Members[userID];
            }
            return record;
        }

        /// <summary>The player's own guild ("my") or the one named by gid; {} when the player has none.</summary>
        JsonNode GuildData(Player me, NameValueCollection form)
        {
            GuildRec g;
            if (form["my"] == "1")
                g = GuildOf(me.ID);
            else if (!_state.GuildRecs.TryGetValue(Int(form["gid"]), out g))
                return new JsonObject { ["error"] = ErrUnknownGuild };
            if (g == null)
                return new JsonObject();
            return GuildJson(g, me, form["mem"] == "1", form["req"] == "1", form["tok"] == "1");
        }

        /// <summary>Name 3-16 characters and not taken, tag of exactly 3, the player in no guild.</summary>
        JsonNode CreateGuild(Player me, NameValueCollection form)
        {
            string name = (form["n"] ?? "").Trim(), abbrev = (form["ab"] ?? "").Trim();
            if (GuildOf(me.ID) != null)
                return new JsonObject { ["error"] = ErrAlreadyInGuild };
            if (name.Length < 3 || name.Length > 16)
                return new JsonObject { ["error"] = ErrGuildName };
            if (abbrev.Length != 3)
                return new JsonObject { ["error"] = ErrGuildAbbrevLength };
            foreach (GuildRec other in _state.GuildRecs.Values)
                if (string.Equals(other.Name, name, StringComparison.OrdinalIgnoreCase))
                    return new JsonObject { ["error"] = ErrGuildNameTaken };
            GuildRec g = new GuildRec { ID = _state.NextGuildID++, Name = name, Abbrev = abbrev, Description = form["desc"] ?? "",
                Region = Int(form["reg"]), MinPrestige = Int(form["mp"]) };
            g.Members[me.ID] = 0;
            _state.GuildRecs[g.ID] = g;
            foreach (GuildRec other in _state.GuildRecs.Values)
                other.Requests.Remove(me.ID);
            return GuildJson(g, me, true, true, true);
        }

        JsonNode RequestMembership(Player me, NameValueCollection form, bool ask)
        {
            GuildRec g;
            if (!_state.GuildRecs.TryGetValue(Int(form["gid"]), out g))
                return new JsonObject { ["error"] = ErrUnknownGuild, ["gid"] = Int(form["gid"]) };
            if (!ask)
            {
                g.Requests.Remove(me.ID);
                return new JsonObject();
            }
            if (GuildOf(me.ID) != null)
                return new JsonObject { ["error"] = ErrAlreadyInGuild, ["gid"] = g.ID };
            if (g.Members.Count >= GuildMemberLimit)
                return new JsonObject { ["error"] = ErrGuildFull, ["gid"] = g.ID };
            if (Amount(me.ID, ItemPrestigePoint) < g.MinPrestige)
                return new JsonObject { ["error"] = ErrPermissionDenied, ["gid"] = g.ID };
            if (!g.Requests.Contains(me.ID))
                g.Requests.Add(me.ID);
            return new JsonObject();
        }

        /// <summary>A leader or officer of the player's guild (rank 0 or 1).</summary>
        GuildRec OfficersGuild(Player me, NameValueCollection form)
        {
            GuildRec g = GuildOf(me.ID);
            return g != null && g.ID == Int(form["gid"]) && g.Members[me.ID] <= 1 ? g : null;
        }

        JsonNode RespondToRequest(Player me, NameValueCollection form)
        {
            GuildRec g = OfficersGuild(me, form);
            int uid = Int(form["uid"]);
            if (g == null || !g.Requests.Remove(uid))
                return new JsonObject { ["error"] = ErrPermissionDenied };
            if (form["acc"] == "1" && GuildOf(uid) == null && g.Members.Count < GuildMemberLimit)
            {
                g.Members[uid] = 2;
                foreach (GuildRec other in _state.GuildRecs.Values)
                    other.Requests.Remove(uid);
                AddChat(me, ChannelGuild, g.ID, 0, ChatMemberJoin, PlayerName(uid));
            }
            return new JsonObject();
        }

        /// <summary>The player leaves (a leader only when no other member is left without one); an
        /// officer or leader removes a member of lower rank. An empty guild is gone.</summary>
        JsonNode LeaveGuild(Player me, NameValueCollection form)
        {
            GuildRec g = GuildOf(me.ID);
            int uid = Int(form["uid"]);
            if (g == null || g.ID != Int(form["gid"]) || !g.Members.ContainsKey(uid))
                return new JsonObject { ["error"] = ErrNotInGuild };
            if (uid != me.ID && g.Members[me.ID] >= g.Members[uid])
                return new JsonObject { ["error"] = ErrPermissionDenied };
            bool leader = g.Members[uid] == 0;
            g.Members.Remove(uid);
            AddChat(me, ChannelGuild, g.ID, 0, uid == me.ID ? ChatMemberLeave : ChatMemberKick, PlayerName(uid));
            if (g.Members.Count == 0)
            {
                _state.GuildRecs.Remove(g.ID);
                _state.Guilds.Remove(g.ID);
            }
            else if (leader && !g.Members.ContainsValue(0))
            {
                int next = -1;
                foreach (KeyValuePair<int, int> m in g.Members)
                    if (next < 0 || m.Value < g.Members[next]) next = m.Key;
                g.Members[next] = 0;
            }
            return new JsonObject();
        }

        JsonNode PromoteMember(Player me, NameValueCollection form)
        {
            GuildRec g = OfficersGuild(me, form);
            int uid = Int(form["uid"]), rank = Math.Clamp(Int(form["rank"]), 0, 2);
            if (g == null || !g.Members.ContainsKey(uid) || rank < g.Members[me.ID] || g.Members[uid] < g.Members[me.ID])
                return new JsonObject { ["error"] = ErrPermissionDenied };
            int old = g.Members[uid];
            g.Members[uid] = rank;
            AddChat(me, ChannelGuild, g.ID, 0, rank < old ? ChatMemberPromote : ChatMemberDemote, PlayerName(uid));
            return new JsonObject();
        }

        JsonNode EditGuild(Player me, NameValueCollection form, int cmd)
        {
            GuildRec g = OfficersGuild(me, form);
            if (g == null)
                return new JsonObject { ["error"] = ErrPermissionDenied };
            string v = form["v"] ?? "";
            switch (cmd)
            {
                case 3030: g.Motd = v; return new JsonObject { ["v"] = v };
                case 3031: g.Description = v; break;
                case 3032:
                    if (v.Trim().Length != 3) return new JsonObject { ["error"] = ErrGuildAbbrevLength };
                    g.Abbrev = v.Trim(); break;
                case 3033: g.MinPrestige = Int(v); break;
                case 3036:
                    if (v.Trim().Length < 3 || v.Trim().Length > 16) return new JsonObject { ["error"] = ErrGuildName };
                    g.Name = v.Trim(); break;
                case 3037: g.Region = Int(v); break;
                case 3038: long logo; long.TryParse(v, out logo); g.Logo = logo; break;
            }
            return GuildJson(g, me, false, false, false);
        }

        /// <summary>Guilds whose name or tag holds s, ordered by ob ("name", "tag", "prestige" or
        /// "members"; ascending when od is 1), c of them from st. The offers are guilds the player
        /// could join, fullest first.</summary>
        JsonNode SearchGuilds(Player me, NameValueCollection form, bool offers)
        {
            string text = (form["s"] ?? "").Trim();
            List<GuildRec> found = new List<GuildRec>();
            foreach (GuildRec g in _state.GuildRecs.Values)
            {
                if (offers ? g.Members.Count < GuildMemberLimit && !g.Members.ContainsKey(me.ID) && g.MinPrestige <= Amount(me.ID, ItemPrestigePoint)
                    : text.Length == 0 || g.Name.Contains(text, StringComparison.OrdinalIgnoreCase) || g.Abbrev.Contains(text, StringComparison.OrdinalIgnoreCase))
                    found.Add(g);
            }
            string by = offers ? "members" : form["ob"] ?? "name";
            Comparison<GuildRec> order = by == "tag" ? (a, b) => string.Compare(a.Abbrev, b.Abbrev, StringComparison.OrdinalIgnoreCase)
                : by == "prestige" ? (a, b) => Prestige(a).CompareTo(Prestige(b))
                : by == "members" ? (a, b) => a.Members.Count.CompareTo(b.Members.Count)
                : (Comparison<GuildRec>)((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
            found.Sort(offers || form["od"] != "1" ? (a, b) => order(b, a) : order);
            JsonArray guilds = new JsonArray();
            int start = Math.Max(0, Int(form["st"])), count = offers ? 3 : Math.Max(0, Int(form["c"]));
            for (int i = start; i < found.Count && i < start + count; i++)
                guilds.Add(GuildJson(found[i], me, false, false, false));
            return new JsonObject { ["guilds"] = guilds };
        }

        /// <summary>3018 asks the guild for tokens (one request per TokenRequestHours); 3017 sends
        /// a member's own tokens for a request; 3024 gives the requester what was sent.</summary>
        JsonNode TokenCommand(Player me, NameValueCollection form, int cmd)
        {
            GuildRec g = GuildOf(me.ID);
            if (g == null || g.ID != Int(form["gid"]))
                return new JsonObject { ["error"] = ErrNotInGuild };
            if (cmd == 3018)
            {
                Dictionary<int, string> timers;
                if (!_state.Timers.TryGetValue(me.ID, out timers))
                    _state.Timers[me.ID] = timers = new Dictionary<int, string>();
                DateTime until;
                if (timers.ContainsKey(TimerToken) && DateTime.TryParse(timers[TimerToken], out until) && until > DateTime.UtcNow)
                    return new JsonObject { ["error"] = ErrPermissionDenied };
                TokenRequest t = new TokenRequest { ID = _state.NextTokenID++, ItemID = Int(form["itemID"]), Amount = Math.Abs(Int(form["am"])), RequesterID = me.ID };
                g.Tokens.Add(t);
                timers[TimerToken] = DateTime.UtcNow.AddHours(TokenRequestHours).ToString("yyyy-MM-dd HH:mm:ss");
                AddChat(me, ChannelGuild, g.ID, 0, ChatTokenRequest, t.ID + ";" + t.ItemID + ";" + t.Amount);
                return new JsonObject();
            }
            TokenRequest req = g.Tokens.Find(r => r.ID == Int(form["rid"]));
            if (req == null)
                return new JsonObject { ["error"] = ErrPermissionDenied };
            bool paid;
            if (cmd == 3017)
            {
                if (req.GranterID > 0 || req.RequesterID == me.ID)
                    return new JsonObject { ["error"] = ErrPermissionDenied };
                JsonArray it = Consume(me.Items, req.ItemID + "," + (-req.Amount), out paid);
                if (!paid)
                    return new JsonObject { ["error"] = ErrInsufficientResources };
                req.GranterID = me.ID;
                AddChat(me, ChannelGuild, g.ID, 0, ChatTokenSent, PlayerName(req.RequesterID) + ";" + req.ID + ";" + req.ItemID + ";" + req.Amount);
                return new JsonObject { ["it"] = it };
            }
            if (req.RequesterID != me.ID || req.GranterID <= 0 || req.Redeemed)
                return new JsonObject { ["error"] = ErrPermissionDenied };
            req.Redeemed = true;
            return new JsonObject { ["it"] = Add(me.Items, req.ItemID + "," + req.Amount) };
        }

        JsonNode UserTimers(Player me)
        {
            JsonArray timers = new JsonArray();
            Dictionary<int, string> mine;
            if (_state.Timers.TryGetValue(me.ID, out mine))
                foreach (KeyValuePair<int, string> t in mine)
                    timers.Add(new JsonObject { ["t"] = t.Key, ["e"] = t.Value });
            return new JsonObject { ["timers"] = timers };
        }

        // ---- Chat: one history for all channels; the guild channels only for members. ----

        void AddChat(Player me, int channel, int guildID, int warID, int type, string message)
        {
            _state.Chat.Add(new ChatLine { ID = _state.NextChatID++, Channel = channel, GuildID = guildID, WarID = warID, Type = type, Message = message,
                UserID = me.ID, Name = PlayerName(me.ID), Avatar = me.Record.ContainsKey("av") ? Int(me.Record["av"]) : 0,
                Date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") });
        }

        /// <summary>Sends (3025) when asked, then answers the lines of the channel after l, as the
        /// client reads both. A guild channel of a guild the player is not in is PermissionDenied.</summary>
        JsonNode ChatCommand(Player me, NameValueCollection form, bool send)
        {
            int channel = Int(form["s"]), guildID = channel == 0 ? 0 : Int(form["gid"]), warID = Int(form["w"]);
            if (channel != 0)
            {
                GuildRec g = GuildOf(me.ID);
                if (g == null || g.ID != guildID)
                    return new JsonObject { ["error"] = ErrPermissionDenied };
            }
            if (send)
            {
                if (!string.IsNullOrWhiteSpace(form["m"]))
                    AddChat(me, channel, guildID, warID, Math.Max(1, Int(form["t"])), form["m"]);
            }
            long after;
            long.TryParse(form["l"], out after);
            JsonArray ms = new JsonArray();
            // The common war channel (3) is the two warring guilds' together.
            List<ChatLine> lines = _state.Chat.FindAll(c => c.ID > after && c.Channel == channel
                && (channel == ChannelWarCommon ? c.WarID == warID : c.GuildID == guildID && (channel < 2 || c.WarID == warID)));
            for (int i = Math.Max(0, lines.Count - ChatHistory); i < lines.Count; i++)
            {
                ChatLine c = lines[i];
                ms.Add(new JsonObject { ["id"] = c.ID, ["s"] = c.Channel, ["t"] = c.Type, ["m"] = c.Message, ["uid"] = c.UserID, ["n"] = c.Name,
                    ["a"] = c.Avatar, ["gid"] = c.GuildID, ["d"] = c.Date });
            }
            return new JsonObject { ["c"] = 1, ["ms"] = ms };
        }

        // ---- Guild wars: one event that always runs; a guild declaring war waits for the next one to
        // declare, then the two fight over their buildings until the war's time is up or one side has
        // none standing. No combat math: an attack on a standing building wins and takes a quarter of
        // its full hit points, as many war points. ----

        const int WarBuildings = 3, BuildingHitPoints = 1000, WarHours = 24, EventDays = 7;
        // Chosen (no balance row gives it): each player's battle energy for a war, one spent per battle.
        const int BattleEnergy = 20;
        // The client's eGuildWarEvent_GuildStatus and eLogType; DeclareWar's refusals.
        const int GuildReady = 1, GuildMatching = 2, GuildInWar = 3, LogBattle = 0, LogDestroyed = 1,
            DeclareInWar = 3, DeclareMatching = 4, DeclareNoRight = -3;
        // ServerMessage's eType guild_war_ended and eCategory events; the mystery-box item and DMysteryBox.eType war_reward_box.
        const int MessageGuildWarEnded = 3, CategoryEvents = 1, ItemMysteryBox = 14, BoxWarReward = 16;
        // The event's war points for a won war, the client's GameDatas.GUILD_WAR_WARPOINT_FOR_WINNING_WAR (its screens take them out of WarsPoints).
        const int WarWinPoints = 100;
        readonly DateTime _eventStart = DateTime.UtcNow.Date;

        static string Date(DateTime d)
        {
            return d.ToString("yyyy-MM-dd HH:mm:ss");
        }

        JsonObject WarEvent()
        {
            int guilds = _state.Matchmaking.Count + 2 * _state.Wars.Count;
            return new JsonObject { ["ID"] = 1, ["StartDate"] = Date(_eventStart), ["EndDate"] = Date(_eventStart.AddDays(EventDays)), ["Status"] = 1, ["gidcount"] = guilds };
        }

        War WarOf(int guildID)
        {
            return _state.Wars.FindLast(w => (w.GuildID1 == guildID || w.GuildID2 == guildID) && DateTime.Parse(w.End) > DateTime.UtcNow);
        }

        /// <summary>The wars the guild has taken part in (the running one too) and those it has won.</summary>
        int WarsPlayed(int guildID)
        {
            return _state.Wars.FindAll(w => w.GuildID1 == guildID || w.GuildID2 == guildID).Count;
        }

        int WarsWon(int guildID)
        {
            return _state.Wars.FindAll(w => w.Ended && w.Winner == guildID).Count;
        }

        JsonObject EventGuildInfo(int guildID)
        {
            War war = WarOf(guildID);
            int played = WarsPlayed(guildID), won = WarsWon(guildID);
            long points = won * WarWinPoints;
            foreach (War w in _state.Wars)
                if (w.GuildPoints.ContainsKey(guildID)) points += w.GuildPoints[guildID];
            return new JsonObject { ["GuildID"] = guildID, ["WarsPlayed"] = played, ["WarsWon"] = won, ["WarsPoints"] = points,
                ["Status"] = war != null ? GuildInWar : _state.Matchmaking.Contains(guildID) ? GuildMatching : GuildReady,
                ["StatusChangedTime"] = war != null ? war.Start : Date(DateTime.UtcNow) };
        }

        /// <summary>The event's guilds that went to war, by war points (a won war's bonus included): pre of them above the guild's place and post below.</summary>
        JsonArray Leaderboard(int guildID, int pre, int post)
        {
            Dictionary<int, long> points = new Dictionary<int, long>();
            foreach (War w in _state.Wars)
                foreach (KeyValuePair<int, long> g in w.GuildPoints)
                    points[g.Key] = (points.ContainsKey(g.Key) ? points[g.Key] : 0) + g.Value + (w.Winner == g.Key ? WarWinPoints : 0);
            List<KeyValuePair<int, long>> ranked = new List<KeyValuePair<int, long>>(points);
            ranked.Sort((a, b) => b.Value.CompareTo(a.Value));
            int mine = Math.Max(0, ranked.FindIndex(g => g.Key == guildID));
            JsonArray lead = new JsonArray();
            for (int i = Math.Max(0, mine - pre); i < ranked.Count && i <= mine + post; i++)
            {
                GuildRec g;
                _state.GuildRecs.TryGetValue(ranked[i].Key, out g);
                lead.Add(new JsonObject { ["name"] = g != null ? g.Name : "", ["tag"] = g != null ? g.Abbrev : "", ["guildid"] = ranked[i].Key, ["rank"] = i + 1, ["warpoints"] = ranked[i].Value });
            }
            return lead;
        }

        /// <summary>A leader or officer puts the guild in matchmaking (or takes it out); with another guild
        /// waiting, the two are at war at once.</summary>
        JsonNode DeclareWar(Player me, int guildID, bool declare)
        {
            GuildRec g = GuildOf(me.ID);
            if (g == null || g.ID != guildID || g.Members[me.ID] > 1)
                return new JsonObject { ["error"] = DeclareNoRight };
            if (!declare)
            {
                if (_state.Matchmaking.Remove(g.ID))
                    PushEvent(g.ID, EventMatchmakingCancelled, 1);
            }
            else if (WarOf(g.ID) != null)
                return new JsonObject { ["error"] = DeclareInWar };
            else if (_state.Matchmaking.Contains(g.ID))
                return new JsonObject { ["error"] = DeclareMatching };
            else if (_state.Matchmaking.Count == 0)
            {
                _state.Matchmaking.Add(g.ID);
                PushEvent(g.ID, EventMatchmaking, 1);
            }
            else
            {
                GuildRec other;
                _state.GuildRecs.TryGetValue(_state.Matchmaking[0], out other);
                _state.Matchmaking.RemoveAt(0);
                War war = new War { ID = _state.NextWarID++, GuildID1 = other != null ? other.ID : 0, GuildID2 = g.ID,
                    Start = Date(DateTime.UtcNow), End = Date(DateTime.UtcNow.AddHours(WarHours)) };
                foreach (GuildRec side in new[] { other, g })
                {
                    if (side == null) continue;
                    war.GuildPoints[side.ID] = 0;
                    for (int b = 1; b <= WarBuildings; b++)
                        war.Buildings.Add(new Building { GuildID = side.ID, ID = b, HitPoints = BuildingHitPoints, MaxHitPoints = BuildingHitPoints });
                    int i = 0;
                    foreach (int member in side.Members.Keys)
                        war.PlayerBuilding[member] = i++ % WarBuildings + 1;
                }
                _state.Wars.Add(war);
                PushEvent(war.GuildID1, EventWarStart, war.ID);
                PushEvent(war.GuildID2, EventWarStart, war.ID);
            }
            return new JsonObject { ["actual"] = EventGuildInfo(g.ID) };
        }

        JsonObject PlayerInWar(War war, int userID)
        {
            GuildRec g = GuildOf(userID);
            long wp;
            war.PlayerPoints.TryGetValue(userID, out wp);
            return new JsonObject { ["warid"] = war.ID, ["uid"] = userID, ["gid"] = g != null ? g.ID : 0, ["bid"] = war.PlayerBuilding.ContainsKey(userID) ? war.PlayerBuilding[userID] : 0,
                ["wp"] = wp, ["en"] = BattleEnergy - Battles(war, userID), ["ic"] = 0, ["name"] = PlayerName(userID), ["vd"] = Levels(userID, ItemVehicle, "sve"), ["wd"] = Levels(userID, ItemWeapon, "swe") };
        }

        static int Battles(War war, int userID)
        {
            int n;
            war.PlayerBattles.TryGetValue(userID, out n);
            return n;
        }

        /// <summary>The player's selected vehicle or weapon (record key) with its levels, "id#evolve#level#level".</summary>
        string Levels(int userID, int itemID, string selected)
        {
            Player p;
            Row r;
            if (!_state.Players.TryGetValue(userID, out p) || !p.Record.ContainsKey(selected) || !p.Items.TryGetValue(Key(itemID, new[] { Int(p.Record[selected]) }), out r))
                return "";
            return r.Ep[0] + "#" + r.Ep[1] + "#" + r.Ep[2] + "#" + r.Ep[3];
        }

        /// <summary>The war of the player's guild: the war, both guilds, every building and the player's own place.</summary>
        JsonNode WarInfo(Player me, int guildID)
        {
            GuildRec mine = GuildOf(me.ID);
            War war = mine != null && mine.ID == guildID ? WarOf(guildID) : null;
            if (war == null)
                return new JsonObject { ["error"] = ErrNotInGuild };
            JsonArray gi = new JsonArray(), bi = new JsonArray();
            foreach (int id in new[] { war.GuildID1, war.GuildID2 })
            {
                GuildRec g;
                _state.GuildRecs.TryGetValue(id, out g);
                gi.Add(new JsonObject { ["warid"] = war.ID, ["gid"] = id, ["name"] = g != null ? g.Name : "", ["logo"] = g != null ? g.Logo : 0, ["wp"] = war.GuildPoints[id], ["it"] = "" });
            }
            foreach (Building b in war.Buildings)
                bi.Add(BuildingJson(war, b));
            return new JsonObject { ["wi"] = new JsonObject { ["warid"] = war.ID, ["gid1"] = war.GuildID1, ["gid2"] = war.GuildID2, ["startdate"] = war.Start, ["enddate"] = war.End },
                ["gi"] = gi, ["bi"] = bi, ["mp"] = PlayerInWar(war, me.ID) };
        }

        JsonObject BuildingJson(War war, Building b)
        {
            return new JsonObject { ["warid"] = war.ID, ["gid"] = b.GuildID, ["bid"] = b.ID, ["name"] = "Building " + b.ID, ["hp"] = b.HitPoints, ["mhp"] = b.MaxHitPoints, ["it"] = "" };
        }

        /// <summary>A building of the player's war and the players standing in it (keyed by their IDs).</summary>
        JsonNode BuildingInfo(Player me, NameValueCollection form)
        {
            GuildRec mine = GuildOf(me.ID);
            War war = mine != null ? WarOf(mine.ID) : null;
            int guildID = Int(form["gid"]), bid = Int(form["bid"]);
            Building b = war != null && war.ID == Int(form["warid"]) ? war.Buildings.Find(x => x.GuildID == guildID && x.ID == bid) : null;
            if (b == null)
                return new JsonObject { ["error"] = ErrPermissionDenied };
            JsonObject pl = new JsonObject();
            foreach (KeyValuePair<int, int> p in war.PlayerBuilding)
            {
                GuildRec g = GuildOf(p.Key);
                if (p.Value == bid && g != null && g.ID == guildID)
                    pl[p.Key.ToString()] = PlayerInWar(war, p.Key);
            }
            return new JsonObject { ["pl"] = pl, ["bi"] = BuildingJson(war, b) };
        }

        JsonNode PlayerInfo(Player me, int userID, int guildID, int bid)
        {
            GuildRec mine = GuildOf(me.ID), g = GuildOf(userID);
            War war = mine != null ? WarOf(mine.ID) : null;
            int at;
            if (war == null || g == null || g.ID != guildID || !war.PlayerBuilding.TryGetValue(userID, out at) || at != bid)
                return new JsonObject { ["error"] = ErrPermissionDenied };
            return new JsonObject { ["PlayerInfo"] = PlayerInWar(war, userID) };
        }

        void AddWarLog(War war, int type, int guildID, int[] ip, string sp2)
        {
            war.Log.Add(new WarLogRow { ID = _state.NextWarLogID++, Date = Date(DateTime.UtcNow), Type = type, GuildID = guildID, Ip = ip, Sp2 = sp2 });
        }

        /// <summary>The player attacks a standing building of the other guild of their war (its defender is uid2), spending one battle energy.</summary>
        JsonNode Battle(Player me, NameValueCollection form)
        {
            GuildRec mine = GuildOf(me.ID);
            War war = mine != null ? WarOf(mine.ID) : null;
            int target = Int(form["gid"]), bid = Int(form["bid"]), defender = Int(form["uid2"]);
            Building b = war != null && war.ID == Int(form["warid"]) && target != mine.ID ? war.Buildings.Find(x => x.GuildID == target && x.ID == bid) : null;
            if (b == null || b.HitPoints <= 0 || Battles(war, me.ID) >= BattleEnergy)
                return new JsonObject { ["error"] = ErrPermissionDenied };
            war.PlayerBattles[me.ID] = Battles(war, me.ID) + 1;
            int logged = war.Log.Count, at;
            war.PlayerBuilding.TryGetValue(me.ID, out at);
            int damage = Math.Min(b.HitPoints, b.MaxHitPoints / 4);
            b.HitPoints -= damage;
            war.GuildPoints[mine.ID] += damage;
            war.PlayerPoints[me.ID] = (war.PlayerPoints.ContainsKey(me.ID) ? war.PlayerPoints[me.ID] : 0) + damage;
            AddWarLog(war, LogBattle, mine.ID, new[] { me.ID, defender, me.ID, damage, bid }, damage + ";" + b.HitPoints + ";" + b.MaxHitPoints + ";0");
            if (b.HitPoints == 0)
                AddWarLog(war, LogDestroyed, mine.ID, new[] { me.ID, defender, 0, 0, bid }, "");
            // The client's eWarEndREsason elimination: with none of its buildings standing, the guild's war ends now.
            if (war.Buildings.TrueForAll(x => x.GuildID != target || x.HitPoints == 0))
                war.End = Date(DateTime.UtcNow);
            // Both sides' maps hear it: the building, the attacker's guild and the attacker ("guild$id$value$key:value|…"), the log's new rows.
            foreach (int side in new[] { war.GuildID1, war.GuildID2 })
            {
                JsonArray rows = new JsonArray();
                foreach (WarLogRow r in war.Log.GetRange(logged, war.Log.Count - logged))
                    rows.Add(LogRow(war, r));
                Push(side, SocketWarUpdate, new JsonObject { ["icmd"] = WarBuildingChanged, ["data"] = target + "$" + bid + "$" + b.HitPoints + "$mhp:" + b.MaxHitPoints },
                    new JsonObject { ["icmd"] = WarGuildChanged, ["data"] = mine.ID + "$" + war.ID + "$" + war.GuildPoints[mine.ID] + "$" },
                    new JsonObject { ["icmd"] = WarPlayerChanged, ["data"] = mine.ID + "$" + me.ID + "$" + at + "$wp:" + war.PlayerPoints[me.ID] + "|en:" + (BattleEnergy - Battles(war, me.ID)) },
                    new JsonObject { ["icmd"] = WarLogArrived, ["data"] = rows });
            }
            return new JsonObject
            {
                ["battleResult"] = new JsonObject { ["win"] = 1, ["bhp"] = b.HitPoints, ["dmg"] = damage, ["twp"] = damage, ["dwp"] = damage, ["cw"] = 0, ["cwp"] = 0 },
                ["battleInfo"] = new JsonArray(), ["playersData"] = new JsonArray(),
            };
        }

        /// <summary>The events of the guild's war after maxid.</summary>
        JsonNode WarLog(int guildID, string maxid)
        {
            War war = WarOf(guildID);
            long after;
            long.TryParse(maxid, out after);
            JsonArray log = new JsonArray();
            if (war != null)
                foreach (WarLogRow r in war.Log)
                    if (r.ID > after)
                        log.Add(LogRow(war, r));
            return log;
        }

        static JsonObject LogRow(War war, WarLogRow r)
        {
            return new JsonObject { ["id"] = r.ID, ["warid"] = war.ID, ["date"] = r.Date, ["evid"] = r.Type, ["gid"] = r.GuildID,
                ["ip1"] = r.Ip[0], ["ip2"] = r.Ip[1], ["ip3"] = r.Ip[2], ["ip4"] = r.Ip[3], ["ip5"] = r.Ip[4], ["sp2"] = r.Sp2 };
        }

        /// <summary>Ends the wars whose time is up (or that ended by elimination) and puts a guild_war_ended message
        /// in each member's inbox; the winners' holds the balance's war reward box.</summary>
        void EndWars()
        {
            foreach (War war in _state.Wars)
            {
                if (war.Ended || DateTime.Parse(war.End) > DateTime.UtcNow)
                    continue;
                war.Ended = true;
                PushEvent(war.GuildID1, EventWarFinished, war.ID);
                PushEvent(war.GuildID2, EventWarFinished, war.ID);
                int winner = war.Winner = Winner(war);
                string[] box = _boxes.Find(f => f.Length == 11 && Int(f[5]) == BoxWarReward);
                foreach (int guildID in new[] { war.GuildID1, war.GuildID2 })
                {
                    GuildRec g;
                    if (!_state.GuildRecs.TryGetValue(guildID, out g))
                        continue;
                    foreach (int member in g.Members.Keys)
                        _state.Messages.Add(new InboxMessage { ID = _state.NextMessageID++, UserID = member, Type = MessageGuildWarEnded, Title = "Guild war ended",
                            Text = guildID == winner ? "Your guild won the war." : "The war is over.", Arrive = Date(DateTime.UtcNow), P1 = war.ID,
                            Rewards = guildID == winner && box != null ? ItemMysteryBox + ",1," + box[0] + "," + box[7] : "" });
                }
            }
        }

        /// <summary>The other side's buildings the guild has destroyed.</summary>
        static int Destroyed(War war, int guildID)
        {
            return war.Buildings.FindAll(b => b.GuildID != guildID && b.HitPoints == 0).Count;
        }

        /// <summary>As GUI_GuildWar_Finished judges it: all of the other side's buildings destroyed, else more war points; 0 for a draw.</summary>
        static int Winner(War war)
        {
            if (Destroyed(war, war.GuildID1) >= WarBuildings || Destroyed(war, war.GuildID2) < WarBuildings && war.GuildPoints[war.GuildID1] > war.GuildPoints[war.GuildID2])
                return war.GuildID1;
            if (Destroyed(war, war.GuildID2) >= WarBuildings || war.GuildPoints[war.GuildID2] > war.GuildPoints[war.GuildID1])
                return war.GuildID2;
            return 0;
        }

        /// <summary>An ended war: both guilds with their war points and destroyed buildings, and each member's part.</summary>
        JsonNode WarResult(int warID)
        {
            War war = _state.Wars.Find(w => w.ID == warID && w.Ended);
            if (war == null)
                return new JsonObject { ["error"] = ErrPermissionDenied };
            JsonObject result = new JsonObject { ["WarID"] = war.ID };
            int side = 1;
            foreach (int id in new[] { war.GuildID1, war.GuildID2 })
            {
                GuildRec g;
                _state.GuildRecs.TryGetValue(id, out g);
                result["gid" + side] = id;
                result["name" + side] = g != null ? g.Name : "";
                result["reg" + side] = g != null ? g.Region : 0;
                result["logo" + side] = g != null ? g.Logo : 0;
                result["war_points_" + side] = war.GuildPoints[id];
                result["buildings_desrtoyed_" + side++] = Destroyed(war, id);
            }
            JsonArray players = new JsonArray();
            foreach (int uid in war.PlayerBuilding.Keys)
            {
                long wp;
                war.PlayerPoints.TryGetValue(uid, out wp);
                int attacks = war.Log.FindAll(r => r.Type == LogBattle && r.Ip[0] == uid).Count;
                players.Add(new JsonObject { ["UserID"] = uid, ["WarPoints"] = wp, ["AttackCount"] = attacks, ["AttackWon"] = attacks,
                    ["DefenseCount"] = war.Log.FindAll(r => r.Type == LogBattle && r.Ip[1] == uid).Count, ["DefenseWon"] = 0 });
            }
            result["Players"] = players;
            return new JsonObject { ["warresult"] = result };
        }

        // ---- Inbox: a player's unread messages; reading one pays its rewards. ----

        JsonObject Inbox(Player me)
        {
            JsonObject inbox = new JsonObject();
            int i = 0;
            foreach (InboxMessage m in _state.Messages.FindAll(x => x.UserID == me.ID))
            {
                JsonArray rwds = new JsonArray();
                foreach (string entry in m.Rewards.Split(';', StringSplitOptions.RemoveEmptyEntries))
                {
                    int itemID, amount;
                    int[] ep = Fields(entry, out itemID, out amount);
                    rwds.Add(new JsonObject { ["itemID"] = itemID, ["amount"] = amount, ["p1"] = ep[0], ["p2"] = ep[1] });
                }
                inbox[(++i).ToString()] = new JsonObject { ["rwds"] = rwds, ["msg"] = new JsonObject { ["msgid"] = m.ID, ["uid"] = m.UserID, ["category"] = CategoryEvents,
                    ["type"] = m.Type, ["title"] = m.Title, ["message"] = m.Text, ["arrive_date"] = m.Arrive, ["p1"] = m.P1 } };
            }
            return inbox;
        }

        /// <summary>Takes the message out of the inbox and pays its rewards; a mystery box (p1 the box, p2 its draws)
        /// is opened: weighted draws of its items, as the client's DMysteryBox weighs them.</summary>
        JsonNode ReadMessage(Player me, int msgID)
        {
            JsonObject reply = new JsonObject { ["msgID"] = msgID };
            InboxMessage m = _state.Messages.Find(x => x.ID == msgID && x.UserID == me.ID);
            if (m == null)
                return reply;
            _state.Messages.Remove(m);
            StringBuilder pay = new StringBuilder();
            foreach (string entry in m.Rewards.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                int itemID, amount;
                int[] ep = Fields(entry, out itemID, out amount);
                if (itemID != ItemMysteryBox)
                {
                    pay.Append(entry + ";");
                    continue;
                }
                List<string[]> items = _boxItems.FindAll(f => f.Length == 8 && Int(f[0]) == ep[0]);
                int total = 0;
                foreach (string[] f in items)
                    total += Int(f[5]);
                for (int draw = 0; draw < amount * ep[1] && total > 0; draw++)
                {
                    int pick = Random.Shared.Next(total);
                    string[] won = items.Find(f => (pick -= Int(f[5])) < 0);
                    pay.Append(won[1] + "," + won[2] + "," + won[3] + "," + won[4] + ";");
                }
            }
            if (pay.Length > 0)
                reply["it"] = Add(me.Items, pay.ToString());
            return reply;
        }

        // ---- PvP: each player's last run per tournament and mission type, and tournament scores. ----

        /// <summary>Keeps the run and the player's new tournament score.</summary>
        JsonNode PvpSendScore(Player me, NameValueCollection form)
        {
            int tournament = Int(form["t"]), missionType = Int(form["mt"]);
            PvpRun run = _state.PvpRuns.Find(r => r.UserID == me.ID && r.Tournament == tournament && r.MissionType == missionType);
            if (run == null)
                _state.PvpRuns.Add(run = new PvpRun { UserID = me.ID, Tournament = tournament, MissionType = missionType });
            foreach (string key in new[] { "ms", "a", "n", "gt", "vip", "vd", "wd", "vp", "tl" })
                run.Fields[key] = form[key] ?? "";
            float score;
            float.TryParse(form["sc"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out score);
            _state.PvpScores[tournament + ":" + me.ID] = score;
            return new JsonObject();
        }

        JsonNode LeagueScores(Player me, NameValueCollection form, bool send)
        {
            Dictionary<int, int> scores;
            if (!_state.LeagueScores.TryGetValue(Int(form["l"]), out scores))
                _state.LeagueScores[Int(form["l"])] = scores = new Dictionary<int, int>();
            if (send)
            {
                scores[me.ID] = Math.Max(Int(form["s"]), scores.ContainsKey(me.ID) ? scores[me.ID] : 0);
                return new JsonObject();
            }
            JsonArray ranks = new JsonArray();
            List<KeyValuePair<int, int>> order = new List<KeyValuePair<int, int>>(scores);
            order.Sort((a, b) => b.Value.CompareTo(a.Value));
            foreach (KeyValuePair<int, int> kv in order)
            {
                Player p = _state.Players[kv.Key];
                ranks.Add(new JsonObject { ["uid"] = kv.Key, ["name"] = p.Record.ContainsKey("n") ? p.Record["n"] : "", ["av"] = p.Record.ContainsKey("av") ? p.Record["av"] : "0", ["score"] = kv.Value });
            }
            return new JsonObject { ["league"] = 1, ["ranks"] = ranks };
        }

        float PvpScore(int tournament, int userID)
        {
            float s;
            return _state.PvpScores.TryGetValue(tournament + ":" + userID, out s) ? s : 0;
        }

        JsonObject PvpPlayer(PvpRun run, int position)
        {
            JsonObject p = new JsonObject { ["uid"] = run.UserID, ["sc"] = PvpScore(run.Tournament, run.UserID), ["pos"] = position };
            foreach (KeyValuePair<string, string> f in run.Fields)
                p[f.Key] = f.Value;
            return p;
        }

        /// <summary>Other players' runs of the tournament's mission type, the closest scores first;
        /// with fewer than three, the player's own earlier run is raced too. A win brings 30 to 50
        /// points over an opponent's score ratio, a loss costs 20.</summary>
        JsonNode PvpOpponents(Player me, NameValueCollection form)
        {
            int tournament = Int(form["t"]), missionType = Int(form["mt"]);
            float mine = PvpScore(tournament, me.ID);
            List<PvpRun> runs = _state.PvpRuns.FindAll(r => r.Tournament == tournament && r.MissionType == missionType && r.UserID != me.ID);
            runs.Sort((a, b) => Math.Abs(PvpScore(tournament, a.UserID) - mine).CompareTo(Math.Abs(PvpScore(tournament, b.UserID) - mine)));
            if (runs.Count < 3)
                runs.AddRange(_state.PvpRuns.FindAll(r => r.Tournament == tournament && r.MissionType == missionType && r.UserID == me.ID));
            JsonArray op = new JsonArray();
            for (int i = 0; i < runs.Count && i < 3; i++)
            {
                JsonObject p = PvpPlayer(runs[i], 0);
                float ratio = (PvpScore(tournament, runs[i].UserID) + 100f) / (mine + 100f);
                p["ws"] = (int)Math.Clamp(40f * ratio, 30f, 50f);
                p["ls"] = -20;
                op.Add(p);
            }
            return new JsonObject { ["op"] = op };
        }

        List<KeyValuePair<int, float>> PvpStandings(int tournament)
        {
            List<KeyValuePair<int, float>> list = new List<KeyValuePair<int, float>>();
            foreach (KeyValuePair<string, float> s in _state.PvpScores)
            {
                string[] k = s.Key.Split(':');
                if (Int(k[0]) == tournament)
                    list.Add(new KeyValuePair<int, float>(Int(k[1]), s.Value));
            }
            list.Sort((a, b) => b.Value.CompareTo(a.Value));
            return list;
        }

        JsonNode PvpTopPlayers(NameValueCollection form)
        {
            int tournament = Int(form["t"]);
            List<KeyValuePair<int, float>> standings = PvpStandings(tournament);
            JsonArray tp = new JsonArray();
            for (int i = 0; i < standings.Count && i < Math.Max(1, Int(form["c"])); i++)
            {
                PvpRun run = _state.PvpRuns.Find(r => r.Tournament == tournament && r.UserID == standings[i].Key);
                if (run != null)
                    tp.Add(PvpPlayer(run, i + 1));
            }
            return new JsonObject { ["tp"] = tp };
        }

        /// <summary>The player's place (0 unranked) and the player count of every tournament played.</summary>
        JsonNode PvpPositions(Player me)
        {
            HashSet<int> tournaments = new HashSet<int>();
            foreach (PvpRun r in _state.PvpRuns)
                tournaments.Add(r.Tournament);
            JsonArray pos = new JsonArray();
            foreach (int t in tournaments)
            {
                List<KeyValuePair<int, float>> standings = PvpStandings(t);
                pos.Add(new JsonObject { ["t"] = t, ["pos"] = standings.FindIndex(s => s.Key == me.ID) + 1, ["pc"] = standings.Count });
            }
            return new JsonObject { ["pos"] = pos };
        }

        // The client's eServerSocketCommands, GuildWarEvent_Message and eGuildWarUpdateCommand.
        const int SocketEventOn = 2, SocketEventOff = 3, SocketWarUpdate = 4, SocketEventUpdate = 6, SocketWarOn = 7, SocketWarOff = 8,
            EventMatchmaking = 3, EventMatchmakingCancelled = 4, EventWarStart = 5, EventWarFinished = 6,
            WarGuildChanged = 1, WarBuildingChanged = 3, WarPlayerChanged = 5, WarLogArrived = 8;
        readonly List<Listener> _listeners = new List<Listener>();
        /// <summary>What the request being answered changed, pushed once the lock is released.</summary>
        readonly List<SocketFrame> _pushes = new List<SocketFrame>();

        /// <summary>A frame {cmd, p: {"1": entry, "2": …}} for the guild's listeners, each entry {icmd, data}.</summary>
        void Push(int guildID, int cmd, params JsonObject[] entries)
        {
            JsonObject p = new JsonObject();
            for (int i = 0; i < entries.Length; i++)
                p[(i + 1).ToString()] = entries[i];
            _pushes.Add(new SocketFrame { GuildID = guildID, Cmd = cmd, Frame = new JsonObject { ["cmd"] = cmd, ["p"] = p }.ToJsonString() });
        }

        /// <summary>Event news for the guild, as GuildWarEventManager reads it: "guild$date$event (the war for a war's start and end)$message".</summary>
        void PushEvent(int guildID, int message, int id)
        {
            Push(guildID, SocketEventUpdate, new JsonObject { ["icmd"] = message, ["data"] = guildID + "$" + Date(DateTime.UtcNow) + "$" + id + "$" });
        }

        async Task Send(List<SocketFrame> pushes)
        {
            foreach (SocketFrame push in pushes)
            {
                List<Listener> to;
                lock (_listeners)
                    to = _listeners.FindAll(l => (push.Cmd == SocketEventUpdate ? l.Events : l.War).Contains(push.GuildID));
                byte[] frame = Encoding.UTF8.GetBytes(push.Frame);
                foreach (Listener l in to)
                {
                    await l.Sending.WaitAsync();
                    try { await l.Socket.SendAsync(new ArraySegment<byte>(frame), WebSocketMessageType.Text, true, CancellationToken.None); }
                    catch (Exception e) { Console.WriteLine("Guild-war socket: " + e.Message); }
                    finally { l.Sending.Release(); }
                }
            }
        }

        /// <summary>The guild-war channel: the client connects (cmd 1), listens on or off per guild (2/3 events,
        /// 7/8 war) and keeps alive (5); what the stand-in's answers change is pushed to the guild's listeners.</summary>
        async Task GuildWarSocket(Listener listener)
        {
            WebSocket ws = listener.Socket;
            byte[] buffer = new byte[8192];
            MemoryStream message = new MemoryStream();
            lock (_listeners)
                _listeners.Add(listener);
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult res = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (res.MessageType == WebSocketMessageType.Close)
                    {
                        await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        break;
                    }
                    message.Write(buffer, 0, res.Count);
                    if (!res.EndOfMessage)
                        continue;
                    JsonNode msg = JsonNode.Parse(Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                    int cmd = msg?["cmd"] != null ? (int)msg["cmd"] : 0, guildID = msg?["g"] != null ? (int)msg["g"] : 0;
                    lock (_listeners)
                    {
                        if (cmd == SocketEventOn) listener.Events.Add(guildID);
                        if (cmd == SocketEventOff) listener.Events.Remove(guildID);
                        if (cmd == SocketWarOn) listener.War.Add(guildID);
                        if (cmd == SocketWarOff) listener.War.Remove(guildID);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Guild-war socket: " + e.Message);
            }
            lock (_listeners)
                _listeners.Remove(listener);
        }
    }
}
