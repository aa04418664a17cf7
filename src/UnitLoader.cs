using System;
using UnityEngine;

/// <summary>
/// Loads one model of a bundle for the role screens (the class previews and their weapons) and
/// hands callback the instance, the caller's userdata and whether it loaded; async false answers
/// at once.
/// </summary>
public class UnitLoader
{
    private static readonly AssetBoundleLoader gLoader = new AssetBoundleLoader();

    public UnitLoader(string bundleName, string assetName, Action<GameObject, object, bool> callback, object userdata, bool async)
    {
        gLoader.Load(bundleName, assetName, delegate (GameObject obj, object data)
        {
            if (callback != null)
            {
                callback(obj, data, obj != null);
            }
        }, userdata, async, async);
    }
}
