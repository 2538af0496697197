/*
 * Loads named assets through Unity's Resources system as a service. A GameObject comes back as a
 * new scene instance and any other asset comes back as loaded.
 */
using System;
using UnityEngine;
using Brirario.Logging;
using DradeLio;

namespace Brirario.Assets{
	public class AssetService : IService {
        public T Get<T>(string name) where T : UnityEngine.Object {
			var ty = typeof(T);
			var asset = Resources.Load<T>(name);
			// When loading fails, the warning is logged and null is returned, so callers must
			// check for null.
			if(null == asset) {
				log.Warn("Resource \"" + name + "\" could not be loaded.");
				return null;
			}

			// Cloning leaves the loaded prefab untouched, and the caller owns the returned
			// instance.
			if(ty == GameObjectType) {
				asset = UnityEngine.Object.Instantiate<T>(asset);
			}

			return asset;
        }
        
       	void IService.Initialize() {
			// Currently nothing happens here, since the Resources system handles all cashing needs.
        } 

        /* IMPLEMENTATION */
        static readonly ILog log = LogSystem.GetLogger<AssetService>();
        static readonly Type GameObjectType = typeof(GameObject);
    }
}
