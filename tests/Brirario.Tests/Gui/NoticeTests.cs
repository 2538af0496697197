using System.Collections.Generic;
using Brirario.Tests.Gameplay;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The notification screen's in-game notices, one per type as the start's scene holds them. The login's
    // notice that the guild war event starts soon and a gift's VIP points are shown over the screens; a notice that leads
    // somewhere opens its screen when tapped.
    public class NoticeTests
    {
        [Fact]
        public void AGiftsVipPointsShowTheirNoticeAfterTheEventNoticeWhoseTapOpensTheEventInfo()
        {
            // A guild's leader, with a gift of 300 VIP points placed in its inbox; its next login on a fresh device.
            Server.ServerJobTests.Connected();
            int id = User.Me.ID;
            Guild.GuildTests.CreateGuild(Guild.GuildTests.UniqueName("Notice"));
            TestWorld.PlaceMessage(new GameServer.InboxMessage { UserID = id, Type = (int)ServerMessage.eType.gifts, Title = "VIP points",
                Arrive = "2026-12-01 10:00:00", Rewards = (int)eItemID.vipPoint + ",300" });
            List<string> errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                Server.ServerJobTests.Connected(id);
                User.Me.GDPR_consent = 1;
                Player.GarageBuyTests.Garage(GUI_TopBar.eIndex.none);
                GUI_2D gui = GUI_2D.Instance;
                ModeStartTests.Tap(() => DailyBonus.isActualBonusClaimed && gui.GetActualGUI() is GUI_MainMenu,
                    "GUI_2D/GUI_DailyBonus/goRewardAvailable/btn_claim", "GUI_2D/GUI_WelcomePopup/btn_ok", "GUI_2D/GUI_GetReward/btn_ok");

                // The gift read: its reward and the VIP level it reaches, then the queued notices, the event's first.
                ModeStartTests.Tap(() => gui.Get<GUI_VIPLevelUp>() == null && GameObject.Find("GUI_2D/guiNotification/GUI_NotificationItem_eventStartSoon(Clone)") != null,
                    "GUI_2D/GUI_MainMenu/btnMessages", "GUI_2D/GUI_MessagesPopup/btn_row0", "GUI_2D/GUI_GetReward/btn_ok", "GUI_2D/GUI_VIPLevelUp/btn_ok");
                ModeStartTests.Tap(() => gui.Get<GUI_GuildWarEvent>() != null, "GUI_2D/guiNotification/GUI_NotificationItem_eventStartSoon(Clone)/btnButton");

                const string vip = "GUI_2D/guiNotification/GUI_NotificationItem_vip(Clone)";
                Assert.True(MyGuildTests.Until(ModeStartTests.finger, () => GameObject.Find(vip) != null));
                Assert.Equal("+300", GameObject.Find(vip).GetComponent<GUI_NotificationItem>().lblValue.text);
                Assert.True(MyGuildTests.Until(ModeStartTests.finger, () => GameObject.Find(vip) == null));
                Assert.DoesNotContain(errors, e => e.StartsWith("Szolj Bencenek"));
                Assert.Empty(TestWorld.Exceptions);
            }
            finally
            {
                Application.logMessageReceived -= log;
                GUI_MainMenu.isMainMenuReached = false;
            }
        }
    }
}
