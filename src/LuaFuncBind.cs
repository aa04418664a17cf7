/// <summary>
/// C# entries into the game's Lua functions that the platform kit's callbacks need.
/// </summary>
public static class LuaFuncBind
{
    /// <summary>Lua leaves the game for the login screen so another account can sign in.</summary>
    public static void ChangeAccount()
    {
        luaFunction.Instance.doLuaFunction("ChangeAccount");
    }
}
