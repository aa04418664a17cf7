using System;
using System.Collections.Generic;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using pomelo.connector;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>Role select and creation in the login scene, and entering the game with a role.</summary>
public class RoleTests : IDisposable
{
    readonly List<string> mLogs = new List<string>();
    readonly List<string> mRoutes = new List<string>();

    public RoleTests()
    {
        TestWorld.Fresh();
        UnityHost.LogMessage += OnLog;
    }

    public void Dispose()
    {
        UnityHost.LogMessage -= OnLog;
        if (TianyuNetManage.Instance.NetClient != null)
        {
            TianyuNetManage.Instance.NetClient.GameSocket.RequestStartEvent -= OnRequest;
        }
        TestWorld.Fresh();
        GameServer.Stop();
        AccountService.Stop();
    }

    void OnLog(LogType type, string text)
    {
        mLogs.Add(text);
    }

    void OnRequest(string route, object msg)
    {
        mRoutes.Add(route);
    }

    static string Text(string node)
    {
        return ((UELabel)UIHost.Find(node)).Text;
    }

    static string LoginText(string key)
    {
        return ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, key);
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            UnityHost.Frame();
        }
    }

    /// <summary>The preview of a key as the avatar manager holds it (a load of no parts keeps it).</summary>
    static CommonAIClient.Unity.Battle.RenderUnit Preview(string key, int depth)
    {
        UIUnit unit = null;
        UIUnitMgr.Instance.LoadAvatar(key, depth, null, (go, data) => unit = (UIUnit)data);
        return unit.RUnit;
    }

    static string Model(CommonAIClient.Unity.Battle.RenderUnit unit)
    {
        return unit.Model.name;
    }

    /// <summary>Signed in as player1 and the first server entered: role creation, with no role yet.</summary>
    void CreateMenu()
    {
        TestWorld.LoginScene();
        TestWorld.SignIn("player1");
        TianyuNetManage.Instance.NetClient.GameSocket.RequestStartEvent += OnRequest;
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("zhy") != null);
        Frames(2);
    }

    /// <summary>The account given roles (sex, class, name), then signed in again and the server
    /// entered: role select.</summary>
    void SelectMenu(params (int sex, int pro, string name)[] roles)
    {
        CreateMenu();
        int made = 0;
        foreach ((int sex, int pro, string name) in roles)
        {
            int looks = (sex * 10 + pro) * 10;
            List<CreatePlayerAvatarInfoNew> parts = new List<CreatePlayerAvatarInfoNew>
            {
                new CreatePlayerAvatarInfoNew { pos = 1, id = (looks + 1) * 100 + 1 },
                new CreatePlayerAvatarInfoNew { pos = 3, id = (looks + 3) * 100 + 1 },
            };
            DataMgr.Instance.LoginData.GetCreateRoleData(pro, sex, name, 1, parts, 1, r => made++, null);
        }
        TestWorld.Until(() => made == roles.Length);
        UIHost.Click("bt_return");
        TestWorld.Until(() => UIHost.Find("zhuce") != null);
        TestWorld.SignIn("player1", false);
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("a1/ming") != null);
        Frames(2);
        mRoutes.Clear();
    }

    // C1: the select screen shows the roles (name, level and class) and previews the first; its
    // button enters the game with it.
    [Fact]
    public void SelectShowsTheRolesAndEnters()
    {
        SelectMenu((0, 1, "Hero"), (1, 3, "Mira"));

        Assert.Equal("Hero", Text("a1/ming"));
        Assert.Equal("Lv1Warrior", Text("a1/zhi"));
        Assert.Equal("Mira", Text("a2/mingx"));
        Assert.Equal("Lv1Archer", Text("a2/zhix"));
        Assert.Null(UIHost.Find("a1/jss"));
        Assert.NotNull(UIHost.Find("a3/jss"));
        Assert.Equal("role_0_1_3_1(Clone)", Model(Preview("99", 99)));

        UIHost.Click("denglu");
        TestWorld.InCity();

        Assert.Equal("Hero", DataMgr.Instance.UserData.Name);
    }

    // C1: a slot tapped selects its role and previews it; tapped again it enters the game, once.
    [Fact]
    public void SlotSelectsThenEntersOnce()
    {
        SelectMenu((0, 1, "Hero"), (1, 3, "Mira"));

        UIHost.Click("a2/an1");
        Frames(2);
        Assert.Equal("Mira", Text("a2/ming"));
        Assert.Equal("Hero", Text("a1/mingx"));
        Assert.Equal("role_1_3_3_1(Clone)", Model(Preview("99", 99)));
        UIHost.Click("a2/an1");
        UIHost.Click("a2/an1");
        TestWorld.InCity();

        Assert.Equal("Mira", DataMgr.Instance.UserData.Name);
        Assert.Single(mRoutes.FindAll(r => r == "connector.roleHandler.bindPlayer"));
    }

    // C1, C2: an empty slot opens role creation; its back button returns to the select screen.
    [Fact]
    public void EmptySlotCreatesAndBackReturns()
    {
        SelectMenu((0, 1, "Hero"));

        UIHost.Click("a2/jss");
        Assert.NotNull(UIHost.Find("zhy"));
        Assert.Null(UIHost.Find("a1/ming"));
        UIHost.Click("bt_return");

        Assert.Equal("Hero", Text("a1/ming"));
        Assert.Null(UIHost.Find("zhy"));
    }

    // C1: going back from the select screen closes the game connection and signs in again.
    [Fact]
    public void BackFromSelectSignsInAgain()
    {
        SelectMenu((0, 1, "Hero"));

        UIHost.Click("bt_return");

        Assert.False(TianyuNetManage.Instance.NetClient.GameSocket.IsConnected);
        Assert.NotNull(UIHost.Find("zhuce"));
        Assert.Null(UIHost.Find("a1/ming"));
    }

    // C2: role creation shows the login scene and, the server naming no class (99), one picked at
    // random with its title, description and preview.
    [Fact]
    public void CreateMenuShowsAClass()
    {
        CreateMenu();

        int picked = -1;
        for (int i = 0; i < 4; i++)
        {
            if (((UEToggleButton)UIHost.Find("a" + (i + 1) + "/bt_warrior1")).IsChecked)
            {
                picked = i;
            }
        }
        Assert.InRange(picked, 0, 3);
        Assert.Equal(LoginText("destop" + picked), Text("zhy"));
        Assert.True(GameObject.Find("MapNode").transform.GetChild(0).gameObject.activeInHierarchy);
        Assert.Equal("role_0_" + (picked + 1) + "_3_1(Clone)", Model(Preview("1", 1)));
    }

    // C2: going back from role creation with no role signs in again, the connection closed.
    [Fact]
    public void BackFromCreationWithNoRoleSignsInAgain()
    {
        CreateMenu();

        UIHost.Click("bt_return");

        Assert.NotNull(UIHost.Find("zhuce"));
        Assert.False(TianyuNetManage.Instance.NetClient.GameSocket.IsConnected);
        Assert.False(GameObject.Find("MapNode").transform.GetChild(0).gameObject.activeInHierarchy);
    }

    // C3: a class and a sex tapped show the class's title and description and preview its model
    // for that sex.
    [Fact]
    public void ClassAndSexChooseThePreview()
    {
        CreateMenu();

        UIHost.Click("a3/bt_warrior1");
        Frames(2);
        Assert.Equal(LoginText("destop2"), Text("zhy"));
        Assert.Contains(LoginText("des2"), ((UETextBoxHtml)UIHost.Find("des")).XmlText);
        Assert.Equal("role_0_3_3_1(Clone)", Model(Preview("1", 1)));
        UIHost.Click("aa2/zyd");
        Frames(2);

        Assert.Equal("role_1_3_3_1(Clone)", Model(Preview("1", 1)));
        Assert.True(((UEToggleButton)UIHost.Find("aa2/zyd")).IsChecked);
        Assert.False(((UEToggleButton)UIHost.Find("aa1/zyd")).IsChecked);
    }

    // C3: the preview plays its show, then five idles, then the show again.
    [Fact]
    public void PreviewShowsThenIdlesFiveTimes()
    {
        CreateMenu();
        UIHost.Click("a3/bt_warrior1");
        Frames(2);
        CommonAIClient.Unity.Battle.RenderUnit preview = Preview("1", 1);
        List<string> played = new List<string>();

        for (int i = 0; i < 240; i++)
        {
            UnityHost.Frame();
            if (played.Count == 0 || played[played.Count - 1] != preview.CurrentAnim)
            {
                played.Add(preview.CurrentAnim);
            }
        }

        Assert.Equal(new[] { "n_show1", "n_idle1", "n_show1", "n_idle1" }, played);
    }
}
