/*
 * Runs a character-selection screen built from a GUI XML layout. LoadBegin creates the hidden
 * layout and wires every button once. reshUI then fills up to four slots from a PlayerBasic list
 * and shows the screen. Picking a slot's toggle updates the shared selectedSlot, nowIndex and mSex
 * fields, redraws the slots through setIsChecked, and reloads the 3D avatar kept under key "99" in
 * UIUnitMgr. Entering the game hands the selected player's rid and createTime to EnterScene.
 * reshUI must run before any slot or "denglu" click, because those handlers index mPlayerList.
 */
using UnityEngine;
using pomelo.area;
using pomelo.connector;
using pomelo.player;
using LitJson;
using System.Collections.Generic;
using UnityEngine.UI;
using Pomelo.DotNetClient;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using TianyuCommon.Plugins;
using System;
using Debuger;
using CommonUnity3D.UGUIEditor.UI;
using CommonUI.Gemo;
using CommonUI_Unity3D.Impl;
using System.Linq;
using Assets.Scripts.Game.GameMenu.Login;


public class SelectRoleMenu : LoadingInterface
{
    public delegate void OnEnterScene(string playerId, string createTime);
    /// <summary>
    /// Called with the selected player's rid as a string and its createTime; while it is null, both
    /// enter paths do nothing.
    /// </summary>
    public OnEnterScene EnterScene;
    List<PlayerBasic> mPlayerList;

    int mSelectIndex;
    public NewUGui mRoot;

    /// <summary>
    /// Only indices 0 to 3 are ever filled (nodes "a1" to "a4"), and setIsChecked reads only those
    /// four.
    /// </summary>
    UIComponent[] slotNodes = new UIComponent[5];//那个界面组件
    GameObject[] modelObj = new GameObject[5];//那个模型obj
    GameObject[,] modelObjShow = new GameObject[4, 2];//显示隐藏的

    /// <summary>
    /// Filled in InitCompment from LOGIN text keys built from both indices, e.g. i=2, j=3 gives
    /// "modle23" and "weaponShow23".
    /// </summary>
    string[,] modelStr = new string[5, 4];// 模型路径
    string[,] weaponShow = new string[5, 4];// 武器UI资源路径
    string playNow = "n_show1";

    private int selectedSlot;
    private int mSex = 0;
    private int nowIndex;

    UIUnit mUnitAvatar;
    UEImageBox model;
    private GameObject modelWeaponL;
    GameObject modelWeaponR;
    GameObject modelWeaponB;
    Animation aniNOW;
    int playNum = 0;

    string[] weaponL = new string[5];
    string[] weaponLnode = new string[5];
    string[] weaponR = new string[5];
    string[] weaponRnode = new string[5];

    /// <summary>
    /// Cleared after a slot toggle enters the scene, so a second toggle click cannot enter again;
    /// choosing another slot or calling setCan sets it again.
    /// </summary>
    bool bCan = true;

    public SelectRoleMenu(List<PlayerBasic> playerList)
    {

    }

    /// <summary>
    /// Keeps bCan and the "denglu" button's interactivity in step; before OnInit, mRoot is null and
    /// only the flag changes.
    /// </summary>
    public void setCan(bool show)
    { 
        bCan = show;
        if (mRoot != null)
        {
            var denglu = mRoot.GetUI("denglu") as UETextButton;
            if (denglu != null)
            {
                denglu.IsInteractive = show;
            }
        }
    }
    public static SelectRoleMenu Create(List<PlayerBasic> playerList)
    {
        return new SelectRoleMenu(playerList);
    }

    /// <summary>
    /// Marks the user data as first login and creates the root hidden; reshUI is what makes it
    /// visible.
    /// </summary>
    protected bool OnInit()
    {
        DataMgr.Instance.UserData.IsFristLogin = true;
        mRoot = NewUGui.CreateCS(@"denglu_fox/login_xuanjiao1.gui.xml", 1, UITAG.GetTag("GameUiSelectRoleMenu"));
        mRoot.mRoot.Visible = false;
        InitCompment();
        return true;
    }

