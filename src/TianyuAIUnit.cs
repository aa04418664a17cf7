using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CommonAI.Zone;
using CommonAI.Zone.Helper;
using CommonAI.ZoneClient;
using CommonAIClient.Unity.Battle;
using CommonAIClient.Unity.Utils;
using TianyuCommon.Plugins;
using TianyuCommon.PlayerVisibleData;

/// <summary>
/// Called when a unit's position has changed (a spectated unit moves the camera, a map point
/// follows its unit).
/// </summary>
public delegate void OnMapPointCallBack(TianyuAIUnit unit);

/// <summary>
/// How a player stands to the actor's team.
/// </summary>
public enum TeamStateType
{
    NoTeam,
    CaptainTeam,
    MemberTeam,
}

/// <summary>
/// View of a zone unit: its model, state animations, bars over it, buffs and effects, and the
/// events the HUD listens to (HP, MP, buffs). The subclasses are the kinds of units.
/// </summary>
public class TianyuAIUnit : TianyuAICell, IUnit
{
    public delegate void OnHPChangeHandle(int oldHP, int newHP, int maxHP);
    public delegate void OnMPChangeHandle(int oldMP, int newMP, int maxMP);
    public delegate void OnHPChangeHandletoLua(int rid, int oldHP, int newHP, int maxHP);
    public delegate void OnMPChangeHandleLua(int rid, int oldMP, int newMP, int maxMP);
    public delegate void OnBuffAddHandle(BuffTemplate buff);
    public delegate void OnBuffRemoveHandle(BuffTemplate buff);

    public event OnHPChangeHandle OnHPChange;
    public event OnMPChangeHandle OnMPChange;
    public event OnHPChangeHandletoLua OnHPChangetoLua;
    public event OnMPChangeHandleLua OnMPChangeLua;
    public event OnBuffAddHandle OnBuffAdd;
    public event OnBuffRemoveHandle OnBuffRemove;

    /// <summary>Set while someone follows the unit's moves (the spectated unit, a map point).</summary>
    public OnMapPointCallBack OnPositonChange;

    /// <summary>The idle show animation (NPCs play it now and then).</summary>
    protected const string SHOW_ANIM = "n_show";
    protected const string IDLE_ANIM = "n_idle";
    protected const string RUN_ANIM = "n_run";
    protected const string DEAD_ANIM = "n_dead";
    protected const string BIRTH_ANIM = "n_birth";

    private const int LAYER_SHOW = TianyuCommon.Scene.TianyuRenderLayer.LAYER_3D_ACTOR;
    private const int LAYER_HIDE = TianyuCommon.Scene.TianyuRenderLayer.LAYER_3D_HIDE;
    /// <summary>A dead unit's body stays this long after its death.</summary>
    private const int DEAD_DISPOSE_DELAY_MS = 2000;
    private const string SELECT_CIRCLE = "/res/effect/ef_marquee_blue.assetbundles";
    private const string FOOT_CIRCLE_FRIEND = "/res/effect/ef_marquee_blue.assetbundles";
    private const string FOOT_CIRCLE_ENEMY = "/res/effect/ef_marquee_red.assetbundles";
    private const string FIND_ACTOR_EFFECT = "/res/effect/ui/ef_ui_find.assetbundles";

    public bool isSyncDirection = true;
    public bool isMineTeamer = false;
    public TeamStateType TeamState = TeamStateType.NoTeam;

    private string mObjectName;
    private bool mIsShow = true;
    private int mLastHP;
    private int mLastMP;
    private float mLastX;
    private float mLastY;
    private UnitActionStatus mLastState;
    private bool mHoldDirection;
    private readonly List<int> mBuffIDs = new List<int>();
    private readonly List<int> mShowBuffs = new List<int>();
    private readonly List<int> mCustomEffects = new List<int>();
    private List<TianyuAvatarInfo> mAvatarList = new List<TianyuAvatarInfo>();
    private BubbleTalkInfo mBubbleTalk;
    private BattleNumberBarU mNumberBar;
    private SOSInteractBarU mSOSBar;
    private NpcInteractBarU mTalkBar;
    private GameObject mSelectCircle;
    private bool mSelectCircleShown;
    private GameObject mFootCircle;
    private GameObject mGuardArea;
    private int mFindActorEffect = -1;

