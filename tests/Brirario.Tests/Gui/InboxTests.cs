using System.Collections;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // G37: the inbox opened from the main menu lists the unread messages; tapping one reads it on the server, which
    // takes it out of the inbox.
    public class InboxTests
    {
        static ServerMessage Message(int id, ServerMessage.eType type, string readDate)
        {
            var ht = new Hashtable { { "msgid", id }, { "type", (int)type }, { "title", "Message " + id }, { "arrive_date", "2026-12-01 10:00:00" } };
            if (readDate != null) ht["read_date"] = readDate;
            return new ServerMessage_Gifts(ht, ZZSpriteData.eZZSprite.icon_daily);
        }

        [Fact]
        public void TappingAMessageReadsItAndTakesItOutOfTheInbox()
        {
            Server.ServerJobTests.Connected();
            GUI_2D gui = GUI_2D.Instance;
            MessageSystem.Instance.Messages.Clear();
            // What the server's message list (2501) held: a gift and one already read.
            MessageSystem.Instance.AddMessage(Message(7, ServerMessage.eType.gifts, null));
            MessageSystem.Instance.AddMessage(Message(8, ServerMessage.eType.gifts, "2026-12-02 10:00:00"));
            TestWorld.Exceptions.Clear();

            gui.StartCoroutine(gui.ShowIE<GUI_MessagesPopup>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_MessagesPopup>() != null && gui.Get<GUI_MessagesPopup>().inputEnabled));
            GUI_MessagesPopup popup = gui.Get<GUI_MessagesPopup>();
            Assert.True(popup.btn_rows[0].gameObject.activeSelf);
            Assert.False(popup.btn_rows[1].gameObject.activeSelf);
            Assert.Equal("Message 7", popup.lbl_rows[0].text);

            TestWorld.Tap(popup.btn_rows[0]);
            Assert.True(TestWorld.StepUntil(() => MessageSystem.Instance.GetMessage(7) == null && gui.GetActualGUI() == popup && popup.inputEnabled));
            Assert.Null(gui.Get<GUI_Validating>());
            Assert.False(popup.btn_rows[0].gameObject.activeSelf);
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
