using UnityEngine;
using Xunit;

namespace Brirario.Tests.Guild
{
    // Job 11: the arena race against a recorded opponent, up to the race and after it (the race itself is gameplay's).
    public class PvPTests
    {
        static GMPvP Arena(out GUI_PVP_ArenaInfo_Race race)
        {
            PVPTournamentData td = PvPManager.GetTournamentData(1);
            Assert.NotNull(td);
            GMPvP gm = new GMPvP(td, eTier.gm_pvp, 50000, new Mission_PVP(td.Missions[0]), td.Tiers, td.Energy);
            race = new GameObject("Race", typeof(GUI_PVP_ArenaInfo_Race)).GetComponent<GUI_PVP_ArenaInfo_Race>();
            race.Init(gm);
            return gm;
        }

        /// <summary>Start, tapped until it takes an opponent (it does nothing before they have loaded).</summary>
        static bool TapStart(GUI_PVP_ArenaInfo_Race race)
        {
            GUI_2D.Instance.StartCoroutine(race.OnStart());
            return PvPManager.selectedOpponent != null;
        }

        static bool ReadPositions()
        {
            PvPManager.ResetLastPositionTime();
            PvPManager.GetPVPPositions();
            return false;
        }

        [Fact]
        public void WinningTheRaceRaisesTheScoreAndThePlace()
        {
            // A stand-in of its own: the recorded run is the only one of its mission type (a racer is handed up to three
            // runs of others, of the closest scores, and races one of them).
            TestWorld.NewServer();
            int recorded = GuildTests.LogIn();
            GUI_PVP_ArenaInfo_Race race;
            GMPvP gm = Arena(out race);
            PvPManager.SendMyLastScore(gm.tournamentData.ID, gm.mission.type, 100f, User.Me.Vehicle, User.Me.Weapon, User.Me.Parts, User.Me.AvatarID, 0, "{}");
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.Contains("GAME_PVP_SendScore")));

            GuildTests.LogIn();
            gm = Arena(out race);
            PvPManager.LoadOpponents(gm.tournamentData.ID, gm.mission.type);
            Assert.True(TestWorld.StepUntil(() => TapStart(race)));
            PvPPlayer opponent = PvPManager.selectedOpponent;
            Assert.Equal(100f, opponent.MissionScore);
            Assert.True(opponent.WinScore > 0);

            // After the race: the run beat the opponent's score.
            PvPManager.gameMode = gm;
            float before = User.Me.GetPVPSaveData(gm.tournamentData.ID).Score;
            gm.mission.current = 150f;
            gm.OnEndGame();
            float after = User.Me.GetPVPSaveData(gm.tournamentData.ID).Score;
            Assert.True(after - before >= opponent.WinScore * (1f - GameDatas.PVP_SCORE_SCATTER / 100f) - 1);
            Assert.True(PvPManager.NeedToShowScoreChange);

            // The place (read again until the new score has arrived) is above the beaten opponent's, who has none.
            gm.tournamentData.UserCurrentPosition = 0;
            int frame = 0;
            Assert.True(TestWorld.StepUntil(() => (frame++ % 30 == 0 && ReadPositions())
                || gm.tournamentData.UserCurrentPosition > 0 && gm.tournamentData.UserCurrentPosition < gm.tournamentData.PlayerCount));
        }
    
        [Fact]
        public void StartWaitsForAnOpponentAndALostRaceNeverTakesTheScoreBelowZero()
        {
            TestWorld.NewServer();
            GuildTests.LogIn();
            GUI_PVP_ArenaInfo_Race race;
            GMPvP gm = Arena(out race);
            GUI_2D.Instance.StartCoroutine(race.OnStart());
            TestWorld.Step(5);
            Assert.Null(PvPManager.selectedOpponent);

            // With no one else's run of this mission type, the player's own earlier run is the opponent.
            PvPManager.SendMyLastScore(gm.tournamentData.ID, gm.mission.type, 100f, User.Me.Vehicle, User.Me.Weapon, User.Me.Parts, User.Me.AvatarID, 0, "{}");
            Assert.True(TestWorld.StepUntil(() => TestWorld.Replies.Contains("GAME_PVP_SendScore")));
            PvPManager.LoadOpponents(gm.tournamentData.ID, gm.mission.type);
            Assert.True(TestWorld.StepUntil(() => TapStart(race)));
            Assert.True(PvPManager.selectedOpponent.LoseScore < 0);

            PvPManager.gameMode = gm;
            gm.mission.current = PvPManager.selectedOpponent.MissionScore - 1f;
            gm.OnEndGame();
            Assert.Equal(0f, User.Me.GetPVPSaveData(gm.tournamentData.ID).Score);
        }
    }
}
