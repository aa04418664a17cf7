using System;
using System.Diagnostics;
using System.Threading;
using CommonUnity3D.UGUI;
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
            GameSceneMgr.Instance.ExitGame();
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
        sUiRoot = sCity = true;
        AccountService.Start();
        GameServer.Start();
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
