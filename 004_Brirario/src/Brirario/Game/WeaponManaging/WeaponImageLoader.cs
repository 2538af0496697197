/*
 * Builds a weapon's item-card sprite from a colour texture and an alpha texture, loaded one after
 * the other from the bundle named in the weapon's part row. For id 2005 the names are
 * "Reward_2005_ItemCard_rgb" and "Reward_2005_ItemCard_a".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brirario.Game.ResourceManaging;
using BrirarioUnity.Util;
using UnityEngine;

namespace Brirario.Game.WeaponManaging
{
    public class WeaponImageLoader
    {
        public static IEnumerator LoadImage(int weaponID, Action<Sprite> onImageLoaded)
        {
            Sprite s = new Sprite();

            PartResourceData prData = PartResourceData.GetPartResourcesDataByPartID(weaponID);
            if (prData != null)
            {
                string name = string.Format("Reward_{0}_ItemCard", weaponID);

                // Yielding the nested enumerator runs each load to completion before the next
                // begins, so both textures are set before onImageLoaded receives the sprite.
                yield return AssetBundleManager.LoadResourceAsync<Texture2D>(name + "_rgb", prData.AssetBundleName, (tex) =>
                {
                    s.SetRGBTexture(tex);
                }, false);

                yield return AssetBundleManager.LoadResourceAsync<Texture2D>(name + "_a", prData.AssetBundleName, (tex) =>
                {
                    s.SetATexture(tex);
                }, false);

                if (onImageLoaded != null)
                    onImageLoaded(s);
            }
            else
            {
                // When there is no part row for the id, onImageLoaded is never called.
                Debug.LogError("ParData doesn't exists - " + weaponID);
            }
        }

    }
}
