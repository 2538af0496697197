using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // After a run the game asks an unrated player to rate it; rating is kept, and a rated player is not asked again.
    public class RateTests
    {
        [Fact]
        public void RatingIsKeptAndNotAskedAgain()
        {
            GUI_2D gui = ProfileTests.NewPlayer();
            User.IsRated = false;
            gui.StartCoroutine(gui.ShowRateNowPopup(false));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_RateNowPopup>() != null && gui.Get<GUI_RateNowPopup>().inputEnabled));

            TestWorld.Tap(gui.Get<GUI_RateNowPopup>().btn_rate);
            Assert.True(TestWorld.StepUntil(() => User.IsRated));
            Assert.Null(gui.Get<GUI_RateNowPopup>());
            Assert.Equal(1, PlayerPrefs.GetInt("IsRated", 0));

            gui.StartCoroutine(gui.ShowRateNowPopup(false));
            TestWorld.Step(5);
            Assert.Null(gui.Get<GUI_RateNowPopup>());
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
