/*
 * Runs the login screen. Start applies configured music and sound settings, starts networking,
 * builds the enter-game, create-role, select-role and queue menus, and shows the entry menu
 * through OnGameStart. An SDK login result arrives at LoginSuccessCB, which stores the account
 * data, fetches the server list, merges in per-zone role counts and hands the list to
 * OnLoginSuccess. Picking a server sends an entry request whose answer opens create-role or
 * select-role, or starts a queue wait driven by push messages. Choosing a role binds the player
 * and loads the BattleRun scene, while Update keeps the connection pinged and shows a reconnect
 * popup on disconnect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.Scripts.Setting;
using CommonAIClient;
using CommonUnity3D.UGUI;
using Pomelo.DotNetClient;
using pomelo.connector;
using pomelo.gate;
using pomelo.player;
using SDK;
using TianyuNewNetClient;
using UnityEngine;
using UnityEngine.UI;
using XUPorterJSON;
using Random = System.Random;
using UnityEngine.SceneManagement;

#region UTF8BOM
/// <summary>
/// Component behind the login screen; static flags carry intent across scene reloads, such as a
/// pending account or server change.
/// </summary>
public class LoginController : MonoBehaviour
{
    /// <summary>
    /// Assigned only on Start's non-battle path, so Instance stays null before Start and when the
    /// game starts straight into battle.
    /// </summary>
    private static LoginController _instance;
    public LoginOfficial login { get; set; }

    public static LoginController Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Static, so it outlives this component; OnGameStart reads it, asks the SDK to switch account,
    /// and returns early without clearing it.
    /// </summary>
    public static bool isChangeAccount;
    /// <summary>
    /// When true, OnGameStart's test path logs in at once, OnLoginSuccess stamps mCurTime, and
    /// Update auto-selects a server 0.3 s later and clears this flag.
    /// </summary>
    public static bool isChangeServer;
    public bool isSwitchAccount = false; //登录界面点击账号按钮，是否切入另一个账号

    /// <summary>
    /// On the non-test path OnGameStart calls the SDK Login when this is set, then resets it; the
    /// reconnect popup sets it when leaving the select-role UI.
    /// </summary>
    public bool isCreateRoleMenuBackThis; // 从创建角色界面退回时
    public bool isInSelectRoleUI; //进入选择角色界面时
    public static bool isSwitchOut;

    private ServerList mServerList;
    public EnterGameMenu enterGame;
    private CreateRoleMenu createRole;
    private LoginPaiDui paidui;

    private ServerListMenu serverListMenu;
    public GameObject mplayMovi;

    private SelectRoleMenu role;
    /// <summary>
    /// Roles returned by the last entry response; null means the account has no role on that
    /// server, which checkHavePlayer uses to choose between select-role and restarting.
    /// </summary>
    public List<pomelo.player.PlayerBasic> s2c_players;
    private bool isEnter;

    private UserAgreement_korea mUserAgrKorea;
    /// <summary>
    /// Update shows the reconnect popup only while this is 1.
    /// </summary>
    private int isLoad = 1;
    static PopupBox.PopupAlert ut;

    private AsyncOperation mAsync;

    /// <summary>
    /// Time of the last login while a server change is pending; -1 means none, and Update requires
    /// a positive value.
    /// </summary>
    public float mCurTime = -1;
    /// <summary>
    /// Call counter for sendPing. Starting at 1, the first ping needs 999 calls; after each reset
    /// to 0 the next needs 1000.
    /// </summary>
    public int mTimeNum = 1;

    private void OnEnable()
    {
        if (luaFunction.HasInstance())
        {
        }
    }

    public void Start()
    {
        // Battle-run start skips the whole login UI and goes straight to LoadLevel.
        if (ProjectSetting.IsStartWithBattleRun)
        {
            GameGlobal.Instance.StartCoroutine(LoadLevel());
        }
        else
        {
            // int.Parse throws if the configured text is not an integer. Music and sound are
            // applied only when this value is 1.
            int isOpenBg = int.Parse(luaFunction.Instance.getLuaString("textConfig/AllText", "GameSet_is_open"));
            if (isOpenBg == 1)
            {
                //设置音效和音乐
                int MusicOpen = int.Parse(luaFunction.Instance.getLuaString("textConfig/AllText", "GameSet_Music"));
                int SoundOpen = int.Parse(luaFunction.Instance.getLuaString("textConfig/AllText", "GameSet_Sound"));
                ProjectSetting.SetGameSetting(12, MusicOpen); //音乐
                ProjectSetting.SetGameSetting(13, SoundOpen); //音效
            }
            //背景音乐
            TianyuSoundManager.GetTianyuInstance().PlayBGM("/res/sound/dynamic/bgm/login.assetBundles");

            GameSceneMgr.Instance.InitNetWork();

            luaFunction.Instance.doLuaFunction("addMsgPush");
            mplayMovi.SetActive(false);
            // Runs before _instance is assigned, so code it reaches sees a null Instance.
            checkVersion();

            _instance = this;
            enterGame = EnterGameMenu.Create();

            // The entry menu stays hidden here. switchStart calls OnGameStart, which shows it
            // again on the non-test path.
            enterGame.setShow2(false);

            SetEnterMenuShow(false);
            // Runs before createRole and role exist, so OnGameStart's createRole check and
            // SetEnterMenuShow's role check are skipped on the first start.
            switchStart();
            createRole = CreateRoleMenu.Create();
            // Both the create-role and select-role menus finish through OnEnterScene, so either
            // path binds the player and loads the scene.
            createRole.EnterScene = OnEnterScene;
            createRole.LoadBegin();
            role = SelectRoleMenu.Create(null);
            role.EnterScene = OnEnterScene;
            role.LoadBegin();
            paidui = LoginPaiDui.Create();
            paidui.LoadBegin();
        }
    }

    /// <summary>
    /// Static, default Login; DoAction reads it and ChangeState sets it.
    /// </summary>
    private static State mState = State.Login;

    public enum State
    {
        None = 0,

        Login = 1,
        SwitchAccount = 2,
        AutoSwitchAccount = 3,
        SwitchRole = 4,
    }

    /// <summary>
    /// Only Login (AutoLogin) and AutoSwitchAccount (SDK re-login) do anything; every other state
    /// is a no-op.
    /// </summary>
    public void DoAction()
    {
        switch (mState)
        {
            case State.None:
                break;
            case State.Login:

                AutoLogin();

                break;
            case State.SwitchAccount:
                break;
            case State.AutoSwitchAccount:
                SDKCallback.Instance.SDKReLogin();
                break;
            case State.SwitchRole:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Parses the cached update notice. If a repair or system notice is active it stops. Otherwise
    /// it creates the agreement object once and reuses it on later calls.
    /// </summary>
    private void AutoLogin()
    {
        UpdateVersionMessage msg = TianyuHttpMsgUtils.ParseJsonString<UpdateVersionMessage>(UpdateNotice.Instance.YHTContent);
        if (msg != null)
        {
            //提醒
            if (msg.repair_notice_state == 1 || msg.sys_notice_state == 1)
            {
                return;
            }

            //协议
            if (mUserAgrKorea == null)
            {
                mUserAgrKorea = new UserAgreement_korea();
            }
        }
    }

    public void ChangeState(State state)
    {
        mState = state;
    }

    /// <summary>
    /// Shows at most one notice per process, guarded by is_show_Notice. A repair notice takes
    /// precedence over a system notice.
    /// </summary>
    public void checkVersion()
    {
        if (UpdateNotice.Instance == null)
        {
            return;
        }

        string s = UpdateNotice.Instance.YHTContent;
        UpdateVersionMessage msg = TianyuHttpMsgUtils.ParseJsonString<UpdateVersionMessage>(s);
        // An empty or unparsable YHTContent makes msg null. The notice and the SubmitGameData
        // call below are then skipped.
        if (msg != null && s.Length > 0 && !UpdateNotice.Instance.is_show_Notice)
        {
            if (msg.repair_notice_state == 1)
            {
                NoticeMessage gm = NoticeMessage.Create();
                gm.setConten(msg.repair_content);
                gm.NoticeState = true;
            }
            else if (msg.sys_notice_state == 1)
            {
                NoticeMessage gm = NoticeMessage.Create();
                gm.setConten(msg.sys_content);
                gm.SysNoticeState = true;
            }

            // The flag is set even when neither notice state is 1, so later calls never show a
            // notice.
            UpdateNotice.Instance.is_show_Notice = true;
        }

        //index3  roleName 一键注册(1、是，0、否)
        if (msg != null)
        {
            // The quick-registration value is sent as a string, for example 1 becomes "1".
            SdkController.Instance.SubmitGameData(SDKEvent.SDKCreateRole, "" + msg.isQuickReg, string.Empty);
        }
    }

    public void switchStart()
    {
        OnGameStart();
    }

    /// <summary>
    /// Resets entry state and shows the start UI. The non-test path relies on the SDK; the test
    /// path uses LoginOfficial instead.
    /// </summary>
    public void OnGameStart()
    {
        isEnter = false;

        if (createRole != null)
        {
            // Hides the create-role scene left over from a previous visit; on the first start
            // createRole is still null.
            createRole.setSenceShow(false);
        }

        if (ProjectSetting.IsTestAndroid == false) //测试状态下 直接选服
        {
            SetEnterMenuShow(true);

            if (isChangeAccount)
            {
                SdkController.Instance.SwitchAccount();
                // Returning here skips the resets at the end, so both flags keep their values.
                return;
            }
            else if (isCreateRoleMenuBackThis)
            {
                SdkController.Instance.Login();
            }
        }
        else
        {
            // Each call on the test path creates a new LoginOfficial and wires its success to
            // OnLoginSuccess.
            login = LoginOfficial.Create();
            login.LoginSuccess = OnLoginSuccess;
            if (isChangeServer)
            {
                login.DoLogin();
            }
        }

        // Both flags are consumed, so a later OnGameStart does not repeat the account switch or
        // SDK login.
        isChangeAccount = false;
        isCreateRoleMenuBackThis = false;
    }


    /// <summary>
    /// 收到SDK回调
    /// </summary>
    /// <param name="result"></param>
    public void LoginSuccessCB(SDKLoginResult result)
    {
        // Only status "1" is handled; any other status is ignored without feedback.
        if (result.status.Equals("1"))
        {
            isSwitchAccount = result.isSwitchAccount;
            enterGame.setCan(true);
            enterGame.setChangeAccountBut(isSwitchAccount);

            //发消息
            DataMgr.Instance.LoginData.initDeviceInfo(PublicConst.Appid, PublicConst.Channel,
                PublicConst.LogicVersion);
            PlayerPrefs.SetString("QZLRaccount", result.username.ToString());
            PlayerPrefs.SetString("QZLRpassword", "******");
            Debug.Log("LoginSuccessCB:" + result.username);

            AccountData.Instance.Account = result.username + "";
            AccountData.Instance.Uid = result.username;
            AccountData.Instance.Password = "******";
            AccountData.Instance.Sign = result.sign;
            // ulong.Parse throws if the SDK time is not a plain unsigned number.
            AccountData.Instance.TimeStamp = ulong.Parse(result.time);
            AccountData.Instance.isLogin = result.isLogin;
            // Asynchronous; the callback builds the server list and continues to OnLoginSuccess
            // only when the HTTP result is OK and the message status is 1.
            DataMgr.Instance.LoginData.GetSvrListData(result.username.ToString(), PublicConst.Appid,
                PublicConst.LogicVersion, (data) =>
                {
                    if (data.Result == ResponseResult.OK)
                    {
                        SrvListMessage msg = TianyuHttpMsgUtils.ParseJsonString<SrvListMessage>(data.Content);
                        if (msg.status == 1)
                        {
                            ServerList serverlist = new ServerList(msg.srvList);
                            // rolebasic is '|'-separated entries, each "zoneId,base64Json". For
                            // entry "5,<b64>" whose JSON holds loginInfo [{id:2,count:1}], one
                            // ServerInfo is added with ZoneId 5, ServerId 2, PlayrNum 1. Empty
                            // segments, such as after a trailing '|', are skipped.
                            string[] split = msg.rolebasic.Split('|');
                            for (int i = 0; i < split.Length; ++i)
                            {
                                if (!string.IsNullOrEmpty(split[i]))
                                {
                                    string[] info = split[i].Split(',');
                                    byte[] outputb = Convert.FromBase64String(info[1]);
                                    string infoResponse = Encoding.Default.GetString(outputb);
                                    Hashtable obj =
                                        (Hashtable) XUPorterJSON.MiniJSON.jsonDecode(infoResponse);

                                    //获取服务器列表、角色数量
                                    ArrayList arr = (ArrayList) obj["loginInfo"];
                                    // An entry without a loginInfo array adds nothing for that
                                    // zone.
                                    if (arr != null)
                                    {
                                        for (int j = 0; j < arr.Count; ++j)
                                        {
                                            var info1 = new ServerInfo(string.Empty);
                                            info1.ZoneId = int.Parse(info[0]);
                                            Hashtable item = arr[j] as Hashtable;
                                            info1.ServerId = int.Parse(item["id"].ToString());
                                            info1.PlayrNum = int.Parse(item["count"].ToString());
                                            serverlist.malreadyServerList.Add(info1);
                                        }
                                    }
                                }
                            }

                            OnLoginSuccess(serverlist);
                        }
                        else
                        {
                            // A non-1 status shows the server's message and leaves the menus as
                            // they are.
                            GameAlertManager.Instance.ShowNotify(msg.message);
                        }
                    }
                });
        }
    }

    /// <summary>
    /// Restores the entry menu, for example after the server list closes, keeping the
    /// change-account button consistent with isSwitchAccount.
    /// </summary>
    public void setEnterShow()
    {
        if (enterGame != null)
        {
            enterGame.setShow(true);
            enterGame.setChangeAccountBut(isSwitchAccount);
        }
    }


    /// <summary>
    /// Shows the entry menu with the new list and rewires its callbacks, replacing any set by an
    /// earlier login. With a server change pending it starts the 0.3 s auto-select timer checked in
    /// Update.
    /// </summary>
    private void OnLoginSuccess(ServerList serverList)
    {
        isSwitchAccount = true;
        SetEnterMenuShow(true);
        enterGame.setServerList(serverList);
        enterGame.setShow2(true);
        enterGame.setChangeAccountBut(true);
        enterGame.OpenServerList = OnOpenServerList;
        enterGame.EnterServer = OnEnterServer;
        if (isChangeServer)
        {
            mCurTime = Time.time;
        }
    }


    /// <summary>
    /// Destroys the server-list menu if open and shows the entry menu again, so it is safe to call
    /// when no list is open.
    /// </summary>
    public void closeServerListMenu()
    {
        if (serverListMenu != null)
        {
            serverListMenu.OnDestory();
            serverListMenu = null;
        }

        setEnterShow();
    }


    /// <summary>
    /// Closes any existing list first so only one list menu exists. Then it hides the entry menu
    /// and opens a fresh list that enters through OnEnterServer.
    /// </summary>
    private void OnOpenServerList(ServerList serverList)
    {
        closeServerListMenu();

        if (enterGame != null)
        {
            enterGame.setShow(false);
            enterGame.setChangeAccountBut(false);
        }

        serverListMenu = ServerListMenu.Create(serverList);
        serverListMenu.EnterServer = OnEnterServer;
    }

    /// <summary>
    /// Sends the entry request for the chosen server, with three outcomes: direct entry, a wait
    /// queue, or an error.
    /// </summary>
    private void OnEnterServer(ServerInfo server)
    {
        // A stopped server only shows an alert; nothing is sent.
        if (server.ServerState == (int)ServerState.StopWork)
        {
            string text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERCLOSE");
            PopupBox.Instance.ShowAlert(text, () => { });
            return;
        }

        closeServerListMenu();

        isEnter = true;
        string account = AccountData.Instance.Uid.ToString();
        Debug.Log("account:" + account);
        string sign = AccountData.Instance.Sign;
        ulong time = AccountData.Instance.TimeStamp;
        Debug.Log("OnEnterServer:" + account);
        string ip = server.ServerIp;
        int port = server.ServerPort;
        int logicSvrId = server.LogicId;
        string mac = PlatformMgr.PluginGetUUID();
        if (ProjectSetting.IsTestAndroid)
        {
            // Test builds replace the device id with a fixed value.
            mac = "00000011";
        }

        string clientUA = PlatformMgr.GetUserAgent();
        int isLogin = AccountData.Instance.isLogin;

        GameAlertManager.Instance.ShowLoading(true, false, 60);
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.ServerID, server.ZoneId, false);
        DataMgr.Instance.UserData.ServerName = server.ServerName;

        DataMgr.Instance.LoginData.GetEntryServerData(account, sign, time, logicSvrId, ip, port,
            mac, clientUA, isLogin, (msg) =>
            {
                GameAlertManager.Instance.ShowLoading(false, false, 60);

                // The account is stored Base64-encoded with the zone and server ids, so the last
                // login can be restored later.
                PlayerPrefs.SetString("lastLoginAccount",
                    Convert.ToBase64String(Encoding.Default.GetBytes(AccountData.Instance.Account)));
                PlayerPrefs.SetInt("lastLoginZoneId", server.ZoneId);
                PlayerPrefs.SetInt("lastLoginServerId", server.ServerId);
                AccountData.Instance.CurSrvInfo = server;
                TianyuNetManage.Instance.mIsFromReconnect = false;
                // Opens create-role or select-role depending on the returned players.
                OnEnterServerCB(msg);

                isLoad = 1;
                // Only the direct-entry path checks resources to download; the queue path below
                // does not.
                UpdateUI.Instance.CheckChapter(msg.s2c_download_resource);
            }, (msg2) =>
            {
                //for 有人排队
                if (enterGame != null)
                    enterGame.setShow(true);

                // Queue case. Each wait push updates the queue display, and when wait_count
                // reaches 0 the entry request is sent again from here.
                TianyuNetManage.Instance.NetClient.GameSocket.entryHandler.onEnterWaitPush((push) =>
                {
                    paidui.setShow(true);
                    enterGame.setCan(true);
                    paidui.setInfo(push.wait_count.ToString(), push.wait_time.ToString());
                    if (push.wait_count == 0)
                    {
                        Debugger.Log("OnEnterGame...." + PublicConst.Channel);
                        PlayerDeviceInfo info = DeviceHelper.parseDeviceInfo(SDKWrapper.Instance.GetDeviceStr());
                        TianyuNetManage.Instance.NetClient
                            .GameSocket.entryHandler.entryRequest(account, sign, logicSvrId,
                                time + "",
                                clientUA, mac, isLogin, PublicConst.Channel, PublicConst.OSType,
                                SdkController.Instance.GetChildChannleID(), info,
                                (exception1, response1) =>
                                {
                                    // Code 200 repeats the direct-entry bookkeeping, then hides
                                    // the queue menu.
                                    if (response1.s2c_code == 200)
                                    {
                                        PlayerPrefs.SetString("lastLoginAccount",
                                            Convert.ToBase64String(Encoding.Default.GetBytes(
                                                AccountData.Instance.Account)));
                                        PlayerPrefs.SetInt("lastLoginZoneId", server.ZoneId);
                                        PlayerPrefs.SetInt("lastLoginServerId", server.ServerId);
                                        AccountData.Instance.CurSrvInfo = server;
                                        TianyuNetManage.Instance.mIsFromReconnect = false;
                                        OnEnterServerCB(response1);
                                        isLoad = 1;
                                        paidui.setShow(false);
                                        GameAlertManager.Instance.ShowLoading(false, false, 60);
                                    }
                                    else if (exception1 != null)
                                    {
                                        Debugger.LogException(exception1);
                                        GameAlertManager.Instance.ShowLoading(false, false, 60);
                                        if (enterGame != null)
                                            enterGame.setCan(true);
                                    }
                                }, null);
                    }
                    else
                    {
                        GameAlertManager.Instance.ShowLoading(false, false, 60);
                    }
                });
            }, (exception) =>
            {
                // Code 201 only closes the loading indicator.
                if (exception.Code == 201)
                {
                    //账号成功登录
                    GameAlertManager.Instance.ShowLoading(false, false, 60);
                    return;
                }

                // Server overload skips the alert, but the sockets below are still disconnected.
                if (exception.Code != (int) GameError.gateServerOverload)
                {
                    // A "closed" message shows a plain alert; any other error alerts and switches
                    // account when the alert is dismissed.
                    if (exception.Message == "closed")
                    {
                        string text =
                            ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERCONNECTLOST");
                        PopupBox.Instance.ShowAlert(text, () => { });
                    }
                    else
                    {
                        Debug.LogError(exception);
                        string text =
                            ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERCONNECTLOST");
                        PopupBox.Instance.ShowAlert(text, () =>
                        {
                            Debugger.Log("----------renshibai");
                            SdkController.Instance.SwitchAccount();
                        });
                    }
                }

                // Both sockets are dropped so the next attempt starts from a new connection, and
                // the entry button is re-enabled.
                if (TianyuNetManage.Instance.NetClient.GateSocket.IsConnected)
                {
                    TianyuNetManage.Instance.NetClient.GateSocket.disconnect();
                }

                if (TianyuNetManage.Instance.NetClient.GameSocket.IsConnected)
                {
                    TianyuNetManage.Instance.NetClient.GameSocket.disconnect();
                }

                if (enterGame != null)
                    enterGame.setCan(true);

                GameAlertManager.Instance.ShowLoading(false, false, 60);
            });
    }

    /// <summary>
    /// Showing the entry menu hides the select-role menu; hiding the entry menu leaves the
    /// select-role menu unchanged.
    /// </summary>
    private void SetEnterMenuShow(bool show)
    {
        if (enterGame != null)
        {
            enterGame.mRoot.Visible = show;
            if (show && role != null)
            {
                role.mRoot.Visible = false;
            }
        }
    }

    /// <summary>
    /// Moves from entry to create-role, closing the server list and the entry menu first.
    /// </summary>
    void setCreatShow()
    {
        closeServerListMenu();
        SetEnterMenuShow(false);
        if (createRole != null)
        {
            createRole.setShow(true);
        }
    }


    void OnEnterServerCB(EntryResponse msg)
    {
        // A null or empty role list means the account must create a role on this server.
        if (msg.s2c_players == null || msg.s2c_players.Count == 0)
        {
            setCreatShow();
            s2c_players = null;
        }
        else
        {
            SetEnterMenuShow(false);
            s2c_players = msg.s2c_players;
            role.mRoot.Visible = true;
            role.reshUI(s2c_players);
            // The create-role scene is shown behind the select-role UI.
            createRole.setSenceShow(true);
        }
    }

    /// <summary>
    /// enter game return
    /// </summary>
    public void checkHavePlayer()
    {
        // Back from entering: with roles, select-role is shown again. Without roles, the game
        // socket is dropped and its last response cleared before restarting at server selection.
        isEnter = false;

        if (s2c_players != null)
        {
            createRole.setSenceShow(true);
            role.setObjShow(true);
        }
        else
        {
            TianyuNetManage.Instance.NetClient.GameSocket.disconnect();
            TianyuNetManage.Instance.NetClient.GameSocket.ClearLastResponse();
            OnGameStart(); // 直接到选服界面
        }
    }

    /// <summary>
    /// Destroys the entry menu's model and UI and nulls the field, so later null checks skip it.
    /// </summary>
    public void destoryEnterGame()
    {
        if (enterGame != null)
        {
            enterGame.desStoryModle();
            enterGame.mRoot.CloseAndDestroy();
            enterGame = null;
        }
    }

    /// <summary>
    /// Tears down the test-path LoginOfficial, if any, before showing create-role.
    /// </summary>
    public void openCreateRole()
    {
        SetEnterMenuShow(false);
        if (login != null)
        {
            login.mRoot.CloseAndDestroy();
            login = null;
        }

        createRole.setShow(true);
    }

    public void openActivationCodeUI(object msg)
    {
        var actCode = new ActivationCodeUI();
        actCode.ShowUI(msg);
    }

    public void OnActivationSuccess(LoginMessage msg)
    {
        if (login != null)
        {
            login.ActivationSuccess(msg);
        }
    }

    /// <summary>
    /// Destroys every login menu, including the create-role details panel, then clears all UI
    /// avatars. LoadLevel calls it before the scene change.
    /// </summary>
    private void closeAll()
    {
        destoryEnterGame();

        if (createRole != null)
        {
            createRole.mRoot.CloseAndDestroy();
            if (createRole.RoleDetails != null)
            {
                createRole.RoleDetails.mRoot.CloseAndDestroy();
                createRole.RoleDetails = null;
            }

            createRole = null;
        }

        if (role != null)
        {
            role.mRoot.CloseAndDestroy();
            role = null;
        }

        if (paidui != null)
        {
            paidui.mRoot.CloseAndDestroy();
            paidui = null;
        }

        UIUnitMgr.Instance.ClearAllAvatar();
    }

    /// <summary>
    /// Pings only when connected to the game server and ignores the reply. The counter resets even
    /// when no ping is sent.
    /// </summary>
    void sendPing()
    {
        mTimeNum++;
        if (mTimeNum >= 1000)
        {
            if (TianyuNetManage.Instance.NetClient.GameSocket.NetWorkState ==
                NetWorkState.GateServerGameServerConnected)
                TianyuNetManage.Instance.NetClient.GameSocket.entryHandler.pingRequest(
                    (exception, response) => { }, new TianyuNetManage.PackExtData(false, false));
            mTimeNum = 0;
        }
    }

    /// <summary>
    /// Per frame: reconnect popup, server-list update, pings while a menu is active, and the
    /// delayed auto-select after a server change.
    /// </summary>
    private void Update()
    {
        //断线时弹出网络异常重连
        if (TianyuNetManage.Instance.mGameServerConnected == false
            && TianyuNetManage.Instance.mShowDisconnectPopup
            && isLoad == 1
            && TianyuNetManage.Instance.mIsFromReconnect == false)
        {
            // PopupReconnectNotice clears mShowDisconnectPopup, so the popup appears once per
            // disconnect signal.
            PopupReconnectNotice();
        }


        if (serverListMenu != null)
        {
            serverListMenu.Update();
        }

        //服务器连接一段时间没有操作
        if (createRole != null && createRole.mRoot.Visible)
        {
            sendPing();
            createRole.update();
        }

        // Up to three sendPing calls can happen in one frame when several menus qualify, so the
        // counter can advance faster than once per frame.
        if (role != null && role.mRoot != null && role.mRoot.Visible)
            sendPing();

        if (enterGame != null)
        {
            if (TianyuNetManage.Instance.NetClient.GameSocket.NetWorkState ==
                NetWorkState.GateServerGameServerConnected)
                sendPing();
        }

        if (isChangeServer && enterGame != null && mCurTime > 0)
        {
            float time = Time.time - mCurTime;
            // With mCurTime 10.0, the first frame after Time.time 10.3 (e.g. 10.31) clears the
            // flag and auto-selects once.
            if (time > 0.3f)
            {
                isChangeServer = false;
                enterGame.AutoSelectServer();
            }
        }
    }

    /// <summary>
    /// Alerts on disconnect. On confirm it hides the role and queue menus and the entry menu, then
    /// restarts through OnGameStart.
    /// </summary>
    public void PopupReconnectNotice()
    {
        string text = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERBREAK");

        PopupBox.Instance.ShowAlert(text,
            () => { isLoad = 1;
                if (role != null)
                {
                    role.mRoot.Visible = false;
                    role.destorShow();
                }

                paidui.setShow(false);
                SetEnterMenuShow(false);

                // Leaving the select-role UI sets isCreateRoleMenuBackThis, so OnGameStart calls
                // the SDK Login on the non-test path.
                if (Instance.isInSelectRoleUI)
                {
                    Instance.isCreateRoleMenuBackThis = true;
                    Instance.isInSelectRoleUI = false;
                }

                OnGameStart();
                GameAlertManager.Instance.ShowLoading(false, false, 60);
            });
        TianyuNetManage.Instance.mShowDisconnectPopup = false;
    }

    /// <summary>
    /// Releases models held by the create-role and select-role menus; create-role also frees its
    /// assets.
    /// </summary>
    public void RealeaModle()
    {
        if (createRole != null)
        {
            createRole.destoryAseet();
            createRole.destorShow();
        }

        if (role != null)
        {
            role.destorShow();
        }
    }


    /// <summary>
    /// Destroys the login UI and releases models before clearing the bundle cache and starting the
    /// BattleRun load.
    /// </summary>
    IEnumerator LoadLevel()
    {
        closeAll();
        RealeaModle();
        AssetBoundleLoader.CleanCache();
        AsyncOperation loading = SceneManager.LoadSceneAsync("BattleRun");
        // Resumes after the scene finishes loading; unused assets are unloaded and the SDK
        // notified only then.
        yield return loading;
        isLoad = 1;
        CommonUnity3D.MFUnity.LoadUtil.MFUnityAssetBundleManager.GetInstance().UnloadUnusedAssets();
        SdkController.Instance.SubmitGameData(SDKEvent.SDKStartLoadLevel, string.Empty, string.Empty);
    }

    /// <summary>
    /// Shows loading and binds the chosen player. On success it initialises the connection, records
    /// the creation time and starts LoadLevel on GameGlobal rather than on this component.
    /// </summary>
    public void OnEnterScene(string playerId, string createTime)
    {
        GameSceneMgr.Instance.ShowLoading();
        SdkController.Instance.SubmitGameData(SDKEvent.SDKStartGame, string.Empty, string.Empty);
        DataMgr.Instance.LoginData.GetBindPlayerData(playerId,
            (msg) =>
            {
                DataMgr.Instance.UserData.initConnect(msg, true);
                //记录创建角色时间，对于新手玩家随机弹活动提示
                DataMgr.Instance.UserData.CreateTime = createTime;
                SdkController.Instance.SubmitGameData(SDKEvent.SDKEnterGame, string.Empty, string.Empty);

                GameGlobal.Instance.StartCoroutine(LoadLevel());

                //启动语音初始化
                GCloudVoiceMgr.Instance.init();
            },
            (e) =>
            {
                GameSceneMgr.Instance.CloseLoading();
                Debug.LogError(e);
                // Except on server overload, failure alerts and re-enables the role menu so the
                // player can try again.
                if (e.Code != (int) GameError.gateServerOverload)
                {
                    string text =
                        ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "SERVERCONNECTLOST");
                    PopupBox.Instance.ShowAlert(text, () => { });
                    if (role != null)
                        role.setCan(true);
                }
            });
    }
}
#endregion
