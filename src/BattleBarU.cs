using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the bars the battle makes over its units share: a bar hangs on the bars' layer and follows
/// its unit (a UIFollowTarget on the bar's object), and Clear destroys every bar of its kind when
/// the scene is released.
/// </summary>
public abstract class BattleBarU<T> : MonoBehaviour where T : BattleBarU<T>
{
    private static readonly List<T> mAll = new List<T>();

    /// <summary>A bar that follows the target (a unit's root) at the offset above it.</summary>
    protected static T AddBar(string name, Transform target, Vector3 offset)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        BarManager.Instance.AddBarShowNode(go.transform, 1);
        UIFollowTarget follow = go.AddComponent<UIFollowTarget>();
        follow.target = target;
        follow.offset = offset;
        return go.AddComponent<T>();
    }

    void Awake()
    {
        mAll.Add((T)this);
    }

    void OnDestroy()
    {
        mAll.Remove((T)this);
    }

    public static void Clear()
    {
        foreach (T bar in mAll.ToArray())
        {
            if (bar != null)
            {
                Destroy(bar.gameObject);
            }
        }
        mAll.Clear();
    }
}
