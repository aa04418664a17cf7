/// <summary>
/// Opens the game's panels by tag and passes red-point pushes on. The panels of the menus are the
/// Lua side's: both go to its functions.
/// </summary>
public static class GotoUI
{
    /// <summary>Opens the panel of tag; param picks its page (0 for the first).</summary>
    public static void GotoUiWithTag(int tag, int param = 0)
    {
        luaFunction.Instance.doLuaFunction("OpenUI", tag, param);
    }

    /// <summary>A red-point count from the server for a child of a main menu entry, for the open
    /// panels (the main menu badge follows UIRedPointManager).</summary>
    public static void RedPointPush(int mainTag, int childTag, int num)
    {
        luaFunction.Instance.doLuaFunction("RedPointPush", mainTag, childTag, num);
    }
}
