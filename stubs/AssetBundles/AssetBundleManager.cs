// Stand-in for the AssetBundleManager helper (there are no asset bundle files here): the host registers assets under
// a bundle name with RegisterAsset; loading finds them there, and the operations are done at once.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AssetBundles
{
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current { get { return null; } }
        public bool MoveNext() { return !IsDone(); }
        public void Reset() { }
        public abstract bool IsDone();
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadOperation
    {
        public override bool IsDone() { return true; }
    }

    // the stand-in loads the bundle only; there are no scenes inside bundles here
    public class AssetBundleLoadLevelOperation : AssetBundleLoadOperation
    {
        public override bool IsDone() { return true; }
    }

    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        readonly Object m_asset;

        internal AssetBundleLoadAssetOperation(Object asset) { m_asset = asset; }

        public override bool IsDone() { return true; }
        public T GetAsset<T>() where T : Object { return m_asset as T; }
        public Object GetAsset(Type type) { return m_asset != null && type.IsInstanceOfType(m_asset) ? m_asset : null; }
    }

    public class AssetBundleManager : MonoBehaviour
    {
        static readonly Dictionary<string, Dictionary<string, Object>> s_bundles = new Dictionary<string, Dictionary<string, Object>>();
        static readonly HashSet<string> s_loaded = new HashSet<string>();
        static string s_sourceDirectory = "";

        public static void RegisterAsset(string bundleName, string assetName, Object asset)
        {
            if (!s_bundles.TryGetValue(bundleName, out Dictionary<string, Object> assets))
                s_bundles[bundleName] = assets = new Dictionary<string, Object>();
            assets[assetName] = asset;
        }

        /// <summary>
        /// The path is only kept for the error messages and nothing is read from it, whereas the
        /// helper builds its download address from it.
        /// </summary>
        public static void SetSourceAssetBundleDirectory(string relativePath) { s_sourceDirectory = relativePath ?? ""; }

        /// <summary>
        /// No manifest is read, so no bundle's dependencies are ever loaded along with it, whereas
        /// the helper loads the manifest bundle first and then loads each bundle together with its
        /// dependencies.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize() { return new AssetBundleLoadManifestOperation(); }

        public static bool AssetBundleIsLoaded(string bundleName) { return bundleName != null && s_loaded.Contains(bundleName); }

        public static AssetBundleLoadLevelOperation LoadLevelAsync(string bundleName, string levelName, bool isAdditive)
        {
            if (!LoadBundle(bundleName)) Debug.LogError("AssetBundleManager: no bundle '" + bundleName + "' in " + s_sourceDirectory);
            return new AssetBundleLoadLevelOperation();
        }

        // null when the bundle holds no asset of that name and type
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string bundleName, string assetName, Type type)
        {
            if (!LoadBundle(bundleName))
            {
                Debug.LogError("AssetBundleManager: no bundle '" + bundleName + "' in " + s_sourceDirectory);
                return null;
            }
            if (!s_bundles[bundleName].TryGetValue(assetName ?? "", out Object asset) || asset == null || (type != null && !type.IsInstanceOfType(asset)))
            {
                Debug.LogError("AssetBundleManager: there is no asset '" + assetName + "' of type " + type + " in bundle '" + bundleName + "'");
                return null;
            }
            return new AssetBundleLoadAssetOperation(asset);
        }

        static bool LoadBundle(string bundleName)
        {
            if (bundleName == null || !s_bundles.ContainsKey(bundleName)) return false;
            s_loaded.Add(bundleName);
            return true;
        }
    }
}
