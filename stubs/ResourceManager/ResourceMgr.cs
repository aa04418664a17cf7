// Stand-in for the maker's resource manager (ResourceManager.ResourceMgr): unit and effect instances
// by bundle path, through AssetBoundleLoader and its pool; see README.
using System;
using System.IO;
using UnityEngine;

namespace ResourceManager
{
    public class ResourceMgr
    {
        static ResourceMgr sInstance;

        public static ResourceMgr Instance
        {
            get
            {
                if (sInstance == null)
                {
                    sInstance = new ResourceMgr();
                }
                return sInstance;
            }
        }

        /// <summary>Nothing to prepare: bundles are opened on demand.</summary>
        public void Init()
        {
        }

        /// <summary>
        /// An instance of the prefab of the bundle at url, placed in the scene, for callback(url,
        /// instance, userdata) on a later frame (AssetBoundleLoader.Update); null when the bundle has
        /// no prefab named after its file.
        /// </summary>
        public void RequestUnitInstance(string url, Action<string, GameObject, object> callback, object userdata)
        {
            AssetBoundleLoader.Request(url, Path.GetFileNameWithoutExtension(url), true, delegate (GameObject go)
            {
                if (callback != null)
                {
                    callback(url, go, userdata);
                }
            });
        }

        /// <summary>Gives an instance back to the pool for the next request of its bundle.</summary>
        public void CollectUnitInstance(GameObject obj)
        {
            AssetBoundleLoader.RemoveObject(obj);
        }

        public void CollectUnitInstanceWithDestory(GameObject obj)
        {
            if (obj != null)
            {
                UnityEngine.Object.Destroy(obj);
            }
        }
    }
}
