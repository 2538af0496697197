/*
 * Drives the profile screens as a player would, by tapping their buttons and stepping the test
 * world until a condition holds. Each test starts from NewPlayer, which other GUI tests also use,
 * and ends by checking that nothing logged an exception. The tests cover refusing a short name and
 * paying for a new one with a bought name changer, choosing an avatar and an age that survive a
 * fresh login, and opening the profile on its prestige tab.
 */
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The profile page, opened as the main menu opens it.
    public class ProfileTests
    {
        /// <summary>A fresh player connected to the stand-in on the scene's GUI root (its screens as the start's scenes hold
        /// them), with no exception logged yet.</summary>
        internal static GUI_2D NewPlayer()
        {
            // Clearing the exception list after connecting drops anything the login logged, so a
            // test's closing Assert.Empty only counts what the test itself caused.
            Server.ServerJobTests.Connected();
            TestWorld.Exceptions.Clear();
            return GUI_2D.Instance;
        }

        [Fact]
        public void AShortNameIsRefusedAndANewOneIsPaidWithANameChanger()
        {
            GUI_2D gui = NewPlayer();
            string name = User.Me.Name;
            gui.StartCoroutine(gui.ShowIE<GUI_MyProfile>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyProfile>() != null), "profile");
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyProfile_ProfilePage>() != null && gui.Get<GUI_MyProfile_ProfilePage>().inputEnabled), "page");

            TestWorld.Tap(gui.Get<GUI_MyProfile_ProfilePage>().btn_change_name);
            // Wait for the keyboard the button opens; the test then types into it and closes it,
            // which hands the text to the profile.
            Assert.True(TestWorld.StepUntil(() => TouchScreenKeyboard.current != null));
            TouchScreenKeyboard.current.text = " A ";
            TouchScreenKeyboard.current.active = false;

            // The refused name brings up an info popup instead of the name changer popup, and the
            // name stays as it was.
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_InfoPopup>() != null && gui.Get<GUI_InfoPopup>().inputEnabled));
            Assert.Null(gui.Get<GUI_NameChanger_Popup>());
            Assert.Equal(name, User.Me.Name);

            // A new name asks for a name changer item, and stays unchanged until one is spent: the player gets one for
            // gold and uses it.
            TestWorld.Tap(gui.Get<GUI_InfoPopup>().btn_ok);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_InfoPopup>() == null && gui.Get<GUI_MyProfile_ProfilePage>().inputEnabled));
            TestWorld.Tap(gui.Get<GUI_MyProfile_ProfilePage>().btn_change_name);
            Assert.True(TestWorld.StepUntil(() => TouchScreenKeyboard.current.active));
            TouchScreenKeyboard.current.text = "  Alexander the Great  ";
            TouchScreenKeyboard.current.active = false;
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NameChanger_Popup>() != null && gui.Get<GUI_NameChanger_Popup>().inputEnabled));
            Assert.Equal(name, User.Me.Name);
            TestWorld.Tap(gui.Get<GUI_NameChanger_Popup>().btnGetMore);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_NotEnoughPopup>() != null && gui.Get<GUI_NotEnoughPopup>().inputEnabled));
            // Buying instantly spends gold for one name changer; the next wait also needs the name
            // changer popup back on top with input on before its use button is tapped.
            TestWorld.Tap(gui.Get<GUI_NotEnoughPopup>().btnBuyInstant.btn);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.nameChanger) == 1 && gui.GetActualGUI() is GUI_NameChanger_Popup && gui.GetActualGUI().inputEnabled));
            TestWorld.Tap(gui.Get<GUI_NameChanger_Popup>().btnUseItem);
            // The name is trimmed and cut to 16 characters: "  Alexander the Great  " trims to 19
            // characters and ends as "Alexander the Gr".
            Assert.True(TestWorld.StepUntil(() => User.Me.Name == "Alexander the Gr"));
            Assert.Equal(0, User.Me.Inventory.Get(eItemID.nameChanger));
            Assert.Empty(TestWorld.Exceptions);
        }

        [Fact]
        public void AvatarAndAgeChosenFromTheProfileAreTheProfiles()
        {
            GUI_2D gui = NewPlayer();
            gui.StartCoroutine(gui.ShowIE<GUI_MyProfile>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyProfile_ProfilePage>() != null && gui.Get<GUI_MyProfile_ProfilePage>().inputEnabled));
            GUI_MyProfile_ProfilePage page = gui.Get<GUI_MyProfile_ProfilePage>();

            // The avatars go in their list's order (0, 1, 3, ...).
            TestWorld.Tap(page.btn_avatarSelection);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_AvatarSelection>() != null && gui.Get<GUI_AvatarSelection>().inputEnabled));
            GUI_AvatarSelection avatars = gui.Get<GUI_AvatarSelection>();
            // Two steps after each tap give it frames to take effect before the next tap.
            TestWorld.Tap(avatars.btn_next);
            TestWorld.Step(2);
            TestWorld.Tap(avatars.btn_next);
            TestWorld.Step(2);
            TestWorld.Tap(avatars.btn_ok);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_AvatarSelection>() == null && page.inputEnabled));
            TestWorld.Step();
            Assert.Equal(3, User.Me.AvatarID);
            Assert.Equal(AvatarDatas.GetAvatar(3).Description(), page.lbl_avatar_description.text);

            // The age gate starts at 18 for a player who told none.
            TestWorld.Tap(page.btn_select_age);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_AgeVerification>() != null && gui.Get<GUI_AgeVerification>().inputEnabled));
            GUI_AgeVerification age = gui.Get<GUI_AgeVerification>();
            // Six taps on minus from the starting 18 give 18 - 6 = 12, the age asserted below.
            for (int i = 0; i < 6; i++)
            {
                TestWorld.Tap(age.btn_minus);
                TestWorld.Step(2);
            }
            TestWorld.Tap(age.btn_ok);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_AgeVerification>() == null));
            Assert.Equal(12, User.Me.Age);
            Assert.Empty(TestWorld.Exceptions);

            // The server keeps it: the player leaves (the game sends what it keeps), and the next start's login on a
            // device with nothing kept reads it back.
            EngineHost.SendToAll("OnApplicationPause", true);
            // Stepping with short real sleeps lets what the pause sent finish before the new login
            // reads it back.
            for (int i = 0; i < 30; i++)
            {
                TestWorld.Step();
                System.Threading.Thread.Sleep(5);
            }
            // Logging in again with the same ID, so the age checked next comes from the login
            // rather than from the session that set it.
            Server.ServerJobTests.Connected(User.Me.ID);
            Assert.Equal(12, User.Me.Age);
        }

        [Fact]
        public void ThePrestigeButtonOpensTheProfileOnItsPrestigeTab()
        {
            GUI_2D gui = NewPlayer();
            // The prestige routine runs straight on the GUI root, and the profile must then open
            // with the prestige page as its actual page.
            gui.StartCoroutine(gui.OnPrestige());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyProfile>() != null && gui.Get<GUI_MyProfile>().inputEnabled));
            Assert.IsType<GUI_MyProfile_PrestigePage>(gui.Get<GUI_MyProfile>().GetActualPage);
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
