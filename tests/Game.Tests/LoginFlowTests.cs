using Assets.Scripts.Setting;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The login scene as the example's start reaches it: sign-in, start panel, server
/// picker, entering a server, the queue, the notice and the activation code.</summary>
public class LoginFlowTests : WorldTest
{
    /// <summary>Signed in as player1: the start panel, the game socket's requests recorded.</summary>
    LoginController StartPanel()
    {
        LoginController login = TestWorld.LoginScene();
        TestWorld.SignIn("player1");
        RecordRequests();
        return login;
    }

    // The login scene applies the sound switches, plays the login music, makes its menus (the
    // start panel and the role screens hidden) and starts the sign-in.
    [Fact]
    public void LoginSceneStartsTheSignIn()
    {
        ProjectSetting.Init();
        ProjectSetting.SetGameSetting(12, 0);
        TianyuSoundManager.GetTianyuInstance().PlayBGM(TianyuSoundManager.DEFAULT_BGM);

        TestWorld.LoginScene();

        Assert.Equal(1, ProjectSetting.GetGameSetting(12));
        TestWorld.Until(() => GameObject.Find("BGM_Source").GetComponent<AudioSource>().clip.name == "login");
        Assert.NotNull(TianyuNetManage.Instance.NetClient);
        Assert.NotNull(UIHost.Find("zhuce"));
        Assert.Null(UIHost.Find("bt_login"));
        Assert.Null(UIHost.Find("ccj"));
        Assert.Null(UIHost.Find("gb"));
    }

    // A ping goes out when the count of calls reaches 1000, while the game server is connected.
    [Fact]
    public void PingGoesOutAtTheThousandthCall()
    {
        LoginController login = StartPanel();
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("ccj") != null);
        login.mTimeNum = 990;
        UnityHost.Frame();
        Assert.DoesNotContain("connector.entryHandler.ping", mRoutes);

        TestWorld.Until(() => mRoutes.Contains("connector.entryHandler.ping"));

