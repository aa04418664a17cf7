/// <summary>
/// Builds and drives the map window: a current-map view showing the scene image with markers for
/// units, NPCs, transport regions and anchor points, a world-map view of city buttons, and a
/// scrollable list of auto-seek destinations. GetInstance creates one shared instance, which loads
/// the layout and looks up the hidden template widgets that markers are later cloned from. InitMap
/// must then run for each scene, because it sets the world size and image size that every marker
/// position, seek-line dot and click conversion is scaled by. Dictionaries keyed by object id or
/// name track the cloned markers so Update can move live units each frame and the Remove methods
/// can take them off. Clear drops the per-scene markers, and Release destroys the window and the
/// shared instance.
/// </summary>
public class MapUI
{
    // 小地图容器
    private CommonUnity3D.UGUIEditor.UI.UECanvas mSeekLineNode;
    // 小地图
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mMap;
    // 寻找点
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mSeekPoint;
    // 地图单位容器
    private CommonUnity3D.UGUIEditor.UI.UEImageBox actorNode;

    // 当前地图表现节点
    private CommonUnity3D.UGUIEditor.UI.UECanvas mNowMapNode;
    // 世界地图表现节点
    private CommonUnity3D.UGUIEditor.UI.UECanvas mWorldMapNode;

    // 小地图节点
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mActorNode;
    // 小地图NPC节点
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mNpcNode;
    // 小地图玩家节点
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mPlayerNode;
    // 小地图别的玩家方标记
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mOtherNode;
    /// <summary>
    /// Hidden template taken from the "red" widget; __GetSmallMapPointFromUnit can clone any widget
    /// by name when given a usertag.
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mQiHong;
    /// <summary>
    /// Hidden template taken from the "blue" widget, hidden at init like the other marker
    /// templates.
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mQiLan;
    // 小地图场景传送点标记
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mTransNode;
    /// <summary>
    /// Hidden template cloned by __AddPoints for scene points whose second attribute is "type2".
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UEImageBox mTransNode1;

    // 当前地图按钮
    private CommonUnity3D.UGUIEditor.UI.UEToggleButton mNowMapBtn;
    // 世界地图按钮
    private CommonUnity3D.UGUIEditor.UI.UEToggleButton mWorldMapBtn;

    /// <summary>
    /// Title label; ChangeMapNode switches it between the scene name and the world-map name read
    /// from Lua config.
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UELabel mMapNodeName;

    /// <summary>
    /// A 1x1 probe canvas under mSeekLineNode. ClickMapSeek moves it to the clicked world position
    /// and reads its local position to get a point in map-image pixels.
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UECanvas refPoint;

    // 世界地图城市节点列表
    private System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UETextButton> mWorldMapCity = new System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UETextButton>();
    /// <summary>
    /// Kept parallel to mWorldMapCity: entry i is the "sd" canvas that matches the "mk" button at
    /// the same index, and SetWorldActor relies on that pairing.
    /// </summary>
    private System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UECanvas> mWorldMapCityName = new System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UECanvas>();
    /// <summary>
    /// World width taken from the terrain. If it is zero or negative, the marker and position
    /// methods return early.
    /// </summary>
    private float _mMapW;
    /// <summary>
    /// World height. It is paired with _mMapW to scale world coordinates into image pixels, for
    /// example (image height / _mMapH).
    /// </summary>
    private float _mMapH;
    // 小地图尺寸
    private UnityEngine.Vector2 _mSmallMapSize = UnityEngine.Vector2.zero;
    /// <summary>
    /// Live units keyed by ObjectID, always added and removed together with _mUnitPointList under
    /// the same key. UpdateTagPos iterates this dictionary.
    /// </summary>
    private System.Collections.Generic.Dictionary<System.UInt32, TianyuAICell> _mUnitList = new System.Collections.Generic.Dictionary<System.UInt32, TianyuAICell>();
    /// <summary>
    /// Rotating canvas wrapper around each unit's marker, keyed by ObjectID. RemoveUnit and Clear
    /// drop the entries here.
    /// </summary>
    private System.Collections.Generic.Dictionary<System.UInt32, CommonUnity3D.UGUIEditor.UI.UECanvas> _mUnitPointList = new System.Collections.Generic.Dictionary<System.UInt32, CommonUnity3D.UGUIEditor.UI.UECanvas>();
    /// <summary>
    /// Region markers by region name. __OnRegionChange only toggles entries found here.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, CommonUnity3D.UGUIEditor.UI.UEImageBox> _mRegionPointList = new System.Collections.Generic.Dictionary<string, CommonUnity3D.UGUIEditor.UI.UEImageBox>();
    /// <summary>
    /// Current scene name, restored to the title label whenever the current-map tab is selected.
    /// </summary>
    private string mMapTitleName = string.Empty;

    // 地图缩放比例
    private float _ZoomFactor = 1.0f;
    // 自动寻路传送点列表
    private System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.SceneObjectData> _mAutoSeekList = new System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.SceneObjectData>();
    // 小地图静态单位
    private System.Collections.Generic.Dictionary<string, CommonUnity3D.UGUIEditor.UI.UEImageBox> _mStaticUnitList = new System.Collections.Generic.Dictionary<string, CommonUnity3D.UGUIEditor.UI.UEImageBox>();
    // 小地图名字节点
    private System.Collections.Generic.Dictionary<string, CommonUnity3D.UGUIEditor.UI.UELabel> _mStaticNameList = new System.Collections.Generic.Dictionary<string, CommonUnity3D.UGUIEditor.UI.UELabel>();

    // 寻路点队列
    private System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UEImageBox> cacheSeekPointList = new System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UEImageBox>();
    /// <summary>
    /// Dots of the current seek line, in path order. Right after a redraw they are the first
    /// entries of cacheSeekPointList. UpdateTagPos takes dots off the front as the actor passes
    /// them.
    /// </summary>
    private System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UEImageBox> seekPointList = new System.Collections.Generic.List<CommonUnity3D.UGUIEditor.UI.UEImageBox>();


    /// <summary>
    /// Arrow effect loaded asynchronously; it stays null until LoadEffect runs, so ShowArrow and
    /// SetArrowPosition do nothing before then.
    /// </summary>
    private UnityEngine.GameObject mArrow;

    // 下方自动寻路列表
    private CommonUnity3D.UGUIEditor.UI.UEFileNode mNpcName;
    /// <summary>
    /// Scroll pan that lists _mAutoSeekList; its cells are cloned from mNpcName.
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.TYScrollPan mNpcScroll;
    /// <summary>
    /// Passed as the second size argument of the scroll pan, paired with the entry count in both
    /// Initialize and ResetRowsAndColumns.
    /// </summary>
    private const int FIXED_ROW_COUNT = 1;
    /// <summary>
    /// Close button; its click handler calls Show(false).
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UETextButton mClose;

    /// <summary>
    /// Pixel spacing between seek-line dots on the map image.
    /// </summary>
    private static float mPointSpace = 10;
    /// <summary>
    /// Shared instance. It stays null when the project starts straight into a battle run, and
    /// Release resets it.
    /// </summary>
    private static MapUI Instance;

    /// <summary>
    /// Root of the loaded layout. It is null after Release, and Show returns early in that case.
    /// </summary>
    public NewUGui xml;
    public MapUI()
    {
    }

    /// <summary>
    /// Creates the instance lazily on first call, unless ProjectSetting.IsStartWithBattleRun is
    /// set; in that case it returns null, and callers must allow for that.
    /// </summary>
    public static MapUI GetInstance()
    {
        if (Instance == null)
        {
            if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
            {
                Instance = new MapUI();
                // Init works on the static Instance, not on this, so it has to run after the
                // assignment above.
                Instance.Init();
            }
        }
        return Instance;
    }

    public void Init()
    {
        // CreateOrCahce must come first, because InitUI looks every widget up through xml.
        Instance.CreateOrCahce();
        Instance.InitUI();
    }


    private void CreateOrCahce()
    {
        // Loads the map layout on the UI layer. The four callbacks are assigned before anything
        // else uses the window.
        xml = NewUGui.CreateCS("map_fox/ui_map.gui.xml", NewUGui.UILayer.UI, 1, UITAG.GetTag("GameUiMapUI"), true);
        xml.OnInit = onInit;
        xml.OnEnter = onEnter;
        xml.OnExit = onExit;
        xml.OnDestroy = onDestroy;
        // Hands the window to HudManager so the HUD can refer to it.
        HudManager.Instance.mapUgui = xml;
        // Starts hidden; Show(true) is the only place that makes it visible.
        xml.Visible = false;
    }

