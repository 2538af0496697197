using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Brirario.Game.ResourceManaging
{
    public class AssetBundleManager
    {
        public static bool force = false;
        public static bool initied = false;

        public static AssetBundleManager.dOnUpdateDownloadInfo onUpdateDownloadInfo;
        public static dOnIEnumerator onDownloadAssetsFailed;
        public static Action onDownloadAssetsSuccess;

        // The packs come from the game server (the BRIRARIO_SERVER setting).
        public static string AssetBundleServerURL = ServerCommunication.SERVER + "/bundles/";

        private static Dictionary<string, AssetBundle> _assetBundles = new Dictionary<string, AssetBundle>(StringComparer.Ordinal);

        private static List<AssetBundleMetaData> _assetBundleMetaDatas = new List<AssetBundleMetaData>
        {
            new AssetBundleMetaData("hotrod_parts", 20),
            new AssetBundleMetaData("buggy_parts", 20),
            new AssetBundleMetaData("nascar_parts", 20),
            new AssetBundleMetaData("hummer_parts", 20),
            new AssetBundleMetaData("delorean_parts", 20),
            new AssetBundleMetaData("shared_resources", 20)
        };

        private static Dictionary<string, List<string>> _loadingObjects =
            new Dictionary<string, List<string>>(StringComparer.Ordinal);

        private static void UnloadAssetBundles()
        {
            foreach (AssetBundle assetBundle in _assetBundles.Values)
            {
                if (assetBundle != null)
                {
                    assetBundle.Unload(true);
                }
            }
            _assetBundles.Clear();
        }

        public static IEnumerator LoadAssetBundles()
        {
            yield return LoadAssetBundlesInternal();

            while (!initied)
            {
                if (onDownloadAssetsFailed != null)
                {
                    yield return GUI_2D.Instance.StartCoroutine(onDownloadAssetsFailed());
                }
                yield return LoadAssetBundlesInternal();
            }

            if (onDownloadAssetsSuccess != null)
            {
                onDownloadAssetsSuccess();
            }
        }

        private static IEnumerator LoadAssetBundlesInternal(IEnumerator mobileDataPopup = null)
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            if (initied)
            {
                yield break;
            }

            string urlPostfix = string.Empty;
            string platform = "unknown";
#if UNITY_ANDROID
            urlPostfix = "_ANDROID.unity3d";
            platform = "ANDROID";
#elif UNITY_IOS
		urlPostfix = "_IOS.unity3d";
		platform = "IOS";
#else
#warning no platform defined!
#endif
#if CMB_NIGHTLY
        string environment = PlayerPrefs.GetString(EnvironmentInspector.Key, "LIVE");
#elif GCZ_NIGHTLY
        string environment = PlayerPrefs.GetString(EnvironmentInspector.Key, "LIVE");
#elif LIVE
        string environment = "LIVE";
#else
        string environment = PlayerPrefs.GetString(EnvironmentInspector.Key, "STAGING");
#endif
            _assetBundleMetaDatas = null;
            GetAvailableAssetBundles(platform, environment);
            while (_assetBundleMetaDatas == null)
            {
                yield return 0;
            }
            if (_assetBundleMetaDatas.Count == 0)
            {
                yield break;
            }
            UnloadAssetBundles();
            while (!Caching.ready)
            {
                yield return 1;
            }
            string lastError = PlayerPrefs.GetString("AB_Error", "NO");
            if (lastError != "NO")
            {
                Caching.ClearAllCachedVersions(lastError);
            }
            if (force)
            {
                Caching.ClearCache();
                ClearChanges();
            }
            int idx = 0;
            List<AssetBundleMetaData> ToDownload = null;
            if (!force)
            {
                ToDownload = DeleteUnchangedAssetBundles();
            }
            else
            {
                ToDownload = _assetBundleMetaDatas;
            }
            int cnt = ToDownload.Count;
            if (cnt > 0 && Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork && mobileDataPopup != null)
            {
                yield return mobileDataPopup;
            }
            foreach (AssetBundleMetaData assetBundleMetaData in _assetBundleMetaDatas)
            {
                string url = AssetBundleServerURL + environment + "/" + assetBundleMetaData.Name + urlPostfix;
                WWW www = WWW.LoadFromCacheOrDownload(url, assetBundleMetaData.Version);
                while (!www.isDone && (www.error == null || www.error == string.Empty))
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        PlayerPrefs.SetString("AB_Error", assetBundleMetaData.Name + urlPostfix);
                        yield break;
                    }
                    yield return new WaitForSeconds(0.001f);
                    if (onUpdateDownloadInfo != null && ToDownload.Contains(assetBundleMetaData))
                    {
                        onUpdateDownloadInfo(idx, cnt, www.bytesDownloaded, www.progress);
                    }
                }
                if (www.error != null && www.error != string.Empty)
                {
                    PlayerPrefs.SetString("AB_Error", assetBundleMetaData.Name + urlPostfix);
                    Debug.LogError(www.error);
                    yield break;
                }
                AssetBundle assetBundle = www.assetBundle;
                TextAsset txt_partList = null;
                txt_partList = assetBundle.LoadAsset<TextAsset>("partList");
                if (txt_partList != null)
                {
                    PartResourceData.LoadDatas(txt_partList.text, assetBundleMetaData.Name);
                }
                TextAsset txt_vehicleList = null;
                txt_vehicleList = assetBundle.LoadAsset<TextAsset>("vehicleList");
                if (txt_vehicleList != null)
                {
                    VehicleResourceData.LoadDatas(txt_vehicleList.text, assetBundleMetaData.Name);
                }
                TextAsset txt_localization = assetBundle.LoadAsset<TextAsset>("localization");
                if (txt_localization != null)
                {
                    Localization.Instance.LoadTSV(txt_localization, false);
                }
                _assetBundles.Add(assetBundleMetaData.Name, www.assetBundle);
                if (ToDownload.Contains(assetBundleMetaData))
                {
                    idx++;
                }
            }
            CacheAssetBundleVersions();
            initied = true;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        public static T LoadResource<T>(string name, string assetBundleName, bool unloadAssetBundle = false) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (assetBundleName == null || assetBundleName == string.Empty)
            {
                return Resources.Load<T>(name);
            }
            AssetBundle assetBundle = null;
            _assetBundles.TryGetValue(assetBundleName.ToLower(), out assetBundle);
            T t = default(T);
            if (assetBundle != null)
            {
                t = assetBundle.LoadAsset<T>(name);
                if (typeof(T) == typeof(Vehicle))
                {
                    UnityEngine.Object obj = assetBundle.LoadAsset(name);
                    t = ((GameObject)obj).GetComponent<T>();
                }
                if (t == null)
                {
                    t = Resources.Load<T>(name);
                }
                if (unloadAssetBundle)
                {
                    assetBundle.Unload(false);
                }
            }
            return t;
        }

        public static bool IsAssetLoading(string assetBundleName, string name)
        {
            return _loadingObjects.ContainsKey(assetBundleName) && _loadingObjects[assetBundleName].Contains(name);
        }

        public static IEnumerator LoadResourceAsync<T>(string name, string assetBundleName, Action<T> onResourceLoaded, bool unloadAssetBundle = false) where T : UnityEngine.Object
        {
            if (assetBundleName == null || assetBundleName == string.Empty)
            {
                ResourceRequest rr = Resources.LoadAsync<T>(name);
                yield return rr;
                if (onResourceLoaded != null)
                {
                    onResourceLoaded((T)rr.asset);
                }
                yield break;
            }
            while (_loadingObjects.ContainsKey(assetBundleName) && _loadingObjects[assetBundleName].Contains(name))
            {
                yield return 1;
            }
            AssetBundle assetBundle = _assetBundles[assetBundleName];
            if (!_loadingObjects.ContainsKey(assetBundleName))
            {
                _loadingObjects.Add(assetBundleName, new List<string>());
            }
            _loadingObjects[assetBundleName].Add(name);

            {
                if (typeof(T) == typeof(Vehicle))
                {
                    AssetBundleRequest abr = assetBundle.LoadAssetAsync(name);
                    yield return abr;
                    T o = ((GameObject)abr.asset).GetComponent<T>();
                    _loadingObjects[assetBundleName].Remove(name);

                    if (onResourceLoaded != null)
                    {
                        onResourceLoaded(o);
                    }
                }
                else
                {
                    AssetBundleRequest abr = assetBundle.LoadAssetAsync<T>(name);
                    yield return abr;
                    T o = (T)abr.asset;
                    _loadingObjects[assetBundleName].Remove(name);
                    if (onResourceLoaded != null)
                    {
                        onResourceLoaded(o);
                    }
                }
            }

            if (unloadAssetBundle)
            {
                assetBundle.Unload(false);
            }
        }

        public static void UnloadAssetBundlesAfterLoading()
        {
            foreach (AssetBundle assetBundle in _assetBundles.Values)
            {
                assetBundle.Unload(false);
            }
        }

        public static void UnloadAll()
        {
            Resources.UnloadUnusedAssets();
            foreach (AssetBundle assetBundle in _assetBundles.Values)
            {
                assetBundle.Unload(true);
            }
        }

        private static void GetAvailableAssetBundles(string platform, string environment)
        {
            ServerCommunication.Instance.ClearParams();
            ServerCommunication.Instance.AddParams("cmd", string.Empty + (int)eUser2DServerCommands.GET_ASSETBUNDLE);
            ServerCommunication.Instance.AddParams("platform", platform);
            ServerCommunication.Instance.AddParams("environment", environment);
            ServerCommunication.Instance.StartGameRequest(new RequestFinished(OnAssetBundleDataArrived), new Action<string>(OnAssetBundleDataFailed), null, new object[0]);
        }

        private static void OnAssetBundleDataArrived(ResponseMsg msg)
        {
            Debug.Log("Asset Bundle data arrived.");
            _assetBundleMetaDatas = new List<AssetBundleMetaData>();
            if (msg.data != null)
            {
                Hashtable hashtable = (Hashtable)msg.data;
                if (hashtable["asset_bundles"] != null)
                {
                    ArrayList arrayList = (ArrayList)hashtable["asset_bundles"];
                    foreach (object current in arrayList)
                    {
                        Hashtable hashtable2 = (Hashtable)current;
                        string name = hashtable2["name"].ToString();
                        int num = int.Parse(hashtable2["version"].ToString());
                        AssetBundleMetaData item = new AssetBundleMetaData(name, num);
                        _assetBundleMetaDatas.Add(item);
                    }
                }
            }
            // No bundle to load is a finished load.
            if (_assetBundleMetaDatas.Count == 0)
                initied = true;
        }

        private static void OnAssetBundleDataFailed(string error)
        {
            Debug.LogError("Get Asset Bundle data failed!");
            _assetBundleMetaDatas = new List<AssetBundleMetaData>();
        }

        private static void CacheAssetBundleVersions()
        {
            foreach (AssetBundleMetaData current in _assetBundleMetaDatas)
            {
                PlayerPrefs.SetInt("AB_" + current.Name, current.Version);
            }
        }

        private static void ClearChanges()
        {
            foreach (AssetBundleMetaData current in _assetBundleMetaDatas)
            {
                PlayerPrefs.DeleteKey("AB_" + current.Name);
            }
        }

        private static List<AssetBundleMetaData> DeleteUnchangedAssetBundles()
        {
            List<AssetBundleMetaData> list = new List<AssetBundleMetaData>();
            foreach (AssetBundleMetaData current in _assetBundleMetaDatas)
            {
                int @int = PlayerPrefs.GetInt("AB_" + current.Name, -1);
                if (current.Version > @int)
                {
                    list.Add(current);
                }
            }
            return list;
        }

        public delegate void dOnUpdateDownloadInfo(int idx, int count, float size, float progress);
    }
}
