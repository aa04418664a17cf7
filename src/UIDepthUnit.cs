/*
 * Sets render order for a UI or 3D object. UI targets get their own Canvas with overrideSorting
 * and a sortingOrder, while 3D targets get the sortingOrder on every child renderer. Both move,
 * with all their descendants, to a layer. Instances remember a target, depth and mode, while the
 * static helpers do the work and can derive a depth from a parent's canvas.
 */
using System;
using Debuger;
using UnityEngine;
using UnityEngine.UI;


[System.Serializable]
public class UIDepthUnit
{
    private GameObject m_Target;
    private bool m_IsUI = true;
    private int m_Depth;
    public UIDepthUnit()
    { }
    /// <summary>
    /// Applies the depth at once, unlike SetTarget, which only stores the values.
    /// </summary>
    public UIDepthUnit(GameObject go, int depth, bool isUI = true)
    {
        m_Target = go;
        m_Depth = depth;
        m_IsUI = isUI;
        SetDepthHandler();
    }

    public GameObject Target
    {
        get { return m_Target; }
    }
    public bool IsUI
    {
        get { return m_IsUI; }
    }
    public int Depth
    {
        get { return m_Depth; }
    }

    public void SetTarget(GameObject go, int depth, bool isUI = true)
    {
        m_Target = go;
        m_Depth = depth;
        m_IsUI = isUI;
    }

    public void SetDepth(int depth)
    {
        // The stored target is kept and the given depth is applied.
        SetDepth(m_Target, depth);
    }
    public void SetDepth(GameObject go, int depth)
    {
        SetDepth(go, depth, m_IsUI);
    }

    public void SetDepth(GameObject go, int depth, bool isUI)
    {
        m_Target = go;
        m_Depth = depth;
        m_IsUI = isUI;
        SetDepthHandler();
    }

    /// <summary>
    /// A missing target only logs a warning; the stored values stay set.
    /// </summary>
    private void SetDepthHandler()
    {
        if (m_Target == null)
        {
            Debugger.LogWarning("Depth target not find！");
            return;
        }
        SetDepthHandler(m_Target, m_Depth, m_IsUI);
    }

    public static void SetDepthHandler(GameObject go, int depth, bool isUI, PublicConst.LayerSetting layer)
    {
        SetDepthHandler(go,depth,isUI,(int)layer);
    }

    /// <summary>
    /// The layer defaults to the UI layer constant, and any exception inside is logged rather than
    /// passed to the caller.
    /// </summary>
    public static void SetDepthHandler(GameObject go, int depth, bool isUI, int layer = (int)PublicConst.LayerSetting.UI)
    {
        try
        {
            if (go == null)
            {
                Debugger.LogWarning("Depth target not find！");
                return;
            }

            go.layer = layer;
            SetLayer(go, layer);

            // 2d
            if (isUI)
            {
                GraphicRaycaster grap = go.GetComponent<GraphicRaycaster>();
                if (grap == null)
                {
                    grap = go.AddComponent<GraphicRaycaster>();
                }
                Canvas cas = go.GetComponent<Canvas>();

                if (cas == null)
                {
                    cas = go.AddComponent<Canvas>();
                }

                // overrideSorting makes this canvas sort by its own sortingOrder instead of
                // inheriting its parent canvas's order.
                cas.overrideSorting = true;

                cas.sortingOrder = depth; // 2d的是通过sort order 来设置
            }
            else // 3d 
            {
                // Inactive children are included, so they keep the depth when they are enabled
                // later.
                Renderer[] rs = go.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in rs)
                {
                    r.sortingOrder = depth;
                }
            }
        }
        catch (System.Exception ex)
        {
            Debugger.LogException(ex);
        }
    }

    public static void SetDepthByUI(GameObject go, GameObject parent, int localDepth, bool isUI, PublicConst.LayerSetting layer = PublicConst.LayerSetting.UI)
    {
        SetDepthByUI(go, parent, localDepth, isUI, (int)layer);
    }

    public static void SetDepthByUI(GameObject go, GameObject parent, int localDepth, bool isUI, int layer = 0)
    {
        // The parent is always read as UI, e.g. a parent canvas at sortingOrder 10 with localDepth
        // 2 gives 12; when no canvas is found, the parent counts as 0.
        int depth = GetDepthHandler(parent,true) + localDepth;
        SetDepthHandler(go, depth, isUI, layer);
    }

    public static int GetDepthHandler(GameObject go, bool isUI)
    {
        int ret = 0;
        if (isUI)
        {
            Canvas cas = go.GetComponent<Canvas>();
            if (cas == null)
            {
                // Falls back to the nearest canvas above the object.
                cas = go.GetComponentInParent<Canvas>();
            }
            if (cas == null)
            {
                Debugger.LogWarning("Depth target not find！");
                return ret;
            }

            ret = cas.sortingOrder;
        }
        else
        {
            Renderer[] rs = go.GetComponentsInChildren<Renderer>(true);
            // Each renderer overwrites ret, so the result is the last renderer's order in
            // hierarchy order, or 0 when there is none.
            foreach (Renderer r in rs)
            {
                ret = r.sortingOrder;
            }
        }
        return ret;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        if (go != null)
        {
            // The result includes go's own transform, so go itself is set too.
            Transform[] transforms = go.GetComponentsInChildren<Transform>(true);
            foreach (Transform trans in transforms)
            {
                trans.gameObject.layer = layer;
            }
        }
    }
}