    private bool isLoadArrow;
    /// <summary>
    /// Lifecycle hook with nothing to do; returning true lets the framework continue.
    /// </summary>
    private bool onInit(object parem)
    {
        return true;
    }

    private bool onEnter(object parem)
    {
        return true;
    }


    /// <summary>
    /// Closing through the UI framework goes through Show(false), so the rocker, guide and story
    /// checks run the same way as for the close button.
    /// </summary>
    private bool onExit(object parem)
    {
        Show(false);
        return true;
    }

    private bool onDestroy(object parem)
    {

        return true;
    }

    private void InitUI()
    {
        // Both effect loads start before any widget lookup. Their callbacks use xml, which
        // CreateOrCahce has already set.
        MapArrowEffect();
        MapActorEffect();

        //当前地图节点
        mMapNodeName = xml.GetUI("bt") as CommonUnity3D.UGUIEditor.UI.UELabel;

        //地图
        mMap = xml.GetUI("wdf") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Centre anchors on the map image; mSeekLineNode gets the same anchors later so the two
        // share one frame for positions.
        mMap.Transform.anchorMax = new UnityEngine.Vector2(0.5f, 0.5f);
        mMap.Transform.anchorMin = new UnityEngine.Vector2(0.5f, 0.5f);
        mMap.Enable = true;
        mMap.IsInteractive = true;
        // Clicks on the map image start an auto-seek to the clicked world point.
        mMap.event_PointerClick += ClickMapSeek;

        // 当前地图表现节点
        mNowMapNode = xml.GetUI("xk") as CommonUnity3D.UGUIEditor.UI.UECanvas;
        // 世界地图表现节点
        mWorldMapNode = xml.GetUI("xk1") as CommonUnity3D.UGUIEditor.UI.UECanvas;
        // 小地图容器
        mActorNode = xml.GetUI("zj") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Template for the player's own marker. It stays hidden, and only its clones are shown.
        mActorNode.Visible = false;
        // NPC标记节点
        mNpcNode = xml.GetUI("npc") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Template for NPC markers, cloned by AddUnit and both __AddStaticUnit overloads.
        mNpcNode.Visible = false;
        // 玩家标记节点
        mPlayerNode = xml.GetUI("dy") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Template for players on the actor's own force.
        mPlayerNode.Visible = false;
        // 别的玩家方的标记节点
        mOtherNode = xml.GetUI("duishou") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Template for players on any other force.
        mOtherNode.Visible = false;
        mQiHong = xml.GetUI("red") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        mQiHong.Visible = false;
        mQiLan = xml.GetUI("blue") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        mQiLan.Visible = false;
        // 小地图场景传送点节点
        mTransNode = xml.GetUI("cs") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Template for transport-region markers, cloned through __GetSmallMapPointFromRegion.
        mTransNode.Visible = false;
        mTransNode1 = xml.GetUI("mj") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Hidden template for the secondary transport markers used by __AddPoints.
        mTransNode1.Visible = false;
        // 小地图寻路地图点节点
        mSeekPoint = xml.GetUI("xl") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        // Template for seek-line dots, cloned by CacheSeekPoint and by DrawLine when the pool runs
        // out.
        mSeekPoint.Visible = false;
        // 关闭按钮
        mClose = xml.GetUI("close") as CommonUnity3D.UGUIEditor.UI.UETextButton;
        // The close button goes through Show(false), so the rocker is restored the same way as on
        // any other close.
        mClose.event_PointerClick = (w, e) =>
            {
                this.Show(false);
            };

        // 隐藏UI
        Show(false);

        //当前地图按钮
        mNowMapBtn = xml.GetUI("bt1") as CommonUnity3D.UGUIEditor.UI.UEToggleButton;
        // Both tab buttons share one handler, which picks the view by the sender's name.
        mNowMapBtn.event_PointerClick = this.MapBtnClick;

        //世界地图按钮
        mWorldMapBtn = xml.GetUI("bt2") as CommonUnity3D.UGUIEditor.UI.UEToggleButton;
        mWorldMapBtn.event_PointerClick = this.MapBtnClick;

        //默认当前地图
        this.ChangeMapNode(mNowMapBtn.Name);

        //npc列表 取消滑动列表
        mNpcName = xml.GetUI("a1") as CommonUnity3D.UGUIEditor.UI.UEFileNode;
        // Cell template for the scroll pan; it stays hidden and only its clones are shown.
        mNpcName.Visible = false;
        mNpcScroll = xml.GetUI("hdk") as CommonUnity3D.UGUIEditor.UI.TYScrollPan;
        // The callback fills the cell at row gy from _mAutoSeekList[gy]. The row count comes from
        // ResetRowsAndColumns in __InitMapData, which keeps gy inside the list.
        mNpcScroll.Initialize(mNpcName.Size2D.x, mNpcName.Size2D.y, 0, FIXED_ROW_COUNT, mNpcName,
             (gx, gy, obj) =>
             {
                 // The cell tag is 1-based: row 0 gets tag 1.
                 obj.UserTag = gy + 1;
                 CommonUnity3D.UGUIEditor.UI.UEFileNode cloneButton = obj as CommonUnity3D.UGUIEditor.UI.UEFileNode;
                 CommonUnity3D.UGUIEditor.UI.UEImageBox mMz1 = xml.GetUI(cloneButton, "mz1") as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                 // 默认为透明
                 mMz1.Layout = CommonUnity3D.UGUIEditor.UILayout.CreateUILayoutColor(UnityEngine.Color.clear, UnityEngine.Color.clear);
                 // 替换为寻路图标
                 CommonAI.Zone.ZoneEditor.SceneObjectData autoSeek = _mAutoSeekList[gy];
                 CommonUnity3D.UGUIEditor.UI.UELabel mMz2 = xml.GetUI(cloneButton, "mz2") as CommonUnity3D.UGUIEditor.UI.UELabel;
                 // Regions get the transport icon. Their label is the first attribute if there is
                 // one, otherwise the region name.
                 if (autoSeek is CommonAI.Zone.ZoneEditor.RegionData)
                 {
                     CommonAI.Zone.ZoneEditor.RegionData region = autoSeek as CommonAI.Zone.ZoneEditor.RegionData;
                     // 临时修改为本地atlas，打包签请替换
                     CommonUI.Gemo.Rectangle2D rect;
                     CommonUI_Unity3D.Impl.UnityImage tileImage = NewUGuiManger.Instance.ParseAtlasTile("#/map_fox/output/map.xml|map_cbb|17", out rect);
                     // If the atlas tile is missing, or has the "load_error" name, the icon stays
                     // transparent.
                     if (tileImage != null && !tileImage.name.Contains("load_error"))
                     {
                         CommonUnity3D.UGUIEditor.UILayout layout = CommonUnity3D.UGUIEditor.UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_CENTER_STRETCHED, tileImage, 1, rect);
                         mMz1.Layout = layout;
                     }
                     if (region.Attributes != null && region.Attributes.Length > 0)
                     {
                         mMz2.Text = "<color=#81e3ffff>" + region.Attributes[0] + "</color>";
                     }
                     else
                     {
                         mMz2.Text = "<color=#81e3ffff>" + autoSeek.Name + "</color>";
                     }
                 }
                 else if (autoSeek is CommonAI.Zone.ZoneEditor.UnitData)
                 {
                     // The unit's template gives the NPC function id. A non-zero id is looked up
                     // in the Lua icon table.
                     CommonAI.Zone.ZoneEditor.UnitData unitData = autoSeek as CommonAI.Zone.ZoneEditor.UnitData;
                     CommonAI.Zone.UnitInfo unitInfo = TianyuBattleManager.Templates.GetUnit(unitData.UnitTemplateID);
                     int npcFuncId = (unitInfo.Properties as TianyuCommon.Plugins.TianyuUnitProperties).NPC;
                     // A zero id, or no icon entry, leaves the name as plain uncoloured text.
                     if (npcFuncId != 0)
                     {
                         string result = luaFunction.Instance.getLuaString("textConfig/NpcIcon", "NPCFUNID_" + npcFuncId);
                         if (result != null)
                         {
                             // 临时修改为本地atlas，打包签请替换
                             CommonUI.Gemo.Rectangle2D rect;
                             CommonUI_Unity3D.Impl.UnityImage tileImage = NewUGuiManger.Instance.ParseAtlasTile("#static/npc_icon/npc_icon/output/npc_icon.xml|npc_icon|" + result, out rect);
                             if (tileImage != null && !tileImage.name.Contains("load_error"))
                             {
                                 CommonUnity3D.UGUIEditor.UILayout layout = CommonUnity3D.UGUIEditor.UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_CENTER_STRETCHED, tileImage, 1, rect);
                                 mMz1.Layout = layout;
                                 // The name turns green only when the icon actually loaded.
                                 mMz2.Text = "<color=#00ff00ff>" + autoSeek.Name + "</color>";
                             }
                             else
                             {
                                 mMz2.Text = autoSeek.Name;
                             }
                         }
                         else
                         {
                             mMz2.Text = autoSeek.Name;
                         }
                     }
                     else
                     {
                         mMz2.Text = autoSeek.Name;
                     }
                 }
                 else if (autoSeek is CommonAI.Zone.ZoneEditor.PointData)
                 {
                     CommonAI.Zone.ZoneEditor.PointData pointData = autoSeek as CommonAI.Zone.ZoneEditor.PointData;
                     CommonUI.Gemo.Rectangle2D rect;
                     CommonUI_Unity3D.Impl.UnityImage tileImage = NewUGuiManger.Instance.ParseAtlasTile("#/map_fox/output/map.xml|map_cbb|8", out rect);
                     if (tileImage != null && !tileImage.name.Contains("load_error"))
                     {
                         CommonUnity3D.UGUIEditor.UILayout layout = CommonUnity3D.UGUIEditor.UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_CENTER_STRETCHED, tileImage, 1, rect);
                         mMz1.Layout = layout;
                     }
                     // Points need at least two attributes, as in __InitMapData, and show the
                     // first one as their label. Otherwise the label keeps its template text.
                     if (pointData.Attributes != null && pointData.Attributes.Length > 1)
                     {
                         mMz2.Text = "<color=#81e3ffff>" + pointData.Attributes[0] + "</color>";
                     }
                 }
                 // 手动加个按钮自动寻路功能
                 CommonUnity3D.UGUIEditor.UI.UEToggleButton mAn = xml.GetUI(cloneButton, "an") as CommonUnity3D.UGUIEditor.UI.UEToggleButton;
                 // Press and release only switch the checked look; the work is done in the click
                 // handler.
                 mAn.event_PointerDown = (sender, e) =>
                     {
                         (sender as CommonUnity3D.UGUIEditor.UI.UEToggleButton).IsChecked = true;
                     };
                 mAn.event_PointerUp = (sender, e) =>
                    {
                        (sender as CommonUnity3D.UGUIEditor.UI.UEToggleButton).IsChecked = false;
                    };
                 // Unit entries first try to talk to the nearest spawned NPC with the same
                 // template, and return without seeking if one is found.
                 mAn.event_PointerClick = (sender, e) =>
                 {
                     (sender as CommonUnity3D.UGUIEditor.UI.UEToggleButton).IsChecked = false;
                     if (autoSeek is CommonAI.Zone.ZoneEditor.UnitData)
                     {
                         CommonAI.Zone.ZoneEditor.UnitData unitData = autoSeek as CommonAI.Zone.ZoneEditor.UnitData;
                         if (TianyuBattle.Instance != null)
                         {
                             IUnit unit = TianyuBattle.Instance.GetNearestNpcByTempId(unitData.UnitTemplateID);
                             if (unit == null)
                             {
                                 // No such NPC is spawned, so the template id is recorded in
                                 // mSeekNpcId before falling through to the seek toward the placed
                                 // position below.
                                 TianyuBattle.Instance.mSeekNpcId = unitData.UnitTemplateID;
                                 if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
                                 {
                                     luaFunction.Instance.doLuaFunction("SetIsAutoOpenMenu", true);
                                 }
                             }
                             else
                             {
                                 if (TianyuBattle.Instance != null)
                                 {
                                     TianyuBattle.Instance.NpcTalkNew(unit, true);
                                 }
                                 return;
                             }
                         }
                     }
                     // Regions, points and unspawned NPCs all seek to their editor X/Y in the
                     // current scene template.
                     if (TianyuBattle.Instance != null && TianyuBattle.Instance.SceneData != null)
                     {
                         DataMgr.Instance.UserData.Seek(TianyuBattle.Instance.SceneData.TemplateID, autoSeek.X, autoSeek.Y);
                     }
                 };
             },
             null);
        // Container for seek-line dots. It gets the map's anchors here, and its size and position
        // are copied from the map in __InitMapData, so dot coordinates equal map-image pixels.
        mSeekLineNode = new CommonUnity3D.UGUIEditor.UI.UECanvas();
        mSeekLineNode.Name = "SeekLine";
        mSeekLineNode.Transform.anchorMax = new UnityEngine.Vector2(0.5f, 0.5f);
        mSeekLineNode.Transform.anchorMin = new UnityEngine.Vector2(0.5f, 0.5f);
        // It is parented to "wdc", not to mMap, so the mMap.RemoveAllChildren calls in
        // __InitMapData and Clear leave the dot pool alone.
        xml.GetUI("wdc").AddChild(mSeekLineNode);
        refPoint = new CommonUnity3D.UGUIEditor.UI.UECanvas();
        refPoint.Name = "refPoint";
        refPoint.Size2D = new UnityEngine.Vector2(1.0f, 1.0f);
        mSeekLineNode.AddChild(refPoint);
        // Needs mSeekPoint and mSeekLineNode, both set above.
        CacheSeekPoint();

        // The Lua value gives the number of world-map cities. Widgets "mk1".."mkN" and
        // "sd1".."sdN" are paired by index. An empty string registers no cities, and int.Parse
        // throws on a non-numeric value.
        string worldMapNodeNum = luaFunction.Instance.getLuaString("textConfig/MapConfig", "world_map_node_num");
        if (!worldMapNodeNum.Equals(string.Empty))
        {
            int num = int.Parse(worldMapNodeNum);
            for (int i = 1; i <= num; i++)
            {
                CommonUnity3D.UGUIEditor.UI.UETextButton mButton = xml.GetUI("mk" + i) as CommonUnity3D.UGUIEditor.UI.UETextButton;
                // Scaling on press is turned off for the city buttons.
                mButton.IsScale = false;
                CommonUnity3D.UGUIEditor.UI.UECanvas mCan = xml.GetUI("sd" + i) as CommonUnity3D.UGUIEditor.UI.UECanvas;
                mButton.event_PointerClick = this.WorldMapCityClick;
                mWorldMapCityName.Add(mCan);
                mWorldMapCity.Add(mButton);
            }
        }
    }
    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="show"></param>
    public void Show(bool show)
    {
        // Does nothing before the window is created or after Release.
        if (xml == null)
        {
            return;
        }
        xml.Visible = show;
        if (show)
        {
            // Every open starts on the current-map tab.
            this.ChangeMapNode("bt1");
            UnityEngine.GameObject mask = xml.GetMaskLayer();
            if (mask != null)
            {
                // Puts the mask layer one step below the window's own content.
                this.xml.SetUILocalDepth(mask, -1);
            }
            // 隐藏遥感
            HudManager.Instance.VisibleRocker(false);
            // Moves the window to the end of its siblings so it draws above the others.
            xml.Transform.SetAsLastSibling();
            //如果打开了界面默认要置顶
            NewUGuiManger.Instance.mNowOpenUi.Add(xml);
        }
        else
        {
            //显示遥感
            HudManager.Instance.VisibleRocker(true);
            // 检测一下隐藏地图时需要下一步操作的数据
            if (TianyuBattle.Instance != null)
            {
                // While the window is hidden, queued novice-guide steps and an interrupted story
                // get a chance to resume.
                TianyuBattle.Instance.DoNoviceGuideCache();
                //检测一下关闭地图时如果是播放剧情的话，需要继续播放
                TianyuBattle.Instance.CloseUIDoStory();
            }
            // Removes the window from the open-UI list that Show(true) added it to.
            NewUGuiManger.Instance.mNowOpenUi.Remove(xml);
        }
    }
    /// <summary>
    /// 界面是否显示
    /// </summary>
    /// <returns></returns>
    public bool isShow()
    {
        // Reads xml directly, so this should only be called while xml is set.
        return xml.Visible;
    }

    /// <summary>
    /// 初始化小地图
    /// 
    /// </summary>
    /// <param name="sceneData"></param>
    /// <param name="regionMgr"></param>
    public void InitMap(CommonAI.Zone.ZoneEditor.SceneData sceneData, RegionManager regionMgr)
    {
        // __InitMapData must run first: it sets _mMapW, _mMapH and _mSmallMapSize, and the three
        // marker passes after it return early while those are unset.
        __InitMapData(sceneData, regionMgr);
        __AddStaticUnit(sceneData);
        __AddRegions(regionMgr);
        __AddPoints(sceneData);
    }

    /// <summary>
    /// Loads the scene's map image, sizes and centres it and the seek-line container, and rebuilds
    /// the auto-seek list. Without a battle instance, or before InitUI, it does nothing.
    /// </summary>
    private void __InitMapData(CommonAI.Zone.ZoneEditor.SceneData sceneDatga, RegionManager regionMgr)
    {
        if (TianyuBattle.Instance == null || mMapNodeName == null)
        {
            return;
        }
        _mMapW = TianyuBattle.Instance.Terrain.TotalWidth;
        _mMapH = TianyuBattle.Instance.TotalHeight;
        int imgid = 8;
        // A scene type of 0 is replaced by the fixed value 8; any other value is kept.
        DataMgr.Instance.UserData.mSceneType = (DataMgr.Instance.UserData.mSceneType == 0 ? (PublicConst.SceneType)imgid : DataMgr.Instance.UserData.mSceneType);
        mMapTitleName = sceneDatga.Name;
        mMapNodeName.Text = mMapTitleName;
        // Removes markers left over from the previous scene before new ones are added.
        mMap.RemoveAllChildren(true);
        string mapfile = string.Empty;
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            // The image file name comes from the Lua key "map_<ID>". If that is null or empty, or
            // the project started in battle-run mode, the scene ID itself is used.
            mapfile = luaFunction.Instance.getLuaString("textConfig/MapConfig", "map_" + sceneDatga.ID);
        }
        if (mapfile == null || mapfile == string.Empty)
        {
            mapfile = sceneDatga.ID.ToString();
        }
        CommonUI_Unity3D.Impl.UnityImage image = GameUtil.CreateUnityImage(mapfile, "/big_picture/maps/", ".png");
        if (image != null)
        {
            CommonUnity3D.UGUIEditor.UILayout layout = CommonUnity3D.UGUIEditor.UILayout.CreateUILayoutImage(CommonUI.Data.UILayoutStyle.IMAGE_STYLE_CENTER_STRETCHED, image, 1, null);
            mMap.Layout = layout;
            // The map widget takes the image's size in pixels, and that size becomes
            // _mSmallMapSize, the pixel side of every world-to-map ratio.
            mMap.Size2D = new UnityEngine.Vector2(image.Width, image.Height);
            float delta = 0;
            if (sceneDatga.TemplateID == 100020)
            {
                delta = -40;
            }
            // Offsets the map by half its size from the centre anchors. Example: a 1024x768 image
            // gives (-512, 384); template 100020 moves it 40 more to the left, giving (-552, 384).
            mMap.Transform.anchoredPosition = new UnityEngine.Vector2(-(image.Width / 2f) + delta, image.Height / 2f);
            _mSmallMapSize = new UnityEngine.Vector2(image.Width, image.Height);
        }
        // If the image failed to load, the size and position copied here are whatever the map
        // already had, and _mSmallMapSize keeps its previous value.
        mSeekLineNode.Size2D = mMap.Size2D;
        mSeekLineNode.Transform.anchoredPosition = mMap.Transform.anchoredPosition;
        // Clears the list and fills it with "showmap" units first; regions and points are appended
        // after them.
        SortAutoSeekList(sceneDatga);
        // 可能会出现区域走动的自动寻路NPC和区域走动的传送点需要添加即需要添加区域列表

        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.RegionData> regions = regionMgr.AllRegions();
        foreach (CommonAI.Zone.ZoneEditor.RegionData region in regions)
        {
            System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.RegionAbilityData> abilityList = region.Abilities;
            foreach (CommonAI.Zone.ZoneEditor.RegionAbilityData abilityData in abilityList)
            {
                // Only the first matching transport or gate ability counts, so each region is
                // added at most once. Regions tagged "notmap" are skipped.
                if (abilityData is CommonAI.Zone.ZoneEditor.SceneTransportAbilityData || abilityData is CommonAI.Zone.ZoneEditor.UnitTransportAbilityData || abilityData is TianyuCommon.Plugins.OpenGateAbilityData)
                {
                    bool showOnMap = true;
                    if (region.Attributes != null && region.Attributes.Length > 0)
                    {
                        foreach (string str in region.Attributes)
                        {
                            if (str.Equals("notmap"))
                            {
                                showOnMap = false;
                                break;
                            }

                        }
                    }
                    if (showOnMap)
                    {
                        _mAutoSeekList.Add(region);
                    }
                    break;
                }
            }
        }

        // 寻路面板加载传送锚点(有特定字段判定的才能加)
        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.PointData> points = sceneDatga.Points;
        foreach (CommonAI.Zone.ZoneEditor.PointData pointData in points)
        {
            string[] strs = pointData.Attributes;
            // Points need at least two attributes, with "type2" as the second one, to be listed.
            // The same rule is used in __AddPoints.
            if (strs != null && strs.Length > 1)
            {
                string kind = strs[1];
                if (kind == "type2")
                {
                    _mAutoSeekList.Add(pointData);
                }
            }
        }
        // Resizes the scroll pan to the final list length. Example: 3 units, 2 regions and 1 point
        // give 6 cells.
        mNpcScroll.ResetRowsAndColumns(_mAutoSeekList.Count, FIXED_ROW_COUNT);
    }

    /// <summary>
    /// Splits "showmap" units into two groups in a stable way: NPCs with a positive function id and
    /// a Lua icon entry come first, all others after. The order inside each group is the scene
    /// order.
    /// </summary>
    private void SortAutoSeekList(CommonAI.Zone.ZoneEditor.SceneData sceneData)
    {
        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.UnitData> units = sceneData.Units;
        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.SceneObjectData> left = new System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.SceneObjectData>();
        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.SceneObjectData> right = new System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.SceneObjectData>();
        foreach (CommonAI.Zone.ZoneEditor.UnitData unitData in units)
        {
            if (unitData.Attributes != null)
            {
                foreach (string str in unitData.Attributes)
                {
                    if (str.Equals("showmap"))
                    {
                        CommonAI.Zone.UnitInfo unitInfo = TianyuBattleManager.Templates.GetUnit(unitData.UnitTemplateID);
                        int npcFuncId = (unitInfo.Properties as TianyuCommon.Plugins.TianyuUnitProperties).NPC;
                        if (npcFuncId > 0)
                        {
                            string result = luaFunction.Instance.getLuaString("textConfig/NpcIcon", "NPCFUNID_" + npcFuncId);
                            if (result != null)
                            {
                                left.Add(unitData);
                            }
                            else
                            {
                                right.Add(unitData);
                            }
                        }
                        else
                        {
                            right.Add(unitData);
                        }
                        // Only the first "showmap" attribute is acted on per unit, so a unit is
                        // never listed twice.
                        break;
                    }
                }
            }
        }
        // Replaces whatever the list held before, including regions and points from an earlier
        // scene.
        _mAutoSeekList.Clear();
        foreach (CommonAI.Zone.ZoneEditor.SceneObjectData data in left)
        {
            _mAutoSeekList.Add(data);
        }
        foreach (CommonAI.Zone.ZoneEditor.SceneObjectData data in right)
        {
            _mAutoSeekList.Add(data);
        }
    }

    /// <summary>
    /// Maps a scene id to a title number; ids not listed return 0, and 100020 and 100040 share the
    /// value 10.
    /// </summary>
    private int GetMapTitleId(int sceneId)
    {
        int result = 0;
        switch (sceneId)
        {
            case 500001:
                result = 8;
                break;
            case 500002:
                result = 6;
                break;
            case 500003:
                result = 7;
                break;
            case 100010:
                result = 9;
                break;
            case 100020:
            case 100040:
                result = 10;
                break;
            case 100030:
                result = 5;
                break;
            default:
                break;
        }
        return result;
    }

    /// <summary>
    /// Places a marker for each region that has a transport or gate ability and no "notmap"
    /// attribute.
    /// </summary>
    private void __AddRegions(RegionManager regionMgr)
    {
        if (_mMapW <= 0 || _mMapH <= 0)
        {
            return;
        }
        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.RegionData> regions = regionMgr.AllRegions();
        // Subscribes on every call. Clear unsubscribes from DataMgr.Instance.RegionManager, so
        // Clear should run between two InitMap calls.
        regionMgr.OnRegionChanged += this.__OnRegionChange;

        _mRegionPointList.Clear();
        foreach (CommonAI.Zone.ZoneEditor.RegionData region in regions)
        {
            System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.RegionAbilityData> abilityList = region.Abilities;
            bool showOnMap = false;
            foreach (CommonAI.Zone.ZoneEditor.RegionAbilityData abilityData in abilityList)
            {
                if (abilityData is CommonAI.Zone.ZoneEditor.SceneTransportAbilityData || abilityData is CommonAI.Zone.ZoneEditor.UnitTransportAbilityData || abilityData is TianyuCommon.Plugins.OpenGateAbilityData)
                {
                    showOnMap = true;
                    if (region.Attributes != null && region.Attributes.Length > 0)
                    {
                        foreach (string str in region.Attributes)
                        {
                            if (str.Equals("notmap"))
                            {
                                showOnMap = false;
                                break;
                            }

                        }
                    }
                    break;
                }
            }
            if (showOnMap)
            {
                CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = __GetSmallMapPointFromRegion();
                if (pointNode != null)
                {
                    pointNode.Visible = true;
                    // Scales world X to pixels and centres the marker on that spot. Example: a
                    // 200-unit world shown as 1000 px puts X=50 at 250; a 20 px wide marker then
                    // sits at 240. With _ZoomFactor 2 the last term is -5, giving 245.
                    pointNode.X = region.X * (_mSmallMapSize.x / _mMapW) - pointNode.Width / 2 - (pointNode.Width / _ZoomFactor - pointNode.Width) / 2;
                    pointNode.Y = region.Y * (_mSmallMapSize.y / _mMapH) - pointNode.Height / 2 - (pointNode.Height / _ZoomFactor - pointNode.Height) / 2;
                    string nameText = string.Empty;
                    if (region.Attributes != null && region.Attributes.Length > 0)
                    {
                        // The label text follows the same rule as the scroll list: the first
                        // attribute, otherwise the region name.
                        nameText = region.Attributes[0];
                    }
                    else
                    {
                        nameText = region.Name;
                    }
                    CommonUnity3D.UGUIEditor.UI.UELabel nameNode = new CommonUnity3D.UGUIEditor.UI.UELabel(nameText);
                    nameNode.Name = "nameNode";
                    nameNode.Size2D = UnityEngine.Vector2.zero;
                    // The label sits 15 px to the right of the marker origin.
                    nameNode.Position2D = new UnityEngine.Vector2(15, 0);
                    nameNode.FontSize = 15;
                    nameNode.EditTextAnchor = CommonUI.Data.TextAnchor.MIDDLE_CENTER;
                    pointNode.AddChild(nameNode);
                    mMap.AddChild(pointNode);
                }
            }
        }
    }

    /// <summary>
    /// Adds a labelled marker for each "type2" point, labelled with its first attribute, using the
    /// same centring formula as __AddRegions.
    /// </summary>
    private void __AddPoints(CommonAI.Zone.ZoneEditor.SceneData sceneData)
    {
        if (_mMapW <= 0 || _mMapH <= 0)
        {
            return;
        }
        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.PointData> points = sceneData.Points;
        foreach (CommonAI.Zone.ZoneEditor.PointData pointData in points)
        {
            string[] strs = pointData.Attributes;
            if (strs != null && strs.Length > 1)
            {
                string showName = strs[0];
                string kind = strs[1];

                if (kind == "type2")
                {

                    CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = mTransNode1.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                    if (pointNode != null)
                    {
                        pointNode.Visible = true;
                        pointNode.X = pointData.X * (_mSmallMapSize.x / _mMapW) - pointNode.Width / 2 - (pointNode.Width / _ZoomFactor - pointNode.Width) / 2;
                        pointNode.Y = pointData.Y * (_mSmallMapSize.y / _mMapH) - pointNode.Height / 2 - (pointNode.Height / _ZoomFactor - pointNode.Height) / 2;

                        CommonUnity3D.UGUIEditor.UI.UELabel nameNode = new CommonUnity3D.UGUIEditor.UI.UELabel(showName);
                        nameNode.Name = "nameNode";
                        nameNode.Size2D = UnityEngine.Vector2.zero;
                        nameNode.Position2D = new UnityEngine.Vector2(15, 0);
                        nameNode.FontSize = 15;
                        nameNode.EditTextAnchor = CommonUI.Data.TextAnchor.MIDDLE_CENTER;
                        pointNode.AddChild(nameNode);
                        mMap.AddChild(pointNode);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the pool with 50 hidden 5x5 dots under mSeekLineNode. DrawLine adds more when a path
    /// needs them.
    /// </summary>
    public void CacheSeekPoint()
    {
        for (int i = 0; i < 50; i++)
        {

            CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = mSeekPoint.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
            pointNode.Name = "point";
            pointNode.Size2D = new UnityEngine.Vector2(5, 5);

            pointNode.Position2D = UnityEngine.Vector2.zero;
            pointNode.Visible = false;
            mSeekLineNode.AddChild(pointNode);
            cacheSeekPointList.Add(pointNode);
        }
    }

    /// <summary>
    /// 绘制寻路线
    /// 点数量非常多的情况下可能会出现问题
    /// </summary>
    /// <param name="path"></param>
    public void DrawSeekLine(System.Collections.Generic.List<UnityEngine.Vector2> path)
    {
        // Seek lines are drawn only in city scenes; anywhere else this call does nothing.
        if (!TianyuBattle.IsCity)
        {
            return;
        }
        if (path == null || path.Count < 2)
        {
            return;
        }
        int pathCount = path.Count;
        // Hides the old dots before drawing, so DrawLine's pool index seekPointList.Count starts
        // again at 0.
        this.ClearSeekLine();
        UnityEngine.Vector2 p1 = UnityEngine.Vector2.zero;
        UnityEngine.Vector2 p2 = UnityEngine.Vector2.zero;
        for (int i = 0; i < pathCount; i++)
        {
            if (i > 0)
            {
                p1 = path[i - 1];
                p2 = path[i];

                if (i == pathCount - 1)
                {
                    // Each segment moves the arrow to its own final dot, so after the loop the
                    // arrow rests at the last dot of the final segment.
                    DrawLine(p1, p2, true);
                }
                else
                {
                    DrawLine(p1, p2);
                }
            }
        }
    }

    //绘制线/直线 p1 起点  p2 终点  isLast 最后一个点放箭头
    public void DrawLine(UnityEngine.Vector2 p1, UnityEngine.Vector2 p2, bool isLast = false)
    {
        p1 = new UnityEngine.Vector2(p1.x * (_mSmallMapSize.x / _mMapW), p1.y * (_mSmallMapSize.y / _mMapH));
        p2 = new UnityEngine.Vector2(p2.x * (_mSmallMapSize.x / _mMapW), p2.y * (_mSmallMapSize.y / _mMapH));
        UnityEngine.Vector2 tv = new UnityEngine.Vector2(p2.x - p1.x, p1.y - p2.y);
        float distance = UnityEngine.Vector2.Distance(p1, p2);
        // A zero-length segment draws nothing.
        if (distance != 0)
        {
            float space = mPointSpace;
            if (distance < mPointSpace)
            {
                space = distance;
            }
            // The dot count is rounded down. Example: 35 px gives 3 dots at 10, 20 and 30, and the
            // last 5 px stay empty. A 4 px segment shrinks the step to 4 and gets one dot exactly
            // on p2.
            int dotCount = (int)(distance / space);
            // Vertical segments are handled on their own, because the slope below divides by p2.x
            // - p1.x.
            if (p2.x == p1.x)
            {
                for (int i = 1; i <= dotCount; i++)
                {
                    // Grows the pool with a new hidden dot when the next index would reach its
                    // end.
                    if (seekPointList.Count + i >= cacheSeekPointList.Count)
                    {
                        CommonUnity3D.UGUIEditor.UI.UEImageBox pointImageN = mSeekPoint.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                        pointImageN.Name = "point";
                        pointImageN.Size2D = new UnityEngine.Vector2(5, 5);

                        pointImageN.Position2D = UnityEngine.Vector2.zero;
                        pointImageN.Visible = false;
                        mSeekLineNode.AddChild(pointImageN);
                        cacheSeekPointList.Add(pointImageN);
                    }
                    // The dot in use is always the pool entry at the current length of
                    // seekPointList.
                    CommonUnity3D.UGUIEditor.UI.UEImageBox pointImage = cacheSeekPointList[seekPointList.Count];

                    pointImage.Visible = true;
                    float y = p1.y <= p2.y ? 1 : -1;
                    float x = 0;
                    float h = space * i * y;
                    pointImage.Position2D = new UnityEngine.Vector2(p1.x + x, p1.y + h) - pointImage.Size2D / 2.0f;
                    seekPointList.Add(pointImage);
                    if (i == dotCount)
                    {

                        ShowArrow(true);
                        // Uses the dot's world position, because the arrow is a plain GameObject
                        // parented elsewhere under "wdc".
                        SetArrowPosition(pointImage.Transform.position);
                    }
                }

            }
            else
            {
                // a is the negative of the segment's slope. The step below gives y = -a*x, which
                // keeps every dot on the line.
                float a = (p1.y - p2.y) / (p2.x - p1.x);
                float b = p1.y + p2.y - (p2.x + p1.x) * a;
                int m = a >= 0 ? 1 : -1;
                int c = p1.x < p2.x ? 1 : -1;
                for (int i = 1; i <= dotCount; i++)
                {
                    if (seekPointList.Count + i >= cacheSeekPointList.Count)
                    {
                        CommonUnity3D.UGUIEditor.UI.UEImageBox pointImageN = mSeekPoint.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                        pointImageN.Name = "point";
                        pointImageN.Size2D = new UnityEngine.Vector2(5, 5);

                        pointImageN.Position2D = UnityEngine.Vector2.zero;
                        pointImageN.Visible = false;
                        mSeekLineNode.AddChild(pointImageN);
                        cacheSeekPointList.Add(pointImageN);
                    }
                    CommonUnity3D.UGUIEditor.UI.UEImageBox pointImage = cacheSeekPointList[seekPointList.Count];
                    pointImage.Visible = true;
                    // The x step is space/sqrt(a*a+1) per dot, and c sets its direction. Example:
                    // p1=(0,0), p2=(30,40) gives a=-4/3, 5 dots, the first at (6,8), 10 px from
                    // p1.
                    float x = UnityEngine.Mathf.Sqrt(space * space / (a * a + 1)) * i * c;
                    // Since m is the sign of a, |a|*m equals a. So each dot is space*i away from
                    // p1 along the segment.
                    float y = UnityEngine.Mathf.Sqrt(space * space * a * a / (a * a + 1)) * (-i * c * m);
                    pointImage.Position2D = new UnityEngine.Vector2(p1.x + x, p1.y + y) - pointImage.Size2D / 2.0f;
                    seekPointList.Add(pointImage);

                    if (i == dotCount)
                    {
                        ShowArrow(true);
                        SetArrowPosition(pointImage.Transform.position);

                    }
                }
            }
        }
    }

    /// <summary>
    /// 清除寻路线
    /// </summary>
    public void ClearSeekLine()
    {
        // The arrow is hidden whatever the scene; the dots are hidden only in a city scene.
        this.ShowArrow(false);
        if (mSeekLineNode.NumChildren > 0 && TianyuBattle.IsCity)
        {
            for (int i = 0; i < seekPointList.Count; i++)
            {
                seekPointList[i].Visible = false;
            }
            // The dots stay in cacheSeekPointList for reuse; only the list of dots in use is
            // emptied.
            seekPointList.Clear();
        }
    }

    /// <summary>
    /// 点击地图寻路
    /// </summary>
    public void ClickMapSeek(CommonUnity3D.UGUI.DisplayNode sender, UnityEngine.EventSystems.PointerEventData e)
    {

        //野外地图不支持自动寻路，
        if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.Fam_Local)
        {
            // Map clicks do nothing in Fam_Local scenes.
            return;
        }
        UnityEngine.Camera uicamera = CameraManager.Instance.BattleCamera.uiCamera;

        if (uicamera != null)
        {
            // The screen point goes through the UI camera, and refPoint's local position then
            // gives pixels inside the container that matches the map.
            UnityEngine.Vector3 v = uicamera.ScreenToWorldPoint(e.position);
            refPoint.Transform.position = v;
            UnityEngine.Vector2 p1 = refPoint.Transform.localPosition;
            float x = p1.x * (_mMapW / _mSmallMapSize.x);
            // Y is negated when scaling back to world units. Example: a 1000 px map of a 200-unit
            // world turns local (500, -250) into world (100, 50).
            float y = -p1.y * (_mMapH / _mSmallMapSize.y);
            if (TianyuBattle.Instance != null)
            {
                DataMgr.Instance.UserData.Seek(TianyuBattle.Instance.SceneData.TemplateID, x, y);
                // Marks the seek as started by a click after the request is sent.
                TianyuBattle.Instance.SetClickPos(true);
            }
        }
    }

    /// <summary>
    /// Each call clones a new transport marker; the caller parents and positions it.
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UEImageBox __GetSmallMapPointFromRegion()
    {
        CommonUnity3D.UGUI.DisplayNode imageClone = mTransNode.Clone();
        return imageClone as CommonUnity3D.UGUIEditor.UI.UEImageBox;
    }

    private void __OnRegionChange(CommonAI.Zone.ZoneEditor.RegionData region)
    {
        // Region names without a marker in _mRegionPointList are ignored.
        if (_mRegionPointList.ContainsKey(region.Name))
        {
            _mRegionPointList[region.Name].Visible = region.Enable;
        }
    }

    /// <summary>
    /// 临时实现要求把建筑和是否要标识到小地图写死了
    /// </summary>
    /// <param name="sceneData"></param>
    public void __AddStaticUnit(CommonAI.Zone.ZoneEditor.SceneData sceneData)
    {
        // Places an NPC marker and a 50x20 name label for each unit with a "showmap" attribute.
        // Both are keyed by unit name.
        if (_mMapW <= 0 || _mMapH <= 0)
        {
            return;
        }
        System.Collections.Generic.List<CommonAI.Zone.ZoneEditor.UnitData> units = sceneData.Units;
        foreach (CommonAI.Zone.ZoneEditor.UnitData unitData in units)
        {
            if (unitData.Attributes != null)
            {
                foreach (string str in unitData.Attributes)
                {
                    if (str.Equals("showmap"))
                    {
                        CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = mNpcNode.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                        if (pointNode != null)
                        {
                            pointNode.Visible = true;
                            if (pointNode != null)
                            {
                                pointNode.Visible = true;
                                pointNode.X = unitData.X * (_mSmallMapSize.x / _mMapW) - pointNode.Width / 2 - (pointNode.Width / _ZoomFactor - pointNode.Width) / 2;
                                pointNode.Y = unitData.Y * (_mSmallMapSize.y / _mMapH) - pointNode.Height / 2 - (pointNode.Height / _ZoomFactor - pointNode.Height) / 2;
                                // If two units share a name, only the first is drawn. Later clones
                                // are never added to the map.
                                if (!_mStaticUnitList.ContainsKey(unitData.Name))
                                {
                                    _mStaticUnitList.Add(unitData.Name, pointNode);
                                    mMap.AddChild(pointNode);
                                    CommonUnity3D.UGUIEditor.UI.UELabel nameNode = new CommonUnity3D.UGUIEditor.UI.UELabel(unitData.Name);
                                    nameNode.Name = "nameNode";
                                    nameNode.Size2D = UnityEngine.Vector2.zero;
                                    // Centres the 50 px label on the point (-25) and raises it 22
                                    // px.
                                    nameNode.X = unitData.X * (_mSmallMapSize.x / _mMapW) - 25;
                                    nameNode.Y = unitData.Y * (_mSmallMapSize.y / _mMapH) - 22;
                                    nameNode.Size2D = new UnityEngine.Vector2(50, 20);
                                    nameNode.FontSize = 12;
                                    nameNode.EditTextAnchor = CommonUI.Data.TextAnchor.MIDDLE_CENTER;
                                    _mStaticNameList.Add(unitData.Name, nameNode);
                                    mMap.AddChild(nameNode);

                                }
                            }
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same layout as the scene-data overload, for a single name and world position. Dictionary.Add
    /// throws if the name is already present, so the caller must use a name that is not registered
    /// yet.
    /// </summary>
    public void __AddStaticUnit(string unitName, UnityEngine.Vector2 pos)
    {
        CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = mNpcNode.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
        if (pointNode != null)
        {
            pointNode.Visible = true;
            if (pointNode != null)
            {
                pointNode.Visible = true;
                pointNode.X = pos.x * (_mSmallMapSize.x / _mMapW) - pointNode.Width / 2 - (pointNode.Width / _ZoomFactor - pointNode.Width) / 2;
                pointNode.Y = pos.y * (_mSmallMapSize.y / _mMapH) - pointNode.Height / 2 - (pointNode.Height / _ZoomFactor - pointNode.Height) / 2;
                _mStaticUnitList.Add(unitName, pointNode);
                mMap.AddChild(pointNode);
                CommonUnity3D.UGUIEditor.UI.UELabel nameNode = new CommonUnity3D.UGUIEditor.UI.UELabel(unitName);
                nameNode.Name = "nameNode";
                nameNode.Size2D = UnityEngine.Vector2.zero;
                nameNode.X = pos.x * (_mSmallMapSize.x / _mMapW) - 25;
                nameNode.Y = pos.y * (_mSmallMapSize.y / _mMapH) - 22;
                nameNode.Size2D = new UnityEngine.Vector2(50, 20);
                nameNode.FontSize = 12;
                nameNode.EditTextAnchor = CommonUI.Data.TextAnchor.MIDDLE_CENTER;
                _mStaticNameList.Add(unitName, nameNode);
                mMap.AddChild(nameNode);
            }
        }
    }

    /// <summary>
    /// 添加单位
    /// </summary>
    /// <param name="unit"></param>
    public void AddUnit(TianyuAICell unit)
    {
        // A unit already tracked is left as it is. Use UpdateImg to change its marker.
        uint uid = unit.ObjectID;
        if (!_mUnitPointList.ContainsKey(uid))
        {
            CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = __GetSmallMapPointFromUnit(unit, string.Empty);
            if (pointNode == null)
            {
                // No marker is chosen for monsters or unrecognised unit types, so such units are
                // never tracked.
                return;
            }
            CommonUnity3D.UGUIEditor.UI.UECanvas node = new CommonUnity3D.UGUIEditor.UI.UECanvas();
            node.Name = "pointNode";
            //绕中心点旋转
            node.Transform.pivot = new UnityEngine.Vector2(0.5f, 0.5f);
            pointNode.Position2D = UnityEngine.Vector2.zero;
            node.Size2D = pointNode.Size2D;
            node.AddChild(pointNode);
            if (node != null)
            {
                _mUnitPointList.Add(uid, node);
                _mUnitList.Add(uid, unit);
                mMap.AddChild(node);
            }
        }
    }

    /// <summary>
    /// Chooses the marker for a unit. A non-empty usertag clones the widget with that name at half
    /// scale and sets ShowQi, which stops rotation. Otherwise the marker depends on the unit type
    /// and ShowQi is cleared.
    /// </summary>
    private CommonUnity3D.UGUIEditor.UI.UEImageBox __GetSmallMapPointFromUnit(TianyuAICell unit, string usertag = "")
    {
        CommonUnity3D.UGUIEditor.UI.UEImageBox result = null;
        if (!string.IsNullOrEmpty(usertag))
        {
            CommonUnity3D.UGUIEditor.UI.UEImageBox node = xml.GetUI(usertag) as CommonUnity3D.UGUIEditor.UI.UEImageBox;
            if (node != null)
            {
                CommonUnity3D.UGUIEditor.UI.UEImageBox mClone = node.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                mClone.Scale = new UnityEngine.Vector2(0.5f, 0.5f);
                unit.ShowQi = true;
                return mClone;
            }
        }
        else
        {
            if (unit is TianyuAIActor)
            {
                result = mActorNode.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                // The actor's marker is also kept in actorNode.
                actorNode = result;
            }
            else if (unit is TianyuAINPC)
            {
                result = mNpcNode.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
            }
            else if (unit is TianyuAIMonster)
            {
                // 怪物不在小地图显示
            }
            else if (unit is TianyuAIPlayer)
            {
                // Players on the actor's force get the player marker; any other force, or no
                // battle instance, gives the opponent marker.
                if (TianyuBattle.Instance != null && (unit as TianyuAIPlayer).Force == TianyuBattle.Instance.ActorForce())
                    result = mPlayerNode.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
                else
                    result = mOtherNode.Clone() as CommonUnity3D.UGUIEditor.UI.UEImageBox;
            }
        }
        // A usertag that names no widget also ends up here, returning null with ShowQi cleared.
        unit.ShowQi = false;
        return result;
    }

    /// <summary>
    /// Replaces a tracked unit's marker, or starts tracking the unit if its id is new. In both
    /// cases the rotation is reset to zero.
    /// </summary>
    public void UpdateImg(TianyuAICell unit, string img = "")
    {
        uint uid = unit.ObjectID;
        CommonUnity3D.UGUIEditor.UI.UECanvas node;
        if (_mUnitPointList.TryGetValue(uid, out node))
        {
            CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = __GetSmallMapPointFromUnit(unit, img);
            if (pointNode == null)
            {
                return;
            }
            pointNode.Position2D = UnityEngine.Vector2.zero;
            node.Size2D = pointNode.Size2D;
            // The old marker is destroyed before the new one is added, so the wrapper always holds
            // a single child.
            node.RemoveAllChildren(true);
            node.AddChild(pointNode);

        }
        else
        {
            CommonUnity3D.UGUIEditor.UI.UEImageBox pointNode = __GetSmallMapPointFromUnit(unit, img);
            if (pointNode == null)
            {
                return;
            }
            node = new CommonUnity3D.UGUIEditor.UI.UECanvas();
            node.Transform.pivot = new UnityEngine.Vector2(0.5f, 0.5f);
            pointNode.Position2D = UnityEngine.Vector2.zero;
            node.Size2D = pointNode.Size2D;
            node.AddChild(pointNode);
            if (node != null)
            {
                _mUnitPointList.Add(uid, node);
                _mUnitList.Add(uid, unit);
                mMap.AddChild(node);
            }
        }
        if (node != null)
        {
            // With ShowQi set, UpdateTagPos leaves rotation alone, so this zero angle holds for
            // flag markers.
            node.Transform.localEulerAngles = new UnityEngine.Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Removes the marker from the map and the id from both dictionaries. An unknown id does
    /// nothing.
    /// </summary>
    public void RemoveUnit(System.UInt32 uid)
    {
        if (_mUnitPointList.ContainsKey(uid))
        {
            _mUnitPointList[uid].RemoveFromParent(true);
            _mUnitPointList[uid] = null;
            _mUnitPointList.Remove(uid);
            _mUnitList.Remove(uid);
        }
    }

    public void HideUnit(System.UInt32 uid, bool hide)
    {
        if (_mUnitPointList.ContainsKey(uid))
        {
            // Only visibility changes. UpdateTagPos keeps moving a hidden marker.
            _mUnitPointList[uid].Visible = !hide;
        }
    }

    /// <summary>
    /// Marker and label are removed separately, so a name present in only one of the two
    /// dictionaries is still cleaned up.
    /// </summary>
    public void RemoveStaticUnit(string name)
    {
        if (_mStaticUnitList.ContainsKey(name))
        {
            _mStaticUnitList[name].RemoveFromParent(true);
            _mStaticUnitList[name] = null;
            _mStaticUnitList.Remove(name);
        }
        if (_mStaticNameList.ContainsKey(name))
        {
            _mStaticNameList[name].RemoveFromParent(true);
            _mStaticNameList[name] = null;
            _mStaticNameList.Remove(name);
        }
    }
    //移除地图资源，再进入副本的时候需要重新初始化一次
    public void Clear()
    {
        //隐藏地图界面
        Show(false);
        //移除地图刷新记录
        _ZoomFactor = 1.0f;
        // Seek-line dots are kept: they live under mSeekLineNode, not under mMap.
        _mUnitPointList.Clear();
        _mUnitList.Clear();
        _mRegionPointList.Clear();
        _mAutoSeekList.Clear();
        _mStaticUnitList.Clear();
        _mStaticNameList.Clear();
        if (mMap != null)
        {
            mMap.RemoveAllChildren(true);
        }
        // Undoes the subscription made in __AddRegions.
        DataMgr.Instance.RegionManager.OnRegionChanged -= this.__OnRegionChange;
    }

    public void Release()
    {
        if (xml != null)
        {
            xml.CloseAndDestroy();
            xml = null;
        }
        // The next GetInstance builds a new window.
        Instance = null;
        // A pending arrow load will see the false flag and discard its object.
        isLoadArrow = false;
    }

    /// <summary>
    /// Called once per frame by the owner, which keeps the unit markers in step with the world.
    /// </summary>
    public void Update(float delatTime)
    {
        UpdateTagPos();
    }

    private void UpdateTagPos()
    {
        if (_mMapW <= 0 || _mMapH <= 0)
        {
            return;
        }

        foreach (TianyuAIUnit unit in _mUnitList.Values)
        {
            System.UInt32 uid = unit.ObjectID;

            // Places the wrapper at the scaled world position; these wrappers get no centring
            // offset.
            _mUnitPointList[uid].X = unit.X * (_mSmallMapSize.x / _mMapW);
            _mUnitPointList[uid].Y = unit.Y * (_mSmallMapSize.y / _mMapH);
            // 刷新角色朝向
            if (unit is TianyuAIActor)
            {
                if (!unit.ShowQi)
                {
                    // 57.29578 converts radians to degrees. Example: a direction of 0 gives -90
                    // degrees, and pi/2 gives -180.
                    float angle = -unit.Direction * 57.29578f - 90;
                    _mUnitPointList[uid].Transform.localEulerAngles = new UnityEngine.Vector3(0, 0, angle);
                }
                //根据两点之间的距离删除多余的寻路点
                if (seekPointList.Count >= 2)
                {
                    UnityEngine.Vector2 manpos = new UnityEngine.Vector2(_mUnitPointList[uid].X, _mUnitPointList[uid].Y);
                    UnityEngine.Vector2 point1Vector2 = new UnityEngine.Vector2(seekPointList[0].X, seekPointList[0].Y);
                    UnityEngine.Vector2 point2Vector2 = new UnityEngine.Vector2(seekPointList[1].X, seekPointList[1].Y);
                    float dis = UnityEngine.Vector2.Distance(manpos, point2Vector2);
                    float dis1 = UnityEngine.Vector2.Distance(point1Vector2, point2Vector2);
                    // Once the actor is no farther from the second dot than that dot is from the
                    // first (plus 0.3 px), the first dot is behind and is dropped. At most one dot
                    // is removed per unit per frame.
                    if (dis < dis1 + 0.3f)
                    {
                        seekPointList[0].Visible = false;
                        seekPointList.Remove(seekPointList[0]);
                    }
                }
            }
        }
    }

    //特效
    public void MapArrowEffect()
    {
        string url = "/res/effect/ui/ef_ui_maparrow.assetbundles";
        // Set before the request so LoadEffect accepts the result.
        isLoadArrow = true;
        ResourceManager.ResourceMgr.Instance.RequestUnitInstance(url, LoadEffect, null);
    }

    private void LoadEffect(string url, UnityEngine.GameObject obj, object userdata)
    {
        // If the flag is already false, Release has run or an earlier load was accepted, so the
        // loaded object is thrown away.
        if (this == null || isLoadArrow == false)
        {
            AssetBoundleLoader.RemoveObject(obj);
            return;
        }
        isLoadArrow = false;
        this.mArrow = obj;
        UnityEngine.Transform[] trans = this.mArrow.GetComponentsInChildren<UnityEngine.Transform>();
        UnityEngine.Vector3 newPosition = new UnityEngine.Vector3(3, -3, 0);
        foreach (UnityEngine.Transform tran in trans)
        {
            // Every transform in the effect, the root included, gets the same local offset (3, -3,
            // 0).
            tran.localPosition = newPosition;
        }
        NewUGuiManger.Instance.SetEffectLocalDepth(this.mArrow, this.xml.mRoot.UnityObject, 1);
        // Parented under "wdc" beside the seek dots and kept hidden until DrawLine shows it.
        this.mArrow.transform.SetParent(xml.GetUI("wdc").Transform, false);
        this.ShowArrow(false);
    }

    public void ShowArrow(bool isShow)
    {
        if (this.mArrow != null)
        {
            this.mArrow.SetActive(isShow);
        }
    }

    public void SetArrowPosition(UnityEngine.Vector3 pos)
    {
        if (this.mArrow != null)
        {
            this.mArrow.transform.position = pos;
        }
    }

    public void MapBtnClick(CommonUnity3D.UGUI.DisplayNode sender, UnityEngine.EventSystems.PointerEventData touch)
    {
        this.ChangeMapNode(sender.Name);
    }

    /// <summary>
    /// Hides both views, then selects the current-map view if its button's name contains btnName,
    /// otherwise the world map. Example: "bt2" selects the world map.
    /// </summary>
    public void ChangeMapNode(string btnName)
    {
        mNowMapBtn.IsChecked = false;
        mNowMapNode.Visible = false;
        mWorldMapBtn.IsChecked = false;
        mWorldMapNode.Visible = false;
        if (mNowMapBtn.Name.Contains(btnName))
        {
            mMapNodeName.Text = mMapTitleName;
            mNowMapBtn.IsChecked = true;
            mNowMapNode.Visible = true;
        }
        else
        {
            // The world-map title comes from Lua config, not from the scene.
            mMapNodeName.Text = luaFunction.Instance.getLuaString("textConfig/MapConfig", "worldmap_name");
            mWorldMapBtn.IsChecked = true;
            mWorldMapNode.Visible = true;
        }
    }
    /// <summary>
    /// Moves the player effect onto the world-map city that matches the current scene. It does
    /// nothing until the effect has loaded.
    /// </summary>
    public void SetWorldActor()
    {
        if (mActorObj != null)
        {
            int sceneid = DataMgr.Instance.UserData.SceneId;
            if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
            {
                // The Lua key "worldmap_<sceneId>" can redirect the scene to another city id. An
                // empty or missing entry keeps the scene id.
                string result = luaFunction.Instance.getLuaString("textConfig/MapConfig", "worldmap_" + sceneid);
                if (result != null && !result.Equals(string.Empty))
                {
                    sceneid = int.Parse(result);
                }
            }
            for (int i = 0; i < mWorldMapCity.Count; i++)
            {
                CommonUnity3D.UGUIEditor.UI.UETextButton tb = mWorldMapCity[i];
                string data = tb.UserData;
                if (data != null && !data.Equals(string.Empty))
                {
                    // City ids are stored as text in the button's UserData; int.Parse throws on a
                    // non-numeric value.
                    int cityId = int.Parse(tb.UserData);
                    if (cityId == sceneid)
                    {
                        CommonUnity3D.UGUIEditor.UI.UECanvas can = mWorldMapCityName[i];
                        // Uses the "sd" canvas at the same index as the matching button. If no
                        // city matches, the effect stays where it is.
                        mActorObj.transform.SetParent(can.Transform, false);
                    }
                }
                else
                {
                    Debugger.LogWarning("SetWorldActor city id is null");
                }
            }
        }
    }
    /// <summary>
    /// Player effect on the world map, assigned only in LoadActorEffect.
    /// </summary>
    private UnityEngine.GameObject mActorObj;
    public void MapActorEffect()
    {
        string url = "/res/effect/ui/ef_ui_mapplayer.assetbundles";
        ResourceManager.ResourceMgr.Instance.RequestUnitInstance(url, LoadActorEffect, null);
    }

    private void LoadActorEffect(string url, UnityEngine.GameObject obj, object userdata)
    {
        if (this == null)
        {
            return;
        }
        mActorObj = obj;
        UnityEngine.Transform[] trans = mActorObj.GetComponentsInChildren<UnityEngine.Transform>();
        NewUGuiManger.Instance.SetEffectLocalDepth(mActorObj, this.xml.mRoot.UnityObject, 1);
        // Set before reparenting in SetWorldActor, which keeps local values, so the (-9, 63, 0)
        // offset is kept relative to the city canvas.
        mActorObj.transform.localPosition = new UnityEngine.Vector3(-9, 63, 0);
        SetWorldActor();
    }

    /// <summary>
    /// Travels to the clicked city. Clicking the city the player is already in does nothing.
    /// </summary>
    public void WorldMapCityClick(CommonUnity3D.UGUI.DisplayNode sender, UnityEngine.EventSystems.PointerEventData touch)
    {
        int sceneid = DataMgr.Instance.UserData.SceneId;
        string data = sender.UserData;
        if (data != null && !data.Equals(string.Empty))
        {
            int cityId = int.Parse(data);
            if (cityId != sceneid)
            {
                if (TianyuBattle.Instance != null)
                {
                    // Any running auto-seek is stopped before the scene changes.
                    TianyuBattle.Instance.StopSeek(true, true);
                }
                // The raw UserData string is passed on as the transport target.
                GameSceneMgr.Instance.ChangeSceneByTransport(data);
            }
        }
        else
        {
            // A button without a city id only logs a warning.
            Debugger.LogWarning("WorldMapCityClick city id is null");
        }
    }
}
