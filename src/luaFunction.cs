using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Assets.Scripts.Setting;
using KeraLua;
using UnityEngine;

/// <summary>
/// The C# side of the game's Lua: one Lua state, whose scripts are found under
/// ProjectSetting.GetLUAResPath() ("require 'textConfig/AllText'" reads textConfig/AllText.lua).
/// Calls made before or without the script that defines a function return null and are logged
/// (the first call of each name).
/// </summary>
public class luaFunction
{
    /// <summary>The script luaMain runs to start the game's Lua.</summary>
    public const string MainScript = "main.lua";

    private static luaFunction mInstance;

    public static bool HasInstance()
    {
        return mInstance != null;
    }

    public static luaFunction Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new luaFunction();
            }
            return mInstance;
        }
    }

    private readonly Lua mLua;
    private readonly HashSet<string> mMissingTables = new HashSet<string>();
    private readonly HashSet<string> mMissingFunctions = new HashSet<string>();
    private bool mMainStarted;

    private luaFunction()
    {
        mLua = new Lua();
        mLua.Encoding = Encoding.UTF8;
        mLua.GetGlobal("package");
        mLua.PushString(ProjectSetting.GetLUAResPath() + "?.lua");
        mLua.SetField(-2, "path");
        mLua.Pop(1);
        Lua_PublicConst_FingerLayer.reg(mLua.Handle);
        Lua_PublicConst_LayerSetting.reg(mLua.Handle);
        Lua_PublicConst_SceneType.reg(mLua.Handle);
    }

    /// <summary>
    /// Runs the main script once; later calls do nothing. Without the script the game's Lua side
    /// stays empty, and that is logged.
    /// </summary>
    public void StartMain()
    {
        if (mMainStarted)
        {
            return;
        }
        mMainStarted = true;
        string path = ProjectSetting.GetLUAResPath() + MainScript;
        if (!File.Exists(path))
        {
            Debug.LogWarning("luaFunction: no " + path + ", the game's Lua scripts are not in this build");
            return;
        }
        if (mLua.LoadFile(path) != LuaStatus.OK || mLua.PCall(0, 0, 0) != LuaStatus.OK)
        {
            Debug.LogError("luaFunction: " + mLua.ToString(-1));
            mLua.Pop(1);
        }
    }

    /// <summary>
    /// Calls the global Lua function name with args (C# objects travel as light userdata). Its
    /// result: null for none or nil, a string, a double, a bool, the C# object handed in, or
    /// object[] for several.
    /// </summary>
    public object doLuaFunction(string name, params object[] args)
    {
        int top = mLua.GetTop();
        if (mLua.GetGlobal(name) != LuaType.Function)
        {
            mLua.SetTop(top);
            if (mMissingFunctions.Add(name))
            {
                Debug.LogWarning("luaFunction: Lua has no function " + name);
            }
            return null;
        }
        if (args == null)
        {
            args = new object[0];
        }
        foreach (object arg in args)
        {
            Push(arg);
        }
        if (mLua.PCall(args.Length, -1, 0) != LuaStatus.OK)
        {
            Debug.LogError("luaFunction: " + name + ": " + mLua.ToString(-1));
            mLua.SetTop(top);
            return null;
        }
        int count = mLua.GetTop() - top;
        object result = null;
        if (count == 1)
        {
            result = ToValue(top + 1);
        }
        else if (count > 1)
        {
            object[] results = new object[count];
            for (int i = 0; i < count; i++)
            {
                results[i] = ToValue(top + 1 + i);
            }
            result = results;
        }
        mLua.SetTop(top);
        return result;
    }

    /// <summary>
    /// The text under key in the Lua table the script table (e.g. "textConfig/AllText") returns;
    /// null when the table or the key is not there. Numbers come back as their text.
    /// </summary>
    public string getLuaString(string table, string key)
    {
        if (mMissingTables.Contains(table))
        {
            return null;
        }
        int top = mLua.GetTop();
        mLua.GetGlobal("require");
        mLua.PushString(table);
        if (mLua.PCall(1, 1, 0) != LuaStatus.OK)
        {
            Debug.LogError("luaFunction: " + mLua.ToString(-1));
            mMissingTables.Add(table);
            mLua.SetTop(top);
            return null;
        }
        string text = null;
        if (mLua.Type(-1) == LuaType.Table)
        {
            LuaType type = mLua.GetField(-1, key);
            if (type == LuaType.String || type == LuaType.Number)
            {
                text = mLua.ToString(-1);
            }
        }
        mLua.SetTop(top);
        return text;
    }

    private void Push(object arg)
    {
        if (arg == null)
        {
            mLua.PushNil();
        }
        else if (arg is string)
        {
            mLua.PushString((string)arg);
        }
        else if (arg is bool)
        {
            mLua.PushBoolean((bool)arg);
        }
        else if (arg is int || arg is uint || arg is long || arg is short || arg is byte)
        {
            mLua.PushInteger(Convert.ToInt64(arg));
        }
        else if (arg is float || arg is double)
        {
            mLua.PushNumber(Convert.ToDouble(arg));
        }
        else if (arg is Enum)
        {
            mLua.PushInteger(Convert.ToInt64(arg));
        }
        else
        {
            mLua.PushObject(arg);
        }
    }

    private object ToValue(int index)
    {
        switch (mLua.Type(index))
        {
            case LuaType.String:
                return mLua.ToString(index);
            case LuaType.Number:
                return mLua.ToNumber(index);
            case LuaType.Boolean:
                return mLua.ToBoolean(index);
            case LuaType.LightUserData:
                return mLua.ToObject<object>(index, false);
            default:
                return null;
        }
    }
}
