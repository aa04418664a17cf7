using System;
using System.Collections.Generic;
using TianyuCommon.Plugins;
using UnityEngine;

/// <summary>
/// The model previews of the UI (role select and create), one UIUnit per key: loading under a key
/// replaces that key's model, and the model is drawn at the given depth.
/// </summary>
public class UIUnitMgr
{
    private static UIUnitMgr mInstance;

    public static UIUnitMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new UIUnitMgr();
            }
            return mInstance;
        }
    }

    private readonly Dictionary<string, UIUnit> mUnits = new Dictionary<string, UIUnit>();

    /// <summary>back gets the model's root and the UIUnit, or (null, null) when a newer load for
    /// the key replaced this one.</summary>
    public void LoadAvatar(string key, int depth, List<TianyuAvatarInfo> avatars, Action<GameObject, object> back)
    {
        UIUnit unit;
        if (!mUnits.TryGetValue(key, out unit) || unit.IsDisposed)
        {
            unit = new UIUnit(key);
            mUnits[key] = unit;
        }
        unit.LoadAvatar(avatars, delegate (GameObject obj, object data)
        {
            if (obj != null)
            {
                foreach (Renderer r in obj.GetComponentsInChildren<Renderer>(true))
                {
                    r.sortingOrder = depth;
                }
            }
            if (back != null)
            {
                back(obj, data);
            }
        });
    }

    public void ClearAvatar(string key)
    {
        UIUnit unit;
        if (mUnits.TryGetValue(key, out unit))
        {
            mUnits.Remove(key);
            unit.Dispose();
        }
    }

    public void ClearAllAvatar()
    {
        foreach (UIUnit unit in mUnits.Values)
        {
            unit.Dispose();
        }
        mUnits.Clear();
    }
}
