/*
 * Runs the character creation screen. It builds the menu from a GUI layout and loads a 3D login
 * scene bundle with its lightmaps and navigation mesh. It then preloads one preview effect for
 * each class and sex, and shows an avatar built from model data the server sends. LoadBegin calls
 * OnInit, which creates the UI and wires the class and sex toggles; those paths lead to
 * setSexInfo, which refreshes labels and icons and then calls setAvatarData, whose load callback
 * starts the show animation. setShow reveals the scene and asks the server for creation config,
 * and the reply picks the starting class. update, when called repeatedly, cycles the avatar
 * between idle and show clips.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using CommonUnity3D.MFUnity.LoadUtil;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIAction;
using CommonUnity3D.UGUIEditor.UI;
using CommonUnity3D.UGUIEditor;
using CommonUI_Unity3D.Impl;
using CommonUI.Data;
using CommonUI.Gemo;
using Pomelo.DotNetClient;
using pomelo.connector;
using ResourceManager;
using TianyuCommon.Plugins;
using Assets.Scripts.Game.GameMenu.Login;
/// <summary>
/// Class choice is held twice: zero-based in nowWeapoIndex (0–3) and one-based in mCurSelPro and
/// the class toggles' UserTag (1–4). Handlers must keep both in step.
/// </summary>
public class CreateRoleMenu : LoadingInterface
{
    public const float SWIPE_SPEED = 0.5f;
    public delegate void OnEnterScene(string playerId, string ctrateTime);
    public OnEnterScene EnterScene;

    /// <summary>
    /// Selected sex index, 0 or 1. It also indexes the second dimension of the model arrays and the
    /// btTou toggles.
    /// </summary>
    private int mSex;        //性别
    /// <summary>
    /// Set to the same value as mSex whenever a sex toggle is applied.
    /// </summary>
    private int mTouId;
    public NewUGui mRoot;
    /// <summary>
    /// One-based class id, matched against weapon_type in server data and passed to
    /// CreateRoleDetails.
    /// </summary>
    private int mCurSelPro = 1;  //职业
    /// <summary>
    /// Parts list rebuilt on each avatar load. It is cleared first so parts from the previous class
    /// or sex don't carry over.
    /// </summary>
    List<TianyuCommon.Plugins.TianyuAvatarInfo> RoleInfoList = new List<TianyuCommon.Plugins.TianyuAvatarInfo>();
    /// <summary>
    /// Server-sent model options per sex and class, filled by getCreateData. Until that reply
    /// arrives it is null, and setAvatarData then loads an empty parts list.
    /// </summary>
    private List<pomelo.connector.CreateRoleModelInfo> s2c_create_role_model_list;
    private List<UEFileNode> touList = new List<UEFileNode>();
    /// <summary>
    /// Only slots 0 and 1 are filled, one toggle per sex, taken from the aa1 and aa2 nodes.
    /// </summary>
    private UEToggleButton[] btTou = new UEToggleButton[5];
    private UEImageBox[] btToutx = new UEImageBox[5];
    private UEImageBox[] pofang = new UEImageBox[5];
    private UEImageBox[] fangyu = new UEImageBox[5];
    private UEImageBox[] gongji = new UEImageBox[5];
    private bool mAnimePlayering;
    private GameObject modelWeaponL;
    private GameObject modelWeaponR;
    private GameObject modelWeaponB;
    /// <summary>
    /// Class model instances per class and sex, filled by loadModel's callback. Null entries are
    /// skipped wherever they are read.
    /// </summary>
    private GameObject[,] modelObj = new GameObject[5, 2];
    /// <summary>
    /// Preview effect objects per class (0–3) and sex (0–1), filled asynchronously by loadShow. An
    /// entry stays null until its bundle has loaded.
    /// </summary>
    private GameObject[,] modelObjShow = new GameObject[4, 2];
    private Animation aniNOW;
    /// <summary>
    /// Counts finished idle clips; update goes back to the show clip once this reaches five.
    /// </summary>
    private int playNum;
    /// <summary>
    /// Sex index used to pick the sound delay and clip; setSexInfo and the sex toggles set it equal
    /// to mSex.
    /// </summary>
    private int nowIndex;
    /// <summary>
    /// Zero-based selected class. It indexes modelObjShow, soundYanchi, modelSound and weaponNode.
    /// </summary>
    private int nowWeapoIndex;
    /// <summary>
    /// Class last applied through a class toggle or setSexInfo, so clicking the class already shown
    /// skips the full refresh.
    /// </summary>
    private int lastWeaponIndex;
    private int firstRand;
    private UETextButton goBtn;
    private UETextInput nameInput1;
    private Vector2 lastPos;
    /// <summary>
    /// Clip the avatar is expected to be playing; update checks it to detect when the clip has
    /// ended.
    /// </summary>
    private string playNow = "n_show1";
    private string[,] Touxiang = new string[5, 4];
    /// <summary>
    /// Filled in InitCompment from login text config under keys built from a prefix plus the class
    /// and slot digits.
    /// </summary>
    private string[,] modelStr = new string[5, 4];
    private string[,] weaponShow = new string[5, 4];
    private string[] weaponL = new string[5];
    private string[] weaponLnode = new string[5];
    private string[] weaponR = new string[5];
    private string[] weaponRnode = new string[5];
    /// <summary>
    /// Sound clip name per class and sex, played by playCreatSound.
    /// </summary>
    private string[,] modelSound = new string[5, 2];
    /// <summary>
    /// Channel-specific scene bundle. LoadMapCB swaps in the path without the channel suffix if
    /// this load fails.
    /// </summary>
    private string SceneFileName = "/res/scene/loginscene_02_" + PublicConst.Channel + ".assetbundles";
    /// <summary>
    /// Seconds to wait before the class and sex sound plays, indexed [nowWeapoIndex, nowIndex]. For
    /// example, class 1 with sex 1 waits 1.66 s.
    /// </summary>
    private float[,] soundYanchi = new float[,]{
        {0.1f,0.1f },
        {3.25f,1.66f },
        {1.25f,1.8f },
        {1.48f,3.78f },
        {0,0 }
    };
    /// <summary>
    /// Instantiated scene map. Previews, models and the avatar are parented under it, so their load
    /// callbacks need it loaded first; setShow and setSexInfo read it without a null check.
    /// </summary>
    private GameObject senceNode;
    /// <summary>
    /// Raised by one in loadModel's callback for each class model loaded.
    /// </summary>
    private int loadIndex;
    /// <summary>
    /// Avatar unit from UIUnitMgr; update drives its clips while it is non-null and not disposed.
    /// </summary>
    private UIUnit mUnitAvatar;
    /// <summary>
    /// Class option nodes a1 to a4, filled in InitCompment.
    /// </summary>
    UIComponent[] weaponNode = new UIComponent[5];
    /// <summary>
    /// Each class node's layout position, saved before slots 1 and 3 are swapped.
    /// </summary>
    Vector2[] weaponPos = new Vector2[5];

    /// <summary>
    /// Detail screen opened by the create button; setSenceShow(false) closes it and clears this
    /// field.
    /// </summary>
    public CreateRoleDetails RoleDetails;
    private string randName = string.Empty;    

    /// <summary>
    /// Returns an instance without building anything. The UI exists only after LoadBegin runs
    /// OnInit.
    /// </summary>
    public static CreateRoleMenu Create()
    {
        CreateRoleMenu instance = new CreateRoleMenu();
        return instance;
    }

    protected bool OnInit()
    {
        // Every control lookup in InitCompment, setNowZhiye and setSexInfo goes through this root.
        mRoot = NewUGui.CreateCS("denglu_fox/login_xuanjiao.gui.xml", 1, UITAG.GetTag("GameUiCreateRoleMenu"));

        InitCompment();
        return true;
    }
    /// <summary>
    /// Reads per-class config text, offsets the side panels and wires the return, create, class and
    /// sex buttons. It then starts the scene load and parks the root off-screen until setShow.
    /// </summary>
    private void InitCompment()
    {
        // Keys join two digits, so class 2, slot 3 reads the keys modle23, weaponShow23 and
        // touID23.
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                modelStr[i, j] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "modle" + i + j);
                weaponShow[i, j] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponShow" + i + j);
                Touxiang[i, j] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "touID" + i + j);
            }
        }
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                // Sound keys take the same two-digit form, with the sex index as the second digit.
                modelSound[i, j] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "yinxiao" + i + j);
            }
        }
        for (int i = 0; i < 5; i++)
        {
            // Weapon bundle paths and bone names per class, used by loadWenpon.
            weaponL[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponL" + i);
            weaponLnode[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponLnode" + i);

            weaponR[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponR" + i);
            weaponRnode[i] = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "weaponRnode" + i);
        }
        UECanvas js = mRoot.GetUI("jsk") as UECanvas;
        UECanvas zx = mRoot.GetUI("cvs_warrior") as UECanvas;
        // Moves jsk right and cvs_warrior left by the same StageOffsetX.
        js.Transform.anchoredPosition = new Vector3(js.Transform.anchoredPosition.x + NewUGuiManger.Instance.StageOffsetX, js.Transform.anchoredPosition.y);
        zx.Transform.anchoredPosition = new Vector3(zx.Transform.anchoredPosition.x - NewUGuiManger.Instance.StageOffsetX, zx.Transform.anchoredPosition.y);
        var rtnBtn = mRoot.GetUI("bt_return") as UETextButton;
        if (rtnBtn != null)
        {
            // Hides the scene and UI, clears the avatar, then sets LoginController's back flag
            // before calling checkHavePlayer.
            rtnBtn.event_PointerClick = delegate (DisplayNode sender, PointerEventData node)
                {
                    setShow(false);
                    destorAvatar();
                    LoginController.Instance.isCreateRoleMenuBackThis = true;
                    LoginController.Instance.checkHavePlayer();
                };
        }

        goBtn = mRoot.GetUI("ccj") as UETextButton;
        if (goBtn != null)
        {
            // Hides this root and every preview, clears the avatar, then opens the detail screen
            // with the one-based class, the sex and the server model list.
            goBtn.event_PointerClick = delegate (DisplayNode sender, PointerEventData node)
                {
                    mRoot.Visible = false;
                    setModelShow();
                    destorAvatar();
                    RoleDetails = CreateRoleDetails.Create(mCurSelPro, mSex,s2c_create_role_model_list);
                };
        }

        // 图标编号
        string[] tubiao = new string[] { "28", "17", "8", "11" };
        // Atlas tile ids by class. tubiao and dalife feed the selected-state images, baishi and
        // xiaolife the unselected ones.
        string[] baishi = new string[] { "29", "18", "9", "12" };
        string[] dalife = new string[] { "25", "13", "21", "37" };
        string[] xiaolife = new string[] { "26", "14", "22", "38" };
        for (int i = 0; i < 4; i++)
        {
            weaponNode[i] = mRoot.GetUI("a" + (i + 1));
            // Positions are read here, before the swap below changes two of them.
            weaponPos[i] = weaponNode[i].Position2D;
            UEToggleButton ui = mRoot.GetUI(weaponNode[i], "bt_warrior1") as UEToggleButton;
            Rectangle2D rect;
            UEImageBox img = mRoot.GetUI(weaponNode[i], "touda") as UEImageBox;
            UnityImage img1 = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_cbb|" + tubiao[i], out rect);
            img.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.SCALE_ALL, img1, 1, rect);
            Rectangle2D rect2;
            UEImageBox imgtou = mRoot.GetUI(weaponNode[i], "toux") as UEImageBox;
            UnityImage imgState = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_cbb|" + baishi[i], out rect2);
            imgtou.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.SCALE_ALL, imgState, 1, rect2);
            Rectangle2D rect3;
            UEImageBox imgda = mRoot.GetUI(weaponNode[i], "zhida") as UEImageBox;
            UnityImage imgda1 = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_cbb|" + dalife[i], out rect3);
            imgda.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.SCALE_ALL, imgda1, 1, rect3);
            Rectangle2D rect4;
            UEImageBox imgxiao = mRoot.GetUI(weaponNode[i], "zhix") as UEImageBox;
            UnityImage imgxiao1 = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_cbb|" + xiaolife[i], out rect4);
            imgxiao.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.SCALE_ALL, imgxiao1, 1, rect4);

            // All four images start hidden; the branch below shows the selected pair or the
            // unselected pair.
            imgtou.Visible = false;
            imgxiao.Visible = false;
            img.Visible = false;
            imgda.Visible = false;
            // Class 0 starts selected, matching the initial nowWeapoIndex of 0 and mCurSelPro of
            // 1.
            if (i == 0)
            {
                ui.IsChecked = true;
                img.Visible = true;
                imgda.Visible = true;
            }
            else
            {
                ui.IsChecked = false;
                imgtou.Visible = true;
                imgxiao.Visible = true;
            }
            // UserTag holds the one-based class id, which the handler reads back from sender.
            ui.UserTag = i + 1;
            ui.event_PointerClick = delegate(DisplayNode sender, PointerEventData node1)
                {
                    mCurSelPro = sender.UserTag;
                    nowWeapoIndex = mCurSelPro - 1;
                    // Re-clicking the current class skips setSexInfo. Because lastWeaponIndex
                    // starts at 0, a first click on class 0 also skips it.
                    if (lastWeaponIndex != nowWeapoIndex)
                    {
                        setSexInfo(nowWeapoIndex);
                        lastWeaponIndex = nowWeapoIndex;
                    }
                    // Runs on every click, so the checked state is reset even when nothing else
                    // changes.
                    setNowZhiye();
                };
        }
        // Only on-screen positions change. Tags and indices stay put, so classes 1 and 3 appear in
        // each other's slots.
        weaponNode[1].Position2D = weaponPos[3];
        weaponNode[3].Position2D = weaponPos[1];

        for (int i = 0; i < 2; i++)
        {
            UEFileNode img = mRoot.GetUI("aa" + (i + 1)) as UEFileNode;
            touList.Add(img);
            UEToggleButton btTou1 = img.FindChildByEditName<UEToggleButton>("zyd");
            btTou[i] = btTou1;
            btTou1.UserTag = i;
            // Hides both sexes' class models for the current class, then checks the clicked toggle
            // and stores its index in mSex, mTouId and nowIndex. It then recolours the toggles,
            // reloads the avatar and schedules the sound.
            btTou1.event_PointerClick = delegate(DisplayNode sender, PointerEventData node1)
                {
                    int sex = sender.UserTag;
                    for (int j = 0; j < 2; j++)
                    {
                        if (modelObj[nowWeapoIndex, j] != null)
                        {
                            modelObj[nowWeapoIndex, j].SetActive(false);
                        }
                        if (j == sex)
                        {
                            btTou[j].IsChecked = true;
                            // j is 0 or 1, so j % 2 is j.
                            mSex = j % 2;
                            mTouId = j;
                            nowIndex = j;
                            setColor(mSex);
                            setAvatarData(mSex, mCurSelPro);
                            playCreatSoundStart();
                        }
                        else
                        {
                            btTou[j].IsChecked = false;
                        }
                    }
                };
        }

        // Previews start loading only from this load's callback, since loadShow parents them under
        // senceNode.
        loadSenceModel();
        // Saves the laid-out position; setShow puts the root back there.
        lastPos = mRoot.mRoot.Position2D;
        mRoot.mRoot.Position2D = new Vector2(-10000, -10000);
    }

    /// <summary>
    /// Stops the current sound and clears actions on both sex toggles, so a delay scheduled earlier
    /// doesn't also fire. It then attaches a delay that calls playCreatSound. nowWeapoIndex and
    /// nowIndex must be set first, since they pick the delay.
    /// </summary>
    public void playCreatSoundStart()
    {
        TianyuSoundManager.GetTianyuInstance().stopPlaySound();
        btTou[0].RemoveAllAction();
        btTou[1].RemoveAllAction();
        DelayAction delay = new DelayAction();
        delay.Duration = soundYanchi[nowWeapoIndex, nowIndex];
        delay.ActionFinishCallBack += playCreatSound;
        btTou[nowIndex].AddAction(delay);
    }
    /// <summary>
    /// Reads the indices when the delay finishes, not when it was scheduled.
    /// </summary>
    public void playCreatSound(IActionCompment sender)
    {
        TianyuSoundManager.GetTianyuInstance().PlaySound(modelSound[nowWeapoIndex, nowIndex]);
    }
    /// <summary>
    /// Looks up each class node's controls again and applies the same selected or unselected image
    /// rule InitCompment used, keyed on nowWeapoIndex.
    /// </summary>
    public void setNowZhiye()
    {
        for (int i = 0; i < 4; i++)
        {
            UEToggleButton ui = mRoot.GetUI(weaponNode[i], "bt_warrior1") as UEToggleButton;
            UEImageBox img = mRoot.GetUI(weaponNode[i], "touda") as UEImageBox;

            UEImageBox imgtou = mRoot.GetUI(weaponNode[i], "toux") as UEImageBox;
            UEImageBox imgda = mRoot.GetUI(weaponNode[i], "zhida") as UEImageBox;
            UEImageBox imgxiao = mRoot.GetUI(weaponNode[i], "zhix") as UEImageBox;
            imgtou.Visible = false;
            imgxiao.Visible = false;
            img.Visible = false;
            imgda.Visible = false;
            if (i == nowWeapoIndex)
            {
                ui.IsChecked = true;
                img.Visible = true;
                imgda.Visible = true;
            }
            else
            {
                ui.IsChecked = false;
                imgtou.Visible = true;
                imgxiao.Visible = true;
            }
        }
    }
    /// <summary>
    /// Hides every loaded class model and preview. Only class rows 0–3 are visited.
    /// </summary>
    public void setModelShow()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                if (modelObj[i, j] != null)
                {
                    modelObj[i, j].SetActive(false);
                }
            }
        }
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                if (modelObjShow[i, j] != null)
                {
                    modelObjShow[i, j].SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Hides this menu's root whatever show is. When hiding, it also closes and drops the detail
    /// screen.
    /// </summary>
    public void setSenceShow(bool show)
    {
        setModelShow();
        if (senceNode != null)
        {
            senceNode.SetActive(show);
        }
        mRoot.Visible = false;
        if (!show)
        {
            if (RoleDetails != null)
            {
                RoleDetails.mRoot.CloseAndDestroy();
                RoleDetails = null;
            }
        }
    }
    /// <summary>
    /// Shows or hides the scene and root together, sets firstRand to 1 and restores the saved
    /// on-screen position. On show it requests creation config. senceNode must already be loaded.
    /// </summary>
    public void setShow(bool show)
    {
        senceNode.SetActive(show);
        mRoot.Visible = show;
        firstRand = 1;
        // This refreshes only after update has made the random first pick (loadIndex 9). loadModel
        // is never called, so loadIndex never reaches 8 or 9 and this never runs.
        if (loadIndex == 9)
        {
            setSexInfo(nowWeapoIndex);
        }
        if (show)
        {
            getCreateData();
        }
        mRoot.mRoot.Position2D = lastPos;
    }
    /// <summary>
    /// Destroys the scene map and nulls the field, so the null checks in setSenceShow skip it.
    /// </summary>
    public void destoryAseet()
    {
        if (senceNode != null)
        {
            GameObject.Destroy(senceNode);
            senceNode = null;
        }
    }
    private void loadSenceModel()
    {
        // SceneLoader reports the result through LoadMapCB.
        new SceneLoader(SceneFileName, LoadMapCB, false, false);
    }
    /// <summary>
    /// On success, puts the map under a new MapNode parent and applies lightmaps and navigation
    /// from the same bundle. It then sets fog from the map's settings, stores the map hidden as
    /// senceNode and starts the preview loads.
    /// </summary>
    private void LoadMapCB(string name, UnityEngine.Object o, object userdata, bool isLoadOK)
    {
        if (isLoadOK)
        {
            GameObject node = new GameObject();
            node.name = "MapNode";
            GameObject map = (GameObject)UnityEngine.GameObject.Instantiate(o);
            map.transform.parent = node.transform;
            map.transform.position = Vector3.zero;
            LoadLightMap(map, SceneFileName);
            LoadNav(map, SceneFileName);
            SceneAnimationMgr.Instance.InitObj(map);
            FogAmbientColorSetting data = map.GetComponent<FogAmbientColorSetting>();
            // Fog is switched off when the map has no setting component or its fog flag is off, so
            // fog from an earlier scene doesn't remain.
            if (null != data && data.fog)
            {
                RenderSettings.fog = true;
                RenderSettings.fogColor = data.fogColor;
                RenderSettings.fogDensity = data.fogDensity;
                RenderSettings.fogMode = data.fogMode;
            }
            else
            {
                RenderSettings.fog = false;
            }
            // senceNode holds the map itself, not MapNode, so later hides and destroys act on the
            // map.
            senceNode = map;
            senceNode.SetActive(false);
            loadModelShow();
        }
        else
        {
            // Falls back to the bundle path without the channel suffix and loads again.
            SceneFileName = "/res/scene/loginscene_02.assetbundles";
            loadSenceModel();
        }
    }

    /// <summary>
    /// Loads textures named Lightmap-0_comp_light, Lightmap-1_comp_light and so on, and installs
    /// them as far lightmaps in Single mode. It then reapplies each renderer's lightmap index and
    /// scale-offset from its LightmapParam.
    /// </summary>
    private void LoadLightMap(GameObject scene, string filename)
    {
        AssetBundle ab = MFUnityAssetBundleManager.GetInstance().GetAssetBundle(filename);
        if (ab != null)
        {
            int lightmappedCount = 0;
            UnityEngine.Object lightmapObj;
            List<UnityEngine.Object> lightmapList = new List<UnityEngine.Object>();
            // Stops at the first missing index; if index 1 is missing, index 2 is never looked up.
            while (true)
            {
                string TexName = "Lightmap-" + lightmappedCount + "_comp_light";
                lightmapObj = ab.LoadAsset(TexName);
                if (lightmapObj != null)
                {
                    lightmapList.Add(lightmapObj);
                }
                else
                {
                    break;
                }
                lightmappedCount++;
            }

            if (lightmapList != null && lightmapList.Count > 0)
            {
                LightmapSettings.lightmapsMode = LightmapsMode.Single;
                LightmapData[] lightmaps = new LightmapData[lightmapList.Count];

                for (int i = 0; i < lightmapList.Count; i++)
                {
                    // A non-texture asset leaves a null slot, which keeps later slots aligned with
                    // their numbered names.
                    Texture2D lightmapTexture = lightmapList[i] as Texture2D;
                    if (lightmapTexture != null)
                    {
                        LightmapData data = new LightmapData();
                        data.lightmapFar = lightmapTexture;
                        lightmaps[i] = data;
                    }
                }

                LightmapSettings.lightmaps = lightmaps;
            }
            else
            {
                Debugger.Log("load lightmap Error");
            }

            ab = null;
        }

        // Runs even when the bundle isn't found; passing true includes inactive children.
        LightmapParam[] paraList = scene.GetComponentsInChildren<LightmapParam>(true);
        for (int i = 0; i < paraList.Length; i++)
        {
            // This assumes every LightmapParam object also has a Renderer. Without one, renderer
            // is null and the next line throws.
            Renderer renderer = paraList[i].gameObject.GetComponent<Renderer>();
            renderer.gameObject.isStatic = true;
            renderer.lightmapIndex = paraList[i].lightmapIndex;
            renderer.lightmapScaleOffset = paraList[i].lightmapScaleOffset;
        }
    }
    /// <summary>
    /// Loads the asset named after the bundle file plus _nav. For example,
    /// /res/scene/loginscene_02.assetbundles gives loginscene_02_nav. The asset goes under the
    /// scene root on layer 14.
    /// </summary>
    private void LoadNav(GameObject root, string filename)
    {
        AssetBundle ab = MFUnityAssetBundleManager.GetInstance().GetAssetBundle(filename);
        if (ab != null)
        {
            string mapName = Path.GetFileNameWithoutExtension(filename);
            string navName = mapName + "_nav";
            UnityEngine.Object o = ab.LoadAsset(navName);
            if (o != null)
            {
                GameObject obj = (GameObject)UnityEngine.GameObject.Instantiate(o);
                obj.layer = 14;
                obj.transform.parent = root.transform;

                // GetComponentInChildren returns obj's own transform, and enumerating it yields
                // direct children, so only first-level children get colliders.
                foreach (Transform t in obj.GetComponentInChildren<Transform>())
                {
                    MeshCollider coll = t.gameObject.GetComponent<MeshCollider>();
                    if (coll == null)
                    {
                        // A collider is added only where none exists; an existing one is reused.
                        coll = t.gameObject.AddComponent<MeshCollider>();
                    }
                    coll.gameObject.layer = obj.layer;
                }
            }
        }
    }

    /// <summary>
    /// Starts eight asynchronous preview loads: rows are classes 0–3 and columns are sex 0 and 1,
    /// matching modelObjShow.
    /// </summary>
    private void loadModelShow()
    {
        string[,] path = new string[,]{
            { "/res/effect/ef_create_male_qt_show.assetbundles","/res/effect/ef_create_female_qt_show.assetbundles"},
            {"/res/effect/ef_create_male_ld_show.assetbundles","/res/effect/ef_create_female_ld_show.assetbundles" },
            {"/res/effect/ef_create_male_fz_show.assetbundles","/res/effect/ef_create_female_fz_show.assetbundles" },
            {"/res/effect/ef_create_male_gc_show.assetbundles","/res/effect/ef_create_female_gc_show.assetbundles" }
        };
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                loadShow(path[i, j], i, j);
            }
        }
    }
    /// <summary>
    /// The asset name is the file name without extension, such as ef_create_male_qt_show. The
    /// callback moves the whole hierarchy to layer 8, parents it under senceNode and stores it
    /// hidden.
    /// </summary>
    private void loadShow(string path, int index, int sex)
    {
        string mapName = Path.GetFileNameWithoutExtension(path);

        new UnitLoader(path, mapName, delegate(GameObject gameobj, object obj, bool isOK)
        {
            Transform[] childrenT = gameobj.GetComponentsInChildren<Transform>();
            for (int i = 0; i < childrenT.Length; i++)
            {
                childrenT[i].gameObject.layer = 8;
            }
            gameobj.transform.parent = senceNode.transform;
            // Same local position as the avatar in setAvatarData, so previews and avatar share one
            // spot on the stage.
            gameobj.transform.localPosition = new UnityEngine.Vector3(49.39f, 0.4f, 225.72f);
            gameobj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
            gameobj.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
            modelObjShow[index, sex] = gameobj;
            modelObjShow[index, sex].SetActive(false);
        }, null, true);
    }
    /// <summary>
    /// Loads the class model from modelStr for a class and sex. It places it like a preview,
    /// attaches its weapons, raises loadIndex and hides it.
    /// </summary>
    private void loadModel(int classIndex, int sex)
    {
        string filename = modelStr[classIndex, sex];
        string mapName = Path.GetFileNameWithoutExtension(filename);

        new UnitLoader(filename, mapName, delegate(GameObject gameobj, object obj, bool isOK)
        {
            Transform[] childrenT = gameobj.GetComponentsInChildren<Transform>();
            for (int i = 0; i < childrenT.Length; i++)
            {
                childrenT[i].gameObject.layer = 8;
            }
            gameobj.transform.parent = senceNode.transform;
            gameobj.transform.localPosition = new UnityEngine.Vector3(49.39f, 0.4f, 225.72f);
            gameobj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
            gameobj.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);

            modelObj[classIndex, sex] = gameobj;
            // Weapons attach only after modelObj holds the instance, since loadWenpon returns
            // early on null.
            loadWenpon(classIndex, sex);
            loadIndex++;
            modelObj[classIndex, sex].SetActive(false);
        }, null, true);
    }

    /// <summary>
    /// Scans the model's transforms for the class's left and right weapon bone names, and for class
    /// 3 a Rear_Weapon bone. Each match starts a weapon load parented to that bone at zero offset.
    /// </summary>
    private void loadWenpon(int index, int renID)
    {
        if (modelObj[index, renID] == null)
        {
            return;
        }

        string nodeName = null;
        Transform leftBone = null;
        Transform rightBone = null;
        Transform backBone = null;
        Transform[] childrenT = modelObj[index, renID].GetComponentsInChildren<Transform>();
        foreach (Transform t in childrenT)
        {
            nodeName = t.name;
            // The left check comes first, so if the left and right bone names are equal, only the
            // left weapon loads.
            if (nodeName == weaponLnode[index])
            {
                leftBone = t;
                string weaponPath = weaponL[index];
                string mapName = Path.GetFileNameWithoutExtension(weaponPath);
                new UnitLoader(weaponPath, mapName, delegate(GameObject gameobj, object obj, bool isOK)
                {
                    Transform[] childrenT1 = gameobj.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < childrenT1.Length; i++)
                    {
                        childrenT1[i].gameObject.layer = 8;
                    }
                    gameobj.transform.parent = leftBone;
                    gameobj.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
                    gameobj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                    gameobj.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                }, null, true);
            }
            else if (nodeName == weaponRnode[index])
            {
                rightBone = t;
                string weaponPath = weaponR[index];
                string mapName = Path.GetFileNameWithoutExtension(weaponPath);
                new UnitLoader(weaponPath, mapName, delegate(GameObject gameobj, object obj, bool isOK)
                {
                    Transform[] childrenT1 = gameobj.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < childrenT1.Length; i++)
                    {
                        childrenT1[i].gameObject.layer = 8;
                    }
                    gameobj.transform.parent = rightBone;
                    gameobj.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
                    gameobj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                    gameobj.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                }, null, true);
            }
            else if (nodeName == "Rear_Weapon" && index == 3)
            {
                backBone = t;
                string weaponPath3 = "/res/unit/weapon_gc_04.assetBundles";
                string mapName3 = Path.GetFileNameWithoutExtension(weaponPath3);
                new UnitLoader(weaponPath3, mapName3, delegate(GameObject gameobj, object obj, bool isOK)
                {
                    Transform[] childrenT1 = gameobj.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < childrenT1.Length; i++)
                    {
                        childrenT1[i].gameObject.layer = 8;
                    }
                    gameobj.transform.parent = backBone;
                    gameobj.transform.localPosition = new UnityEngine.Vector3(0, 0, 0);
                    gameobj.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                    gameobj.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                }, null, true);
            }
        }
    }
    //设置性别
    private void setColor(int index)
    {
        for (int i = 0; i < 2; i++)
        {
            btTou[i].IsChecked = false;
            btTou[i].Graphics.color = new Color(90.0f / 255.0f, 90.0f / 255.0f, 90.0f / 255.0f, 1);
            if (i == index)
            {
                btTou[index].Graphics.color = new Color(255.0f / 255.0f, 255.0f / 255.0f, 255.0f / 255.0f, 1);
                btTou[index].IsChecked = true;
            }
        }
    }
    /// <summary>
    /// Starts the show clip once and reveals the matching preview; update switches to idle when the
    /// clip ends.
    /// </summary>
    private void playNowAti()
    {
        playNow = "n_show1";
        mUnitAvatar.PlayAnim(playNow, WrapMode.Once);
        playShow();
    }

    /// <summary>
    /// Applies a class choice. It hides previews, checks the toggle for the current mSex, syncs all
    /// class indices, sets the label, description and two icons, then recolours toggles and reloads
    /// the avatar. weaponIndex must be 0–3 to fit the icon arrays.
    /// </summary>
    private void setSexInfo(int weaponIndex)
    {
        setModelShow();
        for (int i = 0; i < 2; i++)
        {
            btTou[i].IsChecked = false;
        }
        nowIndex = mSex;
        btTou[mSex].IsChecked = true;
        mTouId = mSex;
        // The sound is scheduled only while the scene is active.
        if (senceNode.activeSelf)
        {
            playCreatSoundStart();
        }
        nowWeapoIndex = weaponIndex;
        lastWeaponIndex = weaponIndex;
        // For example, weaponIndex 2 gives mCurSelPro 3, the one-based id matched against server
        // data.
        mCurSelPro = nowWeapoIndex + 1;
        setNowZhiye();
        //先执业名
        UELabel zhiyeName = mRoot.GetUI("zhy") as UELabel;
        zhiyeName.Text = ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "destop" + weaponIndex);

        UETextBoxHtml des = mRoot.GetUI("des") as UETextBoxHtml;
        // Wraps the description in recipe markup at font size 18 for the HTML box.
        des.XmlText = "<recipe ><font size = \"18\">" + ConfigMgr.Instance.TxtCfg.GetTextByKey(TextConfig.Type.LOGIN, "des" + weaponIndex) + "</font></recipe>";
        string[] tubiao = new string[] { "32", "31", "30", "33" };
        string[] tubiao1 = new string[] { "26", "27", "28", "29" };

        UEImageBox imgld = mRoot.GetUI("ld") as UEImageBox;
        Rectangle2D rect1;
        UnityImage imgState = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + tubiao[weaponIndex], out rect1);
        imgld.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.SCALE_ALL, imgState, 1, rect1);

        UEImageBox imgzz = mRoot.GetUI("zzt") as UEImageBox;
        Rectangle2D rect2;
        UnityImage imgzzt = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + tubiao1[weaponIndex], out rect2);
        imgzz.Layout = UILayout.CreateUILayoutImage(UILayoutStyle.SCALE_ALL, imgzzt, 1, rect2);
        setColor(mSex);
        setAvatarData(mSex, mCurSelPro);
    }
    //获取数据
    public void getCreateData()
    {
        // Requests creation config from the server; on an error or empty reply nothing changes.
        TianyuNetManage.Instance.NetClient.GameSocket.roleHandler.onGetCreatePlayerConfigRequest((PomeloException ex, OnGetCreatePlayerConfigResponse data) =>
        {
            if (ex != null || data == null)
            {
                return;
            }
            Debug.Log("getCreateData---" + data.weapon_type);
            s2c_create_role_model_list = data.s2c_create_role_model_list;
            // A weapon_type of 99 picks a random class, and any other value is used directly as
            // the zero-based class.
            if (data.weapon_type != 99)
            {
                nowWeapoIndex = data.weapon_type;
            }
            else
            {
                // Integer Range excludes the maximum, so this yields 0–3.
                nowWeapoIndex = UnityEngine.Random.Range(0, 4);
            }
            setSexInfo(nowWeapoIndex);
        }, null);
    }
    /// <summary>
    /// Rebuilds the parts list from every server entry whose sex and weapon_type match, one entry
    /// per model. It then loads avatar "1" with it; weapon_id is the one-based mCurSelPro.
    /// </summary>
    public void setAvatarData(int sex, int weapon_id)
    {
        RoleInfoList.Clear();
        if (s2c_create_role_model_list != null)
        {
            for (int i = 0; i < s2c_create_role_model_list.Count; i++)
            {
                if (s2c_create_role_model_list[i].sex == sex && s2c_create_role_model_list[i].weapon_type == weapon_id)
                {
                    for (int j = 0; j < s2c_create_role_model_list[i].model_list.Count; j++)
                    {
                        TianyuCommon.Plugins.TianyuAvatarInfo info = new TianyuCommon.Plugins.TianyuAvatarInfo();
                        // Takes the entry's first head colour and each model's first config, so
                        // both lists must be non-empty.
                        info.DefaultName = s2c_create_role_model_list[i].head_color_list[0].color_rgb;
                        info.FileName = s2c_create_role_model_list[i].model_list[j].model_config[0].model_route;
                        info.PartTag = (TianyuCommon.Plugins.TianyuAvatarInfo.TianyuAvatar)s2c_create_role_model_list[i].model_list[j].pos;
                        RoleInfoList.Add(info);
                    }
                }
            }
        }
        UIUnitMgr.Instance.LoadAvatar(
            "1",
            1,
            RoleInfoList,
            (go, data) =>
            {
                // A null result leaves mUnitAvatar as it was. Otherwise the avatar takes the
                // shared stage position and starts the show clip.
                if (go != null && data != null)
                {
                    go.transform.parent = senceNode.transform;
                    go.transform.localPosition = new UnityEngine.Vector3(49.39f, 0.4f, 225.72f);
                    go.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
                    go.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);
                    mUnitAvatar = data as UIUnit;
                    playNowAti();
                }
            }
            );
    }
    /// <summary>
    /// Clears the avatar under key "1", the same key setAvatarData loads into.
    /// </summary>
    public void destorAvatar()
    {
        UIUnitMgr.Instance.ClearAvatar("1");
    }
    /// <summary>
    /// Hides each loaded preview and re-enables only the one for the current class and sex.
    /// </summary>
    public void playShow()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                if (modelObjShow[i, j] != null)
                {
                    modelObjShow[i, j].SetActive(false);
                    if (i == nowWeapoIndex && j == mSex)
                    {
                        modelObjShow[i, j].SetActive(true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns each loaded preview to ResourceMgr and nulls its slot, so later playShow and
    /// setModelShow calls skip it.
    /// </summary>
    public void destorShow()
    {
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 2; j++)
            {
                if (modelObjShow[i, j] != null)
                {
                    ResourceMgr.Instance.CollectUnitInstanceWithDestory(modelObjShow[i, j]);
                    modelObjShow[i, j] = null;
                }
            }
        }
    }
    //循环动作
    public void update()
    {
        // loadModel is the only place that raises loadIndex, and loadModel is never called, so
        // loadIndex never reaches 8 and this branch never runs. Eight would be one preview model
        // per class and sex pair, 4 × 2 = 8, and the first update after that would pick a random
        // class and sex once. Setting loadIndex to 9 stops this branch from running again, and
        // setShow checks for 9 before it refreshes the sex panel.
        if (loadIndex == 8)
        {
            int weaponIndex = UnityEngine.Random.Range(0, 4);
            mSex = UnityEngine.Random.Range(0, 2);
            setSexInfo(weaponIndex);
            loadIndex = 9;
        }

        // When the tracked clip stops, a finished show clip moves to idle, and idle repeats.
        // Trace: show, then five idle plays with playNum rising 1 to 5, then show again with
        // playNum reset to 0 and the preview refreshed.
        if (mUnitAvatar != null && !mUnitAvatar.IsDisposed)
        {
            if (!mUnitAvatar.IsAnimPlaying(playNow))
            {
                if (playNow == "n_idle1")
                {
                    playNum++;
                    if (playNum >= 5)
                    {
                        playNow = "n_show1";
                        playNum = 0;
                        playShow();
                    }
                    else
                    {
                        playNow = "n_idle1";
                    }
                }
                else
                {
                    playNow = "n_idle1";
                }
                mUnitAvatar.PlayAnim(playNow, WrapMode.Once);
            }

        }
    }

    /// <summary>
    /// Builds the UI; it stays off-screen until setShow(true) restores its position.
    /// </summary>
    public override void LoadBegin()
    {
        OnInit();
    }
}
