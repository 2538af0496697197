// Stands in for the Unity engine: UnityEngine.Object (identity, fake null after Destroy, Instantiate, Destroy).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Emulates Unity object identity: once the destroyed flag is set, == null and the bool
    /// conversion treat the object as null while the reference still exists. Destroy, Instantiate
    /// and the Find methods hand their work to EngineHost.
    /// </summary>
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public string name
        {
            get { var c = this as Component; return c != null && c.gameObjectRef != null ? c.gameObjectRef.name : _name; }
            set { var c = this as Component; if (c != null && c.gameObjectRef != null) c.gameObjectRef.name = value; else _name = value ?? ""; }
        }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other)
        {
            if (other == null) return destroyed;
            var o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// Uses the default hash code, which two live objects can share, whereas Unity's instance
        /// IDs are distinct.
        /// </summary>
        public int GetInstanceID() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal Object ShallowCopy() { var c = (Object)MemberwiseClone(); c.destroyed = false; return c; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) EngineHost.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineHost.DestroyNow(obj); }
        /// <summary>
        /// Ignores allowDestroyingAssets, unlike Unity, which refuses to destroy assets without it.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)EngineHost.Clone(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)EngineHost.Clone(original, null, false, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent, false, position, rotation); }
        public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return EngineHost.Clone(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, null, false, position, rotation); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in EngineHost.LiveObjects(type)) return o;
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in EngineHost.LiveObjects(typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] FindObjectsOfType(Type type) { return new List<Object>(EngineHost.LiveObjects(type)).ToArray(); }
    }
}
