// Stands in for the Unity engine: the host's side (player loop, scenes, object registry, settings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What the Unity player would do around the game's scripts: the frame loop, scene loading,
    /// the object registry and where data lives. The start and the tests drive it.</summary>
    public static class EngineHost
    {
        static string dataFolder, resourcesFolder;

        /// <summary>Folder of the PlayerPrefs file and of Application.persistentDataPath.</summary>
        public static string DataFolder
        {
            get { return dataFolder ?? (dataFolder = Environment.GetEnvironmentVariable("BRIRARIO_DATA") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerData")); }
            set { dataFolder = value; PlayerPrefs.Reload(); }
        }
        /// <summary>Folder that Resources.Load reads (paths without extension, as in Unity).</summary>
        public static string ResourcesFolder
        {
            get { return resourcesFolder ?? (resourcesFolder = Environment.GetEnvironmentVariable("BRIRARIO_RESOURCES") ?? System.IO.Path.Combine(AppContext.BaseDirectory, "Resources")); }
            set { resourcesFolder = value; Resources.ClearCache(); }
        }
        /// <summary>How many levels of blank placeholder objects fill a component's serialized references: the game's
        /// GUI root, a screen, a page and its parts, so a script the scene holds has the objects it uses.</summary>
        public static int PlaceholderDepth = 4;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<int, KeyValuePair<string, Action<string>>> scenes = new Dictionary<int, KeyValuePair<string, Action<string>>>();
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>();
        static int activeScene = -1, pendingScene = -1;
        static float fixedAccumulator;
        static string tapPath;
        internal static GameObject tapped;

        static readonly List<Action> nextFrame = new List<Action>();
        /// <summary>Runs the action at the start of the next frame (for answers that arrive later, like a store's).</summary>
        internal static void Post(Action action) { nextFrame.Add(action); }

        class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        // ---------------- host API ----------------

        /// <summary>Says what a scene is: its build index, its name, and what makes its root objects (given the scene name).</summary>
        public static void RegisterScene(int buildIndex, string name, Action<string> buildRootObjects)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action<string>>(name, buildRootObjects);
        }

        /// <summary>One engine frame: Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end of frame, Destroy, scene change.</summary>
        public static void Step(float deltaTime)
        {
            if (stepping) return;
            stepping = true;
            try { Frame(deltaTime); }
            finally { stepping = false; }
        }
        static bool stepping;

        static void Frame(float deltaTime)
        {
            if (activeScene < 0 && pendingScene < 0 && scenes.ContainsKey(0)) LoadSceneNow(0);
            Time.Advance(deltaTime);
            Input.BeginFrame(tapPath);
            tapPath = null;
            var posted = nextFrame.ToArray(); nextFrame.Clear();
            foreach (var a in posted)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }

            RunStarts();
            fixedAccumulator += Time.deltaTime;
            int fixedSteps = 0;
            // Catch-up is capped at five fixed steps per frame here, whereas Unity bounds it
            // through Time.maximumDeltaTime instead. Time past the cap stays in the accumulator:
            // with fixedDeltaTime 0.02 and a Time.deltaTime of 0.2, five steps run and 0.1 carries
            // over to the next frame.
            while (fixedAccumulator >= Time.fixedDeltaTime && fixedSteps < 5 && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime; fixedSteps++;
                Time.inFixedTimeStep = true;
                foreach (var b in behaviours.ToArray()) if (Runs(b)) CallMessage(b, "FixedUpdate", null, true);
                Time.inFixedTimeStep = false;
                RunCoroutines(Phase.Fixed);
            }
            foreach (var b in behaviours.ToArray()) if (Runs(b)) CallMessage(b, "Update", null, true);
            RunInvokes();
            RunCoroutines(Phase.Update);
            foreach (var b in behaviours.ToArray()) if (Runs(b)) CallMessage(b, "LateUpdate", null, true);
            RunCoroutines(Phase.EndOfFrame);
            RunDestroys();
            if (pendingScene >= 0) { int s = pendingScene; pendingScene = -1; LoadSceneNow(s); }
        }

        /// <summary>Input: the next frame reports a touch (and mouse press) on the object at this path ("Root/child").</summary>
        public static void Tap(string objectPath) { tapPath = objectPath; }

        /// <summary>Drops every object, coroutine, timer and scene; time and input start again (for tests).</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); nextFrame.Clear();
            scenes.Clear(); layers.Clear();
            activeScene = -1; pendingScene = -1; fixedAccumulator = 0f; tapPath = null; tapped = null;
            Time.ResetClock(); Input.ResetState(); Resources.ClearCache(); Application.ResetState();
            TouchScreenKeyboard.ResetState(); Purchasing.StoreStandIn.Reset();
        }

        // ---------------- scenes ----------------

        internal static Scene SceneOf(GameObject g) { return g.sceneIndex >= 0 ? MakeScene(g.sceneIndex) : default(Scene); }
        internal static Scene ActiveScene { get { return MakeScene(activeScene); } }
        static Scene MakeScene(int index)
        {
            KeyValuePair<string, Action<string>> s;
            return scenes.TryGetValue(index, out s) ? new Scene(index, s.Key) : new Scene(index, index < 0 ? "" : "Scene" + index);
        }
        internal static int SceneCountInBuild { get { return scenes.Count; } }
        internal static int SceneIndex(string name)
        {
            foreach (var kv in scenes) if (kv.Value.Key == name) return kv.Key;
            return -1;
        }
        internal static void RequestScene(int index)
        {
            if (!scenes.ContainsKey(index)) { Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings"); return; }
            pendingScene = index;
        }
        static void LoadSceneNow(int index)
        {
            // Objects made before any scene was loaded (by the start) count as the first scene's own.
            if (activeScene >= 0)
            {
                foreach (var g in objects.ToArray())
                    if (!g.destroyed && !g.isAsset && g.transform.parent == null && !g.keepOnLoad) DestroyNow(g);
            }
            else foreach (var g in objects) g.sceneIndex = index;
            activeScene = index;
            var s = scenes[index];
            s.Value?.Invoke(s.Key);
            SceneManager.RaiseLoaded(ActiveScene);
        }

        // ---------------- registry ----------------

        internal static void Register(GameObject g)
        {
            if (g.isAsset) return;
            g.sceneIndex = activeScene;
            objects.Add(g);
        }
        internal static IEnumerable<GameObject> LiveGameObjects() { return objects.Where(g => !g.destroyed); }
        internal static IEnumerable<Object> LiveObjects(Type type)
        {
            foreach (var g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }
        internal static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                var path = name.TrimStart('/');
                int i = path.IndexOf('/');
                string root = i < 0 ? path : path.Substring(0, i), rest = i < 0 ? "" : path.Substring(i + 1);
                foreach (var g in objects)
                {
                    if (g.destroyed || g.transform.parent != null || g.name != root || !g.activeInHierarchy) continue;
                    var t = Walk(g.transform, rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (var g in objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
            return null;
        }
        internal static GameObject FindAny(string path)
        {
            var p = path.TrimStart('/');
            int i = p.IndexOf('/');
            string root = i < 0 ? p : p.Substring(0, i), rest = i < 0 ? "" : p.Substring(i + 1);
            foreach (var g in objects)
            {
                if (g.destroyed || g.transform.parent != null || g.name != root) continue;
                var t = Walk(g.transform, rest);
                if (t != null) return t.gameObject;
            }
            return null;
        }
        /// <summary>A path below an object, as Transform.Find; a part "name#2" is the second child of that name (rows that share one).</summary>
        static Transform Walk(Transform t, string path)
        {
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                int hash = part.LastIndexOf('#'), n;
                if (hash < 0 || !int.TryParse(part.Substring(hash + 1), out n)) { t = t.Find(part); if (t == null) return null; continue; }
                string name = part.Substring(0, hash);
                t = t.children.Where(c => !c.destroyed && c.gameObject.name == name).Skip(n - 1).FirstOrDefault();
                if (t == null) return null;
            }
            return t;
        }
        internal static int LayerOf(string name)
        {
            if (string.IsNullOrEmpty(name)) return -1;
            int l;
            // A layer name that has no entry yet is given the next index from 8 upward, up to 31,
            // and kept until Reset. Unity instead gives -1 for any layer name not defined in the
            // project.
            if (!layers.TryGetValue(name, out l)) { l = 8 + layers.Count; if (l > 31) return -1; layers[name] = l; }
            return l;
        }

        // ---------------- components and lifecycle ----------------

        internal static Component AddComponent(GameObject g, Type type, int depth)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return g.transform;
            // An abstract type is swapped for one concrete engine type (Renderer becomes
            // MeshRenderer, and so on), and any other abstract type or interface yields null.
            // Unity does not add an abstract component type at all.
            if (type.IsAbstract || type.IsInterface) type = ConcreteFor(type);
            if (type == null) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (t != null && g.GetComponent(t) == null) AddComponent(g, t, depth);
            if (type.IsDefined(typeof(DisallowMultipleComponent), true) && g.GetComponent(type) != null) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = g;
            g.components.Add(c);
            // The serialized references of a new component are filled with blank placeholder
            // objects, down to depth levels. Unity leaves such references null after AddComponent.
            if (depth > 0) Placeholders.Fill(c, depth);
            var mb = c as MonoBehaviour;
            if (mb != null && !g.isAsset)
            {
                behaviours.Add(mb);
                Wake(mb);
            }
            return c;
        }

        internal static Type ConcreteFor(Type t)
        {
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(Collider2D)) return typeof(BoxCollider2D);
            if (t == typeof(Joint)) return typeof(CharacterJoint);
            if (t == typeof(Texture)) return typeof(Texture2D);
            return null;
        }

        static bool Runs(MonoBehaviour b) { return !b.destroyed && b.started && b.enabledFlag && b.gameObjectRef.activeInHierarchy; }

        static void Wake(MonoBehaviour b)
        {
            var g = b.gameObjectRef;
            if (b.destroyed || g.isAsset || !g.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; CallMessage(b, "Awake", null, true); }
            if (b.destroyed) return;
            bool should = b.enabledFlag && g.activeInHierarchy;
            if (should && !b.onEnabled) { b.onEnabled = true; CallMessage(b, "OnEnable", null, true); }
        }

        /// <summary>After SetActive or enabled changes: Awake, OnEnable and OnDisable as Unity calls them.</summary>
        internal static void Refresh(GameObject g)
        {
            if (g.isAsset || g.destroyed) return;
            bool active = g.activeInHierarchy;
            foreach (var c in g.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                if (active) Wake(b);
                else
                {
                    if (b.onEnabled) { b.onEnabled = false; CallMessage(b, "OnDisable", null, true); }
                    StopCoroutines(b, x => true);
                }
            }
            foreach (var child in g.transform.children.ToArray()) if (child.gameObject.activeSelfFlag) Refresh(child.gameObject);
        }
        internal static void Refresh(Behaviour c)
        {
            var b = c as MonoBehaviour;
            if (b == null || b.destroyed || b.gameObjectRef.isAsset) return;
            if (b.enabledFlag) Wake(b);
            else if (b.onEnabled) { b.onEnabled = false; CallMessage(b, "OnDisable", null, true); }
        }
        internal static void Reparented(GameObject g, bool wasActive)
        {
            if (wasActive != g.activeInHierarchy) Refresh(g);
        }

        static void RunStarts()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                var pending = behaviours.Where(b => !b.started && !b.destroyed && b.awoken && b.enabledFlag && b.gameObjectRef.activeInHierarchy).ToArray();
                if (pending.Length == 0) return;
                foreach (var b in pending)
                {
                    if (b.started || b.destroyed) continue;
                    b.started = true;
                    var r = CallMessage(b, "Start", null, true) as IEnumerator;
                    if (r != null) StartCoroutine(b, r, "Start");
                }
            }
        }

        // ---------------- messages ----------------

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static MethodInfo FindMethod(Type type, string name, bool withArg)
        {
            var key = new KeyValuePair<Type, string>(type, name + (withArg ? "/1" : "/0"));
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 || (withArg && n == 1)) { if (m == null || (withArg && n == 1 && m.GetParameters().Length == 0)) m = mi; }
                }
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a message (public or not) as Unity does; exceptions are logged, not thrown.</summary>
        internal static object CallMessage(MonoBehaviour b, string name, object arg, bool noArg = false)
        {
            var m = FindMethod(b.GetType(), name, !noArg);
            if (m == null) return null;
            var ps = m.GetParameters();
            if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
            try { return m.Invoke(b, ps.Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            catch (ArgumentException e) { Debug.LogException(e); return null; }
        }

        /// <summary>Sends a message with one argument (OnApplicationPause(bool) and the like) to every live behaviour.</summary>
        public static void SendToAll(string message, object argument)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.gameObjectRef.activeInHierarchy && b.enabledFlag) CallMessage(b, message, argument, argument == null);
        }

        // ---------------- coroutines ----------------

        enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            Advance(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0 && !c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    c.stack.Push((IEnumerator)y);
                    continue;
                }
                c.wait = y; c.waitStart = Time.time; c.waitFrame = Time.frameCount;
                return;
            }
            c.done = true;
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            var w = c.wait;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (phase != Phase.Update) return false;
            if (w == null) return Time.frameCount > c.waitFrame;
            if (w is WaitForSeconds) return Time.time >= c.waitStart + ((WaitForSeconds)w).seconds;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return Time.frameCount > c.waitFrame;
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) { coroutines.Remove(c); continue; }
                if (c.owner.destroyed || !c.owner.gameObjectRef.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (!Ready(c, phase)) continue;
                Advance(c);
                if (c.done) coroutines.Remove(c);
            }
        }

        // ---------------- Invoke ----------------

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (Time.time < i.time || !invokes.Contains(i)) continue;
                if (i.repeat > 0f) i.time += i.repeat; else invokes.Remove(i);
                if (i.owner.gameObjectRef.activeInHierarchy || i.repeat <= 0f) CallMessage(i.owner, i.method, null, true);
            }
        }

        // ---------------- Destroy ----------------

        internal static void QueueDestroy(Object o, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + Math.Max(0f, delay)));
        }
        static void RunDestroys()
        {
            var due = destroyQueue.Where(kv => kv.Value <= Time.time).ToList();
            foreach (var kv in due) destroyQueue.Remove(kv);
            foreach (var kv in due) if (!kv.Key.destroyed) DestroyNow(kv.Key);
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var g = o as GameObject;
            if (g != null)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                g.transform.parentRef?.children.Remove(g.transform);
                g.transform.parentRef = null;
                g.destroyed = true; g.transform.destroyed = true;
                objects.Remove(g);
                return;
            }
            var comp = o as Component;
            if (comp != null)
            {
                if (comp is Transform) { DestroyNow(comp.gameObject); return; }
                DestroyComponent(comp);
                return;
            }
            o.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            var b = c as MonoBehaviour;
            if (b != null)
            {
                if (b.onEnabled) { b.onEnabled = false; CallMessage(b, "OnDisable", null, true); }
                if (b.awoken) CallMessage(b, "OnDestroy", null, true);
                StopCoroutines(b, x => true);
                CancelInvoke(b, null);
                behaviours.RemoveAll(x => ReferenceEquals(x, b));
            }
            c.destroyed = true;
            // By reference: a game class may override Equals (Part compares part ids), which the engine never calls.
            c.gameObjectRef?.components.RemoveAll(x => ReferenceEquals(x, c));
        }

        // ---------------- Instantiate ----------------

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(go, map);
            clone.name = go.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, worldStays);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            foreach (var kv in map)
                if (kv.Key is Component && !(kv.Key is Transform)) Placeholders.CopyFields((Component)kv.Key, (Component)kv.Value, map);
            // A prefab's own references that its placeholder left empty are filled in the copy, as for a new component.
            foreach (var kv in map)
                if (kv.Value is Component && !(kv.Value is Transform)) Placeholders.Fill((Component)kv.Value, PlaceholderDepth);
            if (clone.activeInHierarchy) WakeTree(clone);
            if (original is GameObject) return clone;
            object mapped;
            return map.TryGetValue(original, out mapped) ? (Object)mapped : null;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, false) { layer = src.layer, tag = src.tag };
            g.activeSelfFlag = src.activeSelfFlag;
            map[src] = g; map[src.transform] = g.transform;
            var st = (RectTransform)src.transform; var dt = (RectTransform)g.transform;
            dt.localPos = st.localPos; dt.localRot = st.localRot; dt.localScl = st.localScl;
            dt.anchorMin = st.anchorMin; dt.anchorMax = st.anchorMax; dt.pivot = st.pivot; dt.anchoredPosition = st.anchoredPosition; dt.sizeDelta = st.sizeDelta;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObjectRef = g;
                var sb = c as Behaviour;
                if (sb != null) ((Behaviour)n).enabledFlag = sb.enabledFlag;
                g.components.Add(n);
                map[c] = n;
                if (n is MonoBehaviour) behaviours.Add((MonoBehaviour)n);
            }
            foreach (var child in src.transform.children)
            {
                if (child.destroyed) continue;
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentRef = g.transform;
                g.transform.children.Add(cc.transform);
            }
            return g;
        }
        static void WakeTree(GameObject g)
        {
            foreach (var c in g.components.ToArray()) if (c is MonoBehaviour) Wake((MonoBehaviour)c);
            foreach (var child in g.transform.children.ToArray()) if (child.gameObject.activeSelfFlag) WakeTree(child.gameObject);
        }

        /// <summary>Makes an object that lives outside every scene (a prefab or asset): no messages, kept until Reset.</summary>
        internal static GameObject NewAsset(string name)
        {
            return new GameObject(name, true);
        }
    }
}
