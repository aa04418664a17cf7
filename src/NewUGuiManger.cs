/*
 * Sets up and runs the game's UGUI layer: it builds editor components from layout metadata, keeps
 * three display layers (HUD, UI, Tip) under one canvas root, and tracks opened menus, their draw
 * depths and their image caches. Callers get the manager through Instance and must call initRoot
 * before any layer, depth or pinch method is used. initRoot loads the font, works out the screen
 * scale and safe-area offsets, and then creates the root and layers. AddMenu attaches a menu to a
 * layer, records it in mAllMenuList and mUiLayerList, closes or hides other menus through the Lua
 * "closeUi" function according to ShowType, and assigns a depth from a per-layer counter. The
 * remove, close and release methods clear those lists, the tag cache and the image maps.
 */
using CommonUI.Cell;
using CommonUI.Data;
using CommonUI.Display;
using CommonUI.Gemo;
using CommonUI.Loader;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor;
using CommonUnity3D.UGUIEditor.UI;
using UnityEngine;
using CommonUI_Unity3D.Impl;


using Assets.Scripts.Setting;

using CommonLang;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using System.Xml.Serialization;

/// <summary>
/// 功能：UGUI界面管理
/// </summary>
public class NewUGuiManger : UIEditor
{
    #region 参数
    /// <summary>
    /// Design resolution. GetRealityScreen scales the real screen against it, and setFullNode uses
    /// it to pick a scale axis.
    /// </summary>
    public const int SCREEN_WIDTH = 1136;
    public const int SCREEN_HEIGHT = 640;

    /// <summary>
    /// Release sets this back to null, so the next Instance access builds a fresh manager, and that
    /// manager needs initRoot again.
    /// </summary>
    private static NewUGuiManger mInstance = null;

    private DisplayRoot ui_root;
    private DisplayNode mTipLayer;
    private DisplayNode mUILayer;
    private DisplayNode mHUDLayer;

    private GameObject lua_UGUI;
    /// <summary>
    /// Cached menus keyed by tag. initRoot replaces the whole dictionary, and AddCacheUi throws if
    /// a tag is already present, because it uses Dictionary.Add.
    /// </summary>
    public Dictionary<int, NewUGui> cache;
    private float mStageOffsetX;
    private float mStageOffsetY;
    private Rect mRoot;
    private MFUITouchHandler mTouchHandler;

    private NewUGui mMenuRoot;
    private NewUGui mMsgBoxRoot;

    /// <summary>
    /// GetNowUi treats the last element as the topmost open UI, and destoryAll empties the list.
    /// </summary>
    public List<NewUGui> mNowOpenUi = new List<NewUGui>();
    private const int UICACHE_MAX = 30;
    public float ScreenWidth = SCREEN_WIDTH;
    public float ScreenHeight = SCREEN_HEIGHT;
    public float ScaleSize = 1.0f; // 屏幕和设计尺寸的比例
    /// <summary>
    /// One counter per layer, indexed by the numeric value of the NewUGui.UILayer passed to
    /// AddMenu. Each AddMenu increments it, and the new value becomes the menu's CountIndex.
    /// </summary>
    public int[] UICount = new int[3];

    /// <summary>
    /// Stores each pinch handler under its key, so RemoveUIPinchHandler can unsubscribe the exact
    /// delegate instance that was added.
    /// </summary>
    private Dictionary<int, MFUITouchHandler.OnPinchMoveHandler> mPinchQueue = new Dictionary<int, MFUITouchHandler.OnPinchMoveHandler>();

    //主故事界面的存储处理
    private readonly List<NewUGui> mUiLayerList = new List<NewUGui>();
    /// <summary>
    /// Every menu passed to AddMenu, in insertion order. mUiLayerList holds only those added to the
    /// UI layer, and its order is what HideBack walks.
    /// </summary>
    private readonly List<NewUGui> mAllMenuList = new List<NewUGui>();
    //主界面的存储ui缓存处理
    private HashMap<int, List<NewUGui>> mCacheMenu = new HashMap<int, List<NewUGui>>();
    private HashMap<int, int> mCacheLevel = new HashMap<int, int>();
    #endregion

