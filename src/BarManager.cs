using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders the nodes of the bars over the units (HP bars, names, SOS buttons...) in layers under
/// the HUD layer: a node added to a higher layer draws above the lower ones.
/// </summary>
public class BarManager
{
    private static BarManager mInstance;

    public static BarManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new BarManager();
            }
            return mInstance;
        }
    }

    private GameObject mRoot;
    private readonly List<Transform> mLayers = new List<Transform>();

    public void AddBarShowNode(Transform node, int layer)
    {
        node.SetParent(GetLayer(layer), false);
    }

    Transform GetLayer(int layer)
    {
        if (mRoot == null)
        {
            mLayers.Clear();
            mRoot = new GameObject("BarManager", typeof(RectTransform));
            CommonUnity3D.UGUI.DisplayNode hud = NewUGuiManger.Instance.GetHUDLayer();
            if (hud != null)
            {
                mRoot.transform.SetParent(hud.Transform, false);
                mRoot.transform.SetAsFirstSibling();
            }
        }
        while (mLayers.Count <= layer)
        {
            GameObject go = new GameObject("BarLayer" + mLayers.Count, typeof(RectTransform));
            go.transform.SetParent(mRoot.transform, false);
            mLayers.Add(go.transform);
        }
        return mLayers[layer];
    }

    /// <summary>Destroys the layers with every node in them.</summary>
    public void Clear()
    {
        if (mRoot != null)
        {
            Object.Destroy(mRoot);
        }
        mRoot = null;
        mLayers.Clear();
    }
}
