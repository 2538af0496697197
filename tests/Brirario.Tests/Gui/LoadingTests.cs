using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Brirario.Tests.Gui
{
    // Replaying the intro from the settings covers the switch with the loading screen and its hint,
    // then loads the intro scene.
    public class LoadingTests
    {
        [Fact]
        public void ReplayingTheIntroLoadsItBehindTheLoadingScreen()
        {
            GUI_2D gui = ProfileTests.NewPlayer();
            new GameObject("Garage3D").AddComponent<Garage3D>();
            EngineHost.RegisterScene(3, "Intro", scene => new GameObject("Intro"));
            gui.StartCoroutine(gui.ShowIE<GUI_Settings>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_Settings_OptionsPage>() != null && gui.Get<GUI_Settings_OptionsPage>().inputEnabled));

            TestWorld.Tap(gui.Get<GUI_Settings_OptionsPage>().btn_intro);
            Assert.True(TestWorld.StepUntil(() => SceneManager.GetActiveScene().buildIndex == 3));

            GUI_Loading loading = gui.Get<GUI_Loading>();
            Assert.True(loading.isShown);
            // A new player gets one of the hints open from the first level (the key itself where it has no translation).
            Assert.Contains(loading.lbl_hint.text, new[] { "HINT_missions", "HINT_cash_reward", "HINT_upgrade", "HINT_free_reward",
                "HINT_recommendation", "HINT_handling", "HINT_hit_zombies", "HINT_iq" }
                .Select(key => string.IsNullOrEmpty(Localization.Localize(key)) ? key : Localization.Localize(key)));
            Assert.NotNull(GameObject.Find("Intro"));
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
