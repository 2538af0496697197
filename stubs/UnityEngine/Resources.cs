// Stands in for the Unity engine: Resources (from EngineHost.ResourcesFolder), SceneManager and scenes, asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Serves Resources loads from files under the host's resources folder, cached per asked type
    /// and path, and makes a blank object when no file fits. Asset bundles hand their loads back to
    /// Resources.Load, and SceneManager passes scene requests to the host.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".json", ".xml", ".csv", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
        internal static void ClearCache() { cache.Clear(); }

        static string FileFor(string path)
        {
            var folder = EngineHost.ResourcesFolder;
            var full = Path.Combine(folder, path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (dir == null || !Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta"));
        }
        static bool IsText(string file) { return textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>
        /// Unity returns null for a missing resource, but for most types this stub returns a blank
        /// object of the asked type; only a TextAsset with no readable text file comes back null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + ":" + path;
            Object o;
            if (cache.TryGetValue(key, out o) && !o.destroyed) return o;
            o = Make(path, systemTypeInstance, FileFor(path));
            if (o != null) cache[key] = o;
            return o;
        }

        static Object Make(string path, Type type, string file)
        {
            var name = Path.GetFileName(path);
            if (file != null && IsText(file) && type.IsAssignableFrom(typeof(TextAsset)))
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            if (type == typeof(TextAsset)) return null;
            return Blank(type, name, file);
        }

        /// <summary>Missing art and prefabs: a blank object of the asked type (a GameObject outside the scene for prefabs and components).</summary>
        internal static Object Blank(Type type, string name, string file)
        {
            if (type == typeof(Object) || type == typeof(GameObject)) return EngineHost.NewAsset(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                // A prefab named after its script (a tab page loaded by its base type) holds that script.
                var named = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false)).FirstOrDefault(t => t != null);
                if (named != null && type.IsAssignableFrom(named)) type = named;
                var g = EngineHost.NewAsset(name);
                return EngineHost.AddComponent(g, type, EngineHost.PlaceholderDepth);
            }
            var t = type.IsAbstract ? EngineHost.ConcreteFor(type) : type;
            if (t == null) return null;
            Object o;
            try { o = (Object)Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return null; }
            o.name = name;
            var tex = o as Texture2D;
            if (tex != null && file != null) tex.LoadImage(File.ReadAllBytes(file));
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var dir = Path.Combine(EngineHost.ResourcesFolder, path.Replace('/', Path.DirectorySeparatorChar));
            if (!Directory.Exists(dir)) return new Object[0];
            var list = new List<Object>();
            foreach (var f in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal))
            {
                var o = Load(path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f), systemTypeInstance);
                if (o != null) list.Add(o);
            }
            return list.ToArray();
        }
        /// <summary>
        /// These loads finish at once, so each request already holds its asset when returned. Unity
        /// loads in the background instead.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return new ResourceRequest { assetRef = Load<T>(path) }; }
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { assetRef = Load(path) }; }
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { assetRef = Load(path, type) }; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        /// <summary>
        /// This does nothing, while Unity unloads the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileName(path) } : null; }
        public static AssetBundle LoadFromMemory(byte[] binary) { return new AssetBundle(); }
        /// <summary>
        /// This is always true, while Unity answers whether the bundle holds that asset.
        /// </summary>
        public bool Contains(string name) { return true; }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        /// <summary>A pack holds no text; its other assets are the host's, by name, as Resources.Load makes them. An unloaded
        /// pack loads nothing more: as in the engine, asking it throws.</summary>
        public Object LoadAsset(string name, Type type)
        {
            if (destroyed) throw new NullReferenceException("The AssetBundle '" + this.name + "' has been unloaded.");
            return type == typeof(TextAsset) ? null : Resources.Load(name, type);
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest { assetRef = LoadAsset(name) }; }
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return new AssetBundleRequest { assetRef = LoadAsset<T>(name) }; }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { assetRef = LoadAsset(name, type) }; }
        public string[] GetAllAssetNames() { return new string[0]; }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
        public static bool ClearCache() { return true; }
        public static bool ClearAllCachedVersions(string assetBundleName) { return true; }
        public static bool IsVersionCached(string url, int version) { return false; }
        public static bool compressionEnabled { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly int index; readonly string sceneName;
        internal Scene(int index, string name) { this.index = index; sceneName = name; }
        public int buildIndex { get { return index; } }
        public string name { get { return sceneName; } }
        public string path { get { return sceneName; } }
        public bool isLoaded { get { return sceneName != null && SceneManager.GetActiveScene().index == index; } }
        public bool IsValid() { return sceneName != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public GameObject[] GetRootGameObjects()
        {
            var i = index;
            return EngineHost.LiveGameObjects().Where(g => g.transform.parent == null && g.sceneIndex == i).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.index == b.index && a.sceneName == b.sceneName; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return index; }
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        internal static void RaiseLoaded(Scene s) { sceneLoaded?.Invoke(s, LoadSceneMode.Single); }
        /// <summary>
        /// This is always 1, and GetSceneAt ignores its index, while Unity counts and indexes the
        /// loaded scenes. LoadScene also ignores its mode, so an Additive load acts as Single.
        /// </summary>
        public static int sceneCount { get { return 1; } }
        public static int sceneCountInBuildSettings { get { return EngineHost.SceneCountInBuild; } }
        public static Scene GetActiveScene() { return EngineHost.ActiveScene; }
        public static Scene GetSceneByName(string name) { var i = EngineHost.SceneIndex(name); return i < 0 ? default(Scene) : new Scene(i, name); }
        public static Scene GetSceneAt(int index) { return GetActiveScene(); }
        public static void LoadScene(int sceneBuildIndex) { EngineHost.RequestScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName)
        {
            var i = EngineHost.SceneIndex(sceneName);
            if (i < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else EngineHost.RequestScene(i);
        }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(sceneBuildIndex); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { LoadScene(sceneBuildIndex); return new AsyncOperation(); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return new AsyncOperation(); }
        public static bool UnloadScene(string sceneName) { return false; }
        public static bool UnloadScene(int sceneBuildIndex) { return false; }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return new AsyncOperation(); }
        public static bool SetActiveScene(Scene scene) { return scene == GetActiveScene(); }
    }
}
