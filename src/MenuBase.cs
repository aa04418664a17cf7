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
