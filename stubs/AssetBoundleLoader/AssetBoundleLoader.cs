// Stand-in for the maker's asset-bundle object loader (AssetBoundleLoader, AssetObject): instances of
// a bundle's prefab placed into the scene, answered from the frame loop (AssetBoundleLoader.Update),
// with a pool of given-back instances; see README.
using System;
using System.Collections.Generic;
using CommonUnity3D.MFUnity.LoadUtil;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>Marks an instance made by the loader with the bundle it came from.</summary>
public class AssetObject : MonoBehaviour
{
    public string bundleName;
}

/// <summary>
/// Loads instances of the prefab of a bundle (the asset named after the bundle file). Loads wait for
/// Update (called each frame), which answers them. Instances given back by RemoveObject are kept
/// inactive and handed out again for the same bundle, except while loadState is OnlyDel (a scene
/// torn down): then they are destroyed. The loader keeps a reference on each bundle it opened until
/// CleanCache.
/// </summary>
public class AssetBoundleLoader
{
    public enum LoadState
    {
        Normal,
        OnlyDel,
    }

    public static LoadState loadState = LoadState.Normal;

    static readonly List<Action> sPending = new List<Action>();
    static readonly Dictionary<string, Stack<GameObject>> sPool = new Dictionary<string, Stack<GameObject>>();
    static readonly HashSet<string> sOpened = new HashSet<string>();
    static GameObject sPoolRoot;

    static AssetBoundleLoader()
    {
        UnityHost.WorldReset += delegate ()
        {
            sPending.Clear();
            sPool.Clear();
            sOpened.Clear();
            GameObjectAdapter.DropQueue();
        };
    }

    /// <summary>
    /// callback gets the new instance (null when the bundle has no asset of that name) and userdata.
    /// With both async flags false it answers at once; unloadBundle gives the bundle back once the
    /// instance is made.
    /// </summary>
    public void Load(string path, string name, Action<GameObject, object> callback, object userdata = null,
        bool loadABAsync = true, bool loadAssetAsync = true, bool unloadBundle = false)
    {
        Request(path, name, loadABAsync || loadAssetAsync, delegate (GameObject go)
        {
            if (unloadBundle && sOpened.Remove(path.ToLower()))
            {
                MFUnityAssetBundleManager.GetInstance().UnloadAssetBundle(path, false, false);
            }
            if (callback != null)
            {
                callback(go, userdata);
            }
        });
    }

    /// <summary>Destroys an instance this loader made.</summary>
    public void DestroyResource(GameObject obj)
    {
        if (obj != null)
        {
            Object.Destroy(obj);
        }
    }

    /// <summary>Answers the loads that wait, in the order they were asked.</summary>
    public static void Update(float deltaTime)
    {
        Action[] due = sPending.ToArray();
        sPending.Clear();
        foreach (Action a in due)
        {
            a();
        }
        GameObjectAdapter.UpdateQueue();
    }

    /// <summary>Gives an instance back to the pool: it leaves the scene, inactive, until asked for again
    /// (destroyed under OnlyDel). An object the loader did not make is left as it is.</summary>
    public static void RemoveObject(GameObject obj)
    {
        AssetObject mark = obj != null ? obj.GetComponent<AssetObject>() : null;
        if (mark == null)
        {
            return;
        }
        if (loadState == LoadState.OnlyDel)
        {
            Object.Destroy(obj);
            return;
        }
        if (sPoolRoot == null)
        {
            sPoolRoot = new GameObject("AssetBoundleLoaderPool");
            sPoolRoot.SetActive(false);
            Object.DontDestroyOnLoad(sPoolRoot);
        }
        obj.transform.SetParent(sPoolRoot.transform, false);
        obj.SetActive(false);
        string key = mark.bundleName.ToLower();
        if (!sPool.ContainsKey(key))
        {
            sPool[key] = new Stack<GameObject>();
        }
        if (!sPool[key].Contains(obj))
        {
            sPool[key].Push(obj);
        }
    }

    /// <summary>Destroys the pooled instances and gives back the bundles the loader opened.</summary>
    public static void CleanCache()
    {
        foreach (Stack<GameObject> pooled in sPool.Values)
        {
            foreach (GameObject go in pooled)
            {
                Object.Destroy(go);
            }
        }
        sPool.Clear();
        MFUnityAssetBundleManager manager = MFUnityAssetBundleManager.GetInstance();
        foreach (string key in sOpened)
        {
            manager.UnloadAssetBundle(key, false, false);
        }
        sOpened.Clear();
    }

    /// <summary>An instance of the bundle's asset of that name for done, at once or from Update.</summary>
    internal static void Request(string path, string name, bool async, Action<GameObject> done)
    {
        Action answer = delegate ()
        {
            done(Instantiate(path, name));
        };
        if (async)
        {
            sPending.Add(answer);
        }
        else
        {
            answer();
        }
    }

    static GameObject Instantiate(string path, string name)
    {
        string key = path.ToLower();
        MFUnityAssetBundleManager manager = MFUnityAssetBundleManager.GetInstance();
        AssetBundle bundle = manager.GetAssetBundle(path);
        if (bundle == null || !sOpened.Contains(key))
        {
            bundle = manager.Open(path);
            sOpened.Add(key);
        }
        GameObject prefab = bundle.LoadAsset(name) as GameObject;
        if (prefab == null)
        {
            return null;
        }
        Stack<GameObject> pooled;
        if (sPool.TryGetValue(key, out pooled))
        {
            while (pooled.Count > 0)
            {
                GameObject reused = pooled.Pop();
                if (reused != null)
                {
                    reused.transform.SetParent(null, false);
                    reused.SetActive(true);
                    return reused;
                }
            }
        }
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.AddComponent<AssetObject>().bundleName = path;
        return go;
    }
}
