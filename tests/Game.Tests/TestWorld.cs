using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh Unity stand-in world for each test, the game's files in a folder of this test run, and
/// the scene object the game's UI hangs on ("lua_UGUI" and the panels it moves onto its tip layer).
/// </summary>
public static class TestWorld
{
    static bool sUiRoot;

    static TestWorld()
    {
        string temp = Path.Combine(Path.GetTempPath(), "GameTests" + Environment.ProcessId);
        Directory.CreateDirectory(temp);
        Environment.SetEnvironmentVariable("TMPDIR", temp);
    }

    public static void Fresh()
    {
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
}
