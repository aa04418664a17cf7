// The host's part of the start (see README): it plays Unity's part and no more. It starts the server
// stand-ins, registers the scenes the game loads by name (Scenes, which the tests can call too), loads
// the first one, runs frames and takes the player's actions from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Threading;
using CommonUnity3D.UGUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scenes of the game, as its scene files would hold them: the objects the code finds by
/// name and the scripts they carry.</summary>
public static class Scenes
{
    /// <summary>The first scene: the updater, the update screen, the game's global object, the UI root and
    /// the cameras.</summary>
    public const string First = "Start";

    /// <summary>The update and loading screens: their texts and bars are Unity UI, not the maker's UI library.</summary>
    public static readonly List<GameObject> UnityScreens = new List<GameObject>();

    /// <summary>Registers the first scene, "Login" and "BattleRun" with UnityHost.</summary>
    public static void Register()
    {
        UnityHost.RegisterScene(First, BuildFirst);
        UnityHost.RegisterScene("Login", BuildLogin);
        UnityHost.RegisterScene("BattleRun", BuildBattleRun);
    }

    static void BuildFirst()
    {
        GameObject ui = Root("lua_UGUI", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
        Child(ui, "Updatenotice", typeof(RectTransform));
        Child(ui, "PopupCanvas", typeof(RectTransform));
        GameObject loading = Child(ui, "LoadingUI", typeof(RectTransform));
        LoadingUI loadingUI = loading.AddComponent<LoadingUI>();
        loadingUI.mBackground = Child(loading, "Background", typeof(RectTransform), typeof(Image));
        loadingUI.mLoadingBG = Child(loading, "LoadingBG", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        loadingUI.mLoadingProgress = Child(loading, "LoadingProgress", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        loadingUI.mLoadingEffNode = Child(loading, "LoadingEffNode", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        loadingUI.mProgressText = Text(loading, "ProgressText");
        loadingUI.mTips = Text(loading, "Tips");
        Child(ui, "WaterLoadingNode", typeof(RectTransform));
        // The game's Lua starts with the first scene: the login scene already calls it.
        Child(ui, "LuaMain", typeof(luaMain));
        Child(ui, "MaskLayer");
        // The UI camera looks straight at the UI canvas: orthographic, a unit a pixel, centred on the screen.
        Camera uiCamera = Child(ui, "UICamera", typeof(Camera)).GetComponent<Camera>();
        uiCamera.orthographic = true;
        uiCamera.orthographicSize = Screen.height / 2f;
        uiCamera.transform.localPosition = new Vector3(Screen.width / 2f, -Screen.height / 2f, -1000);
        Child(ui, "UIRootCamera", typeof(Camera), typeof(MaskLayer));
        GameObject updateScreen = Child(ui, "UpdateUI", typeof(RectTransform), typeof(Canvas));
        UpdateUI update = updateScreen.AddComponent<UpdateUI>();
        update.bg = Child(updateScreen, "bg", typeof(Image)).GetComponent<Image>();
        update.bg2 = Child(updateScreen, "bg2", typeof(Image)).GetComponent<Image>();
        update.ProgressObject = Child(updateScreen, "Progress", typeof(Slider)).GetComponent<Slider>();
        update.CurVersion = Text(updateScreen, "CurVersion");
        update.NextVersion = Text(updateScreen, "NextVersion");
        update.DownloadPercent = Text(updateScreen, "DownloadPercent");
        update.DownloadBytes = Text(updateScreen, "DownloadBytes");
        update.ShowText = Text(updateScreen, "ShowText");
        ui.AddComponent<UGUIMgr>();
        UnityScreens.Clear();
        UnityScreens.Add(updateScreen);
        UnityScreens.Add(loading);

        GameObject camera = Root("Main Camera", typeof(Camera));
        camera.tag = "MainCamera";
        GameObject uiRoot = Root("__UIROOT", typeof(RectTransform), typeof(Canvas), typeof(UIRoot));
        GameObject global = Root("GameGlobal");
        GameGlobal game = global.AddComponent<GameGlobal>();
        game.Lng.Add(Resources.Load<TextAsset>("Lng/LocalText"));
        game.Lng.Add(Resources.Load<TextAsset>("Lng/ShitNotice"));
        GameObject updater = Root("GameUpdater", typeof(GameUpdater));

        camera.SetActive(true);
        ui.SetActive(true);
        uiRoot.SetActive(true);
        global.SetActive(true);
        updater.SetActive(true);
    }

    /// <summary>The login scene: the login controller (the role screens make their own "MapNode").</summary>
    static void BuildLogin()
    {
        GameObject login = Root("LoginNode");
        LoginController controller = login.AddComponent<LoginController>();
        controller.mplayMovi = Child(login, "playMovi", typeof(playMovi));
        login.SetActive(true);
    }

    /// <summary>The battle scene: the battle controller, its camera and the scene parts of the HUD
    /// (the battle loader makes "MapNode"; the loading screen is the first scene's).</summary>
    static void BuildBattleRun()
    {
        GameObject camera = Root("MainCamera", typeof(Camera), typeof(BattleCamera));
        camera.tag = "MainCamera";
        GameObject hongPing = Root("HongPing", typeof(BattleHongPing));

        GameObject ui = Root("UGUI_ROOT", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(CanvasGroup), typeof(UGUI_ROOT), typeof(GameScale));
        Child(ui, "RockerFrame", typeof(RectTransform), typeof(RockerHud));
        Child(ui, "Panel", typeof(RectTransform));
        GameObject exp = Child(ui, "ExpManager", typeof(RectTransform));
        ExpManager expManager = exp.AddComponent<ExpManager>();
        expManager.ExpKuang = Image(exp, "ExpKuang");
        expManager.Exp = Image(exp, "Exp");
        expManager.mSimulateExp = Image(exp, "SimulateExp");
        GameObject look = Child(ui, "LookTarget", typeof(RectTransform));
        LookAtTarget lookAt = look.AddComponent<LookAtTarget>();
        lookAt.UIRoot = Child(look, "UIRoot", typeof(RectTransform));
        lookAt.UIZhuan = Child(lookAt.UIRoot, "UIZhuan", typeof(RectTransform));
        lookAt.JianTou = new[] { Image(lookAt.UIZhuan, "JianTou1"), Image(lookAt.UIZhuan, "JianTou2"), Image(lookAt.UIZhuan, "JianTou3") };
        GameObject sos = Child(ui, "SOSInteractBar", typeof(RectTransform));
        SOSInteractBarU sosBar = sos.AddComponent<SOSInteractBarU>();
        sosBar.SOSButton1 = Image(sos, "SOSButton1");
        sosBar.SOSButton2 = Image(sos, "SOSButton2");
        GameObject npc = Child(ui, "NpcInteractBar", typeof(RectTransform));
        npc.AddComponent<NpcInteractBarU>().talkButton = Image(npc, "talkButton");
        Child(ui, "TreasureBar", typeof(RectTransform), typeof(TreasureBar));
        GameObject labels = Child(ui, "TextLabel", typeof(RectTransform));
        GameObject label = Child(labels, "Label", typeof(RectTransform), typeof(Text), typeof(Outline), typeof(UIFollowTarget));
        label.SetActive(false);
        labels.AddComponent<TextLabel>().prefabObj = label;

        GameObject skills = Root("SkillManager", typeof(SkillBarHud));
        GameObject changeTarget = Root("ChangeTargetManager", typeof(ChangeTargetHud));
        GameObject rollSkill = Root("RollSkillManager", typeof(RollSkillHud));
        GameObject singTime = Root("SingTime", typeof(SingTimeHud));
        GameObject battleRun = Root("battleRun", typeof(BattleRun));

        foreach (GameObject go in new[] { camera, hongPing, ui, skills, changeTarget, rollSkill, singTime, battleRun })
        {
            go.SetActive(true);
        }
    }

    /// <summary>A root object of the scene, built inactive: its scripts wake when the scene activates it.</summary>
    static GameObject Root(string name, params Type[] components)
    {
        return Add(name, null, components);
    }

    /// <summary>An object under parent; its scripts wake once the parent is active.</summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        return Add(name, parent, components);
    }

    static GameObject Add(string name, GameObject parent, Type[] components)
    {
        GameObject go = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent == null)
        {
            go.SetActive(false);
        }
        else
        {
            go.transform.SetParent(parent.transform, false);
        }
        foreach (Type t in components)
        {
            if (t != typeof(RectTransform))
            {
                go.AddComponent(t);
            }
        }
        return go;
    }

    static Image Image(GameObject parent, string name)
    {
        return Child(parent, name, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    }

    static Text Text(GameObject parent, string name)
    {
        return Child(parent, name, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
    }
}

public static class Program
{
    /// <summary>Frames run after each action (a second of game time).</summary>
    const int FramesPerAction = 30;

    static readonly List<string> logs = new List<string>();
    static string shownScene;

    public static int Main(string[] args)
    {
        UnityHost.PrintLogs = false;
        UnityHost.LogMessage += (type, text) =>
        {
            lock (logs)
            {
                logs.Add(type == LogType.Log ? text : type + ": " + text);
            }
        };
        StandIns.AccountService.Start();
        StandIns.GameServer.Start();
        Scenes.Register();
        UnityHost.LoadScene(Scenes.First);
        Run(FramesPerAction);
        Show("start");
        string line;
        while (!UnityHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0];
            string arg = words.Length > 1 ? words[1] : string.Empty;
            string note = string.Empty;
            KeyCode key;
            int frames;
            if (verb == "quit")
            {
                break;
            }
            else if (verb == "click")
            {
                note = UIHost.Click(arg) ? string.Empty : " (nothing took the click)";
            }
            else if (verb == "type")
            {
                note = UIHost.Type(arg, words.Length > 2 ? words[2] : string.Empty) ? string.Empty : " (no such input)";
            }
            else if (verb == "key" && Enum.TryParse(arg, out key))
            {
                UnityHost.PressKey(key);
                Run(1);
                UnityHost.ReleaseKey(key);
            }
            else if (verb == "wait" && int.TryParse(arg, out frames))
            {
                Run(frames);
            }
            else
            {
                note = " (not an action: click NODE, type NODE TEXT, key KEY, wait N, quit)";
            }
            if (verb != "wait")
            {
                Run(FramesPerAction);
            }
            Show(line + note);
        }
        StandIns.GameServer.Stop();
        StandIns.AccountService.Stop();
        return 0;
    }

    /// <summary>Runs frames at the pace of real time (UnityHost.DeltaTime each), as a player would see
    /// them: the server stand-ins answer in real time.</summary>
    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            DateTime due = DateTime.UtcNow.AddSeconds(UnityHost.DeltaTime);
            UnityHost.Frame();
            TimeSpan rest = due - DateTime.UtcNow;
            if (rest > TimeSpan.Zero)
            {
                Thread.Sleep(rest);
            }
        }
    }

    /// <summary>Prints the action, what the game logged since the last one and what the screen shows.</summary>
    static void Show(string action)
    {
        Console.WriteLine("> " + action);
        string scene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (scene != shownScene)
        {
            shownScene = scene;
            Console.WriteLine("  scene: " + scene);
        }
        lock (logs)
        {
            foreach (string log in logs)
            {
                Console.WriteLine("  log: " + log.Replace("\n", "\n       "));
            }
            logs.Clear();
        }
        Console.WriteLine("  screen:");
        foreach (GameObject screen in Scenes.UnityScreens)
        {
            foreach (Text text in screen.GetComponentsInChildren<Text>())
            {
                Console.WriteLine("    " + screen.name + "/" + text.name + " \"" + text.text + "\"");
            }
            foreach (Slider bar in screen.GetComponentsInChildren<Slider>())
            {
                Console.WriteLine("    " + screen.name + "/" + bar.name + " " + (int)(bar.value * 100) + "%");
            }
        }
        foreach (string node in UIHost.ListScreen().Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            Console.WriteLine("    " + node);
        }
    }
}
