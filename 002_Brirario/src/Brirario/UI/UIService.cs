/*
 * Runs a screen-space overlay UI made of named layer canvases (hud, panel, toast, debug) under one
 * persistent root canvas. Public calls never touch the scene directly. They enqueue PanelOp
 * objects, and IUpdatable.Update performs them in order, so results appear on the next update.
 * Each layer keeps a stack of UILayerObject entries. Push ops load a prefab instance through
 * AssetService and append it. Pop and close ops destroy an entry and reactivate those below it,
 * down to the nearest one marked HidesOthers. Initialize must run before any op is performed,
 * because ops use the asset service and the layers it sets up.
 */
using Brirario.Assets;
using DradeLio;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Brirario.UI {
    public class UIService : IUIService, IService, IDisposable, IUpdatable {
        /// <summary>
        /// Pending UI operations, performed first in, first out by Update.
        /// </summary>
        readonly Queue<PanelOp> _ops = new Queue<PanelOp>();
        readonly List<Layer> _layers = new List<Layer>();

		Scheduler _scheduler;
		AssetService _assetService;
        GameObject _gameObject;
        Canvas _mainCanvas;
        GameObject _esGameObject;
        EventSystem _eventSystem;
        
        public EventSystem EventSystem {
            get {
                return _eventSystem;
            }
        }

        void IService.Initialize() {
            _gameObject = new GameObject("UIService");
            // Keeps the UI root alive across scene loads. The event system object gets the same
            // treatment below.
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);
            _mainCanvas = _gameObject.AddComponent<Canvas>();
            _mainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
            var scaler = _gameObject.AddComponent<CanvasScaler>();
            // Scales the UI by the ratio of the screen size to 800x600, so layouts are authored at
            // that size.
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(800f, 600f);
            var raycaster = _gameObject.AddComponent<GraphicRaycaster>();
            _esGameObject = new GameObject("EventSystem");
            UnityEngine.Object.DontDestroyOnLoad(_esGameObject);
            _eventSystem = _esGameObject.AddComponent<EventSystem>();
            // The input module turns pointer and keyboard input into the events the UI receives.
            _esGameObject.AddComponent<StandaloneInputModule>();

            // Layers are created in this order as children of the main canvas, so each later one
            // follows the earlier ones in the hierarchy.
            AddLayer("hud");
            AddLayer("panel");
            AddLayer("toast");
            AddLayer("debug");

            _assetService = ServiceLocator.Find<AssetService>();
			_scheduler = ServiceLocator.Find<Scheduler>();
			// Queued ops run only in Update. Dispose removes this instance from the scheduler
			// again with Unschedule.
			_scheduler.Schedule(this);
        }

		void IDisposable.Dispose() {
			UnityEngine.Object.Destroy(_esGameObject);
            UnityEngine.Object.Destroy(_gameObject);
			_esGameObject = null;
			_gameObject = null;
			_scheduler.Unschedule(this);
		}

		void IUpdatable.Update(float dt) {
            // Count is checked on every pass, so ops queued while another op runs, for example
            // from an init callback, are performed in the same update.
            while(_ops.Count != 0) {
                _ops.Dequeue().Perform(this);
            }
        }

		public void PushPanel<PanelType>(string name, Action<PanelType> init = null) where PanelType : class, IUIPanel {
            // Wraps the typed callback to fit Action<IUILayerObject>. The op passes the component
            // it found as PanelType, so the cast succeeds, and a null init makes the wrapper do
            // nothing.
            _ops.Enqueue(new PushPanelOp<PanelType>() { PanelName = name, InitAction = (a) => {
                if(init != null) {
                    init(a as PanelType);
                }
            }
            });
        }
        
        public void PushPanel(string name, Action<IUIPanel> init = null) {
            // Matches the prefab by its UIPanel component and uses the default panel layer, where
            // earlier panels stay visible.
            _ops.Enqueue(new PushPanelOp<UIPanel>() { PanelName = name, InitAction = (a) => {
                if(init != null) {
                    init(a as IUIPanel);
                }
            }
            });
        }

        public void PopPanel() {
            _ops.Enqueue(new PopPanelOp());
        }

        /// <summary>
        /// A HUD push hides everything already in the "hud" layer.
        /// </summary>
        public void PushHUD<PanelType>(string name, Action<PanelType> init = null) where PanelType : class, IUIHUD {
            // The pushed entry is marked HidesOthers, so a later pop or close stops reactivating
            // at it.
            _ops.Enqueue(new PushPanelOp<PanelType>() { PanelName = name, InitAction = (a) => {
                if(init != null) {
                    init(a as PanelType);
                }
            }, AllowMultiple = false, Layer = "hud"
            });
        }

        public void PushHUD(string name, Action<IUIHUD> init = null) {
            _ops.Enqueue(new PushPanelOp<UIHUD>() { PanelName = name, InitAction = (a) => {
                if(init != null) {
                    init(a as IUIHUD);
                }
            }, AllowMultiple = false, Layer = "hud"
            });
        }

        /// <summary>
        /// Removes the top of the hud layer.
        /// </summary>
        public void PopHUD() {
            _ops.Enqueue(new PopPanelOp() { Layer = "hud" });
        }

        internal void Close(UILayerObject panel) {
             _ops.Enqueue(new ClosePanelOp(){
                Panel = panel
             });
        }

        public void CreateItem<ItemType>(string name, Action<ItemType> init = null) where ItemType : MonoBehaviour {
            // The new instance is not parented or added to any layer stack, so placement and
            // cleanup are left to the init callback and its caller.
            _ops.Enqueue(new CreateItemOp<ItemType>(){
                ItemName = name,
                InitAction = init
            });
        }

        Layer AddLayer(string name) {
            var layer = GetLayer(name);
            if(layer != null) {
                return layer;
            }

            var go = new GameObject(name);
            var canvas = go.AddComponent<Canvas>();
            // Adding the Canvas turns the transform into a RectTransform, which is why this cast
            // comes after AddComponent.
            var rt = go.transform as RectTransform;
            rt.SetParent(_mainCanvas.transform, false);
            // Anchors from zero to one with zero offsets stretch the layer over the whole main
            // canvas.
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            var raycaster = go.AddComponent<GraphicRaycaster>();
            layer = new Layer {
                Canvas = canvas,
                name = name
            };

            _layers.Add(layer);
            return layer;
        }

        Layer GetLayer(string name) {
            for(var i = 0; i < _layers.Count; i++) {
                if(_layers[i].name == name) {
                    return _layers[i];
                }
            }

            return null;
        }

        /* INTERNAL CLASSES */
        abstract class PanelOp {
            public abstract void Perform(UIService service);
        }
        
        class PushPanelOp<PanelType> : PanelOp where PanelType : IUILayerObject {
            public string PanelName;
            public string Layer = "panel";
            public bool AllowMultiple = true;
            public Action<IUILayerObject> InitAction;

            public override void Perform(UIService service) {
                // AssetService returns a new instance for a GameObject. It returns null, after
                // logging, when the name fails to load, and then nothing is pushed.
                var prefab = service._assetService.Get<GameObject>(PanelName);
                if(null == prefab) {
                    return;
                }

                var cmp = prefab.GetComponent<PanelType>();
                // The component must also be a UILayerObject. Otherwise the new instance is
                // destroyed and nothing is pushed.
                var panel = cmp as UILayerObject;
                if(null == panel) {
                    UnityEngine.Object.Destroy(prefab);
                    return;
                }

                // Layer must name a layer created by AddLayer.
                var layer = service.GetLayer(Layer);
                var actualPanel = cmp as UILayerObject;
                // A blocking panel is wrapped in a UIDialog, and the dialog rather than the panel
                // is parented and stacked. ClosePanelOp relies on this to find the dialog again.
                if(panel.IsBlocking) {
                    actualPanel = UIDialog.Create(panel);
                }
                actualPanel.rectTransform.SetParent(layer.Canvas.transform, false);

				// Example: hud holds [A] and B is pushed with AllowMultiple false. Every entry,
				// here A, is deactivated, B gets HidesOthers, and the stack becomes [A, B].
				if (!AllowMultiple) {
                    actualPanel.HidesOthers = true;
                    var node = layer.Stack.Last;
                    while(node != null) {
                        node.Value.gameObject.SetActive(false);
                        node = node.Previous;
                    }
				}

                layer.Stack.AddLast(actualPanel);

                // Init runs after stacking and receives the panel component itself, even when a
                // dialog wraps it.
                if(InitAction != null) {
                    InitAction(cmp);
                }
            }
        }

        class PopPanelOp : PanelOp {
             public string Layer = "panel";

             public override void Perform(UIService service) {
                var layer = service.GetLayer(Layer);
                if(null == layer || layer.Stack.Count == 0) {
                    return;
                }

                // Remove it
                UnityEngine.Object.Destroy(layer.Stack.Last.Value.gameObject);
                // Unity defers Destroy, but the stack entry is removed at once, so the walk below
                // already sees the new top.
                layer.Stack.RemoveLast();

                // Reactivates from the new top down through the first HidesOthers entry. With [P1,
                // P2 (HidesOthers), P3], popping P3 shows P2 and leaves P1 hidden.
                var node = layer.Stack.Last;
                while(node != null) {
                    node.Value.gameObject.SetActive(true);
                    if(node.Value.HidesOthers) {
                        break;
                    }

                    node = node.Previous;
                }
            }
        }

        class ClosePanelOp : PanelOp {
             public string Layer = "panel";
             public UILayerObject Panel;

             public override void Perform(UIService service) {
                var layer = service.GetLayer(Layer);
                if(null == layer || layer.Stack.Count == 0 || null == Panel) {
                    return;
                }

                if(Panel.IsBlocking) {
                    // If this panel is blocking, destroy it's parent dialog instead
                    var dialog = Panel.transform.parent.GetComponent<UILayerObject>();
                    // LinkedList.Remove finds the entry anywhere in the stack, so a panel below
                    // the top can be closed.
                    layer.Stack.Remove(dialog);
                    UnityEngine.Object.Destroy(dialog.gameObject);
                } else {
                    // Remove it
                    layer.Stack.Remove(Panel);
                    UnityEngine.Object.Destroy(Panel.gameObject);
                }

                // The same reactivation walk as in PopPanelOp, always starting from the current
                // top, whichever entry was removed.
                var node = layer.Stack.Last;
                while(node != null) {
                    node.Value.gameObject.SetActive(true);
                    if(node.Value.HidesOthers) {
                        break;
                    }

                    node = node.Previous;
                }
            }
        }

        class CreateItemOp<ItemType> : PanelOp where ItemType : MonoBehaviour {
             public string ItemName;
             public Action<ItemType> InitAction;

             public override void Perform(UIService service) {
                var prefab = service._assetService.Get<GameObject>(ItemName);
                if(null == prefab) {
                    return;
                }

                var cmp = prefab.GetComponent<ItemType>();
                // If the prefab lacks ItemType, its new instance is destroyed and the callback is
                // skipped.
                if(null == cmp) {
                    UnityEngine.Object.Destroy(prefab);
                    return;
                }

                if(InitAction != null) {
                    InitAction(cmp);
                }
            }
        }

        /// <summary>
        /// A named canvas plus its stack, with First as the bottom and Last as the top.
        /// </summary>
        class Layer {
            public Canvas Canvas;
            public readonly LinkedList<UILayerObject> Stack = new LinkedList<UILayerObject>();

            /// <summary>
            /// The layer name is stored as the canvas GameObject's name, so renaming one renames
            /// the other.
            /// </summary>
            public string name {
                get {
                    return Canvas.name; 
                }
                set {
                    Canvas.name = value;
                }
            }
        }
    }
}
