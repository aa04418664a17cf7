using System.Net;
using System.Net.Sockets;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using StandIns;
using UnityEngine;
using Xunit;

public class LoginDataTests : WorldTest
{
    /// <summary>The login scene started as after the update screen: the notice text is in.</summary>
    static LoginController StartLogin(string notice)
    {
        new GameObject("GameGlobal").AddComponent<GameGlobal>();
        TestWorld.UiRoot();
        SdkController.Instance.Init();
        UpdateNotice.Instance.YHTContent = notice;
        LoginController login = new GameObject("LoginNode").AddComponent<LoginController>();
        login.mplayMovi = new GameObject("playMovi");
        UnityHost.Frame();
        return LoginController.Instance;
    }

    static void Click(DisplayNode button)
    {
        Assert.True(UIHost.Click(button, Vector2.zero));
    }

    // Fields: zone, icon, server, logic, state, type, name, public, host, port, sort, 4 unused,
    // recommend, unused, zone name, zone index.
    const string List = "7,1,1,101,1,0,North,1,127.0.0.1,13014,2,0,0,0,0,0,0,Z7,5|"
        + "7,1,2,102,2,1,South,1,127.0.0.1,13014,1,0,0,0,0,1,0,Z7,5|"
        + "3,1,3,201,3,0,East,1,127.0.0.1,13014,1,0,0,0,0,1,0,Z3,2|";

    // Session data is made on demand; Clear forgets the role and red points, not the login.
    [Fact]
    public void ClearKeepsTheLoginOnly()
    {
        DataMgr data = DataMgr.Instance;
        LoginData login = data.LoginData;
        login.LoginUrl = "http://127.0.0.1:1/gamecenter/client/api";
        data.UserData.Name = "Hero";
        data.RedPointManager.UpdateUITag(4, 1, 2);

        data.Clear();

        Assert.Same(login, data.LoginData);
        Assert.Equal("http://127.0.0.1:1/gamecenter/client/api", data.LoginData.LoginUrl);
        Assert.Equal(string.Empty, data.UserData.Name);
        Assert.Equal(0, data.RedPointManager.GetRedPoint(4, 1));
    }

    // A blank account or sign is stored, and who set it is logged.
    [Theory]
    [InlineData(" ")]
    [InlineData(null)]
    public void BlankAccountOrSignLogsTheCaller(string blank)
    {
        AccountData.Instance.Account = "tester";
        AccountData.Instance.Sign = "abc";
        Assert.DoesNotContain(mLogs, l => l.EndsWith("---BlankAccountOrSignLogsTheCaller"));

        AccountData.Instance.Account = blank;
        AccountData.Instance.Sign = blank;

        Assert.Equal(2, mLogs.FindAll(l => l.EndsWith("---BlankAccountOrSignLogsTheCaller")).Count);
        Assert.Equal(blank, AccountData.Instance.Account);
        Assert.Equal(blank, AccountData.Instance.Sign);
    }

    // The login state waits for a notice, else asks a new player to agree; other states do not.
    [Theory]
    [InlineData(LoginController.State.Login, "{\"status\":1}", 0, true)]
    [InlineData(LoginController.State.Login, "{\"status\":1,\"sys_notice_state\":1}", 0, false)]
    [InlineData(LoginController.State.Login, "{\"status\":1,\"repair_notice_state\":1}", 0, false)]
    [InlineData(LoginController.State.SwitchAccount, "{\"status\":1}", 0, false)]
    [InlineData(LoginController.State.AutoSwitchAccount, "{\"status\":1}", 0, false)]
    public void LoginStateAsksForTheAgreement(LoginController.State state, string notice, int agreed, bool asked)
    {
        LoginController login = StartLogin("{\"status\":1}");
        UpdateNotice.Instance.YHTContent = notice;
        PlayerPrefs.SetInt("agreement_already", agreed);

        login.ChangeState(state);
        login.DoAction();
        login.DoAction();

        Assert.Equal(asked, NewUGuiManger.Instance.GetUIByName("denglu_fox/ui_yonghuxieyi.gui.xml") != null);
    }

    // A player who agreed before signs in at once, with no agreement panel.
    [Fact]
    public void AgreedPlayerSignsInAtOnce()
    {
        LoginController login = StartLogin("{\"status\":1}");
        PlayerPrefs.SetInt("agreement_already", 1);
        LoginController.isSwitchOut = false;

        login.ChangeState(LoginController.State.Login);
        login.DoAction();

        Assert.Null(NewUGuiManger.Instance.GetUIByName("denglu_fox/ui_yonghuxieyi.gui.xml"));
        Assert.Contains("now to login..............", mLogs);
    }

