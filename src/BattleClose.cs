/*
 * Drives a battle HUD overlay pinned to the top-right corner. It builds the panel from a GUI
 * layout file and finds its widgets by edit name. Public show and clear methods then display
 * timers, floor counts, gauges, boss info, team banners, win/lose results, and the exit and
 * auto-battle buttons. The constructor runs Init, which must look up widgets before InitEffect and
 * Init3DEffect use them. The 3D effects load asynchronously, so their fields stay null until each
 * request completes, and every user checks for null. Auto-battle state is kept in step across the
 * toggle button, TianyuBattle.AutoBattle, game setting 14 and, for team and PVP types,
 * mIsShiTongYan.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using CommonAI.Zone;
using CommonLang;
using CommonLang.Xml;
using CommonUI.Gemo;
using CommonUI.Display.Text;
using CommonUI.Data;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIAction;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using CommonUI_Unity3D.Impl;

using Assets.Scripts.Setting;
using TianyuCommon.Plugins;
using static UserDatas;
using ResourceManager;
using Assets.Scripts.Game.GameMenu;

public class BattleClose
{
	/// <summary>
	/// Layout file passed to NewUGui.CreateCS; every GetUI name used below must exist as an edit
	/// name in it.
	/// </summary>
	private const string BATTLE_FILE_PAHT = "fuben_fox/ui_fuben_close.gui.xml";
	/// <summary>
	/// Asset bundle paths requested in Init3DEffect; each loaded instance is parented under the
	/// widget named at its request.
	/// </summary>
	private const string Effect_Win = "/res/effect/ui/ef_ui_pve_victory.assetbundles";
	private const string Effect_Lose = "/res/effect/ui/ef_ui_pve_fail.assetbundles";
	private const string Effect_Close = "/res/effect/ui/ef_ui_exit.assetbundles";
	private const string Effect_Time = "/res/effect/ui/ef_ui_hourglass.assetbundles";
	private const string Effect_Auto = "/res/effect/ui/ef_ui_hang.assetbundles";
	private const string Effect_Tip = "/res/effect/ui/ef_ui_rage.assetbundles";

	/// <summary>
	/// Index of the game setting holding the saved auto-battle choice; the code treats value 1 as
	/// on and writes 1 or 0.
	/// </summary>
	private const int GAME_SETTING_BATTLE_AI = 14;

    public NewUGui mRoot;

    private UETextButton			mBtn_pmh;
	private UETextButton			mBtn_Close;
	private UEToggleButton			mBtn_Auto;
	private UETextButton			mBtn_Auto2;	
	private UETextButton			mLabel_AutoLv;
	
	private UELabel         		mLabel_time;
	private UELabel         		mLabel_ceng;
	private string               mTip                 = string.Empty;//显示的值
	private string               mCeng          		= string.Empty;//关卡当前层数
	private string               mTimeOver   	= string.Empty;//关卡时间结束
	
	private UECanvas				mCanvas_Time;
	private UECanvas				mCanvas_Ceng;
	
	private UECanvas				mCanvas_Dun;
	private UEGauge					mGauge_Dun;
	
	private UECanvas				mCanvas_Win;
	private UECanvas				mCanvas_Lose;

	private UECanvas				mImg_Time;
	
	private UEImageBox				mCanvas_Shalou;
	private UECanvas				mCanvas_Effect;
	
	private GameObject				mEffect_Win;
	private GameObject 				mEffect_Lose ;
	private GameObject 				mEffect_Close ;
	private GameObject 				mEffect_Time ;
	private GameObject 				mEffect_Auto ;
	private GameObject 				mEffect_Tip;

	private bool mVisible  = true;
	
	/// <summary>
	/// One-shot flag for Dou: Show sets it, and Dou clears it after starting its scale pulse.
	/// </summary>
	private bool mIsDou = false;

	/// <summary>
	/// Set by ShowTime(string) to freeze the numeric countdown; only Show's non-dream branch resets
	/// it.
	/// </summary>
	private bool mIsTuiChu = false;

	/// <summary>
	/// Everything is built and wired here, but the overlay starts hidden until Show or the Visible
	/// setter turns it on.
	/// </summary>
	public BattleClose()
	{
		Init();
		mRoot.Visible = false;
	}

	/// <summary>
	/// Minimum player level that unlocks auto battle in Show. The value 18 holds only until Init
	/// overwrites it with the Auto_Lv value from the lua game config. Because it is static, the
	/// most recent Init wins for all instances.
	/// </summary>
	static int AutoLv = 18;
	
	/// <summary>
	/// Tears down the whole panel; Destory, in contrast, only releases images, team tip panes and
	/// the win/lose effect instances.
	/// </summary>
	public void Dispose()
	{
		if(mRoot != null)
			mRoot.CloseAndDestroy();
	}

    public void Destory()
    {
		ClearImg();
		RemoveTeamTip();
        // Returns the pooled win and lose effect instances to the resource manager; these fields
        // may still be null if their async loads never finished.
        ResourceManager.ResourceMgr.Instance.CollectUnitInstance(mEffect_Win);
        ResourceManager.ResourceMgr.Instance.CollectUnitInstance(mEffect_Lose);
    }

	/// <summary>
	/// Write-only: any change of visibility first hides the win/lose result canvases and effects.
	/// </summary>
	public bool Visible
	{
		set
		{
			ClearResult();
			mRoot.Visible = value;
		}
	}
	
	private UECanvas 		mCanvas_CaiHong_Time;
	private UELabel 				mLabel_CaiHong_Time;
	private UECanvas 		mCanvas_CaiHong_Dao;
	private UECanvas 		mCanvas_CaiHong_DaoBg;
	private UEImageBox 		mImg__CaiHong_Time;
	private UECanvas 		mCanvas_CaiHong_Tip;
	private UELabel 				mLabel_CaiHong_Tip;
	private UERichTextPan mRichText;
	private UECanvas 		mCanvas_MiJing;
	private UEImageBox		mImg_Boss_Icon;

	private UELabel 				mLabel_Boss_Name;
	private UELabel 				mLabel_Boss_Lv;
	private UELabel				mLabel_Boss_Time;

	private UECanvas 		mCanvas_ShiLian;
	private UELabel 				mLabel_Count;
	/// <summary>
	/// True once a result or close-ready state was shown; Close then leaves straight to the city
	/// without a confirm popup.
	/// </summary>
	private bool 				mIsNotTip = false;

	private UETextButton			mActivieyBtn;

	//复活次数
	private UECanvas 			mCanvas_Fuhuo;
	private UELabel 					mLabel_Fuhuo;
	private UELabel 					mLabel_ShiLian;

	/// <summary>
	/// Image cache keyed by icon name, consulted in ShowBoss; ClearImg releases every image in it
	/// through GameUtil.RemoveImage and empties it.
	/// </summary>
	private HashMap<string, UnityImage> mImgs;

	/// <summary>
	/// Remembered auto-battle state, updated by SetAuto and Auto; isEnableAutoBattle returns it for
	/// team and PVP battle types instead of reading the button.
	/// </summary>
	private bool mIsShiTongYan = false;
	public void ClearImg()
	{
		if(mImgs != null)
		{
            foreach (UnityImage image in mImgs.Values)
			{
				GameUtil.RemoveImage(image);
			}
			mImgs.Clear();
		}
	}
	
	/// <summary>
	/// Order matters: InitCompmont fills the widget fields that InitEffect and the Init3DEffect
	/// callbacks read, including mCanvas_Up, which is set in InitTeamTip.
	/// </summary>
	void Init()
	{
		mRoot = NewUGui.CreateCS(BATTLE_FILE_PAHT, NewUGui.UILayer.HUD, 1, UITAG.GetTag("GameUiBattleClose"), false);

		mRoot.OnInit = onInit;
		mRoot.OnEnter = onEnter;
		mRoot.OnExit = onExit;
		mRoot.OnDestroy = onDestroy;

		mImgs = new HashMap<string, UnityImage>();
		// Anchoring and pivoting the root at (1,1) keeps the panel attached to the top-right
		// corner whatever the screen size.
		mRoot.mRoot.Transform.anchorMax = new Vector2(1, 1);
		mRoot.mRoot.Transform.anchorMin = new Vector2(1,1);
		mRoot.mRoot.Transform.pivot = new Vector2(1,1);

		if (mRoot != null)
		{
			InitCompmont();
		}
		// In battle-run mode the lua text lookups are skipped, so mCeng and mTimeOver stay empty
		// strings.
		if(!ProjectSetting.IsStartWithBattleRun)
		{
			mCeng = (string)luaFunction.Instance.doLuaFunction("getTextFormLua","textConfig/AllText", "mokucengshu");
			mTimeOver = (string)luaFunction.Instance.doLuaFunction("getTextFormLua","textConfig/AllText", "jijiangtuichu");
		}

		InitEffect();

		Init3DEffect();

		// Convert.ToInt32 throws if the config value cannot be parsed as an integer, which would
		// abort construction at this last step.
		AutoLv = Convert.ToInt32(luaFunction.Instance.doLuaFunction("getTextFormLua","textConfig/GameConfig","Auto_Lv"));
	}

    private bool onInit(object parem)
    {
        return true;
    }

    private bool onEnter(object parem)
    {
        return true;
    }

    private bool onExit(object parem)
    {
        return true;
    }

    private bool onDestroy(object parem)
    {
        return true;
    }

	/// <summary>
	/// Answers whether auto battle is currently usable. A scene that forbids auto battle,
	/// battle-run mode, a missing button, root or battle instance all give false. Team and PVP
	/// types return the remembered toggle state. Every other type needs the auto button and the
	/// root visible and the battle's own GetCanAuto to agree.
	/// </summary>
	public bool isEnableAutoBattle()
	{
	    if(TianyuBattle.Instance != null && TianyuBattle.Instance.SceneData != null)
	    {
	        TianyuSceneProperties prop = TianyuBattle.Instance.SceneData.Properties as TianyuSceneProperties;
	        if(prop != null)
	        {
	            //如果该副本不能自动战斗，则返回false
	            if(!prop.CanAutoBattle)
	                return false;
	        }
	    }
		
		if(ProjectSetting.IsStartWithBattleRun) return false;
		if(mBtn_Auto == null) return false;

		if(mRoot == null) return false;
		if(TianyuBattle.Instance == null) return false;
		
		if(BattleClientData.Instance.BattleType == BattleClientType.Net_Team || 
	  		BattleClientData.Instance.BattleType == BattleClientType.NET_PVP_96 ||
	   		BattleClientData.Instance.BattleType == BattleClientType.NET_PVP_97  ||
	   		BattleClientData.Instance.BattleType == BattleClientType.NET_YEWAI_PK ||
			BattleClientData.Instance.BattleType == BattleClientType.NET_MOBA)
		{
			return mIsShiTongYan;
		}

		return mBtn_Auto.Visible && mRoot.Visible && TianyuBattle.Instance.GetCanAuto();
	}

	/// <summary>
	/// Resets result, effect, team tip and gold gauge state, then configures buttons and canvases
	/// for the current battle type.
	/// </summary>
	public void Show()
	{
		ClearEffect();
		ClearResult();
		ClearTeamTip();
		ClearMiJing();

		ShowCloseButton = true;
		mIsNotTip = false;
		// Re-arms the one-shot Dou pulse for this showing.
		mIsDou = true;

		// Battle types MainCity, Local_Fam and NET_PVP skip the whole setup. In those types the
		// overlay keeps whatever visibility it had before.
		if(BattleClientData.Instance.BattleType != BattleClientType.MainCity && 
			BattleClientData.Instance.BattleType != BattleClientType.Local_Fam &&
			BattleClientData.Instance.BattleType != BattleClientType.NET_PVP)
		{

			if(GameSceneMgr.Instance.isDreamScene)
			{
				mRoot.Visible = false;
			}
			else
			{
	            // Visible root is required here because isEnableAutoBattle checks mRoot.Visible
	            // for non-team battle types.
	            mRoot.Visible = true;
				
				TianyuSceneProperties prop = TianyuBattle.Instance.SceneData.Properties as TianyuSceneProperties;
				if(prop != null && !prop.CanAutoBattle)
				{
					//如果该副本不能自动战斗，则不显示自动战斗按钮
					mBtn_Auto.Visible = false;
				}
				else
				{
					mBtn_Auto.Visible = true;
					mBtn_Auto.Enable = true;
					// Starts each showing unchecked with the auto effect off; the saved setting
					// may re-check it below.
					mBtn_Auto.IsChecked = false;
					mLabel_AutoLv.Visible = false;

					if(mEffect_Auto != null)
					{
						mEffect_Auto.SetActive(false);
					}
					
					//如果解锁了自动战斗，并且设置了自动
					if(DataMgr.Instance.UserData.TryToGetIntAttribute(NotiFyStatus.LEVEL, 0) >= AutoLv)
					{
						// Auto battle is turned on automatically only outside battle-run mode,
						// when setting 14 was saved as 1, and for battle types other than team and
						// PVP. Those types get their state from SetAuto instead.
						if(!ProjectSetting.IsStartWithBattleRun && ProjectSetting.GetGameSetting(GAME_SETTING_BATTLE_AI) == 1
							&& BattleClientData.Instance.BattleType != BattleClientType.Net_Team
							&& BattleClientData.Instance.BattleType != BattleClientType.NET_PVP_96
							&& BattleClientData.Instance.BattleType != BattleClientType.NET_PVP_97
				   			&& BattleClientData.Instance.BattleType != BattleClientType.NET_YEWAI_PK
							&& BattleClientData.Instance.BattleType != BattleClientType.NET_MOBA)
						{
							mBtn_Auto.IsChecked = true;
							TianyuBattle.Instance.AutoBattle(true);
							if(mEffect_Auto != null)
							{
								mEffect_Auto.SetActive(true);
							}
						}
					}
					else
					{
						// Below the unlock level the level hint replaces the toggle; for example,
						// with AutoLv 18 a level 17 player sees the hint and no auto button.
						mLabel_AutoLv.Visible = true;
						mBtn_Auto.Visible = false;
					}
				}

				mCanvas_Time.Visible = false;
				mCanvas_Ceng.Visible = false;
				mCanvas_Dun.Visible = false;

				mCanvas_CaiHong_Time.Visible = false;
				mCanvas_CaiHong_Dao.Visible = false;
				mCanvas_CaiHong_Tip.Visible = false;

				// The secret-realm canvas is left untouched in Net_MiJing so boss info set by
				// ShowBoss(UnitInfo,int) survives a re-show.
				if(BattleClientData.Instance.BattleType != BattleClientType.Net_MiJing)
				{
					mCanvas_MiJing.Visible = false;
				}

				// HidePaiMai hides the activity button too, so in GUILD_MANOR both buttons end up
				// hidden.
				if(BattleClientData.Instance.BattleType == BattleClientType.GUILD_MANOR)
					HidePaiMai();
				else
					mBtn_pmh.Visible = HudManager.Instance.MainMenuInfo.isOpenFunc(UITAG.GetTag("GameUIAuctionHouseMain")) == true ? true : false;
				
				
				if(BattleClientData.Instance.BattleType == BattleClientType.GUILD_MANOR)
					HideActivity();
				else
					mActivieyBtn.Visible = HudManager.Instance.MainMenuInfo.isOpenFunc(UITAG.GetTag("GameUIActivity")) == true ? true : false;
				
				
				mIsTuiChu = false;
			}	
			
			// The exit button is hidden in the HERO_TEST editor scene and in GUILD_MANOR, Local_4P
			// and NET_MOBA; every other type shows it.
			if(ImportLuaFunction.GetInstance().GetEditorSceneType() == TianyuSceneProperties.SceneType.HERO_TEST 
			   || BattleClientData.Instance.BattleType == BattleClientType.GUILD_MANOR
			   || BattleClientData.Instance.BattleType == BattleClientType.Local_4P
			   || BattleClientData.Instance.BattleType == BattleClientType.NET_MOBA
			)
			{
				mBtn_Close.Visible = false;
			}
			else
			{
				mBtn_Close.Visible = true;
			}

			if(DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.HeroShiLian)
			{
				mCanvas_ShiLian.Visible = true;
			}
			else
			{
				mCanvas_ShiLian.Visible = false;
			}
			mCanvas_Effect.Visible = false;
		}
	}

	/// <summary>
	/// On the first call (_first true) the requested state is applied and recorded in
	/// mIsShiTongYan. Later calls disable and switch off auto only when both flags are false;
	/// otherwise they restore the recorded state. Example: first (true, true) records on; a later
	/// (false, true) re-applies on; a later (false, false) forces off without updating the record.
	/// </summary>
	public void SetAuto(bool _enable, bool _checked, bool _first = true)
	{
		if(_first)
		{
			mBtn_Auto.Enable = true;
			if(_checked)
			{
				ShowAuto(true);
			}
			else
			{
				if(!_enable)
				{
					mBtn_Auto.Enable = false;
				}
				ShowAuto(false);
			}
			mIsShiTongYan = mBtn_Auto.IsChecked;
		}
		else
		{
			if(!_enable && !_checked)
			{
				mBtn_Auto.Enable = false;
				ShowAuto(false);
			}
			else
			{
				ShowAuto(mIsShiTongYan);
			}
		}
	}

	/// <summary>
	/// Shows the revive-count line by formatting the lua text fuhuocishu with n; hiding works even
	/// in battle-run mode, showing does not.
	/// </summary>
	public void SetRebirthNum(int n, bool show)
	{
		if(show)
		{
			if(!ProjectSetting.IsStartWithBattleRun)
			{
				if(mCanvas_Fuhuo != null)
				{
					mCanvas_Fuhuo.Visible = true;
					string tip = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "fuhuocishu");
					mLabel_Fuhuo.Text = string.Format(tip, n);
				}
			}		
		}	
		else
		{
			if(mCanvas_Fuhuo != null)
			{
				mCanvas_Fuhuo.Visible = false;
			}
		}
	}
	
	/// <summary>
	/// Null-safe because the shiliantip widget may be absent from the layout.
	/// </summary>
	public void SetShiLianTip(string s, bool show)
	{
		if(mLabel_ShiLian != null)
		{
			if(show)
			{
				mLabel_ShiLian.Visible = true;
				mLabel_ShiLian.Text = s;
			}
			else
			{
				mLabel_ShiLian.Visible = false;
			}
		}	
	}
	
	/// <summary>
	/// Keeps the toggle, the battle's auto mode and the auto effect consistent; it does not save
	/// setting 14 or update mIsShiTongYan.
	/// </summary>
	void ShowAuto(bool _auto)
	{
		mBtn_Auto.IsChecked = _auto;
		TianyuBattle.Instance.AutoBattle(_auto);

		if(mEffect_Auto != null)
		{
			mEffect_Auto.SetActive(_auto);
		}
	}

	/// <summary>
	/// Full reset that also hides the root. The close and auto button visibilities are restored to
	/// true so the next showing starts from a known state.
	/// </summary>
	public void Clear()
	{
		ClearImg();
		mCanvas_Effect.Visible = false;
		ClearResult();
		ClearEffect();
		ClearTeamTip();

		ShowCloseButton = true;
		ShowAutoBattle = true;
		
		mRoot.Visible = false;
	}

	public void ClearTip()
	{
        PopupBox.Instance.close();
	}
	
	public bool ShowAutoBattle
	{
		set
		{
			if(mBtn_Auto != null)
				mBtn_Auto.Visible = value;
		}
	}
	
	public bool ShowCloseButton
	{
		set
		{
			if(mBtn_Close != null)
				mBtn_Close.Visible = value;
		}
	}
		
	/// <summary>
	/// Looks up every widget by its layout edit name. The as casts yield null on a missing name or
	/// wrong type, and most fields are used later without checks.
	/// </summary>
	void InitCompmont()
	{
		
		mBtn_Close = mRoot.GetUI("close") as UETextButton;
		mBtn_Auto = mRoot.GetUI("auto") as UEToggleButton;
		mBtn_Auto2 = mRoot.GetUI("auto2") as UETextButton;
		mBtn_pmh = mRoot.GetUI("sz") as UETextButton;
		mLabel_AutoLv = mRoot.GetUI("autolv") as UETextButton;

		mLabel_time = mRoot.GetUI("sjs") as UELabel;
		mLabel_ceng = mRoot.GetUI("sjs1") as UELabel;
		
		mCanvas_Time = mRoot.GetUI("nk1") as UECanvas;
		mCanvas_Ceng = mRoot.GetUI("nk2") as UECanvas;
		
		mCanvas_Dun = mRoot.GetUI("dxz1") as UECanvas;
		mGauge_Dun = mRoot.GetUI("dxz3") as UEGauge;
		
		mCanvas_Win = mRoot.GetUI("win") as UECanvas;
		mCanvas_Lose = mRoot.GetUI("lose") as UECanvas;
        
		mImg_Time = mRoot.GetUI("big") as UECanvas;
        
		// Centre anchor and pivot on mImg_Time make the ScaleAction in Dou grow around the centre
		// rather than a corner.
		mImg_Time.Transform.anchorMax = new Vector2(0.5f, 0.5f);
		mImg_Time.Transform.anchorMin = new Vector2(0.5f, 0.5f);
		mImg_Time.Transform.pivot = new Vector2(0.5f, 0.5f);

		mCanvas_Shalou = mRoot.GetUI("shalou") as UEImageBox;
		mCanvas_Effect = mRoot.GetUI("effect") as UECanvas;
		
		mCanvas_CaiHong_Time = mRoot.GetUI("tsk1") as UECanvas;
		mLabel_CaiHong_Time = mRoot.GetUI("sxz1") as UELabel;
		
		mCanvas_CaiHong_Dao = mRoot.GetUI("dao") as UECanvas;
		mCanvas_CaiHong_DaoBg = mRoot.GetUI("daobg") as UECanvas;
		
		mImg__CaiHong_Time = mRoot.GetUI("djx") as UEImageBox;
		// Same centring for the countdown digit background so ShowCaiHongDao's pulse scales about
		// its middle.
		mCanvas_CaiHong_DaoBg.Transform.anchorMax = new Vector2(0.5f, 0.5f);
		mCanvas_CaiHong_DaoBg.Transform.anchorMin = new Vector2(0.5f, 0.5f);
		mCanvas_CaiHong_DaoBg.Transform.pivot = new Vector2(0.5f, 0.5f);
		
		mCanvas_CaiHong_Tip = mRoot.GetUI("tsy1") as UECanvas;
		mLabel_CaiHong_Tip = mRoot.GetUI("sxy1") as UELabel;
		
		mCanvas_MiJing = mRoot.GetUI("dp1") as UECanvas;
		mImg_Boss_Icon = mRoot.GetUI("sp1") as UEImageBox;
		mLabel_Boss_Time = mRoot.GetUI("sp4") as UELabel;
		mLabel_Boss_Name = mRoot.GetUI("sp5") as UELabel;
		mLabel_Boss_Lv = mRoot.GetUI("sp6") as UELabel;

		mCanvas_CaiHong_Time.Visible = false;
		mCanvas_CaiHong_Dao.Visible = false;
		mCanvas_CaiHong_Tip.Visible = false;
		mCanvas_MiJing.Visible = false;

		mCanvas_ShiLian = mRoot.GetUI("hero") as UECanvas;
		mLabel_Count = mRoot.GetUI("hero_count") as UELabel;
		mCanvas_ShiLian.Visible = false;

        
		mActivieyBtn = mRoot.GetUI("ricd") as UETextButton;

		mCanvas_Fuhuo = mRoot.GetUI("fuhuo") as UECanvas;
		mLabel_Fuhuo = mRoot.GetUI("cishu") as UELabel;

		mLabel_ShiLian = mRoot.GetUI("shiliantip") as UELabel;
		//小屏幕适配
		if(mLabel_ShiLian != null)
			mLabel_ShiLian.Transform.localPosition = new Vector3(mLabel_ShiLian.Transform.localPosition.x - (NewUGuiManger.Instance.ScreenWidth-NewUGuiManger.SCREEN_WIDTH)/2f, 
			                                                     mLabel_ShiLian.Transform.localPosition.y - (NewUGuiManger.Instance.ScreenHeight-NewUGuiManger.SCREEN_HEIGHT), 
			                                                     mLabel_ShiLian.Transform.localPosition.z);

		InitRich();
		InitClick();

		InitMiJing();
		InitTeamTip();
	}

	/// <summary>
	/// Creates a single-line rich text pane as wide as the tip canvas and 20 high, top-centred,
	/// used by ShowRichTip in place of the plain tip label.
	/// </summary>
	private void InitRich()
	{
		mRichText = new UERichTextPan();
		mRichText.UnityObject.name = "AlertTips";
		mRichText.RichTextLayer.SetEnableMultiline(false);
		mRichText.RichTextLayer.SetWidth(mCanvas_CaiHong_Tip.Width);
		mRichText.Size2D = new Vector2(mCanvas_CaiHong_Tip.Width, 20);
		mRichText.RichTextLayer.Anchor = CommonUI.Data.TextAnchor.C_T;
		mRichText.Y = 10;
		mCanvas_CaiHong_Tip.AddChild(mRichText);
		
		//小屏幕适配
		float offsetY = NewUGuiManger.Instance.ScreenHeight-NewUGuiManger.SCREEN_HEIGHT;
		// Moves the tip canvas by the extra screen height over the design height, e.g. a 100 pixel
		// taller screen adds 100 to its y.
		mCanvas_CaiHong_Tip.Position2D = new Vector2(mCanvas_CaiHong_Tip.Position2D.x, mCanvas_CaiHong_Tip.Position2D.y + offsetY);
	}
	
	/// <summary>
	/// All five buttons share one handler that branches on the sender's edit name; the autolv
	/// widget is not wired.
	/// </summary>
	void InitClick()
	{
		mBtn_Close.event_PointerClick += onTouchClick;
		mBtn_Auto.event_PointerClick += onTouchClick;
		mBtn_Auto2.event_PointerClick += onTouchClick;
		mBtn_pmh.event_PointerClick += onTouchClick;

		mActivieyBtn.event_PointerClick += onTouchClick;
	}
		
	/// <summary>
	/// Dispatches on the same edit names that InitCompmont passed to GetUI, so renaming a widget in
	/// the layout requires changing both places.
	/// </summary>
	public void onTouchClick(DisplayNode sender, UnityEngine.EventSystems.PointerEventData eventData)
	{
		UIComponent ui_component = sender as UIComponent;
		string name = ui_component.EditName;
      
		if (name == "close") 
		{
			Close();
			
		} 
		else if (name == "auto") 
		{
			// The toggle has already flipped when the click arrives, so IsChecked holds the new
			// state; the setting is saved locally and to the game server only when it differs from
			// what was stored.
			bool isSetingAuto = ProjectSetting.GetGameSetting(GAME_SETTING_BATTLE_AI) == 1? true:false;
			bool isAuto = mBtn_Auto.IsChecked;
			if(isSetingAuto != isAuto)
			{
				ProjectSetting.SetGameSetting(GAME_SETTING_BATTLE_AI, mBtn_Auto.IsChecked ? 1 : 0);
				ProjectSetting.SaveGameSetting();
				ProjectSetting.SaveGameSettingToGameSever();
			}

			Auto();
		}
		else if(name == "auto2")
		{
			// Clicking auto2 only explains why auto battle is unavailable; it shows the battle's
			// tip text as a floating message when one exists.
			if(TianyuBattle.Instance != null && !TianyuBattle.Instance.GetCanAuto())
			{
				string tip = TianyuBattle.Instance.GetAutoTip();
				if(!string.IsNullOrEmpty(tip))
				{
					FloatingTipsU.Instance.ShowFloatingTips(tip);
				}
			}
		}
		else if(name == "sz")
		{
			//拍卖行
			GotoUI.GotoUiWithTag(UITAG.GetTag("GameUIAuctionHouseMain"), 0);
		}
		else if(name == "ricd")
		{
			//日常活动
			GotoUI.GotoUiWithTag(UITAG.GetTag("GameUIActivity"), 0);
		}
	}
	
	/// <summary>
	/// Exits the battle to the city. In battle-run mode it does nothing. After a result or
	/// ShowClose it leaves at once; otherwise it asks for confirmation with a tip chosen by battle
	/// type and team state.
	/// </summary>
	public void Close()
	{
		if(!ProjectSetting.IsStartWithBattleRun)
		{
			if(mIsNotTip)
			{
				if(TianyuBattle.Instance != null)
				{
					TianyuBattle.Instance.CleanStory();
					TianyuBattle.Instance.HideDead();
				}
				
				GateMgr.Instance.EnterCity();
			}
			else
			{
				if(BattleClientData.Instance.BattleType == BattleClientType.Net_Event 
					|| BattleClientData.Instance.BattleType == BattleClientType.Net_MiJing 
					|| BattleClientData.Instance.BattleType == BattleClientType.NET_CaiHong
					 || BattleClientData.Instance.BattleType == BattleClientType.NET_YEWAI_PK)
				{
					// For these network types the tip comes from the battle itself through a
					// BattleClientNet cast.
					mTip = (TianyuBattle.Instance as BattleClientNet).GetTip();
				}
				else
				{
					// TeamLadder 0 with a positive TeamId selects gatequittip; any other
					// combination selects gatequittip_team.
					if(DataMgr.Instance.UserData.TeamLadder == 0 && DataMgr.Instance.UserData.TeamId > 0)
					{
						mTip = (string)luaFunction.Instance.doLuaFunction("getTextFormLua","textConfig/AllText", "gatequittip");
					}
					else
					{
						mTip = (string)luaFunction.Instance.doLuaFunction("getTextFormLua","textConfig/AllText", "gatequittip_team");
					}
				}

                // Confirm runs the same cleanup and EnterCity as the no-tip path; the cancel
                // callback is empty, so the player simply stays.
                PopupBox.Instance.ShowConfirmAlert("<size=22><color=white>" + mTip + "</color></size>",
                () =>
                {
                    if (TianyuBattle.Instance != null)
                    {
                        TianyuBattle.Instance.CleanStory();
                        TianyuBattle.Instance.HideDead();
                    }

                    GateMgr.Instance.EnterCity();
                },                
                ()=>
                {
                    
                }, UnityEngine.TextAnchor.MiddleCenter, string.Empty, string.Empty);
            }
			}
		}
	
	/// <summary>
	/// Null-safe because it may be called before or without the widgets being set up.
	/// </summary>
	public void EnableAuto(bool b)
	{
		if(mBtn_Auto != null)
		{
			mBtn_Auto.Enable = b;
		}
	}
	
	/// <summary>
	/// Applies the toggle's new state when the battle accepts input. When it does not, the click is
	/// undone by flipping the toggle back. Either way the resulting state is saved locally to
	/// setting 14, shown by the auto effect and recorded in mIsShiTongYan.
	/// </summary>
	public void Auto()
	{
		if(TianyuBattle.Instance != null && TianyuBattle.Instance.GetCanOperate())
		{
			if(!ProjectSetting.IsStartWithBattleRun)
			{
				TianyuBattle.Instance.AutoBattle(mBtn_Auto.IsChecked);
			}
		}
		else
		{
			mBtn_Auto.IsChecked = !mBtn_Auto.IsChecked;
		}
		
		ProjectSetting.SetGameSetting(GAME_SETTING_BATTLE_AI, mBtn_Auto.IsChecked ? 1 : 0);
		ProjectSetting.SaveGameSetting();
		
		if(mEffect_Auto != null)
		{
			mEffect_Auto.SetActive(mBtn_Auto.IsChecked);
		}

		mIsShiTongYan = mBtn_Auto.IsChecked;
	}
	
	/// <summary>
	/// Shows a seconds countdown as mm:ss. For example, 125 gives 02:05, and minutes wrap at 60, so
	/// 3725 also gives 02:05. Zero or negative shows the exit text without changing canvas
	/// visibility. All updates are ignored while mIsTuiChu is set.
	/// </summary>
	public void ShowTime(int time)
	{
        if (!mIsTuiChu)
        {
			if(time > 0)
			{
				string s = "mm:ss";
				s = s.Replace("mm", ((time / 60) % 60).ToString("d2"));
				s = s.Replace("ss", (time % 60).ToString("d2"));
				
				mCanvas_Time.Visible = true;
				mLabel_time.Text = s;
				
				if(mEffect_Time != null)
				{
					// Activating only when inactive avoids restarting the hourglass effect on
					// every tick.
					if(!mEffect_Time.activeSelf)
					{
						mEffect_Time.SetActive(true);
					}
				}
			}
			else
			{
				mLabel_time.Text = mTimeOver;
			}
        }
	}
	
	/// <summary>
	/// Switches the timer to caller-supplied text and sets mIsTuiChu so later numeric ShowTime
	/// calls cannot overwrite it; an empty string shows mTimeOver.
	/// </summary>
	public void ShowTime(string time)
	{
		mIsTuiChu = true;
		if(!string.IsNullOrEmpty(time))
		{
			mCanvas_Time.Visible = true;
			mLabel_time.Text = time;
			
			if(mEffect_Time != null)
			{
				if(!mEffect_Time.activeSelf)
				{
					mEffect_Time.SetActive(true);
				}
			}
		}
		else
		{
			mLabel_time.Text = mTimeOver;
		}
	}
	
	/// <summary>
	/// Plays one 0.2 second pulse to 1.3 scale on the big time image, resetting the scale first so
	/// repeated pulses start from 1.
	/// </summary>
	void Dou()
	{
		if(mIsDou)
		{
			mImg_Time.Transform.localScale = Vector3.one;

			ScaleAction action = new ScaleAction();
			action.Duration = 0.2f;
			action.PlayMode = 1;
			action.ScaleX = 1.3f;
			action.ScaleY = 1.3f;
			mImg_Time.AddAction(action);

			mIsDou = false;
		}
	}
	
	/// <summary>
	/// Formats mCeng with the floor number; zero or negative hides the floor canvas.
	/// </summary>
	public void ShowStep(int step)
	{
		if(step > 0)
		{		
			mCanvas_Ceng.Visible = true;
			mLabel_ceng.Text = string.Format(mCeng, step);
		}
		else
		{
			mCanvas_Ceng.Visible = false;
		}
	}

	/// <summary>
	/// Zero or negative hides the gauge canvas, and the gauge keeps its last value until the next
	/// positive call.
	/// </summary>
	public void ShowDun(float dun)
	{
		if(dun > 0)
		{
			mGauge_Dun.Value= dun;
			mCanvas_Dun.Visible = true;
		}
		else
		{
			mCanvas_Dun.Visible = false;
		}
	}

	public void InitEffect()
	{
		// Offsets the effect canvas by half the extra width and half the extra height; for
		// example, 200 extra width and 100 extra height move it by -100 in x and +50 in y.
		float w = NewUGuiManger.Instance.ScreenWidth-NewUGuiManger.SCREEN_WIDTH;
		float h = NewUGuiManger.Instance.ScreenHeight-NewUGuiManger.SCREEN_HEIGHT;
		mCanvas_Effect.Position2D = new Vector2(mCanvas_Effect.Position2D.x - w/2f, mCanvas_Effect.Position2D.y+h/2f);
		mCanvas_Effect.Visible = false;
	}

	/// <summary>
	/// Shows the effect canvas at full alpha and fades it to 0 over 3 seconds, then hides it.
	/// </summary>
	public void ShowBoss()
	{
		ClearBoss();
		mCanvas_Effect.Visible = true;
		mCanvas_Effect.Alpha = 1;

		FadeAction action = new FadeAction();
		action.Duration = 3;
		action.TargetAlpha = 0;
		action.ActionFinishCallBack = (sender)=>{
			mCanvas_Effect.Visible = false;
		};
		mCanvas_Effect.AddAction(action);
		
	}

	public void ClearBoss()
	{
		mCanvas_Effect.Visible = false;
	}

	/// <summary>
	/// Issues six async loads. Each callback sets every child transform to layer 9, parents the
	/// instance under its widget and leaves it inactive until a Show method enables it. The fields
	/// stay null until their callback has run.
	/// </summary>
	public void Init3DEffect()
	{
		ResourceManager.ResourceMgr.Instance.RequestUnitInstance(Effect_Win, ( url, obj, data) =>{
			
			mEffect_Win = obj;
			foreach(Transform t in mEffect_Win.GetComponentsInChildren(typeof(Transform)))
			{
				t.gameObject.layer = 9;
			}
			mEffect_Win.transform.SetParent(mCanvas_Win.Transform);
			mEffect_Win.transform.localPosition = Vector3.zero;
			mEffect_Win.transform.localScale = Vector3.one;
			mEffect_Win.SetActive(false);
		}, null);
		
		ResourceManager.ResourceMgr.Instance.RequestUnitInstance(Effect_Lose, ( url, obj, data) =>{
            

			mEffect_Lose = obj;
			foreach(Transform t in mEffect_Lose.GetComponentsInChildren(typeof(Transform)))
			{
				t.gameObject.layer = 9;
			}
			mEffect_Lose.transform.SetParent(mCanvas_Lose.Transform);
			mEffect_Lose.transform.localPosition = Vector3.zero;
			mEffect_Lose.transform.localScale = Vector3.one;
			mEffect_Lose.SetActive(false);
		}, null);
		
		ResourceManager.ResourceMgr.Instance.RequestUnitInstance(Effect_Close, ( url, obj, data) =>{
			mEffect_Close = obj;
			foreach(Transform t in mEffect_Close.GetComponentsInChildren(typeof(Transform)))
			{
				t.gameObject.layer = 9;
			}
			mEffect_Close.transform.SetParent(mBtn_Close.Transform);
			// The offset (Width/2, -Height/2) places the effect at the centre of the close button
			// in its local space; the time and auto effects use the same rule.
			mEffect_Close.transform.localPosition = new Vector3(mBtn_Close.Width / 2, -mBtn_Close.Height / 2, 0);
			mEffect_Close.transform.localScale = Vector3.one;
			mRoot.SetEffectLocalDepth(mEffect_Close, 1);
			mEffect_Close.SetActive(false);
		}, null);
		
		ResourceManager.ResourceMgr.Instance.RequestUnitInstance(Effect_Time, ( url, obj, data) =>{
			mEffect_Time = obj;
			foreach(Transform t in mEffect_Time.GetComponentsInChildren(typeof(Transform)))
			{
				t.gameObject.layer = 9;
			}
			mEffect_Time.transform.SetParent(mCanvas_Shalou.Transform);
			mEffect_Time.transform.localPosition = new Vector3(mCanvas_Shalou.Width / 2, -mCanvas_Shalou.Height / 2, 0);
			mEffect_Time.transform.localScale = Vector3.one;
			mRoot.SetEffectLocalDepth(mEffect_Time, 1);
			mEffect_Time.SetActive(false);
		}, null);
		
		ResourceManager.ResourceMgr.Instance.RequestUnitInstance(Effect_Auto, ( url, obj, data) =>{

			mEffect_Auto = obj;
			foreach(Transform t in mEffect_Auto.GetComponentsInChildren(typeof(Transform)))
			{
				t.gameObject.layer = 9;
			}
			mEffect_Auto.transform.SetParent(mBtn_Auto.Transform);
			mEffect_Auto.transform.localPosition = new Vector3(mBtn_Auto.Width / 2, -mBtn_Auto.Height / 2, 0);
			mEffect_Auto.transform.localScale = Vector3.one;
			mRoot.SetEffectLocalDepth(mEffect_Auto, 1);
			mEffect_Auto.SetActive(false);
		}, null);
		
		ResourceManager.ResourceMgr.Instance.RequestUnitInstance(Effect_Tip, ( url, obj, data) =>{
			mEffect_Tip = obj;
			foreach(Transform t in mEffect_Tip.GetComponentsInChildren(typeof(Transform)))
			{
				t.gameObject.layer = 9;
			}
			mEffect_Tip.transform.SetParent(mCanvas_Up.Transform);
			mEffect_Tip.transform.localPosition = new Vector3(mCanvas_Up.Width / 2, 0, 0);
			mEffect_Tip.transform.localScale = Vector3.one;
			// Depth -1 for the tip effect, against 1 for the others, sets its local draw depth in
			// the opposite direction relative to its parent.
			mRoot.SetEffectLocalDepth(mEffect_Tip, -1);
			mEffect_Tip.SetActive(false);
		}, null);
	}
	
	public void ShowCloseEffect()
	{
		if(mEffect_Close != null)
		{
			mEffect_Close.SetActive(true);
		}
	}
	
	/// <summary>
	/// Marks the battle as ready to leave without confirmation and highlights the close button.
	/// </summary>
	public void ShowClose()
	{
		mIsNotTip = true;
		if(mEffect_Close != null)
		{
			mEffect_Close.SetActive(true);
		}
	}
	
	/// <summary>
	/// Marks the battle as ended so Close skips confirmation. One fade action runs on the chosen
	/// canvas; after 1.5 seconds it hides both result canvases and effects and highlights the close
	/// button. Both alphas are reset to 1 first so an earlier fade does not leave the canvas
	/// invisible.
	/// </summary>
	public void ShowResult(bool win)
	{
		mIsNotTip = true;
		
		mCanvas_Win.Alpha = 1;
		mCanvas_Lose.Alpha = 1;
		
		
		FadeAction action = new FadeAction();
		action.Duration = 1.5f;
		action.TargetAlpha = 0;
		action.ActionFinishCallBack = (sender)=>{
				ClearResult();
				if(mEffect_Close != null)
				{
					mEffect_Close.SetActive(true);
				}
			};
					
		if(win)
		{
			mCanvas_Win.Visible = true;
			mCanvas_Win.AddAction(action);
			
			if(mEffect_Win != null)
			{
				mEffect_Win.SetActive(true);
			}
		}
		else
		{
			mCanvas_Lose.Visible = true;
			mCanvas_Lose.AddAction(action);
			
			if(mEffect_Lose != null)
			{
				mEffect_Lose.SetActive(true);
			}
		}
	}

	public void ClearResult()
	{
		mCanvas_Win.Visible = false;
		mCanvas_Lose.Visible = false;
		
		if(mEffect_Win != null)
		{
			mEffect_Win.SetActive(false);
		}
		
		if(mEffect_Lose != null)
		{
			mEffect_Lose.SetActive(false);
		}
	}
	
	/// <summary>
	/// Turns off the close, time and auto effects; the win, lose and tip effects are handled by
	/// ClearResult and ShowTeamTipAlpha_Up.
	/// </summary>
	public void ClearEffect()
	{
		if(mEffect_Close != null)
		{
			mEffect_Close.SetActive(false);
		}
		
		if(mEffect_Time != null)
		{
			mEffect_Time.SetActive(false);
		}
		
		if(mEffect_Auto != null)
		{
			mEffect_Auto.SetActive(false);
		}
	}

	/// <summary>
	/// Last digit shown by ShowCaiHongDao; starting at 0 means a first call with 0 is skipped as
	/// unchanged.
	/// </summary>
	int mLastCaiHongDao = 0;
	/// <summary>
	/// Takes milliseconds; for example, 65432 yields minutes 01 and seconds 05, with the last field
	/// from t % 60. Above 10000 ms the text is white. At or below it the text turns red and the
	/// whole-second digit drives ShowCaiHongDao. Negative input is clamped to 0 and shows 00:00:00.
	/// </summary>
	public void ShowCaiHongTime(int t)
	{
		string time = "mm:ss:cc";
		time = time.Replace("mm", ((t / 60 / 1000) % 60).ToString("d2"));
		time = time.Replace("ss", ((t / 1000) % 60).ToString("d2"));
		time = time.Replace("cc", (t % 60).ToString("d2"));
		mCanvas_CaiHong_Time.Visible = true;
		if(t > 10000)
		{
			mLabel_CaiHong_Time.Text = time;
			mLabel_CaiHong_Time.FontColor = Color.white;
		}
		else
		{
			mLabel_CaiHong_Time.Text = time;
			if(t < 0)
			{
				t = 0;
				mLabel_CaiHong_Time.Text = "00:00:00";
			}
			mLabel_CaiHong_Time.FontColor = Color.red;
			ShowCaiHongDao(t/1000);
		}
	}
	
	/// <summary>
	/// Pulses a large digit only when it changes and lies in 0 to 9. The digit picks atlas tile
	/// daojishi plus the number, the background scales to 1.5 over 0.2 seconds, and the digit
	/// canvas hides when the action ends.
	/// </summary>
	public void ShowCaiHongDao(int t)
	{
		if(t != mLastCaiHongDao)
		{
			if(t <= 9 && t >= 0)
			{
				mLastCaiHongDao = t;
				mCanvas_CaiHong_Dao.Visible = true;
				mCanvas_CaiHong_DaoBg.Transform.localScale = Vector3.one;

				Rectangle2D rect = new Rectangle2D();
				UnityImage unityImage = NewUGuiManger.Instance.ParseAtlasTile("#shuzi_fox/output/shuzi.xml|daojishi|" + t, out rect);
				UILayout uiLayout = UILayout.CreateUILayoutImage((UILayoutStyle)10, unityImage, 1, rect);
				mImg__CaiHong_Time.Layout = uiLayout;

				ScaleAction action = new ScaleAction();
				action.Duration = 0.2f;
				action.PlayMode = 1;
				action.ScaleX = 1.5f;
				action.ScaleY = 1.5f;
				action.ActionFinishCallBack = (IActionCompment s)=>{
					mCanvas_CaiHong_Dao.Visible = false;
				};
				mCanvas_CaiHong_DaoBg.AddAction(action);
			}
		}
	}
	
	/// <summary>
	/// The plain label and the rich text pane share the tip canvas, so each tip method hides the
	/// other one; an empty string hides the canvas.
	/// </summary>
	public void ShowCaiHongTip(string s)
	{
		if(string.IsNullOrEmpty(s))
		{
			mCanvas_CaiHong_Tip.Visible = false;
		}
		else
		{
			mCanvas_CaiHong_Tip.Visible = true;
			mRichText.Visible = false;
			mLabel_CaiHong_Tip.Visible = true;
			mLabel_CaiHong_Tip.Text = s;
		}
	}
	
	public void ShowRichTip(string s)
	{
		if(string.IsNullOrEmpty(s))
		{
			mCanvas_CaiHong_Tip.Visible = false;
		}
		else
		{
			mCanvas_CaiHong_Tip.Visible = true;
			mLabel_CaiHong_Tip.Visible = false;
			
			mRichText.Visible = true;
			// The string must be well-formed markup that XmlUtil can parse before it is decoded
			// into attributed text.
			XmlDocument xmlDocument = XmlUtil.FromString(s, false);
			mRichText.RichTextLayer.SetString(UIFactory.Instance.DecodeAttributedString(xmlDocument, null));
		}
	}

	public void HidePaiMai()
	{
		mBtn_pmh.Visible = false;
		HideActivity();
	}
	
	public void HideActivity()
	{
		if(mActivieyBtn != null)
			mActivieyBtn.Visible = false;
	}

	UECanvas JinBiCanvas;
	UEGauge JinBiJinDu;
	/// <summary>
	/// Looks up the gold gauge canvas, moves it down by the extra screen height as in InitRich, and
	/// hides it until ShowJinBi.
	/// </summary>
	public void InitMiJing()
	{
		JinBiCanvas = mRoot.GetUI("dxp1") as UECanvas;
		JinBiJinDu  = mRoot.GetUI("dxp2") as UEGauge;
		float offsetY = NewUGuiManger.Instance.ScreenHeight-NewUGuiManger.SCREEN_HEIGHT;
		JinBiCanvas.Position2D = new Vector2(JinBiCanvas.Position2D.x, JinBiCanvas.Position2D.y + offsetY);
		JinBiCanvas.Visible = false;
	}

	public void ClearMiJing()
	{
		if(JinBiCanvas != null)
		{
			JinBiCanvas.Visible = false;
		}	
	}

	/// <summary>
	/// Shows the gold gauge with value f and caption s; the fields are not null-checked, so
	/// InitMiJing must have found both widgets.
	/// </summary>
	public void ShowJinBi(float f, string s)
	{
		JinBiCanvas.Visible = true;
		JinBiJinDu.Value = f;
		JinBiJinDu.Text = s;
	}

	/// <summary>
	/// Fills the boss panel with name and formatted level, and with a head icon when the unit
	/// properties give one. The icon is taken from mImgs if cached, otherwise created from the
	/// big_picture folder. A null info hides the panel.
	/// </summary>
	public void ShowBoss(UnitInfo info, int lv)
	{
		if(info != null)
		{
			mCanvas_MiJing.Visible = true;
			mLabel_Boss_Name.Text = info.Name;
			mLabel_Boss_Lv.Text = string.Format((string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "COMMON_TEXT_LV1"), lv);
			
			string icon = (info.Properties as TianyuUnitProperties).HeadIcon;
			if(!string.IsNullOrEmpty(icon))
			{
				UnityImage image = null;
				if(mImgs != null && mImgs.TryGetValue(icon, out image))
				{
				}
				else
				{
					image = GameUtil.CreateUnityImage(icon, "/big_picture/fbt1/", ".png");
				}
				
				if(image != null)
				{
					UILayout headUILayout = UILayout.CreateUILayoutImage((UILayoutStyle)9, image, 1, null);
					mImg_Boss_Icon.Layout = headUILayout;
				}
			}
		}
		else
		{
			mCanvas_MiJing.Visible = false;
		}
	}
	
	/// <summary>
	/// Milliseconds to mm:ss; for example, 125000 gives 02:05.
	/// </summary>
	public void ShowBossTime(int t)
	{
		string time = "mm:ss";
		time = time.Replace("mm", ((t / 1000 / 60) % 60).ToString("d2"));
		time = time.Replace("ss", ((t / 1000) % 60).ToString("d2"));
		mLabel_Boss_Time.Text = time;
	}

	UECanvas mCanvas_Up;
	UECanvas mCanvas_Down;
	UEImageBox mImg_Up;
	UELabel mLabel_Up;
	UERichTextPan mTeamTip_Up;
	UEImageBox mImg_Down;
	UELabel mLabel_Down;
	UERichTextPan mTeamTip_Down;
	/// <summary>
	/// Builds two banners, up and down, each a single-line rich text pane inside its label, with
	/// the label moved to local zero; both banners start hidden.
	/// </summary>
	private void InitTeamTip()
	{
		mCanvas_Up = mRoot.GetUI("bsj1") as UECanvas;
		mCanvas_Down = mRoot.GetUI("bsj2") as UECanvas;

		mImg_Up = mRoot.GetUI("bjtu1") as UEImageBox;
		mLabel_Up = mRoot.GetUI("bs1") as UELabel;
		mLabel_Up.Transform.localPosition = Vector3.zero;//小屏幕适配
		mTeamTip_Up = new UERichTextPan();
		mTeamTip_Up.UnityObject.name = "mTeamTip_Up";
		mTeamTip_Up.RichTextLayer.SetEnableMultiline(false);
		mTeamTip_Up.RichTextLayer.SetWidth(mCanvas_Up.Width);
		mTeamTip_Up.Size2D = new Vector2(mCanvas_Up.Width, 20);
		mTeamTip_Up.RichTextLayer.Anchor = CommonUI.Data.TextAnchor.C_T;
		mTeamTip_Up.Y = 20;
		mLabel_Up.AddChild(mTeamTip_Up);

		mImg_Down = mRoot.GetUI("bjtu2") as UEImageBox;
		mLabel_Down = mRoot.GetUI("bs2") as UELabel;
		mLabel_Down.Transform.localPosition = Vector3.zero;//小屏幕适配
		mTeamTip_Down = new UERichTextPan();
		mTeamTip_Down.UnityObject.name = "mTeamTip_Down";
		mTeamTip_Down.RichTextLayer.SetEnableMultiline(false);
		mTeamTip_Down.RichTextLayer.SetWidth(mCanvas_Down.Width);
		mTeamTip_Down.Size2D = new Vector2(mCanvas_Down.Width, 20);
		mTeamTip_Down.RichTextLayer.Anchor = CommonUI.Data.TextAnchor.C_T;
		mTeamTip_Down.Y = 10;
		mLabel_Down.AddChild(mTeamTip_Down);

		mCanvas_Up.Visible = false;
		mCanvas_Down.Visible = false;
	}

	/// <summary>
	/// Detaches the rich text panes added in InitTeamTip; called from Destory.
	/// </summary>
	private void RemoveTeamTip()
	{
		if(mTeamTip_Up != null)
		{
			mTeamTip_Up.RemoveFromParent(true);
		}
		if(mTeamTip_Down != null)
		{
			mTeamTip_Down.RemoveFromParent(true);
		}
	}

	/// <summary>
	/// Also hides the revive count and the trial tip, so Show and Clear reset all of them together.
	/// </summary>
	public void ClearTeamTip()
	{
		mCanvas_Up.Visible = false;
		mCanvas_Down.Visible = false;
		SetRebirthNum(0, false);
		SetShiLianTip("", false);
	}
	/// <summary>
	/// Prepares the upper banner without showing it: the background is sized to the text width plus
	/// 40 and centred. For example, a 400 wide canvas and 200 wide text give a 240 wide image at x
	/// 80. Visibility waits for ShowTeamTipAlpha_Up.
	/// </summary>
	public void ShowTeamTip_Up(string s)
	{
		if(string.IsNullOrEmpty(s))
		{
			mCanvas_Up.Visible = false;
		}
		else
		{
			XmlDocument xmlDocument = XmlUtil.FromString(s, false);
			mTeamTip_Up.RichTextLayer.SetString(UIFactory.Instance.DecodeAttributedString(xmlDocument, null));
			mImg_Up.Width = mTeamTip_Up.RichTextLayer.ContentWidth + 40;
			mImg_Up.Transform.localPosition = new Vector3((mCanvas_Up.Width - mImg_Up.Width) / 2, 0, 0);


			mCanvas_Up.Visible = false;
			mCanvas_Up.Alpha = 0;
		}
	}
	/// <summary>
	/// Acts as the fade driver for the upper banner. The first positive alpha from the hidden, zero
	/// state shows the canvas and the tip effect. Dropping below full alpha turns the effect off.
	/// Returning to 0 only sets alpha and leaves the canvas visible.
	/// </summary>
	public void ShowTeamTipAlpha_Up(float a)
	{
        if (!mCanvas_Up.Visible && mCanvas_Up.Alpha == 0 && a > 0)
        {
            mCanvas_Up.Visible = true;

            if (mEffect_Tip != null)
                mEffect_Tip.SetActive(true);
        }
        else if (mCanvas_Up.Alpha == 1 && a < 1 && mEffect_Tip != null)
        {
            mEffect_Tip.SetActive(false);
        }
        
        mCanvas_Up.Alpha = a;
	}
	/// <summary>
	/// Same layout as ShowTeamTip_Up for the lower banner, which has no effect attached.
	/// </summary>
	public void ShowTeamTip_Down(string s)
	{
		if(string.IsNullOrEmpty(s))
		{
			mCanvas_Down.Visible = false;
		}
		else
		{
			XmlDocument xmlDocument = XmlUtil.FromString(s, false);
			mTeamTip_Down.RichTextLayer.SetString(UIFactory.Instance.DecodeAttributedString(xmlDocument, null));
			mImg_Down.Width = mTeamTip_Down.RichTextLayer.ContentWidth + 40;
			mImg_Down.Transform.localPosition = new Vector3((mCanvas_Down.Width - mImg_Down.Width) / 2, 0, 0);
			
			mCanvas_Down.Visible = false;
			mCanvas_Down.Alpha = 0;
		}
	}
	/// <summary>
	/// Reveals the lower banner on the first positive alpha after ShowTeamTip_Down left it hidden
	/// at 0; afterwards only the alpha changes.
	/// </summary>
	public void ShowTeamTipAlpha_Down(float a)
	{
		if(!mCanvas_Down.Visible && mCanvas_Down.Alpha == 0 && a > 0)
		{
			mCanvas_Down.Visible = true;
		}
		mCanvas_Down.Alpha = a;
	}
	
	/// <summary>
	/// Formats the lua text hero_count with the current and maximum counts, in that order.
	/// </summary>
	public void ShowHeroShiLian(int curNum, int maxNum)
	{
		mCanvas_ShiLian.Visible = true;
		string tip = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", "hero_count");
		mLabel_Count.Text = string.Format(tip, curNum, maxNum);
	}
}
