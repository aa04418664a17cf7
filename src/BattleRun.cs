/*
 * Runs one battle scene. Start does one-time setup of managers, UI, Lua data and server push
 * handlers. After that, each frame Update steps a loading state machine, advances the active
 * battle client and watches the game-server connection. The machine moves from LoadBegin to
 * Loading to LoadOver to None. Loading builds mClient (a replay client, a network client picked by
 * BattleClientData.Instance.BattleType, or a local client whose scene data is built on a worker
 * thread), then drives its BattleLoader, while LateUpdate reports smoothed progress to
 * OnLoadingProcessChange. When the connection drops, UpdateClient pauses the client and
 * PopupReconnectNotice chooses between exiting, an alert, or NetworkReconnect, which reconnects
 * the socket and rebinds the role for up to ten attempts.
 */
using UnityEngine;
using System;
using Pomelo.DotNetClient;
using System.Collections.Generic;
using System.Threading;
using Assets.Scripts.Game.Battle.BattleClient;
using Assets.Scripts.Setting;
using CommonAI.Zone.ZoneEditor;
using CommonAIClient.Replay;

/// <summary>
/// 战斗模块入口
/// </summary>
public class BattleRun : MonoBehaviour {
    public static string DATAFOLDER;
    public static string RESFOLDER;
    public static string COMMONRESFOLDER;

    /// <summary>
    /// The active battle client. It is null until LoadStateLoading builds it and again after Clear,
    /// and every per-frame path checks it for null. The camera-height and debug-display methods
    /// below expect a client to already exist.
    /// </summary>
    private TianyuBattle mClient = null;

    /// <summary>
    /// 加载完成回调
    /// </summary>
    public OnLoadingCompleteEvent OnLoadingComplete = null;
    /// <summary>
    /// Receives the displayed progress in the range 0 to 1. It is raised every LateUpdate, and once
    /// more with exactly 1 from LoadStateLoading when the loader reports full progress.
    /// </summary>
    public OnLoadingProcessChangeEvent OnLoadingProcessChange = null;

    /// <summary>
    /// Invoked once, right after a client is first created in LoadStateLoading, and only when a
    /// handler is set. Speed-up is switched on for TianyuBattle.Instance just before it.
    /// </summary>
    public OnRequestEnterSceneEvent OnRequestEnterScene = null;

    public delegate void OnLoadingCompleteEvent();
    public delegate void OnLoadingProcessChangeEvent(float process);
    public delegate void OnRequestEnterSceneEvent();

    /// <summary>
    /// Reset to 0 by ReloadScene and raised a little every LateUpdate. It is capped at 0.8 until
    /// the loader finishes and at 1 after that.
    /// </summary>
    float mShowLoadingProcess = 0; //加载进度

    /// <summary>
    /// 定号化 每个模块设置为false
    /// </summary>
    public static bool mIsDingHao = false;

    /// <summary>
    /// Set together with mStatr by testReconnect. Update waits until more than one second has
    /// passed since this time.
    /// </summary>
    public float mCurTime = 0;
    public bool mStatr = false;

    /// <summary>
    /// Pending worker-thread build of local scene data. CreateClient keeps it across frames until
    /// IsDone, hands its LocalPlay to the new client and then clears it.
    /// </summary>
    AsyncCreateLocalBattleHandle mAsyncLocalHandle = null;

    /// <summary>
    /// While true, UpdateClient shows the data error alert. ShowDataError clears it.
    /// </summary>
    bool mDataError = false;

    /// <summary>
    /// Set when UpdateClient sees the server lost, and cleared once NetworkReconnect's socket
    /// connect succeeds. If the connection is up again while this is still set, UpdateClient shows
    /// the data error instead of continuing.
    /// </summary>
    bool mNeedReConnect = false;

    /// <summary>
    /// Counts automatic reconnect attempts made by PopupReconnectNotice. It is reset after a
    /// successful role rebind and in ShowDataError.
    /// </summary>
    int mReconnectCount = 0;

    /// <summary>
    /// 战斗
    /// </summary>
    private enum LoadState {
        /// <summary>
        /// Reached after LoadStateOver finishes. LoadStateUpdate then does nothing until
        /// ReloadScene sets LoadBegin again.
        /// </summary>
        None,
        LoadBegin,		//开始加载
        Loading,		//加载中
        LoadOver		//加载结束
    }

    /// <summary>
    /// Shared by the main thread and the builder thread. The worker fills LocalPlay and then sets
    /// IsDone, and the main thread sets IsDispose to drop a build it no longer wants. SceneID and
    /// SceneType record the request, so CreateClient can tell whether a pending build still matches
    /// the current scene.
    /// </summary>
    public class AsyncCreateLocalBattleHandle
    {
        public bool IsDispose = false;
        public int SceneID;
        public BattleClientType SceneType;
        /// <summary>
        /// Set by the worker only after LocalPlay has been assigned.
        /// </summary>
        public bool IsDone = false;
        public TianyuBattleLocalPlay LocalPlay = null;
    }

    /// <summary>
    /// Starts at LoadBegin, and Init also calls ReloadScene, so loading begins as soon as
    /// GameGlobal reports battle data ready.
    /// </summary>
    LoadState loadState = LoadState.LoadBegin;

    /// <summary>
    /// Times the whole load from LoadStateBegin to LoadStateOver, logged in seconds.
    /// </summary>
    System.Diagnostics.Stopwatch mSw = new System.Diagnostics.Stopwatch();

    /// <summary>
    /// Recording given through SetReplay. CreateReplay reads it when the battle type is one of the
    /// replay types, and Clear drops it together with mReplayAction.
    /// </summary>
    CommonAIClient.Replay.BattleRecordPlayer mReplayPlayer = null;

    /// <summary>
    /// 主要用于判断关闭画2像素的点
    /// </summary>
    public System.Action mReplayAction = null;

    //---------------
    public TianyuBattle BattleClient
    {
        get { return mClient; }
    }

    public bool InitSceneOk
    {
        get;
        set;
    }

    #region Client Normal Method

