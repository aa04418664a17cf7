using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A number that pops up over a unit (damage, healing), made by the battle. Clear destroys all of
/// them when the scene is released.
/// </summary>
public class BattleNumberBarU : MonoBehaviour
{
    private static readonly List<BattleNumberBarU> mAll = new List<BattleNumberBarU>();

    private Transform mTarget;
    private Vector3 mOffset;

    /// <summary>The last number popped (negative: damage).</summary>
    public int Number { get; private set; }

    /// <summary>The number bar of a unit, following the target at the offset above it.</summary>
    public static BattleNumberBarU AddNumberBar(Transform target, Vector3 offset)
    {
        GameObject go = new GameObject("BattleNumberBar", typeof(RectTransform));
        BarManager.Instance.AddBarShowNode(go.transform, 1);
        BattleNumberBarU bar = go.AddComponent<BattleNumberBarU>();
        bar.mTarget = target;
        bar.mOffset = offset;
        return bar;
    }

    public void Show(int number)
    {
        Number = number;
    }

    void LateUpdate()
    {
        if (mTarget != null && Camera.main != null)
        {
            transform.position = Camera.main.WorldToScreenPoint(mTarget.position + mOffset);
        }
    }

    void Awake()
    {
        mAll.Add(this);
    }

    void OnDestroy()
    {
        mAll.Remove(this);
    }

    public static void Clear()
    {
        foreach (BattleNumberBarU bar in mAll.ToArray())
        {
            if (bar != null)
            {
                Destroy(bar.gameObject);
            }
        }
        mAll.Clear();
    }
}
