using System;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Gui
{
    // The screen framework: a popup opened with GUI_2D.ShowIE runs its Show, takes a tap on its button (the touch
    // the engine reports) and closes; screens stack and the one below is reactivated.
    public class ScreenStackTests
    {
        /// <summary>A fresh engine with the GUI root as the scene holds it, less the top bar and map (they need the
        /// running game).</summary>
        internal static GUI_2D NewGui()
        {
            TestWorld.NewEngine();
            GUI_2D.Instance = null;
            var gui = new GameObject("GUI_2D").AddComponent<GUI_2D>();
            UnityEngine.Object.DestroyImmediate(gui.guiTopBar.gameObject);
            UnityEngine.Object.DestroyImmediate(gui.guiMap.gameObject);
            gui.guiTopBar = null;
            gui.guiMap = null;
            new GameObject("SoundManager").AddComponent<SoundManager>();
            TestWorld.Step();
            TestWorld.Exceptions.Clear();
            return gui;
        }

        [Fact]
        public void TapOnOkClosesThePopupAndRunsItsAction()
        {
            GUI_2D gui = NewGui();
            bool ok = false, cancel = false;
            gui.StartCoroutine(gui.ShowIE<GUI_OkCancelPopup>("title", "text", (Action)(() => ok = true), (Action)(() => cancel = true)));
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_OkCancelPopup>() != null && gui.Get<GUI_OkCancelPopup>().inputEnabled));

            EngineHost.Tap("GUI_2D/GUI_OkCancelPopup/btn_ok");
            Assert.True(TestWorld.StepUntil(() => ok));

            Assert.False(cancel);
            Assert.Null(gui.Get<GUI_OkCancelPopup>());
            Assert.Equal(0, gui.GetGUICount());
            Assert.Empty(TestWorld.Exceptions);
        }

        [Fact]
        public void ClosingTheTopScreenReactivatesTheOneBelow()
        {
            GUI_2D gui = NewGui();
            bool cancel = false;
            gui.StartCoroutine(gui.ShowIE<GUI_OkCancelPopup>("t", "x", (Action)null, (Action)(() => cancel = true)));
            TestWorld.Step(40);
            gui.StartCoroutine(gui.ShowIE<GUI_InfoPopup>("t2", "x2"));
            TestWorld.Step(40);
            Assert.Equal(2, gui.GetGUICount());
            Assert.False(gui.Get<GUI_OkCancelPopup>().inputEnabled);

            gui.StartCoroutine(gui.CloseIE<GUI_InfoPopup>());
            Assert.True(TestWorld.StepUntil(() => gui.Get<GUI_OkCancelPopup>().inputEnabled));

            // the back key runs the top screen's close action (cancel)
            Input.PressKey(KeyCode.Escape); TestWorld.Step(); Input.ReleaseKey(KeyCode.Escape);
            Assert.True(TestWorld.StepUntil(() => cancel));
            Assert.Equal(0, gui.GetGUICount());
            Assert.Empty(TestWorld.Exceptions);
        }
    }
}
