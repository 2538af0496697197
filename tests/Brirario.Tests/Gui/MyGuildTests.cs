using System;
using Start;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // G43-G47: the player's guild screen as the garage scene holds it, opened from the main menu: its first page shows
    // the guild and its members.
    public class MyGuildTests
    {
        [Fact]
        public void TheGuildButtonOpensTheInfoPageWithTheGuildAndItsLeader()
        {
            TestWorld.StartServer();
            TestWorld.NewEngine();
            // A new player's start, as the start test makes it, to the main menu.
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
            try
            {
                Assert.True(Until(frame, () => DailyBonus.isActualBonusClaimed && frame.Screen == "GUI_2D/GUI_MainMenu"), "main menu");
                string name = Guild.GuildTests.UniqueName("Page");
                GuildManager.CreateGuild(name, "PAG", "", 0, 0, null);
                Assert.True(Until(frame, () => User.IsInGuild));

                TestWorld.Exceptions.Clear();
                frame.Tap("GUI_2D/GUI_MainMenu/btnMenuGuild/btn");
                Assert.True(Until(frame, () => frame.Screen == "GUI_2D/GUI_MyGuild" && GUI_2D.Instance.Get<GUI_GuildMemberInfo>() != null), "guild page");
                GUI_MyGuild_InfoPage page = GUI_2D.Instance.Get<GUI_MyGuild_InfoPage>();
                Assert.Equal(name, page.lbl_guildName.text);
                Assert.Equal("1/" + User.Me.guildData.memberLimit, page.lbl_members.text);
                Assert.Equal("[PAG] " + User.Me.Name, page.go_members.GetComponentInChildren<GUI_GuildMemberInfo>().lbl_name.text);
                Assert.DoesNotContain(TestWorld.Exceptions, e => e.Contains("GUI_MyGuild"));
            }
            finally
            {
                GUI_MainMenu.isMainMenuReached = false;
            }
        }

        static bool Until(FrameStep frame, Func<bool> condition)
        {
            for (int i = 0; i < 3000 && !condition(); i++)
            {
                frame.Update(1f / 30f);
                System.Threading.Thread.Sleep(2);
            }
            return condition();
        }
    }
}
