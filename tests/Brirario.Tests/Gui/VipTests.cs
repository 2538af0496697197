using Xunit;
using static Brirario.Tests.Player.GarageJobTests;

namespace Brirario.Tests.Gui
{
    // G33: a VIP level reached shows its level-up popup; the profile's VIP page has a button per VIP level, each opening
    // that level's benefits.
    public class VipTests
    {
        [Fact]
        public void AVipLevelUpShowsItsPopupAndTheVipPageOpensALevelsBenefits()
        {
            Player.ProgressJobTests.NewPlayer();
            GUI_2D gui = GUI_2D.Instance;
            Grant(Of(eItemID.vipPoint, (int)VIPSystem.GetVIPLevelInfo(1).pointRequirement));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_VIPLevelUp>() != null && gui.Get<GUI_VIPLevelUp>().inputEnabled));
            Assert.Empty(TestWorld.Exceptions);
            TestWorld.Tap(gui.Get<GUI_VIPLevelUp>().btn_ok);
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_VIPLevelUp>() == null));

            // The profile's VIP tab: level 1's button open, level 2's locked; a tap on level 2's shows its benefits.
            gui.StartCoroutine(gui.ShowIE<GUI_MyProfile>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyProfile>() != null && gui.Get<GUI_MyProfile>().inputEnabled));
            TestWorld.Tap(gui.Get<GUI_MyProfile>().GetManager.GetTab(3));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MyProfile_VIPPage>() != null && gui.Get<GUI_MyProfile_VIPPage>().inputEnabled));
            GUI_MyProfile_VIPPage vip = gui.Get<GUI_MyProfile_VIPPage>();
            Assert.False(vip.vipButtons[0].transform.Find("bgr_locked").gameObject.activeSelf);
            Assert.True(vip.vipButtons[1].transform.Find("bgr_locked").gameObject.activeSelf);
            TestWorld.Tap(vip.vipButtons[1].transform);
            Assert.True(TestWorld.StepUntil(() => vip.goBenefits.activeSelf));
            Assert.Equal(VIPSystem.GetVIPLevelInfo(2).ToString(), vip.lblBenefitsDesc.text);
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