    // Servers parse from "f0,…,f18|…"; zones are keyed 0..n-1 by zone index, servers by sort.
    [Fact]
    public void ServerListGroupsZonesByIndex()
    {
        ServerList list = new ServerList(List);

        Assert.Equal(3, list.mServerCount);
        Assert.Equal(new[] { "East" }, list.GetServerListByZoneIndex(0).ConvertAll(s => s.ServerName));
        Assert.Equal(new[] { "South", "North" }, list.GetServerListByZoneIndex(1).ConvertAll(s => s.ServerName));
        Assert.Null(list.GetServerListByZoneIndex(2));
        ServerInfo south = list.GetServerById(7, 2);
        Assert.Equal(102, south.LogicId);
        Assert.Equal(2, south.ServerState);
        Assert.Equal("Z7", south.ZoneName);
        Assert.Equal("South", list.GetRecomServerOne().ServerName);
    }

    // A short entry falls in zone "no" of index 0, a bad state reads 0, blank entries are skipped;
    // an entry with a zone name but no index keeps the name.
    [Fact]
    public void ServerListToleratesShortEntries()
    {
        ServerList list = new ServerList("|1,1,4,104,x,0,West,1,127.0.0.1,13014,1,0,0,0,0,0||");

        ServerInfo west = list.GetServerById(1, 4);
        Assert.Equal(1, list.mServerCount);
        Assert.Equal("no", west.ZoneName);
        Assert.Equal(0, west.ZoneIndex);
        Assert.Equal(0, west.ServerState);
        Assert.Null(list.GetRecomServerOne());
        Assert.Equal("Z9", new ServerInfo("1,1,5,105,1,0,Far,1,127.0.0.1,13015,1,0,0,0,0,0,0,Z9").ZoneName);
    }

    // The start panel offers the server last entered, else the first recommended, with the
    // light of its state.
    [Theory]
    [InlineData(0, 0, "South", "ib_yellowlight")]
    [InlineData(3, 3, "East", "ib_redlight")]
    [InlineData(7, 1, "North", "ib_greenlight")]
    public void StartPanelOffersTheDefaultServer(int lastZone, int lastServer, string offered, string light)
    {
        EnterGameMenu menu = StartLogin("{\"status\":1}").enterGame;
        PlayerPrefs.SetInt("lastLoginZoneId", lastZone);
        PlayerPrefs.SetInt("lastLoginServerId", lastServer);

        menu.setServerList(new ServerList(List));

        Assert.Equal(offered, ((UELabel)menu.mRoot.GetUI("lb_severname")).Text);
        foreach (string lamp in new[] { "ib_graylight", "ib_greenlight", "ib_yellowlight", "ib_redlight" })
        {
            Assert.Equal(lamp == light, menu.mRoot.GetUI(lamp).Visible);
        }
    }

    // The server list reply's role counts become rows (zone, server, roles).
    [Fact]
    public void SignInCountsOwnRoles()
    {
        LoginController controller = StartLogin("{\"status\":1}");
        AccountServiceSettings settings = StandInSettings.Load<AccountServiceSettings>("accountservice.json");
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        settings.port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        string address = AccountService.Start(settings).Address;
        DataMgr.Instance.LoginData.LoginUrl = address + "gamecenter/client/api";
        DataMgr.Instance.LoginData.UserCenterUrl = address + "usercenter/user";
        GameServer.Start();
        ServerList signedIn = null;
        LoginOfficial.OnLoginSuccess shown = controller.login.LoginSuccess;
        controller.login.LoginSuccess = list => { signedIn = list; shown(list); };
        ((UETextInput)controller.login.mRoot.GetUI("yonghumingshurukuang")).Input.Text = "tester";
        ((UETextInput)controller.login.mRoot.GetUI("mimashurukuang")).Input.Text = "secret1";

        Click(controller.login.mRoot.GetUI("zhuce"));
        TestWorld.Until(() => signedIn != null);
        Assert.Empty(signedIn.malreadyServerList);

        int created = 0;
        DataMgr.Instance.LoginData.GetEntryServerData(AccountData.Instance.Uid.ToString(), AccountData.Instance.Sign, AccountData.Instance.TimeStamp,
            101, "127.0.0.1", 13014, "00000011", string.Empty, 0, entry =>
            {
                for (int i = 0; i < 2; i++)
                {
                    DataMgr.Instance.LoginData.GetCreateRoleData(1, 0, "Hero" + i, 1, null, 0, role => created++, null);
                }
            }, gate => { }, null);
        TestWorld.Until(() => created == 2);

        signedIn = null;
        controller.OnGameStart();
        controller.login.LoginSuccess = list => signedIn = list;
        ((UETextInput)controller.login.mRoot.GetUI("mimashurukuang")).Input.Text = "secret1";
        Click(controller.login.mRoot.GetUI("denglu"));
        TestWorld.Until(() => signedIn != null);

        ServerInfo own = Assert.Single(signedIn.malreadyServerList);
        Assert.Equal(1, own.ZoneId);
        Assert.Equal(1, own.ServerId);
        Assert.Equal(2, own.PlayrNum);
    }
}
