using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Brirario.Tests.Start
{
    public class StartTests
    {
        // A new player's start, through the program's scenes and its touchscreen: Splash, the garage, the age gate,
        // connect (end points, balance, login, packs) with guest sign-in, the avatar, the intro skipped with two
        // taps, back to the garage, privacy consent, the daily bonus claimed, the main menu.
        [Fact]
        public void SplashReachesTheGaragesMainMenuThroughConnectAndTheDailyBonus()
        {
            TestWorld.StartServer();
            TestWorld.NewEngine();
            // A new player, as a first start on a device loads one from the empty PlayerPrefs, and nothing of an
            // earlier test's session (what CGame.RestartAll clears when the game starts again).
            User.LoadData();
            User.IsloggedIn = false;
            User.IsLogInFinished = false;
            ServerCommunication.Instance.IsLoggedIn = false;
            ServerCommunication.Instance.IsGameplayEnabled = false;
            QuestSystem.isQuestLoaded = false;
            GuildWarManager.Reset();
            GuildWarEventManager.Reset();
            Brirario.Game.ResourceManaging.AssetBundleManager.initied = false;
            GuildManager.IsUsersGuildInited = false;
            int depth = EngineHost.PlaceholderDepth;
            try
            {
                Scenes.Register();
                FrameStep frame = new FrameStep(null, 0);
                foreach (string path in new[] {
                    "GUI_2D/GUI_AgeVerification/btn_ok",
                    "GUI_2D/GUI_ServerConnection/goLoaded/btn_login_guest",
                    "GUI_2D/GUI_ServerConnection/goGuestLoginAttention/btn_login_guest_ok",
                    "GUI_2D/GUI_AvatarSelection/btn_ok",
                    "GUI_IntroSubtitle",
                    "GUI_IntroSubtitle",
                    "GUI_2D/GUI_GDPRPopup/btn_ok",
                    "GUI_2D/GUI_DailyBonus/goRewardAvailable/btn_claim",
                    "GUI_2D/GUI_WelcomePopup/btn_ok",
                    "GUI_2D/GUI_GetReward/btn_ok" })
                    frame.Tap(path);
                for (int i = 0; i < 3000 && !(DailyBonus.isActualBonusClaimed && frame.Screen == "GUI_2D/GUI_MainMenu"); i++)
                {
                    frame.Update(1f / 30f);
                    System.Threading.Thread.Sleep(2);
                }

                Assert.Equal("GUI_2D/GUI_MainMenu", frame.Screen);
                Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
                Assert.True(ServerCommunication.Instance.IsLoggedIn);
                Assert.True(DailyBonus.isActualBonusClaimed);
                Assert.Equal(1, DailyBonus.GetActualDay());
            }
            finally
            {
                // What the other tests start from: blank references two levels deep, the menu not reached yet.
                EngineHost.PlaceholderDepth = depth;
                GUI_MainMenu.isMainMenuReached = false;
            }
        }
    }
}
