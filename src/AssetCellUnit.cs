/*
 * Wraps one battle-scene object in a root GameObject that has separate display and
 * attachment-point children, and drives a RenderUnit for its model, animation, layer and part
 * swaps. Model loads run through queued LoadTasks whose callbacks discard the asset if the unit
 * was disposed first. Animations go either directly through PlayAnim or through a pooled
 * SeqAnimExt, and both paths share a lock flag and remember the last clip so it can be replayed.
 * Two ComAIEffectPlayers handle normal and buff effects, and a cache keyed by lowercased file name
 * tracks repeatable effects and their visibility. Update and PauseUpdate must stop once Dispose
 * runs; Dispose tears everything down exactly once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonAI;
using CommonAI.Zone;
using CommonAIClient.Unity.Utils;
using CommonAIClient.Unity.Battle;
using CommonLang;
using CommonLang.Concurrent;

/// <summary>
/// Base view unit. The constructor builds the GameObject hierarchy and the RenderUnit, so every
/// member that touches RUnit or the roots depends on the constructor having run and on Dispose not
/// having run yet.
/// </summary>
public class AssetCellUnit : System.IDisposable {
//Unity对象层，视图显示单元基类
//提供了对模型等资产的加载功能
    //dispose对象时候记录状态
    private bool mDisposed;
    //延迟销毁的剩余时间
    private float mDisposeDelayTime;
    //战斗场景
    private TianyuBattle mBattleScene;
    //主体激活状态
    private bool mActiveSelf;
    //主体GameObject
    private GameObject mObjectRoot;
    //显示物体GameObject
    private GameObject mDisplayRoot;
    //挂点GameObject
    private GameObject mDummyRoot;
    //渲染单元呀
    private RenderUnit mRUnit;
    //序列动画
    private SeqAnimExt mSeqAnim;
    //是否锁定动画
    private bool mLockedAnim;
    //对象ID
    private uint mObjectID;
    //上次动作是否淡入淡出
    private bool mLastCrossFade;
    //上次动作的循环模式
    private WrapMode mLastWrapMode;
    //上次动作的速度
    private float mLastSpeed;
    //刚体
    private Rigidbody mRigidbody;
    //挂点数据
    private HashMap<string, DummyNode> mDummys = new HashMap<string, DummyNode>();
    //特效播放器
    private ComAIEffectPlayer mEffectPlayer = new ComAIEffectPlayer(null);
    /// <summary>
    /// Separate player for buff effects. BuffEffects maps a buff template ID to an effect ID inside
    /// this player.
    /// </summary>
    private ComAIEffectPlayer mEffectBuff = new ComAIEffectPlayer(null);
    //具体上一次的动作的名字
    private string mLastAnimName = string.Empty;

    /// <summary>
    /// Load tasks that OnDispose cancels. Tasks created through AddQueueLoad are listed here.
    /// </summary>
    protected List<LoadTask> mLoadTasks = new List<LoadTask>();


    //BUFF EFFECT 的ID，这个值和mBuffeffect里的Key，对应
    protected HashMap<int, int> mBuffEffects = new HashMap<int, int>();

    /// <summary>
    /// 重复特效是否显示
    /// </summary>
    public bool m_IsShow = true;

    /// <summary>
    /// One cached repeatable effect: the spawned object plus caller data that is returned by
    /// hasRepeatEffect.
    /// </summary>
    internal class RepeatEffect
    {
        public GameObject mObject = null;
        public object mUserdata = null;
    }

    /// <summary>
    /// Keyed by lowercased effect file name, so names that differ only in case share one entry.
    /// </summary>
    HashMap<string, RepeatEffect> RepeatEffectManager = new HashMap<string, RepeatEffect>();
    //assetcellunit构造方法，初始化数据，对对象计数进行操作
    public AssetCellUnit(TianyuBattle battleScene, string name = "AssetCellUnit") {
        // The reference count drops only in the finalizer, and the alive count drops in Dispose.
        // For example, with 5 created, 2 disposed and 1 finalized, RefCount is 4 and AliveCount is
        // 3.
        ++s_ref_count;
        ++s_act_count;
        mBattleScene = battleScene;
        mObjectRoot = new GameObject(name);

        mDisplayRoot = new GameObject("DisplayRoot");
        // The display root holds the model and the dummy root holds attachment nodes. Both sit
        // under the object root, so destroying the root in OnDispose removes them too.
        mDisplayRoot.ParentRoot(mObjectRoot);
        mDummyRoot = new GameObject("DummyRoot");
        mDummyRoot.ParentRoot(mObjectRoot);

        // have rendercell may load model later
        mRUnit = BattleFactory.Instance.CreateDisplayCell(DisplayRoot, name) as RenderUnit;

        // Both players get the same pre-removal handler, so an effect removed by either player is
        // also dropped from the repeat-effect cache.
        mEffectPlayer.setRemoveBeforeHandle(RemoveEffectBeforeCallBack);
        mEffectBuff.setRemoveBeforeHandle(RemoveEffectBeforeCallBack);
    }

    //AssetCellUnit的一些静态属性，简单方法
    //类的实例/对象的计数方法，通过对计数进行计算
    static CommonLang.Concurrent.AtomicLong s_ref_count = new CommonLang.Concurrent.AtomicLong(0);
    static CommonLang.Concurrent.AtomicLong s_act_count = new CommonLang.Concurrent.AtomicLong(0);
    public static long RefCount
    {
        get { return s_ref_count.Value; }
    }
    public static long AliveCount
    {
        get { return s_act_count.Value; }
    }

///渲染单元各种操作，播放动画、设置渲染单元的层等等
    protected RenderUnit RUnit{
        get {
            return mRUnit;
        }
    }

    //对象的ID设置与读取
    public uint ObjectID
    {
        get { return mObjectID; }
        protected set { mObjectID = value; }
    }

    //对象的mObjectRoot对象读取
    protected GameObject ObjectRoot {
        get {
            return mObjectRoot;
        }
    }

    //对象的mDisplayRoot对象读取
    protected GameObject DisplayRoot {
        get {
            return mDisplayRoot;
        }
    }

    //对象的挂点数据读取
    protected HashMap<string, DummyNode> Dummys {
        get {
            return mDummys;
        }
    }
    //对象的名字
    public string Name {
        get;
        protected set;
    }

    //对象的状态属性
    public bool IsDisposed {
        get {
            return mDisposed;
        }
    }

    //如果战斗场景不是空的而且场景没有设置Dispose时候，就将Scene返回，否则设置为空
    public TianyuBattle BattleScene {
        get {
            // Once the scene reports itself disposed, the reference is cleared, and from then on
            // this property stays null.
            if(mBattleScene != null && !mBattleScene.IsDisposed) {
                return mBattleScene;
            }
            mBattleScene = null;
            return null;
        }
    }
    //场景不是空，而且没有设置过dispose时，返回Actor，否则返回为空
    public TianyuAIActor Actor {
        get {
            if(BattleScene != null) {
                return BattleScene.GetActor();
            }
            return null;
        }
    }

    public GameObject DummyRoot {
        get {
            return mDummyRoot;
        }
    }

    //对象位置的读取
    public Vector3 Position
    {
        get
        {
            return mObjectRoot.Position();
        }
    }


    //对象向前向量的设置与读取
    public Vector3 Forward
    {
        get { return mObjectRoot.Forward(); }
        set
        {
            mObjectRoot.Forward(value);
        }
    }

    //对象设置与读取延缓的时间
    public int DisposeDelayMS {
        get {
            // Stored in seconds and exposed in milliseconds. Setting 1500 stores 1.5, and reading
            // it back yields 1500. The value counts down in OnUpdate and OnPauseUpdate and can go
            // below zero.
            return (int)(mDisposeDelayTime * 1000);
        }
        protected set {
            mDisposeDelayTime = value / 1000.0f;
        }
    }

    //对象激活状态的设置与读取
    public bool ActiveSelf
    {
        get
        {
            return mActiveSelf;
        }
        set
        {
            mActiveSelf = value;

            // Toggling active state replays the remembered clip. This goes through PlayAnim, so it
            // is refused while the animation is locked, and it also stops any running sequence.
            // With no clip recorded yet, the name is empty and nothing plays.
            ObjectRoot.SetActive(mActiveSelf);

            PlayAnim(mLastAnimName, mLastCrossFade, mLastWrapMode, mLastSpeed);
        }
    }
    //上次动作名称的设置与读取
    public string LastAnimName
    {
        get { return mLastAnimName; }
        protected set { mLastAnimName = value; }
    }
    //上次动作是否淡入淡出的设置与读取
    public bool LastCrossFade
    {
        get { return mLastCrossFade; }
        protected set { mLastCrossFade = value; }
    }
    //上次动作循环模式的设置与读取
    public WrapMode LastWrapMode
    {
        get { return mLastWrapMode; }
        protected set { mLastWrapMode = value; }
    }
    //设置速度的设置与读取
    public float LastSpeed
    {
        get { return mLastSpeed; }
        protected set { mLastSpeed = value; }
    }

    public LoadTask AddQueueLoad(bool bTop = false) {
        // Registers the task so that OnDispose can cancel it if the unit is destroyed before
        // loading finishes.
        LoadTask task = BattleFactory.Instance.GameObjectAdapter.QueueLoad(bTop);
        mLoadTasks.Add(task);
        return task;
    }

    public void RemoveQueueLoad(ref LoadTask task) {
        if(task != null) {
            task.Dispose();
            // Disposes the task before forgetting it, so a removed task is not left running.
            mLoadTasks.Remove(task);
        }
    }


    /// <summary>
    /// 刚体
    /// </summary>
    protected Rigidbody Rigidbody
    {
        get { return mRigidbody; }
    }

    ~AssetCellUnit() {
        // Runs on garbage collection, not on Dispose, so RefCount includes disposed units that
        // have not yet been collected.
        --s_ref_count;
    }

    public virtual void OnCreate() {
    }

    public virtual void  OnRemoved() {
    }

    protected virtual void LoadModel(string assetBundleName, string asset) {
        LoadTask lt = AddQueueLoad();
        lt.AddLoad(assetBundleName, asset,
            (bool succ, AssetObjectExt aoe) => {
                // The load can finish after Dispose. In that case the asset is unloaded rather
                // than attached to a torn-down RenderUnit.
                if(IsDisposed) {
                    BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                    return;
                }
                OnLoadModelFinish(succ, aoe);
            });
    }

    protected virtual void OnLoadModelFinish(bool success, AssetObjectExt aoe) {
        if(success)
        {
            mRigidbody = aoe.GetRigidbody();
            RUnit.SetModel(aoe);
            // Dummy nodes requested before the model existed were bound to missing objects, so
            // they are rebound now that the model is in place.
            CorrectDummyNode();
        }
    }

    public RenderUnit ReplacePart(string assetBundleName, string asset, string dummy) {

        if (IsDisposed)
            return null;

        // The current part is captured at call time. If it is disposed before the new asset
        // arrives, the replacement is abandoned.
        DisplayCell cur = RUnit.GetPart(dummy);

        var displayCell = BattleFactory.Instance.CreateDisplayCell(null, "DisplayCell") as RenderUnit;

        // This task is queued directly rather than through AddQueueLoad, so it is not in
        // mLoadTasks. The IsDisposed and null-RUnit checks in the callback are what drop a late
        // result.
        LoadTask lt = BattleFactory.Instance.GameObjectAdapter.QueueLoad();
        lt.AddLoad(assetBundleName, asset, (bool succ, AssetObjectExt aoe) => {
            if(IsDisposed || RUnit == null || (cur != null && cur.IsDisposed)) {
                BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                return;

            }

            // The old part is detached and the new cell attached whether or not the load
            // succeeded. Only the model assignment in OnLoadAttachFinish depends on success.
            RUnit.DetachPart(dummy);
            RUnit.AttachPart(dummy, dummy, displayCell);

            OnLoadAttachFinish(displayCell, succ, aoe);
        });
        // Returned immediately as an empty cell, and its model arrives later in the load callback.
        return displayCell;
    }

    protected virtual void OnLoadAttachFinish(RenderUnit displayCell, bool succ, AssetObjectExt aoe) {
        if(succ) {
            displayCell.SetModel(aoe);
        }
    }

    public virtual bool IsAnimPlaying(string name) {
        return RUnit.IsAnimPlaying(name);
    }

    public virtual void StopAnim(string name) {
        RUnit.StopAnim(name);
    }

    protected virtual void CorrectDummyNode() {
        foreach(KeyValuePair<string, DummyNode> kvp in Dummys) {
            GameObject dummyObj = mRUnit.GetDummyNode(kvp.Key);
            // Re-initialises every cached node against the freshly loaded model. Nodes not yet
            // requested are created lazily by GetDummyNode.
            kvp.Value.Init(kvp.Key, dummyObj);
        }
    }

    public virtual DummyNode GetDummyNode(string name) {
        // The same error is logged for a disposed unit as for an empty name, and null is returned
        // in both cases.
        if (IsDisposed || string.IsNullOrEmpty(name))
        {
            Debug.LogError("string.IsNullOrEmpty(name)");
            return null;
        }
        DummyNode ret = null;
        if(!Dummys.TryGetValue(name, out ret)) {
            // This may find nothing if the model has not loaded yet. The DummyNode is still
            // created and cached so CorrectDummyNode can rebind it later.
            GameObject dummyObj = mRUnit.GetDummyNode(name);

            GameObject go = new GameObject(name);
            go.ParentRoot(this.mDummyRoot);
            ret = go.AddComponent<DummyNode>();
            ret.Init(name, dummyObj);
            Dummys.Add(name, ret);
        }
        return ret;
    }
    /// <summary>
    /// Determines whether this instance is locked anim.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is locked anim; otherwise, <c>false</c>.
    /// </returns>
    public bool IsLockedAnim() {
        return mLockedAnim;
    }
    /// <summary>
    /// Unlocks the anim.
    /// </summary>
    public void UnLockAnim() {
        mLockedAnim = false;
    }

    public Vector3 TransformDirection(Vector3 v) {
        return ObjectRoot.transform.TransformDirection(v);
    }

    public void ITweenMoveTo(Hashtable args) {
        iTween.MoveTo(ObjectRoot, args);
    }
    public void iTweenRotateTo(Hashtable args) {
        iTween.RotateTo(ObjectRoot, args);
    }

    public void BianHong(float time)
    {
        mRUnit.BianHong(time);
    }
    public Vector3 EulerAngles()
    {
        return ObjectRoot.transform.eulerAngles;
    }

    protected int mLayer = 0;
    public int GetLayer()
    {
        return mLayer;
    }

    public virtual void SetLayer(int layer)
    {
        if (layer >= 0 && layer <= 32)
        {
            mLayer = layer;
            RUnit.SetLayer(layer);

            // GetComponentsInChildren includes DummyRoot's own transform, so the root and every
            // attached node take the new layer. Layers outside 0 to 32 are ignored.
            Transform[] components = DummyRoot.transform.GetComponentsInChildren<Transform>();
            foreach (Transform v in components)
                v.gameObject.layer = layer;
        }
    }

    //模型是否已加载
    public virtual bool IsModelInited() {
        // The model counts as loaded once the RenderUnit has a file name. OnUpdate uses this to
        // hold a sequence back until there is a model to animate.
        return !string.IsNullOrEmpty(mRUnit.FileName);
    }

    public virtual bool HasAnim(string name) {
        return mRUnit.HasAnim(name);
    }

    public float GetAnimLength(string name) {
        if (RUnit != null)
            return RUnit.GetAnimLength(name);
        return 0f;
    }

    public virtual void PlaySeqAnim(SeqAnimExt seq, bool lockAnim = false)
    {
        // A locked animation can only be replaced by another locked request. For example, while
        // locked, PlaySeqAnim(seq) returns without playing, but PlaySeqAnim(seq, true) proceeds.
        // Only UnLockAnim clears the lock.
        if (!lockAnim && mLockedAnim)
        {
            return;
        }
        mLockedAnim = lockAnim;

        if (mSeqAnim != null)
        {
            mSeqAnim.Dispose();
            // The previous sequence is returned to the pool, so it must not be used after being
            // replaced.
            SeqAnimExt.ReleaseSeqAnim(mSeqAnim);
            mSeqAnim = null;
        }
        mSeqAnim = seq;
        // Steps call InnerPlayAnim, which skips both the lock check and the sequence teardown in
        // PlayAnim; otherwise each step would cancel its own sequence.
        mSeqAnim.PlayAnim = InnerPlayAnim;
        mSeqAnim.IsAnimPlaying = IsAnimPlaying;
        // A zero-time update starts the first step straight away instead of waiting for the next
        // frame.
        mSeqAnim.Update(0);
    }

    /// <summary>
    /// Plaies the anim.
    /// </summary>
    /// <returns><c>true</c>, if anim was plaied, <c>false</c> otherwise.</returns>
    /// <param name="name">Name.</param>
    /// <param name="crossFade">If set to <c>true</c> cross fade.</param>
    /// <param name="wrapMode">Wrap mode.</param>
    /// <param name="speed">Speed.</param>
    public bool PlayAnim(string name, bool crossFade, WrapMode wrapMode = WrapMode.Loop, float speed = 1, bool lockAnim = false)
    {
        // Same lock rule as PlaySeqAnim: an unlocked request is refused while locked. Any accepted
        // request also ends a running sequence.
        if (!lockAnim && mLockedAnim)
        {
            return false;
        }
        mLockedAnim = lockAnim;

        if (mSeqAnim != null)
        {
            mSeqAnim.Dispose();
            SeqAnimExt.ReleaseSeqAnim(mSeqAnim);
            mSeqAnim = null;
        }

        return InnerPlayAnim(name, crossFade, wrapMode, speed);
    }
    /// <summary>
    /// Inners the play anim.
    /// </summary>
    /// <returns><c>true</c>, if play anim was innered, <c>false</c> otherwise.</returns>
    /// <param name="name">Name.</param>
    /// <param name="crossFade">If set to <c>true</c> cross fade.</param>
    /// <param name="wrapMode">Wrap mode.</param>
    /// <param name="speed">Speed.</param>
    protected virtual bool InnerPlayAnim(string name, bool crossFade, WrapMode wrapMode = WrapMode.Loop, float speed = 1)
    {
        // The parameters are recorded only for a non-empty name, so an empty request leaves the
        // clip that ActiveSelf replays unchanged.
        if (!string.IsNullOrEmpty(name))
        {
            mLastAnimName = name;
            mLastCrossFade = crossFade;
            mLastWrapMode = wrapMode;
            mLastSpeed = speed;

            return RUnit.PlayAnim(name, crossFade, wrapMode, speed);
        }
        return false;
    }

    public void EnableRender(bool enable)
    {
        RUnit.EnableRender(enable);
    }

    public void ShowEffect(bool bShow)
    {
        if (RUnit != null)
        {
            // Inactive children are included, so hidden equipment effects can be shown again.
            Transform[] components = DisplayRoot.GetComponentsInChildren<Transform>(true);
            foreach (Transform v in components)
            {
                AssetObject obj = v.gameObject.GetComponent<AssetObject>();
                if (obj != null)
                {
                    // Only objects spawned from equipment-effect bundles are toggled; other assets
                    // under the display root keep their state.
                    if (obj.bundleName.Contains("res/effect/equip"))
                        v.gameObject.SetActive(bShow);
                }
            }
        }
    }
    protected virtual void OnAtomEvent(AtomType type, GameObject obj) {
    }

    public void SetPosition(Vector3 pos,float elps=0) {
        // NaN positions and rotations are ignored, and subclasses are notified through OnAtomEvent
        // only when a change was applied.
        if(!pos.IsNaN()) {
            mObjectRoot.Position(pos);
            OnAtomEvent(AtomType.Positon, mObjectRoot);
        }
    }
    public void SetDirection(Quaternion rot) {
        if (!rot.IsNaN()) {
            mObjectRoot.Rotation(rot);
            OnAtomEvent(AtomType.Direction, mObjectRoot);
        }
    }

    public ComAIEffectPlayer EffectPlayer {
        get { return mEffectPlayer; }
        set { mEffectPlayer = value; }
    }
    public ComAIEffectPlayer EffectBuff {
        get { return mEffectBuff; }
        set { mEffectBuff = value; }
    }

    public HashMap<int, int> BuffEffects {
        get { return mBuffEffects; }
    }

    public void AddBuffIDForCheckIsRepeat(int TemplateID, int id) {
        // The first effect recorded for a template wins; later IDs for the same template are
        // ignored.
        if (!BuffEffects.ContainsKey(TemplateID))
            BuffEffects.Add(TemplateID, id);
    }

    public void RemoveBuff(int bufTemplateId) {
        if (BuffEffects == null)
            return;
        int effectId = -1;
        if (BuffEffects.TryGetValue(bufTemplateId,out effectId)) {
            Debugger.Log("remove buf id=" + bufTemplateId + " effectStop=" + effectId);
            // The cache entry for the buff's object is removed before the effect stops, so the
            // cache does not keep pointing at it.
            RemoveRepearEffect(EffectBuff.GetBuffObject(effectId));
            EffectBuff.StopBuffEffect(effectId);
            // The mapping is removed last, so a later ResetBuff for this template returns false.
            BuffEffects.RemoveByKey(bufTemplateId);
        }

    }

    public bool ResetBuff(int bufTemplateId) {
        int effectid = -1;
        if (BuffEffects != null && BuffEffects.TryGetValue(bufTemplateId, out effectid)) {
            // Returns whether a mapping existed; the effect is reset only in that case.
            EffectBuff.ResetBuffEffect(effectid);
            return true;
        }
        else
            return false;
    }


    /// <summary>
    /// 添加重复特效缓存
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="effectobj"></param>
    public void AddRepeatEffect(string fileName, GameObject effectobj,object userdate)
    {
        // A null file name throws here, from ToLower.
        string _key = fileName.ToLower();
        // An existing entry for the same name is kept and the new object is not cached.
        if (!RepeatEffectManager.ContainsKey(_key))
        {
            RepeatEffect _newRepeatEffect = new RepeatEffect();
            _newRepeatEffect.mObject = effectobj;
            _newRepeatEffect.mUserdata = userdate;
            RepeatEffectManager.Add(_key, _newRepeatEffect);

            //刷新特效可见性
            foreach (RepeatEffect _value in RepeatEffectManager.Values)
            {
                if (_value.mObject!=null)
                {
                    _value.mObject.SetActive(m_IsShow);
                }
            }
        }
    }

    /// <summary>
    /// 通过特效对象，删除特效缓存
    /// </summary>
    /// <param name="effectobj"></param>
    public void RemoveRepearEffect(GameObject effectobj)
    {
        List<String> keys = new List<string>();
        // The keys are copied first because entries are removed while iterating. Only the first
        // entry holding the object is removed.
        keys.AddRange(RepeatEffectManager.Keys);
        foreach (var v in keys)
        {
            if (RepeatEffectManager[v].mObject == effectobj)
            {
                RepeatEffectManager.RemoveByKey(v);
                break;
            }
        }
    }

    /// <summary>
    /// 查询特效路径并返回是否存在,如果存在返回特效对象
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public bool hasRepeatEffect(string fileName, out GameObject effectobj,out object userdate)
    {
        RepeatEffect _outValue = null;

        var _key = fileName.ToLower();
        if (RepeatEffectManager.TryGetValue(_key, out _outValue))
        {
            // A destroyed Unity object compares equal to null, so stale entries fail this test and
            // are purged below.
            if (_outValue != null && _outValue.mObject != null)
            {
                effectobj = _outValue.mObject;
                userdate = _outValue.mUserdata;
                //设置是否可见
                if (effectobj != null)
                {
                    // Each successful lookup re-applies the current visibility to the returned
                    // object.
                    effectobj.SetActive(this.m_IsShow);
                }
                return true;
            }
            RepeatEffectManager.RemoveByKey(_key);  //移除无效的特效对象
        }
        userdate = null;
        effectobj = null;
        return false;
    }

    /// <summary>
    /// 移除全部效果
    /// </summary>
    public void clearRepeatEffect()
    {
        // Only the cache entries are removed; the effect objects themselves are not destroyed
        // here.
        List<String> keys = new List<string>();
        keys.AddRange(RepeatEffectManager.Keys);
        foreach (var v in keys)
        {
            RepeatEffectManager.RemoveByKey(v);
        }
    }

    /// <summary>
    /// 设置特效池对象显示或者隐藏
    /// </summary>
    /// <param name="isShow"></param>
    public void setIsShow(bool isShow)
    {
        m_IsShow = isShow;
        foreach (RepeatEffect _value in RepeatEffectManager.Values)
        {
            if (_value.mObject != null)
            {
                _value.mObject.SetActive(m_IsShow);
            }
        }
    }

    public void RemoveEffectBeforeCallBack(GameObject obj) {
        RemoveRepearEffect(obj);
    }

    public void ClearEffect()
    {
        EffectPlayer.ClearEffect();
    }
    public void StopEffect(int objID)
    {
        EffectPlayer.StopEffect(objID);
    }
    public int PlayEffect(LaunchEffect effect, uint senderId = 0)
    {
        // Plays on this unit with zero position and direction. The overload below passes an
        // explicit position and sender 0.
        return EffectPlayer.PlayEffect(effect, this, Vector3.zero, Vector3.zero, senderId, false, false);
    }

    public int PlayEffect(LaunchEffect effect, Vector3 pos) {
        return EffectPlayer.PlayEffect(effect, this, pos, false, false, 0);
    }

    public void ClearBuffEffect()
    {
        EffectBuff.ClearBuffEffect();
    }

    public int PlayBuffEffect(LaunchEffect effect, uint senderId = 0)
    {
        // Buff effects go to the separate buff player, so ClearEffect does not stop them.
        return EffectBuff.PlayEffect(effect, this, Vector3.zero,false, true, senderId);
    }

    public void PauseUpdate(float deltaTime)
    {
        if (!mDisposed)
        {
            OnPauseUpdate(deltaTime);
        }
        else
        {
            Debug.LogError("this.Disposed");
        }
    }
    protected virtual void OnPauseUpdate(float deltaTime)
    {
        // While paused, only the dispose delay counts down; the render unit and any sequence are
        // not advanced.
        mDisposeDelayTime -= deltaTime;
    }

    public void Update(float deltaTime)
    {
        if (!mDisposed)
        {
            OnUpdate(deltaTime);
        }else{
            // Updating after Dispose logs an error and does nothing else, since RUnit is null by
            // then.
            Debug.LogError("this.Disposed");
        }
    }

    protected virtual void OnUpdate(float deltaTime)
    {
        mDisposeDelayTime -= deltaTime;
        RUnit.Update(deltaTime);
        if (mSeqAnim != null && IsModelInited()) {
            mSeqAnim.Update(deltaTime);
        }
    }

    public void Dispose() {
        // The guard makes Dispose idempotent, so the alive count drops once per unit.
        if (!mDisposed) {
            --s_act_count;
            mDisposed = true;
            OnDispose();
        }
    }

    protected virtual void OnDispose() {
        // Load tasks are cancelled first, so their callbacks do not deliver assets into objects
        // being torn down.
        foreach(var task in mLoadTasks) {
            LoadTask t = task;
            t.Dispose();
            BattleFactory.Instance.GameObjectAdapter.RemoveLoadTask(ref t);
        }
        mLoadTasks.Clear();

        //移除所有重复特效
        clearRepeatEffect();
        if (mSeqAnim != null)
        {
            // The sequence is disposed, which fires its OnFinish, before the render unit it plays
            // on goes away.
            mSeqAnim.Dispose();
            mSeqAnim = null;
        }
        mRUnit.Dispose();
        // RUnit is null from here on; the ReplacePart callback checks for this.
        mRUnit = null;
        ClearEffect();
        ClearBuffEffect();
        EffectPlayer.Dispose();
        EffectPlayer = null;
        mBuffEffects.Clear();
        mBattleScene = null;

        // Destroying the root also removes the display and dummy roots and everything attached
        // under them.
        GameObject.DestroyObject(mObjectRoot);
    }
}
