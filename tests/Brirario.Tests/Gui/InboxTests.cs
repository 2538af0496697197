using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The login fetches the player's inbox; the inbox popup lists the unread messages, and tapping one reads it
    // on the server, which pays its rewards and takes it out of the inbox.
    public class InboxTests
    {
        [Fact]
        public void AGiftPlacedInTheInboxArrivesAtLoginAndPaysWhenRead()
        {
            // A fresh player; a gift placed in its inbox while the stand-in is stopped; the player's next login.
            Server.ServerJobTests.Connected();
            int id = User.Me.ID;
            TestWorld.PlaceMessage(new GameServer.InboxMessage { UserID = id, Type = (int)ServerMessage.eType.gifts, Title = "A gift",
                Arrive = "2026-12-01 10:00:00", Rewards = (int)eItemID.gold + ",100" });
            MessageSystem.Instance.Messages.Clear();
            Server.ServerJobTests.Connected(id);
            Assert.True(TestWorld.StepUntil(() => MessageSystem.Instance.GetMessages<ServerMessage_Gifts>() != null));
            int gold = User.Me.Inventory.Get(eItemID.gold);

            GUI_2D gui = GUI_2D.Instance;
            gui.StartCoroutine(gui.ShowIE<GUI_MessagesPopup>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MessagesPopup>() != null && gui.Get<GUI_MessagesPopup>().inputEnabled));
            GUI_MessagesPopup popup = gui.Get<GUI_MessagesPopup>();
            Assert.Equal("A gift", popup.lbl_rows[0].text);
            Assert.False(popup.btn_rows[1].gameObject.activeSelf);

            TestWorld.Tap(popup.btn_rows[0]);
            Assert.True(TestWorld.StepUntil(() => User.Me.Inventory.Get(eItemID.gold) == gold + 100));
            Assert.True(TestWorld.StepUntil(() => MessageSystem.Instance.Messages.Count == 0 && gui.Get<GUI_Validating>() == null));
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
