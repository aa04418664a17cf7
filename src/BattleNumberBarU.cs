using UnityEngine;

/// <summary>
/// A number that pops up over a unit (damage, healing), made by the battle. Clear destroys all of
/// them when the scene is released.
/// </summary>
public class BattleNumberBarU : BattleBarU<BattleNumberBarU>
{
    /// <summary>The last number popped (negative: damage).</summary>
    public int Number { get; private set; }

    /// <summary>The number bar of a unit, following the target at the offset above it.</summary>
    public static BattleNumberBarU AddNumberBar(Transform target, Vector3 offset)
    {
        return AddBar("BattleNumberBar", target, offset);
    }

    public void Show(int number)
    {
        Number = number;
    }
}