    public NewUGuiManger(string name) : base(name)
    {

    }
    public static NewUGuiManger Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new NewUGuiManger("mpq://" + ProjectSetting.GetUIResPath() + "/ui_edit/");
            }
            return mInstance;
        }
    }
    public float StageOffsetX { get { return mStageOffsetX; } }
    public float StageOffsetY { get { return mStageOffsetY; } }
    public Rect NewRoot { get { return mRoot; } }

    public NewUGui LastAddMenu { get; private set; }
    public SLua.LuaFunction OnMenuListChange { get; set; }

    public delegate void OnMenuAdd(NewUGui menu);
    public delegate void OnMenuRemove(NewUGui menu);
    public event OnMenuAdd MenuAddEvent;
    public event OnMenuRemove MenuRemoveEvent;

    private static Dictionary<string, int> nn;

    //针对中文不显示
    public void FixGBKWords(Font font)
    {
        // Loads the "gbk" text asset from Resources and asks the font to rasterize all of its
        // characters up front, so those glyphs are already in the font texture when text is drawn.
        TextAsset tx = Resources.Load("gbk") as TextAsset;
        font.RequestCharactersInTexture(tx.ToString());
    }

    public void initRoot()
    {
        // The font is loaded first because CreateFont returns it. GetRealityScreen must run before
        // LayerInit, which sizes the Tip layer from ScreenWidth and ScreenHeight. The ui_root
        // guard keeps repeat calls from rebuilding the layers and the touch handler, but cache is
        // still replaced on every call.
        DefaultFont = Resources.Load<Font>("Font/simhei");
        FixGBKWords(DefaultFont);
		lua_UGUI = UGUIMgr.Instance.LuaUGuiRoot;
        GetRealityScreen();
        cache = new Dictionary<int, NewUGui>();
        if (ui_root == null)
        {
            ui_root = new DisplayRoot(lua_UGUI.GetComponent<Canvas>(), "uiRoot");
            ui_root.Transform.SetAsFirstSibling();
            LayerInit();
            mTouchHandler = new MFUITouchHandler(CommonUI_Unity3D.Impl.UnityDriver.UnityInstance);
        }
    }
    public void AddCacheUi(int tag, NewUGui ui)
    {
        // Throws ArgumentException when the tag is already cached.
        cache.Add(tag, ui);
    }
    public bool TryGetCacheUi(int tag, out NewUGui ui)
    {
        return cache.TryGetValue(tag, out ui);
    }
    public GameObject getlua_UGUI()
    {
        return lua_UGUI;
    }
    

    public override Font CreateFont(string fontName)
    {
        // The font name is ignored: every component gets the DefaultFont that initRoot loaded.
        return DefaultFont;
    }

    /// <summary>
    /// 添加双指缩放事件
    /// </summary>
    public void AddUIPinchHandler(int key, MFUITouchHandler.OnPinchMoveHandler handler)
    {
        // A key that is already registered is ignored, and the first handler stays subscribed.
        // mTouchHandler exists only after initRoot.
        if (!mPinchQueue.ContainsKey(key))
        {
            mPinchQueue.Add(key, handler);
            mTouchHandler.OnPinchMoveEvent += handler;
        }
    }
    /// <summary>
    /// 移除双指缩放事件
    /// </summary>
    public void RemoveUIPinchHandler(int key)
    {
        if (mPinchQueue.ContainsKey(key))
        {
            // Unsubscribes the stored delegate before the key is forgotten. Otherwise the handler
            // would keep firing with no way left to remove it.
            mTouchHandler.OnPinchMoveEvent -= mPinchQueue[key];
            mPinchQueue.Remove(key);
        }
    }
    /// <summary>
    /// 自定义组件
    /// </summary>
    /// <param name="meta"></param>
    /// <returns></returns>
    protected override UIComponent CreateComponent(UIComponentMeta meta)
    {
		// Maps the editor's component class names to runtime components. Any unknown class name
		// falls back to an empty UECanvas. Both text box kinds switch to UERichTextBox when
		// UIEditor.GlobalUseBitmapText is set.
		string className = meta.ClassName;
		switch(className)
		{
            case "com.g2d.studio.ui.edit.gui.UERoot":
                {
                    return new UERoot();
                }
            case "com.g2d.studio.ui.edit.gui.UEButton":
                {
                    return new UETextButton();
                }
            case "com.g2d.studio.ui.edit.gui.UEToggleButton":
                {
                    return new UEToggleButton();
                }
            case "com.g2d.studio.ui.edit.gui.UEImageBox":
                {
                    return new UEImageBox();
                }
            case "com.g2d.studio.ui.edit.gui.UECheckBox":
                {
                    return new UECheckBox();
                }
            case "com.g2d.studio.ui.edit.gui.UELabel":
                {
                    return new TYLabel();
                }
            case "com.g2d.studio.ui.edit.gui.UECanvas":
                {
                    return new UECanvas();
                }
            case "com.g2d.studio.ui.edit.gui.UEGauge":
                {
                    return new UEGauge();
                }
            case "com.g2d.studio.ui.edit.gui.UEFileNode":
                {
                    return new UEFileNode();
                }
            case "com.g2d.studio.ui.edit.gui.UEScrollPan":
                {
                    return new TYScrollPan();
                }
            case "com.g2d.studio.ui.edit.gui.UETextInput":
            {
                return new UETextInput();
            }
            case "com.g2d.studio.ui.edit.gui.UETextBox":
			{
                if (UIEditor.GlobalUseBitmapText)
                {
                    return new UERichTextBox();
                }
                else
                {
                    return new UETextBox();
                }
			}
            case "com.g2d.studio.ui.edit.gui.UETextBoxHtml":
            {
                if (UIEditor.GlobalUseBitmapText)
                {
                    return new UERichTextBox();
                }
                else
                {
                    return new UETextBoxHtml();
                }
            }
			default:
			{
				return new UECanvas();
			}
		}
    }
    /// <summary>
    /// 设置当前面板的UI深度 ,公式 面板深度 * 10 + depth
    /// </summary>
    /// <param name="go"></param>
    /// <param name="depth"></param>
    public void SetHUDDepth(GameObject go, int depth)
    {
        // All three layer variants hand UIDepthUnit the chosen layer's object as the reference
        // parent. They differ only in which layer that is.
        UIDepthUnit.SetDepthByUI(go, mHUDLayer.UnityObject, depth, true, PublicConst.LayerSetting.UI);
    }
    /// <summary>
    /// 设置当前面板的UI深度 ,公式 面板深度 * 10 + depth
    /// </summary>
    /// <param name="go"></param>
    /// <param name="depth"></param>
    public void SetUIDepth(GameObject go, int depth)
    {
        UIDepthUnit.SetDepthByUI(go, mUILayer.UnityObject, depth, true, PublicConst.LayerSetting.UI);
    }
    /// <summary>
    /// 设置当前面板的UI深度 ,公式 面板深度 * 10 + depth
    /// </summary>
    /// <param name="go"></param>
    /// <param name="depth"></param>
    public void SetTipDepth(GameObject go, int depth)
    {
        UIDepthUnit.SetDepthByUI(go, mTipLayer.UnityObject, depth, true, PublicConst.LayerSetting.UI);
    }
    public void SetEffectLocalDepth(GameObject go, GameObject parent, int depth)
    {
        // Identical to SetUILocalDepth except that it passes false instead of true for the fourth
        // argument, with a caller-supplied parent instead of a layer.
        UIDepthUnit.SetDepthByUI(go, parent, depth, false, PublicConst.LayerSetting.UI);
    }
    public void SetUILocalDepth(GameObject go, GameObject parent, int depth)
    {
        UIDepthUnit.SetDepthByUI(go, parent, depth, true, PublicConst.LayerSetting.UI);
    }
    public void SetLayer(GameObject go, PublicConst.LayerSetting layer)
    {
        UIDepthUnit.SetLayer(go, (int)layer);
    }

    //获得节点
    public void setFullNode(DisplayNode ue)
    {
        if (ue == null)
            return;

        // Scales by width when the logical root is wider than 1136, otherwise by height. For
        // example, on 1920x1080 the root is about 1137.8 wide, so scale is about 1137.8/1136 ≈
        // 1.0016. On 1024x768 the root is 1136x852, so scale is 852/640 ≈ 1.33.
        float scale = NewRoot.width > SCREEN_WIDTH ? NewRoot.width / SCREEN_WIDTH : NewRoot.height / SCREEN_HEIGHT;
        float w = ue.Width * scale;
        float h = ue.Height * scale;
        // A position of minus half the scaled size centres the node on its anchor point. A
        // 1136x640 node at scale 1.33 gets size ≈1512x852 and position ≈(-756,-426).
        ue.Position2D = new Vector2(-w * 0.5f, -h * 0.5f);
        ue.Size2D = new Vector2(w, h);
    }

    public void initDisplayNode(DisplayNode node)
    {
        // Stretches the node over its whole parent (anchors 0 to 1, centred pivot) and zeroes its
        // bounds, so it fills the parent without offset.
        node.Transform.anchorMin = Vector2.zero;
        node.Transform.anchorMax = Vector2.one;
        node.Transform.pivot = new Vector2(0.5f, 0.5f);
        node.Bounds2D = new Rect(0, 0, 0, 0);
    }

    //UGUI节点 设置
    public void initUGUINode(Transform parent, GameObject node)
    {
        node.transform.SetParent(parent);
        // Takes the parent's x and y but keeps the node's own z. Zero offsets then stretch it over
        // its anchors, and unit scale undoes any scale picked up from the earlier parent.
        node.transform.position = new Vector3(parent.transform.position.x, parent.transform.position.y, node.transform.position.z);
        var r = node.GetComponent<RectTransform>();
        r.offsetMin = Vector2.zero;
        r.offsetMax = Vector2.zero;
        r.localScale = Vector3.one;
        // Moving each node to the first sibling means that, of the nodes attached in LayerInit,
        // the last one attached ends up first under the Tip layer.
        node.transform.SetAsFirstSibling();
    }
    /// <summary>
    /// 层级初始化
    /// </summary>
    private void LayerInit()
    {
        // The Tip layer is pinned to the top-left corner and sized to the computed screen, unlike
        // HUD and UI, which stretch over the root. The named objects must already exist under
        // lua_UGUI when this runs.
        if (mTipLayer == null)
        {
            mTipLayer = new DisplayNode(string.Empty);
            mTipLayer.Name = "mTipLayer";
            mTipLayer.Transform.anchorMin = new Vector2(0f, 1f);
            mTipLayer.Transform.anchorMax = new Vector2(0f, 1f);
            mTipLayer.Transform.pivot = new Vector2(0f, 1f);
            mTipLayer.Bounds2D = new Rect(0, 0, ScreenWidth, ScreenHeight);
            
            UIDepthUnit.SetDepthHandler(mTipLayer.Transform.gameObject, 300, false, PublicConst.LayerSetting.UI);
            GameObject goUpdate = GameObject.Find("lua_UGUI/Updatenotice");
            initUGUINode(mTipLayer.Transform, goUpdate);

            GameObject goPopup = GameObject.Find("lua_UGUI/PopupCanvas");
            initUGUINode(mTipLayer.Transform, goPopup);

            GameObject goLoadingUi = GameObject.Find("lua_UGUI/LoadingUI");
            initUGUINode(mTipLayer.Transform, goLoadingUi);
            GameObject goUpdateUi = GameObject.Find("lua_UGUI/UpdateUI");
            initUGUINode(mTipLayer.Transform, goUpdateUi);

            GameObject waterLoadingNode = GameObject.Find("lua_UGUI/WaterLoadingNode");
            initUGUINode(mTipLayer.Transform, waterLoadingNode);
            RectTransform r = waterLoadingNode.GetComponent<RectTransform>();
            // Only this node gets a z offset of -1000. The others keep z 0 from their zero
            // offsets.
            r.anchoredPosition3D = new Vector3(0, 0, -1000);
        }
        if (mHUDLayer == null)
        {
            mHUDLayer = new DisplayNode(string.Empty);
            mHUDLayer.Name = "mHUDLayer";
            mHUDLayer.EnableChildren = true;
            initDisplayNode(mHUDLayer);
        }
        if (mUILayer == null)
        {
            mUILayer = new DisplayNode(string.Empty);
            mUILayer.Name = "mUILayer";
            mUILayer.EnableChildren = true;
            initDisplayNode(mUILayer);
        }
        // Children are added in the order HUD, UI, Tip, and then given ascending depth bases, so
        // Tip sorts above UI and UI above HUD. The Tip layer was already given a handler with 300
        // and a false flag above; this second call runs after it is attached to the root.
        ui_root.AddChild(mHUDLayer);
        ui_root.AddChild(mUILayer);
        ui_root.AddChild(mTipLayer);

        UIDepthUnit.SetDepthHandler(mHUDLayer.UnityObject, 1, true, PublicConst.LayerSetting.UI);
        UIDepthUnit.SetDepthHandler(mUILayer.UnityObject, 10001, true, PublicConst.LayerSetting.UI);
        UIDepthUnit.SetDepthHandler(mTipLayer.UnityObject, 20001, true, PublicConst.LayerSetting.UI);
    }
    /// <summary>
    /// 安全区域处理
    /// </summary>
    /// <param name="node"></param>
    /// <param name="anch"></param>
    public void InitAnchorLayer(DisplayNode node, int anch)
    {
        if (node == null)
        {
            return;
        }
        // anch is a bit set: 2 subtracts StageOffsetX from x, 8 adds it, 1 subtracts StageOffsetY
        // from y, and 4 adds it. Flags combine, so 2|8 cancels out. On 1920x1080, anch 2 moves x
        // by about -0.89, and anch 1 does nothing because the Y offset is 0 there.
        if ((anch & 2) != 0)
        {
            node.Position2D = new Vector2(node.Position2D.x - StageOffsetX, node.Position2D.y);
        }
        if ((anch & 8) != 0)
        {
            node.Position2D = new Vector2(node.Position2D.x + StageOffsetX, node.Position2D.y);
        }
        if ((anch & 1) != 0)
        {
            node.Position2D = new Vector2(node.Position2D.x, node.Position2D.y - StageOffsetY);
        }
        if ((anch & 4) != 0)
        {
            node.Position2D = new Vector2(node.Position2D.x, node.Position2D.y + StageOffsetY);
        }
    }
    //获得真实的比例
    void GetRealityScreen()
    {
        // The real width-to-height ratio is compared with 1.775 to choose the axis the
        // CanvasScaler matches on. Only one of ScreenWidth and ScreenHeight is recomputed, and the
        // other keeps its design value.
        float screen = 1.775f;
        float realScreen = (float)Screen.width / (float)Screen.height;  //当前window的比例
        var scaler = GameObject.Find("lua_UGUI").GetComponent<UnityEngine.UI.CanvasScaler>();

        if (screen > realScreen)
        {
            scaler.matchWidthOrHeight = 0;    //小屏，缩放高
            // Example at 1024x768 (ratio 1.333): ScaleSize = 1024/1136 ≈ 0.901, ScreenHeight =
            // 1136/1.333 ≈ 852, mStageOffsetY = (768/0.901 - 640)/2 ≈ 106, and mRoot is 1136x852.
            ScaleSize = Screen.width / (float)SCREEN_WIDTH; // 与UGUI设计尺寸的比
            ScreenHeight = SCREEN_WIDTH / realScreen;  //这时候的高度就不是那么准确了
            mStageOffsetX = 0f;
            mStageOffsetY = (Screen.height / ScaleSize - SCREEN_HEIGHT) * 0.5f;
            //左上角和右下角的坐标
            mRoot = new Rect(0, 0, SCREEN_WIDTH, Screen.height / ScaleSize);
        }
        else
        {
            scaler.matchWidthOrHeight = 1;  //大屏，缩放宽
            // Example at 1920x1080 (ratio ≈1.7778): ScaleSize = 1080/640 = 1.6875, ScreenWidth ≈
            // 1137.8, mStageOffsetX = (1137.8 - 1136)/2 ≈ 0.89, and mRoot is ≈1137.8x640.
            ScaleSize = Screen.height / (float)SCREEN_HEIGHT;
            ScreenWidth = SCREEN_HEIGHT * realScreen;  //按照设计尺寸算，那么宽度就发生了变化。。 比如1920*1080的设备，比例是1.77777，那么当高*1.777时，必然宽度超过1136
            mStageOffsetX = (Screen.width / ScaleSize - SCREEN_WIDTH) * 0.5f;
            mStageOffsetY = 0f;
            mRoot = new Rect(0, 0, Screen.width / ScaleSize, SCREEN_HEIGHT);
        }
    }

    /// <summary>
    /// 根据层级获得UI父节点
    /// </summary>
    public DisplayNode GetLayer(NewUGui.UILayer layer)
    {
        switch(layer)
        {
            case NewUGui.UILayer.HUD:
                return GetHUDLayer();
            case NewUGui.UILayer.UI:
                return GetUILayer();
            case NewUGui.UILayer.Tip:
                return GetTipLayer();
            default:
                // Any other layer value yields null, so LayerAddChild skips it without attaching
                // the node.
                return null;
        }
    }
    /// <summary>
    /// 获取HUD层
    /// </summary>
    public DisplayNode GetHUDLayer()
    {
        return mHUDLayer;
    }

    public DisplayNode GetUILayer()
    {
        return mUILayer;
    }
    public DisplayNode GetTipLayer()
    {
        return mTipLayer;
    }
    /// <summary>
    /// 层级添加子节点
    /// </summary>
    /// <param name="ui"></param>
    /// <param name="layer"></param>
    public void AddMenu(NewUGui ui,NewUGui.UILayer layer)
    {
        // Every menu is recorded in mAllMenuList, even when its layer has no parent node. Only
        // UI-layer menus also join mUiLayerList, and that happens before HideBack runs, so the new
        // menu is already in the list it scans.
        mAllMenuList.Add(ui);
        LayerAddChild(ui, layer);
        if (layer == NewUGui.UILayer.UI)
        {
            mUiLayerList.Add(ui);
        }
        //隐藏其他
        if ((ui.ShowType & NewUGui.ShowTypeEnum.HideBro) != 0 && ui.ParentMenu != null)
        {
            // Iterates a copy because matching siblings are removed from ParentMenu.Childrens
            // inside the loop. Each sibling other than ui is closed through Lua by its tag and
            // then dropped from the parent.
            List<NewUGui> list = new List<NewUGui>(ui.ParentMenu.Childrens);
            List<NewUGui>.Enumerator ite = list.GetEnumerator();
            while (ite.MoveNext())
            {
                if (ite.Current != ui)
                {
                    luaFunction.Instance.doLuaFunction("closeUi", ite.Current.Tag);
                    ui.ParentMenu.Childrens.Remove(ite.Current);
                }
            }
        }
        if ((ui.ShowType & NewUGui.ShowTypeEnum.HideParent) != 0 && ui.ParentMenu != null)
        {
            // With HideParent set, the parent is closed through Lua instead of merely being
            // hidden.
            luaFunction.Instance.doLuaFunction("closeUi", ui.ParentMenu.Tag);
        }
        //如果显示的时候能否隐藏另一个被一样顺序的
        if ((ui.ShowType & NewUGui.ShowTypeEnum.HideBack) != 0)
        {
            List<NewUGui> list;
            list = new List<NewUGui>();
            // Walks the UI-layer menus from newest to oldest and hides every visible one except
            // ui. The hidden menus are stored in ui.HideBackList, newest first. Menus in other
            // layers are not touched.
            for (int i = mUiLayerList.Count - 1; i >= 0; i--)
            {
                NewUGui bakui;
                bakui = mUiLayerList[i];
                if (bakui.Visible && mUiLayerList[i] != ui)
                {
                    bakui.Visible = false;
                    list.Add(bakui);
                }

            }
            ui.HideBackList = list;
        }
        
        // The counter is incremented before it is read. For example, the third UI-layer menu gets
        // CountIndex 3 and, in AutoSetDepth, depth and mask 30.
        Instance.UICount[(int)layer]++;
        ui.CountIndex = Instance.UICount[(int)layer];
        AutoSetDepth(ui, layer, ui.Tag);
    }
    private void AutoSetDepth(NewUGui ui,NewUGui.UILayer layer,int tag)
    {
        if (layer == NewUGui.UILayer.UI)
        {
            // UI-layer menus are placed at CountIndex*10, so later menus sort above earlier ones.
            // The tag checks below then override this for specific menus, and their reference
            // layer is chosen by tag, not by the layer argument.
            Instance.SetUIDepth(ui.mRoot.UnityObject, ui.CountIndex*10);
            ui.AddMaskLayer(ui.CountIndex*10);
        }

        if (tag == UITAG.GetTag("GameUiAlertUI"))
        {
            Instance.SetTipDepth(ui.mRoot.UnityObject, 501);
        }
        else if (tag == UITAG.GetTag("GameUiMapUI"))
        {
            Instance.SetUIDepth(ui.mRoot.UnityObject, 449);
        }
        else if (tag == UITAG.GetTag("GameUiNoticeMessage"))
        {
            Instance.SetUIDepth(ui.mRoot.UnityObject, 448);
        }
        else if (tag == UITAG.GetTag("GameUILoading"))
        {
            Instance.SetTipDepth(ui.mRoot.UnityObject, 990);
        }
        else if (tag == UITAG.GetTag("GameUIPowerHud"))
        {
            Instance.SetTipDepth(ui.mRoot.UnityObject, 2000);
        }
    }
    public void LayerAddChild(DisplayNode child,NewUGui.UILayer layer)
    {
        DisplayNode parent = GetLayer(layer);
        if (parent != null)
        {
            parent.AddChild(child);
        }
    }
    /// <summary>
    /// 通过名称获得ui界面
    /// </summary>
    /// <param name="UiName"></param>
    /// <returns></returns>
    public DisplayNode GetUIByName(string UiName)
    {
        // Layers are searched in the order UI, HUD, Tip. The first name match wins, so a
        // same-named node in an earlier layer shadows the later ones. Returns null when nothing
        // matches.
        foreach (DisplayNode ui in mUILayer.AllChildren)
        {
            if (ui.Name == UiName)
            {
                return ui;
            }
        }
        foreach (DisplayNode ui in mHUDLayer.AllChildren)
        {
            if (ui.Name == UiName)
            {
                return ui;
            }
        }
        foreach (DisplayNode ui in mTipLayer.AllChildren)
        {
            if (ui.Name == UiName)
            {
                return ui;
            }
        }
        return null;
    }
    /// <summary>
    /// 设置当前主界面显示或不可见的缓存取值
    /// </summary>
    public void SetCacheVisible(bool show)
    {
        foreach (KeyValuePair<int, NewUGui> pair in cache)
        {
            // Changes visibility only. Menus stay in cache and in the layers.
            pair.Value.Visible = show;
        }
    }

    /// <summary>
    /// 关闭所有的Ui
    /// </summary>
    public void CloseAllLuaUi()
    {
        foreach (KeyValuePair<int, NewUGui> pair in cache)
        {
            // Clears each cached menu's HideBackList before CloseChildUi runs on it.
            if(pair.Value.HideBackList != null)
                pair.Value.HideBackList.Clear();
            pair.Value.CloseChildUi();
        }
    }
    /// <summary>
    /// 切换账号销毁,由于没有做缓存角色衣服机制，那么就处理完全销毁
    /// </summary>
    public void destoryAll()
    {
        // Removes only the UI layer's children; the HUD and Tip layers and ui_root stay usable. It
        // also clears the tag cache and the open-UI list, then disposes the alert and countdown
        // managers and the image map.
        mUILayer.RemoveAllChildren(true);
        cache.Clear();
        mNowOpenUi.Clear();
        //清除游戏报错提示
        GameAlertManager.Instance.Dispose();
        CountDownMgr.Instance.Dispose();
        CleanImageMap();
    }
    /// <summary>
    /// 释放资源
    /// </summary>
    public void Release()
    {
        // Hides and detaches the cached menus, then disposes the root and drops the layer
        // references and the singleton. The next Instance access starts from scratch.
        SetCacheVisible(false);
        mUILayer.RemoveAllChildren(true);
        cache.Clear();
        ui_root.RemoveAllChildren(true);
        ui_root.Dispose();
        ui_root = null;
        mUILayer = null;
        mTipLayer = null;
        mInstance = null;
    }
    public override UIComponent CreateFromFile(string path, UIEditor.UIComponentCreater creater = null)
    {
        // Adds nothing to the base behaviour; it just passes through to the base implementation.
        return base.CreateFromFile(path, creater);
    }
    /// <summary>
    /// 根据名称加载图片组中的某一图片
    /// </summary>
    /// <param name="atlas_name">获取图片的名称，格式"res/xxxx/xxx"</param>
    /// <param name="outRegion">获取图片的区域</param>
    /// <returns></returns>
    public UnityImage ParseAtlasTile(string atlas_name, out Rectangle2D outRegion)
    {
        // These public wrappers expose the base UIEditor atlas and sprite lookups to outside
        // callers.
        return base.ParseAtlasTile(atlas_name, out outRegion);
    }
    public Sprite ParseAtlasTileSprite(string atlas_name, Vector2 pivot)
    {
        return base.ParseAtlasTile(atlas_name, pivot);
    }
    public ImageSprite ParseImageSpriteFromAtlas(string image_name, Vector2 pivot)
    {
        return base.ParseImageSpriteFromAtlas(image_name, pivot);
    }
    public void removeImageMap(string _path)
    {
        if (string.IsNullOrEmpty(_path))
            return;
        AbstractLoader loader;
        // The lookup uses the result of FormatPath, not the raw argument. Null or empty paths
        // return early, and a path that isn't in the map is ignored.
        string path=FormatPath(_path);
        if (mImageMap.TryGetValue(path,out loader))
        {
            loader.Dispose();
            mImageMap.Remove(path);
        }
    }
    public void removeImageMap(UnityImage _img)
    {
        if (_img == null)
            return;
        // Linear scan comparing images by reference. Loaders that haven't finished loading are
        // skipped. The first match is disposed and the loop stops, and its key is removed only
        // after enumeration, because removing inside the loop would invalidate the enumerator. An
        // empty key means nothing matched.
        Dictionary<string, CommonUI.Loader.AbstractLoader>.Enumerator ite = mImageMap.GetEnumerator();
        string key = string.Empty;
        while (ite.MoveNext())
        {
            if (ite.Current.Value.IsLoaded() == true)
            {
                UnityImage img = ite.Current.Value.GetImage(ite.Current.Value.FileName) as UnityImage;
                if (img == _img)
                {
                    key = ite.Current.Key;
                    ite.Current.Value.Dispose();
                    break;
                }
            }
        }
        if (!string.IsNullOrEmpty(key))
        {
            mImageMap.RemoveByKey(key);
        }
    }
    public NewUGui GetUiByTagName(string uiName)
    {
        return GetUiByTagId(UITAG.GetTag(uiName));
    }
    public NewUGui GetUiByTagId(int tag)
    {
        // Compares each cached menu's Tag property, not the dictionary key, and returns the first
        // match or null.
        foreach(KeyValuePair<int,NewUGui> pair in cache)
        {
            if(pair.Value.Tag == tag)
            {
                return pair.Value;
            }
        }
        return null;  
    }
    /// <summary>
    /// 获得当前正在显示界面
    /// </summary>
    public NewUGui GetNowUi()
    {
        // Looks only at the last opened UI. If that one is hidden, this returns null even when
        // earlier entries are visible.
        if (mNowOpenUi.Count > 0)
        {
            NewUGui ui = mNowOpenUi[mNowOpenUi.Count - 1];
            if (ui.Visible)
            {
                return ui;
            }
        }
        return null;
    }
    /// <summary>
    /// 关闭当前打开界面
    /// </summary>
    public void CloseNowUi()
    {
        NewUGui ui = GetNowUi();
        if(ui!= null)
        {
            ui.CloseChildUi();
        }
    }
    public UnityImage AddUnityImage(string path)
    {
        return base.AddImage(path);
    }
    public CPJResource AddCPJAtlas(string path)
    {
        return base.AddAtlas(path);
    }
    public void CloseAllMenu()
    {
        // Iterates a snapshot because matching entries are removed from mAllMenuList inside the
        // loop. Only menus with InUiLayer == 1 are closed through Lua, cleared and removed.
        // mUiLayerList is then emptied entirely, whatever each entry's InUiLayer value.
        List<NewUGui> list = new List<NewUGui>(mAllMenuList);
        List<NewUGui>.Enumerator ite = list.GetEnumerator();
        while (ite.MoveNext())
        {
            if (ite.Current.InUiLayer == 1)
            {
                luaFunction.Instance.doLuaFunction("closeUi", ite.Current.Tag);

                if (ite.Current.Childrens != null)
                {
                    ite.Current.Childrens.Clear();
                }

                if (ite.Current.HideBackList != null)
                {
                    ite.Current.HideBackList.Clear();
                }
                mAllMenuList.Remove(ite.Current);
            }
        }
        mUiLayerList.Clear();
    }
    /// <summary>
    /// 是否隐藏的uilayer的判定，如果是最顶层隐藏了，那么就说明都show
    /// </summary>
    public bool IsUiLayerAllShow()
    {
        // Scans newest first and returns true at the first menu with InUiLayer == 1 whose own
        // Visible flag and root node are both visible. It returns false when the list is empty or
        // no such menu exists.
        for (int i=mAllMenuList.Count-1;i>=0;i--)
        {
            if (mAllMenuList[i].InUiLayer == 1 && mAllMenuList[i].Visible && mAllMenuList[i].mRoot.Visible)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 移除list,到此除了还在界面中子节点的部分都已经管理化busla
    /// </summary>
    /// <param name="tag"></param>
    public void RemoveAllMenuListByTag(int tag)
    {
        //移除slist
        for (int i=mAllMenuList.Count-1;i>=0;i--)
        {
            // Looping backwards lets RemoveAt run without skipping the element that shifts into
            // the freed index. Every entry with the tag is removed from both lists.
            if (mAllMenuList[i].Tag == tag)
            {
                mAllMenuList.RemoveAt(i);
            }
        }

        for (int i = mUiLayerList.Count - 1; i >= 0; i--)
        {
            if (mUiLayerList[i].Tag == tag)
            {
                mUiLayerList.RemoveAt(i);
            }
        }
    }
    //下载图片并转换成layout
    public void downLoadImgToUILayout(string path, Action<UILayout> callback)
    {
        // The download runs as a coroutine hosted on GameGlobal, so this returns at once and the
        // callback fires later.
        GameGlobal.Instance.StartCoroutine(downLoadImg(path, callback));
    }

    public IEnumerator downLoadImg(string path, Action<UILayout> callback)
    {
        WWW www = new WWW("file://" + path);
        yield return www;
        // callback runs only after a successful load. On error no callback is made, but www is
        // disposed in both cases.
        if (www.isDone && www.error == null)
        {
            // Eviction is checked before the add and runs even on a cache hit, so the cache
            // settles at 31 entries. It evicts the first key in the dictionary's enumeration order
            // and disposes its image. If that key is path itself, the layout is rebuilt just
            // below.
            if (ImgLayOutCache.Count > UICACHE_MAX)
            {
                string key = Enumerable.ToList(ImgLayOutCache.Keys)[0];
                ImgLayOutCache[key].ImageSrc.Dispose();
                ImgLayOutCache.Remove(key);
            }
            UILayout ul;
            // A path that is already cached reuses the stored layout, and the newly downloaded
            // texture is not turned into a new image.
            if (!ImgLayOutCache.TryGetValue(path, out ul))
            {
                UnityImage image = new UnityImage(www.texture, "downimg");
                ul = UILayout.CreateUILayoutImage(UILayoutStyle.kLayout_Fill, image);
                ImgLayOutCache.Add(path, ul);
            }
            callback(ul);

        }
        www.Dispose();
    }
    /// <summary>
    /// Layouts built from downloaded images, keyed by the path given to downLoadImg and capped by
    /// UICACHE_MAX.
    /// </summary>
    private Dictionary<string, UILayout> ImgLayOutCache = new Dictionary<string, UILayout>();
    

    //根据名字查找节点
    public DisplayNode GetChildByName(DisplayNode node, string name)
    {
        // Checks direct children only. A name match without a DisplayNodeBehaviour is skipped and
        // the search continues, so the result is the first matching child that carries a binding.
        // Returns null when there is none.
        int childCount = node.Transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform trans = node.Transform.GetChild(i);
            if (trans.name == name)
            {
                DisplayNodeBehaviour child = trans.GetComponent<DisplayNodeBehaviour>();
                if (child != null)
                {
                    return child.Binding;
                }
            }
        }
        return null;
    }
    public void NewReleaseAllTexture()
    {
        // Each texture whose key contains any substring from PublicConst.iosReleaseList is kept,
        // and every other loaded texture is released. For a list holding "common", a key such as
        // "res/common/a" would be kept.
        foreach (var a in mImageMap)
        {
            string key = a.Key;

            bool needRelease = true;
            for (int i = 0; i < PublicConst.iosReleaseList.Count; i++)
            {
                int index = key.IndexOf(PublicConst.iosReleaseList[i]);
                if (index != -1)
                {
                    needRelease = false;
                    break;
                }
            }

            if (needRelease)
            {
                a.Value.ReleaseTexture();
            }
        }
    }
}
