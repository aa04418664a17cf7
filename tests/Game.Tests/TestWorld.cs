using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using StandIns;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh Unity stand-in world for each test: the scene object the game's UI hangs on ("lua_UGUI"
/// and the panels it moves onto its tip layer), or the example's start played into the city.
/// </summary>
public static class TestWorld
{
    static bool sUiRoot;
    static bool sCity;

    public static void Fresh()
    {
        if (sCity)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BattleRun")
            {
                GameSceneMgr.Instance.ExitGame();
            }
            sCity = false;
        }
        // The game's connections close before the servers go, so nothing of this world reaches the next.
        if (TianyuNetManage.Instance.NetClient != null)
        {
            TianyuNetManage.Instance.NetClient.GateSocket.disconnect();
            TianyuNetManage.Instance.NetClient.GameSocket.disconnect();
        }
        GameServer.Stop();
        AccountService.Stop();
        if (sUiRoot)
        {
            NewUGuiManger.Instance.Release();
            sUiRoot = false;
        }
        UnityHost.Reset();
        UnityHost.PrintLogs = false;
    }

    public static void UiRoot()
    {
        GameObject root = new GameObject("lua_UGUI", typeof(RectTransform), typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler));
        foreach (string name in new[] { "Updatenotice", "PopupCanvas", "LoadingUI", "UpdateUI", "WaterLoadingNode" })
        {
            new GameObject(name, typeof(RectTransform)).transform.SetParent(root.transform);
        }
        root.AddComponent<UGUIMgr>();
        sUiRoot = true;
    }

    /// <summary>The example's start played as a new player: update, account, warrior "Aldren", city.</summary>
    public static TianyuBattle City()
    {
        AccountService.Start();
        GameServer.Start();
        sUiRoot = sCity = true;
        Scenes.Register();
        UnityHost.LoadScene(Scenes.First);
        Act(() => UIHost.Click("bt_ok"));
        Act(() => UIHost.Type("yonghumingshurukuang", "player1"));
        Act(() => UIHost.Type("mimashurukuang", "secret1"));
        Act(() => UIHost.Click("zhuce"));
        Act(() => UIHost.Click("bt_login"));
        Act(() => UIHost.Click("a1/bt_warrior1"));
        Act(() => UIHost.Click("ccj"));
        Act(() => UIHost.Type("man", "Aldren"));
        Act(() => UIHost.Click("ccj"));
        Until(() => TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null && !LoadingUI.Instance.Visible);
        return TianyuBattle.Instance;
    }

    /// <summary>The example's start played to the test build's sign-in panel (the update accepted).
    /// The servers run until the test stops them.</summary>
    public static LoginController LoginScene()
    {
        AccountService.Start();
        GameServer.Start();
        FirstScene();
        Act(() => UIHost.Click("bt_ok"));
        Until(() => UIHost.Find("zhuce") != null);
        return LoginController.Instance;
    }

    /// <summary>The account service started on its usual address with its settings changed.</summary>
    public static void StartAccountService(Action<AccountServiceSettings> change)
    {
        AccountServiceSettings settings = StandInSettings.Load<AccountServiceSettings>("accountservice.json");
        change(settings);
        AccountService.Start(settings);
    }

    /// <summary>The example's first scene loaded (the updater, the update screen, the global object).</summary>
    public static void FirstScene()
    {
        // A connection an earlier world dropped is not this one's to report.
        TianyuNetManage.Instance.mShowDisconnectPopup = false;
        Scenes.Register();
        UnityHost.LoadScene(Scenes.First);
        sUiRoot = true;
    }

    /// <summary>Registers account (or signs in again) on the sign-in panel: the start panel follows.</summary>
    public static void SignIn(string account, bool register = true)
    {
        Act(() => UIHost.Type("yonghumingshurukuang", account));
        Act(() => UIHost.Type("mimashurukuang", "secret1"));
        Act(() => UIHost.Click(register ? "zhuce" : "denglu"));
        Until(() => UIHost.Find("bt_login") != null);
    }

    /// <summary>Runs frames until the game that was entered is in the city; Fresh leaves it then.</summary>
    public static TianyuBattle InCity()
    {
        sCity = true;
        Until(() => TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null && !LoadingUI.Instance.Visible);
        return TianyuBattle.Instance;
    }

    /// <summary>Plays a part of the game's Lua side: runs code in the game's Lua state (its globals
    /// stay for the whole run).</summary>
    public static void Lua(string code)
    {
        string path = Path.Combine(Path.GetTempPath(), "lua-side-" + Guid.NewGuid().ToString("N") + ".lua");
        File.WriteAllText(path, code);
        luaFunction.Instance.doLuaFunction("dofile", path);
        File.Delete(path);
    }

    /// <summary>Lua functions of these names that note each call as "name arg arg"; LuaCalls() hands
    /// out the notes since the last time.</summary>
    public static void LuaRecord(params string[] names)
    {
        Lua("lua_calls = {}\n"
            + "function lua_record(name) _G[name] = function(...) local t = { name } "
            + "for i = 1, select('#', ...) do t[#t + 1] = tostring((select(i, ...))) end "
            + "lua_calls[#lua_calls + 1] = table.concat(t, ' ') end end\n"
            + "function lua_take_calls() local s = table.concat(lua_calls, '\\n') lua_calls = {} return s end");
        foreach (string name in names)
        {
            luaFunction.Instance.doLuaFunction("lua_record", name);
        }
    }

    public static List<string> LuaCalls()
    {
        string calls = (string)luaFunction.Instance.doLuaFunction("lua_take_calls");
        return new List<string>(calls.Split('\n', StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>From the city into the dungeon 20001 (an offline battle), the way the Lua side enters
    /// it.</summary>
    public static TianyuBattle Dungeon()
    {
        GateMgr.Instance.EnterGateByDungeonId(20001);
        Until(() => TianyuBattle.Instance is BattleClientLocal && TianyuBattle.Instance.Actor != null && GameSceneMgr.Instance.isLoadingComplate);
        return TianyuBattle.Instance;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            UnityHost.Frame();
        }
    }

    /// <summary>The text of the shown label of that name.</summary>
    public static string Text(string node)
    {
        return ((UELabel)UIHost.Find(node)).Text;
    }

    /// <summary>A player's action once the game offers it, then a second of frames.</summary>
    static void Act(Func<bool> action)
    {
        Until(action);
        for (int i = 0; i < 30; i++)
        {
            UnityHost.Frame();
        }
    }

    /// <summary>Runs frames (the servers answer in real time) until done holds; 10 s at most.</summary>
    public static void Until(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            if (clock.ElapsedMilliseconds > 10000)
            {
                throw new TimeoutException("the game didn't get there");
            }
            UnityHost.Frame();
            Thread.Sleep(1);
        }
    }
}
