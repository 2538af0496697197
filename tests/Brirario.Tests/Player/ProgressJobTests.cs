using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Player
{
    // The player's progress and save: each job computes from the player's own data, through the game's code, against
    // the game-server stand-in where the code asks the server.
    public class ProgressJobTests
    {
        static UserInventory Inventory
        {
            get { return User.Me.Inventory; }
        }

        /// <summary>A player the server knows: a new account uploads its first full profile and inventory after the
        /// login, so the test goes on from the same player's next login, when that is all stored.</summary>
        internal static void NewPlayer()
        {
            Server.ServerJobTests.Connected();
            Server.ServerJobTests.Connected(User.Me.ID);
        }

        [Fact]
        public void ThePlayerIsSavedEachFrameAndItsProgressGoesUpWhenTheGamePauses()
        {
            NewPlayer();
            int id = User.Me.ID;

            // The server's answer to an upload names the player as it stored the name, and that is kept.
            User.Me.Name = "Saved Player";
            User.Me.AddNameToBulk();
            AdminTool.Instance.Send_UpdateUserInfo();
            User.Me.Name = "Changed Meanwhile";
            Assert.True(TestWorld.StepUntil(() => User.Me.Name == "Saved Player"));
            TestWorld.Step();
            User.LoadData();
            Assert.Equal("Saved Player", User.Me.Name);

            DailyBonus.ChangeActualDailyBonus();
            DateTime ended = DateTime.Now.AddMinutes(-1);
            User.AddTimer(new TimerSaveData(eTimerType.bounty, 0, 0, 60f, ended.Ticks), false);
            User.completeTimerCount = 0;

            // CGame.Update marks the timer that ran out; LateUpdate writes the player once.
            TestWorld.Step();
            Assert.False(CGame.needToSaveUserData);
            Assert.True(User.GetTimerSaveData(eTimerType.bounty).isJustCompleted);
            Assert.Equal(1, User.completeTimerCount);

            // Pausing uploads the progress (the changes kept, the progress, the car and the gun, each answered): the same
            // player on another device gets the day and the timer back.
            int uploads = TestWorld.Replies.FindAll(r => r == "GAME_UpdateUser").Count;
            EngineHost.SendToAll("OnApplicationPause", true);
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.FindAll(r => r == "GAME_UpdateUser").Count == uploads + 4));
            Server.ServerJobTests.Connected(id);
            Assert.Equal(1, DailyBonus.GetActualDay());
            Assert.Equal(ended.Ticks, User.GetTimerSaveData(eTimerType.bounty).EndDate.Ticks);
        }

        [Fact]
        public void TheWarsDefendingCarsAndTheTurretPlayCountComeBackWithTheNextLogin()
        {
            NewPlayer();
            int id = User.Me.ID;

            // The guild war's defending cars as the car choice keeps them and a turret run played, sent with the full
            // upload: the same player's next login brings them back.
            User.Me.DefensiveVehicleID = 1;
            User.Me.CentralDefensiveVehicleID = 2;
            User.Me.PlayCountInTurret = 1;
            int uploads = TestWorld.Replies.FindAll(r => r == "GAME_UpdateUser").Count;
            User.Me.SendMyOldFullInfo();
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.FindAll(r => r == "GAME_UpdateUser").Count == uploads + 1));
            Server.ServerJobTests.Connected(id);
            Assert.Equal(1, User.Me.DefensiveVehicleID);
            Assert.Equal(2, User.Me.CentralDefensiveVehicleID);
            Assert.Equal(1, User.Me.PlayCountInTurret);
        }

        [Fact]
        public void TheDailyBonusIsClaimedOnceADay()
        {
            NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            int day = DailyBonus.GetActualDay();
            DReward bonus = DailyBonus.GetDailyBonus(day).GetReward();
            int coins = Inventory.Get(eItemID.coin);

            gui.StartCoroutine(gui.CheckDailyBonus());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_DailyBonus>() != null && gui.Get<GUI_DailyBonus>().inputEnabled));
            EngineHost.Tap(Path(gui.Get<GUI_DailyBonus>().btn_claim));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_DailyBonus>() == null));

            Assert.Equal(day + 1, DailyBonus.GetActualDay());
            Assert.True(DailyBonus.isActualBonusClaimed);
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.coin) == coins + bonus.GetItemAmount(eItemID.coin)));

            // Claimed today: the check shows nothing; the box runs until tomorrow, when the next bonus opens.
            gui.StartCoroutine(gui.CheckDailyBonus());
            TestWorld.Step(5);
            Assert.Null(gui.Get<GUI_DailyBonus>());
            User.CheckDailyRewardBox();
            Assert.NotNull(User.GetTimerSaveData(eTimerType.daily_reward_box));
            User.Me.LastDailyBonusSavedTimeTicks = DateTime.Now.AddDays(-1).Ticks;
            User.CheckDailyRewardBox();
            Assert.False(DailyBonus.isActualBonusClaimed);
            Assert.Null(User.GetTimerSaveData(eTimerType.daily_reward_box));
        }

        [Fact]
        public void AQuestIsClaimedOnlyWhenCompleteAndPaysItsRewardAndPrestige()
        {
            NewPlayer();
            Quest quest = QuestSystem.GetDailyQuests()[0];
            int prestige = Inventory.Get(eItemID.prestigePoint);
            Assert.True(quest.PrestigePoint > 0);

            CGame.Instance.StartCoroutine(quest.Claim());
            TestWorld.Step(3);
            Assert.False(quest.IsClaimed());

            QuestSystem.OnEvent(quest.MissionType, quest.Param);
            Assert.True(quest.IsCompleted());
            Assert.Contains(quest, QuestSystem.GetAllNotClaimedQuests());
            CGame.Instance.StartCoroutine(quest.Claim());
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.prestigePoint) == prestige + quest.PrestigePoint));
            Assert.True(quest.IsClaimed());
            Assert.DoesNotContain(quest, QuestSystem.GetAllActiveQuests());

            // The claim is in the profile: quests built anew from the balance load it back.
            QuestSystem.LoadQuests();
            Assert.DoesNotContain(QuestSystem.GetAllActiveQuests(), q => q.ID == quest.ID);
        }

        [Fact]
        public void ALootBoxOpenedInTheStoreFinishesTheDailyQuestThatCountsThem()
        {
            NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            Quest quest = QuestSystem.GetDailyQuests().Find(q => q.MissionType == Mission.eType.OpenMysteryBox);
            bool granted = false;
            Inventory.AddReward(MysteryBoxDatas.GetMysteryBoxData(1).Price, 0, 0, p => Done(() => granted = true), null, eRewardType.GamelogicReward);
            Assert.True(TestWorld.StepUntil(() => granted));

            // The quest row's go button: the store's loot boxes, where the first box is opened for gold.
            gui.StartCoroutine(quest.OnGoThere());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Store_LootboxPage>() != null && gui.Get<GUI_Store>().inputEnabled
                && gui.Get<GUI_Store_LootboxPage>().goScrollListMysteryItems.Count > 0));
            int coins = Inventory.Get(eItemID.coin), tokens = Inventory.Get(new DItem(eItemID.token_vehicle_bronze));
            EngineHost.Tap(Path(gui.Get<GUI_Store_LootboxPage>().goScrollListMysteryItems[0].btnOpen.btn));
            Assert.True(TestWorld.StepUntil(() => quest.IsCompleted()));
            // What the box held (500 coins or two tokens) is the player's.
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.coin) == coins + 500 || Inventory.Get(new DItem(eItemID.token_vehicle_bronze)) == tokens + 2));
            CGame.Instance.StartCoroutine(quest.Claim());
            Assert.True(TestWorld.StepUntil(() => quest.IsClaimed()));
        }

        [Fact]
        public void AnAchievementPaysOnceWhileItsClaimIsUnderWay()
        {
            NewPlayer();
            AchievementSystem.IncreaseValue(eAchievement.Kill_Zombie_Level1, 100000f);
            int gold = Inventory.Get(eItemID.gold);
            int reward = GameAchievement.REWARD_GOLD[0];

            CGame.Instance.StartCoroutine(AchievementSystem.ClaimReward(eAchievement.Kill_Zombie_Level1));
            CGame.Instance.StartCoroutine(AchievementSystem.ClaimReward(eAchievement.Kill_Zombie_Level1));
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(eItemID.gold) == gold + reward && !AchievementSystem.isClaiming));
            TestWorld.Step(10);

            Assert.Equal(gold + reward, Inventory.Get(eItemID.gold));
            Assert.Equal(1, AchievementSystem.GetCompletedAchievements());
            Assert.Equal(0, AchievementSystem.GetCompletedAchievements(true));
        }

        [Fact]
        public void VipPointsRaiseTheVipLevel()
        {
            NewPlayer();
            int level = VIPSystem.Instance.Level;
            int raised = 0;
            Action<int> onLevelUp = l => raised = l;
            VIPSystem.OnLevelUp += onLevelUp;
            try
            {
                User.AddVipPoint((int)VIPSystem.GetVIPLevelInfo(level + 1).pointRequirement, eRewardType.VideoReward);
                Assert.True(TestWorld.StepUntil(() => raised != 0));
            }
            finally
            {
                VIPSystem.OnLevelUp -= onLevelUp;
            }
            Assert.Equal(level + 1, raised);
            Assert.Equal(level + 1, VIPSystem.Instance.Level);

            // The level-up's timer is due at once: the popup lists the new level's benefits, and the timer has ended.
            GUI_2D gui = GUI_2D.Instance;
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_VIPLevelUp>() != null && gui.Get<GUI_VIPLevelUp>().inputEnabled));
            Assert.Equal(VIPSystem.GetVIPLevelInfo(level + 1).ToString(), gui.Get<GUI_VIPLevelUp>().lbl_benefits.text);
            Assert.Null(User.GetTimerSaveData(eTimerType.vipLevelUp));
            EngineHost.Tap(Path(gui.Get<GUI_VIPLevelUp>().btn_ok));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_VIPLevelUp>() == null));
        }

        [Fact]
        public void ABountyIsBoughtWithSkullsOnlyWhenThePlayerHoldsThePrice()
        {
            NewPlayer();
            // The bounty shop's first card (the shop rolls its offers when it opens), once the shop's tip is closed.
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_Bounty>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NewMenuTutorial>() != null && gui.Get<GUI_NewMenuTutorial>().inputEnabled));
            EngineHost.Tap(Path(gui.Get<GUI_NewMenuTutorial>().btnClose));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Bounty>().inputEnabled));
            string buy = Path(gui.Get<GUI_Bounty>().guiBounties[0].btn_buy.btn);
            DBounty bounty = BountySystem.GetBountyByIndex(1);
            KeyValuePair<DItem, int> price = bounty.Price.GetFirstItem();
            KeyValuePair<DItem, int> reward = bounty.Reward.GetFirstItem();
            int owned = Inventory.Get(reward.Key);

            // Without the skulls the tap does nothing.
            EngineHost.Tap(buy);
            TestWorld.Step(10);
            Assert.Equal(owned, Inventory.Get(reward.Key));

            bool granted = false;
            Inventory.AddReward(bounty.Price, 0, 0, p => Done(() => granted = true), null, eRewardType.GamelogicReward);
            Assert.True(TestWorld.StepUntil(() => granted));
            EngineHost.Tap(buy);
            Assert.True(TestWorld.StepUntil(() => Inventory.Get(reward.Key) == owned + reward.Value));
            Assert.Equal(0, Inventory.Get(price.Key));
        }

        static IEnumerator Done(Action done)
        {
            done();
            yield break;
        }

        internal static string Path(Transform t)
        {
            string path = t.name;
            for (Transform p = t.parent; p != null; p = p.parent)
                path = p.name + "/" + path;
            return path;
        }
    }
}
