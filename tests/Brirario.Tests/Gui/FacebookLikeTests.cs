using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The main menu's like button opens the game's Facebook page, which takes the app to the background; back in
    // the game the like is rewarded once.
    public class FacebookLikeTests
    {
        [Fact]
        public void TheLikeIsRewardedOnceWhenThePlayerComesBack()
        {
            try { LikeAndComeBack(); }
            finally { GUI_MainMenu.isMainMenuReached = false; } // later tests start before the menu
        }

        /// <summary>Closes with the back key what is over the main menu until it has stayed on top for a few seconds.</summary>
        static void ToTheMenu(GUI_2D gui)
        {
            int quiet = 0;
            Assert.True(TestWorld.StepUntil(() =>
            {
                GUI_Base top = gui.GetActualGUI();
                quiet = top is GUI_MainMenu && top.inputEnabled ? quiet + 1 : 0;
                if (top != null && !(top is GUI_MainMenu) && top.inputEnabled) Input.PressKey(KeyCode.Escape);
                else Input.ReleaseKey(KeyCode.Escape);
                return quiet > 120;
            }));
            Input.ReleaseKey(KeyCode.Escape);
            TestWorld.Step();
        }

        static void LikeAndComeBack()
        {
            GUI_2D gui = ProfileTests.NewPlayer();
            User.Me.FacebookLike = false;
            // A player who has answered the privacy question and been through the menu's tutorials.
            User.Me.GDPR_consent = 1;
            foreach (MenuTutorial.eID id in System.Enum.GetValues(typeof(MenuTutorial.eID)))
                User.Me.ForceCompleteTutorial(id);
            User.IsMusicEnabled = false; // the menu music comes from an asset bundle, and the server stand-in lists none
            gui.StartCoroutine(gui.ShowIE<GUI_MainMenu>());
            // What comes up over the menu first (the day's bonus, ...) the player closes with the back key.
            ToTheMenu(gui);
            GUI_MainMenu menu = gui.Get<GUI_MainMenu>();
            int gold = User.Me.Inventory.Get(eItemID.gold);

            TestWorld.Tap(menu.btnFacebookLike);
            TestWorld.Step(2);
            Assert.StartsWith("http://www.facebook.com/", Application.lastOpenedURL);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.gold) == gold + GameDatas.FACEBOOK_LIKE_GOLD));
            Assert.True(User.Me.FacebookLike);
            ToTheMenu(gui); // past the reward shown

            TestWorld.Tap(menu.btnFacebookLike);
            TestWorld.Step(30);
            Assert.NotNull(gui.Get<GUI_MainMenu>());
            Assert.Equal(gold + GameDatas.FACEBOOK_LIKE_GOLD, User.Me.Inventory.Get(eItemID.gold));
            Assert.True(TestWorld.Exceptions.Count == 0, string.Join("\n", TestWorld.Exceptions));
        }
    }
}
