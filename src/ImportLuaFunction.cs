using System;
using TianyuCommon.Plugins;

/// <summary>
/// Lua functions the C# side asks, with their answers in C# types. While Lua lacks a function the
/// answer is false (or the first scene type).
/// </summary>
public class ImportLuaFunction
{
    private static ImportLuaFunction mInstance;

    public static ImportLuaFunction GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new ImportLuaFunction();
        }
        return mInstance;
    }

    /// <summary>The scene type the map editor gave the current scene.</summary>
    public TianyuSceneProperties.SceneType GetEditorSceneType()
    {
        return (TianyuSceneProperties.SceneType)Convert.ToInt32(luaFunction.Instance.doLuaFunction("GetEditorSceneType"));
    }

    /// <summary>The actor is in a wedding.</summary>
    public bool IsWedding()
    {
        return Convert.ToBoolean(luaFunction.Instance.doLuaFunction("IsWedding"));
    }

    /// <summary>The story of that name is playing.</summary>
    public bool isDoingStory(string storyName)
    {
        return Convert.ToBoolean(luaFunction.Instance.doLuaFunction("isDoingStory", storyName));
    }

    /// <summary>The actor follows its team leader.</summary>
    public bool isFollow()
    {
        return Convert.ToBoolean(luaFunction.Instance.doLuaFunction("isFollow"));
    }
}
