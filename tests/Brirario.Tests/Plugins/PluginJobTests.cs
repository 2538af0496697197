using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Brirario.Game.NotificationManaging;
using Brirario.Tests.Server;

namespace Brirario.Tests.Plugins
{
    // The jobs that reach outside services through PluginManager, from the game's own screens: sign-in answers not
    // signed in, the store answers unpaid, the ad networks have no video, a local notification is kept in the process.
    public class PluginJobTests
    {
        /// <summary>
        /// The two frames after the tap let the touch reach the button and its handler run before
        /// the caller asserts.
        /// </summary>
        static void Tap(string path)
        {
            EngineHost.Tap(path);
            TestWorld.Step(2);
        }

        /// <summary>The store opened on a page, with the packs its scene placed there.</summary>
        static void StorePage(GUI_Store.eOpenType page)
        {
            // The store is opened through its coroutine on the page asked for. The wait runs until
            // the actual page exists and takes input, so the tap that follows reaches a live
            // button.
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.ShowIE<GUI_Store>((int)page));
            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_Store>() != null && GUI_2D.Instance.Get<GUI_Store>().GetActualPage != null
                && GUI_2D.Instance.Get<GUI_Store>().GetActualPage.inputEnabled));
        }

        [Fact]
        public void FirstLaunchFacebookSignInIsRefusedAndGuestGoesOn()
        {
            ServerJobTests.Connected();
            User.Me.Age = 20;
            GUI_2D.Instance.StartCoroutine(GUI_2D.Instance.CheckConnection());
            Assert.True(TestWorld.StepUntil(() => User.WaitForUserSelection));
            GUI_ServerConnection screen = GUI_2D.Instance.Get<GUI_ServerConnection>();
            Assert.Equal(GUI_ServerConnection.eState.loaded, screen.State);

            // The Facebook sign-in answers "not signed in", so the screen stays on its loaded
            // state and keeps waiting for the player's choice.
            Tap("GUI_2D/GUI_ServerConnection/goLoaded/btn_login_fb");
            Assert.False(PluginManager.social.IsLoggedIn(eSocialAdapter.Facebook));
            Assert.Equal(GUI_ServerConnection.eState.loaded, screen.State);
            Assert.True(User.WaitForUserSelection);

            // The guest choice ends the wait and moves the screen on to its guest-attention state.
            Tap("GUI_2D/GUI_ServerConnection/goLoaded/btn_login_guest");
            Assert.False(User.WaitForUserSelection);
            Assert.Equal(GUI_ServerConnection.eState.login_guest_attention, screen.State);
        }

        [Fact]
        public void GoldPackPurchaseIsDeclinedAndNothingIsValidated()
        {
            ServerJobTests.Connected();
            int gold = User.Me.Inventory.Get(eItemID.gold);
            List<PurchaseFailureReason> failed = new List<PurchaseFailureReason>();
            // Every failure reason the store reports is collected, so the test can check that
            // exactly one decline came back.
            System.Action<eIAP, PurchaseFailureReason> onFailed = (iap, reason) => failed.Add(reason);
            PluginManager.iap.OnPurchaseFailed += onFailed;
            int validations = 0;
            // The real validator is kept and swapped for a counter. A count of 0 then shows that
            // no receipt ever reached validation.
            IAPManager.ValidateReceiptDelegate validate = PluginManager.iap.ValidateReceiptMethod;
            PluginManager.iap.ValidateReceiptMethod = (receipt, signature, product, iap, bundleID, rec2) => validations++;
            try
            {
                StorePage(GUI_Store.eOpenType.golds);
                Tap("GUI_2D/GUI_Store/GUI_Store_GoldPage(Clone)/gold_pack_1");

                Assert.True(TestWorld.StepUntil(() => failed.Count > 0));
                Assert.Equal(new[] { PurchaseFailureReason.PaymentDeclined }, failed);
                Assert.Equal(0, validations);
                // PlayerPrefs returns the "-1" default only when no transaction id was stored
                // under this key.
                Assert.NotEqual("-1", PlayerPrefs.GetString("liaptrid", "-1")); // the server opened the transaction
                Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_InfoPopup>() != null));
                // The gold balance must be unchanged after the declined payment.
                Assert.Equal(gold, User.Me.Inventory.Get(eItemID.gold));
            }
            finally
            {
                PluginManager.iap.ValidateReceiptMethod = validate;
                PluginManager.iap.OnPurchaseFailed -= onFailed;
            }
        }

        [Fact]
        public void PaidPurchaseIsValidatedByTheServerAndGrantsThePack()
        {
            ServerJobTests.Connected();
            StoreStandIn.ApprovePurchases = true; // only a test's own call pays
            // The main-menu flag is raised for this purchase and lowered again in finally, so
            // later tests start with it false.
            GUI_MainMenu.isMainMenuReached = true;
            int gold = User.Me.Inventory.Get(eItemID.gold);
            DIAP pack = IAPDatas.GetIAPData(eIAP.gold_pack_1);
            // The amount must be positive, or the final wait could pass on an unchanged inventory.
            int amount = pack.Reward.GetItemAmount(eItemID.gold);
            Assert.True(amount > 0);
            try
            {
                StorePage(GUI_Store.eOpenType.golds);
                Tap("GUI_2D/GUI_Store/GUI_Store_GoldPage(Clone)/gold_pack_1");

                // The wait needs the exact sum, so the pack must be granted once and only once.
                Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.gold) == gold + amount));
            }
            finally
            {
                GUI_MainMenu.isMainMenuReached = false;
            }
        }

        [Fact]
        public void StoreVideoWithoutAVideoWarnsAndGrantsNothing()
        {
            ServerJobTests.Connected();
            int coins = User.Me.Inventory.Get(eItemID.coin);
            // The last video action is cleared so that a null afterwards shows this tap recorded
            // none.
            CGame.LastVideoAction = null;
            StorePage(GUI_Store.eOpenType.coins);

            Tap("GUI_2D/GUI_Store/GUI_Store_CoinPage(Clone)/video_coin");

            Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_InfoPopup>() != null));
            Assert.Null(CGame.LastVideoAction);
            Assert.Equal(coins, User.Me.Inventory.Get(eItemID.coin));
        }

        [Fact]
        public void RestorePurchasesIsLockedForChildrenAndAsksTheStoreOtherwise()
        {
            ServerJobTests.Connected();
            // The page sits on a root object named "options", which is why the taps below use
            // "options/btn_restore".
            GUI_Settings_OptionsPage page = new GameObject("options").AddComponent<GUI_Settings_OptionsPage>();
            GUI_2D.Instance.StartCoroutine(page.Show());
            Assert.True(TestWorld.StepUntil(() => page.inputEnabled));
            bool succeeded = false;
            System.Action<eIAP, int> onSuccess = (iap, bundle) => succeeded = true;
            PluginManager.iap.OnPurchaseSuccess += onSuccess;
            try
            {
                // At age 10 the restore button only shows an info popup.
                User.Me.Age = 10;
                Tap("options/btn_restore");
                Assert.True(TestWorld.StepUntil(() => GUI_2D.Instance.Get<GUI_InfoPopup>() != null));

                // The child's popup is closed so that the null check below can only see a new one.
                GUI_2D.Instance.CloseImmediate<GUI_InfoPopup>();
                User.Me.Age = 20;
                Tap("options/btn_restore");
                // A fixed 10 frames are stepped for the adult's restore. In that time no popup may
                // open and no purchase success may be reported.
                TestWorld.Step(10);
                Assert.Null(GUI_2D.Instance.Get<GUI_InfoPopup>());
                Assert.False(succeeded);
            }
            finally
            {
                PluginManager.iap.OnPurchaseSuccess -= onSuccess;
            }
        }

        [Fact]
        public void PausingKeepsTheReturnRemindersOnceTheirTopicIsPush()
        {
            ServerJobTests.Connected();
            User.Me.NotificationFlag = NotificationSettings.DefaultValue; // in-game only
            // The scheduled list is emptied so that only notifications from this test's pauses are
            // counted.
            PluginManager.core.scheduled.Clear();

            // With no push topic subscribed, the pause must not keep any weekly reminder.
            EngineHost.SendToAll("OnApplicationPause", true);
            Assert.DoesNotContain(PluginManager.core.scheduled, n => n.repeat == eLocalNotificationRepeatInterval.Week);

            // Once the General topic is subscribed, the next pause keeps weekly reminders. The
            // checks require one due more than 71 hours ahead and one more than 6.9 days ahead,
            // and both may be met by the same reminder.
            NotificationSettings.SubscribeTopic(eNotificationTopic.General, true);
            EngineHost.SendToAll("OnApplicationPause", true);
            Assert.Contains(PluginManager.core.scheduled, n => n.repeat == eLocalNotificationRepeatInterval.Week && n.due > System.DateTime.Now.AddHours(71));
            Assert.Contains(PluginManager.core.scheduled, n => n.repeat == eLocalNotificationRepeatInterval.Week && n.due > System.DateTime.Now.AddDays(6.9));
        }
    }
}
