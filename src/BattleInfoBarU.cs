using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bar over a unit (its HP and name), made by the battle for each unit. Clear destroys all of
/// them when the scene is released.
/// </summary>
public class BattleInfoBarU : MonoBehaviour
{
    private static readonly List<BattleInfoBarU> mAll = new List<BattleInfoBarU>();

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
        foreach (BattleInfoBarU bar in mAll.ToArray())
        {
            if (bar != null)
            {
                Destroy(bar.gameObject);
            }
        }
        mAll.Clear();
    }
}
