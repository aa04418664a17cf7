/*
 * Builds a character-creation screen for one class and sex from a server-supplied model list.
 * Create constructs the object and runs OnInit, which loads the layout, wires single-choice toggle
 * groups for face, outfit and hair colour, loads the 3D avatar, fills the option icons and asks
 * for a random name. Each toggle click changes one index field and reloads the whole avatar from
 * all current indices. setAvatarData also sets mNowIndex, which the icon setters read, so it has
 * to run before them. The create button sends class, sex, name, icon, part list and colour id;
 * success enters the scene, failure fetches a fresh random name.
 */
using CommonUI.Gemo;
using CommonUI_Unity3D.Impl;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using Pomelo.DotNetClient;
using pomelo.area;
using pomelo.connector;
using System.Collections.Generic;
using TianyuCommon.Plugins;
using UnityEngine;
using UnityEngine.EventSystems;


public class CreateRoleDetails
{
    public NewUGui mRoot;
    private UETextInput nameInput1;

    /// <summary>
    /// Face icon slots; setTou stores each face's icon id in its UserTag, and a face click copies
    /// it into iconID.
    /// </summary>
    public UEImageBox[] Head = new UEImageBox[4];
    public UEImageBox[] pifu = new UEImageBox[3];
    public UEImageBox[] wuqi = new UEImageBox[3];
    public UEImageBox[] mColorImg = new UEImageBox[9];

    /// <summary>
    /// Name that is actually sent on create, kept to at most six characters by the input handler.
    /// </summary>
    private string randName = string.Empty;
    /// <summary>
    /// Passed to setAvatarData, where it is matched against each row's weapon_type.
    /// </summary>
    private int mZhiYe = -1;
    private int mSex = -1;
    /// <summary>
    /// Option indices start at 0 so they agree with the first toggle of each group being checked.
    /// </summary>
    private int mPifu;
    private int mWuqi;
    private int mTou;
    private int mColor;
    /// <summary>
    /// Set by setAvatarData from the chosen head colour entry and sent with the create request.
    /// </summary>
    private int mColorId;




    /// <summary>
    /// Last checked toggle of each group; a click unchecks it and checks the sender, giving one
    /// selection per group.
    /// </summary>
    private UEToggleButton mLastTou;
    private UEToggleButton mLastColor;
    private UEToggleButton mLastPifu;
    private UEToggleButton mLastWuqi;


    // 模型加载
    private int mNowIndex;
    /// <summary>
    /// Face and outfit parts only; this list goes to the create request.
    /// </summary>
    private List<CreatePlayerAvatarInfoNew> info = new List<CreatePlayerAvatarInfoNew>();
    /// <summary>
    /// All three parts with file routes, handed to the avatar loader.
    /// </summary>
    private List<TianyuAvatarInfo> RoleInfoList = new List<TianyuAvatarInfo>();
    private UIUnit mUnitAvatar;
    private GameObject mModel;
    private int iconID;
    private int lastX;
    private float roteX;

    /// <summary>
    /// Only stores its arguments; the view is built by OnInit, which Create calls.
    /// </summary>
    public CreateRoleDetails(int zhiye, int sex, List<CreateRoleModelInfo> roleModeList)
    {
        this.mZhiYe = zhiye;
        this.mSex = sex;
        s2c_create_role_model_list = roleModeList;
    }


    public static CreateRoleDetails Create(int zhiye, int sex, List<CreateRoleModelInfo> roleModeList)
    {
        CreateRoleDetails part = new CreateRoleDetails(zhiye, sex, roleModeList);
        if(null != part && part.OnInit())
        {
            return part;
        }

        return null;
    }

    #region 创建角色界面
    /// <summary>
    /// Rows keyed by sex and weapon_type; model_list index 0 is read as face, 1 as weapon, 2 as
    /// outfit, and head_color_list must hold at least nine entries.
    /// </summary>
    List<CreateRoleModelInfo> s2c_create_role_model_list;
    protected bool OnInit()
    {
        info.Clear();
        mRoot = NewUGui.CreateCS("denglu_fox/login_xuanjiao_nl.gui.xml", 1, UITAG.GetTag("CraetRoleDetails"));
        InitCompment();
        // Runs first because it sets mNowIndex, which the icon setters below index with.
        setAvatarData(mSex, mZhiYe, mPifu, mWuqi, mTou, mColor);
        setTou(mSex);
        setPiFu(mSex);
        setWuqi(mZhiYe);
        // Null sender and event are fine here since the method only uses mSex.
        DoRandomName(null, null);

        return true;
    }



