// Stand-in for the maker's model loader of the battle views (GameObjectAdapter, LoadTask,
// AssetObjectExt): model instances loaded through AssetBoundleLoader, alone or in queued tasks that
// can be cancelled; see README.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A loaded model instance.</summary>
public class AssetObjectExt
{
    internal AssetObjectExt(GameObject gameObject)
    {
        this.gameObject = gameObject;
    }

    public GameObject gameObject { get; private set; }

    public Rigidbody GetRigidbody()
    {
        return gameObject != null ? gameObject.GetComponent<Rigidbody>() : null;
    }
}

/// <summary>Loads queued together; disposing the task drops the loads it has not answered.</summary>
public class LoadTask
{
    internal readonly List<KeyValuePair<string[], Action<bool, AssetObjectExt>>> loads = new List<KeyValuePair<string[], Action<bool, AssetObjectExt>>>();
    internal bool disposed;
    internal bool top;

    public void AddLoad(string assetBundleName, string assetName, Action<bool, AssetObjectExt> callback)
    {
        if (!disposed)
        {
            loads.Add(new KeyValuePair<string[], Action<bool, AssetObjectExt>>(new[] { assetBundleName, assetName }, callback));
            GameObjectAdapter.Enqueue(this);
        }
    }

    public void Dispose()
    {
        disposed = true;
        loads.Clear();
    }
}

/// <summary>
/// Model loads for the unit views. Queued tasks are answered from AssetBoundleLoader.Update (each
/// frame), tasks queued on top first, each task's loads in the order they were added; callbacks get
/// (loaded, instance). Unload gives an instance back to the loader's pool.
/// </summary>
public class GameObjectAdapter
{
    static readonly List<LoadTask> sQueue = new List<LoadTask>();

    public LoadTask QueueLoad(bool top = false)
    {
        LoadTask task = new LoadTask { top = top };
        Enqueue(task);
        return task;
    }

    /// <summary>One load outside the queue: at once with both async flags false, else from Update.</summary>
    public void Load(string assetBundleName, string assetName, Action<bool, AssetObjectExt> callback, bool loadABAsync = true, bool loadAssetAsync = true)
    {
        AssetBoundleLoader.Request(assetBundleName, assetName, loadABAsync || loadAssetAsync, delegate (GameObject go)
        {
            Answer(go, callback);
        });
    }

    public void Unload(ref AssetObjectExt aoe)
    {
        if (aoe != null)
        {
            AssetBoundleLoader.RemoveObject(aoe.gameObject);
            aoe = null;
        }
    }

    public void RemoveLoadTask(ref LoadTask task)
    {
        if (task != null)
        {
            task.Dispose();
            sQueue.Remove(task);
            task = null;
        }
    }

    /// <summary>Drops the pooled instances and the bundles held for them.</summary>
    public void ClearCache()
    {
        AssetBoundleLoader.CleanCache();
    }

    internal static void Enqueue(LoadTask task)
    {
        if (!sQueue.Contains(task))
        {
            sQueue.Insert(task.top ? 0 : sQueue.Count, task);
        }
    }

    internal static void DropQueue()
    {
        sQueue.Clear();
    }

    /// <summary>Answers the loads the queued tasks hold now; tasks left empty leave the queue.</summary>
    internal static void UpdateQueue()
    {
        foreach (LoadTask task in sQueue.ToArray())
        {
            foreach (KeyValuePair<string[], Action<bool, AssetObjectExt>> load in task.loads.ToArray())
            {
                if (task.disposed)
                {
                    break;
                }
                task.loads.Remove(load);
                AssetBoundleLoader.Request(load.Key[0], load.Key[1], false, delegate (GameObject go)
                {
                    Answer(go, load.Value);
                });
            }
        }
        sQueue.RemoveAll(t => t.disposed || t.loads.Count == 0);
    }

    static void Answer(GameObject go, Action<bool, AssetObjectExt> callback)
    {
        if (callback != null)
        {
            callback(go != null, go != null ? new AssetObjectExt(go) : null);
        }
    }
}
