using Brirario.Tests.Gameplay;
using Xunit;
using static Brirario.Tests.Player.GarageJobTests;

namespace Brirario.Tests.Gui
{
    // A VIP level reached shows its level-up popup; the profile's VIP page has a button per VIP level, each opening
    // that level's benefits.
    public class VipTests
    {
        [Fact]
        public void AVipLevelUpShowsItsPopupAndTheVipPageOpensALevelsBenefits()
        {
            Player.ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            // The returning player's day bonus and welcome to the main menu; then the VIP points of level 1.
            User.Me.GDPR_consent = 1;
            Player.GarageBuyTests.Garage(GUI_TopBar.eIndex.none);
            ModeStartTests.Tap(() => DailyBonus.isActualBonusClaimed && gui.GetActualGUI() is GUI_MainMenu,
                "GUI_2D/GUI_DailyBonus/goRewardAvailable/btn_claim", "GUI_2D/GUI_WelcomePopup/btn_ok", "GUI_2D/GUI_GetReward/btn_ok");
            Grant(Of(eItemID.vipPoint, (int)VIPSystem.GetVIPLevelInfo(1).pointRequirement));
            ModeStartTests.Tap(() => gui.Get<GUI_VIPLevelUp>() != null && gui.Get<GUI_VIPLevelUp>().inputEnabled);
            Assert.Empty(TestWorld.Exceptions);

            // The profile's VIP tab: level 1's button open, level 2's locked; a tap on level 2's shows its benefits.
            ModeStartTests.Tap(() => gui.Get<GUI_MyProfile_VIPPage>() != null && gui.Get<GUI_MyProfile_VIPPage>().inputEnabled,
                "GUI_2D/GUI_VIPLevelUp/btn_ok", "GUI_2D/GUI_MainMenu/btnProfile/btn", "GUI_2D/GUI_MyProfile/tab3");
            GUI_MyProfile_VIPPage vip = gui.Get<GUI_MyProfile_VIPPage>();
            Assert.False(vip.vipButtons[0].transform.Find("bgr_locked").gameObject.activeSelf);
            Assert.True(vip.vipButtons[1].transform.Find("bgr_locked").gameObject.activeSelf);
            ModeStartTests.Tap(() => vip.goBenefits.activeSelf, "GUI_2D/GUI_MyProfile/GUI_MyProfile_VIPPage(Clone)/vipButton1");
            Assert.Equal(VIPSystem.GetVIPLevelInfo(2).ToString(), vip.lblBenefitsDesc.text);
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
