using System.Collections.Generic;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using pomelo.connector;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>Role select and creation in the login scene, and entering the game with a role.</summary>
public class RoleTests : WorldTest
{
    static string LoginText(string key)
    {
        return ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, key);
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
        RecordRequests();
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

    // The select screen shows the roles (name, level and class) and previews the first; its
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

    // A slot tapped selects its role and previews it; tapped again it enters the game, once.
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

    // An empty slot opens role creation; its back button returns to the select screen.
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

    // Going back from the select screen closes the game connection and signs in again.
    [Fact]
    public void BackFromSelectSignsInAgain()
    {
        SelectMenu((0, 1, "Hero"));

        UIHost.Click("bt_return");

        Assert.False(TianyuNetManage.Instance.NetClient.GameSocket.IsConnected);
        Assert.NotNull(UIHost.Find("zhuce"));
        Assert.Null(UIHost.Find("a1/ming"));
    }

    // Role creation shows the login scene and, the server naming no class (99), one picked at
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

    // Going back from role creation with no role signs in again, the connection closed.
    [Fact]
    public void BackFromCreationWithNoRoleSignsInAgain()
    {
        CreateMenu();

        UIHost.Click("bt_return");

        Assert.NotNull(UIHost.Find("zhuce"));
        Assert.False(TianyuNetManage.Instance.NetClient.GameSocket.IsConnected);
        Assert.False(GameObject.Find("MapNode").transform.GetChild(0).gameObject.activeInHierarchy);
    }

    // A class and a sex tapped show the class's title and description and preview its model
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

    // The preview plays its show, then five idles, then the show again.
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

    /// <summary>Class 3 picked and the next step taken: the appearance and name panel.</summary>
    void DetailsPanel()
    {
        CreateMenu();
        UIHost.Click("a3/bt_warrior1");
        Frames(2);
        UIHost.Click("ccj");
        Frames(5);
    }

    // The face, outfit and hair colour picked change the preview's parts and colour.
    [Fact]
    public void AppearanceChangesThePreview()
    {
        DetailsPanel();
        Assert.Equal("role_0_3_3_1(Clone)", Model(Preview("2", 2)));

        UIHost.Click("txx2");
        UIHost.Click("szs3");
        UIHost.Click("fxs3");
        Frames(3);

        CommonAIClient.Unity.Battle.RenderUnit preview = Preview("2", 2);
        Assert.Equal("role_0_3_3_3(Clone)", Model(preview));
        Assert.Equal("role_0_3_1_2(Clone)", Model((CommonAIClient.Unity.Battle.RenderUnit)preview.GetPart("face_buff")));
        Assert.Equal("#8c5a3c", preview.MatColor);
        Assert.True(((UEToggleButton)UIHost.Find("txx2")).IsChecked);
        Assert.False(((UEToggleButton)UIHost.Find("txx1")).IsChecked);
    }

    // A drag over the model turns it.
    [Fact]
    public void DragTurnsTheModel()
    {
        DetailsPanel();
        Transform model = Preview("2", 2).ObjectRoot.transform;
        Quaternion before = model.localRotation;

        Assert.True(UIHost.Drag("drw", 30, 0));

        Assert.NotEqual(before, model.localRotation);
    }

    // Going back closes the panel, its preview and name, and shows the class choice again.
    [Fact]
    public void BackFromAppearanceShowsTheClasses()
    {
        DetailsPanel();

        UIHost.Click("bt_return");

        Assert.Null(UIHost.Find("man"));
        Assert.Equal(LoginText("destop2"), Text("zhy"));
    }

    // The panel opens with a random name of the server's for the sex; "random" asks again.
    [Fact]
    public void NameStartsRandom()
    {
        DetailsPanel();
        GameServerSettings settings = GameServer.Running.Settings;
        string name = ((UETextInput)UIHost.Find("man")).Input.Text;

        Assert.Contains(name.Substring(0, 1), settings.familyNames);
        Assert.Contains(name.Substring(1), settings.givenNames[0]);
        UIHost.Click("sz");
        Frames(2);
        Assert.Equal(2, mRoutes.FindAll(r => r == "connector.roleHandler.getRandomName").Count);
    }

    // A typed name keeps its first six characters.
    [Fact]
    public void NameKeepsSixCharacters()
    {
        DetailsPanel();

        UIHost.Type("man", "Aldrenwood");

        Assert.Equal("Aldren", ((UETextInput)UIHost.Find("man")).Input.Text);
    }

    // The role is created with the name and looks chosen, and the game entered with it.
    [Fact]
    public void CreatedRoleEntersTheGame()
    {
        DetailsPanel();
        UIHost.Click("szs2");
        UIHost.Type("man", "Aldren");

        UIHost.Click("ccj");
        TestWorld.InCity();

        Assert.Equal("Aldren", DataMgr.Instance.UserData.Name);
        Assert.Contains(mLogs, l => l.StartsWith("SDKExtraGameData... {\"dataType\":2,\"roleID\":\"1001\",\"roleName\":\"Aldren\""));
        pomelo.player.PlayerBasic role = TianyuNetManage.Instance.NetClient.LoginHandler.LastCreateRole.s2c_player;
        Assert.Equal(3, role.weapon_type);
        Assert.Contains(role.s2c_avatar_model_list, m => m.modelId == "/res/unit/role_0_3_3_2.assetbundles");
    }

    // A name the server refuses brings a new random name, and the panel stays.
    [Fact]
    public void RefusedNameGetsANewOne()
    {
        DetailsPanel();
        DataMgr.Instance.LoginData.GetCreateRoleData(1, 0, "Hero", 1, null, 1, null, null);
        UIHost.Type("man", "Hero");

        UIHost.Click("ccj");
        Frames(3);

        Assert.Contains("name taken", mLogs);
        Assert.NotEqual("Hero", ((UETextInput)UIHost.Find("man")).Input.Text);
        Assert.Null(TianyuBattle.Instance);
    }

    // Entering binds the role: its data, the platform kit's reports, the voice, the battle scene.
    [Fact]
    public void EnteringBindsTheRole()
    {
        TestWorld.City();

        Assert.Equal("BattleRun", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("1001", DataMgr.Instance.UserData.RoleID);
        Assert.Equal("Aldren", DataMgr.Instance.UserData.Name);
        int start = mLogs.FindIndex(l => l.StartsWith("SDKExtraGameData... {\"dataType\":8,"));
        int enter = mLogs.FindIndex(l => l.StartsWith("SDKExtraGameData... {\"dataType\":3,"));
        Assert.True(start >= 0 && start < enter);
        Assert.Contains(mLogs, l => l.EndsWith("GCloudVoice init======1001"));
    }

    // A role the server will not bind brings the connection-lost alert and frees the select
    // screen's button.
    [Fact]
    public void RefusedBindAlertsAndFreesTheButton()
    {
        SelectMenu((0, 1, "Hero"));
        UETextButton enter = (UETextButton)UIHost.Find("denglu");
        enter.IsInteractive = false;

        LoginController.Instance.OnEnterScene("4242", "0");
        TestWorld.Until(() => UIHost.Find("lb_text") != null);

        Assert.Equal(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERCONNECTLOST"), Text("lb_text"));
        Assert.True(enter.IsInteractive);
        Assert.Equal("Login", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
