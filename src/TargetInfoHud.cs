/*
 * Drives the HUD panel for the selected target: portrait, name, level, health, PVP rage,
 * skill-cast bar, buff icons and a fading damage overlay. The constructor loads the GUI XML, binds
 * the non-player widgets, then initBattle binds the player-side (suffix 1) widgets from one of two
 * sets chosen by the current scene type. ChangeTarget sets up a new target: ShowInfo sets
 * isPlayer, and most later setters use it to pick between the player and non-player widgets.
 * BuffUpdate advances the auto-hide timer by Time.deltaTime and refreshes buff covers and timers,
 * and buff icons are kept in the same order as buffList.
 */
using UnityEngine;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using CommonUI_Unity3D.Impl;
using CommonAI.Zone;
using Assets.Scripts;
using UnityEngine.EventSystems;
using CommonUnity3D;

/// <summary>
/// Implements the UserDatas observer interface, but Notify returns false and both attach hooks are
/// empty, so every update reaches this HUD through its public methods.
/// </summary>
public class TargetInfoHud : IObserver<UserDatas>
{
    #region 子类
    /// <summary>
    /// A temporary white bar laid over the non-player health gauge after a hit; it fades on each
    /// OnUpdate and asks the HUD to drop it once fully transparent.
    /// </summary>
    public class HPEffect
    {
        //控件类
        public UEImageBox mHPEffCanvas;
        //计时
        private int runTime;

        public HPEffect(UEImageBox hpCanvas)
        {
            mHPEffCanvas = hpCanvas; runTime = 0;
        }

        /// <summary>
        /// runTime is an int, but it is compared against 0.5 and 0.8. No int is both at least 0.5
        /// and below 0.8, so the scale branch is never reached. The fade branch runs once runTime
        /// is 1 or more, which with a positive delta is from the first call.
        /// </summary>
        public void OnUpdate(int delta)
        {
            runTime += delta;

            if (runTime >= 0.5f && runTime < 0.8f)
            {
                mHPEffCanvas.Scale = new Vector2(1.5f, 1.5f);
            }
            else if (runTime >= 0.5f)
            {
                // Each call takes 0.1 off the alpha, so from full opacity the bar is gone after
                // about ten calls.
                mHPEffCanvas.Alpha -= 0.1f;
                if (mHPEffCanvas.Alpha <= 0)
                {
                    // The effect holds no reference to its owner, so removal goes through the
                    // HudManager singleton, which removes whatever effect that HUD currently
                    // holds.
                    HudManager.Instance.TargetInfo.RemoveHPEff();
                }
            }
        }

        public void Remove()
        {
            mHPEffCanvas.Visible = false;
            mHPEffCanvas.RemoveFromParent(true);
        }
    }

    #endregion
    #region
    /// <summary>
    /// 单位头像命名
    /// </summary>
    public string ViewPlayerUUID
    {
        get
        {
            return mViewPlayerUUID;
        }
        set
        {
            mViewPlayerUUID = value;
        }
    }
    #endregion
    /// <summary>
    /// Root of the loaded GUI; GetUI finds child widgets by their names in the XML. Release sets it
    /// to null.
    /// </summary>
    private NewUGui mRoot;
    //非玩家血量
    private UECanvas mCanvas;
    private UEImageBox mFace;
    private UELabel mLevel;
    private UEGauge mHP;
    private UELabel mHPLabel;
    private UELabel mHPNumber;
    private UELabel mName;
    private UECanvas mBuffCanvas;

    //非玩家 蓄气条
    private UECanvas mSkillSingBar;
    private UEGauge mSkillSingGague;
    private UELabel mSkillSingLabel;
    private UECanvas mSkillShutDown;

    //玩家血量
    private UECanvas mCanvas1;
    //pvp血量
    private UECanvas mpvpCanvas1;
    private UEImageBox mFace1;
    private UELabel mLevel1;
    private UEGauge mHP1;
    private UELabel mHPLabel1;
    private UELabel mName1;
    /// <summary>
    /// PVP怒气条
    /// </summary>
    private UEGauge mAnger1;
    /// <summary>
    /// PVP怒气数字
    /// </summary>
    private UELabel mAngerLabel1;
    private UECanvas mBuffCanvas1;
    /// <summary>
    /// 血条title
    /// </summary>
    private UELabel Tname;
    /// <summary>
    /// pvp头像按钮
    /// </summary>
    private UECanvas mHeadCanvas;
    /// <summary>
    /// 点击头像观看该玩家uuid
    /// </summary>
    private string mViewPlayerUUID;
    #region 属性
    /// <summary>
    /// Running sum of HP changes passed to SetHP since ChangeTarget reset it to 0; BuffUpdate
    /// checks it with mNewHP to decide on auto-hide.
    /// </summary>
    public int targetHP = 0;
    /// <summary>
    /// HP of the target when ChangeTarget was called; no other method changes it except
    /// RemoveTarget, which zeroes it.
    /// </summary>
    public int mNewHP = 0;
    public int mMaxHP = 0;
    /// <summary>
    /// Rage counterpart of targetHP, summed by SetAnger and reset by ChangeTarget and RemoveTarget.
    /// </summary>
    public int targetAnger = 0;
    public int mMaxAnger = 0;
    public int mNewAnger = 0;
    /// <summary>
    /// ShowInfo compares this with Playable to choose the player or the non-player layout.
    /// </summary>
    private CommonAI.Zone.UnitInfo.UnitType mTargetType = CommonAI.Zone.UnitInfo.UnitType.Playable;
    /// <summary>
    /// SetVisible only acts on flag while this is true; ChangeTarget sets it and RemoveTarget
    /// clears it.
    /// </summary>
    private bool hasTarget = false;
    /// <summary>
    /// While true, SetVisible forces the panel hidden whatever flag it gets; ChangeTarget clears
    /// it.
    /// </summary>
    public bool isDead = false;
    //血条特效控件
    private HPEffect mhPEff;
    //是否存在BUFF
    private bool hasBuff = false;
    //buff列表
    public System.Collections.Generic.List<BuffTemplate> buffList = new System.Collections.Generic.List<BuffTemplate>();
    //是否是玩家
    private bool isPlayer = true;
    #endregion

