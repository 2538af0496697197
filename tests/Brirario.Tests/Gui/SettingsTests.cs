using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // G41: the settings screen's options, kept in PlayerPrefs when the page closes.
    public class SettingsTests
    {
        [Fact]
        public void OptionsChosenOnThePageAreKeptWhenItCloses()
        {
            GUI_2D gui = ProfileTests.NewPlayer();
            GUI_Settings settings = ProfileTests.TabScreen<GUI_Settings>(gui, 4);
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

            TestWorld.Tap(settings.btnClose);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Settings>() == null));

            Assert.Equal(0, PlayerPrefs.GetInt("IsSoundEnabled", 1));
            Assert.Equal(1, PlayerPrefs.GetInt("IsMusicEnabled", 0));
            Assert.Equal((int)eQuality.low, PlayerPrefs.GetInt("Quality", -1));
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
