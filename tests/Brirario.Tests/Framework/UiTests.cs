/*
 * Exercises the UI service's panel and HUD stacks, and the asset service's loading from the
 * resources folder. Components are added to loaded prefabs so that pushes by path produce typed
 * instances. Pushes and pops are only queued; each takes effect in the Frame helper, which runs
 * one scheduler update and one engine step. The asset test points the engine's resources folder at
 * a temp directory and routes logging to MemoryOutput. Both the folder and logging are restored in
 * a finally block.
 */
using System.IO;
using System.Reflection;
using Brirario.Assets;
using Brirario.Json;
using Brirario.Logging;
using Brirario.UI;
using DradeLio;
using UnityEngine;
using Xunit;

namespace Brirario.Tests.Framework
{
    // The UI panel stack and assets.
    public class UiTests
    {
        public class ShopPanel : UIPanel { }

        public class TopHud : UIHUD { }

        /// <summary>
        /// _isBlocking is set in the constructor, so every instance blocks the HUDs beneath it.
        /// </summary>
        public class BlockingHud : UIHUD { public BlockingHud() { _isBlocking = true; } }

        static void Frame(Scheduler scheduler)
        {
            // Scheduler.Update is non-public, so it is invoked by reflection with a 0.033 s delta,
            // roughly one frame at 30 fps. The scheduler runs before the engine step with the same
            // delta.
            typeof(Scheduler).GetMethod("Update", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(scheduler, new object[] { 0.033f });
            EngineHost.Step(0.033f);
        }

        [Fact]
        public void PushesAndClosesPanelsAndHuds()
        {
            EngineHost.Reset();
            ServiceLocator.Flush();
            ServiceLocator.Bind<Scheduler>(BindType.Immediate);
            ServiceLocator.Bind<AssetService>();
            ServiceLocator.Bind<UIService>();
            var scheduler = ServiceLocator.Find<Scheduler>();
            var ui = ServiceLocator.Find<IUIService>();
            // The component is added to the prefab itself, so every instance spawned from
            // "Panels/Shop" carries a ShopPanel.
            Resources.Load<GameObject>("Panels/Shop").AddComponent<ShopPanel>();
            Resources.Load<GameObject>("Huds/Top").AddComponent<TopHud>();

            ShopPanel shop = null;
            TopHud hud = null;
            bool missingInit = false;
            ui.PushPanel<ShopPanel>("Panels/Shop", p => shop = p);
            ui.PushHUD<TopHud>("Huds/Top", h => hud = h);
            // No prefab exists at this path, so the push must finish without ever calling its init
            // callback.
            ui.PushPanel<ShopPanel>("Panels/None", p => missingInit = true);
            Frame(scheduler);

            Assert.NotNull(shop);
            Assert.False(missingInit);
            // Panels are nested two levels deep, under "UIDialog" and then "panel"; HUDs sit
            // directly under "hud".
            Assert.Equal("UIDialog", shop.transform.parent.name);
            Assert.Equal("panel", shop.transform.parent.parent.name);
            Assert.Equal("hud", hud.transform.parent.name);

            ui.PopHUD();
            Frame(scheduler);
            // Unity's overloaded equality makes a destroyed object compare equal to null, which
            // shows PopHUD destroyed the HUD.
            Assert.True(hud == null);
            Assert.False(shop == null);

            shop.Close();
            Frame(scheduler);
            Assert.True(shop == null);
            ui.PopPanel();
            Frame(scheduler);

            // A HUD popped from over a blocking HUD shows that one again, but not the HUD it hides.
            Resources.Load<GameObject>("Huds/Blocking").AddComponent<BlockingHud>();
            TopHud below = null;
            BlockingHud blocking = null;
            ui.PushHUD<TopHud>("Huds/Top", h => below = h);
            ui.PushHUD<BlockingHud>("Huds/Blocking", h => blocking = h);
            // This third HUD is pushed and popped before any frame, so the frame below sees only
            // its removal from over the blocking HUD.
            ui.PushHUD<TopHud>("Huds/Top");
            ui.PopHUD();
            Frame(scheduler);
            Assert.True(blocking.transform.parent.gameObject.activeSelf);
            Assert.False(below.gameObject.activeSelf);
            ServiceLocator.Flush();
        }

        [Fact]
        public void GetsAssets()
        {
            EngineHost.Reset();
            // The process id keeps the folder apart from other runs.
            var folder = Path.Combine(Path.GetTempPath(), "brirario-assets-" + System.Environment.ProcessId);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "note.txt"), "hi");
            var resources = EngineHost.ResourcesFolder;
            EngineHost.ResourcesFolder = folder;
            var assets = new AssetService();
            // LoggingTests.Config is read here as a log config; the assertion below relies on it
            // sending warnings to MemoryOutput.
            LogSystem.Initialize(JsonParser.ParseObject(LoggingTests.Config));
            // Lines is static and shared by every test, so it is cleared before the single-line
            // assertion.
            MemoryOutput.Lines.Clear();
            try
            {
                Assert.Equal("hi", assets.Get<TextAsset>("note").text);
                Assert.Null(assets.Get<TextAsset>("missing"));
                Assert.Equal("Warn AssetService: Resource \"missing\" could not be loaded.", Assert.Single(MemoryOutput.Lines));
                var prefab = Resources.Load<GameObject>("thing");
                // Get for a GameObject returns a new instance, not the prefab that Resources.Load
                // returns.
                Assert.NotSame(prefab, assets.Get<GameObject>("thing"));
            }
            finally
            {
                EngineHost.ResourcesFolder = resources;
                // Passing null resets logging so later tests do not write to MemoryOutput.
                LogSystem.Initialize(null);
            }
        }
    }
}
