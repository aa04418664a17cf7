/*
 * Keeps one shared HUD manager, a display node attached to the HUD layer, that collects the
 * in-game panels. It builds some panels itself and finds the others by scene name, then takes a
 * component from each. InitHud fills these references; each step skips a reference that is already
 * set, so repeated calls only fill the gaps. HideAllHud, Clear, ReleaseUGui and Release walk the
 * same references behind null checks, and Release also drops the shared instance. JinDuTiao is a
 * timed overlay shown as a bar, a ring or a bare click layer; its Update must be fed elapsed time,
 * and it fires completion, cancel and progress callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;


// 游戏UI管理类
public class HudManager : DisplayNode
{
    /// <summary>
    /// Distinct powers of two, so the sides combine as bit flags, e.g. HUD_TOP | HUD_RIGHT is 9.
    /// </summary>
    public const int HUD_TOP = 1;
    public const int HUD_LEFT = 2;
    public const int HUD_BOTTOM = 4;
    public const int HUD_RIGHT = 8;
    UERoot mRoot;

    public HeroInfoHud HeroInfo { get; private set; }

    public SmallMapHud SmallMap { get; private set; }

    public RockerHud Rocker { get; private set; }

    public GameObject Mouse { get; private set; }

    public GameObject Panle { get; private set; }

    public CanvasGroup uGUI { get; private set; }

    public SkillBarHud SkillBar { get; private set; }

    public ChangeTargetHud ChangeTarget { get; private set; }

    public RollSkillHud RollSkill { get; private set; }

    public ExpManager expManager { get; private set; }

    public TargetInfoHud TargetInfo { get; private set; }

    public MainMenuHud MainMenuInfo { get; private set; }

	public SingTimeHud SingTimeHud{ get; private set; }

    public BattleTarget TargetHud { get; private set; }

    public LookAtTarget TargetLook { get; private set; }

    public JiangShiHud JiangShi { get; private set; }

    public BattleClose CloseHud { get; private set; }

	// 进度条
	public JinDuTiao JinDuHud{ get; private set; }

    public NewUGui mapUgui { get; set; }

    public PowerHud powerHud { get; private set; }

    // 唯一静态对象
    static HudManager mInstance = null;
    /// <summary>
    /// Builds the manager on first access. After Release sets mInstance to null, the next access
    /// builds a new one.
    /// </summary>
    public static HudManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new HudManager();
            }

            return mInstance;
        }
    }

    #region 基础
    public HudManager()
        : base(string.Empty)
    {
        // Storing the instance here means that constructing a HudManager directly also makes it
        // the one Instance returns.
        mInstance = this;
        //设置根节点
        this.Init();
    }
    #endregion

    #region 初始化
    // 游戏初始化
	void Init()
    {
		this.Name ="HudManager";
        //设置大小
        this.Size2D = new Vector2(Screen.width, Screen.height);

		NewUGuiManger.Instance.LayerAddChild(this, NewUGui.UILayer.HUD);
    }
    #endregion

    /// <summary>
    /// Each step tolerates a missing scene object by leaving its reference null. A later InitHud
    /// call retries only the references that are still null.
    /// </summary>
    public void InitHud()
    {
        this.InitHeroInfo();
        this.InitSmallMap();
        this.InitRocker();
        this.InitSkillBar();
        this.InitChangeWeapon();
        this.InitRollSkill();
        this.InitTargetInfo();
        this.InitExpManager();
        this.InitMainMenuInfo();
		this.InitSingTimeHud();
        this.InitTargetHud();
        this.InitTargetLook();
        this.InitPowerHud();
        // The close panel and the progress bar are built only when the game does not start
        // straight into a battle run.
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            this.InitCloseHud();
			InitJinDuHud();
        }
        this.InitJangShiHud();
        // Runs on every InitHud call, with no already-built check here.
        BattleHongPingMgr.Instance.InitObj();
    }

    #region 各个组件

    void InitHeroInfo()
    {
        if (HeroInfo == null)
            HeroInfo = new HeroInfoHud();
    }

    void InitSmallMap()
    {
        if (SmallMap == null)
            SmallMap = new SmallMapHud();
    }

    /// <summary>
    /// Besides the joystick, this step also looks up the panel, the gesture object and the root
    /// CanvasGroup.
    /// </summary>
    void InitRocker()
    {
        if (Rocker == null)
        {
            GameObject rock = GameObject.Find("UGUI_ROOT/RockerFrame");
            if (rock != null)
            {
                Rocker = rock.GetComponent<RockerHud>();
            }
        }

        if (Panle == null)
        {
            Panle = GameObject.Find("UGUI_ROOT/Panel");
        }

		// The tablet gesture object is tried first, then the phone one. If neither exists, Mouse
		// stays null and the next call looks again.
		if (Mouse == null) {
			//平板
			Mouse = GameObject.Find ("Mouse Gestures");
			if(Mouse == null)
			{
				//手机
				Mouse = GameObject.Find ("TouchScreen Gestures");
			}
		}

        if (uGUI == null)
        {
            uGUI = GameObject.Find("UGUI_ROOT").GetComponent<CanvasGroup>();
        }
    }

    void InitSkillBar()
    {
        if (SkillBar == null)
        {
            GameObject skillBar = GameObject.Find("SkillManager");
            if (skillBar != null)
            {
                SkillBar = skillBar.GetComponent<SkillBarHud>();
            }
        }
    }

    void InitChangeWeapon()
    {
        if (ChangeTarget == null)
        {
            GameObject changetarget = GameObject.Find("ChangeTargetManager");
            if (changetarget != null)
            {
                ChangeTarget = changetarget.GetComponent<ChangeTargetHud>();
            }
        }
    }

    void InitRollSkill()
    {
        if (RollSkill == null)
        {
            GameObject rollskill = GameObject.Find("RollSkillManager");
            if (rollskill != null)
            {
                RollSkill = rollskill.GetComponent<RollSkillHud>();
            }
        }
    }

    void InitExpManager()
    {
        if (expManager == null)
        {
            GameObject exManager = GameObject.Find("ExpManager");
            if (exManager != null)
            {
                expManager = exManager.GetComponent<ExpManager>();
                // The object is activated and initExp runs only when the reference is first found,
                // not on later InitHud calls.
                exManager.SetActive(true);
                expManager.initExp();
            }
        }
    }

    public void InitTargetInfo()
    {
        if (TargetInfo == null)
            TargetInfo = new TargetInfoHud();
    }

    void InitMainMenuInfo()
    {
        if (MainMenuInfo == null)
        {
            MainMenuInfo = new MainMenuHud();
            // The cache check runs only when the main menu is first created.
            PublicConst.checkCacheData();
        }
    }

	void InitSingTimeHud()
	{
		if (this.SingTimeHud == null)
		{
			GameObject obj = GameObject.Find("SingTime");
			if (obj != null)
			{
				this.SingTimeHud = obj.GetComponent<SingTimeHud>();
				// The cast-time display starts hidden when it is first picked up.
				this.SingTimeHud.Visible = false;
			}
		}
	}

    void InitTargetHud() 
    {
        if (TargetHud == null)
        {
            TargetHud = new BattleTarget();
        }
    }

    void InitTargetLook() 
    {
        if (TargetLook == null)
        {
            GameObject go = GameObject.Find("LookTarget");
            if (go != null) 
            {
                TargetLook = go.GetComponent<LookAtTarget>();
            }
        }
    }

    void InitCloseHud()
    {
        if (CloseHud == null)
        {
            CloseHud = new BattleClose();

            // -1 in either value means no pending trial step. Both are reset to -1 after showing,
            // so a pending step is shown once.
            if (PublicConst.ShiLianCurStep != -1 && PublicConst.ShiLianMaxStep != -1)
            {
                CloseHud.ShowHeroShiLian(PublicConst.ShiLianCurStep, PublicConst.ShiLianMaxStep);
                PublicConst.ShiLianCurStep = -1;
                PublicConst.ShiLianMaxStep = -1;
            }
        }
    }

	void InitJinDuHud()
	{
		if(JinDuHud == null)
		{
			JinDuHud = new JinDuTiao();
		}
	}

    void InitJangShiHud()
    {
        if (JiangShi == null)
        {
            JiangShi = new JiangShiHud();
        }
    }

    void InitPowerHud()
    {
        if (powerHud == null)
        {
            powerHud = new PowerHud();
        }
    }
    #endregion

    // 添加自定义UI，加到界面的顶层节点下面
    // 可以直接在这里实例化，在InitHud中省的添加了
    public void AddHudUI(DisplayNode hud)
    {
        // The given node becomes a child of this manager, so it follows this node's visibility set
        // in HideAllHud.
        this.AddChild(hud);
    }

    // 隐藏Hud
    public void HideAllHud(bool hide)
    {
        // The same flag drives this node, the scene components and the two info panels. Only
        // hide=true also clears the target, close, progress and look-at contents; showing again
        // does not restore them.
        Visible = !hide;
        if (null != Rocker)
        {
            Rocker.Visible = !hide;
        }
        if (null != SkillBar)
        {
            SkillBar.Visible = !hide;
        }
        if (null != ChangeTarget)
        {
            ChangeTarget.Visible = !hide;
        }
        if (null != RollSkill)
        {
            RollSkill.Visible = !hide;
        }
        if (HeroInfo != null)
        {
            HeroInfo.Hide(hide);
        }
        if (TargetInfo != null)
        {
            TargetInfo.Hide(hide);
        }
        // The Lua ShowHUD call receives the visible state and is skipped in battle-run start mode.
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("ShowHUD", !hide);
        }

        // 移除怪物信息
        if (hide)
        {
            if (TargetHud != null)
            {
                TargetHud.Clear();
            }

            if (CloseHud != null)
            {
                CloseHud.Clear();
            }

			if(JinDuHud != null)
			{
				JinDuHud.Clear();
			}

			if(null != TargetLook)
			{
				TargetLook.Clear();
			}
        }
    }

    public void initLadderBattle()
    {
        if (HeroInfo != null)
        {
            HeroInfo.initBattle();
        }
        if (TargetInfo != null)
        {
            TargetInfo.initBattle();
        }
    }

    // 清理各种队列里面的数据
    public void Clear()
    {
        if (HeroInfo != null)
        {
            HeroInfo.Clear();
        }
        if (SmallMap != null)
        {
            SmallMap.Clear();
        }
        if (null != Rocker)
        {
            Rocker.Clear();
        }
        if (null != SkillBar)
        {
            SkillBar.Clear();
        }

        if (null != ChangeTarget)
        {
            ChangeTarget.Clear();
        }
        if (null != RollSkill)
        {
            RollSkill.Clear();
        }
        if (TargetHud != null)
        {
            TargetHud.Clear();
        }
        if (CloseHud != null)
        {
            CloseHud.Clear();
        }
		if(JinDuHud != null)
		{
			JinDuHud.Clear();
		}
		if(null != TargetLook)
		{
			TargetLook.Clear();
		}

        if (MainMenuInfo != null)
        {
            MainMenuInfo.Clear();
        }
        HideAllHud(true);
        // Also asks Lua to clear its level-up attribute display.
        ClearShowUpdateLevelAtt();
    }

    public void ClearShowUpdateLevelAtt()
    {
        luaFunction.Instance.doLuaFunction("ClearShowUpdateLevelAtt");
    }

    //经验获得处理
    public void LevelExpPush(int lastLevel, int cLevel, int cExp, int mExp) 
    {
        if (expManager != null)
        {
            expManager.setLevelExpPushData(lastLevel,cLevel,cExp,mExp);
            if (lastLevel <= cLevel) {
                expManager.clearSimulateData();
            }
        }
        if (HeroInfo != null) 
        {
            HeroInfo.SetLevel(cLevel);
        }
    }
    //战力获得处理
    public void FightPowerPush(int figth)
    {
        if (HeroInfo != null)
        {
            // Like the other push handlers, this forwards only when the hero panel has been built.
            HeroInfo.updatFight(figth);
        }
    }

    /// <summary>
    /// HeroInfo is checked for null here, like in the other push methods.
    /// </summary>
    public void addVipExpPush(int level) 
    {
        if (HeroInfo != null)
        {
            HeroInfo.updateVip(level);
        }
    }

    /// <summary>
    /// Builds new panel instances whether or not the references are already set; ReleaseUGui
    /// releases this same set. Unlike InitHeroInfo, it also refreshes the pet head, and it ends by
    /// asking Lua to open its cached UI.
    /// </summary>
    public void initlastUGUI()
    {
        HeroInfo = new HeroInfoHud();
        HeroInfo.RefreshPetHead();

        TargetInfo = new TargetInfoHud();

        SmallMap = new SmallMapHud();

        MainMenuInfo = new MainMenuHud();

        CloseHud = new BattleClose();

        JinDuHud = new JinDuTiao();

        MapUI.GetInstance().Init();

        luaFunction.Instance.doLuaFunction("openCacleUi");
    }

    /// <summary>
    /// Leaves the joystick, skill bar and other scene components in place. Only the panels built by
    /// initlastUGUI are released.
    /// </summary>
    public void ReleaseUGui() 
    {
        if (HeroInfo != null)
        {
            HeroInfo.Release();
        }

        if (TargetInfo != null)
        {
            TargetInfo.Release();
        }

        // The map UI is released here regardless of whether the panels above existed.
        MapUI.GetInstance().Release();

        HeroInfo = null;
        TargetInfo = null;

        if (SmallMap != null) {
            // The small map is only cleared, not released, before the reference is dropped.
            SmallMap.Clear();
            SmallMap = null;
        }

        if (MainMenuInfo != null)
        {
            MainMenuInfo.Release();
        }
        MainMenuInfo = null;

        if (CloseHud != null)
        {
            CloseHud.Dispose();
        }
        CloseHud = null;

        if (JinDuHud != null)
        {
            // The progress bar is destroyed through its UI root, since JinDuTiao exposes no
            // release method of its own.
            JinDuHud.mRoot.CloseAndDestroy();
        }
        JinDuHud = null;
    }

    // 释放
    public void Release()
    {
        // Only the hero, target and main-menu panels are released and the close panel disposed;
        // the other references are simply set to null, and the scene objects they pointed to stay
        // in place.
        if (HeroInfo != null)
        {
            HeroInfo.Release();

            HeroInfo = null;
        }

        SmallMap = null;
        Rocker = null;
        Mouse = null;
        Panle = null;
        uGUI = null;
        SkillBar = null;
        ChangeTarget = null;
        RollSkill = null;
        expManager = null;

        if (TargetInfo != null)
        {
            TargetInfo.Release();

            TargetInfo = null;
        }

        if(MainMenuInfo != null)
        {
            MainMenuInfo.Release();
        }
        MainMenuInfo = null;

		SingTimeHud = null;

        TargetHud = null;

        TargetLook = null;

        if (CloseHud != null) 
        {
            CloseHud.Dispose();
            CloseHud = null;
        }

		JinDuHud = null;

        JiangShi = null;

        // 清除唯一静态对象
        mInstance = null;
    }

    public void ShowMainMenu(bool isShow)
    {
        // Outside the city the call is ignored and the main menu keeps its current visibility.
        if ((MainMenuInfo != null) && (TianyuBattle.IsCity))
        {
            MainMenuInfo.Visible = isShow;
        }
    }


    public void VisibleRocker(bool show)
    {
        if (show)
        {
            // A request to show the joystick is refused in the Fam_Local scene type; hiding is
            // always applied.
            if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local)
                return;
        }

        if (null != Rocker)
        {
            Rocker.Visible = show;
        }
    }

    public void CanClickUI(bool isCan)
    {
        if (null != uGUI)
        {
            // Both flags are on the root CanvasGroup, so they switch input for every UI element
            // under UGUI_ROOT at once.
            uGUI.blocksRaycasts = isCan;
            uGUI.interactable = isCan;
        }
    }

    public void VisiblePanle(bool show)
    {
        Panle.SetActive(show);
    }

    //称号相关接口函数
    public void setActorTitle(string title)
    {
        // The title is set through the actor's info bar, and only when the battle instance and its
        // actor both exist.
        if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
        {
            TianyuBattle.Instance.Actor.InfoBar.SetTitle(title, true);
        }
    }

    public void takeOffTitle()
    {
		if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null) {
			TianyuBattle.Instance.Actor.InfoBar.setTitleActive (false, false);
		}
    }
}

/// <summary>
/// Timed overlay built from one GUI file. Show resets it, then starts it, and the owner's Update
/// calls advance it. Clear ends it, firing at most one of the OK or cancel callbacks.
/// </summary>
public class JinDuTiao {

	/// <summary>
	/// CD is in seconds: Show multiplies it by 1000 to get the total that Update's deltas count
	/// toward.
	/// </summary>
	public class JinDuInfo
	{
		public delegate void JinDuCancelBack();
		public delegate void JinDuOkBack();
		public delegate void JinDuProgressBack(float pro);
		
		public JinDuType ShowType = JinDuType.Tiao;
		public float CD;
		public string Desc;
		public JinDuCancelBack JCancel;
		public JinDuOkBack JOk;
		public JinDuProgressBack JPro;
	}

	/// <summary>
	/// Values run 1 to 4 and ShowFromLua casts the Lua int directly. Any value that is not Quan,
	/// Kong or Touming falls to the bar display in Show.
	/// </summary>
	public enum JinDuType
	{
		Tiao = 1,
		Quan,
		Kong,
        Touming
	}

	private const string BATTLE_FILE_PAHT = "kung_fox/ui_caijitiao.gui.xml";
	
	private UECanvas mBgTiao;
	private UECanvas mBgQuan;

	public NewUGui mRoot;

	private UECanvas mClick;
	private UEGauge mTiao;

	private UELabel mTip;

	//进度转圈效果
	private UEImageBox mExProgress;
	private GameObject mExRotate;
	private UELabel mExTxt;

	private float mTotalMs = 0;
	private float mElapsedMs = 0;
	private bool mIsShow = false;

	private JinDuInfo mInfo;

	private Vector3 mTiaoPos;
	private Vector3 mTiaoPosHide;
	private int mHideTime = 0;

	public JinDuTiao()
	{
		Init ();
		mRoot.Visible = false;
	}

	void Init()
	{
		mRoot = NewUGui.CreateCS (BATTLE_FILE_PAHT, NewUGui.UILayer.HUD, 1,UITAG.GetTag("GameUiJinDuTiao"), false);

		mRoot.OnInit = onInit;
		mRoot.OnEnter = onEnter;
		mRoot.OnExit = onExit;
		mRoot.OnDestroy = onDestroy;
		
		InitCompmont ();

		mTiaoPos = mTiao.Transform.localPosition;
		// The hidden position is the bar's own position moved 10000 units up, which takes it off
		// screen without hiding the node.
		mTiaoPosHide = new Vector3(mTiaoPos.x,mTiaoPos.y + 10000,mTiaoPos.z);
		mHideTime = 0;
	}

	bool onInit(object parem)
	{
		return true;
	}

	bool onEnter(object parem)
	{
		return true;
	}

	bool onExit(object parem)
	{
		return true;
	}
	
	bool onDestroy(object parem)
	{
		return true;
	}

	/// <summary>
	/// Nothing advances while hidden or when the total is 0, so a CD of 0 leaves the overlay up
	/// until Clear is called.
	/// </summary>
	public void Update(int delta)
	{
		if (mIsShow && mTotalMs > 0) 
		{
			// Example: with CD 2 the total is 2000. After three deltas of 500 the ratio is 0.75:
			// bar 75, ring fill 0.75 and rotation 90°. The fourth delta reaches 2000 and finishes
			// through Clear(true).
			mElapsedMs += delta;
			if(mElapsedMs >= mTotalMs)
			{
                Clear(true);
			}
			else
			{
				// Show sets this to 2, so the bar returns to its saved position on the second
				// Update that has not yet finished.
				if(mHideTime > 0)
				{
					mHideTime --;
					if(mHideTime <= 0)
					{
						mTiao.Transform.localPosition = mTiaoPos;
					}
				}

				mTiao.Value = (mElapsedMs / mTotalMs)*100;
				mExProgress.Graphics.fillAmount = mElapsedMs / mTotalMs;
				mExRotate.transform.eulerAngles = new Vector3 (0f, 0f, (1f - mElapsedMs / mTotalMs) * 360);

                // The fraction passed here is always below 1, because reaching the total takes the
                // completion branch instead.
                if (mInfo != null && mInfo.JPro != null)
                {
                    mInfo.JPro(mElapsedMs / mTotalMs);
                }
			}
		}
	}

	void InitCompmont()
	{
		mBgTiao = mRoot.GetUI ("bg") as UECanvas;
		mBgQuan = mRoot.GetUI ("dy1") as UECanvas;
		
		mClick = mRoot.GetUI ("bgclick") as UECanvas;
		mTiao = mRoot.GetUI ("jdt") as UEGauge;
		
		mTip = mRoot.GetUI ("labelname") as UELabel;

		//转圈效果
		mExTxt = mRoot.GetUI("dy15") as UELabel;

		// The ring image is set to a radial 360 fill starting at the top, so fillAmount 0 to 1
		// draws the ring around once.
		mExProgress = mRoot.GetUI("dy13") as UEImageBox;
		mExProgress.Graphics.IsShowUILayout = false;
		mExProgress.Graphics.type = UnityEngine.UI.Image.Type.Filled;
		mExProgress.Graphics.fillOrigin = (int)UnityEngine.UI.Image.Origin360.Top;
		mExProgress.Graphics.fillMethod = UnityEngine.UI.Image.FillMethod.Radial360;

		// Builds a pivot under the ring background with a child 25 units above it. Rotating the
		// pivot about z then swings the reparented dy14 image around the ring.
		mExRotate = new GameObject ("mExRotate");
		mExRotate.transform.SetParent (mBgQuan.Transform,false);
		mExRotate.transform.localPosition = new Vector3 (48f, -42f, 0f);

		GameObject obj = new GameObject ("mPoint");
		obj.transform.SetParent (mExRotate.transform,false);
		obj.transform.localPosition = new Vector3 (0f, 25f, 0f);

		UEImageBox mPoint = mRoot.GetUI("dy14") as UEImageBox;
		// If dy14 is absent, the ring still fills but has no moving marker.
		if (mPoint != null) 
		{
			mPoint.Transform.SetParent(obj.transform,false);
			mPoint.Transform.localPosition = new Vector3 (-28f, -4f, 0f);
			mPoint.Transform.localEulerAngles = new Vector3 (0f, 0f, 60f);
		}

		InitClick ();

		InitValue ();
	}

	void InitValue()
	{
		// Clears the state without firing any callback. Show calls this first, so showing again
		// while running drops the previous info's callbacks unfired.
		mIsShow = false;

		mInfo = null;

		mTotalMs = 0;
		mElapsedMs = 0;
		mHideTime = 0;

		//update
		mTiao.Value = 0;
		mExProgress.Graphics.fillAmount = 0;
		mRoot.Visible = false;
		mClick.Enable = false;
		mClick.IsInteractive = false;
	}

	void InitClick()
	{
		// Both layout colors have alpha 0, so the click layer draws nothing visible.
		mClick.Layout = UILayout.CreateUILayoutColor (new Color (0, 0, 0, 0), new Color (0, 0, 0, 0));
	}
	
	void onTouchClick(DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
	{
		if (mInfo != null && mInfo.ShowType != JinDuType.Kong) 
		{
			Clear (false);
		}
	}

	//LUA接口
	public void ShowFromLua(int CD,string Desc,int type,JinDuInfo.JinDuCancelBack JCancel,JinDuInfo.JinDuOkBack JOk,JinDuInfo.JinDuProgressBack JPro)
    {
        JinDuInfo info = new JinDuTiao.JinDuInfo();
        info.CD = (float)CD;
        info.Desc = Desc;
        info.ShowType = (JinDuType)type;
        info.JCancel = JCancel;
        info.JOk = JOk;
        info.JPro = JPro;

        Show(info);
	}

    public void Show(JinDuInfo info)
	{
		InitValue ();

		mIsShow = true;

		mInfo = info;

		mTotalMs = mInfo.CD * 1000;

		mTip.Text = mInfo.Desc;
		mExTxt.Text = mInfo.Desc;

		// Moving the root to the last sibling draws it above its siblings on the HUD layer.
		mRoot.Transform.SetAsLastSibling ();

		mBgTiao.Visible = false;
		mBgQuan.Visible = false;

		// Kong enables only the click layer, while Touming shows neither background nor click
		// layer; both still run the timer.
		if (mInfo.ShowType == JinDuType.Kong) 
		{
			mClick.Enable = true;
			mClick.IsInteractive = true;
		} 
		else 
        if(mInfo.ShowType == JinDuType.Touming)
        {
            
        }
        else
        {
            if (mInfo.ShowType == JinDuType.Quan)
			{
				mBgQuan.Visible = true;
			} else {
				mBgTiao.Visible = true;
				
				// The bar starts off screen; Update brings it back through mHideTime.
				mTiao.Transform.localPosition = mTiaoPosHide;
				mHideTime = 2;
			}
		}

		mRoot.Visible = true;
	}

    public void Clear(bool ok = false)
	{
        // When nothing is showing, the call does nothing, so each Show produces at most one OK or
        // cancel callback.
        if (mIsShow)
        {
            if (mInfo != null)
            {
                if (ok)
                {
                    if (mInfo.JOk != null)
                        mInfo.JOk();
                }
                else
                {
                    if (mInfo.JCancel != null)
                        mInfo.JCancel();
                }
            }

            InitValue();

            // Ending the overlay re-enables joystick touches through the shared static flag.
            RockerHud.mCanTouchRocker = true;
            mIsShow = false;
        }
	}
}

public class EffectData
{
    public int m_autoClose;
    public GameObject m_obj;
}

public class CacheData
{
    public int tag;
    public int autoClose;
    public string res = string.Empty;
}