    void InitCompment()
    {
        // Loads the 5x4 model and weapon-show tables, then the four per-index weapon strings, all
        // from the LOGIN text config.
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                modelStr[i, j] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "modle" + i.ToString() + j.ToString());
                weaponShow[i, j] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponShow" + i.ToString() + j.ToString());
            }
        }

        for (int i = 0; i < 5; i++)
        {
            weaponL[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponL" + i.ToString());
            weaponLnode[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponLnode" + i.ToString());
            weaponR[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponR" + i.ToString());
            weaponRnode[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponRnode" + i.ToString());
        }
        model = mRoot.GetUI("drw") as UEImageBox;
        UETextButton denglu = mRoot.GetUI("denglu") as UETextButton;
        denglu.IsInteractive = true;
        // Slot i is node "a"+(i+1) and its buttons get UserTag i+1, so UserTag - 1 recovers the
        // index into mPlayerList.
        for (int i = 0; i < 4; i++)
        {
            slotNodes[i] = mRoot.GetUI("a" + (i + 1));

            UEToggleButton an1 = mRoot.GetUI(slotNodes[i], "an1") as UEToggleButton;
            an1.IsChecked = false;
            an1.UserTag = i + 1;
            // Branches on the toggle's state as seen inside the handler. Unchecked: enters with
            // the current selectedSlot, locks "denglu", re-checks the toggle and clears bCan.
            // Checked: this slot becomes the selection, and the flags, slot visuals and avatar are
            // refreshed.
            an1.event_PointerClick = delegate(DisplayNode sender, UnityEngine.EventSystems.PointerEventData node1)
            {
                UEToggleButton comp = sender as UEToggleButton;
                if (comp.IsChecked == false)
                {
                    if (EnterScene != null && bCan)
                    {
                        EnterScene(mPlayerList[selectedSlot].rid.ToString(), mPlayerList[selectedSlot].createTime);
                        denglu.IsInteractive = false;
                        comp.IsChecked = true;
                        bCan = false;
                    }
                }
                else
                {
                    bCan = true;
                    denglu.IsInteractive = true;
                    selectedSlot = sender.UserTag - 1;
                    // weapon_type is 1-based and nowIndex 0-based, e.g. weapon_type 3 gives
                    // nowIndex 2.
                    nowIndex = mPlayerList[selectedSlot].weapon_type - 1;
                    mSex = mPlayerList[selectedSlot].gender;
                    setIsChecked();
                    loadNewModel(mPlayerList[selectedSlot]);
                }
            };

            UETextButton jss = mRoot.GetUI(slotNodes[i], "jss") as UETextButton;
            jss.UserTag = i + 1;
            // Hides the screen and clears the avatar before handing control to the role-creation
            // flow.
            jss.event_PointerClick = delegate(DisplayNode sender, UnityEngine.EventSystems.PointerEventData node1)
            {
                setObjShow(false);
                LoginController.Instance.openCreateRole();
            };
        }
        // Unlike the toggle path, this neither reads nor clears bCan; after the call the button
        // stays non-interactive until setCan or a slot selection turns it back on.
        denglu.event_PointerClick = delegate(DisplayNode sender, UnityEngine.EventSystems.PointerEventData node1)
        {

            if (EnterScene != null)
            {
                // Enters with whichever slot selectedSlot points at; reshUI sets it to 0, so
                // mPlayerList must have been set before this button can be clicked.
                EnterScene(mPlayerList[selectedSlot].rid.ToString(), mPlayerList[selectedSlot].createTime);
                denglu.IsInteractive = false;               //只能点一次
                LoginController.Instance.isInSelectRoleUI = false;
            }
        };

        UETextButton backBtn = mRoot.GetUI("bt_return") as UETextButton;
        // Hides the screen and drops the avatar, disconnects the game socket and clears its last
        // response, then flags the return for LoginController before restarting through
        // OnGameStart.
        backBtn.event_PointerClick = delegate(DisplayNode sender, UnityEngine.EventSystems.PointerEventData node1)
        {
            setObjShow(false);
            LoginController.Instance.isInSelectRoleUI = false;
            TianyuNetManage.Instance.NetClient.GameSocket.disconnect();
            TianyuNetManage.Instance.NetClient.GameSocket.ClearLastResponse();
            LoginController.Instance.isCreateRoleMenuBackThis = true;
            LoginController.Instance.OnGameStart();
        };
        UETextButton scc = mRoot.GetUI("scc") as UETextButton;    //删除角色
        scc.event_PointerClick = delegate(DisplayNode sender, UnityEngine.EventSystems.PointerEventData node1)
        {
        };
    }
    /// <summary>
    /// The list must hold at least one player, since index 0 is read directly; each refresh resets
    /// the selection to the first slot before loading its avatar and drawing the slots.
    /// </summary>
    public void reshUI(List<PlayerBasic> playerList)
    {
        LoginController.Instance.isInSelectRoleUI = true;
        mRoot.mRoot.Visible = true;
        mPlayerList = playerList;
        selectedSlot = 0;
        mSex = mPlayerList[0].gender;
        nowIndex = mPlayerList[0].weapon_type - 1;
        loadNewModel(mPlayerList[0]);
        setIsChecked();
    }

    void colseUI()
    {
        destorShow();
    }
    /// <summary>
    /// Reads the four "zhiye"+i class names, resets each slot to show only "jss", then fills
    /// occupied slots (ii &lt; Count). The selected slot uses tou/ming/zhi and the others use the
    /// toux/mingx/zhix variants. Players past the fourth are never shown.
    /// </summary>
    void setIsChecked()
    {
        string[] weaponType = new string[4]; 
        for (int i = 0; i < 4;i++)
        {
            weaponType[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.PUBLICCFG, "zhiye"+i);
        }
        for (int ii = 0; ii < 4; ii++)
        {
            UEToggleButton an1 = mRoot.GetUI(slotNodes[ii], "an1") as UEToggleButton;
            UEImageBox tou = mRoot.GetUI(slotNodes[ii], "tou") as UEImageBox;
            UEImageBox toux = mRoot.GetUI(slotNodes[ii], "toux") as UEImageBox;
            UELabel ming = mRoot.GetUI(slotNodes[ii], "ming") as UELabel;
            UELabel mingx = mRoot.GetUI(slotNodes[ii], "mingx") as UELabel;
            UELabel zhi = mRoot.GetUI(slotNodes[ii], "zhi") as UELabel;
            UELabel zhix = mRoot.GetUI(slotNodes[ii], "zhix") as UELabel;
            UETextButton jss = mRoot.GetUI(slotNodes[ii], "jss") as UETextButton;
            jss.Visible = true;
            an1.Visible = false;
            toux.Visible = false;
            tou.Visible = false;
            ming.Visible = false;
            mingx.Visible = false;
            zhi.Visible = false;
            zhix.Visible = false;
            if (ii < mPlayerList.Count)
            {
                an1.Visible = true;
                Rectangle2D atlasMorenRect = new Rectangle2D();
                // The portrait tile is picked by appending the player's suit value to the atlas
                // path; tou and toux each get their own layout built the same way.
                CommonUI_Unity3D.Impl.UnityImage denglu_tx = NewUGuiManger.Instance.ParseAtlasTile(@"#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + mPlayerList[ii].suit, out atlasMorenRect);
                UILayout oneLayout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_BACK_ICON, denglu_tx, 1, atlasMorenRect);
                tou.Layout = oneLayout;

                Rectangle2D atlasMorenRect1 = new Rectangle2D();
                CommonUI_Unity3D.Impl.UnityImage denglu_tx1 = NewUGuiManger.Instance.ParseAtlasTile(@"#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + mPlayerList[ii].suit, out atlasMorenRect1);
                UILayout oneLayout1 = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_BACK_ICON, denglu_tx1, 1, atlasMorenRect1);
                toux.Layout = oneLayout1;

                ming.Text = mPlayerList[ii].name;
                mingx.Text = mPlayerList[ii].name;
                // weapon_type must lie in 1 to 4 to index weaponType; e.g. level 10 with
                // weapon_type 2 gives "Lv10" followed by weaponType[1].
                zhi.Text = "Lv" + mPlayerList[ii].level + weaponType[mPlayerList[ii].weapon_type - 1];
                zhix.Text = "Lv" + mPlayerList[ii].level + weaponType[mPlayerList[ii].weapon_type - 1] ;
                jss.Visible = false;
                if (ii == selectedSlot)
                {
                    an1.IsChecked = true;
                    toux.Visible = false;
                    tou.Visible = true;
                    ming.Visible = true;
                    mingx.Visible = false;
                    zhi.Visible = true;
                    zhix.Visible = false;
                }
                else
                {
                    an1.IsChecked = false;
                    toux.Visible = true;
                    tou.Visible = false;
                    ming.Visible = false;
                    mingx.Visible = true;
                    zhi.Visible = false;
                    zhix.Visible = true;
                }
            }
        }
    }


    /// <summary>
    /// Builds one avatar part per entry of s2c_avatar_model_list, and only when both avatar lists
    /// are non-null; otherwise it loads with an empty part list.
    /// </summary>
    private void loadNewModel( PlayerBasic data)
    {
        List<TianyuAvatarInfo> equipList_LoadAvatar = new List<TianyuAvatarInfo>();
        if (data.s2c_avatar_list != null && data.s2c_avatar_model_list != null)
        {
            for (int ii = 0; ii < data.s2c_avatar_model_list.Count; ii++)
            {
                TianyuAvatarInfo infoOne = new TianyuAvatarInfo();
                infoOne.DefaultName = data.s2c_avatar_model_list[ii].color;
                // Enum.Parse throws if avatarType has no matching TianyuAvatar name.
                infoOne.PartTag = (TianyuAvatarInfo.TianyuAvatar)Enum.Parse(typeof(TianyuAvatarInfo.TianyuAvatar), data.s2c_avatar_model_list[ii].avatarType.ToString());
                infoOne.FileName = data.s2c_avatar_model_list[ii].modelId;
                equipList_LoadAvatar.Add(infoOne);
            }
        }
        // Clearing key "99" first leaves only one preview avatar in UIUnitMgr at a time.
        UIUnitMgr.Instance.ClearAvatar("99");
        UIUnitMgr.Instance.LoadAvatar("99", 99, equipList_LoadAvatar, (GameObject gameobj, object datas) =>
        {
            // The callback acts only when both the object and the UIUnit data arrive. It places
            // the model at a fixed local transform, puts it on the Hero layer under the "MapNode"
            // object and loops "n_idle".
            if (gameobj != null && datas != null)
            {
                gameobj.transform.localPosition = new Vector3(49.39f, 0.4f, 225.72f);
                gameobj.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                gameobj.transform.localScale = new Vector3(1f, 1f, 1f);
                mUnitAvatar = datas as UIUnit;
                mUnitAvatar.SetLayer(Swift.LayerManager.LayerType.Hero);
                mUnitAvatar.Parent(GameObject.Find("MapNode").gameObject);
                mUnitAvatar.PlayAnim("n_idle", WrapMode.Loop);
            }
        });
    }
    /// <summary>
    /// Showing reloads the avatar for selectedSlot, so mPlayerList must already be set; hiding only
    /// clears the avatar and leaves the slot data untouched.
    /// </summary>
    public void setObjShow(bool show)
    {
        if (this.mRoot != null && this.mRoot.mRoot != null)
        { 
            this.mRoot.mRoot.Visible = show;
        }
        if (show)
        { loadNewModel(mPlayerList[selectedSlot]); }
        else
        { UIUnitMgr.Instance.ClearAvatar("99"); }
    }
    /// <summary>
    /// Removes the preview avatar but leaves the screen's visibility as it is; colseUI goes through
    /// this.
    /// </summary>
    public void destorShow()
    {
        UIUnitMgr.Instance.ClearAvatar("99");
    }

    /// <summary>
    /// Entry point that builds the layout and wires its handlers.
    /// </summary>
    public override void LoadBegin()
    {
        OnInit();
    }
}
