using System;
using Assets.Scripts.Setting;
using CommonUI.Cell;
using CommonUI.Cell.Game;
using CommonUI_Unity3D.Impl;
using ResourceManager;
using UnityEngine;

/// <summary>
/// Loading helpers for the screens: UI pictures and sprite resources from the UI folder of the
/// resource packs (kept in the UI image map), and effect or model instances from bundles.
/// </summary>
public static class GameUtil
{
    /// <summary>The picture dir + name + ext of the UI folder ("mpq://ui/big_picture/x.png").</summary>
    public static UnityImage CreateUnityImage(string name, string dir, string ext)
    {
        return NewUGuiManger.Instance.AddUnityImage(UIPath(dir + name + ext));
    }

    /// <summary>Drops a picture from the UI image map and lets its texture go.</summary>
    public static void RemoveImage(UnityImage image)
    {
        NewUGuiManger.Instance.removeImageMap(image);
    }

    /// <summary>The sprite spriteName of the sprite resource dir + resName + ".xml" of the UI folder.</summary>
    public static CSpriteMeta CreateCSpriteMeta(string resName, string dir, string spriteName)
    {
        CPJResource resource = NewUGuiManger.Instance.AddCPJAtlas(UIPath(dir + resName + ".xml"));
        return resource != null ? new CSpriteMeta(resource, spriteName) : null;
    }

    /// <summary>
    /// An instance of the bundle at path, for callback(instance, null, loaded) on a later frame;
    /// loaded is false (and the instance null) when the bundle has none.
    /// </summary>
    public static void LoadAsset(string path, Action<GameObject, object, bool> callback)
    {
        ResourceMgr.Instance.RequestUnitInstance(path, delegate (string url, GameObject instance, object userdata)
        {
            if (callback != null)
            {
                callback(instance, userdata, instance != null);
            }
        }, null);
    }

    private static string UIPath(string path)
    {
        return "mpq://" + ProjectSetting.GetUIResPath() + "/" + path.TrimStart('/');
    }
}
