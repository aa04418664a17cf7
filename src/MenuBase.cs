using UnityEngine;

/// <summary>
/// Both enums count from 0 in declaration order; reordering changes their values.
/// </summary>
public enum ACTIONMODE : int
{ 
     NORMALMODE,
     ATTACKMODE,
     SEEKMODE,

}
public enum ATKMODESTATE : int
{
    IDLE,
    MOVE,
    ATTACK,
}

public interface MenuObserver 
{ 
    void OnMenuEnter(int tag);
    void OnMenuExit(int tag);
}

public interface SubMenuUListener
{
    void OnSubMenuAdd(MenuBase menu);
    void OnSubMenuRemove(MenuBase menu);
}

/// <summary>
/// The base of the game's menus: a panel on the UI layer that SubMenuUListener hears about.
/// </summary>
public abstract class MenuBase : NewUGui
{
    protected MenuBase(string path, int tag) : base(path, UILayer.UI, 1, tag)
    {
    }
}
