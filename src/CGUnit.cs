/*
 * Places a unit in the scene outside the zone. The constructor stores its template, zone position
 * and direction. OnCreate grounds it and starts loading its model; a loaded model plays the idle
 * animation and gets one name bar. Each update compares the actor's distance with the talk range
 * and tells the battle only when nearness changes. Server-shown buffs play their binding effects
 * while listed, and OnDispose withdraws a pending nearness, destroys the bar and returns the
 * select circle.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CommonAI.Zone;
using CommonAIClient.Unity.Utils;
using TianyuCommon.Plugins;

/// <summary>
/// A unit the game places in the scene itself, outside the zone (the NPCs of scene events and
/// stories): its model at a zone position, its name bar, the buffs the server shows on it and
/// the actor's nearness (like a zone NPC).
/// </summary>
public class CGUnit : AssetCellUnit, IUnit
{
    private const string SELECT_CIRCLE = "/res/effect/ef_marquee_blue.assetbundles";

    private readonly UnitInfo mInfo;
    private readonly float mX;
    private readonly float mY;
    private readonly float mDirection;
    private bool mNoticeNear;
    private BattleInfoBarU mInfoBar;
    private GameObject mSelectCircle;
    private bool mSelectCircleShown;
    private readonly List<int> mShowBuffs = new List<int>();

    public CGUnit(TianyuBattle battleScene, uint id, UnitInfo info, string name, float x, float y, float direction, byte force)
        : base(battleScene, string.Format("CG_{0}({1})", name, id))
    {
        ObjectID = id;
        Name = name;
        Force = force;
        mInfo = info;
        // This writes the name into the UnitInfo passed in, not into a copy; AddStoryObject passes
        // a clone, so templates stay untouched there.
        mInfo.Name = name;
        mX = x;
        mY = y;
        mDirection = direction;
    }

    public UnitInfo Info
    {
        get { return mInfo; }
    }

    public float X
    {
        get { return mX; }
    }

    public float Y
    {
        get { return mY; }
    }

    public byte Force { get; private set; }

    public bool NoticeNear
    {
        get { return mNoticeNear; }
        set { mNoticeNear = value; }
    }

    public override void OnCreate()
    {
        // A unit whose template has no FileName loads no model, so it never idles and never gets a
        // name bar.
        CorrectPosition();
        if (!string.IsNullOrEmpty(mInfo.FileName))
        {
            LoadModel(mInfo.FileName, Path.GetFileNameWithoutExtension(mInfo.FileName));
        }
        base.OnCreate();
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            SetLayer(TianyuCommon.Scene.TianyuRenderLayer.LAYER_3D_ACTOR);
            PlayAnim("n_idle", true, WrapMode.Loop);
            // The null check keeps a single bar if the model finishes loading more than once.
            if (mInfoBar == null)
            {
                mInfoBar = BattleInfoBarU.AddInfoBar(ObjectRoot.transform, new Vector3(0, mInfo.BodyHeight, 0));
                mInfoBar.SetName(Name);
            }
        }
    }

    /// <summary>Puts the unit on the ground at its place (again once the map is in).</summary>
    public void CorrectPosition()
    {
        if (BattleScene != null)
        {
            // The zone position is mapped at height 0 and then cast onto the navigation mesh, so
            // the unit stands on the ground.
            SetPosition(BattleScene.ZonePos2NavPos(mX, mY, 0).NavRayHit());
            // The direction is in radians and turned into a yaw with 90 degrees added: 0 gives a
            // yaw of 90, and π/2 gives 180.
            SetDirection(Quaternion.Euler(0, mDirection * Mathf.Rad2Deg + 90, 0));
        }
    }

    /// <summary>Tells the battle when the actor comes within the unit's talk range, or leaves it.</summary>
    public void SetNpcNear()
    {
        TianyuAIActor actor = Actor;
        TianyuUnitProperties props = mInfo.Properties as TianyuUnitProperties;
        float range = props != null ? props.NpcNearRange : 0;
        // With no TianyuUnitProperties, a range of 0, or an actor that is following, the unit is
        // never near. Example: a unit at (10, 10), an actor at (13, 14) and a range of 5 give a
        // distance of 5, which counts as near.
        bool near = actor != null && range > 0 && !actor.isFollow
            && Vector2.Distance(new Vector2(mX, mY), new Vector2(actor.X, actor.Y)) <= range;
        // Only a change reaches NearNpc, so the battle hears one call on entering and one on
        // leaving.
        if (near != mNoticeNear)
        {
            mNoticeNear = near;
            BattleScene.NearNpc(this, near);
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        if (BattleScene != null)
        {
            SetNpcNear();
        }
    }

    public void ShowBar(bool isShow)
    {
        if (mInfoBar != null)
        {
            mInfoBar.Visible = isShow;
        }
    }

    public void ShowUnit(bool isShow)
    {
        SetLayer(isShow ? TianyuCommon.Scene.TianyuRenderLayer.LAYER_3D_ACTOR : TianyuCommon.Scene.TianyuRenderLayer.LAYER_3D_HIDE);
        ShowBar(isShow);
    }

    public void ShowSelectCircle(bool isShow)
    {
        // The wish is stored first, so a circle that arrives later takes the latest shown state.
        mSelectCircleShown = isShow;
        if (mSelectCircle != null)
        {
            mSelectCircle.SetActive(isShow);
        }
        else if (isShow)
        {
            ResourceManager.ResourceMgr.Instance.RequestUnitInstance(SELECT_CIRCLE, delegate (string url, GameObject obj, object data)
            {
                if (obj == null)
                {
                    return;
                }
                // Two requests can be in flight before either answers; the later circle, or one
                // for a disposed unit, goes back to the resource manager.
                if (IsDisposed || mSelectCircle != null)
                {
                    ResourceManager.ResourceMgr.Instance.CollectUnitInstance(obj);
                    return;
                }
                mSelectCircle = obj;
                obj.transform.SetParent(ObjectRoot.transform);
                obj.transform.localPosition = Vector3.zero;
                obj.SetActive(mSelectCircleShown);
            }, null);
        }
    }

    /// <summary>A buff the game server shows on the unit: its binding effect plays while it lasts.</summary>
    public void AddShowBuff(int buffId)
    {
        if (mShowBuffs.Contains(buffId) || BattleScene == null || BattleScene.Battle == null)
        {
            return;
        }
        // The buff is recorded even when its template has no binding effect, so RemoveShowBuff
        // still finds it.
        mShowBuffs.Add(buffId);
        BuffTemplate buff = BattleScene.Battle.Templates.getBuff(buffId);
        if (buff != null && buff.BindingEffect != null)
        {
            AddBuffIDForCheckIsRepeat(buffId, PlayBuffEffect(buff.BindingEffect, ObjectID));
        }
    }

    public void RemoveShowBuff(int buffId)
    {
        if (mShowBuffs.Remove(buffId))
        {
            RemoveBuff(buffId);
        }
    }

    protected override void OnDispose()
    {
        // A unit the battle was told is near reports leaving before it goes.
        if (mNoticeNear && BattleScene != null)
        {
            mNoticeNear = false;
            BattleScene.NearNpc(this, false);
        }
        if (mInfoBar != null)
        {
            GameObject.Destroy(mInfoBar.gameObject);
            mInfoBar = null;
        }
        if (mSelectCircle != null)
        {
            ResourceManager.ResourceMgr.Instance.CollectUnitInstance(mSelectCircle);
            mSelectCircle = null;
        }
        base.OnDispose();
    }
}
