using System;
using System.Collections.Generic;
using UnityEngine;
using CommonAI.Zone;
using CommonAIClient.Client;
using CommonAI.ZoneClient;
using CommonLang;
using TianyuCommon.Plugins;
using Pomelo.DotNetClient;

public partial class TianyuBattle
{
    protected CommonAIClient.Client.AbstractBattle mBattle;
    private CommonLang.HashMap<System.Type, Action<ZoneEvent>> mZoneEvens = new CommonLang.HashMap<Type, Action<ZoneEvent>>();
    protected ScriptCommand mSc = new ScriptCommand();
    private List<uint> mZuZhuangs = new List<uint>();
    private string mQuitString = string.Empty;
    protected bool DoQuit = true;
    public const string METHOD = "@";
    public const float TRUEINT = 1f;
    public const string SHOWTIP = "showtip";
    public const string QIANGDI = "qiangdilaixi";
    public const string AISHOW = "aishowstate";
    public const string SCENEANI = "changjingdonghua";
    public const string TEAMTIP = "teamtip";
    public const string TEAMBOSS = "teamboss";
    public const string JIANGSHI = "Zombie_Win";

    public const string Moba_Score = "mobascore";
    public const string Moba_Kill = "mobakill";
    public const string Moba_Rebirth = "mobarebirth";
    public const string Moba_PentaKill = "mobapenta";
    public const string Moba_Terminate = "mobaterminate";
    public const string Moba_Building = "mobabuilding";
    public const string CaiCaiCai_Pos = "caicaicaipos";
    public const string CountDownTip = "countdown";
    public const string SetAutoFight = "SetAutoFight";
    public const string CountDownTime_String = "countdowntime";
    public const string CountDownTip_String = "countdowntip";


    private long mClientTime;
    private long mServerTime;
    private int mLastTime;
    bool mIsJudgeFirstCountDown;

    private TianyuCommon.Plugins.ChangeSceneEvent mChangeScene;
    public bool showTip_Up;
    public float showTipStep_Up;
    public bool showTip_Down;
    public float showTipStep_Down;
    private float TeamBossTime;

    #region
    public const float TipSetp1 = 1f;
    public const float TipSetp2 = 2f;
    public const float TipSetp3 = 3f;
    #endregion
    /// <summary>
    /// 构造函数,系统启动时被调用
    /// 在客户端启动时(第一次进入服务器)被初始化
    /// </summary>
    public TianyuBattle(CommonAIClient.Client.AbstractBattle client)
    {
        s_alloc_object_count.AddAndGet(1);
        s_active_object_count.AddAndGet(1);
        WeaponDataInited();
        gInstance = this;

        mBattle = client;
        BattleAlertManager.Instance.Enable = false;

        RegistAllZoneEvent();

        InitHandle();

        ClickTerrainEffect();

        //注册Event
        EventManager.Subscribe("Event.SeekPoint", OnRecvSeekPoint, true);

        if (!mPanel)
        {
            mPanel = GameObject.Find("UGUI_ROOT/Panel");
            ShowPanel(true);
        }
        sceneTouchHandler = new SceneTouchHandler();
        //注册手势事件
        sceneTouchHandler.OnUnitSelected += OnUnitSelected;
        sceneTouchHandler.OnMapTouch += OnMapTouch;

        sceneTouchHandler.OnPinchMoveEvent += OnPinchMoveEvent;
        sceneTouchHandler.OnPinchEndEvent += OnPinchEndEvent;
        ViewUnitLeft = null;
        IsReplay = false;
        IsSee = false;
    }

    private static CommonLang.Concurrent.AtomicInteger s_alloc_object_count = new CommonLang.Concurrent.AtomicInteger(0);
    private static CommonLang.Concurrent.AtomicInteger s_active_object_count = new CommonLang.Concurrent.AtomicInteger(0);

    private static TianyuBattle gInstance = null;

    /// <summary>
    /// 自动战斗
    /// </summary>
    public void AutoBattle(bool auto)
    {
        if(Actor != null)
        {
            Actor.SendUnitGuard(auto);
            Actor.ShowActorTowardEff(!auto);
        }
    }

