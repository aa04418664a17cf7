/*
 * Acts as the game's persistent entry component. On Awake it registers itself as the static
 * instance, loads the language texts into the game config, sets up logging, the drivers, the audio
 * listener, sound, FPS and debug components and the battle factory, and installs a default click
 * handler. Each frame it ticks battle, network, UI, voice and asset loading. Gameplay helpers are
 * ticked only in normal start mode and only after battle data is ready. MPQ setup starts through
 * initMPQInit, whose callback sets up project settings, the bundle loader, the UI camera and the
 * config. InitCallBack then adds the asset bundle manager and loads battle data.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Setting;
using CommonUnity3D.MFUnity;
using CommonUnity3D.MFUnity.DebugUtil;
using CommonUnity3D.MFUnity.LoadUtil;
using Debuger;
using MFUGUI;
using ResourceManager;
using Zaldara.Update;
using Pomelo.DotNetClient;
using System.Threading;
using CommonUI_Unity3D.Impl;
using UnityEngine;
using CommonAIClient.Unity.Battle;
using Base.Log;
using CommonLang.Log;
using CommonLang.Net;
using CommonUnity3D.UGUI;
using UnityEngine.EventSystems;
using Assets.Scripts.Game.GameMenu;

// ReSharper disable once CheckNamespace
//游戏入口
public class GameGlobal : MFMonoBehaviour
{
    /// <summary>
    /// 内存报警的次数，达到阈值时清除内存
    /// </summary>
    private int warningTime = 0;
    /// <summary>
    /// Assigned in Awake, so Instance returns null until this component has woken.
    /// </summary>
    private static GameGlobal _mInstance = null;
    /// <summary>
    /// Each asset's text is passed to InitWord with its position in this list as the index, so the
    /// order matters: the third asset becomes word set 2.
    /// </summary>
    public List<TextAsset> Lng = new List<TextAsset>();
    public List<Shader> ShaderlistShow = new List<Shader>();


    /// <summary>
    /// Static, and moved every frame to follow the scene camera.
    /// </summary>
    private static AudioListener mAudio;

    private FingerGesturesCtrl mFGCtrl;

    /// <summary>
    /// Set at the end of InitCompment so that any later call returns at once.
    /// </summary>
    private bool mInitFinish = false;

    private MFUnityDebug mfunitdebug;
    private FPSMono fpsdebug;

    /// <summary>
    /// Read from the bundle manager on every access rather than cached here.
    /// </summary>
    public List<Shader> shaderlist
    {
        get
        {
            return MFUnityAssetBundleManager.GetInstance().ShaderList;
        }
    }

    bool mIsInitBattleDataOver = false;
    public static GameGlobal Instance
    {
        get
        {
            return _mInstance;
        }
    }

    /// <summary>
    /// Adds the gesture component on first access and returns that same component afterwards.
    /// </summary>
    public FingerGesturesCtrl FGCtrl
    {
        get
        {
            if (this.mFGCtrl == null)
            {
                this.mFGCtrl = this.gameObject.AddComponent<FingerGesturesCtrl>();
            }
            return this.mFGCtrl;
        }
    }

    protected void Awake()
    {
        //IP6兼容
        IPUtil.IgnoreCheckIPv6 = true;
        _mInstance = this;
        // Keeps this object and every component added to it alive across scene loads.
        DontDestroyOnLoad(this);
        int indexLng = 0;
        foreach (TextAsset ta in Lng)
        {
            // The post-increment gives the first asset index 0.
            ConfigMgr.Instance.GameCfg.InitWord(indexLng++, ta.text);
        }
        GameConfig.IsInitWord = true;
        LoggerFactory.SetFactory(new UnityLogFactory());
        UnityDriver.SetDirver();
        new GameUpdateDriver();

        // Reuses an AudioListener already on the object and adds one only if none exists.
        mAudio = this.gameObject.GetComponent<AudioListener>();
        if (mAudio == null)
        {
            mAudio = this.gameObject.AddComponent<AudioListener>();
        }

        mAudio.transform.position = Vector3.zero;

        InitCompment(true);

        InitDebugCompment();

        new ZaldaraBattleFactory();

        // Replaces the static click handler with one that shows a floating tip, whose text is
        // looked up under the key "clickOut" in the PUBLICCFG table.
        DisplayNode.event_PointerClick2 = delegate(DisplayNode sender, PointerEventData touch)
        {
            FloatingTipsU.Instance.ShowFloatingTips(ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.PUBLICCFG, "clickOut"));
        };
    }

    // Update is called once per frame
    void Update()
    {
        BattleFactory.Instance.Update(Time.deltaTime);
        TianyuNetManage.Instance.Update(Time.deltaTime);

        InnerUpdateUI.Instance.OnUpdate();
        GCloudVoiceMgr.Instance.Update();

        // isInitBattleDataOver may be set from a worker thread, so these managers start ticking
        // only once battle data has finished loading, and never when the game starts straight into
        // battle.
        if ( !ProjectSetting.IsStartWithBattleRun && isInitBattleDataOver )
        {
            GameAlertManager.Instance.Update(Time.deltaTime);
            FloatingTipsU.Instance.Update(Time.deltaTime);
            CountDownMgr.Instance.Update(Time.deltaTime);
            RaycastHelper.Instance.Update(Time.deltaTime);
            AutoTaskHelper.Instance.Update(Time.deltaTime);
        }

        AssetBoundleLoader.Update(Time.deltaTime);


        // Sound is heard from the scene camera's position when there is one; otherwise the
        // listener goes back to the origin.
        if (mAudio != null)
        {
            if (GameSceneMgr.Instance != null && GameSceneMgr.Instance.SceneCamera != null)
                mAudio.gameObject.transform.position = GameSceneMgr.Instance.SceneCamera.transform.position;
            else
                mAudio.gameObject.transform.position = Vector3.zero;
        }

        if (!ProjectSetting.IsStartWithBattleRun && HudManager.Instance.MainMenuInfo != null)
        {
            HudManager.Instance.MainMenuInfo.UpdateTime();
        }
    }

    void LateUpdate()
    {
        NewLoadingUI.Instance.LateUpdate();
    }

    public void InitCompment(bool isLocal)
    {
        if (mInitFinish)
            return;
        ResourceMgr.Instance.Init();
        InitSoundCompment();
        InitFPSCompment();
        InitLua();
        mInitFinish = true;
    }

    public void initMPQInit(Action act)
    {
        InitMPQCompment(act);
    }

    /// <summary>
    /// Falls back to the "MFUGUI/Image" shader when the list is empty or when no name matches
    /// exactly. For example, asking for a name that is not in the list returns
    /// Shader.Find("MFUGUI/Image").
    /// </summary>
    public Shader getShader(string shadername)
    {
        if (shaderlist.Count == 0)
            return Shader.Find("MFUGUI/Image");

        foreach (Shader s in shaderlist)
        {
            if(s.name.Equals(shadername))
                return s;
        }

        return Shader.Find("MFUGUI/Image");
    }

    public void InitPlatformMgr()
    {
        this.gameObject.AddComponent<PlatformMgr>();
    }

    /// <summary>
    /// GameDebug.UseDebug is applied only when the component is newly added. A component that
    /// already exists keeps its state until setShowDebug runs.
    /// </summary>
    public void InitDebugCompment()
    {
        mfunitdebug = this.gameObject.GetComponent<MFUnityDebug>();
        if (mfunitdebug == null)
        {
            mfunitdebug = this.gameObject.AddComponent<MFUnityDebug>();
            mfunitdebug.enabled = GameDebug.UseDebug;
        }
    }

    void InitSoundCompment()
    {
        this.gameObject.AddComponent<SoundUtility>();
    }

    void InitFPSCompment()
    {
        fpsdebug = this.gameObject.GetComponent<FPSMono>();
        if (fpsdebug == null)
        {
            fpsdebug = this.gameObject.AddComponent<FPSMono>();
            fpsdebug.enabled = GameDebug.UseDebug;
        }
    }

    /// <summary>
    /// Reads the debug flag again and applies it to both debug components, skipping any that were
    /// never created.
    /// </summary>
    public void setShowDebug()
    {
        bool flag = GameDebug.UseDebug;
        if (mfunitdebug != null)
            mfunitdebug.enabled = flag;

        if (fpsdebug != null)
            fpsdebug.enabled = flag;
    }

    /// <summary>
    /// CreateMFUICamera works on this object, so the UI system is added to this same GameObject.
    /// </summary>
    void InitMFUICompment()
    {
        MFUISystem MFUIsys = CreateMFUICamera().gameObject.AddComponent<MFUISystem>();
        MFUIsys.InitDriver();
    }

    void InitMPQCompment(Action act)
    {
        Util.InitLoclMPQFileSystem(MPQCallBack, act);
    }

    void InitConfigCompment()
    {
        ConfigMgr config = ConfigMgr.Instance;
    }

    void InitPomeloClient()
    {
    }

    void InitMFUnityLoadCompment()
    {
        MFUnityAssetBundleLoader.SetLoadType(MFUnityAssetBundleLoader.MFUnityLoadType.localEditor);
        MFUnityABLoadAdapter.SetLoadRootPath("/StreamingAssets/Android");
    }

    /// <summary>
    /// Passed to the MPQ file system setup as its callback. Project settings are initialised first,
    /// then the bundle loader, the UI camera and the config.
    /// </summary>
    void MPQCallBack(string arg)
    {
        ProjectSetting.Init();
        InitMFUnityLoadCompment();
        InitMFUICompment();
        InitConfigCompment();
    }

    public bool isInitBattleDataOver
    {
        get { return mIsInitBattleDataOver; }
        set { mIsInitBattleDataOver = value; }
    }

    public void InitCallBack()
    {
        //创建一个异步加载器处理全局模块
        MFUnityAssetBundleManager AssetBoundleManager = this.gameObject.GetComponent<MFUnityAssetBundleManager>();
        if (AssetBoundleManager == null)
            this.gameObject.AddComponent<MFUnityAssetBundleManager>();


        // When starting straight into battle, the data loads on this thread and is ready before
        // the call returns. Otherwise a worker thread loads it, and Update holds back the
        // dependent managers until the flag is set.
        if ( ProjectSetting.IsStartWithBattleRun )
        {
            initBattleData();
        }
        else
        {
            Thread t = new Thread(initBattleData);
            t.Start();
        }

    }

    /// <summary>
    /// The flag is set only after InitInstance returns, so Update sees true only when loading has
    /// finished. A second call returns at once.
    /// </summary>
    void initBattleData()
    {

        if (isInitBattleDataOver)
        {
            return;
        }

        TianyuBattleSystem.InitInstance(true);
        isInitBattleDataOver = true;
    }

    /// <summary>
    /// Depth 2 makes this camera draw after cameras with a lower depth. Clearing only depth keeps
    /// their colour output. A culling mask of 0 means the camera draws no scene layers.
    /// </summary>
    private Camera CreateMFUICamera()
    {
        Camera cam = this.gameObject.GetComponent<Camera>();

        if (cam == null)
            cam = this.gameObject.AddComponent<Camera>();
        cam.depth = 2;
        cam.clearFlags = CameraClearFlags.Depth;
        cam.orthographic = true;
        cam.useOcclusionCulling = true;
        cam.cullingMask = 0;
        return cam;
    }

    public void InitLua()
    {
    }
    /// <summary>
    /// Counts warnings and on every third one clears the adapter cache and unloads unused bundles,
    /// then resets the count. Warnings 1 and 2 do nothing, warning 3 clears, and warning 4 counts
    /// as 1 again.
    /// </summary>
    public void MemoryWarning(string data)
    {
        Debug.Log("MemoryWarning======================");
        warningTime++;

        if (warningTime >= 3) {
            BattleFactory.Instance.GameObjectAdapter.ClearCache();
            MFUnityAssetBundleManager.GetInstance().UnloadUnusedAssets();

            warningTime = 0;
        }
    }

    /// <summary>
    /// Points the list shown in the inspector at the bundle manager's shader list.
    /// </summary>
    internal void initShader()
    {
        ShaderlistShow = shaderlist;
    }
}