    private void InitCompment()
    {
        UETextButton returnBtn = this.mRoot.GetUI("bt_return") as UETextButton;
        if (null != returnBtn)
        {
            // Clears the name, removes the avatar, destroys this view and reopens role selection;
            // mRoot is left pointing at the destroyed view.
            returnBtn.event_PointerClick = delegate (DisplayNode sender, PointerEventData node) {
                nameInput1.Input.Text = string.Empty;
                destorShow();
                mRoot.CloseAndDestroy();
                LoginController.Instance.openCreateRole();
            };

        }

        // Layout names end in 1 to 4 while arrays and UserTag use 0 to 3, so UserTag is the index
        // into Head and into model_config.
        for (int i = 1; i < 5; i++)
        {
            
            Head[i - 1] = this.mRoot.GetUI("tou" + i) as UEImageBox;
            UEToggleButton headBtn = this.mRoot.GetUI("txx" + i) as UEToggleButton;
            headBtn.IsChecked = false;
            if (i.Equals(1))
            {
                mLastTou = headBtn;
                mLastTou.IsChecked = true;
            }

            headBtn.UserTag = i - 1;
            
            headBtn.event_PointerClick = delegate (DisplayNode sender, PointerEventData node1)
            {
                mLastTou.IsChecked = false;
                UEToggleButton temButton = sender as UEToggleButton;
                temButton.IsChecked = true;
                mLastTou = temButton;


                // For example the third face toggle has UserTag 2, so mTou becomes 2 and iconID
                // takes the icon id setTou stored on Head[2].
                mTou = sender.UserTag;
                iconID = Head[mTou].UserTag;

                setAvatarData(mSex, mZhiYe, mPifu, mWuqi, mTou, mColor);
            };
        }

        // Fills both outfit and weapon slots, but only the outfit toggles are wired.
        for (int i = 1; i < 4; i++)
        {
            pifu[i - 1] = this.mRoot.GetUI("pifu" + i) as UEImageBox;
            wuqi[i - 1] = this.mRoot.GetUI("wuqi" + i) as UEImageBox;
            UEToggleButton pifuBtn = this.mRoot.GetUI("szs" + i) as UEToggleButton;
            pifuBtn.IsChecked = false;

            pifuBtn.UserTag = i - 1;

            pifuBtn.event_PointerClick = delegate (DisplayNode sender, PointerEventData node1)
            {
                mLastPifu.IsChecked = false;
                UEToggleButton temButton = sender as UEToggleButton;
                temButton.IsChecked = true;
                mLastPifu = temButton;

                mPifu = sender.UserTag;
                setAvatarData(mSex, mZhiYe, mPifu, mWuqi, mTou, mColor);
            };

            if (i.Equals(1))
            {
                mLastPifu = pifuBtn;
                mLastPifu.IsChecked = true;
            }
        }

        for (int i = 1; i < 10; i++)
        {
            mColorImg[(i - 1)] = this.mRoot.GetUI("yanse" + i) as UEImageBox;
            UEToggleButton colorBtn = this.mRoot.GetUI("fxs" + i) as UEToggleButton;
            colorBtn.IsChecked = false;
            if (i.Equals(1))
            {
                mLastColor = colorBtn;
                mLastColor.IsChecked = true;
            }

            // UserTag is the index into head_color_list used by setAvatarData.
            colorBtn.UserTag = i - 1;
            colorBtn.event_PointerClick = delegate (DisplayNode sender, PointerEventData node1)
            {
                mLastColor.IsChecked = false;
                UEToggleButton temButton = sender as UEToggleButton;
                temButton.IsChecked = true;
                mLastColor = temButton;

                
                mColor = sender.UserTag;
                setAvatarData(mSex, mZhiYe, mPifu, mWuqi, mTou, mColor);
            };
            
        }

        UETextButton randomBtn = this.mRoot.GetUI("sz") as UETextButton;
        if (null != randomBtn)
        {
            randomBtn.event_PointerClick = DoRandomName;
        }

        nameInput1 = this.mRoot.GetUI("man") as UETextInput;
        // Typing eight characters leaves the first six in randName; the field itself is only
        // trimmed when EndEdit writes randName back.
        nameInput1.Input.event_ValueChanged = delegate (string str)
        {
            if (str.Length < 7)
            {
                randName = str;
            }
            else
            {
                randName = str.Substring(0, 6);
            }
        };

        nameInput1.Input.event_EndEdit = delegate (string str)
        {
            nameInput1.Input.Text = randName;
        };

        UETextButton createBtn = this.mRoot.GetUI("ccj") as UETextButton;
        if (null != createBtn)
        {
            createBtn.event_PointerClick = delegate (DisplayNode sender, PointerEventData node)
            {
                DoCreateRole();
            };
        }

        UEImageBox moveBtn = this.mRoot.GetUI("drw") as UEImageBox;
        // Clear colours keep the drag area invisible while still catching pointer events.
        moveBtn.Layout = UILayout.CreateUILayoutColor(Color.clear, Color.clear);

        moveBtn.Enable = true;
        moveBtn.IsInteractive = true;

        moveBtn.event_PointerDown = delegate (DisplayNode sender, PointerEventData touch)
        {
            
            lastX = (int)(touch.position.x);
        };

        moveBtn.event_PointerMove = delegate (DisplayNode sender, PointerEventData touch)
        {
            // Turn comes from the horizontal mouse axis scaled by frame time and 500, applied
            // negated around the vertical axis.
            roteX = Input.GetAxis("Mouse X") * Time.deltaTime * 500;
            if (mModel != null)
            {
                mModel.transform.Rotate(new Vector3(0f, -roteX, 0f));
            }

        };
    }
    /// <summary>
    /// 加载模型
    /// </summary>
    public void setAvatarData(int sex, int weapon_id, int pifuIndex, int wuqiIndex, int touIndx, int touColor)
    {
        info.Clear();
        RoleInfoList.Clear();
        for (int i = 0; i < s2c_create_role_model_list.Count; i++)
        {
            if (s2c_create_role_model_list[i].sex == sex && s2c_create_role_model_list[i].weapon_type == weapon_id)
            {
                mNowIndex = i;

                // With face 2, weapon 0 and outfit 1, info gets face config[2] and outfit
                // config[1], while RoleInfoList also gets weapon config[0].
                for (int j = 0; j < 3; j++)
                {
                    int num = 0;
                    TianyuAvatarInfo tempinfo = new TianyuAvatarInfo();
                    tempinfo.DefaultName = s2c_create_role_model_list[i].head_color_list[touColor].color_rgb;
                    // Written on each of the three passes with the same colour entry, so the value
                    // is that of the chosen colour.
                    mColorId = s2c_create_role_model_list[i].head_color_list[touColor].color_id;

                    if (j == 0)
                    {
                        num = touIndx;
                        CreatePlayerAvatarInfoNew facePart= new CreatePlayerAvatarInfoNew();
                        facePart.pos = s2c_create_role_model_list[i].model_list[j].pos;
                        facePart.id = s2c_create_role_model_list[i].model_list[j].model_config[num].model_id;
                        info.Add(facePart);
                    }
                    else if (j == 1)
                    {
                        num = wuqiIndex;
                    }
                    else if(j == 2)
                    {
                        num = pifuIndex;
                        CreatePlayerAvatarInfoNew outfitPart = new CreatePlayerAvatarInfoNew();
                        outfitPart.pos = s2c_create_role_model_list[i].model_list[j].pos;
                        outfitPart.id = s2c_create_role_model_list[i].model_list[j].model_config[num].model_id;
                        info.Add(outfitPart);
                    }

                    tempinfo.FileName = s2c_create_role_model_list[i].model_list[j].model_config[num].model_route;
                    tempinfo.PartTag = (TianyuAvatarInfo.TianyuAvatar)s2c_create_role_model_list[i].model_list[j].pos;
                    RoleInfoList.Add(tempinfo);

                }
                
            }
        }
        // Loads under key "2", the same key destorShow clears. The callback reparents the model
        // under the scene object named MapNode at a fixed local position and unit scale, and keeps
        // it for drag rotation.
        UIUnitMgr.Instance.LoadAvatar("2", 2, RoleInfoList, delegate (GameObject gameobj, object data)
            {
                if(gameobj != null && data != null)
                {
                    mModel = gameobj;
                    gameobj.transform.parent = GameObject.Find("MapNode").transform;
                    gameobj.transform.localPosition = new Vector3(49.39f, 0.4f, 225.72f);
                    gameobj.transform.localScale = new Vector3(1, 1, 1);
                    gameobj.transform.localRotation = new Quaternion(0, 0, 0, 0);
                }
                
            });
    }

    


