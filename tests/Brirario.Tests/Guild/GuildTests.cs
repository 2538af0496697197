/*
 * Runs the guild features end to end through the client's own managers and screens: each test logs
 * in players, calls GuildManager, ChatManager or the guild pages, and steps the engine until the
 * server's reply shows up in User.Me or the managers. LogIn, CreateGuild and Join build the shared
 * setup. Join switches the session to the leader to accept a pending request and then back to the
 * asker, so later code acts as whoever logged in last. Type and Tap pair a tap with a couple of
 * engine steps, so a page's handler has run before the next assertion.
 */
using System;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Guild
{
    // Jobs 43-47: find, join and create a guild, its chat, cash donations and token requests, against the stand-in.
    public class GuildTests
    {
        /// <summary>Logs in through the program's connect chain on a scene with the game root and the GUI root: a new
        /// player, or the player of that ID again. Answers the player's ID.</summary>
        internal static int LogIn(int userID = -1)
        {
            // With the default -1 a new player is made. Passing an earlier ID logs that player in
            // again, which is how the tests move between players; User.Me then belongs to that
            // login.
            Server.ServerJobTests.Connected(userID);
            return User.Me.ID;
        }

        internal static string UniqueName(string prefix)
        {
            // Pads the prefix with hex digits of a fresh GUID up to 16 characters. For example,
            // "Wolf" takes 12 digits. The GUID gives 32 digits, so any prefix of 0 to 16
            // characters fits, and a longer prefix makes the Substring length negative, which
            // throws.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 16 - prefix.Length);
        }

        /// <summary>The player's new guild, made through GuildManager.</summary>
        internal static global::Guild CreateGuild(string name)
        {
            // Completion is detected by polling User.Me.guildData for this name, not through the
            // callback argument, which is passed as null.
            GuildManager.CreateGuild(name, "TAG", "", 0, 0, null);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData != null && User.Me.guildData.name == name));
            return User.Me.guildData;
        }

        /// <summary>The player asks to join; the leader accepts; the player logs in again as a member.</summary>
        internal static int Join(int leaderID, int guildID)
        {
            // Taken before LogIn(leaderID) replaces User.Me, because the leader must accept this
            // ID.
            int me = User.Me.ID;
            GuildManager.RequestGuildMembership(guildID);
            // Gives the request time to reach the server before the session changes player.
            TestWorld.Step(20);
            LogIn(leaderID);
            // Read again until the request has arrived.
            int frame = 0;
            // && binds tighter than ||. On frames 0, 30, 60 and so on, Read() asks for the guild
            // again and returns false, so the wait ends only when membershipRequests lists the
            // asker.
            Assert.True(TestWorld.StepUntil(() => (frame++ % 30 == 0 && Read()) || User.Me.guildData != null && User.Me.guildData.membershipRequests != null
                && User.Me.guildData.membershipRequests.Exists(r => r.userID == me)));
            GuildManager.RespondToGuildMembershipRequest(me, true);
            // Waits until the leader's copy of the guild holds the asker, so the acceptance has
            // landed before switching back.
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData.IsUserInGuild(me)));
            // Logging in again makes User.Me the asker, so GuildID is read from the member's own
            // login data.
            LogIn(me);
            Assert.Equal(guildID, User.Me.GuildID);
            return me;
        }

        /// <summary>Coins for the player; answers the player's coins then.</summary>
        static int GiveCoins(int amount)
        {
            // Answers the whole coin count after the grant, not the amount granted.
            Player.GarageJobTests.Grant(Player.GarageJobTests.Of(eItemID.coin, amount));
            return User.Me.Inventory.Get(eItemID.coin);
        }

        /// <summary>
        /// Returns false so the tap can sit inside a StepUntil predicate as a side effect without
        /// ending the wait.
        /// </summary>
        static bool TapRow(GUI_ItemDisplay row)
        {
            TestWorld.Tap(row.btn);
            return false;
        }

        /// <summary>
        /// Like TapRow, returns false so it can be polled inside a wait condition.
        /// </summary>
        static bool Read()
        {
            GuildManager.GetUsersGuild(true, true);
            return false;
        }

        /// <summary>Taps a field of a page, types the text into the keyboard it opens and closes it.</summary>
        static void Type(Transform field, string text)
        {
            TestWorld.Tap(field);
            Assert.True(TestWorld.StepUntil(() => TouchScreenKeyboard.visible));
            TouchScreenKeyboard.current.text = text;
            // Setting the keyboard inactive closes it; the two steps after that let the field take
            // the typed text.
            TouchScreenKeyboard.current.active = false;
            TestWorld.Step(2);
        }

        static void Tap(Transform button)
        {
            TestWorld.Tap(button);
            TestWorld.Step(2);
        }

        [Fact]
        public void CreatePageRefusesAShortNameThenMakesThePlayerLeaderForTheCoinPrice()
        {
            LogIn();
            // The count before any grant. If the player starts with c coins, the grant at
            // GiveCoins makes c plus the price, and a creation that charges the price brings the
            // count back to c.
            int coins = User.Me.Inventory.Get(eItemID.coin);
            // The guild screen's create tab, as the scene holds it, with its region list.
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_Guild>(2));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Guild_CreatePage>() != null && gui.Get<GUI_Guild>().inputEnabled));
            GUI_Guild_CreatePage page = gui.Get<GUI_Guild_CreatePage>();
            Assert.DoesNotContain(TestWorld.Exceptions, e => e.Contains("GUI_CountrySelector"));

            // A two-letter name is expected to raise the page's "too short" error without creating
            // a guild.
            Type(page.btn_name, "ab");
            Type(page.btn_tag, "TAG");
            Tap(page.btn_create.btn);
            Assert.True(page.go_error.activeSelf);
            Assert.Contains("too short", page.lbl_error.text);
            Assert.Null(User.Me.guildData);

            // Short of the price: nothing is asked of the server.
            string name = UniqueName("Wolf");
            Type(page.btn_name, name);
            Tap(page.btn_create.btn);
            // Ten steps give any reply time to arrive before asserting that no guild was made.
            TestWorld.Step(10);
            Assert.Null(User.Me.guildData);

            GiveCoins(GameDatas.GUILD_CREATION_COIN_PRICE);
            Tap(page.btn_create.btn);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData != null && User.Me.Inventory.Get(eItemID.coin) == coins));
            Assert.Equal(name, User.Me.guildData.name);
            Assert.Equal("TAG", User.Me.guildData.abbrev);
            Assert.Equal((int)eGuildRank.Leader, User.Me.GuildRank);
        }

        [Fact]
        public void SearchFindsTheGuildAndTheLeaderAcceptsTheRequest()
        {
            int leader = LogIn();
            string name = UniqueName("Crow");
            int guildID = CreateGuild(name).id;

            // A second new player, who searches for the leader's guild and joins it.
            int member = LogIn();
            // The guild screen's first tab shows the guilds the server recommends on its cards.
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_Guild>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Guild_RecommendationPage>() != null && gui.Get<GUI_Guild_RecommendationPage>().guildCards[0].gameObject.activeSelf));
            Assert.NotEqual("", gui.Get<GUI_Guild_RecommendationPage>().guildCards[0].lbl_guildName.text);
            // Cleared so the wait below can end only on this search's reply, not on an older list.
            GuildManager.searchGuilds = null;
            // The first 10 characters of the 16-character name, for example "Crow" plus six hex
            // digits, still single out this guild.
            GuildManager.SearchForGuild(name.Substring(0, 10), 0, 10, 0, "name", 0);
            Assert.True(TestWorld.StepUntil(() => GuildManager.searchGuilds != null));
            Assert.Contains(GuildManager.searchGuilds, g => g.id == guildID && g.name == name);

            Join(leader, guildID);
            // Read again with members, so the count of 2 is the leader and the new member.
            GuildManager.GetUsersGuild(true);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData != null && User.Me.guildData.members != null));
            Assert.Equal((int)eGuildRank.Member, User.Me.GuildRank);
            Assert.Equal(2, User.Me.guildData.members.Count);
        }

        [Fact]
        public void ChatPageSendsNoEmptyLineAndALongLineCutTo128IsReadBackAndItsButtonAsksForTokens()
        {
            LogIn();
            CreateGuild(UniqueName("Chat"));
            // The guild screen's chat tab, as the scene holds it.
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_MyGuild>(1));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyGuild_ChatPage>() != null && gui.Get<GUI_MyGuild>().inputEnabled));
            GUI_MyGuild_ChatPage page = gui.Get<GUI_MyGuild_ChatPage>();
            long last = ChatManager.GetLastChatMessageID(eChatChannel.guild);

            // The input line is still empty here, so after ten steps the last guild message ID
            // must be unchanged.
            Tap(page.btn_Send);
            TestWorld.Step(10);
            Assert.Equal(last, ChatManager.GetLastChatMessageID(eChatChannel.guild));

            // 32 hex digits plus 120 x's make 152 characters. The expected cut to 128 keeps all 32
            // digits and 96 x's, so the line can be matched in the channel.
            string line = Guid.NewGuid().ToString("N") + new string('x', 120);
            Type(page.btn_inputLine, line);
            Tap(page.btn_Send);
            Assert.True(TestWorld.StepUntil(() => ChatManager.GetChannel(eChatChannel.guild).Exists(m => m.message == line.Substring(0, 128))));
            Assert.Equal(User.Me.ID, ChatManager.GetChannel(eChatChannel.guild).Find(m => m.message == line.Substring(0, 128)).userID);
            Assert.True(TestWorld.StepUntil(() => page.scrollList.container.GetComponentsInChildren<GUI_ChatLine>().Length > 0));

            // The request button offers the five tokens; the fourth is the weapon token, asked for the guild.
            Assert.True(TestWorld.StepUntil(() => page.btn_tokenRequest.gameObject.activeSelf));
            Tap(page.btn_tokenRequest);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyGuild_RequestItemsPopup>() != null && gui.Get<GUI_MyGuild_RequestItemsPopup>().inputEnabled));
            GUI_MyGuild_RequestItemsPopup popup = gui.Get<GUI_MyGuild_RequestItemsPopup>();
            // Index 3 is the fourth token button.
            Tap(popup.btn_tokens[3]);
            Tap(popup.btn_send);
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.Contains("GUILD_RequestResource")));
            // The same call form is used before every read of tokenRequests in these tests.
            GuildManager.GetUsersGuild(false, false, true);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData.tokenRequests != null && User.Me.guildData.tokenRequests.Exists(t => t.requesterID == User.Me.ID
                && t.type == eItemID.token_weapon_bronze)));
        }

        [Fact]
        public void DonatedCashMovesToTheGuildAndMoreThanOwnedIsRefused()
        {
            LogIn();
            global::Guild guild = CreateGuild(UniqueName("Cash"));
            // Coins after the grant. After donating 200, the player must hold before - 200 and the
            // guild exactly 200.
            int before = GiveCoins(500);

            DReward gift = new DReward();
            gift.AddItem(new DItem(eItemID.coin), 200);
            bool refused = false;
            // The refused flag is not checked after this first donation; it matters only for the
            // one below.
            User.Me.Inventory.DonateToGuild(guild.id, gift, e => refused = true, null);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.coin) == before - 200 && User.Me.guildData.Inventory.Get(eItemID.coin) == 200));

            DReward tooMuch = new DReward();
            // Asks for the whole earlier count, more than the before - 200 left. The error
            // callback must fire and both balances stay as they were.
            tooMuch.AddItem(new DItem(eItemID.coin), before);
            User.Me.Inventory.DonateToGuild(guild.id, tooMuch, e => refused = true, null);
            Assert.True(TestWorld.StepUntil(() => refused));
            Assert.Equal(before - 200, User.Me.Inventory.Get(eItemID.coin));
            Assert.Equal(200, User.Me.guildData.Inventory.Get(eItemID.coin));
        }

        [Fact]
        public void GuildStoreListsTheGuildsItemsForSaleAndATapBuysOneWithTheGuildsCash()
        {
            LogIn();
            global::Guild guild = CreateGuild(UniqueName("Shop"));
            GiveCoins(1000);
            // Funds the guild with exactly 1000 coins, so a single 1000-coin purchase should leave
            // it at 0.
            User.Me.Inventory.DonateToGuild(guild.id, Player.GarageJobTests.Of(eItemID.coin, 1000), null, null);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData.Inventory.Get(eItemID.coin) == 1000));

            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_MyGuild>(2));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyGuild_StorePage>() != null && gui.Get<GUI_MyGuild>().inputEnabled));
            // The balance's guild-war items cost 1000 coins each; the guild holds none yet. The first listed:
            DItem item = new DItem(eItemID.guild_war_defensePercentage, 1);
            GUI_ItemList_Component list = gui.Get<GUI_MyGuild_StorePage>().slot.itemListComp;
            Assert.NotNull(list.GetItemComponent(item));
            // The list is laid out again when the guild's store arrives, so a row tapped as that happens is tapped again.
            int frame = 0;
            // The wait ends once the buy popup accepts input. While no popup is open, the row is
            // tapped on every 30th frame; TapRow returns false, so tapping alone never ends the
            // wait.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Inventory_BuyItemPopup>() != null && gui.Get<GUI_Inventory_BuyItemPopup>().inputEnabled
                || gui.Get<GUI_Inventory_BuyItemPopup>() == null && frame++ % 30 == 0 && TapRow(list.GetItemComponent(item))));
            Tap(gui.Get<GUI_Inventory_BuyItemPopup>().btn_buy.btn);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Inventory_BuyItemPopup>() == null));
            GuildManager.GetUsersGuild(false);
            // Read again because the purchase is paid from the guild's inventory, not the
            // player's.
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData.Inventory.Get(item) == 1 && User.Me.guildData.Inventory.Get(eItemID.coin) == 0));
        }

        [Fact]
        public void RequestedTokensSentByAMemberAreRedeemedOnce()
        {
            int leader = LogIn();
            int guildID = CreateGuild(UniqueName("Tokn")).id;
            // The leader gets 10 bronze weapon tokens to grant from.
            Player.GarageJobTests.Grant(Player.GarageJobTests.Of(eItemID.token_weapon_bronze, 10));

            LogIn();
            int member = Join(leader, guildID);
            // The member asks for 3 of the leader's tokens.
            GuildManager.RequestResource(eItemID.token_weapon_bronze, guildID, 3);
            // The next request waits for the token timer (the chat page's request button is off until it runs out).
            Assert.True(TestWorld.StepUntil(() => GuildManager.guildTimers != null && GuildManager.guildTimers.Exists(t => t.type == eGuildTimer.token && !t.Expired())));

            LogIn(leader);
            GuildManager.GetUsersGuild(false, false, true);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData != null && User.Me.guildData.tokenRequests != null
                && User.Me.guildData.tokenRequests.Exists(t => t.requesterID == member)));
            GuildTokenRequest request = User.Me.guildData.tokenRequests.Find(t => t.requesterID == member);
            GuildManager.SendResource(guildID, request.id, request.amount);
            // 10 - 3 = 7 shows the leader paid exactly the requested amount.
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.token_weapon_bronze) == 7));

            LogIn(member);
            GuildManager.GetUsersGuild(false, false, true);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData != null && User.Me.guildData.tokenRequests != null));
            request = User.Me.guildData.tokenRequests.Find(t => t.requesterID == member);
            // Set by SendResource; the member sees the leader as granter before redeeming.
            Assert.Equal(leader, request.granterID);
            GuildManager.RedeemResource(guildID, request);
            // The member's count reaches 3, the amount the leader sent.
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.token_weapon_bronze) == 3));
            // Two more steps let any late handler throw before Exceptions is checked.
            TestWorld.Step(2);
            Assert.Empty(TestWorld.Exceptions);
        }
    
        [Fact]
        public void LeaderSetsTheMessageAMemberMayNotRenameAndLeaves()
        {
            int leader = LogIn();
            global::Guild guild = CreateGuild(UniqueName("Lead"));
            bool updated = false;
            // GuildManager holds the callback, so it is cleared after use to keep later calls from
            // writing into this test's local.
            GuildManager.MessageUpdatedCallback = () => updated = true;
            GuildManager.UpdateMOTD(guild.id, "Meet at noon");
            Assert.True(TestWorld.StepUntil(() => updated));
            GuildManager.MessageUpdatedCallback = null;
            Assert.Equal("Meet at noon", User.Me.guildData.message);

            LogIn();
            Join(leader, guild.id);
            GuildManager.GetUsersGuild(false);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData != null));
            bool edited = false;
            GuildManager.EditGuildCallback = () => edited = true;
            GuildManager.UpdateName(guild.id, "Renamed");
            // The callback is awaited even though the rename is refused; the name check below
            // shows that a member cannot rename.
            Assert.True(TestWorld.StepUntil(() => edited));
            GuildManager.EditGuildCallback = null;
            Assert.Equal(guild.name, User.Me.guildData.name);

            GuildManager.LeaveGuild(guild.id, User.Me.ID);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData == null));
            // After leaving, both the guild data and the guild ID are cleared.
            Assert.Equal(0, User.Me.GuildID);
            LogIn(leader);
            GuildManager.GetUsersGuild(true);
            Assert.True(TestWorld.StepUntil(() => User.Me.guildData != null && User.Me.guildData.members != null));
            // Only the leader is left once the member has gone.
            Assert.Single(User.Me.guildData.members);
        }

        [Fact]
        public void GlobalChatLineIsReadByAPlayerOfAnotherGuild()
        {
            LogIn();
            CreateGuild(UniqueName("Glob"));
            string line = "all " + Guid.NewGuid().ToString("N");
            ChatManager.SendChatMessage(line, eChatMessageType.normal, false, eChatChannel.global);
            // Waits for the send's reply before switching players, so the line is on the server
            // before the other player reads.
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.Contains("GUILD_ChatSendMessage")));

            // A second new player in a different guild, to show the global channel crosses guilds.
            LogIn();
            CreateGuild(UniqueName("Othr"));
            // Emptied first, so a match can come only from this fetch.
            ChatManager.ClearChannel(eChatChannel.global);
            ChatManager.GetChatMessages(eChatChannel.global);
            Assert.True(TestWorld.StepUntil(() => ChatManager.GetChannel(eChatChannel.global).Exists(m => m.message == line)));
        }
    }
}
