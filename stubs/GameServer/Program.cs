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

    public class State
    {
        public int NextID { get; set; } = 1;
        public Dictionary<int, Player> Players { get; set; } = new Dictionary<int, Player>();
        public Dictionary<int, Dictionary<string, Row>> Guilds { get; set; } = new Dictionary<int, Dictionary<string, Row>>();
        public Dictionary<string, Transaction> Transactions { get; set; } = new Dictionary<string, Transaction>();
    }

    public class Server
    {
        // The client's numbers (003 DradeLix.Enums.eServerCommands and the 004 command enums).
        const int ItemVehicle = 2, ItemWeapon = 3, ItemCoin = 0, ItemVehiclePart = 401;
        // eErrorCodes: userNotFound (top-level errorCode); gameDataCannotUpdate and InsufficientResources (a command's data.error).
        const int ErrUserNotFound = 12, ErrCannotUpdate = 19, ErrInsufficientResources = 109;

        readonly object _lock = new object();
        readonly string _saveFile;
        readonly string _balance;
        readonly Dictionary<string, int> _sellPrices = new Dictionary<string, int>();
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

        /// <summary>Item sell prices (in coins) from the balance's item section, as ItemDatas.LoadBalance reads it.</summary>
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
                    await GuildWarSocket((await ctx.AcceptWebSocketAsync(null)).WebSocket);
                    return;
                }

                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                NameValueCollection form = HttpUtility.ParseQueryString(body);
                form.Add(ctx.Request.QueryString);
                byte[] reply;
                lock (_lock)
                {
                    reply = Answer(form);
                    if (_saveFile != null)
                        File.WriteAllText(_saveFile, JsonSerializer.Serialize(_state));
                }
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
                data = UserRecord(me);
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
                case 1046: // GAME_GetAvailableAssetBundles: none.
                    return new JsonObject { ["asset_bundles"] = new JsonArray() };
                case 1034: // GAME_GetUserInfo
                    Player other;
                    return _state.Players.TryGetValue(Int(form["uid"]), out other) ? UserRecord(other) : null;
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
                    return Consume(Guild(form["guildID"]), form["items"], out _);
                case 3042: // GUILD_AddItem
                    return new JsonObject { ["git"] = Add(Guild(form["guildID"]), form["it"]) };
                case 3044: // GUILD_BuyGuildItem: the guild pays the price, then gets the items.
                    bool paid;
                    JsonArray price = Consume(Guild(form["guildID"]), form["price"], out paid);
                    return new JsonObject { ["git"] = paid ? Add(Guild(form["guildID"]), form["items"]) : price };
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
                case 2501: // MESSAGESYSTEM_GetMessages: no messages.
                    return new JsonObject();
                case 2502: // MESSAGESYSTEM_ReadMessage
                    return new JsonObject { ["msgID"] = Int(form["msgID"]) };
                case 3025: // GUILD_ChatSendMessage
                case 3026: // GUILD_ChatGetMessages
                    return new JsonObject { ["c"] = 1, ["ms"] = new JsonArray() };
                case 5006: // GUILDWAR_EVENT_GetAllEventInfo: no event.
                    return new JsonObject { ["actual"] = null, ["last"] = null, ["next"] = null };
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
            JsonArray it = Consume(me.Items, form["items"], out paid);
            if (!paid)
                return new JsonObject { ["error"] = ErrInsufficientResources };
            return new JsonObject { ["it"] = it, ["git"] = Add(Guild(form["gid"]), form["items"]) };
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

        /// <summary>The guild-war channel: the client connects (cmd 1), listens on or off per guild (2/3 events,
        /// 7/8 war) and keeps alive (5). The stand-in holds no war, so it reads them and has nothing to push.</summary>
        static async Task GuildWarSocket(WebSocket ws)
        {
            byte[] buffer = new byte[8192];
            try
            {
                while (ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult res = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (res.MessageType == WebSocketMessageType.Close)
                        await ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Guild-war socket: " + e.Message);
            }
        }
    }
}