        Assert.True(login.mTimeNum < 10);
    }

    // A lost game connection brings the "server break" alert; its OK starts the sign-in again.
    [Fact]
    public void LostConnectionRestartsTheSignIn()
    {
        StartPanel();
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("ccj") != null);

        GameServer.Stop();
        TestWorld.Until(() => UIHost.Find("lb_text") != null);
        Assert.Equal(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERBREAK"), Text("lb_text"));
        UIHost.Click("bt_ok");
        Frames(2);

        Assert.Null(UIHost.Find("ccj"));
        Assert.NotNull(UIHost.Find("zhuce"));
    }

    // Going back from the start panel starts the sign-in again, the account kept.
    [Fact]
    public void BackFromTheStartPanelSignsInAgain()
    {
        StartPanel();

        Assert.True(UIHost.Click("bt_changesever"));
        Frames(2);

        Assert.Equal("player1", ((UETextInput)UIHost.Find("yonghumingshurukuang")).Input.Text);
        Assert.NotNull(UIHost.Find("denglu"));
    }

    // The agreement's confirm works once both boxes are ticked; it saves the agreement, closes
    // and signs in through the platform kit.
    [Fact]
    public void AgreementNeedsBothBoxes()
    {
        LoginController login = TestWorld.LoginScene();
        login.ChangeState(LoginController.State.Login);
        login.DoAction();

        UIHost.Click("fh1");
        Assert.False(UIHost.Click("gb"));
        UIHost.Click("fh2");
        Assert.True(UIHost.Click("gb"));

        Assert.Null(NewUGuiManger.Instance.GetUIByName("denglu_fox/ui_yonghuxieyi.gui.xml"));
        Assert.Equal(1, PlayerPrefs.GetInt("agreement_already"));
        Assert.Contains(mLogs, l => l.EndsWith(".login (no Android platform)"));
    }

    // Registering a test account signs it in: the start panel offers the recommended server.
    [Fact]
    public void RegisteringSignsIn()
    {
        TestWorld.LoginScene();

        TestWorld.SignIn("player1");

        Assert.Equal("青云", Text("lb_severname"));
        Assert.Null(UIHost.Find("zhuce"));
    }

    // The service's refusals show as a notice and the sign-in panel stays.
    [Theory]
    [InlineData("denglu", "secret1", "wrong account or password")]
    [InlineData("zhuce", "", "password required")]
    public void RefusedSignInShowsTheNotice(string button, string password, string notice)
    {
        TestWorld.LoginScene();
        UIHost.Type("yonghumingshurukuang", "player1");
        UIHost.Type("mimashurukuang", password);

        UIHost.Click(button);
        TestWorld.Until(() => UIHost.Find("lb_notify") != null);

        Assert.Equal(notice, Text("lb_notify"));
        Assert.NotNull(UIHost.Find("zhuce"));
    }

    // The sign-in result keeps the account (not its password), its token and the device info,
    // and the server list counts the roles the account has.
    [Fact]
    public void SignInResultKeepsTheAccount()
    {
        StartPanel();
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("ccj") != null);
        DataMgr.Instance.LoginData.GetCreateRoleData(1, 0, "Hero", 1, null, 0, null, null);
        Frames(5);
        UIHost.Click("bt_return");
        TestWorld.Until(() => UIHost.Find("zhuce") != null);

        TestWorld.SignIn("player1", false);

        Assert.Equal("player1", AccountData.Instance.Account);
        Assert.Equal(100001, AccountData.Instance.Uid);
        Assert.Equal(32, AccountData.Instance.Sign.Length);
        Assert.Equal("player1", PlayerPrefs.GetString("QZLRaccount"));
        Assert.False(PlayerPrefs.HasKey("QZLRpassword"));
        Assert.Equal("1", TianyuNetManage.Instance.NetClient.LoginHandler.device["appid"]);
        UIHost.Click("fwk");
        Frames(2);
        Assert.Equal("1", Text("ds2"));
    }

    // The start panel's button enters the default server once, however often it is tapped.
    [Fact]
    public void StartEntersTheDefaultServerOnce()
    {
        StartPanel();

        UIHost.Click("bt_login");
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("ccj") != null);

        Assert.Single(mLogs.FindAll(l => l == "OnEnterServer:100001"));
        Assert.Equal(1, PlayerPrefs.GetInt("lastLoginServerId"));
        Assert.Equal(1, PlayerPrefs.GetInt("lastLoginZoneId"));
    }

    // Switching account hands over to the platform kit and hides the server choice.
    [Fact]
    public void ChangeAccountHandsOverToTheKit()
    {
        StartPanel();

        UIHost.Click("changeAccount");

        Assert.Contains(mLogs, l => l.EndsWith(".switchAccount (no Android platform)"));
        Assert.Null(UIHost.Find("fwk"));
        Assert.Null(UIHost.Find("changeAccount"));
    }

    // The picker lists the zones and the first zone's servers with their marks and lights;
    // a zone button lists its own servers.
    [Fact]
    public void PickerListsZonesAndServers()
    {
        StartPanel();

        UIHost.Click("fwk");
        Frames(2);

        Assert.Equal("一区", ((UETextButton)UIHost.Find("bt_qu#1")).Text);
        Assert.Equal("二区", ((UETextButton)UIHost.Find("bt_qu#2")).Text);
        Assert.Equal("青云", Text("cvs_frame#1/lb_severID"));
        Assert.NotNull(UIHost.Find("cvs_frame#1/ib_recommend"));
        Assert.NotNull(UIHost.Find("cvs_frame#1/ib_greenlight"));
        Assert.Equal("紫霄", Text("cvs_frame#2/lb_severID"));
        Assert.NotNull(UIHost.Find("cvs_frame#2/ib_recommend1"));
        Assert.NotNull(UIHost.Find("cvs_frame#2/ib_yellowlight"));

        UIHost.Click("bt_qu#2");

        Assert.Equal("太虚", Text("lb_severID"));
        Assert.Null(UIHost.Find("cvs_frame#2"));
        Assert.NotNull(UIHost.Find("cvs_frame/ib_graylight"));
    }

    // "my servers" lists only the servers where the account has roles.
    [Fact]
    public void MyServersListsOwnServers()
    {
        StartPanel();
        UIHost.Click("fwk");
        Frames(2);

        UIHost.Click("bt_severname");

        Assert.Null(UIHost.Find("cvs_frame"));
    }

    // The list is fetched again after 200 updates of the picker, and its rows rebuilt.
    [Fact]
    public void PickerRefetchesTheList()
    {
        StartPanel();
        UIHost.Click("fwk");
        Frames(2);
        DisplayNode row = UIHost.Find("cvs_frame");

        Frames(190);
        Assert.Same(row, UIHost.Find("cvs_frame"));

        TestWorld.Until(() => UIHost.Find("cvs_frame") != row);
        Assert.Equal("青云", Text("cvs_frame#1/lb_severID"));
    }

    // A server under maintenance is refused with an alert and no connection.
    [Fact]
    public void ServerUnderMaintenanceIsRefused()
    {
        StartPanel();
        UIHost.Click("fwk");
        Frames(2);
        UIHost.Click("bt_qu#2");

        UIHost.Click("bt_choosesever");
        Frames(5);

        Assert.Equal(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERCLOSE"), Text("lb_text"));
        Assert.Empty(mRoutes);
        Assert.NotNull(UIHost.Find("bt_choosesever"));
    }

    // A server picked in the list is entered: it becomes the last login and, with no role
    // there, role creation shows.
    [Fact]
    public void PickedServerIsEntered()
    {
        StartPanel();
        UIHost.Click("fwk");
        Frames(2);

        UIHost.Click("cvs_frame#2/bt_choosesever");
        TestWorld.Until(() => UIHost.Find("ccj") != null);

        Assert.Equal(2, PlayerPrefs.GetInt("lastLoginServerId"));
        Assert.Equal("紫霄", DataMgr.Instance.UserData.ServerName);
        Assert.Null(UIHost.Find("sp_severs"));
    }

    // With the server gone the entry fails: the connection-lost alert, and the start button
    // works again.
    [Fact]
    public void FailedEntryAlertsAndAllowsAnotherTry()
    {
        StartPanel();
        GameServer.Stop();

        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("lb_text") != null);

        Assert.Equal(ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERCONNECTLOST"), Text("lb_text"));
        UIHost.Click("bt_ok");
        GameServer.Start();
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("ccj") != null);
    }

    // The server's wait pushes show the queue; at count 0 the entry is asked again and the
    // queue closes.
    [Fact]
    public void QueueShowsUntilTheTurnComes()
    {
        StartPanel();
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("ccj") != null);
        mRoutes.Clear();

        GameServer.Push("onEnterWaitPush", new pomelo.connector.EnterWaitPush { wait_count = 3, wait_time = 45 });
        Frames(2);
        Assert.Equal("3", Text("rs"));
        Assert.Equal("45", Text("sj"));

        GameServer.Push("onEnterWaitPush", new pomelo.connector.EnterWaitPush { wait_count = 0, wait_time = 0 });
        Frames(5);

        Assert.Equal("connector.entryHandler.entry", mRoutes[0]);
        Assert.Null(UIHost.Find("rs"));
        Assert.NotNull(UIHost.Find("ccj"));
    }

    // Leaving the queue closes the game connection.
    [Fact]
    public void LeavingTheQueueClosesTheConnection()
    {
        StartPanel();
        UIHost.Click("bt_login");
        TestWorld.Until(() => UIHost.Find("ccj") != null);
        GameServer.Push("onEnterWaitPush", new pomelo.connector.EnterWaitPush { wait_count = 3, wait_time = 45 });
        Frames(2);

        UIHost.Click(UIHost.Find("rs").Parent.AllChildren.Find(n => n.Name == "gb"), Vector2.zero);

        Assert.False(TianyuNetManage.Instance.NetClient.GameSocket.IsConnected);
        Assert.Null(UIHost.Find("rs"));
    }

    // A system notice of the version check shows the text of its last CDATA; OK closes it
    // and leaves the login to the platform kit (no agreement is asked for after).
    [Theory]
    [InlineData("<![CDATA[Servers open at noon]]>")]
    [InlineData("<![CDATA[Old news]]><![CDATA[Servers open at noon]]>")]
    public void SystemNoticeShowsItsText(string content)
    {
        TestWorld.StartAccountService(s =>
        {
            s.version.sys_notice_state = 1;
            s.version.sys_content = content;
        });
        UpdateNotice.Instance.is_show_Notice = false;
        LoginController login = TestWorld.LoginScene();

        Assert.Contains("(RichTextPan) \"Servers open at noon\"", UIHost.ListScreen());
        UIHost.Click("qd");
        UpdateNotice.Instance.YHTContent = "{\"status\":1}";
        login.DoAction();

        Assert.Null(NewUGuiManger.Instance.GetUIByName("denglu_fox/ui_.gonggao.gui.xml"));
        Assert.Null(NewUGuiManger.Instance.GetUIByName("denglu_fox/ui_yonghuxieyi.gui.xml"));
        Assert.False(UnityHost.QuitRequested);
    }

    // A maintenance notice quits the game: its OK after a confirm, its close at once.
    [Theory]
    [InlineData("qd", true)]
    [InlineData("gb", false)]
    public void MaintenanceNoticeQuits(string button, bool confirm)
    {
        TestWorld.StartAccountService(s =>
        {
            s.version.repair_notice_state = 1;
            s.version.repair_content = "<![CDATA[Maintenance until 6]]>";
        });
        UpdateNotice.Instance.is_show_Notice = false;
        TestWorld.LoginScene();

        UIHost.Click(button);
        if (confirm)
        {
            Assert.Equal("The game is under maintenance. Quit now?", Text("lb_text"));
            Assert.False(UnityHost.QuitRequested);
            UIHost.Click("bt_ok");
        }

        Assert.True(UnityHost.QuitRequested);
        UIHost.Click("gb");
    }

    // An account that must be activated gets the code panel; an empty code is not sent, a
    // typed one is sent for the account and the service's refusal shows: the panel stays for
    // another try and no sign-in follows.
    [Fact]
    public void ActivationCodeIsRefused()
    {
        TestWorld.StartAccountService(s => s.activationRequired = true);
        TestWorld.LoginScene();
        UIHost.Type("yonghumingshurukuang", "player1");
        UIHost.Type("mimashurukuang", "secret1");
        UIHost.Click("zhuce");
        TestWorld.Until(() => UIHost.Find("cxz2") != null);

        Assert.True(UIHost.Click("gb"));
        Assert.DoesNotContain(mLogs, l => l.StartsWith("Requet GetActivationCodeVerify"));
        UIHost.Type("sj", "ABC123");
        UIHost.Click("gb");
        TestWorld.Until(() => UIHost.Find("lb_notify") != null);

        Assert.Contains("Requet GetActivationCodeVerify account=player1 appid=1 channel=" + PublicConst.Channel + " activation=ABC123", mLogs);
        Assert.Equal("activation code refused", Text("lb_notify"));
        Assert.NotNull(UIHost.Find("cxz2"));
        Assert.Null(UIHost.Find("bt_login"));
    }

    // The code panel's address opens as a web page; its close button closes it.
    [Fact]
    public void ActivationPanelOpensTheSiteAndCloses()
    {
        TestWorld.LoginScene();
        LoginController.Instance.openActivationCodeUI(new Pomelo.DotNetClient.LoginMessage());

        UIHost.Click("cxz2");
        UIHost.Click("bt_return");

        Assert.Contains("Application.OpenURL: http://127.0.0.1", mLogs);
        Assert.Null(UIHost.Find("cxz2"));
    }

    // The title screen's prompt fades out and in every 1.5 s; a tap anywhere starts the game
    // and closes the screen.
    [Fact]
    public void TitleTapStartsTheGame()
    {
        TestWorld.UiRoot();
        Titlemenu title = Titlemenu.Create();
        int started = 0;
        title.GameStart = () => started++;
        DisplayNode prompt = UIHost.Find("lb_dianjijinru");

        Frames(45);
        Assert.Equal(0f, prompt.Alpha, 2);
        Frames(46);
        Assert.Equal(1f, prompt.Alpha, 2);
        UIHost.Click(prompt.Parent.AllChildren.Find(n => n.IsInteractive), new Vector2(900, 100));

        Assert.Equal(1, started);
        Assert.Null(UIHost.Find("lb_dianjijinru"));
    }

    // With no one to start the game, a tap leaves the title screen up.
    [Fact]
    public void TitleTapWithoutListenerStays()
    {
        TestWorld.UiRoot();
        Titlemenu.Create();
        DisplayNode prompt = UIHost.Find("lb_dianjijinru");

        Assert.True(UIHost.Click(prompt.Parent.AllChildren.Find(n => n.IsInteractive), new Vector2(900, 100)));

        Assert.NotNull(UIHost.Find("lb_dianjijinru"));
    }
}
