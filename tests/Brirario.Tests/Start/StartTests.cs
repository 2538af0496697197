using System;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Brirario.Tests.Start
{
    public class StartTests
    {
        // A new player's taps from Splash to the main menu (the README's).
        internal static readonly string[] ToMainMenu = {
            "GUI_2D/GUI_AgeVerification/btn_ok",
            "GUI_2D/GUI_ServerConnection/goLoaded/btn_login_guest",
            "GUI_2D/GUI_ServerConnection/goGuestLoginAttention/btn_login_guest_ok",
            "GUI_2D/GUI_AvatarSelection/btn_ok",
            "GUI_IntroSubtitle",
            "GUI_IntroSubtitle",
            "GUI_2D/GUI_GDPRPopup/btn_ok",
            "GUI_2D/GUI_DailyBonus/goRewardAvailable/btn_claim",
            "GUI_2D/GUI_WelcomePopup/btn_ok",
            "GUI_2D/GUI_GetReward/btn_ok" };

        // A new player's start through the program's scenes and its touchscreen, with these taps, until the condition holds
        // (or the player of that data folder starting again).
        internal static FrameStep Run(string[] taps, Func<FrameStep, bool> until, int frames, string data = null)
        {
            TestWorld.StartServer();
            TestWorld.NewEngine();
            if (data != null)
                EngineHost.DataFolder = data;
            // A new player, as a first start on a device loads one from the empty PlayerPrefs.
            User.LoadData();
            int depth = EngineHost.PlaceholderDepth;
            try
            {
                Scenes.Register();
                FrameStep frame = new FrameStep(null, 0);
                foreach (string path in taps)
                    frame.Tap(path);
                for (int i = 0; i < frames && !until(frame); i++)
                {
                    frame.Update(1f / 30f);
                    System.Threading.Thread.Sleep(2);
                }
                return frame;
            }
            finally
            {
                // What the other tests start from: the placeholder depth they set, the menu not reached yet.
                EngineHost.PlaceholderDepth = depth;
                GUI_MainMenu.isMainMenuReached = false;
            }
        }

        // Splash, the garage, the age gate, connect (end points, balance, login, packs) with guest sign-in, the
        // avatar, the intro skipped with two taps, back to the garage, privacy consent, the daily bonus claimed,
        // the main menu.
        [Fact]
        public void SplashReachesTheGaragesMainMenuThroughConnectAndTheDailyBonus()
        {
            FrameStep frame = Run(ToMainMenu, f => DailyBonus.isActualBonusClaimed && f.Screen == "GUI_2D/GUI_MainMenu", 3000);

            Assert.Equal("GUI_2D/GUI_MainMenu", frame.Screen);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.True(ServerCommunication.Instance.IsLoggedIn);
            Assert.True(DailyBonus.isActualBonusClaimed);
            Assert.Equal(1, DailyBonus.GetActualDay());
        }

        // From the main menu the first story stage: the car, then the gun a new player doesn't own yet is bought
        // on the weapons page (it is delivered when its timer ends), the same stage again with that gun, and the
        // run starts in the mission scene.
        [Fact]
        public void ANewPlayerBuysTheFirstGunOnTheWayToTheFirstStoryRun()
        {
            string[] story = {
                "GUI_2D/GUI_MainMenu/btnStory/btn",
                "GUI_2D/GUI_Story/GUI_Story_TierChaptersPage(Clone)/tier1/btnBgr",
                "GUI_2D/GUI_Story_Tier/scrollList/container/pStoryLevel(Clone)/btnBgr",
                "GUI_2D/GUI_CarSelect_Popup/btnContinueBig" };
            string[] taps = new[] { "GUI_2D/GUI_WeaponSelect_Popup/btnBuyWeapon",
                "GUI_2D/GUI_Inventory2/GUI_Weapons(Clone)/GUI_Weapons_BuyGun(Clone)/btn_buy/btn",
                "GUI_2D/GUI_Buy_Weapon/btn_ok",
                "GUI_2D/GUI_GetReward/btn_ok",
                "GUI_2D/GUI_Inventory2/GUI_Weapons(Clone)/btn_back",
                "GUI_2D/GUI_Inventory2/GUI_Weapons(Clone)/btn_back" };
            FrameStep frame = Run(ToMainMenu.Concat(story).Concat(taps).Concat(story).Concat(new[] {
                "GUI_2D/GUI_WeaponSelect_Popup/btnContinueBig",
                "GUI_2D/GUI_StartGame_Story/btn_start" }).ToArray(),
                f => GameLogic.Instance != null && GameLogic.Instance.State == GameLogic.eState.inprogress, 4000);

            Assert.True(User.Me.Inventory.HasWeapon(2001));
            Assert.Equal(2001, User.Me.SelectedWeapon);
            Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
            Assert.Same(MissionSystem.GetLevel(eTier.tier1, 1), GameLogic.Instance.gameMode);
            Assert.Equal(GameLogic.eState.inprogress, GameLogic.Instance.State);
            Assert.True(GameLogic.Instance.hud.gameObject.activeSelf);
        }

        // Back on the main menu the welcome's pointer leads to the story page, whose close is tapped as the page opens:
        // the page takes no tap until the pointer at the first tier shows, and then that tier opens.
        [Fact]
        public void TheStoryPageTakesNoTapUntilTheWelcomesPointerShows()
        {
            const string page = "GUI_2D/GUI_Story/GUI_Story_TierChaptersPage(Clone)/";
            string[] taps = { "GUI_2D/GUI_MainMenu/btnStory/btn", page + "tier1/btnBgr",
                "GUI_2D/GUI_Story_Tier/scrollList/container/pStoryLevel(Clone)/btnBgr", "GUI_2D/GUI_CarSelect_Popup/btnContinueBig",
                "GUI_2D/GUI_WeaponSelect_Popup/btnBuyWeapon",
                "GUI_2D/GUI_Inventory2/GUI_Weapons(Clone)/btn_back", "GUI_2D/GUI_Inventory2/GUI_Weapons(Clone)/btn_back",
                "GUI_2D/GUI_MainMenu/btnStory/btn", page + "tier1/btnBgr" };
            bool closeTapped = false;
            Run(ToMainMenu.Concat(taps).ToArray(), f =>
            {
                if (!closeTapped && GUI_2D.Instance != null && GUI_2D.Instance.Get<GUI_Story>() != null && GUI_2D.Instance.GetActualGUI() is GUI_MenuHighlight)
                {
                    EngineHost.Tap(page + "btnClose");
                    closeTapped = true;
                }
                return closeTapped && (GUI_2D.Instance.Get<GUI_Story>() == null || GUI_2D.Instance.Get<GUI_Story_Tier>() != null);
            }, 3000);

            Assert.True(closeTapped);
            Assert.NotNull(GUI_2D.Instance.Get<GUI_Story_Tier>());
        }
    }
}