    /// <summary>
    /// /设置头
    /// </summary>
    /// <param name="sex"></param>
    private void setTou(int sex)
    {
        for (int i = 0; i < 4; ++i)
        {
            Rectangle2D rect = new Rectangle2D();
            // Takes the first four face configs of the current row; its icon id also goes into
            // UserTag for later iconID lookups.
            string str = s2c_create_role_model_list[mNowIndex].model_list[0].model_config[i].xml_icon_id.ToString();
            UnityImage image = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + str, out rect);
            UILayout layout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STRETCH_INNER, image, 1, rect);
            Head[i].Layout = layout;

            Head[i].UserTag = s2c_create_role_model_list[mNowIndex].model_list[0].model_config[i].xml_icon_id;
        }
        // Resets the sent icon to the first face, matching the toggle checked at start.
        iconID = Head[0].UserTag;
    }

    /// <summary>
    /// 设置皮肤
    /// </summary>
    /// <param name="sex"></param>
    private void setPiFu(int sex)
    {

        for (int i = 0; i < 3; ++i)
        {
            Rectangle2D rect = new Rectangle2D();
            // Outfit icons come from model_list[2], the same slot setAvatarData reads for the
            // outfit part.
            string str = s2c_create_role_model_list[mNowIndex].model_list[2].model_config[i].xml_icon_id.ToString();
            UnityImage image = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_tx|" + str, out rect);
            UILayout layout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STRETCH_INNER, image, 1, rect);
            pifu[i].Layout = layout;
        }
        
        // Colour swatches are filled as part of the outfit icon pass.
        setColorImg();
    }

    /// <summary>
    /// 设置头发
    /// </summary>
    private void setColorImg()
    {

        for (int i = 0; i < 9; ++i)
        {
            Rectangle2D rect = new Rectangle2D();
            // Swatch icons are read from a different atlas prefix than faces and outfits.
            string str = s2c_create_role_model_list[mNowIndex].head_color_list[i].color_icon_id.ToString();
            UnityImage image = NewUGuiManger.Instance.ParseAtlasTile("#atlas_login_fox/output/denglu_ui.xml|denglu_cbb|" + str, out rect);
            UILayout layout = UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STRETCH_INNER, image, 1, rect);
            mColorImg[i].Layout = layout;
        }
    }

    private void setWuqi(int zhiye)
    {
        for (int i = 0; i < 3; ++i)
        {
            Rectangle2D rect = new Rectangle2D();
        }
    }

    private void DoRandomName(DisplayNode sender, PointerEventData e)
    {
        // Only the sex is sent; the returned name goes into the field and errors are only logged.
        DataMgr.Instance.LoginData.GetRandomNameData(mSex, delegate (GetRandomNameResponse result)
        {
            if (nameInput1 != null)
            {
                nameInput1.Input.Text = result.s2c_name;
            }
        }, delegate (PomeloException exception)
        {
            Debugger.LogException(exception);
        });
    }

    private void DoCreateRole()
    {
        // Sends randName, not the field text, together with info and mColorId from the last
        // setAvatarData call.
        DataMgr.Instance.LoginData.GetCreateRoleData(mZhiYe, mSex, randName, iconID, info, mColorId,
        delegate (CreatePlayerResponse result)
        {
            Debug.Log("GetCreateRoleData--");
            DataMgr.Instance.UserData.CreateTime = result.s2c_player.createTime;
            // The role id is sent to the SDK and the scene as a string.
            SdkController.Instance.SubmitGameData(SDK.SDKExtraGameData.TYPE_CREATE_ROLE, randName, result.s2c_player.rid + "");
            LoginController.Instance.OnEnterScene(result.s2c_player.rid+"", result.s2c_player.createTime);

        }, delegate (PomeloException exception)
        {
            // On failure a new random name is fetched, so the user can retry straight away.
            DoRandomName(null, null);
            Debugger.LogError(exception.Message);
        });
    }

    public void destorShow()
    {
        // Dropping the model reference makes the drag handler stop rotating it.
        UIUnitMgr.Instance.ClearAvatar("2");
        mModel = null;
    }
    #endregion
}
