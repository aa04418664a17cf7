/*
 * Coordinates scene transitions for the game client, from the change request through resource
 * release, reload and post-load UI setup. A change starts from a server change-area push
 * (OnSceneChangeNotify), an offline call (ChangeSceneById), a reconnect (ReConnect) or a replay
 * download (StartBattleReplay). All but the replay go through StartChangeScene, which records the
 * new scene in DataMgr, picks full or seamless loading through isWeiMian, releases the old scene
 * and reloads BattleRun. EnterLoadingScene then hooks BattleRun's progress and completion
 * callbacks, and OnLoadingComplete finishes through WeiMianLoadingComplate or DoLoadingComplate,
 * which holds PvP-style scenes until the server reports every player ready. The singleton also
 * owns the socket request hooks, the kick push and the logout teardown.
 */
using System;
using Assets.Scripts.Game;
using Assets.Scripts.Game.GameMenu.Login;
using Assets.Scripts.Game.Story;
using Assets.Scripts.Game.Story.Action;
using CommonAIClient.Replay;
using CommonAI.Zone.ZoneEditor;
using CommonAIClient;
using CommonLang.IO;
using CommonNetwork.Http;
using ICSharpCode.SharpZipLib.GZip;
using CommonUnity3D;
using CommonUnity3D.UGUI;
using Pomelo.DotNetClient;
using pomelo.area;
using TianyuCommon.Plugins;
using UnityEngine;
using UnityEngine.SceneManagement;
using FloatingTipsU = Assets.Scripts.Game.GameMenu.FloatingTipsU;
using Assets.Scripts.Setting;
using System.Diagnostics;
using Unity.IO.Compression;

// 场景切换管理器
public class GameSceneMgr : ITianyuNetObserver
{
    /// <summary>
    /// Camera found by the object name "MainCamera", filled lazily by SceneCamera and reused
    /// afterwards.
    /// </summary>
    private Camera mSceneCamera;
    /// <summary>
    /// Culling mask captured when the camera is first found; HideScene writes it back when showing
    /// the scene again.
    /// </summary>
    private int mSceneCameraCullingMask = 0;
    //网络断开后先进入战斗，在进行登录流程，战斗结束后先退回登录界面
    public bool isBindOutLogin = false;
    /// <summary>
    /// Set by the kick push when s2c_isFromGm is 0, together with the localized text stored in
    /// mReconnectStr.
    /// </summary>
    public bool isOutLogin = false;
    /// <summary>
    /// Set by the kick push when s2c_isFromGm is 1.
    /// </summary>
    public bool isGMKick = false;
    /// <summary>
    /// Set by the socket OnError handler registered in InitNetWork.
    /// </summary>
    public bool isNetError = false;
    /// <summary>
    /// False from EnterLoadingScene until DoLoadingComplate has restored HUD state for the new
    /// scene.
    /// </summary>
    public bool isLoadingComplate = false;
    /// <summary>
    /// Line number from the enter-scene response, forwarded to the small map.
    /// </summary>
    public int LineIndex;
    public bool isDreamScene = false;
    /// <summary>
    /// Set by StartChangeScene from its isReconnect argument; WeiMianLoadingComplate clears it
    /// instead of pausing the client.
    /// </summary>
    public bool mIsReconnect = false;
    public string mReconnectStr = string.Empty;
    /// <summary>
    /// Cleared on every CloseLoading call.
    /// </summary>
    public string loadingImgUir = string.Empty;
    private BattleRun mBattleRun;

    private LoadingUI loadingUI;
    /// <summary>
    /// Blocks a second change-area request while one is pending; cleared by the request's error
    /// callback or when the change-area push arrives.
    /// </summary>
    private bool isTransporting = false;
    /// <summary>
    /// Instance id from a successful enter-scene response.
    /// </summary>
    public string SceneInstanceId { get; private set; }

    /// <summary>
    /// Chooses how StartChangeScene1 reloads: true loads the Unity scene "BattleRun"
    /// asynchronously, false reloads the existing BattleRun in place.
    /// </summary>
    private bool isNewScene = false;
    // 是否不加载地图
    public bool isWeiMian = false;
    /// <summary>
    /// Remembers that the last change went to a seamless scene type, so the change that leaves it
    /// is also seamless once. Example: ShiJian_New, then MainCity gives seamless, then a dungeon
    /// gives the full loading panel.
    /// </summary>
    public bool LastIsWeiMain = false;
    #region 对象属性
    /// <summary>
    /// Lazy lookup that returns null while no "MainCamera" object exists and retries on the next
    /// access.
    /// </summary>
    public Camera SceneCamera
    {
        get
        {
            if (null == mSceneCamera)
            {
                GameObject mainCamera = GameObject.Find("MainCamera");
                if (mainCamera != null)
                {
                    mSceneCamera = mainCamera.GetComponent<Camera>();
                    mSceneCameraCullingMask = mSceneCamera.cullingMask;
                }
            }

            return mSceneCamera;
        }
    }

    /// <summary>
    /// The first lookup that finds the object also hooks OnRequestEnterScene. Unity objects that
    /// were destroyed compare equal to null, so after a scene reload the new BattleRun is found and
    /// hooked again.
    /// </summary>
    public BattleRun BattleRun
    {
        get
        {
            if (null == mBattleRun)
            {
                GameObject battleRun = GameObject.Find("battleRun");
                if (battleRun != null)
                {
                    mBattleRun = battleRun.GetComponent<BattleRun>();
                    mBattleRun.OnRequestEnterScene = OnRequestEnterScene;
                }
            }

            return mBattleRun;
        }
    }

    /// <summary>
    /// Lazily takes LoadingUI.Instance and keeps it.
    /// </summary>
    public LoadingUI mLoadingUI
    {
        get
        {
            if (null == loadingUI)
            {
                loadingUI = LoadingUI.Instance;
            }

            return loadingUI;
        }
    }

    #endregion

