using System.Collections.Generic;
using Xunit;

namespace Brirario.Tests.Guild
{
    // The guild screen's war-status poll (5002) and a guild's wars in its info.
    public class WarStatusTests
    {
        [Fact]
        public void GuildScreensPollTellsAWaitingGuildItsWarBeganAndTheWonWarShowsInItsInfo()
        {
            int first = GuildTests.LogIn();
            // Each device's own managers: a login is a new process.
            GuildWarEventManager events = GuildWarEventManager.Instance;
            int firstGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Wait")).id;
            events.DeclacreWar(firstGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == firstGuild));
            GuildWarEvent_GuildInfo waiting = events.actualGuildWarEventGuildInfo;
            Assert.Equal(eGuildWarEvent_GuildStatus.maching, waiting.Status);
            GuildTests.LogIn();
            events = GuildWarEventManager.Instance;
            int secondGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Meet")).id;
            events.DeclacreWar(secondGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == secondGuild));

            // The first player's device again, which last heard its guild was waiting: the guild screen's poll tells it the war began.
            GuildTests.LogIn(first);
            events = GuildWarEventManager.Instance;
            GuildWarManager war = GuildWarManager.Instance;
            events.actualGuildWarEventGuildInfo = waiting;
            int failed = 0;
            System.Action<int> onFailed = e => failed++;
            events.OnGuildWarStatusFailed += onFailed;
            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_MyGuild>());
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo.GuildID == firstGuild
                && events.actualGuildWarEventGuildInfo.Status == eGuildWarEvent_GuildStatus.in_war));
            events.OnGuildWarStatusFailed -= onFailed;
            Assert.Equal(0, failed);

            // The guild brings the other side's three buildings down (four battles each) and wins; its info then counts the war.
            war.GuildWar_GetGuildWarInfo(firstGuild);
            Assert.True(TestWorld.StepUntil(() => war.actualGuildWar_WarInfo != null && war.actualGuildWar_WarInfo.GuildID1 == firstGuild));
            GuildManager.gameMode = new GMGuild(eTier.gm_guild);
            List<GuildWar_BuildingInfo> targets = war.actualGuildWar_buildingInfos.FindAll(b => b.GuildID == secondGuild);
            int fought = 0;
            war.OnBattleSimArrived = () => fought++;
            for (int i = 0; i < 4 * targets.Count; i++)
            {
                war.GuildWar_BattleSim(0, war.actualGuildWar_WarInfo.WarID, false, User.Me.SelectedVehicle, User.Me.SelectedWeapon, targets[i / 4].BuildingID, secondGuild);
                Assert.True(TestWorld.StepUntil(() => fought > i));
            }
            war.OnBattleSimArrived = null;
            // Asked again, the war is over: the server has none for the guild, and the client drops it.
            war.GuildWar_GetGuildWarInfo(firstGuild);
            Assert.True(TestWorld.StepUntil(() => war.actualGuildWar_WarInfo == null));
            gui.StartCoroutine(gui.ShowIE<GUI_MyGuild>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyGuild_InfoPage>() != null && gui.Get<GUI_MyGuild_InfoPage>().lbl_warsWon.text == "1"));
            Assert.Equal("1", gui.Get<GUI_MyGuild_InfoPage>().lbl_totalWars.text);
            // Closed, so its pages leave the managers' events they listen to (a fresh engine calls no OnDisable).
            TestWorld.Tap(gui.Get<GUI_MyGuild>().btnClose);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyGuild>() == null));
        }
    }
}