	/// <summary>
	/// Resets mIsDingHao and the login-reconnect mark and marks the battle scene as active before
	/// Init runs. After Init, it starts the in-game update UI.
	/// </summary>
	void Start ()
    {
        mIsDingHao = false;
        ProjectSetting.IsInBattleRun = true;
        TianyuNetManage.Instance.mLoginReconnect = false;
        Init();
        UpdateUI.Instance.isInBattleRun = true;
        InnerUpdateUI.Instance.StartUpdate(false);
	}

    /// <summary>
    /// Adds a new object carrying GameGlobal. LoadStateUpdate waits on
    /// GameGlobal.Instance.isInitBattleDataOver before any loading step runs.
    /// </summary>
    void CreateGameGlobe()
    {
        GameObject go = new GameObject("GameGlobeObj");
        go.AddComponent<GameGlobal>();
    }

    /// <summary>
    /// Runs setup in a fixed order: gate manager, game-play manager, UI, then resetting the load
    /// state. The mask layer, Lua main, push handlers and the Lua InitData call run only when the
    /// game did not start directly in this scene. 3D sound and InitNoTalkNPC are called in both
    /// cases.
    /// </summary>
    void Init()
    {
        // One stopwatch is reset and restarted before each step, and its milliseconds are divided
        // by 1000 for the log, so 1500 ms prints as 1.5.
        System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        sw.Start();
        GateMgr.Instance.DoInit();
        sw.Stop();
        Debugger.Log("InitGateMgrTime="+(sw.ElapsedMilliseconds/1000f));
        sw.Reset();
        sw.Start();
        GamePlayMgr.Instance.Init();
        sw.Stop();
        Debugger.Log("InitGamePlayMgrTime=" + (sw.ElapsedMilliseconds / 1000f));
        sw.Reset();
        sw.Start();
        InitUI();
        sw.Stop();
        Debugger.Log("InitUITime=" + (sw.ElapsedMilliseconds / 1000f));
        //加载场景
        ReloadScene();
        sw.Reset();
        sw.Start();
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            initMaskLayer();
            sw.Stop();
            Debugger.Log("initMaskLayerTime=" + (sw.ElapsedMilliseconds / 1000f));
            GameObject lua = UGUIMgr.Instance.LuaMain;
            lua.GetComponent<luaMain>().enabled = true;
            sw.Reset();
            sw.Start();
            PushSocket();
            sw.Stop();
            Debugger.Log("initPushSocketTime=" + (sw.ElapsedMilliseconds / 1000f));
            sw.Reset();
            sw.Start();

            luaFunction.Instance.doLuaFunction("InitData");
            PublicConst.initIosReleaseList();
            sw.Stop();
            Debugger.Log("initLuaDataTime=" + (sw.ElapsedMilliseconds / 1000f)); 
            sw.Reset();
            sw.Start();
        }
        TianyuSoundManager.GetTianyuInstance().init3dSound();
        InitNoTalkNPC();
        sw.Stop();
        Debugger.Log("InitNoTalkNPCTime=" + (sw.ElapsedMilliseconds / 1000f));
    }

    /// <summary>
    /// Links the UI root camera's MaskLayer to the shared mask object only when it has none yet,
    /// and starts that object hidden. A later call leaves an existing link untouched.
    /// </summary>
    private void initMaskLayer()
    {
        MaskLayer maskLayer = UGUIMgr.Instance.UIRootCamera.GetComponent<MaskLayer>();
        if (maskLayer.maskobject == null)
        {
            maskLayer.maskobject = UGUIMgr.Instance.MaskLayer;
            if (maskLayer.maskobject != null)
            {
                maskLayer.maskobject.SetActive(false);
            }
        }
    } 

    /// <summary>
    /// Static, so it outlives this component. InitNoTalkNPC adds only ids not already present, so
    /// loading a scene again adds no duplicates.
    /// </summary>
    public static List<int> noTalkNPCList = new List<int>();
    /// <summary>
    /// Reads a comma-separated id list from Lua config. For "101,abc,101,102" it adds 101 and 102
    /// once each and skips "abc" because TryParse fails. A null or empty string adds nothing, and
    /// nothing is read when the game started directly in this scene.
    /// </summary>
    void InitNoTalkNPC()
    {
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            string npclist = luaFunction.Instance.getLuaString("textConfig/NpcTalk", "NO_TALK_NPC");
            if (npclist != null && !npclist.Equals(String.Empty))
            {
                string[] list = npclist.Split(',');
                for (int i = 0; i < list.Length; i++)
                {
                    int id = 0;
                    if (int.TryParse(list[i], out id) && !noTalkNPCList.Contains(id))
                    {
                        noTalkNPCList.Add(id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Static pause flag shared with other code. While it is true, UpdateClient calls PauseUpdate
    /// instead of Update on the client. StoryPause handling and a lost connection set it, and
    /// NetworkReconnect and doDisconnect clear it.
    /// </summary>
    public static bool mPauseClient = false;
    public static bool PauseClient
    {
        get
        {
            return mPauseClient;
        }
        set
        {
            mPauseClient = value;
        }
    }
    
    /// <summary>
    /// Sends the enter-game request with the device info and registers the game socket's push
    /// handlers. Each handler checks that its payload and target (TianyuBattle.Instance or a HUD
    /// part) exist, so a push arriving while that target is absent is ignored.
    /// </summary>
    void PushSocket()
    {
        if (!ProjectSetting.IsStartWithBattleRun)
        {

            UpdateUI.Instance.DownloadPush();

            //============= 拉设备信息并推给服务器保存 =================
            pomelo.area.PlayerDeviceInfoP deviceInfo = DeviceHelper.parseDeviceInfoP(SDK.SDKWrapper.Instance.GetDeviceStr());
            // The reply is only logged on success or failure; nothing waits on it.
            TianyuNetManage.Instance.NetClient.LoginHandler.EnterGameRequest(deviceInfo, (pomelo.area.EnterGameResponse response) =>
            {
                Debugger.Log("======EnterGameResponse=======");
            },
            (PomeloException ex) =>
            {
                Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            });

            


            // Replaces the user's story list with the pushed task units.
            TianyuNetManage.Instance.NetClient.GameSocket.taskHandler.onTaskUnitPush((pomelo.area.TaskUnitPush cb) =>
            {
                if (cb != null)
                {
                    DataMgr.Instance.UserData.InitStoryList(cb.units);
                }
            });
            // The SOS, watch and revive pushes forward the pushed player id to the running battle,
            // if there is one.
            TianyuNetManage.Instance.NetClient.GameSocket.battleHandler.onSosPush((pomelo.area.SOSPush cb) =>
            {
                if (TianyuBattle.Instance != null)
                {
                    TianyuBattle.Instance.NoticeDeadUnit(cb.playerId);
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.battleHandler.onSosCancelPush((pomelo.area.SOSCancelPush cb) =>
            {
                if (TianyuBattle.Instance != null)
                {
                    TianyuBattle.Instance.CancelAllSOS();
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.battleHandler.onSeePush((pomelo.area.SeePush cb) =>
            {
                if (TianyuBattle.Instance != null)
                {
                    TianyuBattle.Instance.WitnessABattle(cb.playerId);
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.battleHandler.onProcessRelivePush((pomelo.area.ProcessRelivePush cb) =>
            {
                if (cb != null)
                {
                    if (TianyuBattle.Instance != null)
                    {
                        TianyuBattle.Instance.ProcessReliveAni(cb.playerId);
                    }
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.battleHandler.onRelivePush((pomelo.area.RelivePush cb) =>
            {
                if (cb != null)
                {
                    if (TianyuBattle.Instance != null)
                    {
                        TianyuBattle.Instance.ReliveAni(cb.playerId);
                    }
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.battleHandler.onCancelRelivePush((pomelo.area.CancelRelivePush cb) =>
            {
                if (cb != null)
                {
                    if (TianyuBattle.Instance != null)
                    {
                        TianyuBattle.Instance.ResetCacelRecusing(cb.playerId);
                    }
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.onTimPush((pomelo.area.TimPush cb) =>
            {
                if (cb != null)
                {
                    // A new PlatformVoiceMgr is created for each push and initialised with the
                    // pushed identifier, sign, account type and app id.
                    PlatformVoiceMgr platformVoiceMgr = new PlatformVoiceMgr();
                    platformVoiceMgr.InitPlatFormManager(cb.identifier, cb.sign, cb.account_type, cb.sdk_appid);
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.petHandler.onUpdatePetSceneInfoPush((pomelo.area.UpdatePetSceneInfoPush cb) =>
            {
                if (cb != null)
                {
                    if (HudManager.Instance.HeroInfo != null)
                    {
                        HudManager.Instance.HeroInfo.SetPet(cb.info);
                    }
                }
            });
            // For each pushed module, the team module id sets isOpenTeam to false and the ranking
            // id hides the hero's button. The new-module push below does the opposite for the same
            // ids.
            TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.onInitModuleListPush((pomelo.area.InitModuleListPush cb) =>
            {
                if (cb != null)
                {
                    if (HudManager.Instance.MainMenuInfo != null)
                    {
                        HudManager.Instance.MainMenuInfo.InitOpenFunc(cb.modules);
                        for (int i = 0; i < cb.modules.Count; i++)
                        {
                            if (cb.modules[i].id == UITAG.GetTag("GameUITeamUi"))
                            {
                                DataMgr.Instance.UserData.isOpenTeam = false;
                            }
                            if (cb.modules[i].id == UITAG.GetTag("GameUIZHANLIBAODIAN"))
                            {
                                HudManager.Instance.HeroInfo.setZhanliBTShow(false);
                            }
                        }
                    }
                }
            });
            TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.onNewModuleListPush((pomelo.area.NewModuleListPush cb) =>
            {
                if (cb != null)
                {
                    if (HudManager.Instance.MainMenuInfo != null)
                    {
                        HudManager.Instance.MainMenuInfo.OpenFuncPush(cb.modules);
                        for (int i = 0; i < cb.modules.Count; i++)
                        {
                            if (cb.modules[i].id == UITAG.GetTag("GameUITeamUi"))
                            {
                                DataMgr.Instance.UserData.isOpenTeam = true;
                            }
                            if (cb.modules[i].id == UITAG.GetTag("GameUIZHANLIBAODIAN"))
                            {
                                HudManager.Instance.HeroInfo.setZhanliBTShow(true);
                            }
                        }

                    }
                }

            });
            // Updates the red point manager first and then the UI path for the same main id, sub
            // id and count. This runs only while the main menu HUD exists.
            TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.onRedHotFuncNumPush((pomelo.area.RedHotFuncNumPush cb) =>
            {
                if (cb != null)
                {
                    if (HudManager.Instance.MainMenuInfo != null)
                    {
                        DataMgr.Instance.RedPointManager.UpdateUITag(cb.main_func_id, cb.sub_func_id, cb.func_num); 
                        GotoUI.RedPointPush(cb.main_func_id, cb.sub_func_id, cb.func_num);
                    }
                }
            });

            // Type 1 adds the guild battle icon with cb.remain as its remaining time, and type 0
            // removes it. Any other type leaves the icon unchanged.
            TianyuNetManage.Instance.NetClient.GameSocket.guildBattleHandler.onShowGuildBattleIconPush((pomelo.area.ShowGuildBattleIconPush cb) =>
            {
                if (cb != null)
                {
                    if (HudManager.Instance.MainMenuInfo != null)
                    {
                        if (cb.type == 1)
                        {
                            //增加图标.
                            HudManager.Instance.MainMenuInfo.AddIconTime(UITAG.GetTag("GameUIGuildBattle"), cb.remain, true, null);
                        }
                        else if (cb.type == 0)
                        {
                            //删除图标.
                            HudManager.Instance.MainMenuInfo.RemoveIconTime(UITAG.GetTag("GameUIGuildBattle"));
                        }
                    }
                }
            });

            // A left_num above 0 shows the icon with left_time. A left_num of zero or below
            // removes it.
            TianyuNetManage.Instance.NetClient.GameSocket.prayHandler.onPrayLeftTimePush((pomelo.area.PrayLeftTimePush cb) =>
            {
                if (cb != null)
                {
                    if (HudManager.Instance.MainMenuInfo != null)
                    {
                        if (cb.left_num > 0)
                        {
                            //增加图标
                            HudManager.Instance.MainMenuInfo.AddIconTime(UITAG.GetTag("GameUIXiQian"), cb.left_time, true, null);
                        }
                        else
                        {
                            //删除图标.
                            HudManager.Instance.MainMenuInfo.RemoveIconTime(UITAG.GetTag("GameUIXiQian"));
                        }
                    }
                }
            });
        }
    }

	/// <summary>
	/// Only restarts the state machine and the progress value. It does not clear mClient, so
	/// LoadStateLoading reuses an existing client unless Clear ran first.
	/// </summary>
	public void ReloadScene()
    {
        loadState = LoadState.LoadBegin;
        mShowLoadingProcess = 0;
	}

    void initBattleLoad()
    {
    }

    /// <summary>
    /// Switches to the loading scene, builds the HUD and opens the SDK session, in that order.
    /// </summary>
    void InitUI()
    {
        GameSceneMgr.Instance.EnterLoadingScene();
        HudManager.Instance.InitHud();
        SdkController.Instance.SessionOpen();
    }

    /// <summary>
    /// Does nothing until GameGlobal reports battle data initialised, then runs one step of the
    /// current state per frame. The None state matches no case and does nothing.
    /// </summary>
    void LoadStateUpdate()
    {
        if (GameGlobal.Instance.isInitBattleDataOver == false)
        {
            return;
        }
        switch (loadState)
        {
            case LoadState.LoadBegin:
                LoadStateBegin();
                break;
            case LoadState.Loading:
                LoadStateLoading();
                break;
            case LoadState.LoadOver:
                LoadStateOver();
                break;
        }
    }

    /// <summary>
    /// Set by other code. UpdateClient turns it into PauseClient = true on the same or next frame
    /// and then clears it.
    /// </summary>
    public static bool StoryPause = false;

	/// <summary>
	/// The loading step runs before the client update, so a client created this frame is updated on
	/// the same frame.
	/// </summary>
	void Update ()
    {
        LoadStateUpdate();
        if (mStatr)
        {
            // Example: testReconnect at time 10.0 fires on the first frame where Time.time is
            // above 11.0, and it fires only once because mStatr is cleared.
            if (Time.time - mCurTime > 1)
            {
                BattleLoader.setCurrentSceneFileName(String.Empty);
                NetworkReconnect();
                mStatr = false;
            }
        }

        // 录音后的数据处理
        VoiceDataManger.UpdateTask();

        UpdateClient();
	}

    #endregion

    #region Client Public Method
    /// <summary>
    /// Runs on a worker thread. It loads the scene template for handle.SceneID, builds the local
    /// play from it and sets IsDone. If the main thread has already dropped the handle (IsDispose),
    /// the worker disposes the result itself, because the main thread no longer holds it.
    /// </summary>
    void ThreadCreateLocalBattle(object data)
    {
        AsyncCreateLocalBattleHandle handle = data as AsyncCreateLocalBattleHandle;

        //Load map
        SceneData battleData = TianyuBattleSystem.Instance.Templates.LoadScene(handle.SceneID, false, false, true);

        handle.LocalPlay = new TianyuBattleLocalPlay(TianyuBattleManager.DataRoot, battleData);
       
        //done        
        handle.IsDone = true;
        if (handle.IsDispose)
        {
            handle.LocalPlay.Dispose();
        }
    }

    /// <summary>
    /// Starts a new thread for each call and returns at once. The caller polls IsDone on the
    /// returned handle.
    /// </summary>
    public AsyncCreateLocalBattleHandle AsyncCreateLocalBattle(int sceneID, BattleClientType sceneType)
    {
        AsyncCreateLocalBattleHandle handle = new AsyncCreateLocalBattleHandle();
        handle.SceneID = sceneID;
        handle.SceneType = sceneType;

        Thread thread = new Thread(ThreadCreateLocalBattle);
        thread.Start(handle);

        return handle;
    }

    /// <summary>
    /// Team replay gets its own client class, and every other replay type gets the plain replay
    /// client. Both receive the player and action stored by SetReplay.
    /// </summary>
    private void CreateReplay(BattleRecordPlayer player, System.Action action)
    {
        TianyuBattleReplay battlePlay = new TianyuBattleReplay(TianyuBattleManager.DataRoot, player);



        if (BattleClientData.Instance.BattleType == BattleClientType.Local_TeamReplay)
        {
            mClient = new BattleClientLocal_TeamReplay(battlePlay, action);
        }
        else
        {
            mClient = new BattleClientLocal_Replay(battlePlay, action);
        }
        mClient.IsReplay = true;
    }

    /// <summary>
    /// On the network path, a pending local build is abandoned and the client is chosen by battle
    /// type. MainCity, GUILD_MANOR and Local_4P share the main city client, and unlisted types fall
    /// back to BattleClientNet. On the local path, a client is created only once the worker build
    /// is done, so the method can return with mClient still null and LoadStateLoading calls it
    /// again next frame.
    /// </summary>
    private void CreateClient()
    {
        if (TianyuNetManage.Instance.IsNet && !ProjectSetting.IsStartWithBattleRun)
        {
            // Sets IsDispose before dropping the handle, so a worker that finishes later disposes
            // its own result.
            if (mAsyncLocalHandle != null)
            {
                mAsyncLocalHandle.IsDispose = true;
                if (mAsyncLocalHandle.LocalPlay != null)
                {
                    mAsyncLocalHandle.LocalPlay.Dispose();
                }
                mAsyncLocalHandle = null;
            }
            Debugger.Log("联网模式初始化BattleType=" + BattleClientData.Instance.BattleType);
            if (BattleClientData.Instance.BattleType == BattleClientType.MainCity || BattleClientData.Instance.BattleType == BattleClientType.GUILD_MANOR || BattleClientData.Instance.BattleType == BattleClientType.Local_4P)
            {
                mClient = new BattleClientNet_MainCity(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.Net_Team)
            {
                mClient = new BattleClientNet_Team(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.Net_Moku)
            {
                mClient = new BattleClientNet_MoKu(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.Net_Event)
            {
                mClient = new BattleClientNet_Event(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.Net_JiangShi)
            {
                mClient = new BattleClientNet_JiangShi(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.Net_GongHui_AnQuan)
            {
                mClient = new BattleClientNet_GongHui(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.Net_GongHui_ZhanDou)
            {
                mClient = new BattleClientNet_GongHui_PVP(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.NET_PVP)
            {
                mClient = new BattleClientNet_PVP(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.NET_CaiHong)
            {
                mClient = new BattleClientNet_CaiHong(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.Net_MiJing)
            {
                mClient = new BattleClientNet_MiJing(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.NET_YEWAI_PK)
            {
                mClient = new BattleClientNet_EventYeWaiPK(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.NET_MOBA)
            {
                mClient = new BattleClientNet_Moba(TianyuNetManage.Instance.NetClient);
            }
            else if(BattleClientData.Instance.BattleType == BattleClientType.NET_PVP_96)
            {
                mClient = new BattleClientNet_PVP_96(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.NET_PVP_97)
            {
                mClient = new BattleClientNet_PVP_97(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.LEAGUE_MATCH_WAIT)
            {
                mClient = new BattleClientNet_LeagueMatchWait(TianyuNetManage.Instance.NetClient);
            }
            else if (BattleClientData.Instance.BattleType == BattleClientType.ARENA_HALL)
            {
                mClient = new BattleClientNet_ArenaHall(TianyuNetManage.Instance.NetClient);
            }
            else
            {
                mClient = new BattleClientNet(TianyuNetManage.Instance.NetClient);
            }
            Debugger.Log("联网模块初始化完成");
        }
        else
        {
            if (mAsyncLocalHandle != null)
            {
                // A pending build is dropped when either the scene id or the battle type
                // differs. Only a handle matching both is kept and reused.
                if (mAsyncLocalHandle.SceneID != UserDatas.SceneID || mAsyncLocalHandle.SceneType != BattleClientData.Instance.BattleType)
                {
                    mAsyncLocalHandle.IsDispose = true;
                    if (mAsyncLocalHandle.LocalPlay != null)
                    {
                        mAsyncLocalHandle.LocalPlay.Dispose();
                    }
                    mAsyncLocalHandle = null;
                }
            }

            // Starts a build for the current scene id and battle type if none is pending or the
            // old one was just dropped.
            if (mAsyncLocalHandle == null)
            {
                mAsyncLocalHandle = AsyncCreateLocalBattle(UserDatas.SceneID, BattleClientData.Instance.BattleType);
            }
            
            if (mAsyncLocalHandle.IsDone)
            {
                if (BattleClientData.Instance.BattleType == BattleClientType.Local_Event)
                {
                    mClient = new BattleClientLocal_Event(mAsyncLocalHandle.LocalPlay);
                }
                else if (BattleClientData.Instance.BattleType == BattleClientType.Local_Moba)
                {
                    mClient = new BattleClientLocal_Moba(mAsyncLocalHandle.LocalPlay);
                }
                else if(BattleClientData.Instance.BattleType == BattleClientType.CAICAICAI_LOCAL)
                {
                    //猜猜猜玩法
                    mClient = new BattleClientLocal_CaiCaiCai(mAsyncLocalHandle.LocalPlay);
                }
                else if (BattleClientData.Instance.BattleType == BattleClientType.Local_Fam)
                {
                    //花园战斗
                    mClient = new BattleClientLocal_Fam(mAsyncLocalHandle.LocalPlay);
                }
                else if (BattleClientData.Instance.BattleType == BattleClientType.Local_Team)
                {
                    //组队战斗
                    mClient = new BattleClientLocal_Team(mAsyncLocalHandle.LocalPlay);
                }
                else
                {
                    mClient = new BattleClientLocal(mAsyncLocalHandle.LocalPlay);
                }
                // Cleared after LocalPlay is handed over, so the next CreateClient starts a fresh
                // build.
                mAsyncLocalHandle = null;
                Debugger.Log("单机模块初始化完成");
            }
        }
        
    }

    /// <summary>
    /// Disposes the client. The replay player and action are dropped only when a client existed and
    /// a replay was set.
    /// </summary>
    public void Clear()
    {
        if (mClient != null)
        {
            mClient.Dispose();
            mClient = null;
            if (mReplayPlayer != null)
            {
                mReplayAction = null;
                mReplayPlayer = null;
            }
        }
    }

    /// <summary>
    /// Each call changes Camera.main's field of view by 10 degrees, for example from 60 to 50.
    /// DoFar does the reverse.
    /// </summary>
    public void DoNear()
    {
        Camera.main.fieldOfView -= 10;
    }

    public void DoFar()
    {
        Camera.main.fieldOfView += 10;
    }

    /// <summary>
    /// Steps the client's camera height by 1, and DoAdd_H does the reverse. Both expect mClient to
    /// be set.
    /// </summary>
    public void DoSub_H()
    {
        mClient.CameraHeight--;
    }

    public void DoAdd_H()
    {
        mClient.CameraHeight++;
    }

    /// <summary>
    /// Changes the raw x component of the camera's rotation quaternion by 0.1, not an angle in
    /// degrees. The Y variants below change the y component the same way.
    /// </summary>
    public void DoSub_RX()
    {
        Camera.main.transform.rotation = new Quaternion(Camera.main.transform.rotation.x - 0.1f, Camera.main.transform.rotation.y, Camera.main.transform.rotation.z, Camera.main.transform.rotation.w);
    }

    public void DoAdd_RX()
    {
        Camera.main.transform.rotation = new Quaternion(Camera.main.transform.rotation.x + 0.1f, Camera.main.transform.rotation.y, Camera.main.transform.rotation.z, Camera.main.transform.rotation.w);
    }

    public void DoSub_RY()
    {
        Camera.main.transform.rotation = new Quaternion(Camera.main.transform.rotation.x, Camera.main.transform.rotation.y - 0.1f, Camera.main.transform.rotation.z, Camera.main.transform.rotation.w);
    }

    public void DoAdd_RY()
    {
        Camera.main.transform.rotation = new Quaternion(Camera.main.transform.rotation.x, Camera.main.transform.rotation.y + 0.1f, Camera.main.transform.rotation.z, Camera.main.transform.rotation.w);
    }

    /// <summary>
    /// These three debug display toggles are forwarded to the current client and expect it to be
    /// set.
    /// </summary>
    public void ShowBodySize(bool flag)
    {
        mClient.ShowBodySize = flag;
    }

    public void ShowGuard(bool flag)
    {
        mClient.ShowGuard = flag;
    }

    public void ShowAttack(bool flag)
    {
        mClient.ShowAttack = flag;
    }
    #endregion

    #region Client Local Method
    /// <summary>
    /// Clears pause and the click-reconnect mark and sets the login-reconnect mark, then exits the
    /// game.
    /// </summary>
    private void doDisconnect()
    {
        GameSceneMgr.Instance.isBindOutLogin = false;
        TianyuNetManage.Instance.mLoginReconnect = true;
        TianyuNetManage.Instance.mClickReconnect = false;
        PauseClient = false;
        GameSceneMgr.Instance.ExitGame();
    }

    /// <summary>
    /// Decides in order. A GM kick or an unfinished load exits at once. A login elsewhere shows an
    /// alert that exits on confirm. Fewer than 10 attempts so far triggers another reconnect.
    /// Otherwise the data error alert is shown. Counts 0 to 9 allow ten reconnects, and the
    /// eleventh call shows the error and resets the count.
    /// </summary>
    public void PopupReconnectNotice()
    {
        Debugger.Log("=====PopupReconnectNotice====");

        // show loading so user can't use the own interface,wait reconnect success or failed
        GameAlertManager.Instance.ShowLoading(false);

        // reset novice guide
        if (TianyuBattle.Instance != null)
        {
            TianyuBattle.Instance.NoviceGuideClear();
        }

        //remove all cache respond callback.
        TianyuNetManage.Instance.NetClient.GameSocket.ClearLastResponse();

        // Before loading has completed there is no scene to return to, so the client leaves
        // instead of retrying.
        if (GameSceneMgr.Instance.isGMKick || !GameSceneMgr.Instance.isLoadingComplate)
        {
            doDisconnect();
        }
        else if (GameSceneMgr.Instance.isOutLogin)
        {
            // Marks this exit path through the shared static flag before the alert appears.
            mIsDingHao = true;
            PopupBox.Instance.ShowAlert(GameSceneMgr.Instance.mReconnectStr, 
                () => {
                    Debugger.Log("--账号在别的地方登陆了。");
                    NewUGuiManger.Instance.SetCacheVisible(false);
                    GameSceneMgr.Instance.mReconnectStr = luaFunction.Instance.getLuaString("textConfig/System","DISCONNECT_LOST");
                    doDisconnect();
                }, TextAnchor.MiddleCenter);
            GameSceneMgr.Instance.isOutLogin = false;
        }
        else if (mReconnectCount < 10)
        {
            // Blocks input with the loading view while the attempt runs; OnReconnectServer hides
            // it after the rebind.
            GameAlertManager.Instance.ShowLoading(true);

            NetworkReconnect();
            mReconnectCount++;
        }
        else
        {
            GameSceneMgr.Instance.isBindOutLogin = false;
            TianyuNetManage.Instance.mClickReconnect = false;
            ShowDataError();
            mReconnectCount = 0;
        }
        // Cleared so that UpdateClient does not call this method again until the network manager
        // raises the popup mark again.
        TianyuNetManage.Instance.mShowDisconnectPopup = false;
    }

    /// <summary>
    /// Drops the socket and arms the one-second delayed NetworkReconnect in Update.
    /// </summary>
    public void testReconnect()
    {
        mStatr = true;
        mCurTime = Time.time;
        TianyuNetManage.Instance.NetClient.GameSocket.disconnect();
    }

    /// <summary>
    /// Sets the click-reconnect mark, which keeps UpdateClient's disconnect check from calling
    /// PopupReconnectNotice again while this attempt is in flight. It unpauses the client, closes
    /// the socket if it is still open and clears cached responses before connecting. A connect
    /// result carrying s2c_code counts as failure and goes back to PopupReconnectNotice, which may
    /// retry.
    /// </summary>
    public void NetworkReconnect()
    {
        ProjectSetting.network_flag = true;
        GameSceneMgr.Instance.isBindOutLogin = false;
        TianyuNetManage.Instance.mClickReconnect = true;
        TianyuNetManage.Instance.mReconnectTime = 5;
        PauseClient = false;
        Debugger.Log(AccountData.Instance.Uid + " : " + AccountData.Instance.GameServerIp + ":" + AccountData.Instance.GameServerPort);
        
        if (TianyuNetManage.Instance.NetClient.GameSocket.IsConnected)
        {
            TianyuNetManage.Instance.NetClient.GameSocket.disconnect();
        }
        TianyuNetManage.Instance.NetClient.GameSocket.ClearLastResponse();//make sure no cache
        TianyuNetManage.Instance.NetClient.GameSocket.connect(AccountData.Instance.GameServerIp, AccountData.Instance.GameServerPort, 120000, (result) => {
            Debugger.Log("==connect==" + result.ToString());
            object value;
            if (result.TryGetValue("s2c_code", out value))
            {
                Debugger.Log("=======s2c_code error========");
                PopupReconnectNotice();
                return;
            }

            mNeedReConnect = false;
            // Sends the reconnect request with the stored uid, sign and logic id. A request error
            // is only logged.
            TianyuNetManage.Instance.NetClient.LoginHandler.ReconnectServer(AccountData.Instance.Uid.ToString(), AccountData.Instance.Sign, AccountData.Instance.CurSrvInfo.LogicId, (response) =>
            {
                OnReconnectServer(response);
            },
            (error) =>
            {
                Debugger.LogError(error.Message + "\n" + error.StackTrace);
            });
        });
    }

    /// <summary>
    /// Only code 200 counts as success. Success runs the Lua ReconnectSocket function and rebinds
    /// the current role, while any other code or a bind failure returns to PopupReconnectNotice for
    /// another attempt.
    /// </summary>
    public void OnReconnectServer(pomelo.connector.ReconnectResponse response)
    {
        if (response.s2c_code == 200)
        {
            Debugger.Log("重连请求成功，开始绑定角色");
            luaFunction.Instance.doLuaFunction("ReconnectSocket");
            DataMgr.Instance.LoginData.GetBindPlayerData(DataMgr.Instance.UserData.RoleID, (pomelo.connector.BindPlayerResponse msg) =>
            {
                // The loading view shown by PopupReconnectNotice is hidden only here, once the
                // role data has arrived.
                GameAlertManager.Instance.ShowLoading(false);

                Debugger.Log("绑定角色完成");
                DataMgr.Instance.UserData.initConnect(msg, false);
                GameSceneMgr.Instance.ReConnect();
                // The attempt counter and the reconnect mark are reset only after the role is bound
                // again, not when the socket connects, so a later loss is noticed again.
                mReconnectCount = 0;
                TianyuNetManage.Instance.mClickReconnect = false;
            },
            (exception) => {
                PopupReconnectNotice();
                Debugger.LogWarning(exception.Message);
            });
        }
        else
        {
            PopupReconnectNotice();   
        }
    }

    /// <summary>
    /// Resets all reconnect state, hides the loading view and shows the data error text from Lua
    /// config. Confirming the alert exits the game.
    /// </summary>
    private void ShowDataError()
    {
        Debugger.Log("=====ShowDataError===");
        mDataError = false;
        mNeedReConnect = false;
        mReconnectCount = 0;
        String DisconnectStr = luaFunction.Instance.getLuaString("textConfig/System", "DISCONNECT_DATA_ERROR");
        Debugger.Log("=====ShowDataError==="+DisconnectStr);
        GameAlertManager.Instance.ShowLoading(false);
        PopupBox.Instance.ShowAlert(DisconnectStr, () =>
        {
            GameSceneMgr.Instance.ExitGame();
        });
               
        return;
    }

    /// <summary>
    /// Starts the load timer and copies the template id and scene id from user data unless in
    /// command mode. A template id of 0 or a scene id of 0 or below leaves the previous UserDatas
    /// value in place. It then sets IsCity, hides the HUD and moves to Loading.
    /// </summary>
    private void LoadStateBegin()
    {

        mSw.Reset();
        mSw.Start();


        //编辑器状态下reload UserData
        if (ProjectSetting.CommandMode == false)
        {
            if (DataMgr.Instance.UserData.TemplateId != 0)
            {
                UserDatas.ActorTemplateID = DataMgr.Instance.UserData.TemplateId;
            }

            if (DataMgr.Instance.UserData.SceneId > 0)
            {
                UserDatas.SceneID = DataMgr.Instance.UserData.SceneId;
            }
        }

        // Twelve scene types count as city scenes. Any other type sets IsCity to false and logs
        // the scene id and type.
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.MainCity ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_MANOR ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_Anquan ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.FOUR_People_Scene ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.YeWaiPk ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.CrazyAnswer_Local ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.CrazyAnswer ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.MARRY_SPACE ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_HALL ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_ROOM ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH_WAIT)
        {
            TianyuBattle.IsCity = true;
        }
        else
        {
            Debugger.Log("====not city===id:" + DataMgr.Instance.UserData.SceneId + "=type=" + DataMgr.Instance.UserData.mSceneType);
            TianyuBattle.IsCity = false;
        }
        HudManager.Instance.HideAllHud(true);
        BattleHongPingMgr.Instance.Clear();

        loadState = LoadState.Loading;

        // Reset after each load begins.
        UserDatas.TransPortMapID = 0;
    }

    /// <summary>
    /// Must be called before loading reaches the Loading state with a replay battle type, because
    /// CreateReplay reads these values then.
    /// </summary>
    public void SetReplay(BattleRecordPlayer player, System.Action _action)
    {
        mReplayPlayer = player;
        mReplayAction = _action;
    }

    /// <summary>
    /// Builds the client once and then, each frame, advances the map load until loadFinish. When
    /// the load is finished, the percent is exactly 1 and TianyuBattle has a client, the first such
    /// frame reports progress 1 and a later frame moves to LoadOver. The listener therefore always
    /// sees 1 before the state changes.
    /// </summary>
    private void LoadStateLoading()
    {
        if (mClient == null)
        {
            // Replay types use the recording from SetReplay; every other type goes through
            // CreateClient, which may need several frames on the local path.
            if (BattleClientData.Instance.BattleType == BattleClientType.Local_Replay || BattleClientData.Instance.BattleType == BattleClientType.Local_TeamReplay)
            {
                CreateReplay(mReplayPlayer, mReplayAction);
            }
            else
            {
                CreateClient();
            }
            if (mClient != null)
            {
                if (OnRequestEnterScene != null)
                {
                    TianyuBattle.Instance.SetSpeedUp(true);
                    OnRequestEnterScene.Invoke();
                }
            }
        }

        if (mClient != null && mClient.BattleLoader != null)
        {
            if (!mClient.BattleLoader.loadFinish)
            {
                mClient.BattleLoader.updateInitMap();
            }
            else if (mClient.BattleLoader.loadFinish && TianyuBattle.Instance != null && TianyuBattle.Instance.GetClient() != null && mClient != null && mClient.BattleLoader.GetPercent() == 1)
            {
                if (mShowLoadingProcess != 1)
                {
                    mShowLoadingProcess = 1;
                    if (OnLoadingProcessChange != null)
                    {
                        OnLoadingProcessChange(mShowLoadingProcess);
                    }
                }
                else
                {
                    loadState = LoadState.LoadOver;
                }
            }
        }
    }

    /// <summary>
    /// Waits frame by frame until the client reports ready, then sets the None state, logs the load
    /// time, sets the asset bundle loader back to Normal, notifies GameSceneMgr and starts the
    /// power-saving timer. If BattleLoader is null, it logs an error every frame and stays in
    /// LoadOver.
    /// </summary>
    private void LoadStateOver()
    {
      
        if(mClient == null)
        {
            return;
        }

        if (!mClient.IsReady())
        {
            return;
        }

        if (mClient.BattleLoader != null)
        {
            loadState = LoadState.None; //模块初始化完成

            mSw.Stop();
            Debugger.LogWarning("游戏场景&角色初始化耗时" + mSw.ElapsedMilliseconds / 1000f);
            //需要提前结束加载
            AssetBoundleLoader.loadState = AssetBoundleLoader.LoadState.Normal;
            GameSceneMgr.Instance.OnLoadingComplete();
            PowerSaving.Instance.startTimer();
        }
        else
        {
            Debugger.LogError("=====battleLoader is null======");
        }
    }

    /// <summary>
    /// Steps the client, or runs its pause step while paused. NetUpdate runs in both cases, so
    /// network traffic keeps flowing during a pause. It also advances any running story, turns
    /// StoryPause into a pause and checks the connection state.
    /// </summary>
    void UpdateClient()
    {
        if (mClient != null)
        {
            if (PauseClient == false)
            {
                mClient.Update(Time.deltaTime);
            }
            else
            {
                mClient.PauseUpdate(Time.deltaTime);
            }
        }

        if (mClient != null)
        {
            mClient.NetUpdate();
        }

        if (BattleStoryManager.GetInstance() != null)
        {
            if (BattleStoryManager.GetInstance().isStory)
            {
                // The story takes whole milliseconds; (int) truncates, so a delta of 0.0169 s
                // gives 16.
                BattleStoryManager.GetInstance().Update((int)(Time.deltaTime*1000));
            }
        }

        if (StoryPause)
        {
            StoryPause = false;
            PauseClient = true;
        }
        // disconnect from game server
        if (!TianyuNetManage.Instance.mGameServerConnected && TianyuNetManage.Instance.mShowDisconnectPopup && !ProjectSetting.IsStartWithBattleRun && !TianyuNetManage.Instance.mClickReconnect)
        {
            //need to pause battle client
            PauseClient = true;
            // If the server comes back while this is still set and no reconnect cleared it, the
            // branch below shows the data error instead.
            mNeedReConnect = true;
            // reconnect
            PopupReconnectNotice();
        }
        else if (TianyuNetManage.Instance.mGameServerConnected && !ProjectSetting.IsStartWithBattleRun && mNeedReConnect)
        {
            ShowDataError();
        }

        if (mDataError)
        {
            ShowDataError();
        }
    }

    /// <summary>
    /// Runs after all Update calls, so the progress reflects this frame's loading step.
    /// </summary>
    void LateUpdate()
    {
        LoadingProgressChange();
    }

    /// <summary>
    /// Adds 0.005 per frame until the loader finishes, so from 0 it reaches the 0.8 cap after 160
    /// frames. After that it adds 0.01 per frame up to 1, and the LoadOver state forces 1. The
    /// value is still reported every frame after loading ends.
    /// </summary>
    private void LoadingProgressChange()
    {
        float max = 0.8f;
        if (mClient != null)
        {
            if ((mClient.BattleLoader != null) && mClient.BattleLoader.loadFinish)
            {
                max = 1f;
            }
            if (mClient.BattleLoader == null || !mClient.BattleLoader.loadFinish)
            {
                mShowLoadingProcess += 0.005f;
            }
            else
            {
                mShowLoadingProcess += 0.01f;
            }
        }
        else
        {
            mShowLoadingProcess += 0.005f;
        }
        if (mShowLoadingProcess >= max)
        {
            mShowLoadingProcess = max;
        }

        if (loadState == LoadState.LoadOver) //如果已经加载结束 直接 更新进度条到1
        {
            mShowLoadingProcess = 1;
        }

        if (OnLoadingProcessChange != null)
        {
            OnLoadingProcessChange(mShowLoadingProcess);
        }
    }

    bool mAutoBattle = false;

    /// <summary>
    /// Shown only when the game started directly in this scene. The toggle forwards to TianyuBattle
    /// only when its value changes, and the new value is stored even if there is no battle
    /// instance.
    /// </summary>
    void OnGUI()
    {
        if (!ProjectSetting.IsStartWithBattleRun)
            return;

        bool flag = GUI.Toggle(new Rect(0, 220, 100, 20), mAutoBattle, "AutoBattle");
        if (mAutoBattle != flag)
        {
            if (TianyuBattle.Instance != null)
            {
                TianyuBattle.Instance.AutoBattle(flag);
            }
            mAutoBattle = flag;
        }
    }

    /// <summary>
    /// Tracks whether the app has focus and when it was last lost, in UTC.
    /// </summary>
    bool isGameFocus = true;
    DateTime focusLostTime;
    /// <summary>
    /// On regaining focus, exits the game if the time away is at least HOLD_BACKGROUND_TIME seconds
    /// from Lua config. For example, with "300" configured, 301 seconds away exits and 120 does
    /// not. A missing config value never exits.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        if (isFocus)
        {
            // Only a real focus regain after a recorded loss is timed. A focus-true event at
            // startup finds isGameFocus already true and does nothing, so the unset focusLostTime
            // is never used.
            if (isGameFocus == false)
            {
                isGameFocus = true;
                TimeSpan timeSpan = DateTime.UtcNow - focusLostTime;
                String maxAwaySeconds = luaFunction.Instance.getLuaString("textConfig/System", "HOLD_BACKGROUND_TIME");
                if (maxAwaySeconds != null)
                {
                    if (timeSpan.TotalSeconds >= float.Parse(maxAwaySeconds))
                    {
                        GameSceneMgr.Instance.ExitGame();
                    }
                }
            }
        }
        else
        {
            isGameFocus = false;
            focusLostTime = DateTime.UtcNow;
        }
    }
    #endregion
}
