using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The news of the server's balance, shown once on the what's-new screen; the back key steps through the cards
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

            GameObject arena;
            GUI_WhatsNew whatsNew = Show(gui, out arena);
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

        [Fact]
        public void TheNewsButtonShowsTheOpenScreensCardsAgain()
        {
            GUI_2D gui = ProfileTests.NewPlayer();
            WhatsNewManager.datas.Clear();
            CGame.Instance.StartCoroutine(ServerCommunication.Instance.GetBalance());
            Assert.True(TestWorld.StepUntil(() => WhatsNewManager.datas.Count > 0));
            GameObject arena;
            GUI_WhatsNew whatsNew = Show(gui, out arena);

            // The top bar's news button shows the open screen again with the news already seen: the same cards.
            gui.StartCoroutine(gui.ShowIE<GUI_WhatsNew>(true));
            TestWorld.Step(30);
            Assert.True(arena != null && arena.activeSelf);
            Assert.True(whatsNew.goEnd != null && whatsNew.goEnd.activeSelf);
            Assert.Empty(TestWorld.Exceptions);
        }

        // The screen as the scene held it: its page dot and the arena card (the other kinds have no card here).
        static GUI_WhatsNew Show(GUI_2D gui, out GameObject arena)
        {
            GameObject go = new GameObject("GUI_WhatsNew");
            go.transform.SetParent(gui.transform);
            GUI_WhatsNew whatsNew = go.AddComponent<GUI_WhatsNew>();
            whatsNew.goDot.AddComponent<MeshRenderer>();
            arena = new GameObject("arena", typeof(GUI_WhatsNew_NewPvP));
            arena.transform.SetParent(go.transform);
            arena.SetActive(false);
            whatsNew.goNewsObjects = new List<GameObject> { null, null, arena, null, null, null };
            go.SetActive(false);

            gui.StartCoroutine(gui.ShowIE<GUI_WhatsNew>());
            Assert.True(TestWorld.StepUntil(() => whatsNew.inputEnabled));
            return whatsNew;
        }
    }
}
