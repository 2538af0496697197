// Stands in for the Unity engine: UnityEngine.GameObject (components, activity, tags, layers, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        internal int sceneIndex = -1;
        Transform _transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every object here gets a RectTransform, including assets, where Unity gives a plain
            // Transform to objects not made for UI. EngineHost.CloneTree casts to RectTransform on
            // the strength of this.
            _transform = new RectTransform();
            _transform.gameObjectRef = this;
            components.Add(_transform);
            EngineHost.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfFlag) return false;
                var p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        public SceneManagement.Scene scene { get { return EngineHost.SceneOf(this); } }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            activeSelfFlag = value;
            EngineHost.Refresh(this);
        }
        /// <summary>
        /// This only compares strings, so a tag that is not defined is simply unequal here. Unity
        /// reports an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type) { return EngineHost.AddComponent(this, type, EngineHost.PlaceholderDepth); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in components) if (!c.destroyed && c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); Collect(typeof(T), false, true, l); return l.ToArray(); }
        public Component[] GetComponents(Type type) { var l = new List<Component>(); Collect(type, false, true, l); return l.ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(typeof(T), true, includeInactive, l, true); return l.Count > 0 ? l[0] : default(T); }
        public Component GetComponentInChildren(Type type) { var l = new List<Component>(); Collect(type, true, false, l, true); return l.Count > 0 ? l[0] : null; }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(typeof(T), true, includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); Collect(typeof(T), true, includeInactive, result); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { var l = new List<Component>(); Collect(type, true, includeInactive, l); return l.ToArray(); }
        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = _transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) t.gameObject.Collect(typeof(T), false, true, l);
            return l.ToArray();
        }

        internal void Collect<T>(Type type, bool children, bool includeInactive, List<T> into, bool firstOnly = false)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components)
            {
                if (c.destroyed || !type.IsInstanceOfType(c)) continue;
                into.Add((T)(object)c);
                if (firstOnly) return;
            }
            if (!children) return;
            foreach (var child in _transform.children)
            {
                child.gameObject.Collect(type, true, includeInactive, into, firstOnly);
                if (firstOnly && into.Count > 0) return;
            }
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        /// <summary>
        /// The options argument is ignored, so nothing is reported when no component has the
        /// method. Unity logs an error in that case under RequireReceiver.
        /// </summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !c.destroyed) EngineHost.CallMessage(mb, methodName, value);
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            SendMessage(methodName, value, options);
            foreach (var child in _transform.children.ToArray()) child.gameObject.BroadcastMessage(methodName, value, options);
        }

        public static GameObject Find(string name) { return EngineHost.Find(name); }
        public static GameObject FindWithTag(string tag) { foreach (var g in EngineHost.LiveGameObjects()) if (g.tag == tag && g.activeInHierarchy) return g; return null; }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { var l = new List<GameObject>(); foreach (var g in EngineHost.LiveGameObjects()) if (g.tag == tag && g.activeInHierarchy) l.Add(g); return l.ToArray(); }
        /// <summary>
        /// Every primitive gets a BoxCollider here, whereas Unity gives each shape its own collider
        /// type, such as a SphereCollider for a sphere.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { var g = new GameObject(type.ToString()); g.AddComponent<MeshFilter>(); g.AddComponent<MeshRenderer>(); g.AddComponent<BoxCollider>(); return g; }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
