using UnityEngine;

/// <summary>
/// The bar over a unit (its HP and name), made by the battle for each unit. Clear destroys all of
/// them when the scene is released.
/// </summary>
public class BattleInfoBarU : BattleBarU<BattleInfoBarU>
{
    public string Name { get; private set; }
    public string Title { get; private set; }
    public bool NameActive { get; private set; }
    public bool TitleActive { get; private set; }
    public int HP { get; private set; }
    public int MaxHP { get; private set; }

    /// <summary>A bar that follows the target (a unit's root) at the offset above it.</summary>
    public static BattleInfoBarU AddInfoBar(Transform target, Vector3 offset)
    {
        BattleInfoBarU bar = AddBar("BattleInfoBar", target, offset);
        bar.NameActive = true;
        return bar;
    }

    public bool Visible
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }

    public void SetName(string name)
    {
        Name = name;
    }

    public void ShowName(bool active)
    {
        NameActive = active;
    }

    public void SetTitle(string title, bool active)
    {
        Title = title;
        TitleActive = active;
    }

    /// <summary>Shows or hides the title; keepTitle false also drops its text.</summary>
    public void setTitleActive(bool active, bool keepTitle)
    {
        TitleActive = active;
        if (!keepTitle)
        {
            Title = null;
        }
    }

    public void SetHP(int hp, int maxHP)
    {
        HP = hp;
        MaxHP = maxHP;
    }
}
