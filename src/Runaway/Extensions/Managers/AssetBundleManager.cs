using System;
using System.Collections;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace Runaway.Extensions.Managers
{
    /// <summary>
    /// Loads art by bundle and asset name. No asset bundles ship with this build: a bundle's asset
    /// is the resource at "bundle/asset", which the engine gives as a blank placeholder, so there
    /// is no bundle to hold or free.
    /// </summary>
    public class AssetBundleManager
    {
        /// <summary>
        /// Runs the asynchronous loads.
        /// </summary>
        private class Loader : MonoBehaviour
        {
        }

        private Loader _loader;

        /// <summary>
        /// Reads the bundle list from StreamingAssets; there is none here, so each bundle is
        /// looked up when asked for.
        /// </summary>
        public IEnumerator RegisterBundleManifestFromStreamingAssets()
        {
            Debug.Log("AssetBundleManager: no bundle manifest in StreamingAssets, loading from resources");
            yield break;
        }

        /// <summary>
        /// Takes a frame, as a bundle load would, then hands the asset to onComplete.
        /// </summary>
        public IEnumerator GetAssetFromBundleCoroutine<T>(string bundleName, string assetName, Action<T> onComplete) where T : Object
        {
            yield return null;
            onComplete(LoadAsset<T>(bundleName, assetName));
        }

        /// <summary>
        /// Hands the asset to onComplete on a later frame, as a bundle load does.
        /// </summary>
        public void GetAssetFromBundleAsync<T>(string bundleName, string assetName, Action<T> onComplete) where T : Object
        {
            if (_loader == null)
            {
                _loader = new GameObject("AssetBundleLoader").AddComponent<Loader>();
            }
            _loader.StartCoroutine(GetAssetFromBundleCoroutine(bundleName, assetName, onComplete));
        }

        public void GetSpriteFromAtlasAsync(string bundleName, string atlasName, string spriteName, Action<Sprite> onComplete)
        {
            GetAssetFromBundleAsync<SpriteAtlas>(bundleName, atlasName, atlas => onComplete(atlas.GetSprite(spriteName)));
        }

        public void UnloadAssetBundle(string bundleName)
        {
            // Nothing is loaded per bundle: placeholders belong to the engine's resources.
        }

        private T LoadAsset<T>(string bundleName, string assetName) where T : Object
        {
            return Resources.Load<T>(bundleName + "/" + assetName);
        }
    }
}
