/*
 * Takes a new player from the start to the main menu with Start.StartTests.Run, gives it a guild,
 * then taps main-menu buttons by scene path and checks which guild screen opens. Both tests
 * advance the returned FrameStep through Until, which steps fixed 1/30-second frames until a
 * condition holds or 3000 frames pass. Each clears GUI_MainMenu.isMainMenuReached in a finally
 * block, so it is reset even when an assertion fails.
 */
using System;
using Start;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The player's guild screen as the garage scene holds it, opened from the main menu: its first page shows
    // the guild and its members.
    public class MyGuildTests
    {
        [Fact]
        public void TheGuildButtonOpensTheInfoPageWithTheGuildAndItsLeader()
        {
            // A new player's start, as the start test makes it, to the main menu.
            FrameStep frame = Start.StartTests.Run(Start.StartTests.ToMainMenu, f => DailyBonus.isActualBonusClaimed && f.Screen == "GUI_2D/GUI_MainMenu", 3000);
            try
            {
                Assert.Equal("GUI_2D/GUI_MainMenu", frame.Screen);
                string name = Guild.GuildTests.UniqueName("Page");
                GuildManager.CreateGuild(name, "PAG", "", 0, 0, null);
                Assert.True(Until(frame, () => User.IsInGuild));

                // Drops what the start and the guild's creation raised, so the last check sees
                // only what opening the guild screen throws.
                TestWorld.Exceptions.Clear();
                frame.Tap("GUI_2D/GUI_MainMenu/btnMenuGuild/btn");
                // The wait also needs a member row, not just the screen on top, so the row checks
                // below have something to read.
                Assert.True(Until(frame, () => frame.Screen == "GUI_2D/GUI_MyGuild" && GUI_2D.Instance.Get<GUI_GuildMemberInfo>() != null), "guild page");
                GUI_MyGuild_InfoPage page = GUI_2D.Instance.Get<GUI_MyGuild_InfoPage>();
                Assert.Equal(name, page.lbl_guildName.text);
                // With the player as the only member the label is "1/" plus the guild's limit,
                // e.g. "1/20" for a limit of 20.
                Assert.Equal("1/" + User.Me.guildData.memberLimit, page.lbl_members.text);
                Assert.Equal("[PAG] " + User.Me.Name, page.go_members.GetComponentInChildren<GUI_GuildMemberInfo>().lbl_name.text);
                Assert.DoesNotContain(TestWorld.Exceptions, e => e.Contains("GUI_MyGuild"));
            }
            finally
            {
                GUI_MainMenu.isMainMenuReached = false;
            }
        }

        [Fact]
        public void TheGuildWarButtonOpensTheGuildMenuOnceThePlayersGuildHasArrived()
        {
            FrameStep frame = Start.StartTests.Run(Start.StartTests.ToMainMenu, f => DailyBonus.isActualBonusClaimed && f.Screen == "GUI_2D/GUI_MainMenu", 3000);
            try
            {
                GuildManager.CreateGuild(Guild.GuildTests.UniqueName("Wars"), "WAR", "", 0, 0, null);
                Assert.True(Until(frame, () => User.IsInGuild && frame.Screen == "GUI_2D/GUI_MainMenu"));
                // What the main menu asks for a player whose guilds are unlocked; the button waits until it is read.
                GuildManager.IsUsersGuildInited = false;
                // Clearing the flag first makes the wait below depend on this request's answer
                // rather than an earlier read.
                GuildManager.GetUsersGuild(true);
                Assert.True(Until(frame, () => GuildManager.IsUsersGuildInited));
                frame.Tap("GUI_2D/GUI_MainMenu/btnGuilds/btn");
                Assert.True(Until(frame, () => frame.Screen == "GUI_2D/GUI_GuildMenu"));
            }
            finally
            {
                GUI_MainMenu.isMainMenuReached = false;
            }
        }

        internal static bool Until(FrameStep frame, Func<bool> condition)
        {
            // The condition is checked before each frame, so one that already holds costs no
            // frames; 3000 frames is 100 simulated seconds.
            for (int i = 0; i < 3000 && !condition(); i++)
            {
                frame.Update(1f / 30f);
                System.Threading.Thread.Sleep(2);
            }
            // Checks once more, so the caller's Assert fails when the limit ran out first.
            return condition();
        }
    }
}
