/*
 * Client-side display cells that mirror zone objects in a battle scene. TianyuAICell wraps a
 * ZoneObject, exposes its position and state, and dispatches object events by runtime type to
 * handlers that subclasses register during construction. Its update re-syncs state before the base
 * update. TianyuAIItem places a dropped item on the nav surface and toggles a pickup circle and
 * interaction bar while the actor stands within the item's body size; once given a picker, it
 * flies toward that picker and fires a one-shot finish callback. TianyuAIMonster builds its look
 * from avatar parts when its visible data carries any, attaches equipment one part at a time, and
 * drives the target HUD's sing and cast bars from config timings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CommonAI.Zone;
using CommonLang;
using CommonAI;
using CommonAI.ZoneClient;
using TianyuCommon.Plugins;
using System.IO;
using CommonAIClient.Unity.Utils;
using CommonAIClient.Unity.Battle;

public abstract class TianyuAICell : AssetCellUnit
{
    /// <summary>
    /// Called from OnUpdate every frame before the base update, so subclasses copy zone state into
    /// the display ahead of the base class work.
    /// </summary>
    protected abstract void SyncState();
    /// <summary>
    /// Keyed by the exact event type; because DoObjectEvent looks up ev.GetType(), a handler
    /// registered for a base event type does not fire for a derived event type.
    /// </summary>
    private HashMap<Type, Action<ObjectEvent>> mObjectEvens = new HashMap<Type, Action<ObjectEvent>>();
    /// <summary>
    /// Pause length in ms last passed to stopFrameMs; resumeFrame resets it to 0.
    /// </summary>
    public int m_currentStopFrameMs = 0;
    public bool ShowQi = false; 
    /// <summary>
    /// RegistAllObjectEvent is a virtual call made from this constructor, so overrides run before
    /// any subclass constructor body and cannot rely on values that body assigns.
    /// </summary>
    public TianyuAICell(TianyuBattle battleScene, ZoneObject obj, string name = "ComAICell")
        : base(battleScene, name)
    {
        this.ZObj = obj;
        this.ObjectID = this.ZObj.ObjectID;
        RegistAllObjectEvent();
    }
    /// <summary>
    /// Events with no registered handler are silently ignored.
    /// </summary>
    public void DoObjectEvent(ObjectEvent ev)
    {
        Action<ObjectEvent> action = null;
        if (mObjectEvens.TryGetValue(ev.GetType(), out action))
        {
            action(ev);
        }
    }
    protected virtual void RegistAllObjectEvent()
    {
    }
    /// <summary>
    /// Only the first registration for a given T is kept; later calls for the same type neither
    /// replace nor chain it. The wrapper's cast back to T holds because the key is typeof(T) and
    /// dispatch matches the exact runtime type.
    /// </summary>
    protected void RegistObjectEvent<T>(Action<T> action) where T : ObjectEvent
    {
        Type key = typeof(T);
        Action<ObjectEvent> tempAction = null;
        if (!mObjectEvens.TryGetValue(key, out tempAction))
        {
            mObjectEvens.Add(key, e => { action((T)e); });
        }
    }
    /// <summary>
    /// Assigned only in the constructor and set to null in OnDispose, so the position and state
    /// properties below throw NullReferenceException if read after disposal.
    /// </summary>
    protected ZoneObject ZObj
    {
        get;
        private set;
    }
    /// <summary>
    /// Zone coordinates, not Unity world space; the item converts them with ZonePos2NavPos before
    /// placing its model.
    /// </summary>
    public Vector2 ZonePos
    {
        get
        {
            return new Vector2(this.ZObj.X, this.ZObj.Y);
        }
    }
    public float X
    {
        get
        {
            return this.ZObj.X;
        }
    }
    public float Y
    {
        get
        {
            return this.ZObj.Y;
        }
    }
    public float Z
    {
        get
        {
            return this.ZObj.Z;
        }
    }
    public float Direction
    {
        get
        {
            return this.ZObj.Direction;
        }
    }
    public bool IsEnable
    {
        get
        {
            return this.ZObj.IsEnable;
        }
    }
    public TemplateManager Templates
    {
        get
        {
            return this.ZObj.Templates;
        }
    }
    protected virtual void Load()
    {
    }
    /// <summary>
    /// Load runs before base.OnCreate, so a subclass's load requests are queued before the base
    /// creation logic.
    /// </summary>
    public override void OnCreate()
    {
        this.Load();
        base.OnCreate();
    }
    /// <summary>
    /// The cell owns its zone object and disposes it; clearing the handlers afterward stops events
    /// from reaching a disposed cell.
    /// </summary>
    protected override void OnDispose()
    {
        this.ZObj.Dispose();
        this.ZObj = null;
        mObjectEvens.Clear();
        base.OnDispose();
    }
    protected override void OnUpdate(float deltaTime)
    {
        this.SyncState();
        base.OnUpdate(deltaTime);
    }

    /// <summary>
    /// GetComponentsInChildren includes DisplayRoot's own transform, and by default it skips
    /// inactive children. The first case-insensitive name match is returned, or null if nothing
    /// matches.
    /// </summary>
    public UnityEngine.GameObject FindAttach(string attachname)
    {
        var trans = DisplayRoot.GetComponentsInChildren<UnityEngine.Transform>();
        foreach (var tt in trans)
        {
            if (tt.gameObject.name.Equals(attachname, StringComparison.OrdinalIgnoreCase))
            {
                return tt.gameObject;
            }
        }
        return null;
    }

    public virtual void UpdateDebugGuard()
    {   
    }

    public virtual void UpdateDebugBody()
    {
    }

    public virtual void UpdateDebugAttack()
    {
    }

    /// <summary>
    /// In network mode it returns before storing ms. Otherwise action holds integer milliseconds
    /// converted to seconds, so "1500" becomes 1.5f. A null or empty action gives frame 0, and a
    /// non-numeric one makes int.Parse throw FormatException.
    /// </summary>
    public virtual void stopFrameMs(int ms, string action)
    {
        if (TianyuNetManage.Instance.IsNet)
        {
            //net 开始技能演示后没有结束 不能暂停.
            return;
        }

        this.m_currentStopFrameMs = ms;
        float currentFramevalue = 0;

        if (!string.IsNullOrEmpty(action))
        {
            currentFramevalue = int.Parse(action) / 1000.0f;
        }

        RUnit.stopActionFrame(currentFramevalue);
    }

    public virtual  void resumeFrame()
    {
        if (this.RUnit != null)
        {
            this.RUnit.resumeActionFrame();
        }
        // The counter is reset even when there is no RUnit to resume.
        this.m_currentStopFrameMs = 0;
    }
}

public class TianyuAIItem:TianyuAICell
{
    private bool mShowPick;
    private bool mShowing;
    private TianyuAIUnit mTarget;
    /// <summary>
    /// Fly speed in units per second. UpdateFly divides the remaining distance by this value to get
    /// the time left.
    /// </summary>
    private const float Speed = 10f;
    /// <summary>
    /// Once the item is closer than this to the picker, the flight ends and the finish callback
    /// fires.
    /// </summary>
    private const float MinDis = 1f;
    private int mItemIcon;

    private NpcInteractBarU mTalkBar;

    private GameObject mSelectCircle;
    private bool isLoadingSelectCircle = false;
    
    /// <summary>
    /// These stay at 1 for non-pickable items. The width scales the select circle and the height
    /// places the interaction bar.
    /// </summary>
    private Single mItemWidth = 1;
    private Single mItemHeight = 1;

    private float m_fTime = 4.467f;

    public delegate void FinshCallBack(uint id);

    /// <summary>
    /// Invoked with the item's object ID at most once, then cleared.
    /// </summary>
    public FinshCallBack m_CallBack { get; set; }

    /// <summary>
    /// The cell is named "ITEM_&lt;name&gt;(&lt;id&gt;)". Icon and size are read only for pickable
    /// items. The art loads with its file name minus extension as the asset name, and completion
    /// routes through OnLoadArtFinish.
    /// </summary>
    public TianyuAIItem(TianyuBattle battleScene,ZoneItem item, FinshCallBack _callBack)
        : base(battleScene,item, string.Format("ITEM_{0}({1})",item.Info.Name,item.ObjectID))
    {
        m_CallBack = _callBack;
        mShowPick = this.ZItem.Info.Pickable;
        mShowing = false;
        if(mShowPick)
        {
            var props = this.ZItem.Info.Properties as TianyuItemProperties;
            mItemIcon = props.ItemIcon;
            mItemWidth = props.ItemWidth;
            mItemHeight = props.ItemHeight;
        }
        
        LoadTask loadTask = AddQueueLoad(false);
        loadTask.AddLoad(this.ZItem.Info.FileName, Path.GetFileNameWithoutExtension(this.ZItem.Info.FileName), OnLoadArtFinish);
    }

    public ZoneItem ZItem
    {
        get
        {
            return this.ZObj as ZoneItem;
        }
    }

    protected override void OnDispose()
    {
        DestroySelectCircle();
        
        base.OnDispose();
    }

    /// <summary>
    /// The model is placed on its zone position once as soon as it exists. Only pickable items get
    /// a bar and a circle request.
    /// </summary>
    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            OnSyncPosition();
            //添加拾取信息框
            if (this.mShowPick)
            {
                AddTalkInfoBar();

                SelectCircleForceEffect();
            }
        }
    }

    /// <summary>
    /// The base update runs SyncState first, then the flight step, then the pickup-range check.
    /// </summary>
    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        UpdateFly();

        JudgePick();
    }

    /// <summary>
    /// Clearing the callback matters because UpdateFly keeps calling this every frame while within
    /// MinDis; only the first call reaches m_CallBack.
    /// </summary>
    public void FinishCallBack()
    {
        if (m_CallBack != null)
        {
            m_CallBack(ZItem.ObjectID);
            m_CallBack = null;
        }
    }

    protected override void SyncState()
    {
        // A picked item flies from where it is to its picker, no longer put back on its zone
        // position.
        if (mTarget == null)
        {
            this.OnSyncPosition();
        }
    }

    /// <summary>
    /// Zone X, Y and Z are converted to a nav position and snapped with NavRayHit. Nothing happens
    /// until ObjectRoot exists.
    /// </summary>
    private void OnSyncPosition()
    {
        if(this.ObjectRoot != null)
        {
            var rayPos = this.BattleScene.ZonePos2NavPos(this.ZItem.X, this.ZItem.Y, this.ZItem.Z);
            rayPos = rayPos.NavRayHit();
            this.SetPosition(rayPos, 0f);
        }
    }

    /// <summary>
    /// A non-null target stops SyncState from resetting the position and makes UpdateFly move the
    /// item from the next update.
    /// </summary>
    public void DoFly(TianyuAIUnit uc)
    {
        mTarget = uc;
    }

    private void UpdateFly()
    {
        if(mTarget != null)
        {
            // The aim point is one unit above the target's position, and Flying uses the same
            // point, so both measure the same gap.
            float currectDis = Vector3.Distance(this.ObjectRoot.transform.position, mTarget.Position + Vector3.up);
            if(currectDis < MinDis)
            {
                FinishCallBack();
            }
            else
            {
                // Time left at constant speed. For example, a distance of 5 gives 5 / 10 = 0.5 s.
                float time = currectDis / Speed;
                Flying(time);
            }
        }
    }

    private void Flying(float time)
    {
        this.ObjectRoot.LookAt(mTarget.Position, Vector3.up);
        Vector3 offset = (mTarget.Position - this.ObjectRoot.transform.position + Vector3.up);
        // Moving deltaTime/time of the gap each frame covers about Speed*deltaTime. With a gap of
        // 5, time 0.5 and a frame of 0.02 s, the step is 4% of the gap, which is 0.2 units.
        Vector3 step = (Time.deltaTime / time) * offset;
        this.SetPosition(this.ObjectRoot.transform.position + step, 0f);
    }

    /// <summary>
    /// While the actor's X and Y lie inside a circle of radius BodySize around the item, the circle
    /// is shown on every frame. Leaving the range hides it once, guarded by mShowing. If the item
    /// or actor is missing, it is hidden only when it was showing.
    /// </summary>
    public void JudgePick()
    {
        if(mShowPick)
        {
            if (this.ZItem != null && this.Actor != null)
            {
                if (CMath.includeRoundPoint(ZItem.X, ZItem.Y, ZItem.Info.BodySize, this.Actor.X, this.Actor.Y))
                {
                    mShowing = true;

                    this.ShowSelectCircle(true);
                }
                else if (mShowing == true)
                {
                    mShowing = false;

                    this.ShowSelectCircle(false);
                }
            }
            else
            {
                if (mShowing == true)
                {
                    mShowing = false;
                    this.ShowSelectCircle(false);
                }
            }
        }
    }

    protected void AddTalkInfoBar()
    {
        //添加通过框
        if (this.ZItem != null && this.ObjectRoot != null)
        {
            // The bar sits at local height mItemHeight under the model and stays hidden until
            // JudgePick shows it.
            this.mTalkBar = NpcInteractBarU.AddInfoBar(this.ObjectRoot.transform, new Vector3(0, 0, this.mItemHeight), this.mItemIcon);
            if (this.mTalkBar != null)
            {
                mTalkBar.setNpc(this);
                mTalkBar.gameObject.transform.localScale = Vector3.one;
                this.mTalkBar.Visible = false;
            }
        }
    }

    public void updateInfoBarPos()
    {
        if (this.mTalkBar != null)
        {
            this.mTalkBar.UpdatePosition();
        }
    }

    public void SelectCircleForceEffect()
    {
        string effectPath = "/res/effect/ef_marquee_blue.assetbundles";
        // The flag is set before the asynchronous request, so LoadSelectCircle can tell whether
        // the instance is still wanted when it arrives.
        isLoadingSelectCircle = true;
        ResourceManager.ResourceMgr.Instance.RequestUnitInstance(effectPath, LoadSelectCircle, null);
    }

    public void LoadSelectCircle(string url, GameObject gameObject, object data)
    {
        // A late result with the flag already cleared is handed back through RemoveObject instead
        // of being kept.
        if (this == null || !isLoadingSelectCircle)
        {
            AssetBoundleLoader.RemoveObject(gameObject);
            return;
        }

        this.mSelectCircle = gameObject;
        if (this.ZItem != null && this.mSelectCircle != null && this.RUnit != null && this.RUnit != null)
        {
            // The flag is cleared only once setup succeeds.
            isLoadingSelectCircle = false;
            //所有的子控件都设置成角色顶层显示，用于正交视角下的显示效果
            Transform[] transArray = this.mSelectCircle.GetComponentsInChildren<Transform>();
            for (int i = 0; i < transArray.Length; i++)
            {
                Transform child = transArray[i];
                child.gameObject.layer = 8;
            }

            //设置父亲节点
            this.mSelectCircle.transform.SetParent(this.ObjectRoot.transform);
            this.mSelectCircle.transform.localEulerAngles = Vector3.zero;
            this.mSelectCircle.transform.localPosition = Vector3.zero;
            //根据物品的范围来设置大小
            float scalex = (this.mItemWidth - 0.4f)*2+1;
            this.mSelectCircle.transform.localScale = new Vector3(scalex, scalex, scalex);
            // The circle starts hidden, and JudgePick turns it on when the actor is in range.
            this.ShowSelectCircle(false);
        }
    }

    public void ShowSelectCircle(bool isShow)
    {
        if (this.mSelectCircle != null)
        {
            this.mSelectCircle.SetActive(isShow);
        }
        if(this.mTalkBar != null)
        {
            this.mTalkBar.Visible = isShow;
            if (isShow)
            {
                // Each time the bar is shown it is bound to this item again.
                mTalkBar.setNpc(this);
            }
        }
    }

    public void DestroySelectCircle()
    {
        if (this.mSelectCircle != null)
        {
            if (isLoadingSelectCircle == true)
            {
                isLoadingSelectCircle = false;
            }
            // Unity's bool conversion is false for an already-destroyed object, so only a live
            // instance goes back to ResourceMgr.
            if (this.mSelectCircle)
            {
                ResourceManager.ResourceMgr.Instance.CollectUnitInstance(this.mSelectCircle);
            }
            this.mSelectCircle = null;
        }

        if (this.mTalkBar != null)
        {
            this.mTalkBar.Remove();
        }
    }

    /// <summary>
    /// If the cell was disposed before the asset arrived, the asset is unloaded rather than
    /// attached to a dead cell.
    /// </summary>
    private void OnLoadArtFinish(bool succ, AssetObjectExt aoe)
    {
        if (IsDisposed)
        {
            BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
            return;
        }
        OnLoadModelFinish(succ, aoe);
    }
}

public class TianyuAIMonster : TianyuAIUnit
{
    public TianyuAIMonster(TianyuBattle battleScene, ZoneUnit unit) : base(battleScene,unit, null)
    {
    }

    /// <summary>
    /// Equipment parts attached one after another. mEquipLoadIndex is the position of the part
    /// currently loading.
    /// </summary>
    private List<AttachLoadInfo> mEquipLoads = new List<AttachLoadInfo>();

    private int mEquipLoadIndex;

    /// <summary>
    /// With a non-empty avatar list, the queue is reset and InitParts fills the body path, its
    /// color and the equipment list. The head part is popped from that list and loaded in the same
    /// task onto an attached part. An empty body path loads nothing. Without avatars, the base load
    /// is used.
    /// </summary>
    protected override void Load()
    {
        List<TianyuAvatarInfo> avatarList = (SyncInfo.VisibleInfo as TianyuCommon.PlayerVisibleData.PlayerVisibleDataB2C).AvatarList;
        if (avatarList != null && avatarList.Count > 0)
        {
            mEquipLoads.Clear();
            mEquipLoadIndex = 0;
            string bottemPath = string.Empty;
            string bottemColor = string.Empty;
            InitAvatarList(avatarList);
            AvatarHelp.InitParts(avatarList,ref bottemPath,ref bottemColor, ref mEquipLoads);

            if (!string.IsNullOrEmpty(bottemPath))
            {
                LoadTask loadTask = AddQueueLoad(false);
                loadTask.AddLoad(bottemPath, Path.GetFileNameWithoutExtension(bottemPath), OnLoadArtFinish);
                RUnit.SetMatColor(bottemColor);
                AttachLoadInfo headInfo = null;
                AvatarHelp.PopHeadAvatar(mEquipLoads, out headInfo);
                if (headInfo != null)
                {
                    RenderUnit headCell = RUnit.AttachPart(headInfo.dummy, headInfo.dummy) as RenderUnit;
                    loadTask.AddLoad(headInfo.fileName, Path.GetFileNameWithoutExtension(headInfo.fileName), delegate(bool succ, AssetObjectExt aoe)
                    {
                        // The head cell may be disposed before its asset arrives; the asset is
                        // then unloaded instead of set.
                        if (headCell.IsDisposed)
                        {
                            BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                            return;
                        }
                        if (succ)
                        {
                            headCell.SetModel(aoe);
                        }
                    });
                    headCell.SetMatColor(headInfo.fileColor);
                }
            }
        }
        else
        {
            base.Load();
        }

    }

    private void LoadWeaponCallback(GameObject o)
    {
        int layer = IsShow ? 8 : 11;
        this.SetLayer(layer);
    }

    /// <summary>
    /// After the body model loads, the equipment chain starts, the info and number bars are added,
    /// and a guard area is drawn when the scene flag allows it. For bosses, the renderer is stored
    /// so OnUpdate can open the target UI once the boss is visible.
    /// </summary>
    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            LoadEquip(mEquipLoadIndex);
            TianyuUnitProperties tup = this.Properties;
            this.AddInfoBar();
            this.AddNumberBar();
            if (TianyuBattle.IsShowMonsterGuard)
            {
                switch (tup.UGuardType)
                {
                    // None falls through and draws the same circle guard as Circle.
                    case TianyuUnitProperties.GuardType.None:
                    case TianyuUnitProperties.GuardType.Circle:
                        {
                            this.InitCircleGuardArea();
                            break;
                        }
                    case TianyuUnitProperties.GuardType.Rect:
                        {
                            this.InitRectGuardArea();
                            break;
                        }
                    case TianyuUnitProperties.GuardType.Fan:
                    case TianyuUnitProperties.GuardType.ForceFan:
                        {
                            this.InitFanGuardArea();
                            break;
                        }
                }
            }

            this.FootCircle();
            
            if (tup.UMonsterType == TianyuUnitProperties.MonsterType.Boss)
            {
                //判断是否可见，添加信息界面
                renderer = this.ObjectRoot.GetComponentInChildren<Renderer>();
            }
            
            //添加进入战斗播放剧情
            BattleStoryManager.GetInstance().AddStroyObjectCallBack(this);
        }
    }

    /// <summary>
    /// The chain stops when the index reaches the count and clears the list. Each ReplacePart
    /// completion returns through OnLoadAttachFinish, which moves to the next index. With two
    /// parts, index 0 loads, then 1, then 2 equals the count and the list is cleared. An empty list
    /// clears at once with index 0.
    /// </summary>
    private void LoadEquip(int index)
    {
        if (index == mEquipLoads.Count)
        {
            mEquipLoads.Clear();
            return;
        }
        string modelName = Path.GetFileNameWithoutExtension(mEquipLoads[index].fileName);
        string color = mEquipLoads[index].fileColor;
        RenderUnit unit = this.ReplacePart(mEquipLoads[index].fileName, modelName, mEquipLoads[index].dummy);
        unit.SetMatColor(color);
    }

    protected override void OnLoadAttachFinish(RenderUnit displayCell, bool succ, AssetObjectExt aoe)
    {
        base.OnLoadAttachFinish(displayCell, succ, aoe);
        this.LoadEquip(++mEquipLoadIndex);
    }
    Renderer renderer;

    /// <summary>
    /// Sing and cast progress and totals in ms. A total of 0 means that bar is inactive.
    /// </summary>
    int mSkillSingTime = 0;
    int mSkillSingTotleTime = 0;
    int mSkillDoTime = 0;
    int mSkillDoTotleTime = 0;

    protected override void ShowSkillTime(int skillId)
    {
        TianyuAIUnit shownUnit = BattleScene.lastShowInfounit;
        // The config is read only when this monster is the unit shown in target info and the
        // project setting IsStartWithBattleRun is off.
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun && (shownUnit != null && shownUnit.ObjectID == this.ObjectID))
        {
            //先找到技能的名称
            string skillName = luaFunction.Instance.getLuaString("textConfig/skillSing", "SKILL_NAME_" + skillId);
            skillName = skillName == null ? string.Empty : skillName;
            string singKey = "SKILL_SING_" + skillId.ToString(); //这个就是要找的时间
            string doKey = "SKILL_DO_" + skillId.ToString(); //这个就是要找的时间

            bool isCanShutDown = true;
            string configIsCanShutDown = luaFunction.Instance.getLuaString("textConfig/skillSing", "SKILL_SHUTDOWN_" + skillId);
            int shutdown = 0;
            if (configIsCanShutDown != null && !configIsCanShutDown.Equals(string.Empty) && int.TryParse(configIsCanShutDown, out shutdown))
            {
                // A configured value of 1 makes the sing bar non-interruptible. A missing or
                // unparsable value leaves it interruptible.
                if (shutdown == 1)
                {
                    isCanShutDown = false;
                }
            }

            HudManager.Instance.TargetInfo.SkillSingCanShutDown(isCanShutDown);

            HudManager.Instance.TargetInfo.ShowSkillSing(false, skillName);

            string time = luaFunction.Instance.getLuaString("textConfig/skillSing", singKey);
            if (time != null && !time.Equals(string.Empty))
            {
                int singTotleTime = int.Parse(time);
                // A missing or zero duration leaves any running sing timer unchanged. A
                // non-numeric value makes int.Parse throw.
                if (singTotleTime != 0)
                {
                    mSkillSingTotleTime = singTotleTime;
                    mSkillSingTime = 0;
                }
            }


            time = luaFunction.Instance.getLuaString("textConfig/skillSing", doKey);
            if (time != null && !time.Equals(string.Empty))
            {
                int doingTotleTime = int.Parse(time);
                if (doingTotleTime != 0)
                {
                    mSkillDoTotleTime = doingTotleTime;
                    mSkillDoTime = 0;
                }
            }
        }
    }

    protected override void UpdateSkillShowTime(float deltaTime)
    {
        // Seconds are truncated to whole ms; a frame of 0.0166 s adds 16.
        int delta = (int)(deltaTime * 1000);
        if (mSkillSingTotleTime > 0)
        {
            this.mSkillSingTime += delta;
            HudManager.Instance.TargetInfo.ShowSkillSing(true, string.Empty);
            HudManager.Instance.TargetInfo.UpdateSkillSing(mSkillSingTime, mSkillSingTotleTime);
            if (mSkillSingTime >= mSkillSingTotleTime)
            {
                HudManager.Instance.TargetInfo.ShowSkillSing(false,string.Empty);
                mSkillSingTotleTime = 0;
            }
        }
        // The cast bar advances only once the sing total is back to 0, so the cast follows the
        // sing. With sing 1000 and cast 500, the sing bar hides after about 1000 ms and the cast
        // bar then runs for about 500 ms.
        if (mSkillDoTotleTime > 0 && mSkillSingTotleTime == 0)
        {
            this.mSkillDoTime += delta;
            HudManager.Instance.TargetInfo.ShowSkillSing(true, string.Empty);
            HudManager.Instance.TargetInfo.UpdateSkillSing(mSkillDoTime, mSkillDoTotleTime);
            if (mSkillDoTime >= mSkillDoTotleTime)
            {
                HudManager.Instance.TargetInfo.ShowSkillSing(false, string.Empty);
                mSkillDoTotleTime = 0;
            }
        }
    }

    public void ShutDownSkill()
    {
        // Timers are cleared only when this unit is the battle's current target, so the HUD bar
        // being hidden belongs to this unit.
        bool isTarget = BattleScene.isTargetUnit(this);
        if (isTarget)
        {
            mSkillSingTotleTime = 0;
            mSkillDoTotleTime = 0;
            HudManager.Instance.TargetInfo.ShowSkillSing(false, string.Empty);
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        // Skill bars advance before the base update runs SyncState.
        UpdateSkillShowTime(deltaTime);

        if (renderer != null)
        {
            // The boss target UI opens only when loading is complete, no story is playing, the
            // boss is alive, no other unit is shown, and a camera currently renders the stored
            // renderer.
            if (GameSceneMgr.Instance.isLoadingComplate && !Assets.Scripts.Game.Story.StoryPlayer.GetInstance().GetStoryIsRunnting() && IsDead == false && TianyuBattle.Instance != null && TianyuBattle.Instance.lastShowInfounit == null && renderer.isVisible)
            {
                BattleScene.ShowTargetInfoUI(this);
            }
        }
        base.OnUpdate(deltaTime);
    }

    protected override void OnDead(UnitDeadEvent me)
    {
        base.OnDead(me);
        // After the base death handling runs, the info bar and its title are hidden.
        if(this.InfoBar != null)
        {
            this.InfoBar.Visible = false;
            this.InfoBar.setTitleActive(false, false);
        }
    }

    private void OnLoadArtFinish(bool succ, AssetObjectExt aoe)
    {
        // If the monster was disposed before its body asset arrived, the asset is unloaded instead
        // of set as the model.
        if (IsDisposed)
        {
            BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
            return;
        }
        OnLoadModelFinish(succ, aoe);
    }
}
