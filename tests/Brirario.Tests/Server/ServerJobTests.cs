using System.Collections;
using System.Linq;
using Brirario.Game.ResourceManaging;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Server
{
    // The client's server steps against the game-server stand-in: connect, then what grants, spends, sells and donates.
    public class ServerJobTests
    {
        /// <summary>A new player (or the player of that ID again) on a fresh device: the scene's camera, GUI (its screens as
        /// the start's scenes hold them), sounds and game root, then the program's connect chain to the end.</summary>
        internal static void Connected(int userID = -1)
        {
            TestWorld.StartServer();
            TestWorld.NewEngine();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            global::Start.Scenes.Screens();
            global::Start.Scenes.Gui();
            new GameObject("SoundManager").AddComponent<SoundManager>();
            global::Start.Scenes.Prefabs(new GameObject("Game").AddComponent<CGame>().storage);
            LogIn(userID);
        }

        /// <summary>The program's connect chain to the end on the scene made so far, for a new player (or the player of that
        /// ID again) on this fresh device, until what the login sent has been answered: the inbox, the guild-war events and,
        /// for a new account, its local profile and inventory uploaded. The server answers requests in any order, and the
        /// upload's reply sets the amounts it was sent with, so a test's own request waits until it is through.</summary>
        internal static void LogIn(int userID = -1)
        {
            User.LoadData();
            if (userID > 0)
                User.Me.ID = userID;
            TestWorld.Step();
            bool connected = false;
            CGame.Instance.StartCoroutine(Then(ServerCommunication.Instance.Connect(), () => connected = true));
            Assert.True(TestWorld.StepUntil(() => connected, 2000));
            string[] sent = userID > 0 ? new[] { "MESSAGESYSTEM_GetMessages", "GUILDWAR_EVENT_GetAllEventInfo" }
                : new[] { "MESSAGESYSTEM_GetMessages", "GUILDWAR_EVENT_GetAllEventInfo", "GAME_UpdateUser", "GAME_SendMyOldFullInventory" };
            Assert.True(TestWorld.StepUntil(() => System.Array.TrueForAll(sent, TestWorld.Replies.Contains), 2000), string.Join(", ", TestWorld.Replies));
        }

        static IEnumerator Then(IEnumerator first, System.Action done)
        {
            yield return first;
            done();
        }

        static DReward Of(eItemID item, int amount)
        {
            DReward reward = new DReward();
            reward.AddItem(new DItem(item), amount);
            return reward;
        }

        static UserInventory Inventory
        {
            get { return User.Me.Inventory; }
        }

        [Fact]
        public void ConnectReachesLoggedIn()
        {
            Connected();
            Assert.True(User.Me.ID > 0);
            Assert.True(User.IsLogInFinished);
            Assert.NotNull(ServerCommunication.accessToken);
            Assert.True(ServerCommunication.Instance.hasValidServerTime);
            Assert.True(Brirario.Game.ResourceManaging.AssetBundleManager.initied);

            // The same player on another device: the login reply's record sets the inventory.
            int id = User.Me.ID, gold = Inventory.Get(eItemID.gold);
            bool paid = false;
            Inventory.ConsumeItem(Of(eItemID.gold, 1), p => Then(Empty(), () => paid = true), null, "test");
            Assert.True(TestWorld.StepUntil(() => paid));
            Connected(id);
            Assert.Equal(id, User.Me.ID);
            Assert.Equal(gold - 1, Inventory.Get(eItemID.gold));
        }

        [Fact]
        public void RewardSetsTheServersNewAmount()
        {
            Connected();
            int before = Inventory.Get(eItemID.token_vehicle_bronze);

            Inventory.AddReward(Of(eItemID.token_vehicle_bronze, 2), 0, 0, null, null, eRewardType.GamelogicReward);

            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.token_vehicle_bronze) == before + 2));
        }

        [Fact]
        public void ConsumeThePlayerCannotPayCallsOnFailed()
        {
            Connected();
            int gold = Inventory.Get(eItemID.gold);
            Assert.True(gold > 0);
            string failed = null;
            bool paid = false;

            Inventory.ConsumeItem(Of(eItemID.gold, 1), p => Then(Empty(), () => paid = true), null, "test");
            Assert.True(TestWorld.StepUntil(() => paid));
            Assert.Equal(gold - 1, Inventory.Get(eItemID.gold));

            Inventory.ConsumeItem(Of(eItemID.gold, gold), null, e => failed = e, "test");
            Assert.True(TestWorld.StepUntil(() => failed != null));
            Assert.Equal(gold - 1, Inventory.Get(eItemID.gold));
        }

        [Fact]
        public void SellPaysTheBalancePriceAndRefusesWhatIsNotHeld()
        {
            Connected();
            Inventory.AddReward(Of(eItemID.token_vehicle_bronze, 1), 0, 0, null, null, eRewardType.GamelogicReward);
            int tokens = Inventory.Get(eItemID.token_vehicle_bronze);
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.token_vehicle_bronze) > tokens));
            tokens = Inventory.Get(eItemID.token_vehicle_bronze);
            int coins = Inventory.Get(eItemID.coin);
            bool sold = false;
            string failed = null;

            Inventory.SellItem(new DItem(eItemID.token_vehicle_bronze), 1, null, p => Then(Empty(), () => sold = true));
            Assert.True(TestWorld.StepUntil(() => sold));
            Assert.Equal(tokens - 1, Inventory.Get(eItemID.token_vehicle_bronze));
            Assert.Equal(coins + 100, Inventory.Get(eItemID.coin)); // balance: token_vehicle_bronze sells for 100

            Inventory.SellItem(new DItem(eItemID.token_vehicle_bronze), tokens, e => failed = e, null);
            Assert.True(TestWorld.StepUntil(() => failed != null));
            Assert.Equal(tokens - 1, Inventory.Get(eItemID.token_vehicle_bronze));
        }

        [Fact]
        public void DonateMovesCoinsToTheGuildAndRefusesWhatIsNotHeld()
        {
            Connected();
            int coins = Inventory.Get(eItemID.coin);
            bool donated = false;
            string failed = null;

            Inventory.DonateToGuild(77, Of(eItemID.coin, 10), null, p => Then(Empty(), () => donated = true));
            Assert.True(TestWorld.StepUntil(() => donated));
            Assert.Equal(coins - 10, Inventory.Get(eItemID.coin));

            Inventory.DonateToGuild(77, Of(eItemID.coin, coins), e => failed = e, null);
            Assert.True(TestWorld.StepUntil(() => failed != null));
            Assert.Equal(coins - 10, Inventory.Get(eItemID.coin));
        }

        [Fact]
        public void APackTheConnectLoadedGivesItsAssetsAgainAfterALoadFromIt()
        {
            Connected();
            Texture2D first = null, second = null;

            CGame.Instance.StartCoroutine(Then(AssetBundleManager.LoadResourceAsync<Texture2D>("basic", "world", t => first = t),
                () => CGame.Instance.StartCoroutine(AssetBundleManager.LoadResourceAsync<Texture2D>("basic", "world", t => second = t))));
            Assert.True(TestWorld.StepUntil(() => first != null && second != null, 30));
        }

        [Fact]
        public void ALoadFromAPackTheConnectDidNotLoadFailsEachTimeItIsAsked()
        {
            Connected();

            CGame.Instance.StartCoroutine(AssetBundleManager.LoadResourceAsync<Vehicle>("hotrod", "hotrod_parts", null));
            CGame.Instance.StartCoroutine(AssetBundleManager.LoadResourceAsync<Vehicle>("hotrod", "hotrod_parts", null));
            TestWorld.Step(30);
            Assert.Equal(2, TestWorld.Exceptions.Count(e => e.Contains("hotrod_parts")));
            Assert.False(AssetBundleManager.IsAssetLoading("hotrod_parts", "hotrod"));
        }

        static IEnumerator Empty()
        {
            yield break;
        }
    }
}