    public bool canAutoBattle()
    {
        //城战场景关闭自动战斗按钮
        if (IsCity || Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
            return false;

        //BOSS用关闭自动战斗按钮
        if (HudManager.Instance != null && HudManager.Instance.CloseHud != null && !HudManager.Instance.CloseHud.isEnableAutoBattle())
            return false;

        if (Assets.Scripts.Setting.ProjectSetting.GetGameSetting(14) != 1) //按键控制类型
        {
            return false;
        }

        return true;
    }

    public void PauseBattle(bool pause)
    {
        mIsPause = pause;
    }

    public void OverBattle(bool over)
    {
        mIsOver = over;
    }

    public Vector3 ActorPos()
    {
        Vector3 pos = Vector3.zero;
        if(Actor != null)
        {
            pos.x = Actor.X;
            pos.y = Actor.Y;
            pos.z = Actor.Z;
        }
        return pos;
    }

    public byte ActorForce()
    {
        if (Actor != null)
            return Actor.Force;

        return 0;
    }

    public float ActorHeight()
    {
        float height = 0.0f;
        if (Actor != null)
            height = Actor.Info.BodyHeight;
        return height;
    }

    public bool IsHideDeadModel()
    {
        bool ret = false;
        if (mSceneData != null)
        {
            TianyuSceneProperties p = mSceneData.Properties as TianyuSceneProperties;
            if (p != null)
            {
                ret = p.HideModel;
            }
        }
        return ret;
    }

    public TianyuCommon.Plugins.TianyuUnitData.WeaponType mCurrentWeaponType = TianyuCommon.Plugins.TianyuUnitData.WeaponType.Unarmed;
    // weapon
    public static HashMap<TianyuCommon.Plugins.TianyuUnitData.WeaponType, List<WeaponChangeList>> FemaleWeaponList = new HashMap<TianyuUnitData.WeaponType, List<WeaponChangeList>>();

    public static HashMap<TianyuCommon.Plugins.TianyuUnitData.WeaponType, List<WeaponChangeList>> MaleWeaponList = new HashMap<TianyuCommon.Plugins.TianyuUnitData.WeaponType, List<WeaponChangeList>>();

    // camera
    public float CameraHeight = 9.5f;
    public float smoothTime = 0.3f;
    private Vector3 cameraVelocity = Vector3.zero;


    // reliveTeamer
    protected float mReliveTeamerTotalTime = 3.0f;





    #region event handler priority functions

    /// <summary>
    /// 向事件hashmap加入自定义的事件处理方法
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="action"></param>
    protected void RegistZoneEvent<T>(Action<T> action) where T : ZoneEvent
    {
        Type t = typeof(T);
        Action<ZoneEvent> tempAction = null;
        if (!this.mZoneEvens.TryGetValue(t, out tempAction))
            this.mZoneEvens.Add(t, delegate(ZoneEvent e)
            {
                action((T)e);
            });
    }

    /// <summary>
    /// 重写该方法，加入自定义的事件处理方法
    /// </summary>
    protected virtual void RegistAllZoneEvent()
    {
        this.RegistZoneEvent<PetTalkEvent>(ZoneEvent_PetTalkEvent);
        this.RegistZoneEvent<BubbleTalkEvent>(ZoneEvent_BubbleTalkEvent);
        this.RegistZoneEvent<SceneChatSystemEvent>(ZoneEvent_SceneChatSystemEvent);
        this.RegistZoneEvent<AddEffectEvent>(ZoneEvent_AddEffectEvent);
        this.RegistZoneEvent<DoScriptEvent>(ZoneEvent_DoScriptEvent);
        this.RegistZoneEvent<ScriptCommandEvent>(ZoneEvent_ScriptCommandEvent);
        this.RegistZoneEvent<LockActorEvent>(ZoneEvent_LockActorEvent);
        this.RegistZoneEvent<ChatEvent>(ZoneEvent_ChatEvent);

        this.RegistZoneEvent<LookAtEvent>(ZoneEvent_LookAtEvent);
        this.RegistZoneEvent<ChangeTimeScaleEvent>(ZoneEvent_ChangeTimeScaleEvent);
        this.RegistZoneEvent<SceneAlertEvent>(ZoneEvent_SceneAlertEvent);
        this.RegistZoneEvent<CameraMoveToEvent>(ZoneEvent_CameraMoveToEvent);
        this.RegistZoneEvent<CameraZoomToEvent>(ZoneEvent_CameraZoomToEvent);
        this.RegistZoneEvent<CameraRotateToEvent>(ZoneEvent_CameraRotateToEvent);
        this.RegistZoneEvent<CameraFocusUnitEvent>(ZoneEvent_CameraFocusUnitEvent);
        this.RegistZoneEvent<CameraResetEvent>(ZoneEvent_CameraResetEvent);
        this.RegistZoneEvent<CameraHoldEvent>(ZoneEvent_CameraHoldEvent);
        this.RegistZoneEvent<ChangeSceneEvent>(ZoneEvent_ChangeSceneEvent);
        this.RegistZoneEvent<PlaySoundEvent>(ZoneEvent_PlaySoundEvent);
    }

    protected virtual void ZoneEvent_LookAtEvent(LookAtEvent ev)
    {
        if (Actor != null)
        {
            uint unitId = 0;
            if (uint.TryParse(ev.target, out unitId))
            {
                HudManager.Instance.TargetLook.Look(Actor.ObjectID, unitId);
            }
            else
            {
                HudManager.Instance.TargetLook.Look(Actor.ObjectID, ev.x, ev.y);
            }
        }
    }

    protected virtual void ZoneEvent_ChangeTimeScaleEvent(ChangeTimeScaleEvent ev)
    {
        Time.timeScale = ev.TimeScalePct / 100f;
    }

    protected virtual void ZoneEvent_SceneAlertEvent(SceneAlertEvent ev)
    {
        BattleAlertManager.Instance.Show(ev.Message, ev.index);
    }
    protected virtual void ZoneEvent_CameraMoveToEvent(CameraMoveToEvent ev)
    {
        CameraManager.Instance.CameraMoveTo(new Vector2(ev.x, ev.y), ev.MoveSpeedSec);
    }

    protected virtual void ZoneEvent_CameraZoomToEvent(CameraZoomToEvent ev)
    {
        CameraManager.Instance.CameraZoomTo(ev.ZoomDistance, ev.ZoomSpeedSec);
    }
    protected virtual void ZoneEvent_CameraRotateToEvent(CameraRotateToEvent ev)
    {
        CameraManager.Instance.CameraRotateTo(ev.RotateAngle, ev.RotateSpeedSec);
    }
    protected virtual void ZoneEvent_CameraFocusUnitEvent(CameraFocusUnitEvent ev)
    {
        TianyuAIUnit unit = GetBattleObject(ev.ObjectID) as TianyuAIUnit;
        if (unit != null)
        {
            CameraManager.Instance.CameraFocusUnit(unit);
        }
    }
    protected virtual void ZoneEvent_CameraResetEvent(CameraResetEvent ev)
    {
        CameraManager.Instance.ResetCamera(true);
    }

    protected virtual void ZoneEvent_CameraHoldEvent(CameraHoldEvent ev)
    {
        CameraManager.Instance.CameraHold(ev.x, ev.y, ev.TimeMS/1000f);
    }

    protected virtual void ZoneEvent_ChangeSceneEvent(ChangeSceneEvent ev)
    {
        ChangeScene(ev);
    }

    protected virtual void ZoneEvent_PlaySoundEvent(PlaySoundEvent ev)
    {
        if(ev.objid == 0)
        {
            TianyuSoundManager.GetTianyuInstance().PlayBGM(ev.filename);
        }
        else
        {
            TianyuSoundManager.GetTianyuInstance().PlayVoice(ev.filename);
        }
    }

    protected virtual void ZoneEvent_PetTalkEvent(PetTalkEvent ev)
    {
        TianyuAICell p = null;
        if (GetAllUnits().TryGetValue(ev.PetObj, out p))
        {
            if(ev.TalkType != 0)
            {
                luaFunction.Instance.doLuaFunction("AddPetTalk", ev.TalkType, ev.Content);
            }

            if (p is TianyuAIPet && !Assets.Scripts.Game.Story.StoryPlayer.GetInstance().GetStoryIsRunnting() && !isDoFirstEntryScene() && GameSceneMgr.Instance.isLoadingComplate)
                (p as TianyuAIPet).AddBubbleTalkInfo(ev.Content, "0", 0, 3000, true);
        }
    }


    protected virtual void ZoneEvent_BubbleTalkEvent(BubbleTalkEvent ev)
    {
        if (ev.PauseBattle)
        {
            PauseBattle(true);
        }

        foreach (BubbleTalkEvent.TalkInfo infos in ev.TalkInfos)
        {
            AddBubbleTalk(infos);
        }
    }
    protected virtual void ZoneEvent_SceneChatSystemEvent(SceneChatSystemEvent ev)
    {
        bool flag = true;
        if (Instance != null && Instance.Actor != null)
        {
            if (ev.To == ChatMessageType.P2P && ev.ToPlayerUUID != Instance.Actor.PlayerUUID)
            {
                flag = false;
            }
            else if (ev.To == ChatMessageType.COUNTRY && ev.Force != Instance.Actor.Force)
            {
                flag = false;
            }
        }
        if (flag)
        {
            BattleAlertManager.Instance.Show(ev.Message, ev.index);
        }
    }
    protected virtual void ZoneEvent_AddEffectEvent(AddEffectEvent ev)
    {
        Vector2 pos = new Vector2(ev.x, ev.y);
        PlayEffectByDirection(ev.effect, pos, ev.direction);
    }

    protected virtual void ZoneEvent_DoScriptEvent(DoScriptEvent ev)
    {
        DoScriptEvent(ev.ScriptFileName);
    }

    protected virtual void ZoneEvent_ScriptCommandEvent(ScriptCommandEvent ev)
    {
        DoScriptCommandEvent(ev.message);
    }

    protected virtual void ZoneEvent_LockActorEvent(LockActorEvent ev)
    {
        OnLockActorEvent(ev);
    }

    protected virtual void ZoneEvent_ChatEvent(ChatEvent ev)
    {
        DoScriptCommandEvent(ev.Message);
    }

    private void DisposeEvent()
    {
        if (this.mZoneEvens != null)
        {
            this.mZoneEvens.Clear();
            this.mZoneEvens = null;
        }

        if (this.mSc != null)
        {
            this.mSc.Clear();
            this.mSc = null;
        }
    }

    private void DoObjectEvent_unitary(ObjectEvent e)
    {
        if (e is UnitGotInstanceItemEvent)
        {
            GetItem(e as UnitGotInstanceItemEvent);
        }
        else if (e is UnitDeadEvent)
        {
            OnUnitDead(e as UnitDeadEvent);
        }
        else if (e is TianyuCommon.Plugins.NewBubbleTalkEvent)
        {
            TianyuCommon.Plugins.NewBubbleTalkEvent nbte = (e as TianyuCommon.Plugins.NewBubbleTalkEvent);
            foreach (CommonAI.Zone.BubbleTalkEvent.TalkInfo talkInfo in nbte.TalkInfos)
            {
                AddBubbleTalk(talkInfo);
            }
        }

    }

    #endregion

    // 副本剧情中途播放动画
    public virtual void DoScriptCommandEvent(string message)
    {
        if (message.StartsWith("camera"))
        {
            string s = message.Substring(6);
            string[] arr = s.Split(':');
            int dreamCamera_time = int.Parse(arr[0]);
            string nextCamera = string.Empty;
            if (arr.Length > 1)
            {
                nextCamera = "Camera" + arr[1];
            }

            if (nextCamera != string.Empty)
            {
                iTween.CameraFadeTo(1, 1);
                doDreamCamera(true, nextCamera, dreamCamera_time, 1f);
            }
        }
        else if (message.StartsWith("changeCamera"))
        {
            string s = message.Substring(12);
            string[] arr = s.Split(':');
            int distance = int.Parse(arr[0]);
            bool isMain = bool.Parse(arr[1]);

            Debugger.Log(distance + "==" + isMain);
            CameraManager.Instance.ChangeMainCameraPos(distance, isMain);
        }
        else if (message.StartsWith("showskill"))//临时脚本控制技能是否可见
        {
            string s = message.Substring(9);
            string[] arrs = s.Split(':');
            int skillIndex = int.Parse(arrs[0]);
            bool isShow = bool.Parse(arrs[1]);

            if (skillIndex < 5)
                HudManager.Instance.SkillBar.ScriptShowSkill(skillIndex, isShow);
            else if (skillIndex == 5)
                HudManager.Instance.RollSkill.ScriptShowRollSkill(isShow);
        }
        else if (message.StartsWith("enableSkill"))//临时脚本控制技能是否可使用
        {
            string s = message.Substring(11);
            string[] arrs = s.Split(':');
            int skillIndex = int.Parse(arrs[0]);
            bool isSkillBtnEnabled = bool.Parse(arrs[1]);

            if (skillIndex < 5)
                HudManager.Instance.SkillBar.ScriptEnableSkill(skillIndex, isSkillBtnEnabled);
            else if (skillIndex == 5)
                HudManager.Instance.RollSkill.ScriptEnableRollSkill(isSkillBtnEnabled);
        }
        else if (message.StartsWith("bossKill"))
        {
            string s = message.Substring(8);
            uint bossId = uint.Parse(s);
            CameraManager.Instance.BossKillCamera(bossId);
        }
        else if (message.StartsWith("hideBossHP"))
        {
            string s = message.Substring(11);
            bool hide = bool.Parse(s);
            if (hide)
            {
                ClearTargetInfo();
                HudManager.Instance.TargetInfo.isDead = hide;
            }
        }
        else if (message.StartsWith("activeType"))
        {
            string s = message.Substring(11);
            string[] arrs = s.Split(':');
            string type = arrs[0];
            bool isActive = bool.Parse(arrs[1]);

            if (Actor.PlayerUUID.Equals(arrs[2]))
            {
                if (isActive)
                {
                    if (type.Equals("fish"))
                    {
                        mEventActiveType = PublicConst.EventActiveType.Fish;
                    }
                    else if(type.Equals("dig"))
                    {
                        mEventActiveType = PublicConst.EventActiveType.Dig;
                    }
                }
                else
                {
                    mEventActiveType = PublicConst.EventActiveType.None;
                }
            }
        }
        else if (message.StartsWith("sceneUIEff"))
        {
            string s = message.Substring(11);
            string[] arrs = s.Split(':');
            string effName = arrs[0];
            int timeMS = int.Parse(arrs[1]);
            float xPer = float.Parse(arrs[2]);
            float yPer = float.Parse(arrs[3]);
            string playerId = arrs[4];

            if (playerId.Equals(string.Empty) || Actor.PlayerUUID.Equals(playerId))
                Instance.PlayEditorUIEff(effName, timeMS, xPer, yPer);
        }
        else if (mSc.InitMessage(message))
        {
            switch (mSc.Method)
            {
                case SHOWTIP:
                    GameAlertManager.Instance.ShowNotify(mSc.Parameter_String[0]);
                    break;
                case QIANGDI:
                    GateMgr.Instance.ShowBossTip();
                    break;
                case SCENEANI:
                    SceneAnimationMgr.Instance.DoAnimation(mSc.Parameter[0]);
                    break;
                case TEAMTIP:
                    AddTeamTip(mSc.Parameter[0], mSc.Parameter[1], mSc.Parameter_String[0]);
                    break;

                case TEAMBOSS:
                    ShowTeamTime(mSc.Parameter[0]);
                    break;
                
                case CountDownTip:
                    //倒计时：气泡提示
                    if (mSc.Parameter.Count == 1 && mSc.Parameter_String.Count == 1)  { CountDownMgr.Instance.ShowCountDown(mSc.Parameter_String[0], mSc.Parameter[0]);}
                    break;
                case SetAutoFight:
#if UNITY_EDITOR
                    Debugger.Log("Set AutoFight:" + mSc.Parameter[0]);
#endif
                    if (mSc.Parameter.Count == 2)
                        GateMgr.Instance.AutoBattle(mSc.Parameter[0] == 1, mSc.Parameter[1] == 1);
                    break;
                case AISHOW:
                    if (mSc.Parameter.Count > 0 && mSc.Parameter[0] == 0)
                    {
                        TianyuAICell unit;
                        if (GetAllUnits().TryGetValue((uint)mSc.Parameter[1], out unit))
                        {
                            if (unit is TianyuAIUnit)
                            {
                                if ((unit as TianyuAIUnit).Properties.UMonsterType != TianyuUnitProperties.MonsterType.DRAMA_STORY)
                                {
                                    (unit as TianyuAIUnit).ShowFindActor(true);
                                }
                                if ((unit as TianyuAIUnit).Properties.SpecialAnimation_Birth > 0)
                                {
                                    (unit as TianyuAIUnit).DoZhuZhuang();
                                }
                            }
                        }
                    }
                    else
                    {
                        BubbleTalkEvent.TalkInfo btevent = new BubbleTalkEvent.TalkInfo();
                        btevent.TalkUnit = (uint)mSc.Parameter[1];
                        btevent.TalkActionType = "0";
                        btevent.TalkDelayTimeMS = 0;
                        btevent.TalkKeepTimeMS = 100;
                        switch (mSc.Parameter[0])  // 0是显示，1是淘跑，2是愤怒稍动，3是护救，4是冲锋，5是发狂
                        {
                            case 1:
                                btevent.TalkContent = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "qipao_taopao");
                                break;
                            case 2:
                                btevent.TalkContent = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "qipao_fennu");
                                TianyuAICell talker;
                                if (GetAllUnits().TryGetValue(btevent.TalkUnit, out talker))
                                    talker.BianHong(mSc.Parameter[2] / 1000);
                                break;
                            case 3:
                                btevent.TalkContent = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "qipao_hujiu");
                                break;
                            case 4:
                                btevent.TalkContent = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "qipao_chongfeng");
                                break;
                            case 5:
                                btevent.TalkContent = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "qipao_fakuang");
                                break;
                            case 6:
                                return;
                            default:
                                break;
                        }
                        AddBubbleTalk(btevent);
                    }
                    break;
            }
        }
    }

    public virtual void DoAddUnit(TianyuAIUnit unit)
    {

    }

    public virtual void DoLeave()//玩家离开游戏
    {
    }


    private bool mLayerInited;

    public int TimeCount { get; private set; }

    private const float AtkRange = 7f;
    private const int mCacheSkillTimeMax = 500;
    #region 退出


    private CommonLang.TimeExpire<int> mQuitTimer;
    private int mQuitIndex = 0;
    #endregion

    private bool mDisposed = false;

    private TianyuAIUnit mShowUnit;
    public static int CurPingValue = 0;
    public static bool IsShowMonsterGuard = false;
    public static bool IsCity = false;

    static GameObject mPanel;

    public virtual void EnvironmentUpDateLayer(CommonAI.ZoneClient.ZoneLayer layer, int delta)
    {
        if (layer.ServerTimeMS > this.mServerTime)
        {
            this.mServerTime = layer.ServerTimeMS;
            this.mClientTime = this.mServerTime;
        }
        else
        {
            this.mClientTime += delta;
        }
        TimeCount = (int)this.mClientTime;

        //游戏时间
        ShowTime();

        UpdateTeamTime();

        UpdateTeamTip_Up();
        UpdateTeamTip_Down();

        //设置第一场波倒计时值
        if (mIsJudgeFirstCountDown)
            JudgeFirstCountDown(layer);
    }

    protected virtual void ShowTime()
    {
        if (IsDisposed)
        {
            UnityEngine.Debug.LogError("this.IsDisposed");
            return;
        }
        if (mLayerInited == false)
        {
            return;
        }
        if (mSceneData != null && mSceneData.TotalTimeLimitSEC > 0)
        {
            if (Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun) return;
            int time = ((int)mSceneData.TotalTimeLimitSEC) - TimeCount / 1000;
            if (time != mLastTime)
            {
                mLastTime = time;
                HudManager.Instance.CloseHud.ShowTime(mLastTime);
            }

        }
    }

    public void DoJudgeFirstCountDown()
    {
        mIsJudgeFirstCountDown = true;
    }

    private TianyuAIActor mActor;

    #region 场景

    private DecorationMgr mDecoMgr;
    private CommonAI.Zone.ZoneInfo mTerrain;

    private CommonAI.Zone.ZoneEditor.SceneData mSceneData;
    protected GameObject mMapRoot;
    protected BattleCamera mBattleCamera;
    #endregion

    private bool mBattleInitd = false;

    private List<WeaponChangeList> weaponList;
    private bool isRockerDelaying = false;
    private SceneTouchHandler sceneTouchHandler;
    protected float mReliveTeamerTime;
    public bool isReliveTeamer = false;
    protected TianyuAIUnit mReliveTeamerUnit;

    #region 场景相关操作


    private HashMap<uint, TianyuAICell> mBattleObjects = new HashMap<uint, TianyuAICell>();
    private List<RemovedObject> mRemovedObjects = new List<RemovedObject>();

    private HashMap<uint, CGUnit> mCGUnits = new HashMap<uint, CGUnit>();
    #endregion

    // touch effect
    private GameObject mClickTerrainEff;
    private int mClickTerrainEffID;

    private bool isLoadingClickEff = false;
    private IUnit mClickUnit;

    #region 摇杆
    private int mRockerDelayTime = 500;
    #endregion
    // about click unit
    private TianyuAIUnit lastunit;

    #region 视点


    public TianyuAIUnit lastShowInfounit;
    private IUnit mLastViewUnit;
    #endregion

    #region ui

    private bool mIsUIInit = false;

    private float SpeedDownDis;
    private float SpeedUpDis;

    #endregion

    #region 对玩家动作的响应

    protected int mReliveType = 0;

    private SeekTip mSeekTip;
    private bool m_ShowSeekAnim = false;
    #endregion

    BattleLuaStory mBattleStory;
    private TianyuAIUnit mFaceUnit;//攻击旋转模型面向目标

    int mRescueEffectId = -1;

    #region 数据同步
    //是否中断了UnitData与Info的数据同步(原本UnitData中的数据会自动和Info同步)
    private bool mInterruptUnitSynchronization = false;
    #endregion

    #region NPC 对话
    public List<IUnit> mNearNpcList = new List<IUnit>();
    private int mTalkBtnClickTime = 0;
    private TianyuAIUnit mTalkNpcUint;
    private bool mCanClickTalkBtn = true;
    #endregion

    private List<string> mCacheLuaList = new List<string>();

    private ComAIEffectPlayer EffectPlayer = new ComAIEffectPlayer(null);

    #region 攻击动作
    private ATKMODESTATE mAtkModeState;
    private int mAutoSkillId;
    private int[] ShowSkillAnimBuffList = new int[1] { 10006 };
    public CommonLang.HashMap<uint, TianyuAIUnit> ShowSkillBuffUnit = new CommonLang.HashMap<uint, TianyuAIUnit>();
    #endregion

    private MoveAgent mMoveAgent;
    private Assets.Scripts.Game.Story.BlackBorderAnimationUI mFirstBlackBorder;
    private GameObject mFirstEntryCamera;
    private bool doFirstEntryCamera = false;
    private float mFirstEntryTime;
    private float mFirstEntryRunTime;
    private float mFirstEntryDelay;
    bool mDoScreenMiddleText, mDoScreanTitleText;

    private GameObject mSceceEffect;


    private bool mCanOperate = true;
    public bool mCanChangeTarget = true;

    //logic
    protected BattleLoader mBattleLoader;
    protected bool mIsPause;
    protected bool mIsOver;
    protected bool isPause;
    protected bool isOver;
    protected bool _battlePause;
    public int mSeekNpcId;
    public int ShowHitCount;
    protected string mObserverPlayerId = string.Empty;
    protected bool doObserver = false;
    protected bool doSearchObserver = false;
    protected bool doSerchTagert = false;
    private int TagertId;
    private int TagertId2;

    #region dream_camera
    GameObject curDreamCamera;
    private float doDreamCameraTime;
    private float doDreamCameraRunTime;
    private float delayTime;
    int mDreamCameraIndex = 0;
    bool mDreamCameraShow = false;
    private HashMap<string, GameObject> DreamCamera = new HashMap<string, GameObject>();
    private bool isDoingDream = false;
    #endregion
    //camera
    UnityEngine.Vector2 SeekOrgPoint = UnityEngine.Vector2.zero;
    UnityEngine.Vector2 SeekPoint = UnityEngine.Vector2.zero;

    public PublicConst.EventActiveType mEventActiveType;//事件活动类型

    private CommonUnity3D.UGUIEditor.UI.UELabel skipLabel;

    private List<EditorUIEff> mEditorUIEffList = new List<EditorUIEff>();

    #region TianyuBattle 公用对象

    private static bool gWeaponDataInited = false;
    #endregion

    private static Dictionary<string, int> gEffectIds;

    #region 发剧情

    Assets.Scripts.Game.Story.ScreenTextAnimationUI mFirstEntryMiddleText;
    Assets.Scripts.Game.Story.ScreenTextMoveAnimationUI mFirstEntryScreenText;

    #endregion

    #region 泡泡

    /// <summary>
    /// 不能修改的UNitId
    /// </summary>
    private static List<uint> gNpcTalkList = new List<uint>();

    private static TianyuAIActor tempactor = null;

    #endregion
}
