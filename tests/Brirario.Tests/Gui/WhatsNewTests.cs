using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // G38: the news of the server's balance, shown once on the what's-new screen; the back key steps through the cards
    // and past the last one closes it.
    public class WhatsNewTests
    {
        [Fact]
        public void SeenNewsAreNotCountedAgain()
        {
            GUI_2D gui = ProfileTests.NewPlayer();
            WhatsNewManager.datas.Clear();
            CGame.Instance.StartCoroutine(ServerCommunication.Instance.GetBalance());
            Assert.True(TestWorld.StepUntil(() => WhatsNewManager.datas.Count > 0));
            // A new car, a new gun, a new arena and a guild-war event, none seen yet.
            int news = WhatsNewManager.GetNewsCount(true);
            Assert.True(news >= 4);
            Assert.Equal(news, WhatsNewManager.GetNewsCount(false));

            // The screen as the scene held it: its page dot and the arena card (the other kinds have no card here).
            GameObject go = new GameObject("GUI_WhatsNew");
            go.transform.SetParent(gui.transform);
            GUI_WhatsNew whatsNew = go.AddComponent<GUI_WhatsNew>();
            whatsNew.goDot.AddComponent<MeshRenderer>();
            GameObject arena = new GameObject("arena", typeof(GUI_WhatsNew_NewPvP));
            arena.transform.SetParent(go.transform);
            arena.SetActive(false);
            whatsNew.goNewsObjects = new List<GameObject> { null, null, arena, null, null, null };
            go.SetActive(false);

            gui.StartCoroutine(gui.ShowIE<GUI_WhatsNew>());
            Assert.True(TestWorld.StepUntil(() => whatsNew.inputEnabled));
            Assert.True(arena.activeSelf);
            // News with no card to show are set aside as seen.
            Assert.Equal(1, WhatsNewManager.GetNewsCount(false));

            for (int i = 0; i < 2; i++)
            {
                Input.PressKey(KeyCode.Escape); TestWorld.Step(); Input.ReleaseKey(KeyCode.Escape);
                TestWorld.Step(30);
            }
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_WhatsNew>() == null));
            Assert.Equal(0, WhatsNewManager.GetNewsCount(false));
            Assert.Equal(news, WhatsNewManager.GetNewsCount(true));
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
