using Xunit;

namespace Brirario.Tests.Guild
{
    // Jobs 48-50: declaring a war, the battle on the war map, its log, and the guild-war socket.
    public class GuildWarTests
    {
        [Fact]
        public void DeclaredWarIsFoughtAndTheBattleIsInTheLog()
        {
            GuildWarEventManager events = GuildWarEventManager.Instance;
            int first = GuildTests.LogIn();
            int firstGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Red")).id;
            events.DeclacreWar(firstGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == firstGuild));
            Assert.Equal(eGuildWarEvent_GuildStatus.maching, events.actualGuildWarEventGuildInfo.Status);
            int refused = 0;
            events.OnDeclareWarFailed = e => refused = e;
            events.DeclacreWar(firstGuild);
            Assert.True(TestWorld.StepUntil(() => refused != 0));
            Assert.Equal(4, refused); // in matchmaking already
            events.OnDeclareWarFailed = null;

            GuildTests.LogIn();
            int secondGuild = GuildTests.CreateGuild(GuildTests.UniqueName("Blue")).id;
            events.DeclacreWar(secondGuild);
            Assert.True(TestWorld.StepUntil(() => events.actualGuildWarEventGuildInfo != null && events.actualGuildWarEventGuildInfo.GuildID == secondGuild));
            Assert.Equal(eGuildWarEvent_GuildStatus.in_war, events.actualGuildWarEventGuildInfo.Status);

            // The war map: its game mode, the war, then an attack on the other guild's building.
            GuildWarManager war = GuildWarManager.Instance;
            GuildManager.gameMode = new GMGuild(eTier.gm_guild);
            war.GuildWar_GetGuildWarInfo(secondGuild);
            Assert.True(TestWorld.StepUntil(() => war.actualGuildWar_WarInfo != null && war.actualGuildWar_WarInfo.GuildID2 == secondGuild));
            Assert.Equal(firstGuild, war.actualGuildWar_WarInfo.GuildID1);
            Assert.Equal(secondGuild, war.actualGuildWar_guildInfos[0].GuildID);
            GuildWar_BuildingInfo building = war.actualGuildWar_buildingInfos.Find(b => b.GuildID == firstGuild);
            war.GuildWar_GetBuildingInfo(war.actualGuildWar_WarInfo.WarID, firstGuild, building.BuildingID);
            Assert.True(TestWorld.StepUntil(() => war.actualGuildWar_playerInfos != null && war.actualGuildWar_playerInfos.Exists(p => p.ID == first)));
            GuildWar_PlayerInfo defender = war.actualGuildWar_playerInfos.Find(p => p.ID == first);
            Assert.Equal(building.BuildingID, defender.BuildingID);

            bool fought = false;
            war.OnBattleSimArrived = () => fought = true;
            war.GuildWar_BattleSim(defender.ID, war.actualGuildWar_WarInfo.WarID, false, User.Me.SelectedVehicle, User.Me.SelectedWeapon, building.BuildingID, firstGuild);
            Assert.True(TestWorld.StepUntil(() => fought));
            war.OnBattleSimArrived = null;
            GuildWar_BattleInfo battle = GuildManager.gameMode.BattleInfo;
            Assert.True(battle.IsAttackerWon());
            Assert.Equal(building.MaxHitPoints - battle.TotalDamage, battle.BuildingHitPoints);

            // The event's ranking puts the attacking guild above the attacked one.
            GuildWarEvent_Leaderboard ranking = null;
            events.OnLeaderboardArrived = l => ranking = l;
            events.GuildWarEvent_GetLeaderboard(1);
            Assert.True(TestWorld.StepUntil(() => ranking != null));
            events.OnLeaderboardArrived = null;
            Assert.True(ranking.GetGuildRankInfo(secondGuild).Rank < ranking.GetGuildRankInfo(firstGuild).Rank);
            Assert.Equal(battle.TotalWarPoints, ranking.GetGuildRankInfo(secondGuild).Points);

            war.GuildWar_GetWarLog();
            Assert.True(TestWorld.StepUntil(() => war.warLog != null && war.warLog.Exists(e => e.WarID == war.actualGuildWar_WarInfo.WarID
                && e.EventType == GuildWar_WarLogEntry.eLogType.battle && e.IntParam1 == User.Me.ID && e.IntParam5 == building.BuildingID)));
        }
    
        [Fact]
        public void GuildWarChannelOpensWhenTheMapListens()
        {
            GuildTests.LogIn();
            GuildTests.CreateGuild(GuildTests.UniqueName("Sock"));
            bool opened = false;
            ServerSocketCommunication.Instance.OnGuildwarConnectionOpen = () => opened = true;
            ServerSocketCommunication.Instance.GuildWarListenOn();
            Assert.True(TestWorld.StepUntil(() => opened));
            ServerSocketCommunication.Instance.OnGuildwarConnectionOpen = null;
            ServerSocketCommunication.Instance.CloseAllConnections();
        }
    }
}