    public TianyuAIUnit(TianyuBattle battleScene, ZoneUnit unit, OnMapPointCallBack MapPointCallBack = null)
        : base(battleScene, unit, string.Format("UNIT_{0}({1})", unit.Info.Name, unit.ObjectID))
    {
        OnPositonChange = MapPointCallBack;
        mLastHP = unit.HP;
        mLastMP = unit.MP;
        mLastX = unit.X;
        mLastY = unit.Y;
        mLastState = unit.CurrentState;
    }

    #region zone values

    protected ZoneUnit ZUnit
    {
        get { return ZObj as ZoneUnit; }
    }

    public UnitInfo Info
    {
        get { return ZUnit.Info; }
    }

    public SyncUnitInfo SyncInfo
    {
        get { return ZUnit.SyncInfo; }
    }

    public PlayerVisibleDataB2C VisibleInfo
    {
        get { return SyncInfo.VisibleInfo as PlayerVisibleDataB2C; }
    }

    public TianyuUnitProperties Properties
    {
        get { return Info.Properties as TianyuUnitProperties; }
    }

    public int TemplateID
    {
        get { return Info.TemplateID; }
    }

    public int HP
    {
        get { return ZUnit.HP; }
    }

    public int MaxHP
    {
        get { return ZUnit.MaxHP; }
    }

    public int MP
    {
        get { return ZUnit.MP; }
    }

    public int MaxMP
    {
        get { return ZUnit.MaxMP; }
    }

    public byte Force
    {
        get { return ZUnit.Force; }
    }

    public string PlayerUUID
    {
        get { return ZUnit.PlayerUUID; }
    }

    public bool IsDead
    {
        get { return ZUnit.IsDead; }
    }

    public UnitActionStatus UnitState
    {
        get { return ZUnit.CurrentState; }
    }

    public float MoveSpeedSEC
    {
        get { return ZUnit.MoveSpeedSEC; }
    }

    /// <summary>The name over the unit: the zone's, unless the unit was renamed (a pet).</summary>
    public string ObjectName
    {
        get { return mObjectName ?? ZUnit.Name; }
        set
        {
            mObjectName = value;
            if (InfoBar != null)
            {
                InfoBar.SetName(value);
            }
        }
    }

    public void GetBuffStatus(List<ZoneUnit.BuffState> list)
    {
        ZUnit.GetBuffStatus(list);
    }

    public void GetSkillStatus(List<ZoneUnit.SkillState> list)
    {
        ZUnit.GetSkillStatus(list);
    }

    #endregion

    #region NPC near notice (IUnit)

    public virtual bool NoticeNear
    {
        get { return false; }
        set { }
    }

    /// <summary>Only NPCs tell the battle when the actor comes near.</summary>
    public virtual void SetNpcNear()
    {
    }

    #endregion

    #region model

    protected override void Load()
    {
        if (!string.IsNullOrEmpty(Info.FileName))
        {
            LoadModel(Info.FileName, Path.GetFileNameWithoutExtension(Info.FileName));
        }
    }

    /// <summary>The avatar parts the model is built from (kept for later part changes).</summary>
    protected void InitAvatarList(List<TianyuAvatarInfo> avatarList)
    {
        mAvatarList = avatarList != null ? new List<TianyuAvatarInfo>(avatarList) : new List<TianyuAvatarInfo>();
    }

