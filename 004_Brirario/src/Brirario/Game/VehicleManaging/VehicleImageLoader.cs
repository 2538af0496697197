/*
 * Makes a sprite of a vehicle with its equipped parts by building the model away from the scene
 * and capturing it with its CarShot. Results can go to a small in-memory LRU list and to a PNG on
 * disk, keyed by vehicle id plus sorted part ids. Load waits while an earlier render is recorded
 * in co_r and fewer than timeOut seconds have passed since the last start, then starts Load_Item
 * on GUI_2D. Load_Item tries the caches and, on a miss, loads the prefab from its bundle,
 * configures a copy, captures it, calls back and caches the result as cacheMode asks. Every call
 * shares isLoading, lastCall and co_r.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.ResourceManaging;
using BrirarioUnity.Util;
using UnityEngine;

namespace Brirario.Game.VehicleManaging
{
    public class ImageCacheData
    {
        public Sprite Sprite;
        public string Key = string.Empty;

        public ImageCacheData(string key, Sprite sprite)
        {
            this.Key = key;
            this.Sprite = sprite;
        }
    }

    public class VehicleImageLoader
    {
        public enum eVehicleSource
        {
            Player = 0,
            Opponent = 1,
            Bundle = 2
        }
        public enum eCacheMode
        {
            None = 0,
            OnlyMemory = 1,
            OnlyDisk = 2,
            MemoryAndDisk = 3
        }

        /// <summary>
        /// The most recently used entry is kept at index 0, and the list never holds more than
        /// cacheSize entries after an insert.
        /// </summary>
        private static List<ImageCacheData> images = new List<ImageCacheData>();
        private static int cacheSize = 32;

        private static bool isLoading = false;
        private static DateTime lastCall = new DateTime(2017, 01, 01);
        /// <summary>
        /// Seconds after which a new Load goes ahead even if co_r is still set.
        /// </summary>
        private static float timeOut = 5.0f;
        private static Coroutine co_r = null;

        public static IEnumerator Load(int vehicleID, List<DPart> parts, int imageResolution, eVehicleSource vehicleSource, Action<Sprite> onImageLoaded = null, eCacheMode cacheMode = eCacheMode.None)
        {
            while (co_r != null && (DateTime.Now - lastCall).TotalSeconds < timeOut)
            {
                yield return 0;
            }

            lastCall = DateTime.Now;
            co_r = GUI_2D.Instance.StartCoroutine(Load_Item(vehicleID, parts, imageResolution, vehicleSource, onImageLoaded, cacheMode));
            // StartCoroutine runs Load_Item up to its first yield. A cache hit finishes in that
            // step with isLoading already false, so co_r is cleared here and the next caller does
            // not wait.
            if (!isLoading)
            {
                co_r = null;
            }
        }

        static IEnumerator Load_Item(int vehicleID, List<DPart> parts, int imageResolution, eVehicleSource vehicleSource, Action<Sprite> onImageLoaded = null, eCacheMode cacheMode = eCacheMode.None)
        {
            isLoading = true;

            // For vehicle 5 with equipped parts 12 and 3, the key is "5_3_12_".
            string strPartList = vehicleID + "_" + GetPartListInt(parts);
            Debug.Log(strPartList);

            Sprite result = null;
            result = LoadFromCache(vehicleID, strPartList, vehicleSource);

            // A cache hit returns the sprite right away without rendering.
            if (result != null)
            {
                try
                {
                    if (onImageLoaded != null)
                    {
                        onImageLoaded(result);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
                isLoading = false;
                yield break;
            }

            VehicleResourceData vResourceData = VehicleResourceData.GetVehicleResourceDataByVehicleID(vehicleID);

            if (vResourceData == null)
            {
                Debug.LogError("Nincs resourcedata erre a kocsira. Be van rakva ? :) " + vehicleID);
                isLoading = false;
                // This exit clears co_r itself, because Load has already stored the running
                // coroutine.
                co_r = null;
                yield break;
            }

            Vehicle vResource = null;
            // The delegate fills vResource once the asynchronous bundle load completes.
            yield return CGame.Instance.StartCoroutine(AssetBundleManager.LoadResourceAsync<Vehicle>(vResourceData.PrefabName, vResourceData.AssetBundleName, delegate (Vehicle loadedVehicle)
            {
                vResource = loadedVehicle;
            }, false));

            // Works on a copy so the loaded prefab is left as it was.
            Vehicle v = (Vehicle)UnityEngine.Object.Instantiate(vResource);

            VehicleAnimation va = v.GetComponent<VehicleAnimation>();
            if (va != null)
            {
                va.enabled = false;
                // The VehicleAnimation is disabled and destroyed so it cannot move the model
                // before the shot is taken.
                GameObject.Destroy(va);
            }

            try
            {
                // Moves the copy far from the playing area before it is configured and captured.
                v.transform.position = new Vector3(10000f, 10000f, 10000f);

                v.RefreshPartDatas();

                v.vehicleModel.Init(v, parts, true, true);
                v.vehicleModel.enabled = false;

                v.gameObject.SetLayerRecursively(LayerMask.NameToLayer("VehicleRenderer"));
                v.DisableAllParticles();
                v.vehicleModel.RePaintCar();

                var anims = v.gameObject.GetComponentsInChildren<Animation>();
                for (int i = 0; i < anims.Length; i++)
                {
                    GameObject.Destroy(anims[i]);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                GameObject.Destroy(v.gameObject);
                v = null;
            }

            if (v != null)
            {
                // Waits until the end of the frame so the changes made to the copy this frame are
                // in place before CarShot takes the texture.
                yield return new WaitForEndOfFrame();

                CarShot cs = v.gameObject.GetComponentInChildren<CarShot>();
                cs.res = imageResolution;
                result = cs.GetTexture();

                try
                {
                    if (onImageLoaded != null)
                    {
                        onImageLoaded(result);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message + " - " + ex.StackTrace);
                }

                // The copy is destroyed only after the callback has received the sprite.
                GameObject.Destroy(v.gameObject);

                // eCacheMode.None stores nothing.
                switch (cacheMode)
                {
                    case eCacheMode.OnlyDisk:
                        CacheToDisk(vehicleID, result, strPartList, vehicleSource);
                        break;
                    case eCacheMode.OnlyMemory:
                        CacheToMemory(result, strPartList);
                        break;
                    case eCacheMode.MemoryAndDisk:
                        CacheToDisk(vehicleID, result, strPartList, vehicleSource);
                        CacheToMemory(result, strPartList);
                        break;
                }
            }

            isLoading = false;
            co_r = null;
        }

        private static string GetPartListInt(List<DPart> parts)
        {
            // A null list gives an empty suffix, so the key is just the vehicle id and an
            // underscore.
            if (parts == null)
                return string.Empty;

            List<int> intParts = new List<int>();
            int length = parts.Count;
            for (int i = 0; i < length; i++)
            {
                if (parts[i].Equipped)
                {
                    intParts.Add(parts[i].PartID);
                }
            }

            // Sorting makes the key the same whatever order the parts arrive in.
            intParts.Sort();

            length = intParts.Count;
            string result = string.Empty;
            for (int i = 0; i < length; i++)
            {
                result += intParts[i] + "_";
            }
            return result;
        }

        private static Sprite LoadFromCache(int vehicleID, string srtPartList, eVehicleSource vehicleSource)
        {
            Sprite result = GetFromCacheMemory(srtPartList);
            if (result != null)
            {
                return result;
            }

            string key = "VehicleImage_" + srtPartList;
            string savedStrPartList = PlayerPrefs.GetString(key, string.Empty);
            // The PlayerPrefs entry is set only after the PNG was written, so it marks the file as
            // present. A read failure is logged and null is returned, which makes the caller
            // render again.
            if (savedStrPartList == srtPartList)
            {
                try
                {
                    byte[] decoded = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + srtPartList + ".png");
                    // The 2x2 size is only a starting point; LoadImage resizes the texture to the
                    // PNG's dimensions.
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(decoded, true);

                    Sprite sprite = new Sprite();
                    sprite.SetRGBATexture(texture);
                    sprite.scale = new Vector2(texture.width, texture.height);
                    sprite.offset = Vector2.zero;

                    return sprite;
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.Message);
                }
            }

            return null;
        }

        private static void CacheToDisk(int vehicleID, Sprite sprite, string srtPartList, eVehicleSource vehicleSource)
        {
            try
            {
                string key = "VehicleImage_" + srtPartList;
                // The file is written before the marker key is set, so a failed write leaves no
                // marker pointing to a missing file.
                System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + srtPartList + ".png", sprite.GetTexture().EncodeToPNG());
                PlayerPrefs.SetString(key, srtPartList);
                return;
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }

        private static void CacheToMemory(Sprite sprite, string srtPartList)
        {
            // New entries go to the front and the last entry is dropped once the count passes
            // cacheSize (32). Existing keys are not checked, so a lookup finds the copy nearest
            // the front.
            images.Insert(0, new ImageCacheData(srtPartList, sprite));

            if (images.Count > cacheSize)
            {
                images.RemoveAt(images.Count - 1);
            }
        }

        private static Sprite GetFromCacheMemory(string strPartList)
        {
            ImageCacheData found = null;
            int length = images.Count;
            for (int i = 0; i < length; i++)
            {
                // The list is scanned from the front; a hit is moved to index 0 so it is the last
                // to be evicted.
                if (images[i].Key == strPartList)
                {
                    found = images[i];
                    break;
                }
            }

            if (found != null)
            {
                images.Remove(found);
                images.Insert(0, found);

                return found.Sprite;
            }

            return null;
        }
    }
}
