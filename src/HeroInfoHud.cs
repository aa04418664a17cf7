/*
 * Builds and drives a HUD panel loaded from a GUI layout. It shows the player's portrait, name,
 * level, fight power and VIP value, plus HP and anger gauges and a row of buff icons with cooldown
 * fills. It also shows a pet portrait with a reset countdown, a strip with network type, clock and
 * battery, and a popup list of yaoji entries fetched from the server. The constructor loads the
 * layout and binds the widgets, and initBattle then points the shared fields (mFace1, mHP, mAnger,
 * mBuffCanvas and the rest) at one of two widget sets chosen by scene type. Outside code pushes
 * values in through the Set*, Buff* and pet methods and calls Update every frame; Update fans out
 * to the phone strip, the pet countdown and the yaoji timers. buffList is the model the buff icons
 * are rebuilt from, so icon i on mBuffCanvas stands for buffList[i].
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Setting;
using CommonAI.Zone;
using CommonAI.ZoneClient;


using CommonLang;
using CommonUI.Data;
using CommonUI.Gemo;
using CommonUI_Unity3D.Impl;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;


using pomelo;
using pomelo.area;
using pomelo.pet;

using Pomelo.DotNetClient;

using UnityEngine;
using UnityEngine.UI;


using Image = UnityEngine.UI.Image;
using Assets.Scripts.Game.GameMenu;

/// <summary>
/// HUD,头像、BUFF
/// </summary>
public class HeroInfoHud : IObserver<UserDatas>
{
    /// <summary>
    /// Ordered model of the buffs on screen. After RefreshBuff, child i of mBuffCanvas is the icon
    /// for buffList[i], and BuffUpdate relies on that pairing.
    /// </summary>
    public List<BuffTemplate> buffList = new List<BuffTemplate>();
    /// <summary>
    /// Set by setZhanliBTShow. initBattle reads it so that zhanli is only shown again in a city
    /// when it is allowed.
    /// </summary>
    public bool isOpen = true;
    private NewUGui mRoot;
    private UECanvas mHeadCanvas;
    private UECanvas mInBattle;
    private UECanvas mpvpInBattle;
    private UEImageBox mFace1;

    private UELabel mLevel1;


    private UELabel mFightPower1;
    private UECanvas mHeadCanvas1;
    private UEGauge mHP;
    private UELabel mHPLabel;
    private UEGauge mAnger;
    private UELabel mAngerLabel;
    private UECanvas mBuffCanvas;

    private UELabel mVip;
    private UEImageBox mLockHP;

    private UEGauge mPetHp;
    private UELabel mPetHpTxt;
    private UECanvas mPetCanvas;
    private UEImageBox mPetHead;
    private UELabel mPetLevel;
    private UECanvas mPetResetMask;
    private UELabel mPetResetTxt;
    /// <summary>
    /// targetHP and targetAnger add up the deltas passed to SetUserHP and SetUserAnger;
    /// InitUserInfo resets them to 0. mNewHP, mMaxHP, mNewAnger and mMaxAnger keep the values
    /// InitUserInfo received, and initBattle uses them to redraw the gauges after switching widget
    /// sets.
    /// </summary>
    public int targetHP = 0;
    public int mNewHP = 0;
    public int mMaxHP = 0;
    public int targetAnger = 0;
    public int mMaxAnger = 0;
    public int mNewAnger = 0;

    public bool isDead = false;
    private UECanvas mPhoneCanvas;
    private UEImageBox mPhoneType1;
    private UEImageBox mPhoneType2;
    private UEImageBox mPhoneType3;
    private UEImageBox mPhoneType4;
    private UEImageBox mPhoneType5;
    private UELabel mPhoneTime;
    private UEGauge mPhoneElectricity;

    private UEImageBox duizhang;

    private UELabel mName;
    private UETextButton zhanli;
    //药剂库存 新需求
    UETextButton yaoji;
    private UECanvas yaojikuang;
    private TYScrollPan yaojiScrollPan;
    private UEFileNode yaojiCloneNode;
    private List<ItemPharmacyInfo> yaojiInfoList = new List<ItemPharmacyInfo>();
    /// <summary>
    /// Seconds counted since the last yaoji response. An entry's remaining time is its surplusTime
    /// minus this value.
    /// </summary>
    private float yaojiTime = 0.0f;
    /// <summary>
    /// Indexed by row. Each slot holds the label currently showing that row's countdown, or null
    /// when no cell is bound to the row.
    /// </summary>
    private List<UELabel> yaojiTimeLabelList = new List<UELabel>();
    /// <summary>
    /// Gates the per-frame yaoji countdown. It becomes true only when a response has at least one
    /// entry, and it is cleared on a button click and before each re-request.
    /// </summary>
    private bool hasYaoji = false;

    public HeroInfoHud()
    {
        Init();
    }

    public NewUGui getRoot()
    {
        return mRoot;
    }

    private void Init()
    {
        mRoot = NewUGui.CreateCS("kung_fox/ui_zjm_tou1.gui.xml", NewUGui.UILayer.HUD, 1, UITAG.GetTag("GameUiHeroInfoHud"), false);
        InitCompmont();
    }


    private void InitCompmont()
    {
        mVip = mRoot.GetUI("va3") as UELabel;
        UIComponent vip = mRoot.GetUI("va1");
        vip.Enable = true;
        vip.IsInteractive = true;
        vip.event_PointerClick = VipClick;
        mHeadCanvas = mRoot.GetUI("toubt") as UECanvas;
        duizhang = mRoot.GetUI("dui") as UEImageBox;
        mpvpInBattle = mRoot.GetUI("totalcontainers2") as UECanvas;
        mInBattle = mRoot.GetUI("totalcontainers1") as UECanvas;
        NewUGuiManger.Instance.InitAnchorLayer(mInBattle, 3);
        NewUGuiManger.Instance.InitAnchorLayer(mpvpInBattle, 3);

        mPhoneCanvas = mRoot.GetUI("xxk") as UECanvas;
        NewUGuiManger.Instance.InitAnchorLayer(mPhoneCanvas, 6);
        UECanvas bxz = mRoot.GetUI("bxz") as UECanvas;
        NewUGuiManger.Instance.InitAnchorLayer(bxz, 12);
        UECanvas gnk1 = mRoot.GetUI("gnk1") as UECanvas;
        NewUGuiManger.Instance.InitAnchorLayer(gnk1, 1);

        mName = mRoot.GetUI("xzmn1") as UELabel;
        mLockHP = mRoot.GetUI("st") as UEImageBox;
        mLockHP.Visible = false;


        mPetCanvas = mRoot.GetUI("cwk") as UECanvas;
        mPetHp = mRoot.GetUI("cwxt") as UEGauge;
        mPetHpTxt = mRoot.GetUI("cwxtt") as UELabel;
        mPetHead = mRoot.GetUI("cwt") as UEImageBox;
        mPetLevel = mRoot.GetUI("cwdj") as UELabel;
        mPetResetMask = mRoot.GetUI("sxz") as UECanvas;
        mPetResetTxt = mRoot.GetUI("sxp") as UELabel;
        mPetCanvas.Enable = true;
        mPetCanvas.IsInteractive = true;
        mPetHp.Enable = true;
        mPetHp.IsInteractive = true;
        // A radial fill starting at the top and running counter-clockwise, so the fillAmount that
        // UpdateTime lowers each second drains the mask as the pet reset countdown runs.
        mPetResetMask.Graphics.IsShowUILayout = false;
        mPetResetMask.Graphics.type = Image.Type.Filled;
        mPetResetMask.Graphics.fillMethod = Image.FillMethod.Radial360;
        mPetResetMask.Graphics.fillOrigin = (int)Image.Origin360.Top;
        mPetResetMask.Graphics.fillClockwise = false;

        zhanli = mRoot.GetUI("tisheng") as UETextButton;
        zhanli.event_PointerClick = (sender, touch) =>
        {
            luaFunction.Instance.doLuaFunction("OpenUI", UITAG.GetTag("GameUIZHANLIBAODIAN"));
        };

        yaoji = mRoot.GetUI("yaoji") as UETextButton;
        // Toggles the popup. The list is requested only when opening it. hasYaoji is cleared
        // first, so the countdown stays paused until the response arrives.
        yaoji.event_PointerClick = (sender, touch) =>
            {
                hasYaoji = false;
                if (!yaojikuang.Visible)
                {
                    requestYaoJi();
                }
                yaojikuang.Visible = !yaojikuang.Visible;
            };

        yaojikuang = mRoot.GetUI("kuang") as UECanvas;
        yaojikuang.Visible = false;
        yaojiScrollPan = mRoot.GetUI("huadong") as TYScrollPan;
        yaojiCloneNode = mRoot.GetUI("a1") as UEFileNode;
        yaojiCloneNode.Visible = false;
        // Cell size comes from the hidden clone template, with one column. The callback stores the
        // row index gy in UserTag so refreshYaoJiScroll can look up yaojiInfoList for that cell.
        yaojiScrollPan.Initialize(yaojiCloneNode.Size2D.x, yaojiCloneNode.Size2D.y,0,1,yaojiCloneNode, (gx,gy,obj) => 
            {
                obj.UserTag = gy;
                refreshYaoJiScroll(obj);
            }); 

        // The pet portrait is set up before initBattle binds the gauge and portrait fields for the
        // current scene type.
        RefreshPetHead();
        initBattle();
        // Registers for user-data notifications; Notify below returns false without acting on
        // them.
        DataMgr.Instance.UserData.AttachObserver(this);
        zhanli.Visible = true;
    }
    /// <summary>
    /// 请求药剂
    /// </summary>
    private void requestYaoJi()
    {
        // The callback restarts the countdown from 0, replaces the list, and resizes the scroll
        // pan to Count rows by one column. hasYaoji is set only for a non-empty list, so an empty
        // response leaves the countdown stopped.
        TianyuNetManage.Instance.NetClient.GameSocket.playerHandler.lookItemPharmacyInfoRequest((PomeloException ex, ItemPharmacyInfoResponse resp) =>
                {
                    yaojiTimeLabelList.Clear();
                    yaojiTime = 0.0f;
                    yaojiInfoList = resp.itemPharmacyInfos;
                    yaojiScrollPan.ResetRowsAndColumns(yaojiInfoList.Count, 1);
                    hasYaoji = yaojiInfoList.Count > 0;
                });
    }
    /// <summary>
    /// 刷新药剂滑动面板
    /// </summary>
    /// <param name="obj"></param>
    private void refreshYaoJiScroll(DisplayNode obj)
    {
        // Scroll cells are reused, so label2 may still be registered for another row. It is
        // unlinked from its old slot, the list is padded with nulls, and the label is stored at
        // this cell's row. Example: a label at slot 0 moving to row 3 leaves slot 0 null, pads the
        // list to 4 items and fills slot 3.
        UELabel label1 = mRoot.GetUI(obj as UIComponent,"wenzi1") as UELabel;
        UELabel label2 = mRoot.GetUI(obj as UIComponent, "wenzi2") as UELabel;
       ItemPharmacyInfo thisInfo = yaojiInfoList[obj.UserTag];
       // Prefers the first value attribute and falls back to the first percent attribute. If both
       // are null, label1 keeps its previous text.
       if(thisInfo.attrs.valueArray[0]!=null)
       {
           label1.Text = luaFunction.Instance.getLuaString("textConfig/ItemText", "attrName"+thisInfo.attrs.valueArray[0].id)+"+"+luaFunction.Instance.doLuaFunction("getAttrValue",thisInfo.attrs.valueArray[0].id,thisInfo.attrs.valueArray[0].value,true);
       }
       else if(thisInfo.attrs.percentArray[0]!=null)
       {
           label1.Text = luaFunction.Instance.getLuaString("textConfig/ItemText", "attrName"+thisInfo.attrs.percentArray[0].id)+"+"+thisInfo.attrs.percentArray[0].value;
       }
       // Starts with the raw surplusTime; refreshYaoJiTime later overwrites it with the formatted
       // remaining time.
       label2.Text = luaFunction.Instance.getLuaString("textConfig/AllText", "activityBuy_shengyu") +thisInfo.surplusTime+ luaFunction.Instance.getLuaString("textConfig/AllText", "redtips18");
       int oldRow = yaojiTimeLabelList.IndexOf(label2);
       if (oldRow >= 0)
       {
           yaojiTimeLabelList[oldRow] = null;
       }
       while (yaojiTimeLabelList.Count <= obj.UserTag)
       {
           yaojiTimeLabelList.Add(null);
       }
       yaojiTimeLabelList[obj.UserTag] = label2;
    }
    /// <summary>
    /// 刷新药剂时间
    /// </summary>
    private void refreshYaoJiTime()
    {
        // For each entry still running, writes surplusTime minus yaojiTime, truncated; for example
        // 90 − 12.7 gives 77. At the first expired entry it stops the countdown and requests a
        // fresh list, then leaves the loop.
        for (int i = 0; i < yaojiInfoList.Count; i++)
        {
            ItemPharmacyInfo thisInfo = yaojiInfoList[i];
            if (yaojiTime <= thisInfo.surplusTime)
            {
               UELabel label = i < yaojiTimeLabelList.Count ? yaojiTimeLabelList[i] : null;
               if (label != null)
               {
                   int time = (int)(thisInfo.surplusTime - yaojiTime);
                   label.Text = luaFunction.Instance.getLuaString("textConfig/AllText", "activityBuy_shengyu") + PublicConst.formatBuffTime(time);
               }
            }
            else
            {
                hasYaoji = false;
                requestYaoJi();
                break;
            }
        }
    }

    /// <summary>
    /// Called once per frame from Update. It advances the yaoji clock only while entries are being
    /// counted down.
    /// </summary>
    private void UpdateYaoJiTime(float delta)
    {
        if (hasYaoji)
        {
            yaojiTime += delta;
            refreshYaoJiTime();
        }
    }
    /// <summary>
    /// 设置是否显示战力爆点按钮--新手引导设置
    /// </summary>
    /// <param name="show"></param>
    public void setZhanliBTShow(bool show)
    {
        // Stores the flag even if the button is not bound yet, so later initBattle calls respect
        // it.
        isOpen = show;
        if (zhanli != null)
        {
            zhanli.Visible = show;
        }
    }
    /// <summary>
    /// 不同tag类型头像处理
    /// </summary>
    public void initBattle()
    {
        // Both layouts are hidden first so that exactly one ends up visible. The six listed scene
        // types use the PvP widget set, where mLevel1 is null and SetLevel does nothing.
        mpvpInBattle.Visible = false;
        mInBattle.Visible = false;
        if ((DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LADDER) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)))
        {
            mpvpInBattle.Visible = true;
            mFace1 = mRoot.GetUI("tx2") as UEImageBox;
            mFightPower1 = mRoot.GetUI("zl2") as UELabel;
            mLevel1 = null;
            mHeadCanvas1 = mRoot.GetUI("toubt2") as UECanvas;
            mHeadCanvas1.Enable = true;
            mHeadCanvas1.IsInteractive = true;
            mHeadCanvas1.event_PointerClick = HeadClick;
            mHP = mRoot.GetUI("xx3") as UEGauge;
            mHPLabel = mRoot.GetUI("gvd3") as UELabel;
            mAnger = mRoot.GetUI("xx4") as UEGauge;
            mAngerLabel = mRoot.GetUI("gvd4") as UELabel;
            mBuffCanvas = mRoot.GetUI("bfff2") as UECanvas;
        }
        else
        {
            mInBattle.Visible = true;
            mFace1 = mRoot.GetUI("tx1") as UEImageBox;
            mFightPower1 = mRoot.GetUI("zl1") as UELabel;
            mLevel1 = mRoot.GetUI("dj1") as UELabel;
            mHeadCanvas1 = mRoot.GetUI("toubt1") as UECanvas;
            mHeadCanvas1.Enable = true;
            mHeadCanvas1.IsInteractive = true;
            mHeadCanvas1.event_PointerClick = HeadClick;
            mHP = mRoot.GetUI("xx1") as UEGauge;
            mHPLabel = mRoot.GetUI("gvd1") as UELabel;
            mAnger = mRoot.GetUI("xx2") as UEGauge;
            mAngerLabel = mRoot.GetUI("gvd2") as UELabel;
            mBuffCanvas = mRoot.GetUI("bfff") as UECanvas;
        }
        mFace1.Enable = false;

        mPhoneType1 = mRoot.GetUI("xh1") as UEImageBox;
        mPhoneType2 = mRoot.GetUI("xh2") as UEImageBox;
        mPhoneType3 = mRoot.GetUI("xh3") as UEImageBox;
        mPhoneType4 = mRoot.GetUI("xh4") as UEImageBox;
        mPhoneType5 = mRoot.GetUI("xh5") as UEImageBox;
        mPhoneTime = mRoot.GetUI("sj") as UELabel;
        mPhoneElectricity = mRoot.GetUI("dc") as UEGauge;

        // Redraws every bound widget from stored data, because the fields may have just been
        // repointed to the other widget set.
        SetLevel(DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.LEVEL, 0));
        SetFightPower(DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.FIGHTPOWER, 0));
        SetVip(DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.VIP, 0));
        SetHP(mNewHP, mMaxHP);
        SetAnger(mNewAnger, mMaxAnger);
        mName.Text = DataMgr.Instance.UserData.Name;
        // zhanli shows in a city only when isOpen allows it, and is always hidden outside a city.
        if (TianyuBattle.IsCity)
        {
            if (isOpen)
            {
                zhanli.Visible = true;
            }
        }
        else
        {
            zhanli.Visible = false;
        }
    }
    /// <summary>
    /// 设置名称
    /// </summary>
    /// <param name="name"></param>
    public void setNowName(string name)
    {
        mName.Text = name;
        // The name turns green when it matches the player's own name, and white for anyone else.
        if (name == DataMgr.Instance.UserData.Name)
        {
            mName.FontColor = Color.green;
        }
        else
        {
            mName.FontColor = Color.white;
        }
    }
    /// <summary>
    /// 根据场景类型，刷新头像层
    /// </summary>
    /// <param name="isCity"></param>
    public void ChangeHeadCanvas(bool isCity)
    {
        // In a city the normal layout is shown and the PvP layout is hidden. In other scenes only
        // the layout for the current scene is turned on; the other one keeps whatever visibility
        // it already had.
        mRoot.Visible = true;
        // The scene-type list matches the one in initBattle, so the layout turned on here is the
        // same one initBattle bound the fields to.
        if (isCity)
        {
            mInBattle.Visible = true;
            mpvpInBattle.Visible = false;
        }
        else
        {
            if ((DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LADDER) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local_Pvp) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Local_Replay) ||
           (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH)
                )
            {
                mpvpInBattle.Visible = true;
            }
            else
            {
                mInBattle.Visible = true;
            }
        }
    }

    public void Hide(bool hide)
    {
        mRoot.Visible = !hide;
    }

    public void SetTouch(bool flag)
    {
        // Turns input on or off for the root node and all of its children together.
        mRoot.mRoot.EnableChildren = flag;
        mRoot.mRoot.Enable = flag;
    }

    private string mViewPlayerUUID = null;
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
    public void HeadClick(DisplayNode sender, UnityEngine.EventSystems.PointerEventData eventData)
    {

        // In replay or spectator mode, a head click moves the camera to the player set through
        // ViewPlayerUUID. Otherwise it opens the second menu and hides the red dot, except in
        // arena and league-match scenes, where the click does nothing.
        if (TianyuBattle.Instance.IsReplay || TianyuBattle.Instance.IsSee)
        {
            TianyuBattle.Instance.SetCameraByUUId(mViewPlayerUUID);
        }
        else
        {
            if (DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.ARENA_BATTLE && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.LEAGON_MATCH)
            {
                GotoUI.GotoUiWithTag(UITAG.GetTag("GameUISecondMenu"));
                HideRedPoint();
            }
        }
    }
    public void VipClick(DisplayNode sender, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The VIP page opens only in a city; elsewhere a floating tip is shown instead.
        if (TianyuBattle.IsCity)
        {
            luaFunction.Instance.doLuaFunction("GotoVipPrivilege");
        }
        else
        {
            FloatingTipsU.Instance.ShowFloatingTips(luaFunction.Instance.getLuaString("textConfig/AllText", "COMMON_CANT_OPEN"));
        }
    }

    /// <summary>
    /// Observer callback that does nothing with the status and returns false.
    /// </summary>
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

    /// <summary>
    /// Sets the baseline values and redraws both gauges directly. The delta accumulators start
    /// again from 0.
    /// </summary>
    public void InitUserInfo(int newHP, int maxHP, int newAnger, int maxAnger)
    {
        targetHP = 0;
        mNewHP = newHP;
        mMaxHP = maxHP;

        targetAnger = 0;
        mNewAnger = newAnger;
        mMaxAnger = maxAnger;

        SetHP(newHP, maxHP);
        SetAnger(newAnger, maxAnger);
    }


    public void SetUserHP(int oldHP, int newHP, int maxHP)
    {
        // Returns early for negative HP or a zero maximum, which also keeps the division below
        // from dividing by zero. Example: 300 of 1200 passes 25 to ShowHongPing. This method does
        // not redraw mHP itself.
        if (newHP < 0 || maxHP == 0)
        {
            return;
        }
        mMaxHP = maxHP;
        targetHP += newHP - oldHP;
        BattleClientTarget.Instance.DoHP(newHP, maxHP);
        BattleHongPingMgr.Instance.ShowHongPing(newHP * 100f / maxHP);

        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.HP, newHP);
    }

    public void ShowLockHP(bool isShow)
    {
        if (mLockHP != null)
        {
            mLockHP.Visible = isShow;
        }
    }

    public void SetHP(int newHP, int maxHP)
    {
        if (mHP == null)
        {
            return;
        }
        // A zero maximum gives 0, and the ratio is clamped to 0..1 before scaling to 0..100. For
        // example 1500/1000 is clamped to 1, giving 100. The label is skipped when it is not
        // bound.
        float percent = maxHP == 0 ? 0 : (float)newHP / maxHP;
        percent = Math.Max(Math.Min(1.0f, percent), 0.0f);
        mHP.Value = percent * 100.0f;
        if (mHPLabel == null)
        {
            return;
        }
        mHPLabel.Text = newHP + "/" + maxHP;
    }


    /// <summary>
    /// Ignores negative anger or a zero maximum, then records the delta and stores the value as the
    /// MP attribute without redrawing the gauge.
    /// </summary>
    public void SetUserAnger(int oldAnger, int newAnger, int maxAnger)
    {
        if (newAnger < 0 || maxAnger == 0)
        {
            return;
        }
        mMaxAnger = maxAnger;
        targetAnger += newAnger - oldAnger;


        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.MP, newAnger);
    }

    /// <summary>
    /// Unlike SetHP, it needs both the gauge and the label bound before it draws anything. It uses
    /// the same 0..100 clamp.
    /// </summary>
    public void SetAnger(int newAnger, int maxAnger)
    {
        if (mAnger == null || mAngerLabel == null)
        {
            return;
        }
        float percent = maxAnger == 0 ? 0 : (float)newAnger / maxAnger;
        percent = Math.Max(Math.Min(1.0f, percent), 0.0f);
        mAnger.Value = percent * 100.0f;
        mAngerLabel.Text = newAnger + "/" + maxAnger;
    }

    public void SetLevel(int level)
    {

        // mLevel1 is null in the PvP layout, so the level is simply not shown there.
        if (mLevel1 == null)
        {
            return;
        }
        mLevel1.Text = string.Empty + level;
    }

    public void SetFightPower(int fightPower)
    {

        string power = string.Empty + fightPower;
        if (mFightPower1 == null)
        {
            return;
        }
        mFightPower1.Text = power;

    }

    public void SetVip(int vip)
    {
        if (mVip == null)
        {
            return;
        }

        mVip.Text = vip + string.Empty;
    }

    /// <summary>
    /// Empties the model, rebuilds the buff row (which leaves it empty) and hides the HP lock icon.
    /// </summary>
    public void Clear()
    {
        buffList.Clear();
        RefreshBuff();
        ShowLockHP(false);
    }

    public void SetHeadIcon(string head = "")
    {
        // Does nothing when the project starts straight into a battle run. An empty head name
        // falls back to the player's mSuit. If that atlas tile cannot be parsed, a default tile is
        // used.
        if (ProjectSetting.IsStartWithBattleRun)
        {
            return;
        }

        if (head == string.Empty)
        {
            head = DataMgr.Instance.UserData.mSuit.ToString();
        }
        Rectangle2D rect2D = new Rectangle2D();

        UnityImage unityImage = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + head, out rect2D);
        if (unityImage == null)
        {
            // 创建不了，就创建一个默认的
            unityImage = NewUGuiManger.Instance.ParseAtlasTile("#/zhujiemian/output/zhujiemian.xml|touxiang|1", out rect2D);
        }

        if (unityImage != null)
        {
            UILayout layout = UILayout.CreateUILayoutImage(UILayoutStyle.IMAGE_STRETCH, unityImage, 1, rect2D);
            if (mFace1 != null)
            {
                mFace1.Layout = layout;
            }
        }
    }

    /// <summary>
    /// Set when an icon is created and cleared when BuffRemove empties the list; BuffUpdate does no
    /// work while it is false.
    /// </summary>
    private bool hasBuff = false;

    /// <summary>
    /// Buffs with no icon name are ignored. An overlay buff replaces any entry with the same
    /// TemplateID, while a non-overlay duplicate is dropped. A new entry goes to the end of
    /// buffList, and its icon is placed after the existing ones.
    /// </summary>
    public void BuffAdd(BuffTemplate buff)
    {
        if (string.IsNullOrEmpty(buff.IconName))
        {
            return;
        }
        if (buff.IsOverlay)
        {
            BuffRemove(buff);
        }

        for (int i = 0; i < buffList.Count; ++i)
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
    /// Removes entries with a matching TemplateID, then rebuilds the icons through RemoveBuffIcon.
    /// </summary>
    public void BuffRemove(BuffTemplate buff)
    {
        if (string.IsNullOrEmpty(buff.IconName))
        {
            return;
        }
        for (int i = 0; i < buffList.Count; ++i)
        {
            if (buffList[i].TemplateID == buff.TemplateID)
            {
                buffList.Remove(buffList[i]);
                RemoveBuffIcon(i);
                if (buffList.Count == 0)
                    hasBuff = false;
            }
        }
    }


    /// <summary>
    /// Each icon is a sprite with two children: child 0 is the radial cover and child 1 is the time
    /// text. BuffUpdate reads them by those indexes. Icons sit 24 units apart, so the third icon
    /// goes at x = 48.
    /// </summary>
    public void AddBuffIcon(string iconName)
    {
        if (mBuffCanvas == null)
        {
            return;
        }

        try
        {
            ImageSprite buffIcon = NewUGuiManger.Instance.ParseImageSpriteFromAtlas("#/buff/output/buff.xml|buff|" + iconName, Vector2.zero);
            ImageSprite cover = NewUGuiManger.Instance.ParseImageSpriteFromAtlas("#/atlas_game_fox/output/game_fox.xml|game_cbb|52", Vector2.zero);
            if (buffIcon != null && cover != null)
            {
                buffIcon.Name = "buff icon";
                buffIcon.Position2D = new Vector2(mBuffCanvas.NumChildren * 24, 0);
                cover.Name = "cover";
                cover.Size2D = new Vector2(24, 24);
                cover.Graphics.type = Image.Type.Filled;
                cover.Graphics.fillMethod = Image.FillMethod.Radial360;
                cover.Graphics.fillOrigin = (int)Image.Origin360.Top;
                buffIcon.AddChild(cover);
                mBuffCanvas.AddChild(buffIcon);

                UETextBox buffTime = new UETextBox();
                buffTime.Name = "buff time";
                buffTime.Size2D = new Vector2(24.0f, 12.0f);
                buffTime.Position2D = new Vector2(0.0f, 24.0f);
                buffTime.FontSize = 12;
                buffIcon.AddChild(buffTime);

                hasBuff = true;
            }
        }
        catch (Exception e)
        {
            // On any parse or build error it logs and drops the last buffList entry. When called
            // from BuffAdd, that is the buff just appended.
            Debugger.LogError("buff icon id config error  buff count " + buffList.Count + " , message " + e.Message);
            buffList.Remove(buffList[buffList.Count - 1]);
        }
    }

    /// <summary>
    /// Whatever happens to the single child, the method ends with RefreshBuff, which rebuilds the
    /// whole row from buffList.
    /// </summary>
    public void RemoveBuffIcon(int index)
    {
        if (mBuffCanvas.NumChildren < index)
        {
            if (mBuffCanvas.GetChildAt(index) != null)
            {
                mBuffCanvas.RemoveChildAt(index, true);
            }
        }
        RefreshBuff();
    }

    /// <summary>
    /// Clears every icon and re-adds one per buffList entry in order, which restores the index
    /// pairing.
    /// </summary>
    public void RefreshBuff()
    {
        if (mBuffCanvas == null)
        {
            return;
        }
        mBuffCanvas.RemoveAllChildren(true);
        for (int index = 0; index < buffList.Count; ++index)
        {
            AddBuffIcon(buffList[index].IconName);
        }
    }

    /// <summary>
    /// For each shown buff, the first status with the same TemplateID sets the cover fill to
    /// CDPercent and the text to the remaining seconds. Example: LifeTimeMS 10000 with CDPercent
    /// 0.25 gives 10 × 0.75 = 7.5, shown as 7. The pooled list is released when the using block
    /// ends.
    /// </summary>
    public void BuffUpdate(TianyuAIUnit unit)
    {
        if (!hasBuff || unit == null)
            return;
        using (var list = ListObjectPool<ZoneUnit.BuffState>.AllocAutoRelease())
        {
            unit.GetBuffStatus(list);
            if (list != null)
            {
                for (int i = 0; i < buffList.Count; ++i) {
                    for (int j = 0; j < list.Count; ++j)
                    {
                        ZoneUnit.BuffState state = list[j];
                        if (mBuffCanvas != null && i < mBuffCanvas.NumChildren && state.Data.TemplateID == buffList[i].TemplateID)
                        {
                            ImageSprite icon = mBuffCanvas.GetChildAt(i).GetChildAt(0) as ImageSprite;
                            icon.Graphics.fillAmount = state.CDPercent;
                            BuffTemplate tpl = TianyuBattleManager.Templates.GetBuff(state.BuffID);
                            UETextBox time = mBuffCanvas.GetChildAt(i).GetChildAt(1) as UETextBox;
                            int leftTime = (int)(tpl.LifeTimeMS / 1000 * (1 - state.CDPercent));
                            string text = "<font anchor=\'2\'>" + PublicConst.formatBuffTime(leftTime) + "</font>";
                            time.XmlText = text;
                            break;
                        }
                    }
                }
            }
        }
    }

    public void updatFight(int fight)
    {
        // Acts only when the value differs from the stored fight-power attribute. It plays the
        // animation with the old and new values, then stores and displays the new one.
        int fightLevel = DataMgr.Instance.UserData.TryToGetIntAttribute(UserDatas.NotiFyStatus.FIGHTPOWER, 0);
        if (fightLevel != fight)
        {
            luaFunction.Instance.doLuaFunction("showFightAnimation", fightLevel, fight);//主世界播放战斗力提升动画和声音
            DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.FIGHTPOWER, fight, false);
            SetFightPower(fight);
        }
    }

    public void updateVip(int level)
    {
        // Stores the VIP level as a user attribute, then updates the label.
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.VIP, level, false);
        SetVip(level);
    }

    // 更新手机信息
    private float mSysTime = 0.0f;
    public void UpdatePhone()
    {
        // Runs every frame, before the throttle below, so duizhang follows TeamLadder without the
        // 60-second delay.
        if (DataMgr.Instance.UserData.TeamLadder == 1)
        {
            duizhang.Visible = true;
        }
        else
        {
            duizhang.Visible = false;
        }
        // Refreshes the strip at most once every 60 seconds; the first call passes while mSysTime
        // is still 0.
        if (Time.time - mSysTime < 60.0f && mSysTime != 0.0f)
        {
            return;
        }
        mSysTime = Time.time;

        if (mPhoneCanvas != null)
        {
            if (ProjectSetting.IsStartWithBattleRun)
            {
                return;
            }
            string netType = PlatformMgr.PluginGetNetworkStatus();
            // Exactly one of the five icons is visible; any status string other than the four
            // listed shows the fifth.
            mPhoneType1.Visible = netType == "Wi-Fi";
            mPhoneType2.Visible = netType == "2G";
            mPhoneType3.Visible = netType == "3G";
            mPhoneType4.Visible = netType == "4G";
            mPhoneType5.Visible = (netType != "Wi-Fi" && netType != "2G" && netType != "3G" && netType != "4G");
            mPhoneTime.Text = DateTime.Now.ToString("HH:mm");
            // A negative battery reading is shown as 0.
            float electricity = Mathf.Max(0f, PlatformMgr.GetBatteryLevel());
            mPhoneElectricity.Value = electricity;
        }
    }

    private float mCurTime = 0.0f;
    private int mLastTime = 0;
    private int mPetResetTime = 0;
    private int mBasePetResetTime = 0;
    /// <summary>
    /// Accumulates frame time and acts once each time a whole second is crossed; for example going
    /// from 2.9 to 3.1 gives one tick. Each tick lowers the pet reset counter, hides the mask once
    /// it reaches 0, and otherwise sets the fill to remaining/base, for example 7/10 gives 0.7.
    /// </summary>
    public void UpdateTime(float delatTime)
    {
        this.mCurTime += delatTime;
        int cur_time = Mathf.FloorToInt(this.mCurTime);
        if (cur_time > mLastTime)
        {
            mLastTime = cur_time;
            if (mPetResetTxt != null && mPetResetTime >= 0)
            {
                mPetResetTime--;
                if (mPetResetTime <= 0)
                {
                    ShowPetReset(false);
                }
                else
                {
                    mPetResetMask.Graphics.fillAmount = (float)mPetResetTime / (float)this.mBasePetResetTime;
                    mPetResetTxt.Text = string.Format("{0}", mPetResetTime);
                }
            }
        }
    }

    /// <summary>
    /// Per-frame entry point: phone strip, pet reset countdown, then yaoji timers.
    /// </summary>
    public void Update(float delatTime)
    {
        UpdatePhone();
        UpdateTime(delatTime);
        UpdateYaoJiTime(delatTime);
    }

    /// <summary>
    /// Destroys the UI tree and drops the root reference, so later calls that use mRoot cannot
    /// work.
    /// </summary>
    public void Release()
    {
        mRoot.CloseAndDestroy();
        mRoot = null;

        buffList.Clear();
    }

    /// <summary>
    /// The mask is shown only when asked and the pet canvas is already visible, and the base time
    /// is recorded only in that case. The counter, text and full fill are reset in every case.
    /// </summary>
    public void ShowPetReset(bool isShow, int time = 0)
    {
        if (mPetCanvas != null)
        {
            bool show = false;
            if (isShow)
            {
                if (mPetCanvas.Visible)
                {
                    show = true;
                    mBasePetResetTime = time;
                }
            }
            if (mPetResetMask != null && mPetResetTxt != null)
            {
                mPetResetMask.Visible = show;
                mPetResetTxt.Visible = show;
                mPetResetTime = time;
                mPetResetTxt.Text = string.Format("{0}", mPetResetTime);
                mPetResetMask.Graphics.fillAmount = 1;
            }
        }
    }

    /// <summary>
    /// Hiding the pet portrait also hides the reset countdown.
    /// </summary>
    public void ShowPetHead(bool isShow)
    {
        if (mPetCanvas != null)
        {
            mPetCanvas.Visible = isShow;
            mPetHp.Visible = isShow;
            mPetHpTxt.Visible = isShow;
            if (!isShow)
            {
                ShowPetReset(false);
            }
        }
    }

    /// <summary>
    /// Same clamp as SetHP. For example 0 of 500 gives an empty gauge, and a zero maximum also
    /// gives 0.
    /// </summary>
    public void SetPetHp(int newHP, int maxHP)
    {
        if (mPetHp == null)
        {
            return;
        }
        float percent = maxHP == 0 ? 0 : (float)newHP / maxHP;
        percent = Math.Max(Math.Min(1.0f, percent), 0.0f);
        mPetHp.Value = percent * 100.0f;
        if (mPetHpTxt == null)
        {
            return;
        }
        mPetHpTxt.Text = newHP + "/" + maxHP;
    }

    public void SetPet(PetSceneInfo info)
    {
        // A null info clears the pet model and level so that RefreshPetHead hides the pet
        // portrait; otherwise the scene pet's unit id and level are stored.
        luaFunction.Instance.doLuaFunction("RequestPetList");
        if (info == null)
        {
            DataMgr.Instance.UserData.StoryPetModel = 0;
            DataMgr.Instance.UserData.UpPetModel = 0;
            DataMgr.Instance.UserData.UpPetLevel = 0;
        }
        else
        {
            DataMgr.Instance.UserData.StoryPetModel = info.unit_id;
            DataMgr.Instance.UserData.UpPetModel = info.unit_id;
            DataMgr.Instance.UserData.UpPetLevel = info.level;
        }

        RefreshPetHead();
    }

    public void RefreshPetHead()
    {
        // A model id of 0 means no pet. Otherwise the tile name is read from Lua text keyed by the
        // model id, with tile 0 used when that lookup gives no image.
        if (DataMgr.Instance.UserData.UpPetModel == 0)
        {
            ShowPetHead(false);
        }
        else
        {
            ShowPetHead(true);
            if (mPetHead != null)
            {
                string head = (string)luaFunction.Instance.doLuaFunction("getTextFormLua", "textConfig/AllText", string.Format("pet_head_{0}", DataMgr.Instance.UserData.UpPetModel));
                Rectangle2D rect2D;
                UnityImage unityImage = NewUGuiManger.Instance.ParseAtlasTile("#/chongwu/output/chongwu.xml|chongwut_cbb|" + head, out rect2D);
                if (unityImage == null)
                {
                    unityImage = NewUGuiManger.Instance.ParseAtlasTile("#/chongwu/output/chongwu.xml|chongwut_cbb|0", out rect2D);
                }
                if (unityImage != null)
                {
                    UILayout layout = UILayout.CreateUILayoutImage(UILayoutStyle.IMAGE_STRETCH, unityImage, 1, rect2D);
                    if (mPetHead != null)
                    {
                        mPetHead.Layout = layout;
                    }
                }
            }
            if (mPetLevel != null)
            {
                mPetLevel.Text = DataMgr.Instance.UserData.UpPetLevel.ToString();
            }
        }
    }

    public void OnRedPoint(int mainTag, int num)
    {
        // Only shows the red dot, and only for the second-menu tag with a positive count.
        // HideRedPoint, which HeadClick calls, is what hides it.
        UEImageBox red = mRoot.GetUI("hd") as UEImageBox;
        if (red != null && num > 0 && mainTag == UITAG.GetTag("GameUISecondMenu"))
        {
            red.Visible = true;
        }
    }
    public void HideRedPoint()
    {
        UEImageBox red = mRoot.GetUI("hd") as UEImageBox;
        if (red != null)
        {
            red.Visible = false;
        }
    }
}
