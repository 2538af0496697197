using System.Linq;
using Brirario.Game.NotificationManaging;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The settings screen's options, kept in PlayerPrefs when the page closes.
    public class SettingsTests
    {
        /// <summary>A connected player on the start's GUI root, whose settings screen has its tabs and pages.</summary>
        static GUI_2D Screen()
        {
            Server.ServerJobTests.Connected();
            TestWorld.Exceptions.Clear();
            return GUI_2D.Instance;
        }

        [Fact]
        public void OptionsChosenOnThePageAreKeptWhenItCloses()
        {
            GUI_2D gui = Screen();
            gui.StartCoroutine(gui.ShowIE<GUI_Settings>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Settings_OptionsPage>() != null && gui.Get<GUI_Settings_OptionsPage>().inputEnabled));
            GUI_Settings_OptionsPage page = gui.Get<GUI_Settings_OptionsPage>();
            // No gore for the young (a new player has told no age).
            Assert.False(page.btn_goremode.gameObject.activeSelf);

            TestWorld.Tap(page.btn_sound);
            TestWorld.Step(2);
            TestWorld.Tap(page.btn_quality_low);
            TestWorld.Step(2);
            // The quality waits for the page to close.
            Assert.Equal(eQuality.high, User.Quality);
            Assert.Equal(1, PlayerPrefs.GetInt("IsSoundEnabled", 1));

            TestWorld.Tap(gui.Get<GUI_Settings>().btnClose);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Settings>() == null));

            Assert.Equal(0, PlayerPrefs.GetInt("IsSoundEnabled", 1));
            Assert.Equal(1, PlayerPrefs.GetInt("IsMusicEnabled", 0));
            Assert.Equal((int)eQuality.low, PlayerPrefs.GetInt("Quality", -1));
            Assert.Empty(TestWorld.Exceptions);

            // Ultra on a low-memory device keeps textures at half resolution.
            SystemInfo.systemMemorySize = 1024;
            try
            {
                gui.StartCoroutine(gui.ShowIE<GUI_Settings>());
                Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Settings_OptionsPage>() != null && gui.Get<GUI_Settings_OptionsPage>().inputEnabled));
                TestWorld.Tap(gui.Get<GUI_Settings_OptionsPage>().btn_quality_ultra);
                TestWorld.Step(2);
                TestWorld.Tap(gui.Get<GUI_Settings>().btnClose);
                Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Settings>() == null));
                Assert.Equal(eQuality.ultra, User.Quality);
                Assert.Equal(1, QualitySettings.masterTextureLimit);
            }
            finally
            {
                SystemInfo.systemMemorySize = 4096;
            }
        }

        [Fact]
        public void ATopicsButtonCyclesInGameOnlyPushAndOff()
        {
            GUI_2D gui = Screen();
            gui.StartCoroutine(gui.ShowIE<GUI_Settings>(1));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Settings_NotificationsPage>() != null && gui.Get<GUI_Settings_NotificationsPage>().inputEnabled));
            GUI_Notification_Button general = gui.Get<GUI_Settings_NotificationsPage>().GetComponentsInChildren<GUI_Notification_Button>()
                .First(b => b.topic == eNotificationTopic.General);
            general.name = "general"; // the clones share one name, and a tap finds its object by path

            // A new player has each topic in game only.
            Assert.True(NotificationSettings.IsSubscribedToTopic(eNotificationTopic.General, eNotificationType.Ingame));
            Assert.False(NotificationSettings.IsSubscribedToTopic(eNotificationTopic.General, eNotificationType.Push));
            TestWorld.Tap(general);
            TestWorld.Step(2);
            Assert.True(NotificationSettings.IsSubscribedToTopic(eNotificationTopic.General, eNotificationType.Push));
            Assert.True(general.btn_state[2].activeSelf);
            TestWorld.Tap(general);
            TestWorld.Step(2);
            Assert.False(NotificationSettings.IsSubscribedToTopic(eNotificationTopic.General, eNotificationType.Ingame));
            Assert.False(NotificationSettings.IsSubscribedToTopic(eNotificationTopic.General, eNotificationType.Push));
            // The other topics keep theirs.
            Assert.True(NotificationSettings.IsSubscribedToTopic(eNotificationTopic.PVP, eNotificationType.Ingame));
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