    /// <summary>
    /// Auto-hide countdown constructed with 2000; BuffUpdate advances it with elapsed milliseconds
    /// and hides the panel when Update returns true. Hide(false) and ChangeTarget restart it.
    /// </summary>
    private CommonLang.TimeExpire<int> mShowTime = new CommonLang.TimeExpire<int>(2000);
    /// <summary>
    /// Suffix after the remaining cast time; replaced by a Lua text entry unless the project starts
    /// directly in battle.
    /// </summary>
    private string secondStr = "s";
    /// <summary>
    /// Layer count last drawn by SetTargetHP1; -1 matches no real count, so the next call rebuilds
    /// the atlas tiles. ChangeTarget sets it back to -1.
    /// </summary>
    public int mLastHpNum = -1;

    public TargetInfoHud()
    {
        Init();
    }

    private void Init()
    {
        // Every widget name looked up in InitCompmont and initBattle must exist in this XML.
        mRoot = NewUGui.CreateCS("kung_fox/ui_zjm_tou2.gui.xml",
            NewUGui.UILayer.HUD,
            1,
            UITAG.GetTag("GameUiTargetInfoHud"),
            false);

        // The panel starts hidden; ShowInfo or Hide(false) shows it.
        Hide(true);

        InitCompmont();

        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            // When the project starts directly in battle this lookup is skipped and the default
            // "s" stays.
            secondStr = luaFunction.Instance.getLuaString("textConfig/skillSing", "SECOND");
        }
    }

    /// <summary>
    /// 初始化强回最新的ui
    /// </summary>
    private void InitCompmont()
    {
        // A name that resolves to a widget of another type becomes null through the as cast.
        mCanvas = mRoot.GetUI("totalcontainers") as UECanvas;
        mFace = mRoot.GetUI("touxiang") as UEImageBox;
        mHP = mRoot.GetUI("xue1") as UEGauge;
        mHP.SetFillMode(UnityEngine.UI.Image.FillMethod.Horizontal, 1, false, true);
        mHPLabel = mRoot.GetUI("gvd1") as UELabel;
        mHPNumber = mRoot.GetUI("gvh") as UELabel;
        mLevel = mRoot.GetUI("dengji") as UELabel;
        mName = mRoot.GetUI("mz") as UELabel;
        mBuffCanvas = mRoot.GetUI("bfff") as UECanvas;

        mSkillSingBar = mRoot.GetUI("xxtk") as UECanvas;
        mSkillSingGague = mRoot.GetUI("xxa2") as UEGauge;
        mSkillSingLabel = mRoot.GetUI("xxa3") as UELabel;
        mSkillShutDown = mRoot.GetUI("jdk") as UECanvas;

        // All three containers start hidden; ShowInfo turns on the one matching the target and
        // scene.
        mCanvas.Visible = false;

        Tname = mRoot.GetUI("xzmn2") as UELabel;

        mCanvas1 = mRoot.GetUI("totalcontainers1") as UECanvas;
        mCanvas1.Visible = false;

        mpvpCanvas1 = mRoot.GetUI("totalcontainers2") as UECanvas;
        mpvpCanvas1.Visible = false;
        initBattle();
    }

    /// <summary>
    /// Binds the player-side fields to the widget set for the scene type current in DataMgr and
    /// moves the root anchor; calling it again rebinds them for whatever scene type is current
    /// then.
    /// </summary>
    public void initBattle()
    {
        mCanvas1.Visible = false;
        mpvpCanvas1.Visible = false;

        // The same six-type PVP set is tested in SetTargetHP1, SetTargetHP and ShowInfo, while
        // ShowReduceHpEff and BuffUpdate test five-type subsets, so a change to the set has to be
        // repeated in each.
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LADDER ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp ||
            DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH
            )
        {
            mpvpCanvas1.Visible = true;

            // PVP scenes pin the panel to the top-right corner; the else branch pins it to
            // top-centre.
            mRoot.mRoot.Transform.anchorMax = new Vector2(1.0f, 1.0f);
            mRoot.mRoot.Transform.anchorMin = new Vector2(1.0f, 1.0f);
            mRoot.mRoot.Transform.pivot = new Vector2(1.0f, 1.0f);

            mpvpCanvas1.Visible = true;
            mFace1 = mRoot.GetUI("tx2") as UEImageBox;
            mHP1 = mRoot.GetUI("xx3") as UEGauge;
            mHPLabel1 = mRoot.GetUI("gvd4") as UELabel;
            mAnger1 = mRoot.GetUI("xx4") as UEGauge;
            mAngerLabel1 = mRoot.GetUI("gvd5") as UELabel;
            // The PVP set has no level label, so with a player target SetLevel falls through and
            // writes the non-player mLevel label.
            mLevel1 = null;
            mName1 = mRoot.GetUI("mz1") as UELabel;
            mBuffCanvas1 = mRoot.GetUI("bfff2") as UECanvas;

            mHeadCanvas = mRoot.GetUI("toubt2") as UECanvas;
            mHeadCanvas.Enable = true;
            mHeadCanvas.IsInteractive = true;
            //开启点击只有在观战的时候
            if (TianyuBattle.Instance != null)
            {
                if (TianyuBattle.Instance.IsReplay || TianyuBattle.Instance.IsSee)
                {
                    mHeadCanvas.event_PointerClick = HeadClick;
                }
            }
        }
        else if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.FOUR_People_Scene)
        {
            // Four-player scenes hide the panel and bind no player-side widgets, so on the first
            // call mHP1 stays null and both HP setters return at once.
            Hide(true);
        }
        else
        {
            // mName1 and mHeadCanvas are not bound here, so SetName writes the non-player mName
            // label unless a PVP branch bound mName1 earlier.
            mRoot.mRoot.Transform.anchorMax = new Vector2(0.5f, 1.0f);
            mRoot.mRoot.Transform.anchorMin = new Vector2(0.5f, 1.0f);
            mRoot.mRoot.Transform.pivot = new Vector2(0.5f, 1.0f);

            mFace1 = mRoot.GetUI("tx1") as UEImageBox;

            mHP1 = mRoot.GetUI("xx1") as UEGauge;
            mHP1.SetFillMode(UnityEngine.UI.Image.FillMethod.Horizontal, 1, false, true);
            mHPLabel1 = mRoot.GetUI("gvd2") as UELabel;

            mAnger1 = mRoot.GetUI("xx2") as UEGauge;
            mAnger1.SetFillMode(UnityEngine.UI.Image.FillMethod.Horizontal, 1, false, true);
            mAngerLabel1 = mRoot.GetUI("gvd3") as UELabel;

            mLevel1 = mRoot.GetUI("dj1") as UELabel;
            mBuffCanvas1 = mRoot.GetUI("bfff1") as UECanvas;
        }
    }

    #region HUD 基础功能

    /// <summary>
    /// 重置显示时间
    /// </summary>
    /// <param name="hide"></param>
    public void Hide(bool hide)
    {
        // Showing also restarts the auto-hide countdown; hiding leaves it as it is.
        mRoot.mRoot.Visible = !hide;
        if (!hide)
        {
            mShowTime.Reset();
        }
    }

    /// <summary>
    /// 血条规则，播放血条数长度
    /// </summary>
    /// <param name="maxHP"></param>
    /// <returns></returns>
    public float HPShowRule(int maxHP)
    {
        // Splits max HP into M equal layers, M from 1 to 10 by bracket. Example: 25000 is in the
        // 30000 bracket, M = 3, one layer is about 8333.3; 5000 gives M = 1 and a single layer of
        // 5000. A max of 0 returns 0.
        float M = 1;

        if (maxHP <= 10000)
        {
            M = 1;
        }
        else if (maxHP <= 20000)
        {
            M = 2;
        }
        else if (maxHP <= 30000)
        {
            M = 3;
        }
        else if (maxHP <= 60000)
        {
            M = 4;
        }
        else if (maxHP <= 100000)
        {
            M = 5;
        }
        else if (maxHP <= 300000)
        {
            M = 6;
        }
        else if (maxHP <= 500000)
        {
            M = 7;
        }
        else if (maxHP <= 800000)
        {
            M = 8;
        }
        else if (maxHP <= 1000000)
        {
            M = 9;
        }
        else
        {
            M = 10;
        }

        return maxHP / M;
    }

    /// <summary>
    /// 设置血量
    /// </summary>
    /// <param name="newHP"></param>
    public void SetTargetHP1(int newHP, int maxHP)
    {
        if (mHP == null || mHP1 == null)
        {
            return;
        }
        float new_hp = newHP;
        float max_hp = maxHP;

        // hpRule is the HP held by one layer; the code below finds how many full layers lie
        // beneath the top one and how full that top one is.
        float hpRule = HPShowRule(maxHP);

        if (mHPNumber != null)
        {
            // The raw "cur/max" text is written in every scene type.
            mHPNumber.Text = newHP + "/" + maxHP;
        }

        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LADDER ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)
        {
            mHPLabel1.Text = newHP + "/" + maxHP;

            // PVP scenes get a plain percentage bar with no layers or tile changes.
            mHP1.Value = (double)(new_hp / max_hp * 100);
        }
        else
        {
            // HPShowRule already returns maxHP for these values, so these targets keep a single
            // layer.
            if (max_hp < 1000)
            {
                hpRule = max_hp;
            }

            // Example: 20000 of 25000 with a layer of about 8333.3 gives HP about 3333.3, p about
            // 0.4 and num 2 full layers below the top one.
            float HP = newHP % hpRule;
            float p = max_hp == 0 ? 0 : (HP) / (hpRule);
            int num = (int)hpRule == 0 ? 0 : newHP / (int)hpRule;

            // When health falls exactly on a layer boundary, show the lower layer as full instead
            // of the next layer as empty. Example: 16667 of 25000 gives num 2, HP about 0, so the
            // result is p 1 and num 1.
            if (HP < 1 && newHP != 0 && num > 0)
            {
                p = 1;
                num--;
            }
            //当血条层数变化 
            if (mLastHpNum != num)
            {
                // bgTile is 43 + num clamped to 43..47 and fillTile one less clamped to 43..46, so
                // each count up to 4 gets its own tile pair. Example: num 2 gives background 45
                // and fill 44; num 0 gives 43 for both.
                int bgTile = 43 + num;
                int fillTile = bgTile - 1;

                mLastHpNum = num;

                bgTile = bgTile < 43 ? 43 : bgTile > 47 ? 47 : bgTile;
                fillTile = fillTile < 43 ? 43 : fillTile > 46 ? 46 : fillTile;

                //当层数小于0时，补底
                if (num <= 0)
                {
                    mHPLabel.Text = string.Empty;
                    mHPLabel1.Text = string.Empty;

                    // With no layer below, the fill layout and the layer label are cleared.
                    mHP.Layout = null;
                    mHP1.Layout = null;
                }
                else
                {
                    CommonUI.Gemo.Rectangle2D rect = new CommonUI.Gemo.Rectangle2D();
                    UnityImage image = NewUGuiManger.Instance.ParseAtlasTile(string.Format("#zhujiemian_fox/output/zhujiemian.xml|zjm_cbb|{0}", fillTile), out rect);
                    UILayout layout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_SIMPLE, image, 1, rect);

                    mHP.Layout = layout;

                    //只有玩家模式下显示
                    if (isPlayer)
                    {
                        // The count appears as "X n" on the label of the active widget set.
                        mHPLabel1.Text = "X" + num;
                    }
                    else
                    {
                        mHPLabel.Text = "X" + num;
                    }
                }

                CommonUI.Gemo.Rectangle2D bkRect = new CommonUI.Gemo.Rectangle2D();
                UnityImage bkImage = NewUGuiManger.Instance.ParseAtlasTile(string.Format("#zhujiemian_fox/output/zhujiemian.xml|zjm_cbb|{0}", bgTile), out bkRect);
                UILayout bkLayout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_SIMPLE, bkImage, 1, bkRect);

                if (isPlayer)
                {
                    if (DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.LADDER ||
                        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP ||
                        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE ||
                        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay ||
                        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp ||
                        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)
                    {
                        mHP1.StripLayout = bkLayout;
                    }
                }
                else
                {
                    mHP.StripLayout = bkLayout;
                }
            }

            // Clamped to 0..1; a negative newHP gives a negative remainder, which ends up as an
            // empty bar.
            p = System.Math.Max(System.Math.Min(1, p), 0);

            //只有玩家模式下显示
            if (isPlayer)
            {
                mHP1.Value = (double)(p * 100);
            }
            else
            {
                mHP.Value = (double)(p * 100);
            }
        }
    }

    /// <summary>
    /// Plain percentage variant that ChangeTarget uses. Negative HP becomes 0; outside PVP scenes
    /// the percentage is clamped to 0..100 and rounded up for the text, so 1 of 300 shows
    /// "1/300(1%)".
    /// </summary>
    public void SetTargetHP(int newHP, int maxHP)
    {
        if (mHP == null || mHP1 == null)
        {
            return;
        }

        newHP = newHP < 0 ? 0 : newHP;

        float new_hp = newHP;
        float max_hp = maxHP;

        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LADDER ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp ||
           DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)
        {
            mHPLabel1.Text = newHP + "/" + maxHP;

            mHP1.Value = (double)(new_hp / max_hp * 100);
        }
        else
        {
            float percent = new_hp / max_hp * 100;
            percent = percent < 0 ? 0 : percent > 100 ? 100 : percent;
            if (isPlayer)
            {
                mHP.Value = (double)percent;
            }
            else
            {
                mHP.Value = (double)percent;
            }

            if (mHPLabel != null)
            {
                // This variant has no layers, so any "X n" left by SetTargetHP1 is cleared.
                mHPLabel.Text = string.Empty;
            }

            if (mHPNumber != null)
            {
                mHPNumber.Text = newHP + "/" + maxHP + "(" + Mathf.CeilToInt(percent) + "%)";
            }
        }
    }

    /// <summary>
    /// 同步最大的血量与最新的血量
    /// </summary>
    /// <param name="newHP"></param>
    /// <param name="maxHP"></param>
    public void SetHP(int old, int newHP, int maxHP)
    {
        if (newHP < 0 || maxHP == 0)
        {
            return;
        }
        mMaxHP = maxHP;
        targetHP += newHP - old;
    }

    #region 掉血特效

    /// <summary>
    /// Draws the overlay over the part of the top layer that the old HP filled. Example: old 20000,
    /// max 25000, layer about 8333.3 gives per 0.4; on a 200-wide gauge the bar is 80 wide, placed
    /// 120 from the gauge's left edge.
    /// </summary>
    public void ShowReduceHpEff(int old, int newHP, int maxHP)
    {
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LADDER ||
        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP ||
        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE ||
        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH ||
                                                        old == newHP ||
                                                        DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp)
        {
            return;
        }

        float max = HPShowRule(maxHP);

        //从左往右算 layout所占的长度百分比
        float per = old % max / max;

        float posX = mHP.Size2D.x * (1 - per) + mHP.Position2D.x;
        // The bar is half the gauge's height and shifted down by a sixth of the gauge's own y
        // position.
        float posY = mHP.Position2D.y + (mHP.Position2D.y / 6);
        float hpLen = mHP.Size2D.x * per;
        float hpHeight = mHP.Size2D.y / 2;

        UEImageBox uiHP = new UEImageBox();
        uiHP.Name = "hp canvas";
        uiHP.Size2D = new Vector2(hpLen, hpHeight);
        uiHP.Position2D = new Vector2(posX, posY);

        UnityImage temp = GameUtil.CreateUnityImage("white", "/big_picture/", ".png");
        uiHP.Layout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_TEILE, temp, 1, null);

        // Any effect still fading is removed before this one is added.
        AddHPEff(new HPEffect(uiHP));
    }

    /// <summary>
    /// Inserts the overlay at child index 4 of the non-player container, so its drawing order
    /// depends on the child order in the XML.
    /// </summary>
    public void AddHPEff(HPEffect hpEff)
    {
        if (mhPEff != null)
            mhPEff.Remove();
        //血量底
        mCanvas.AddChildAt(hpEff.mHPEffCanvas, 4);
        mhPEff = hpEff;
    }

    /// <summary>
    /// Called by HPEffect when its fade ends and by Release.
    /// </summary>
    public void RemoveHPEff()
    {
        if (mhPEff != null)
        {
            mhPEff.Remove();
            mhPEff = null;
        }
    }

    public void UpdateHpEff(int delta)
    {
        if (mhPEff != null)
        {
            mhPEff.OnUpdate(delta);
        }
    }

    #endregion

    #region  更新PVP怒气

    /// <summary>
    /// Works only with a player target and bound rage widgets. Example: 30 of 100 fills 30; a max
    /// of 0 leaves the gauge empty.
    /// </summary>
    public void SetTargetAnger(int newAnger, int maxAnger)
    {
        if (mAnger1 == null || mAngerLabel1 == null || isPlayer == false)
        {
            return;
        }
        float new_Anger = newAnger;
        float max_Anger = maxAnger;

        float perAnger = max_Anger == 0 ? 0 : new_Anger / max_Anger;
        perAnger = System.Math.Max(System.Math.Min(1, perAnger), 0);
        mAnger1.Value = (double)(perAnger * 100);

        mAngerLabel1.Text = newAnger + "/" + maxAnger;
    }

    /// <summary>
    /// 同步最大的怒气与最新的怒气
    /// </summary>
    /// <param name="newAnger"></param>
    /// <param name="maxAnger"></param>
    public void SetAnger(int old, int newAnger, int maxAnger)
    {
        if (newAnger < 0 || maxAnger == 0)
        {
            return;
        }
        mMaxAnger = maxAnger;
        targetAnger += newAnger - old;
    }

    #endregion

    /// <summary>
    /// 设置等级
    /// </summary>
    /// <param name="level"></param>
    public void SetLevel(int level)
    {
        // The player label wins when bound; otherwise the non-player mLevel label gets the value,
        // even for a player target.
        if (isPlayer && mLevel1 != null)
        {
            mLevel1.Text = string.Empty + level;
        }
        else if (mLevel != null)
        {
            mLevel.Text = string.Empty + level;
        }
    }

    /// <summary>
    /// isDead overrides flag. This sets mRoot.Visible, a separate property from the
    /// mRoot.mRoot.Visible that Hide uses.
    /// </summary>
    public void SetVisible(bool flag)
    {
        if (hasTarget && mRoot != null)
        {
            mRoot.Visible = flag;
        }
        if (isDead && mRoot != null)
        {
            mRoot.Visible = false;
        }
    }

    /// <summary>
    /// 设置头像
    /// </summary>
    /// <param name="headIcon"></param>
    public void SetHeadIcon(string headIcon)
    {
        if (!isPlayer)
        {
            return;
        }

        // A non-numeric id logs an error and uses index 12; an index missing from the login atlas
        // falls back to a tile in the game atlas. The result goes only to the player portrait
        // mFace1.
        int headIndex = 1;

        try
        {
            headIndex = int.Parse(headIcon);
        }
        catch (System.Exception)
        {
            Debugger.LogError("The target head id is not number headIcon is " + headIcon);
            headIndex = 12;
        }

        CommonUI.Gemo.Rectangle2D rect = new CommonUI.Gemo.Rectangle2D();
        UnityImage imgTemp = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + headIndex, out rect);

        if (imgTemp == null)
        {
            Debugger.LogError("The target head id do not exits headIndex " + headIndex);
            imgTemp = NewUGuiManger.Instance.ParseAtlasTile("#/atlas_game_fox/output/game_fox.xml|tx_cbb|1", out rect);
        }
        if (imgTemp != null)
        {
            UILayout imgLayout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_CENTERED, imgTemp, 1, rect);
            if (isPlayer && mFace1 != null)
            {
                mFace1.Layout = imgLayout;
            }
        }
    }

    /// <summary>
    /// 设置姓名
    /// </summary>
    /// <param name="name"></param>
    public void SetName(string name)
    {
        // The title label Tname is set for every target type, before the per-type label.
        Tname.Text = name;
        if (isPlayer && mName1 != null)
        {
            mName1.Text = name;
        }
        else if (mName != null)
        {
            mName.Text = name;
        }
    }

    /// <summary>
    /// 是否显示头像、血量、等级、名字
    /// </summary>
    /// <param name="isShow"></param>
    public void ShowInfo(bool isShow)
    {
        // In city scenes nothing changes, not even isPlayer, so setters keep routing by the
        // previous target's type.
        if (mRoot == null || TianyuBattle.IsCity)
        {
            return;
        }

        Hide(!isShow);

        // Must run before the other setters in ChangeTarget, since they branch on the isPlayer
        // value set here.
        if (mTargetType == CommonAI.Zone.UnitInfo.UnitType.Playable)
        {
            mCanvas.Visible = false;
            if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LADDER ||
                DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP ||
                DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE ||
                DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH ||
                DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay ||
                DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp)
            {
                mpvpCanvas1.Visible = true;
            }
            else
            {
                mCanvas1.Visible = true;
            }
            isPlayer = true;
        }
        else
        {
            mCanvas.Visible = true;
            mCanvas1.Visible = false;
            mpvpCanvas1.Visible = false;
            isPlayer = false;
        }
    }

    /// <summary>
    /// 显示蓄气条
    /// </summary>
    /// <param name="isShow"></param>
    /// <param name="skillName"></param>
    public void ShowSkillSing(bool isShow, string skillName = "")
    {
        // An empty name leaves the previous text on the gauge, so hiding with an empty name keeps
        // it.
        if (mSkillSingBar != null && mSkillSingBar.Visible != isShow)
        {
            mSkillSingBar.Visible = isShow;
        }
        if (mSkillSingGague != null && !skillName.Equals(string.Empty))
        {
            mSkillSingGague.Text = skillName;
        }
    }

    /// <summary>
    /// 设置蓄气条是否可被中断
    /// </summary>
    /// <param name="isShutDown"></param>
    public void SkillSingCanShutDown(bool isShutDown)
    {
        // The marker is shown when isShutDown is false and hidden when it is true.
        if (mSkillShutDown != null && mSkillShutDown.Visible != !isShutDown)
        {
            mSkillShutDown.Visible = !isShutDown;
        }
    }

    /// <summary>
    /// 更新蓄气条和剩余时间
    /// </summary>
    /// <param name="curTime"></param>
    /// <param name="totalTime"></param>
    public void UpdateSkillSing(float curTime, float totalTime)
    {
        // Times are in milliseconds. Example: curTime 1500 of 2000 gives a gauge at 25 and a label
        // of "0.50" plus the suffix; once curTime reaches totalTime the gauge is 0.
        float per = 0.0F;

        if (curTime < totalTime)
        {
            per = 1 - (curTime / totalTime);
        }

        if (mSkillSingGague != null)
        {
            mSkillSingGague.Value = (double)(per * 100);
        }

        if (mSkillSingLabel != null)
        {
            mSkillSingLabel.Text = string.Format("{0:N2}", ((totalTime - curTime) / 1000.0F)) + secondStr;
        }
    }

    /// <summary>
    /// Resets all counters and buff icons; the next target must go through ChangeTarget to show
    /// anything again.
    /// </summary>
    public void RemoveTarget()
    {
        ShowInfo(false);
        ShowSkillSing(false, string.Empty);
        targetHP = 0;
        mMaxHP = 0;
        mNewHP = 0;
        targetAnger = 0;
        mNewAnger = 0;
        mMaxAnger = 0;
        hasTarget = false;
        buffList.Clear();
        mBuffCanvas.RemoveAllChildren(true);
        if (mBuffCanvas1 != null)
            mBuffCanvas1.RemoveAllChildren(true);

    }
    /// <summary>
    /// 切换目标
    /// </summary>
    /// <param name="head"></param>
    /// <param name="name"></param>
    /// <param name="level"></param>
    /// <param name="curHP"></param>
    /// <param name="maxHP"></param>
    /// <param name="type"></param>
    public void ChangeTarget(string head, string name, int level, int curHP, int maxHP, int curAnger, int maxAnger, CommonAI.Zone.UnitInfo.UnitType type, bool isShow = true)
    {
        hasTarget = true;
        isDead = false;
        // -1 forces SetTargetHP1 to rebuild its layer tiles for the new target.
        mLastHpNum = -1;

        targetHP = 0;
        mMaxHP = maxHP;
        mNewHP = curHP;

        targetAnger = 0;
        mMaxAnger = maxAnger;
        mNewAnger = curAnger;

        mTargetType = type;
        ShowInfo(isShow);
        SetHeadIcon(head);
        SetLevel(level);
        SetName(name);
        SetHP(curHP, curHP, maxHP);
        SetTargetHP(curHP, maxHP);
        SetAnger(curAnger, curAnger, maxAnger);
        SetTargetAnger(curAnger, maxAnger);
        mShowTime.Reset();
        // The setters above run with the isPlayer just set by ShowInfo; the countdown restarts so
        // auto-hide measures from this change.
        SetVisible(true);
    }
    #endregion

    #region 观察者

    public bool Notify(long status, UserDatas subject)
    {

        return false;
    }

    public void BeforeDetach(UserDatas subject)
    {

    }

    public void BeforeAttach(UserDatas subject)
    {
    }
    #endregion

    #region  BUFF显示列表

    /// <summary>
    /// Buffs with no icon are ignored. An overlay buff replaces any entry with the same template; a
    /// non-overlay duplicate is dropped. A new entry goes to the end of buffList and its icon takes
    /// the next slot, keeping index i of the list equal to child i of the canvas.
    /// </summary>
    public void BuffAdd(CommonAI.Zone.BuffTemplate buff)
    {
        if (string.IsNullOrEmpty(buff.IconName))
        {
            return;
        }
        if (buff.IsOverlay)
        {
            BuffRemove(buff);
        }
        for (int i = 0; i < buffList.Count; i++)
        {
            if (buffList[i].TemplateID == buff.TemplateID)
            {
                if (buff.IsOverlay)
                {
                    buffList.Remove(buffList[i]);
                }
                else
                {
                    return;
                }

            }
        }
        buffList.Add(buff);

        AddBuffIcon(buff.IconName);
    }

    /// <summary>
    /// Every entry with the buff's template is removed; RemoveBuffIcon then rebuilds all icons from
    /// the list.
    /// </summary>
    public void BuffRemove(CommonAI.Zone.BuffTemplate buff)
    {
        if (string.IsNullOrEmpty(buff.IconName))
        {
            return;
        }
        for (int i = 0; i < buffList.Count; i++)
        {
            if (buffList[i].TemplateID == buff.TemplateID)
            {
                buffList.Remove(buffList[i]);
                RemoveBuffIcon(i);
                if (buffList.Count == 0)
                {
                    hasBuff = false;
                }
            }
        }
    }

    /// <summary>
    /// Returns without adding anything unless both buff canvases are bound.
    /// </summary>
    public void AddBuffIcon(string iconName)
    {
        if (mBuffCanvas == null || mBuffCanvas1 == null)
            return;
        try
        {
            CommonUnity3D.UGUI.ImageSprite icon = NewUGuiManger.Instance.ParseImageSpriteFromAtlas("#/buff/output/buff.xml|buff|" + iconName, new Vector2(0, 0));
            CommonUnity3D.UGUI.ImageSprite cover = NewUGuiManger.Instance.ParseImageSpriteFromAtlas("#/atlas_game_fox/output/game_fox.xml|game_cbb|52", new Vector2(0, 0));
            if (icon != null && cover != null)
            {
                icon.Name = "buff icon";
                // Icons fill leftward from the right edge in 24-pixel steps, based on mBuffCanvas
                // even when the icon goes to mBuffCanvas1. Example: width 240 with two children
                // gives x 168.
                icon.Position2D = new Vector2(mBuffCanvas.Size2D.x - (mBuffCanvas.NumChildren + 1) * 24, 0);
                cover.Name = "cover";
                cover.Size2D = new Vector2(24, 24);
                cover.Graphics.type = UnityEngine.UI.Image.Type.Filled;
                cover.Graphics.fillMethod = UnityEngine.UI.Image.FillMethod.Radial360;
                cover.Graphics.fillOrigin = 2;
                // The cover must be child 0 and the time text child 1, because BuffUpdate reads
                // them by those indices.
                icon.AddChild(cover);
                UETextBox time = new UETextBox();
                time.Name = "buff time";
                time.Size2D = new Vector2(24, 12);
                time.Position2D = new Vector2(0, 24);
                time.FontSize = 12;
                icon.AddChild(time);
                hasBuff = true;
            }
            if (isPlayer)
            {
                mBuffCanvas1.AddChild(icon);
            }
            else
            {
                mBuffCanvas.AddChild(icon);
            }
        }
        catch (System.Exception e)
        {
            // A bad icon name drops the last listed buff. This assumes AddBuffIcon was called for
            // that entry, as BuffAdd does after adding it.
            Debugger.LogError("buff icon id config error  buff count " + buffList.Count + " , message " + (e.Message));
            buffList.Remove(buffList[buffList.Count - 1]);
        }
    }

    /// <summary>
    /// Whatever the child removal does, RefreshBuff then rebuilds every icon from buffList.
    /// </summary>
    public void RemoveBuffIcon(int index)
    {
        if (isPlayer)
        {
            if (mBuffCanvas1.NumChildren < index && mBuffCanvas1.GetChildAt(index) != null)
                mBuffCanvas1.RemoveChildAt(index, true);
        }
        else
        {
            if (mBuffCanvas.NumChildren < index && mBuffCanvas.GetChildAt(index) != null)
                mBuffCanvas.RemoveChildAt(index, true);
        }
        RefreshBuff();
    }

    /// <summary>
    /// Clearing and rebuilding in list order keeps icon indices aligned with buffList after any
    /// removal.
    /// </summary>
    public void RefreshBuff()
    {
        if (isPlayer)
        {
            if (mBuffCanvas1 == null)
            {
                return;
            }
            mBuffCanvas1.RemoveAllChildren(true);
        }
        else
        {
            if (mBuffCanvas == null)
            {
                return;
            }
            mBuffCanvas.RemoveAllChildren(true);
        }

        for (int i = 0; i < buffList.Count; i++)
        {
            AddBuffIcon(buffList[i].IconName);
        }
    }

    public void BuffUpdate(TianyuAIUnit unit)
    {
        //自动隐藏头像
        if (targetHP == 0 && mNewHP == 0 && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Local_Replay &&
            DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.LADDER &&
            DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.PVP &&
            DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.ARENA_BATTLE && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Fam_Local_Pvp && mRoot.mRoot.Visible)
        {
            if (mShowTime != null && mShowTime.Update((int)(Time.deltaTime * 1000)))
            {
                mShowTime.Reset();
                Hide(true);
            }
        }
        if (hasBuff && unit != null)
        {
            System.Collections.Generic.List<CommonAI.ZoneClient.ZoneUnit.BuffState> buffStatus = new System.Collections.Generic.List<CommonAI.ZoneClient.ZoneUnit.BuffState>();
            unit.GetBuffStatus(buffStatus);
            // Matches each listed buff to the unit's live state by template id; child i of the
            // active canvas is assumed to be buffList[i]'s icon.
            for (int i = 0; i < buffList.Count; i++)
            {
                for (int j = 0; j < buffStatus.Count; j++)
                {
                    CommonAI.ZoneClient.ZoneUnit.BuffState state = buffStatus[j];
                    if (state.Data.TemplateID == buffList[i].TemplateID)
                    {
                        CommonUnity3D.UGUI.DisplayNode nodeTemp = null;
                        if (isPlayer)
                        {
                            nodeTemp = mBuffCanvas1.GetChildAt(i);
                        }
                        else
                        {
                            nodeTemp = mBuffCanvas.GetChildAt(i);
                        }
                        CommonUnity3D.UGUI.ImageSprite cover = nodeTemp.GetChildAt(0) as CommonUnity3D.UGUI.ImageSprite;
                        cover.Graphics.fillAmount = state.CDPercent;

                        CommonAI.Zone.BuffTemplate buffTemp = TianyuBattleManager.Templates.GetBuff(state.BuffID);

                        UETextBox time = nodeTemp.GetChildAt(1) as UETextBox;
                        // Remaining seconds are lifetime times the unused fraction. Example: a
                        // 10000 ms buff at CDPercent 0.3 shows 7.
                        int sec = (int)(((buffTemp.LifeTimeMS / 1000) * (1 - state.CDPercent)));
                        time.XmlText = "<font anchor='2'>" + PublicConst.formatBuffTime(sec) + "</font>";

                        break;
                    }
                }
            }
        }
    }

    public void HeadClick(CommonUnity3D.UGUI.DisplayNode sender, PointerEventData eventData)
    {
        // Spectators and replay viewers move the camera to the player stored in mViewPlayerUUID.
        if (TianyuBattle.Instance.IsReplay || TianyuBattle.Instance.IsSee)
            TianyuBattle.Instance.SetCameraByUUId(mViewPlayerUUID);
    }

    #endregion

    /// <summary>
    /// Destroys the GUI and drops the overlay; mRoot is null afterwards, so the HUD cannot be shown
    /// again.
    /// </summary>
    public void Release()
    {
        mRoot.CloseAndDestroy();
        mRoot = null;
        buffList.Clear();
        RemoveHPEff();
    }
}
