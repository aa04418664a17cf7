using UnityEngine;

/// <summary>
/// On the Lua root object (UGUIMgr.LuaMain): when enabled it starts the game's Lua, once.
/// </summary>
public class luaMain : MonoBehaviour
{
    void OnEnable()
    {
        luaFunction.Instance.StartMain();
    }
}
