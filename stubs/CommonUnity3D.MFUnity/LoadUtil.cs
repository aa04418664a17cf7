// Stand-in for the maker's Unity loading utilities (CommonUnity3D.MFUnity.LoadUtil): asset bundles
// opened by name and held by reference counts. The art is missing, so a bundle holds one blank
// placeholder named after its file (an AudioClip in a sound bundle, a prefab otherwise); see README.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CommonUnity3D.MFUnity.LoadUtil
{
    /// <summary>
    /// The bundles in memory, by name (case ignored). A load takes a reference; a bundle whose
    /// references are all given back is unused until UnloadUnusedAssets frees it. Asynchronous loads
    /// answer on the next frame, from this component's Update.
    /// </summary>
    public class MFUnityAssetBundleManager : MonoBehaviour
    {
        class Entry
        {
            public AssetBundle Bundle;
            public int References;
            public bool UnloadAllLoadedObjects;
        }

        static MFUnityAssetBundleManager sInstance;
        readonly Dictionary<string, Entry> mBundles = new Dictionary<string, Entry>();
        readonly List<Action> mPending = new List<Action>();
        readonly List<Shader> mShaderList = new List<Shader>();

        /// <summary>The one manager; made on a kept object of its own when none is awake.</summary>
        public static MFUnityAssetBundleManager GetInstance()
        {
            if (sInstance == null)
            {
                GameObject go = new GameObject("MFUnityAssetBundleManager");
                DontDestroyOnLoad(go);
                go.AddComponent<MFUnityAssetBundleManager>();
            }
            return sInstance;
        }

        /// <summary>The shaders loaded from bundles (none: the art is missing).</summary>
        public List<Shader> ShaderList
        {
            get { return mShaderList; }
        }

        void Awake()
        {
            if (sInstance == null)
            {
                sInstance = this;
            }
        }

        void Update()
        {
            Action[] due = mPending.ToArray();
            mPending.Clear();
            foreach (Action a in due)
            {
                a();
            }
        }

        /// <summary>
        /// Opens the bundle and takes its asset named after the bundle file; callback gets (name,
        /// asset, userdata, loaded). With both flags false it answers at once, else on the next frame.
        /// </summary>
        public void LoadAsset(string name, bool loadABAsync, bool loadUnityObjAsync, Action<string, Object, object, bool> callback, object userdata = null)
        {
            Object asset = Open(name).LoadAsset(Path.GetFileNameWithoutExtension(name));
            Action done = delegate ()
            {
                if (callback != null)
                {
                    callback(name, asset, userdata, asset != null);
                }
            };
            if (loadABAsync || loadUnityObjAsync)
            {
                mPending.Add(done);
            }
            else
            {
                done();
            }
        }

        /// <summary>The bundle of that name if it is in memory, else null.</summary>
        public AssetBundle GetAssetBundle(string name)
        {
            Entry entry;
            return name != null && mBundles.TryGetValue(name.ToLower(), out entry) ? entry.Bundle : null;
        }

        /// <summary>Gives back a reference; the bundle is unused once none is left. Bundles here have no
        /// dependencies to unload.</summary>
        public void UnloadAssetBundle(string name, bool unloadAllLoadedObjects, bool unloadDependencies)
        {
            Entry entry;
            if (name != null && mBundles.TryGetValue(name.ToLower(), out entry))
            {
                entry.References = Math.Max(0, entry.References - 1);
                entry.UnloadAllLoadedObjects |= unloadAllLoadedObjects;
            }
        }

        /// <summary>Unloads the bundle now, whoever holds it; its asset is destroyed too if asked.</summary>
        public void UnloadAssetBundleImmediate(string name, bool unloadAllLoadedObjects, bool unloadDependencies)
        {
            Entry entry;
            if (name != null && mBundles.TryGetValue(name.ToLower(), out entry))
            {
                Unload(name.ToLower(), entry, unloadAllLoadedObjects);
            }
        }

        /// <summary>Frees the bundles no one holds.</summary>
        public void UnloadUnusedAssets()
        {
            foreach (KeyValuePair<string, Entry> pair in new List<KeyValuePair<string, Entry>>(mBundles))
            {
                if (pair.Value.References == 0)
                {
                    Unload(pair.Key, pair.Value, pair.Value.UnloadAllLoadedObjects);
                }
            }
        }

        /// <summary>The bundle of that name, opened if needed, with one more reference taken.</summary>
        internal AssetBundle Open(string name)
        {
            string key = name.ToLower();
            Entry entry;
            if (!mBundles.TryGetValue(key, out entry))
            {
                string assetName = Path.GetFileNameWithoutExtension(name);
                entry = new Entry { Bundle = new AssetBundle { name = key } };
                entry.Bundle.assets[assetName] = key.Contains("/sound/")
                    ? new AudioClip { name = assetName }
                    : (Object)new GameObject(assetName, true, false);
                mBundles[key] = entry;
            }
            entry.References++;
            return entry.Bundle;
        }

        void Unload(string key, Entry entry, bool unloadAllLoadedObjects)
        {
            mBundles.Remove(key);
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in entry.Bundle.assets.Values)
                {
                    DestroyImmediate(asset, true);
                }
            }
            DestroyImmediate(entry.Bundle, true);
        }
    }

    public static class MFUnityAssetBundleLoader
    {
        public enum MFUnityLoadType
        {
            localEditor,
        }

        /// <summary>Where bundles are read from (held: the art is missing, bundles are placeholders).</summary>
        public static MFUnityLoadType LoadType { get; private set; }

        public static void SetLoadType(MFUnityLoadType type)
        {
            LoadType = type;
        }
    }

    public static class MFUnityABLoadAdapter
    {
        /// <summary>The folder bundles are read from, under the data path (held, as LoadType).</summary>
        public static string LoadRootPath { get; private set; }

        public static void SetLoadRootPath(string path)
        {
            LoadRootPath = path;
        }
    }
}
