using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A number that pops up over a unit (damage, healing), made by the battle. Clear destroys all of
/// them when the scene is released.
/// </summary>
public class BattleNumberBarU : MonoBehaviour
{
    private static readonly List<BattleNumberBarU> mAll = new List<BattleNumberBarU>();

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