    /// <summary>A queued body load ends: a unit disposed meanwhile gives the model back.</summary>
    protected void OnQueueLoadFinish(bool succ, AssetObjectExt aoe)
    {
        if (IsDisposed)
        {
            BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
            return;
        }
        OnLoadModelFinish(succ, aoe);
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            SetLayer(mIsShow ? LAYER_SHOW : LAYER_HIDE);
            SyncPosition(true);
            ActionChange(ZUnit, ZUnit.CurrentState, null);
        }
    }

    /// <summary>
    /// The rider's look once the body is in: the visible data carries no mount, so the unit stands
    /// in its state's animation.
    /// </summary>
    protected void InitMounts()
    {
        ActionChange(ZUnit, ZUnit.CurrentState, null);
    }

    #endregion

    #region state and position

    protected override void RegistAllObjectEvent()
    {
        base.RegistAllObjectEvent();
        RegistObjectEvent<UnitDeadEvent>(OnDead);
        RegistObjectEvent<UnitLaunchSkillEvent>(e => ShowSkillTime(e.SkillID));
    }

    /// <summary>A unit's cast timing shown on the target panel (monsters show theirs).</summary>
    protected virtual void ShowSkillTime(int skillId)
    {
    }

    protected virtual void UpdateSkillShowTime(float deltaTime)
    {
    }

    protected virtual void OnDead(UnitDeadEvent me)
    {
        ActionChange(ZUnit, UnitActionStatus.Dead, null);
        // The body lies this long from its death (the delay runs down with the unit's updates).
        DisposeDelayMS = DEAD_DISPOSE_DELAY_MS;
        ShowSOSButton(false);
        ShowFindActor(false);
    }

    protected override void SyncState()
    {
        SyncPosition(false);
        if (ZUnit.CurrentState != mLastState)
        {
            mLastState = ZUnit.CurrentState;
            // A held direction lasts until the unit moves again.
            if (mLastState == UnitActionStatus.Move)
            {
                mHoldDirection = false;
            }
            ActionChange(ZUnit, mLastState, null);
        }
        SyncValues();
        SyncBuffs();
    }

    private void SyncPosition(bool force)
    {
        if (BattleScene == null)
        {
            return;
        }
        Vector3 pos = BattleScene.ZonePos2NavPos(X, Y, 0).NavRayHit();
        pos.y += Z;
        SetPosition(pos);
        if (isSyncDirection && !mHoldDirection)
        {
            SetDirection(Quaternion.Euler(0, Direction * Mathf.Rad2Deg + 90, 0));
        }
        if ((force || X != mLastX || Y != mLastY) && OnPositonChange != null)
        {
            OnPositonChange(this);
        }
        mLastX = X;
        mLastY = Y;
    }

    /// <summary>Turns the view to a zone direction (radians); keepSync false holds it until the unit moves.</summary>
    public void SetDirection(float direction, bool keepSync)
    {
        SetDirection(Quaternion.Euler(0, direction * Mathf.Rad2Deg + 90, 0));
        mHoldDirection = !keepSync;
    }

    private void SyncValues()
    {
        int rid = 0;
        int.TryParse(PlayerUUID, out rid);
        if (HP != mLastHP)
        {
            int old = mLastHP;
            mLastHP = HP;
            if (InfoBar != null)
            {
                InfoBar.SetHP(HP, MaxHP);
            }
            if (mNumberBar != null)
            {
                mNumberBar.Show(HP - old);
            }
            // A hit on the actor's target goes on with the actor's combo.
            TianyuAIActor actor = Actor;
            if (HP < old && actor != null && actor != this && actor.Target.TargetId == ObjectID)
            {
                ComboInfo.getInstance().AddHit();
            }
            if (OnHPChange != null)
            {
                OnHPChange(old, HP, MaxHP);
            }
            if (OnHPChangetoLua != null)
            {
                OnHPChangetoLua(rid, old, HP, MaxHP);
            }
        }
        if (MP != mLastMP)
        {
            int old = mLastMP;
            mLastMP = MP;
            if (OnMPChange != null)
            {
                OnMPChange(old, MP, MaxMP);
            }
            if (OnMPChangeLua != null)
            {
                OnMPChangeLua(rid, old, MP, MaxMP);
            }
        }
    }

    /// <summary>Buffs the zone added or removed since the last frame: their events, effects and skill hints.</summary>
    private void SyncBuffs()
    {
        List<ZoneUnit.BuffState> states = new List<ZoneUnit.BuffState>();
        GetBuffStatus(states);
        foreach (ZoneUnit.BuffState state in states)
        {
            if (!mBuffIDs.Contains(state.BuffID) && state.Data != null)
            {
                mBuffIDs.Add(state.BuffID);
                BuffAdded(state.Data);
            }
        }
        for (int i = mBuffIDs.Count - 1; i >= 0; i--)
        {
            int id = mBuffIDs[i];
            if (states.Find(s => s.BuffID == id) == null)
            {
                mBuffIDs.RemoveAt(i);
                BuffRemoved(Templates.getBuff(id), id);
            }
        }
    }

    private void BuffAdded(BuffTemplate buff)
    {
        if (buff.BindingEffect != null && !BuffEffects.ContainsKey(buff.ID))
        {
            AddBuffIDForCheckIsRepeat(buff.ID, PlayBuffEffect(buff.BindingEffect, ObjectID));
        }
        if (BattleScene != null && BattleScene.CheckNeedShowSkillAnimationBuff(buff.ID))
        {
            BattleScene.AddShowSkillAnimationUnit(this);
            BattleScene.ShowSkillAnimation(buff.ID);
        }
        if (OnBuffAdd != null)
        {
            OnBuffAdd(buff);
        }
    }

    private void BuffRemoved(BuffTemplate buff, int id)
    {
        RemoveBuff(id);
        if (BattleScene != null && BattleScene.CheckNeedShowSkillAnimationBuff(id))
        {
            BattleScene.RemoveShowSkillAnimationUnit(this);
            if (!BattleScene.CheckOtherUnitBuff(id))
            {
                BattleScene.HideSkillAnimation(id);
            }
        }
        if (buff != null && OnBuffRemove != null)
        {
            OnBuffRemove(buff);
        }
    }

    /// <summary>Whether one of the unit's buffs (from the zone or shown by the server) has the property.</summary>
    protected bool HasBuff(Predicate<TianyuBuffProperties> test)
    {
        foreach (int id in mBuffIDs)
        {
            BuffTemplate t = Templates.getBuff(id);
            if (t != null && t.Properties is TianyuBuffProperties && test(t.Properties as TianyuBuffProperties))
            {
                return true;
            }
        }
        foreach (int id in mShowBuffs)
        {
            BuffTemplate t = Templates.getBuff(id);
            if (t != null && t.Properties is TianyuBuffProperties && test(t.Properties as TianyuBuffProperties))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Plays the animation of a state (or the one given).</summary>
    protected void ActionChange(ZoneUnit unit, UnitActionStatus state, string anim)
    {
        if (!string.IsNullOrEmpty(anim))
        {
            PlayAnim(anim, true);
            return;
        }
        switch (state)
        {
            case UnitActionStatus.Move:
                PlayAnim(RUN_ANIM, true, WrapMode.Loop);
                break;
            case UnitActionStatus.Dead:
                PlayAnim(DEAD_ANIM, true, WrapMode.Once);
                break;
            case UnitActionStatus.Skill:
                break;
            default:
                PlayAnim(IDLE_ANIM, true, WrapMode.Loop);
                break;
        }
    }

    public void PlayIdle()
    {
        PlayAnim(IDLE_ANIM, true, WrapMode.Loop);
    }

    public void PlayCurrentStateAnim()
    {
        ActionChange(ZUnit, ZUnit.CurrentState, null);
    }

    /// <summary>The unit's birth show (units with a special birth animation, when a script says so).</summary>
    public void DoZhuZhuang()
    {
        SeqAnimExt seq = SeqAnimExt.CreateSeqAnim();
        AnimDataExt data = SeqAnimExt.CreateAnimData();
        data.name = BIRTH_ANIM;
        data.duration = GetAnimLength(BIRTH_ANIM);
        data.wrapMode = WrapMode.Once;
        seq.AddAnim(data);
        seq.OnFinish = delegate (bool finished)
        {
            UnLockAnim();
            if (!IsDisposed)
            {
                PlayCurrentStateAnim();
            }
        };
        PlaySeqAnim(seq, true);
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        if (mBubbleTalk != null)
        {
            mBubbleTalk.Update((int)(deltaTime * 1000));
            if (mBubbleTalk.IsOver)
            {
                mBubbleTalk = null;
            }
        }
        UpdateDebugGuard();
        UpdateDebugBody();
        UpdateDebugAttack();
    }

    protected override void OnDispose()
    {
        if (InfoBar != null)
        {
            GameObject.Destroy(InfoBar.gameObject);
            InfoBar = null;
        }
        if (mNumberBar != null)
        {
            GameObject.Destroy(mNumberBar.gameObject);
            mNumberBar = null;
        }
        if (mSOSBar != null)
        {
            mSOSBar.Remove();
            mSOSBar = null;
        }
        if (mTalkBar != null)
        {
            mTalkBar.Remove();
            mTalkBar = null;
        }
        if (mBubbleTalk != null)
        {
            mBubbleTalk.Stop();
            mBubbleTalk = null;
        }
        CollectEffect(ref mSelectCircle);
        CollectEffect(ref mFootCircle);
        OnPositonChange = null;
        base.OnDispose();
    }

    #endregion

    #region visibility

    /// <summary>Whether the unit is shown (a hidden one is drawn on the hide layer, without its bars).</summary>
    public bool IsShow
    {
        get { return mIsShow; }
        set { ShowUnit(value); }
    }

    public void ShowUnit(bool isShow)
    {
        mIsShow = isShow;
        SetLayer(isShow ? LAYER_SHOW : LAYER_HIDE);
        ShowBar(isShow);
        if (mFootCircle != null)
        {
            mFootCircle.SetActive(isShow);
        }
        if (mSelectCircle != null)
        {
            mSelectCircle.SetActive(isShow && mSelectCircleShown);
        }
    }

    /// <summary>Draws or hides the model and its equipment effects (the unit stays where it is).</summary>
    public void PlayerShow(bool isShow)
    {
        EnableRender(isShow);
        ShowEffect(isShow);
    }

    /// <summary>
    /// While the first-entry camera or an NPC talk camera plays, other players and pets are kept
    /// out of the picture.
    /// </summary>
    protected bool isSpecialSceneState()
    {
        return (BattleScene != null && BattleScene.isDoFirstEntryScene()) || CameraManager.Instance.isInNpcTalkCamera;
    }

    #endregion

    #region bars

    public BattleInfoBarU InfoBar { get; private set; }

    protected void AddInfoBar()
    {
        if (InfoBar == null && ObjectRoot != null)
        {
            InfoBar = BattleInfoBarU.AddInfoBar(ObjectRoot.transform, new Vector3(0, Info.BodyHeight, 0));
            InfoBar.SetName(ObjectName);
            InfoBar.SetHP(HP, MaxHP);
            InfoBar.Visible = mIsShow;
        }
    }

    protected void AddNumberBar()
    {
        if (mNumberBar == null && ObjectRoot != null)
        {
            mNumberBar = BattleNumberBarU.AddNumberBar(ObjectRoot.transform, new Vector3(0, Info.BodyHeight, 0));
        }
    }

    protected void AddSOSBar(GameObject root)
    {
        if (mSOSBar == null)
        {
            mSOSBar = SOSInteractBarU.AddInfoBar(root.transform, new Vector3(0, Info.BodyHeight, 0));
            if (mSOSBar != null)
            {
                mSOSBar.setNpc(this);
                mSOSBar.gameObject.SetActive(false);
            }
        }
    }

    protected void AddTalkInfoBar(GameObject root, int npcFunId)
    {
        if (mTalkBar == null)
        {
            mTalkBar = NpcInteractBarU.AddInfoBar(root.transform, new Vector3(0, 0, Info.BodyHeight), npcFunId);
            if (mTalkBar != null)
            {
                mTalkBar.setNpc(this);
                mTalkBar.SetName(ObjectName);
            }
        }
    }

    public void ShowBar(bool isShow)
    {
        if (InfoBar != null)
        {
            InfoBar.Visible = isShow && mIsShow;
        }
        if (mTalkBar != null)
        {
            mTalkBar.Visible = isShow && mIsShow;
        }
    }

    public void ShowName(bool isShow)
    {
        if (InfoBar != null)
        {
            InfoBar.ShowName(isShow);
        }
    }

    public void ShowTitle(bool isShow)
    {
        if (InfoBar != null)
        {
            InfoBar.setTitleActive(isShow, true);
        }
    }

    /// <summary>The rescue button of a dead teammate.</summary>
    public void ShowSOSButton(bool isShow)
    {
        if (mSOSBar != null)
        {
            mSOSBar.gameObject.SetActive(isShow && IsDead);
            // A bar put away forgets its unit (OnDisable), so a shown one is bound to it again.
            if (isShow && IsDead)
            {
                mSOSBar.setNpc(this);
            }
        }
    }

    public virtual void SOSButtonClickDown()
    {
        ShowSOSButton(false);
    }

    protected void setPetName()
    {
        if (InfoBar != null)
        {
            InfoBar.SetName(ObjectName);
        }
    }

    #endregion

    #region circles and debug areas

    public void SelectCircleForceEffect()
    {
        ResourceManager.ResourceMgr.Instance.RequestUnitInstance(SELECT_CIRCLE, delegate (string url, GameObject obj, object data)
        {
            mSelectCircle = AttachEffect(obj);
            if (mSelectCircle != null)
            {
                mSelectCircle.SetActive(mSelectCircleShown && mIsShow);
            }
        }, null);
    }

    public void ShowSelectCircle(bool isShow)
    {
        mSelectCircleShown = isShow;
        if (mSelectCircle != null)
        {
            mSelectCircle.SetActive(isShow && mIsShow);
        }
    }

    /// <summary>The ring under a fighting unit: the actor's side blue, the others red.</summary>
    protected void FootCircle()
    {
        bool friend = BattleScene != null && BattleScene.ActorForce() == Force;
        ResourceManager.ResourceMgr.Instance.RequestUnitInstance(friend ? FOOT_CIRCLE_FRIEND : FOOT_CIRCLE_ENEMY, delegate (string url, GameObject obj, object data)
        {
            mFootCircle = AttachEffect(obj);
            if (mFootCircle != null)
            {
                mFootCircle.SetActive(mIsShow);
            }
        }, null);
    }

    /// <summary>Hangs an effect instance under the unit (or gives it back when the unit is gone).</summary>
    private GameObject AttachEffect(GameObject obj)
    {
        if (obj == null)
        {
            return null;
        }
        if (IsDisposed)
        {
            ResourceManager.ResourceMgr.Instance.CollectUnitInstance(obj);
            return null;
        }
        foreach (Transform t in obj.GetComponentsInChildren<Transform>())
        {
            t.gameObject.layer = LAYER_SHOW;
        }
        obj.transform.SetParent(ObjectRoot.transform);
        obj.transform.localEulerAngles = Vector3.zero;
        obj.transform.localPosition = Vector3.zero;
        float scale = Info.BodySize * 2;
        obj.transform.localScale = new Vector3(scale, scale, scale);
        return obj;
    }

    private void CollectEffect(ref GameObject obj)
    {
        if (obj != null)
        {
            ResourceManager.ResourceMgr.Instance.CollectUnitInstance(obj);
            obj = null;
        }
    }

    protected void InitCircleGuardArea()
    {
        InitGuardArea(TianyuUnitProperties.GuardType.Circle);
    }

    protected void InitRectGuardArea()
    {
        InitGuardArea(TianyuUnitProperties.GuardType.Rect);
    }

    protected void InitFanGuardArea()
    {
        InitGuardArea(TianyuUnitProperties.GuardType.Fan);
    }

    /// <summary>A marker of the unit's guard area (a debug aid), shown while the battle shows guards.</summary>
    private void InitGuardArea(TianyuUnitProperties.GuardType type)
    {
        if (mGuardArea == null && ObjectRoot != null)
        {
            mGuardArea = new GameObject("GuardArea_" + type);
            mGuardArea.ParentRoot(ObjectRoot);
            mGuardArea.SetActive(false);
        }
    }

    public override void UpdateDebugGuard()
    {
        if (mGuardArea != null && BattleScene != null)
        {
            mGuardArea.SetActive(BattleScene.ShowGuard);
        }
    }

    public override void UpdateDebugBody()
    {
        if (BattleScene != null && BattleScene.ShowBodySize)
        {
            GLGizmos.DrawSphere(Position, Info.BodySize, Color.green);
        }
    }

    public override void UpdateDebugAttack()
    {
        if (BattleScene != null && BattleScene.ShowAttack && Info.BaseSkillID != null)
        {
            SkillTemplate skill = Templates.getSkill(Info.BaseSkillID.SkillID);
            if (skill != null)
            {
                GLGizmos.DrawSphere(Position, skill.AttackRange, Color.red);
            }
        }
    }

    #endregion

    #region effects, buffs shown by the server, talk

    public void PlayCustomEffect(LaunchEffect effect)
    {
        PlayCustomEffectReturnId(effect);
    }

    public int PlayCustomEffectReturnId(LaunchEffect effect)
    {
        int id = PlayEffect(effect, ObjectID);
        if (id >= 0)
        {
            mCustomEffects.Add(id);
        }
        return id;
    }

    public void StopEffectById(int id)
    {
        StopEffect(id);
        mCustomEffects.Remove(id);
    }

    public void ClearCustormEf()
    {
        foreach (int id in mCustomEffects)
        {
            StopEffect(id);
        }
        mCustomEffects.Clear();
    }

    public void ClearEf()
    {
        ClearEffect();
        mCustomEffects.Clear();
        mFindActorEffect = -1;
    }

    /// <summary>The mark of a unit that has spotted the actor (or of the actor busy with a gather).</summary>
    public void ShowFindActor(bool isShow)
    {
        ShowBodyMark(FIND_ACTOR_EFFECT, isShow, ref mFindActorEffect);
    }

    /// <summary>Plays the mark on the body once while it shows, and stops it; effectId is the ID of the
    /// playing mark (-1: none).</summary>
    protected void ShowBodyMark(string name, bool isShow, ref int effectId)
    {
        if (isShow && effectId < 0)
        {
            LaunchEffect effect = new LaunchEffect();
            effect.Name = name;
            effect.BindBody = true;
            effectId = PlayCustomEffectReturnId(effect);
        }
        else if (!isShow && effectId >= 0)
        {
            StopEffectById(effectId);
            effectId = -1;
        }
    }

    /// <summary>A buff the game server shows on the unit (apart from the zone's buffs).</summary>
    public void AddShowBuff(int buffId)
    {
        if (!mShowBuffs.Contains(buffId))
        {
            mShowBuffs.Add(buffId);
            BuffTemplate buff = Templates.getBuff(buffId);
            if (buff != null && buff.BindingEffect != null && !BuffEffects.ContainsKey(buffId))
            {
                AddBuffIDForCheckIsRepeat(buffId, PlayBuffEffect(buff.BindingEffect, ObjectID));
            }
        }
    }

    public void RemoveShowBuff(int buffId)
    {
        if (mShowBuffs.Remove(buffId))
        {
            RemoveBuff(buffId);
        }
    }

    /// <summary>
    /// Says a line over the unit after delayMS, for keepMS; the action (if not "0") is the
    /// animation played with it. replace drops a line still being said.
    /// </summary>
    public void AddBubbleTalkInfo(string content, string actionType, int delayMS, int keepMS, bool replace = false)
    {
        if (mBubbleTalk != null && !mBubbleTalk.IsOver)
        {
            if (!replace && mBubbleTalk.isPlaying)
            {
                mBubbleTalk.Queue(content, actionType, delayMS, keepMS);
                return;
            }
            mBubbleTalk.Stop();
        }
        mBubbleTalk = new BubbleTalkInfo(this, content, actionType, delayMS, keepMS);
    }

    public BubbleTalkInfo GetBubbleTalkInfo()
    {
        return mBubbleTalk;
    }

    #endregion
}