    #region 单体模式
    private static GameSceneMgr mInstance = null;
    /// <summary>
    /// The constructor stores itself into mInstance, so the result of the bare new expression does
    /// not need to be kept.
    /// </summary>
    public static GameSceneMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                new GameSceneMgr();
            }

            return mInstance;
        }
    }

    private GameSceneMgr()
    {
        mInstance = this;
    }
    #endregion
    #region function
    /// <summary>
    /// 游戏总体加速
    /// </summary>
    /// <param name="timeScale"></param>
    public void TimeScale(float timeScale)
    {
        // Writes Time.timeScale only when the value changes; ReleaseAllSceneData uses it to return
        // to normal speed.
        if (Time.timeScale != timeScale)
            Time.timeScale = timeScale;
    }
    /// <summary>
    /// 显示切换loading
    /// </summary>
    public void ShowLoading()
    {
        // Resets progress before showing, so the panel does not show the previous load's
        // percentage, then raises its depth.
        mLoadingUI.Reset();
        mLoadingUI.Visible = true;
        mLoadingUI.setDepth();
    }
    /// <summary>
    /// 无缝
    /// </summary>
    public void ShowWeiMianLoading()
    {
        WaterLoading.Instance.ShowWaterLoading();
    }

    /// <summary>
    /// 无缝完成
    /// </summary>
    public void WeiMianLoadingComplate()
    {
        // Ends a seamless load. On a normal change the battle client is paused unless a replay is
        // running; on a reconnect only the reconnect flag is cleared.
        if (mIsReconnect == false)
        {
            if (TianyuBattle.Instance.IsReplay == false)
            {
                BattleRun.PauseClient = true;
            }
        }
        else
        {
            mIsReconnect = false;
        }
    }

    /// <summary>
    /// 关闭loading
    /// </summary>
    public void CloseLoading()
    {
        // Null check is on the lazy property, so a missing LoadingUI.Instance means nothing is
        // hidden.
        loadingImgUir = string.Empty;
        if (mLoadingUI != null)
            mLoadingUI.Visible = false;
    }
    /// <summary>
    /// 切换场景loading
    /// </summary>
	public void EnterLoadingScene()
	{
		// Resets completion state, shows the full loading panel unless this change is seamless,
		// then closes it again for scene types that report progress elsewhere.
		isLoadingComplate = false;
    //  场景切换时弹出的loading界面 
        if (isWeiMian == false)
        {
            ShowLoading();
        }

        // These six scene types send their progress to the Lua function setLoadingValue in
        // OnLoadingProcessChange, so the C# panel is closed.
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP
			|| DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE
			|| DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.TRYING
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_PVP
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Moba_Net
			|| DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)
		{
			CloseLoading();
		}
        else if(DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_HALL && DataMgr.Instance.UserData.mlastSceneType == PublicConst.SceneType.ARENA_ROOM)
        {
            CloseLoading();
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_ROOM && DataMgr.Instance.UserData.mlastSceneType == PublicConst.SceneType.ARENA_HALL)
        {
            CloseLoading();
        }

        // Cancels a pending transport and any running progress action before the new scene loads.
        UserDatas.breakTransPort();
        GamePlayMgr.Instance.CanelJinDu();
        if (BattleRun != null)
		{
			// Hooked on each load; DoLoadingComplate unhooks them, so only loads started here
			// report to this manager.
			BattleRun.OnLoadingProcessChange = OnLoadingProcessChange;
			BattleRun.OnLoadingComplete = OnLoadingComplete;
		}
	}
    /// <summary>
    /// 单机场景切换
    /// </summary>
    /// <param name="sceneId"></param>
    /// <param name="sceneType"></param>
    public void ChangeSceneById(int sceneId,int sceneType, bool newScene = false)
    {

        // Offline change: marks the game as not networked and clears the special scene resource
        // and music left by an earlier server push, then starts the shared change path.
        Debugger.Log("单机回调切换场景ID=" + sceneId);
        TianyuNetManage.Instance.IsNet = false;
        DataMgr.Instance.UserData.isShowTempBagPack = false;
        DataMgr.Instance.UserData.specialSceneRes = null;
        DataMgr.Instance.UserData.specialSceneMusic = null;
        StartChangeScene(sceneId,sceneType, newScene);
    }
    /// <summary>
    /// 传送切换场景
    /// </summary>
    /// <param name="name"></param>
	public void ChangeSceneByTransport(string name)
	{
        // Stops auto-seek when the current scene is the one the seek targets, since the player is
        // leaving it.
        if (DataMgr.Instance.UserData.SceneId == DataMgr.Instance.UserData.mSeekSceneId)
        {
            TianyuBattle.Instance.StopSeek();
        }
		// Requests a server area change only when networked and no request is pending. The literal
		// name "101010" is routed to the Lua function MarryEnterScene instead.
		if (TianyuNetManage.Instance.IsNet && isTransporting == false && !"101010".Equals(name))
		{
            isTransporting = true;
            int logicId = AccountData.Instance.CurSrvInfo.LogicId;
            // The name must be a numeric area id; int.Parse throws on anything else.
            TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.changeAreaRequest(int.Parse(name),
                (Pomelo.DotNetClient.PomeloException ex, ChangeAreaResponse msg) =>
                {
                    // Only failure is handled here: it clears isTransporting so the player can try
                    // again. On success the scene change arrives later through
                    // OnSceneChangeNotify.
                    if (null != ex)
                    {
                        isTransporting = false;
                        Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                    }
                });
		}
        else if ("101010".Equals(name))
        {
            //两个人传送 LUA入口
            luaFunction.Instance.doLuaFunction("MarryEnterScene");
        }

	}
	/// <summary>
	/// Handler for the server change-area push, registered in OnConnectSuccess; it copies the scene
	/// settings into UserData and starts the change.
	/// </summary>
	private void OnSceneChangeNotify(ChangeAreaPush msg)
	{
	    isTransporting = false;

		// Informs the login handler of the scene change before local state is rebuilt.
		TianyuNetManage.Instance.NetClient.LoginHandler.Request_ChangeScene();

        DataMgr.Instance.UserData.ClearDeathCamera();//清空相机配置

        // Each push flag is an int where any nonzero value means true.
        DataMgr.Instance.UserData.isDay = msg.s2c_dayOrNight == 0 ? false : true;
        DataMgr.Instance.UserData.isShowTempBagPack = msg.s2c_temp_package == 0 ? false : true;
        DataMgr.Instance.UserData.hasDeathCamera = msg.s2c_is_death_camera == 0 ? false : true;
        // Day uses the first entry and night the second. Example: "a;b" gives "a" by day and "b"
        // by night; "a" alone at night leaves specialSceneRes at its previous value.
        string[] sceneRes = msg.s2c_scene_res.Split(';');
        TianyuNetManage.Instance.IsNet = true;
        if (sceneRes.Length > 0)
        {
            if (DataMgr.Instance.UserData.isDay)
            {
                DataMgr.Instance.UserData.specialSceneRes = sceneRes[0];
            }
            else
            {
                if (sceneRes.Length > 1)
                {
                    DataMgr.Instance.UserData.specialSceneRes = sceneRes[1];
                }
            }
            DataMgr.Instance.UserData.specialSceneMusic = msg.s2c_music_res;
        }
        else
        {
            DataMgr.Instance.UserData.specialSceneRes = null;
            DataMgr.Instance.UserData.specialSceneMusic = null;
        }

        DataMgr.Instance.UserData.isWeddingSeek = false;

        // Scene type comes from the push as an int and is cast to PublicConst.SceneType in
        // StartChangeScene.
        int sceneId = msg.s2c_sceneId;

        Debugger.Log("服务器回调切换场景ID=" + sceneId);

        StartChangeScene(sceneId, msg.s2c_sceneType, false);
	}

	
    /// <summary>
    /// 开始切换场景
    /// </summary>
    /// <param name="sceneId"></param>
    /// <param name="isReconnect"></param>
	private void StartChangeScene(int sceneId,int sceneType, bool newScene,bool isReconnect = false)
	{
        // Shared start of every change except replays: records the scene, decides the loading
        // style, then runs StartChangeScene1.
        Debugger.Log("newScene = " + newScene + " isReconnect="+ isReconnect);

        DataMgr.Instance.UserData.SceneId = sceneId;
        DataMgr.Instance.UserData.mSceneType = (PublicConst.SceneType)sceneType;

        // initCanSeek and InitBattleType both read mSceneType, so they must run after it is
        // assigned above.
        initCanSeek();

        BattleClientData.Instance.InitBattleType();//设置场景类型
        isNewScene = newScene;
        //世界地图和公会地图不加载
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ShiJian_New || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ShiJian_Local_WeiMian)
        {
            isWeiMian = true;
            LastIsWeiMain = true;
        }
        else if (LastIsWeiMain == true)
        {
            isWeiMian = true;
            LastIsWeiMain = false;
        }
        else
        {
            isWeiMian = false;
            LastIsWeiMain = false;
        }


        // A reconnect reloads the same scene with the seamless overlay and no full panel.
        if (isReconnect)
        {
            isWeiMian = true;
        }
        mIsReconnect = isReconnect;

        // If the full loading panel is already visible it takes priority, and the seamless overlay
        // is skipped.
        if (LoadingUI.Instance.Visible == true)
        {
            isWeiMian = false;
        }

        if (isWeiMian)
        {
            ShowWeiMianLoading();
        }
        
        StartChangeScene1();
	}

    /// <summary>
    /// Auto-seek is allowed only in these six scene types and switched off everywhere else.
    /// </summary>
    private void initCanSeek()
    {
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.MainCity 
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_MANOR
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.FOUR_People_Scene
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_Anquan
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.YeWaiPk
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.MARRY_SPACE)
        {
            TianyuBattle.CanSeek = true;
        }else
        {
            TianyuBattle.CanSeek = false;
        }
    }
    /// <summary>
    /// 切换场景实现
    /// </summary>
    public void StartChangeScene1()
    {
        //  加载中会清空自己的数据
        PlatformVoiceMgr.leaveChannel();

        // The old scene's data is released before the reload starts, so the cleared managers are
        // empty when the new scene loads.
        ReleaseAllSceneData();

        if (isNewScene)
        {
            SceneManager.LoadSceneAsync("BattleRun");//BattleRun场景 重新加载
        }
        else
        {
            BattleRun.ReloadScene();
        }
        // Cleared so that the first DoLoadingComplate in the next PvP-style scene sends the ready
        // request again.
        m_PvPReady = false;

        // Hooks the loading callbacks after the reload call; BattleRun reports progress and
        // completion through them.
        EnterLoadingScene();
    }
    /// <summary>
    /// Plays a recorded battle from a URL. It bypasses StartChangeScene, so it sets scene id, type
    /// and loading style itself. _action receives the HTTP status text; an empty path does nothing.
    /// </summary>
    public void StartBattleReplay(string path, Action<string> _action)
    {
        Debugger.LogError("url="+path);
        if (!string.IsNullOrEmpty(path))
        {
            try
            {
                // An invalid path makes the Uri constructor throw, and the outer catch only logs
                // it.
                WebClient www = new WebClient(new Uri(path));
                try
                {
                    System.IO.Stream ss = www.Connect();
                    _action(www.Response.Status);
                    // Success is any status text containing "200".
                    if (www.Response.Status.Contains("200"))
                    {
                        // The response is buffered through a 102400-byte (1024 * 100) downloader,
                        // then gunzipped, and BattleRecordPlayer reads the record from it.
                        DownloaderStream bufsteam = new DownloaderStream(ss, 1024 * 100);
                        bufsteam.Start();

                        GZipStream stream = new GZipStream(bufsteam, CompressionMode.Decompress);

                        BattleRecordPlayer player = new BattleRecordPlayer(TianyuBattleManager.Templates, stream);

                        // Leaves voice and releases the current scene only after the stream is
                        // open, so a failed download keeps the current scene running.
                        PlatformVoiceMgr.leaveChannel();

                        //释放所有的场景数据
                        ReleaseAllSceneData();

                        // The callback given to BattleRun disposes the downloader and client when
                        // BattleRun is done with the replay.
                        BattleRun.SetReplay(player, () =>
                        {
                            bufsteam.Dispose();
                            www.Dispose();
                        });

                        // The scene id comes from the record, not from the server.
                        DataMgr.Instance.UserData.SceneId = player.SceneID;

                        //使用调整大小 不会完全释放 要必须要设观看战报的场景类型为Local_Replay，区分用的地方比较多 
                        SceneData scene = TianyuBattleManager.DataRoot.LoadScene(DataMgr.Instance.UserData.SceneId, true, false, true);
                        // The scene data is loaded here only to read its type: team scenes become
                        // Local_TeamReplay and all others Local_Replay, which DoLoadingComplate
                        // uses to choose the replay UI.
                        TianyuSceneProperties tspt = scene.Properties as TianyuSceneProperties;
                        if (tspt.mSceneType == TianyuCommon.Plugins.TianyuSceneProperties.SceneType.Team)
                        {
                            DataMgr.Instance.UserData.mSceneType = PublicConst.SceneType.Local_TeamReplay;
                        }
                        else
                        {
                            DataMgr.Instance.UserData.mSceneType = PublicConst.SceneType.Local_Replay;
                        }

                        BattleClientData.Instance.InitBattleType();//设置场景类型
                        // Replays always use the full loading panel and clear the seamless chain.
                        isWeiMian = false;
                        LastIsWeiMain = false;

                        // Marked offline so RequestEnterScene skips the server enter-scene
                        // request.
                        TianyuNetManage.Instance.IsNet = false;
                        BattleRun.ReloadScene();
                        EnterLoadingScene();
                    }
                }
                catch (Exception exception)
                {
                    // Any failure after the client exists disposes it and logs the stack trace.
                    www.Dispose();
                    Debugger.LogError("View Battle is Error=" + exception.StackTrace);
                }
            }
            catch (Exception ex)
            {
                Debugger.LogException(ex);
            }
        }
    }

    /// <summary>
    /// 释放所有场景数据
    /// </summary>
    public void ReleaseAllSceneData()
    {
        // Tears down per-scene state across managers: unpauses, restores speed, saves the actor,
        // clears battle and HUD managers, story, sound and the asset cache. Used by scene changes,
        // replays and both logout paths.
        Debugger.Log("释放进度1");
        // Switches the asset loader to delete-only mode while resources are released.
        AssetBoundleLoader.loadState = AssetBoundleLoader.LoadState.OnlyDel;//释放资源
        // Unpausing and resetting time scale stop the next scene from starting paused or sped up.
        BattleRun.PauseClient = false;
        TimeScale(1f);
        Debugger.Log("释放进度2");
        if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
        {
            // Actor properties are saved before BattleRun.Clear removes the actor.
            UserDatas.SaveActorProp(TianyuBattle.Instance.Actor.Info);
        }
        // The Lua UI close is skipped when the project starts directly in BattleRun.
        if (ProjectSetting.IsStartWithBattleRun == false)
        {
            luaFunction.Instance.doLuaFunction("CloseUiByTag", UITAG.GetTag("GameUiCommonDead"));
        }

        Time.timeScale = 1f;
        if (BattleRun != null)
            BattleRun.Clear();
        Debugger.Log("释放进度3");

        // Camera is reset before the HUD and map are cleared.
        CameraManager.Instance.ResetCamera();

        // 隐藏弹出框
        PopupBox.Instance.Hide(true);

        HudManager.Instance.Clear();

        //小地图
        MapUI.GetInstance().Clear();
        BattleInfoBarU.Clear();
        BubbleTalkInfo.Clear();
        BattleNumberBarU.Clear();
        NpcInteractBarU.Clear();
        Debugger.Log("释放进度4");

        TreasureBar.Clear();
        SOSInteractBarU.Clear();
        GameAlertManager.Instance.Clear();

        StoryPlayer.GetInstance().Release();
        StoryManager.ClearLayer();
        Debugger.Log("释放进度5");

        //释放音效资源
        TianyuSoundManager.GetTianyuInstance().CleanResourceMap(true, false);
        Debugger.Log("释放音效完成");
        AssetBoundleLoader.CleanCache();

        //隐藏COME显示
        ComboInfo.instance.ShowCombo(false);
        Debugger.Log("释放进度6");

        // Target info and the kept skill buttons belong to the old scene's targets, so they are
        // cleared too.
        if (HudManager.Instance != null)
        {
            HudManager.Instance.TargetInfo.ShowInfo(false);
            HudManager.Instance.TargetInfo.RemoveTarget();

            // 清除技能按钮锁定列表
            HudManager.Instance.SkillBar.ClearKeep();
        }
        Debugger.Log("释放进度7");

        BattleStoryManager.GetInstance().Clear();
        Debugger.Log("释放进度8");

		GameGlobal.Instance.FGCtrl.Clear();
    }
    #endregion
    /// <summary>
    /// 加载回调
    /// </summary>
    /// <param name="process"></param>
    void OnLoadingProcessChange(float process)
	{
		// Progress callback from BattleRun: updates the C# panel and, for PvP-style types, closes
		// it and forwards the value to Lua.
		if (mLoadingUI != null)
		{
			mLoadingUI.SetPercent(process);
		}

        // Same six types as in EnterLoadingScene; the panel is closed again on each progress tick.
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.TRYING ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_PVP || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Moba_Net || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)
		{
			CloseLoading();

			luaFunction.Instance.doLuaFunction("setLoadingValue", process);
		}
	}

    private void OnRequestEnterScene()
    {
        // Hooked to BattleRun.OnRequestEnterScene by the BattleRun property when BattleRun is
        // first found.
        RequestEnterScene();
    }

    /// <summary>
    /// Asks the server to enter the loaded scene, only when networked, not started directly in
    /// BattleRun and not in BattleRun's mIsDingHao state; otherwise it only logs.
    /// </summary>
    private void RequestEnterScene()
    {
        //  Load Over
        if (TianyuNetManage.Instance.IsNet && !ProjectSetting.IsStartWithBattleRun && !BattleRun.mIsDingHao)
        {

            Debugger.Log("请求进入场景");
            TianyuNetManage.Instance.NetClient.LoginHandler.Request_EnterScene((EnterSceneResponse msg) =>
            {

                if (null != msg)
                {
                    // Code 200 stores the instance id and line index and shows the line on the
                    // small map; other codes are only logged.
                    if (msg.s2c_code == 200)
                    {
                        Debugger.Log("收到请求进入场景回调");
                        SceneInstanceId = msg.s2c_instanceId;
                        LineIndex = msg.s2c_lineIndex;
                        HudManager.Instance.SmallMap.SetLine(LineIndex);
                    }
                    else
                    {
                        Debugger.LogError("EnterScene cb errorcode =" + msg.s2c_code);
                    }
                }
                else
                {
                    // A null response shows a confirm box: confirm retries this request, cancel
                    // clears the login flags and runs ExitGame. Both close the power-saving timer.
                    string msgerr = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "ENTERSCENEERROR");

                    PopupBox.Instance.ShowConfirmAlert(msgerr, () =>
                    {
                        this.RequestEnterScene();
                        PowerSaving.Instance.closeTimer();
                    }, () =>
                    {
                        GameSceneMgr.Instance.isBindOutLogin = false;
                        TianyuNetManage.Instance.mLoginReconnect = true;
                        TianyuNetManage.Instance.mClickReconnect = false;
                        GameSceneMgr.Instance.ExitGame();
                        PowerSaving.Instance.closeTimer();
                    });
                }
            },
            (erroraction) =>
            {
                // Transport errors are only logged; no retry is offered.
                Debugger.LogError(erroraction.Message + "\n" + erroraction.StackTrace);
            }
            );
        }
        else
        {
            Debugger.Log("单机模式进入场景请求完成");
        }
    }

    /// <summary>
    /// Shows a Lua UI by tag after hiding cached C# UI and the hero panel; targ also adds the
    /// ladder target. The main camera is enabled before the UI opens.
    /// </summary>
    void openlua(string tag,bool targ)
    {
        //重进游戏关闭UI状态改变为lua  
        NewUGuiManger.Instance.SetCacheVisible(false);
        HudManager.Instance.HeroInfo.Hide(false);
        if (targ)
        {

            TianyuBattle.Instance.AddTiantiTarget();
        }
        GameObject.Find("MainCamera").GetComponent<Camera>().enabled = true;
        luaFunction.Instance.doLuaFunction("OpenUI", UITAG.GetTag(tag));
    }
    public void OnLoadingComplete()
    {
        // Completion callback from BattleRun, routed by the loading style chosen in
        // StartChangeScene.
        Debugger.Log("OnLoadingComplete");
        if (isWeiMian)
        {
            WeiMianLoadingComplate();
        }
        else
        {
            DoLoadingComplate();
        }
        // The full panel is hidden in both branches, including the seamless one.
        LoadingUI.Instance.Visible = false;
    }

    /// <summary>
    /// True once this scene's ready request is sent; reset in StartChangeScene1.
    /// </summary>
    private bool m_PvPReady = false;
    /// <summary>
    /// Runs after the new scene loads and restores HUD, battle and scene-type UI. For PvP-style
    /// scenes it runs twice: the first call only reports ready, and the second comes from the
    /// all-ready push.
    /// </summary>
    public void DoLoadingComplate()
    {
        InnerUpdateUI.Instance.StartUpdate(false);
        Stopwatch sw = new Stopwatch();
        sw.Start();
        // Trace: in a PVP scene the first call sees m_PvPReady false, sends the request and
        // returns. The push with all_ready 1 calls again, m_PvPReady is now true, and the full
        // setup runs.
        if (!m_PvPReady && (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.TRYING ||
			 DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_PVP || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Moba_Net || 
             DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH))
        {
            UnityEngine.Debug.Log("pvpPlayerReadyRequest-----------------");
            m_PvPReady = true;
            // The response is ignored; completion depends only on the push handler registered in
            // InitNetWork.
            TianyuNetManage.Instance.NetClient.GameSocket.pvpHandler.pvpPlayerReadyRequest((p, k) =>
            {

            });
            return;
        }

        Debugger.Log("切换场景加载完成");
        // Real time is used so the measurement is not affected by timeScale.
        float curTime = Time.realtimeSinceStartup;

        if (BattleRun != null)
        {
            // Unhooked so later BattleRun callbacks do not reach this manager until
            // EnterLoadingScene hooks them again.
            BattleRun.OnLoadingProcessChange = null;
            BattleRun.OnLoadingComplete = null;
        }
        GameObject cameraObj = GameObject.Find("MainCamera");
        if (cameraObj != null)
            cameraObj.GetComponent<Camera>().enabled = true;

        StoryPlayer.GetInstance().Release();

        //相机不再聚焦英雄快速移动
        BattleCamera.mRunCamera = true;
        HudManager.Instance.HideAllHud(false);
        HudManager.Instance.TargetInfo.Hide(true);
        HudManager.Instance.MainMenuInfo.RefreshMenu(true);
        HudManager.Instance.MainMenuInfo.RefreshModuleTarget();
        AutoTaskHelper.Instance.Dispose();
        TianyuBattle.Instance.ChangeCityOrBattle();
        TianyuBattle.Instance.SetInterruptUnitSynchronization(false);
        TianyuBattle.Instance.FBStart();
        TianyuBattle.Instance.ShowTempBagPack();
        HudManager.Instance.CanClickUI(true);

        if (!ProjectSetting.IsStartWithBattleRun)
        {
            HudManager.Instance.initLadderBattle();
        }
        HudManager.Instance.HeroInfo.SetHeadIcon();

        TianyuBattle.Instance.SceneEffect();
        // ShowGuard mirrors the static IsShowMonsterGuard setting.
        if (TianyuBattle.IsShowMonsterGuard)
        {
            TianyuBattle.Instance.ShowGuard = true;
        }
        else
        {
            TianyuBattle.Instance.ShowGuard = false;
        }

        // isFam is true only for the two Fam_Local types.
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp)
        {
            DataMgr.Instance.UserData.isFam = true;
        }
        else
        {
            DataMgr.Instance.UserData.isFam = false;
        }

        // These scene types start simulated experience; all others clear its data.
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ShiJian ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ShiJian_Local ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ShiJian_Local_WeiMian || 
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Moba_Local || 
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.CaiHong
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.MiJIng 
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.HeroShiLian 
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.HeroShiLian_New
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ShiJian_New
            )
        {
            HudManager.Instance.expManager.initSimulateExp();
        }
        else
        {
            HudManager.Instance.expManager.clearSimulateData();
        }

        // Marked complete here, before the later UI steps below run.
        isLoadingComplate = true;
        TianyuBattle.Instance.GuideArriveMap();

        TianyuBattle.Instance.InitStoryGameObject();

        BattleAlertManager.Instance.Enable = true;
        FloatingTipsU.Instance.Enable = true;
        // The black screen is shown immediately when the scene's start@ script is cached and run,
        // but not after a seamless load.
        if (TianyuBattle.Instance.DoCacheScript("start@") && isWeiMian == false)
        {
            new ShowBlackScreenAnimationAction() { isImmediate = true }.OnStart(null);
        }

        // UserData.isNwbee switches the scene into dream mode.
        if (DataMgr.Instance.UserData.isNwbee)
        {
            DreamOperate();
        }

        // A first entry into a city uses the entry camera; otherwise the actor's bar is shown,
        // except in replays, which have no bar.
        if (TianyuBattle.IsCity && TianyuBattle.Instance.FirstEntryScene())
        {
            TianyuBattle.Instance.DoFirstEntrySceneCamera(true);
        }
        else
        {
            if (DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Local_Replay &&
                DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Local_TeamReplay)
            {               
                TianyuBattle.Instance.Actor.ShowBar(true);             
            }
            if (!ProjectSetting.IsStartWithBattleRun)
            {
                luaFunction.Instance.doLuaFunction("CheckPetTalk", 1100);
            }
        }

        // Returning to a city re-shows popups that ReleaseAllSceneData hid and lets the auto-task
        // helper continue.
        if (TianyuBattle.IsCity)
        {
            PopupBox.Instance.Hide(false);

            AutoTaskHelper.Instance.OnChangeToCityComplete();
        }

        HudManager.Instance.MainMenuInfo.openFunctionUI();

        checkRechargeOrder();

        DataMgr.Instance.UserData.CheckSeek();

        TianyuBattle.Instance.CloseUIDoStory();
        TianyuBattle.Instance.DoNoviceGuideCache();

        TianyuBattle.Instance.GetNextTreasureMap();

        // Closed again here in case a path above reopened it.
        CloseLoading();

        // Consumes any UI queued in NextOpenUI.
        OpenNextUI();
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            if (DataMgr.Instance.UserData.IsFristLogin)
            {
                DataMgr.Instance.UserData.IsFristLogin = false;
                luaFunction.Instance.doLuaFunction("CheckIconTime");
            }
        }

        // Elapsed seconds since curTime was read above.
        curTime = Time.realtimeSinceStartup - curTime;

        Debugger.Log("地图初始化数据耗时---------" + curTime);
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            // Outside cities, Lua closes UI not needed in the scene.
            if(TianyuBattle.IsCity == false)       //场景主界面UI弹出放在关闭不需要的UI后
            {
                luaFunction.Instance.doLuaFunction("CloseSomeUI");
            }
        }

        Debugger.Log("加载地图---------" + DataMgr.Instance.UserData.mSceneType);

        // Child UI of a still-visible PvP result UI is closed before scene-specific UI opens.
        NewUGui luaui = null;
        NewUGuiManger.Instance.TryGetCacheUi(UITAG.GetTag("GameUIPvpResult"), out luaui);
        if (luaui != null && luaui.Visible == true)
        {
            luaui.CloseChildUi();
        }

        // Branches test the current scene type first; the later ones test the previous type
        // (mlastSceneType) when arriving in a city, to reopen the UI the player came from.
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP
			|| DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE
			|| DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.TRYING
			|| DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.GUILD_PVP
			|| DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)
        {
            // For these PvP types the result UI is opened through openlua, which enables the main
            // camera.
            openlua("GameUIPvpResult", false);
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay)
        {
            openlua("GameUIPvpResult", false);

            // Replays additionally call the Lua function setHuiFang.
            luaFunction.Instance.doLuaFunction("setHuiFang");//观看回放显示导演模式图标
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_TeamReplay)
        {
            luaFunction.Instance.doLuaFunction("OpenUI", UITAG.GetTag("GameUIWatchBattle"));
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Moba_Net)
        {
            luaFunction.Instance.doLuaFunction("CloseUiByTag", UITAG.GetTag("GameUIPvpVsLoading"));
            HudManager.Instance.HeroInfo.Hide(false);       
            TianyuBattle.Instance.InitUI();
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.MiJIng)
        {
            TianyuBattle.Instance.InitUI();
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local)
        {
            openlua("GameUIFam", false);
            HudManager.Instance.HideAllHud(false);
            HudManager.Instance.HeroInfo.Hide(false);
            HudManager.Instance.ShowMainMenu(true);
            HudManager.Instance.SmallMap.Visible = true;
            HudManager.Instance.VisibleRocker(false);
        }
        else if(DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.CrazyAnswer)
        {
            // Both CrazyAnswer types start the Lua CaiCaiCaiBegin flow and hide all HUD, the
            // experience bar and the small map.
            luaFunction.Instance.doLuaFunction("CaiCaiCaiBegin");
            HudManager.Instance.HideAllHud(true);
            HudManager.Instance.expManager.Visible = false;
            if (HudManager.Instance.CloseHud != null)
            {
                HudManager.Instance.CloseHud.Clear();
            }
            HudManager.Instance.SmallMap.Visible = false;
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.CrazyAnswer_Local)
        {
            luaFunction.Instance.doLuaFunction("CaiCaiCaiBegin");
            HudManager.Instance.HideAllHud(true);
            HudManager.Instance.expManager.Visible = false;
            if (HudManager.Instance.CloseHud != null)
            {
                HudManager.Instance.CloseHud.Clear();
            }
            HudManager.Instance.SmallMap.Visible = false;
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.MARRY_SPACE)
        {
            HudManager.Instance.HideAllHud(false);
            HudManager.Instance.expManager.Visible = true;
            if (HudManager.Instance.CloseHud != null)
            {
                HudManager.Instance.CloseHud.Clear();
            }
            HudManager.Instance.SmallMap.Visible = true;
            luaFunction.Instance.doLuaFunction("OpenUI", UITAG.GetTag("GameUIMarryMain"));
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.NET_PVP_96 || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.NET_PVP_97
            || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.YeWaiShiJianPK)
        {
            TianyuBattle.Instance.InitUI();            
        }
        else if (DataMgr.Instance.UserData.mlastSceneType == PublicConst.SceneType.LADDER && TianyuBattle.IsCity)
        {
            GotoUI.GotoUiWithTag(UITAG.GetTag("GameUISkyLadder"),0);
        }
        else if (DataMgr.Instance.UserData.mlastSceneType == PublicConst.SceneType.PVP && TianyuBattle.IsCity)
        {
            // pvpType 1 opens GameUIPvpDanRen, 2 and 3 open GameUIPvpDuoRen with that number as
            // parameter, 100 opens GameUILeagueMatch; other values open nothing.
            if (DataMgr.Instance.UserData.pvpType == 1)
            {
                GotoUI.GotoUiWithTag(UITAG.GetTag("GameUIPvpDanRen"),0);
            }
            else if (DataMgr.Instance.UserData.pvpType == 2)
            {
                GotoUI.GotoUiWithTag(UITAG.GetTag("GameUIPvpDuoRen"), 2);
            }
            else if (DataMgr.Instance.UserData.pvpType == 3)
            {
                GotoUI.GotoUiWithTag(UITAG.GetTag("GameUIPvpDuoRen"), 3);
            }
            else if (DataMgr.Instance.UserData.pvpType == 100)
            {
                GotoUI.GotoUiWithTag(UITAG.GetTag("GameUILeagueMatch"), 0);
            }
        }
        else if (DataMgr.Instance.UserData.mlastSceneType == PublicConst.SceneType.Dungeon_Team && TianyuBattle.IsCity)
        {
            NewUGui uif = null;
            NewUGuiManger.Instance.TryGetCacheUi(UITAG.GetTag("GameUIBagPack"), out uif);

            NewUGui uifAuc = null;
            NewUGuiManger.Instance.TryGetCacheUi(UITAG.GetTag("GameUIAuctionHouseMain"), out uifAuc);


            // The gate map opens only when neither the bag nor the auction house is visible, so it
            // does not cover them.
            bool isOpen = true;
            if (uif != null && uif.Visible)
            {
                isOpen = false;
            }
            if (uifAuc != null && uifAuc.Visible)
            {
                isOpen = false;
            }

            if (isOpen)
            {
                luaFunction.Instance.doLuaFunction("CloseNotMainUi");
                luaFunction.Instance.doLuaFunction("GateMap_Load", UITAG.GetTag("Fuben_Team"));
            }            
        }
        else if (DataMgr.Instance.UserData.mlastSceneType == PublicConst.SceneType.MoKu && TianyuBattle.IsCity)
        {
            NewUGui uif = null;
            NewUGuiManger.Instance.TryGetCacheUi(UITAG.GetTag("GameUIBagPack"), out uif);

            NewUGui uifAuc = null;
            NewUGuiManger.Instance.TryGetCacheUi(UITAG.GetTag("GameUIAuctionHouseMain"), out uifAuc);


            bool isOpen = true;
            if (uif != null && uif.Visible)
            {
                isOpen = false;
            }
            if (uifAuc != null && uifAuc.Visible)
            {
                isOpen = false;
            }
            // mokuType 1 opens the gate map and 2 the team UI, each only when isOpen is true; the
            // value is reset to 0 afterwards so it applies once.
            if (DataMgr.Instance.UserData.mokuType == 1)
            {
                if (isOpen)
                {
                    luaFunction.Instance.doLuaFunction("CloseNotMainUi");
                    GotoUI.GotoUiWithTag(UITAG.GetTag("GateMap_Load"), 1);
                }
            }
            else if (DataMgr.Instance.UserData.mokuType == 2)
            {
                if (isOpen)
                {
                    luaFunction.Instance.doLuaFunction("CloseNotMainUi");
                    GotoUI.GotoUiWithTag(UITAG.GetTag("Moku_Team"), 0);
                }

            }
            DataMgr.Instance.UserData.mokuType = 0;
        }
        else if (DataMgr.Instance.UserData.mlastSceneType == PublicConst.SceneType.Local_TeamReplay && TianyuBattle.IsCity)
        {
            luaFunction.Instance.doLuaFunction("OpenUI", UITAG.GetTag("Fuben_Team"));
            luaFunction.Instance.doLuaFunction("OpenUI", UITAG.GetTag("GameUIFuben_luxiang"));
        }
        luaFunction.Instance.doLuaFunction("UpdateGuard");      // luajit新版
        // Recorded last, so the next load's previous-type branches see this scene.
        DataMgr.Instance.UserData.mlastSceneType = DataMgr.Instance.UserData.mSceneType;

        sw.Stop();
        // Milliseconds divided by 1000, logged as seconds.
        Debugger.LogWarning("场景loading完关闭耗时" + (sw.ElapsedMilliseconds/1000f));
    }

    /// <summary>
    /// Asks Lua to check pending orders, never when started directly in BattleRun. The first branch
    /// runs when network and recharge flags are both set; the second runs once after check_flat was
    /// cleared, so both can run in one call.
    /// </summary>
    public void checkRechargeOrder()
    {
        if (ProjectSetting.IsStartWithBattleRun) return;

        if(ProjectSetting.network_flag && ProjectSetting.recharge_flag)
        {
            luaFunction.Instance.doLuaFunction("checkOrder");
        }

        // 从切换场景切到登录界面后，需要重新查询本轮订单
        if(!ProjectSetting.check_flat)
        {
            luaFunction.Instance.doLuaFunction("checkOrder");
            ProjectSetting.check_flat = true;
        }
    }
    /// <summary>
    /// 梦境场景
    /// </summary>
    public void DreamOperate()
    {
        // Marks the dream scene, shows the close HUD, adds the camera fade, hides chat through Lua
        // unless started in BattleRun, and sets up the dream camera.
        isDreamScene = true;
        HudManager.Instance.CloseHud.Show();
        iTween.CameraFadeAdd();
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("ShowChat", false);
        }

        if (TianyuBattle.Instance != null)
        {
            TianyuBattle.Instance.InitDreamCamera();
        }

    }
    //当前所有的UI界面 
    public void HideScene(bool isHide)
    {
        // A mask of 0 draws nothing; false restores the mask captured when the camera was first
        // found.
        if (SceneCamera != null)
            SceneCamera.cullingMask = isHide ? 0 : mSceneCameraCullingMask;
    }
    #region 网络
    /// <summary>
    /// Sets up the network client and subscribes this manager. The kick flag is cleared so the kick
    /// push is registered again on the new connection.
    /// </summary>
    public void InitNetWork()
    {
        isInitKickPush = false;
        TianyuNetManage.Instance.InitNetWork();
        TianyuNetManage.Instance.NetClient.GameSocket.RequestStartEvent += this.RequestStart;
        TianyuNetManage.Instance.NetClient.GameSocket.RequestEndEvent += this.RequestEnd;
        TianyuNetManage.Instance.AttachObserver(this);
        TianyuNetManage.Instance.NetClient.InitCodec();
        // On a socket error the waiting indicator and loading panel are closed and isNetError is
        // set.
        TianyuNetManage.Instance.NetClient.GameSocket.OnError += (ex) =>
        {
            GameAlertManager.Instance.ShowLoading(false);
            isNetError = true;
            Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            GameSceneMgr.Instance.CloseLoading();
        };

        // Finishes a PvP-style load when the server reports all players ready; see
        // DoLoadingComplate.
        TianyuNetManage.Instance.NetClient.GameSocket.pvpHandler.onPvpPlayerReadyPush((cd) =>
        {
            if (cd.all_ready == 1) DoLoadingComplate();
        });
    }

    /// <summary>
    /// 请求回调开始（显示等待提示）
    /// </summary>
    public void RequestStart(string route, object opt)
    {
        // Hooked to RequestStartEvent; the first request after InitNetWork registers the kick
        // push.
        InitKickPush();//连接成功才初始化kick协议
        bool isWaiting = true;

        // Requests show a waiting indicator unless their PackExtData turns it off.
        if (opt != null && opt is TianyuNetManage.PackExtData)
        {
            isWaiting = (opt as TianyuNetManage.PackExtData).IsWaiting;
        }

        if (isWaiting)
        {
            // The indicator has a 15-second limit, after which a localized timeout notice is
            // shown.
            GameAlertManager.Instance.ShowLoading(true, false, 15f, () =>
            {
                string text = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.PUBLICCFG, "timeout");
                GameAlertManager.Instance.ShowNotify(text);
            });
        }
    }
    /// <summary>
    /// Hooked to RequestEndEvent: hides the waiting indicator and reports errors unless PackExtData
    /// turns either off.
    /// </summary>
    public void RequestEnd(string msg, PomeloException exp, object rep, object opt)
    {
        bool isWaiting = true;
        bool isShowError = true;

        if (opt != null && opt is TianyuNetManage.PackExtData)
        {
            isWaiting = (opt as TianyuNetManage.PackExtData).IsWaiting;
            isShowError = (opt as TianyuNetManage.PackExtData).IsShowError;
        }

        if (isWaiting)
        {
            GameAlertManager.Instance.ShowLoading(false);
        }

        // On an error the loading panel is also closed, so a server push that starts a battle is
        // not held behind it.
        if (null != exp && isShowError)
        {
            GameAlertManager.Instance.ShowLoading(false);
            GameSceneMgr.Instance.CloseLoading();//防止服务器推送战斗开始时客户端未及时跳转

            // Code 500 shows the server message as a floating tip, or route plus "Code:500" when
            // the message is empty; other codes are only logged.
            if (exp.Code == 500)
            {
                if (string.IsNullOrEmpty(exp.Message))
                {
                    GameAlertManager.Instance.ShowNotify(msg + "Code:500");
                }
                else
                {
                    FloatingTipsU.Instance.ShowFloatingTips(exp.Message);
                }
            }
            else
            {
                string errMsg = @"Code: " + exp.Code + "\n" + exp.Message;
                UnityEngine.Debug.Log(errMsg);
            }
        }
    }

    /// <summary>
    /// 接受kick玩家协议
    /// </summary>
    public bool isInitKickPush = false;
    /// <summary>
    /// Registers the kick handler once per InitNetWork. Values of s2c_isFromGm other than 0 and 1
    /// set no flag.
    /// </summary>
    public void InitKickPush()
    {
        if (!isInitKickPush)
        {
            isInitKickPush = true;
            TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.onKickPush(delegate (KickPush cb)
            {
                if (cb.s2c_isFromGm == 0)
                {
                    GameSceneMgr.Instance.isOutLogin = true;
                    GameSceneMgr.Instance.mReconnectStr = ConfigMgr.Instance.GameCfg.GetTextByKey(GameConfig.Type.LocalText, "OHTERLOGIN");
                }
                else if (cb.s2c_isFromGm == 1)
                {
                    GameSceneMgr.Instance.isGMKick = true;
                }
            });
        }
    }

    /// <summary>
    /// Reloads the current scene in reconnect mode: seamless overlay, networked, and no pause at
    /// completion.
    /// </summary>
    public void ReConnect()
    {
        TianyuNetManage.Instance.IsNet = true;
        StartChangeScene(DataMgr.Instance.UserData.SceneId, (int)DataMgr.Instance.UserData.mSceneType,false, true);
    }

    /// <summary>
    /// Logs out to the Login scene: unhooks BattleRun and socket events, releases scene data,
    /// closes all Lua UI, clears player data and managers, ends voice, then loads "Login"
    /// asynchronously.
    /// </summary>
    public void ExitGame()
    {
        UpdateUI.Instance.isInBattleRun = false;
        if (BattleRun != null)
        {
            // Unhooked so a BattleRun still loading cannot send an enter-scene request after
            // logout.
            BattleRun.OnRequestEnterScene = null;
        }
        PowerSaving.Instance.closeTimer();
        isWeiMian = false;
        GameAlertManager.Instance.ShowLoading(false);
        TianyuNetManage.Instance.IsNet = true;
        TianyuNetManage.Instance.mIsFromReconnect = true;
        // Removing the handlers pairs with the += in InitNetWork, so a later InitNetWork does not
        // subscribe them twice.
        TianyuNetManage.Instance.NetClient.GameSocket.RequestStartEvent -= this.RequestStart;
        TianyuNetManage.Instance.NetClient.GameSocket.RequestEndEvent -= this.RequestEnd;
        AutoTaskHelper.Instance.Dispose();
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.ResetCamera();
        }
        StoryPlayer.GetInstance().Release();
        BattleStoryManager.GetInstance().Release();
        // Scene data is released before DataMgr.Clear, because ReleaseAllSceneData saves actor
        // properties through UserDatas.
        ReleaseAllSceneData();
        NewUGuiManger.Instance.CloseAllLuaUi();
        luaFunction.Instance.doLuaFunction("CloseNotMainUi");
        NewUGuiManger.Instance.SetCacheVisible(false);
        DataMgr.Instance.Clear();
        BarManager.Instance.Clear();
        MapUI.GetInstance().Release();
        HudManager.Instance.Release();
        BattleAlertManager.Instance.Dispose();
        BattleClientData.Instance.ClearData();       
        FloatingTipsU.Instance.Dispose();
        GCloudVoiceMgr.Instance.destoryComlete();

        ProjectSetting.SetGameSetting(14, 0);
        SceneManager.LoadSceneAsync("Login");

        CloseLoading();
    }

    /// <summary>
    /// Performs the same teardown as ExitGame but does not close the power-saving timer, close all
    /// Lua UI, destroy voice or load the Login scene.
    /// </summary>
    public void xiaobao()
    {
        UpdateUI.Instance.isInBattleRun = false;
        if (BattleRun != null)
        {
            BattleRun.OnRequestEnterScene = null;
        }
        isWeiMian = false;
        GameAlertManager.Instance.ShowLoading(false);
        TianyuNetManage.Instance.IsNet = true;
        TianyuNetManage.Instance.mIsFromReconnect = true;
        TianyuNetManage.Instance.NetClient.GameSocket.RequestStartEvent -= this.RequestStart;
        TianyuNetManage.Instance.NetClient.GameSocket.RequestEndEvent -= this.RequestEnd;
        NewUGuiManger.Instance.SetCacheVisible(false);
        AutoTaskHelper.Instance.Dispose();
        if (CameraManager.Instance != null)
        {
            CameraManager.Instance.ResetCamera();
        }
        StoryPlayer.GetInstance().Release();
        BattleStoryManager.GetInstance().Release();
        ReleaseAllSceneData();


        DataMgr.Instance.Clear();
        BarManager.Instance.Clear();
        MapUI.GetInstance().Release();
        HudManager.Instance.Release();
        BattleAlertManager.Instance.Dispose();
        BattleClientData.Instance.ClearData();
        FloatingTipsU.Instance.Dispose();

        ProjectSetting.SetGameSetting(14, 0);

        CloseLoading();


    }
    /// <summary>
    /// 网络连接成功建立回调
    /// </summary>
    public void OnConnectSuccess()
    {
        // Registered on each successful connection, so every change-area push from the server
        // reaches OnSceneChangeNotify.
        TianyuNetManage.Instance.NetClient.GameSocket.onChangeAreaPush(OnSceneChangeNotify);
    }

    public void OnDisConnect() { }

    /// <summary>
    /// UI tag and parameter queued for after the next load; 0 means nothing is queued.
    /// </summary>
    public int NextOpenUI = 0;
    public int NextOpenP = 0;
    private void OpenNextUI()
    {
        // The queued UI opens once, then both values are reset.
        if (NextOpenUI != 0)
        {
            GotoUI.GotoUiWithTag(NextOpenUI, NextOpenP);
            NextOpenUI = 0;
            NextOpenP = 0;
        }
    }
    /// <summary>
    /// Initializes the loading panel only when LoadingUI.Instance exists.
    /// </summary>
    public void initLoading()
    {
        if(null != mLoadingUI)
        {
            mLoadingUI.Init();
        }  
    }


    /// <summary>
    /// Reports false when there is no loading panel yet.
    /// </summary>
    public bool IsLoadingUIInitOver()
    {
        if (null == mLoadingUI)
        {
            return false;
        }

        return mLoadingUI.IsInitOver;
    }

    public void setLoadingPercent(float percent)
    {
    }

    public void RestLoad()
    {
    }
   
    /// <summary>
    /// Registers a load with the loading panel; it is dropped when no panel exists.
    /// </summary>
    public void Addload(LoadingInterface loadface)
    {
        if (null != mLoadingUI)
        {
            mLoadingUI.AddLoad(loadface);
        }
    }

    #endregion

}
