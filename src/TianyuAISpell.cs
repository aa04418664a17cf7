/*
 * Shows a zone spell on the client. The constructor resolves the launcher unit, the target unit
 * and the ground target point, then queues the spell's model for loading. Once the model loads,
 * spawn effects, scale and visibility are applied. SyncState converts the spell's zone position to
 * a navmesh position and picks a height by motion type: hidden missiles ease a stored height
 * toward the target, cannons follow an arc from the launcher, and missiles take their height from
 * a MoveHelper built on first use. Line-shaped spells hook a DampingJoint between the launcher's
 * and the target's chest nodes, and lock-target events can replace the target that later height
 * calculations read.
 */
using UnityEngine;
using System;

using CommonAI;
using CommonAI.Zone;
using CommonAI.ZoneClient;
using TianyuCommon.Plugins;
using CommonAIClient;
using CommonAIClient.Unity;
using CommonAIClient.Unity.Battle;
using CommonAIClient.Unity.Utils;
using System.IO;

public class TianyuAISpell : TianyuAICell
{
    #region 属性
    /// <summary>
    /// The spell supplies every position, direction, launch height and template value that the
    /// methods below read.
    /// </summary>
    protected ZoneSpell ZSpell { get; set; }

    /// <summary>
    /// Resolved from the sender's and target's ObjectIDs, either may be null when no matching
    /// battle cell exists. TargetUnit is later replaced by lock-target events.
    /// </summary>
    private TianyuAICell LauncherUnit;
    private TianyuAICell TargetUnit;
    /// <summary>
    /// Last known launcher position, refreshed while the launcher is alive so arc calculations can
    /// go on after it is disposed. It stays Vector3.zero if the launcher was never seen alive.
    /// </summary>
    private Vector3 LauncherUnitPos;

    /// <summary>
    /// Stays Vector3.zero when the spell has no TargetPos. UpdateMissilePos treats zero as having
    /// no ground target.
    /// </summary>
    private Vector3 DefaultTargetPos;
    private Vector3 TargetPos;
    /// <summary>
    /// Holds the nav ground height under the model, added once per successful model load. It raises
    /// both arc formulas.
    /// </summary>
    private float AddHeight;

    private MoveHelper mMoveHelper;

    /// <summary>
    /// Keeps the requested visibility, so a ShowSpell call made before the model exists is still
    /// applied after loading.
    /// </summary>
    private bool isShow;

    /// <summary>
    /// Hidden missiles use this position: x and z follow the spell, while y is eased separately
    /// toward the target height.
    /// </summary>
    private Vector3 OrgPos;

    private bool IsLineToTargetOver = true;
    #endregion

    #region 构造
    public TianyuAISpell(TianyuBattle battleScene, ZoneSpell spl)
        : base(battleScene, spl, string.Format("SPELL_{0}({1})", spl.Info.Name, ((ZoneObject)spl).ObjectID)) {
        this.ZSpell = spl;
        this.isShow = true;
        if (this.ZSpell.Sender != null) {
            LauncherUnit = BattleScene.GetBattleObject(ZSpell.Sender.ObjectID) as TianyuAICell;
        }
        if (this.ZSpell.Target != null) {
            TargetUnit = BattleScene.GetBattleObject(((ZoneObject)this.ZSpell.Target).ObjectID) as TianyuAICell;
        }

        if (spl.TargetPos != null) {
            DefaultTargetPos = BattleScene.ZonePos2NavPos(spl.TargetPos.x, spl.TargetPos.y, 0);
        }

        // A load is queued only when the template names a model file, so without one the post-load
        // setup never runs.
        if (!string.IsNullOrEmpty(this.ZSpell.Info.FileName)) {
            LoadTask loadTask = this.AddQueueLoad(true);
            loadTask.AddLoad(this.ZSpell.Info.FileName, Path.GetFileNameWithoutExtension(this.ZSpell.Info.FileName), (success, aoe) => {
                this.OnModelLoaded(success, aoe);
            });
        }
    }
    #endregion

    #region 模型加载
    /// <summary>
    /// Left empty because the constructor already queues the model load.
    /// </summary>
    protected override void Load() {
    }

    private void OnModelLoaded(bool succ, AssetObjectExt aoe) {
        // The spell may be disposed while its asset loads; the asset is then unloaded instead of
        // being attached.
        if (IsDisposed) {
            BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
            return;
        }
        OnLoadModelFinish(succ, aoe);
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe) {
        base.OnLoadModelFinish(success, aoe);
        if (success) {
            if (this.ZSpell.Info.BodyShape == CommonAI.Zone.SpellTemplate.Shape.Line) {
                lineToTargetUpdate();
            }

            // Sets the starting height of hidden missiles to the launch height, so the first
            // SyncState eases from there.
            if (this.ZSpell.Info.MType == CommonAI.Zone.SpellTemplate.MotionType.HiddenMissile) {
                Vector3 tmpPos = BattleScene.ZonePos2NavPos(ZSpell.X, ZSpell.Y, ZSpell.Z);
                tmpPos.y += ZSpell.LaunchHeight;

                OrgPos = tmpPos;
            }
            // This runs before AddHeight is increased, so the first placement does not include the
            // ground height found below.
            SyncState();
            AddHeight += aoe.gameObject.Position().NavRayHit().y;

            if ((this.ZSpell.Info.FileNameSpawn != null) && !string.IsNullOrEmpty(this.ZSpell.Info.FileNameSpawn)) {
                LaunchEffect le = new LaunchEffect();
                le.Name = this.ZSpell.Info.FileNameSpawn;

                PlayEffect(le, this.ObjectID);
            }

            if (ZSpell.Info.FileBodyScale != 0) {
                aoe.gameObject.transform.localScale = new Vector3(ZSpell.Info.FileBodyScale, ZSpell.Info.FileBodyScale, ZSpell.Info.FileBodyScale);
            }

            ShowSpell(isShow);
        }
    }

    public void ShowSpell(bool _isShow) {
        this.isShow = _isShow;
        if (ObjectRoot != null) {
            // Puts ObjectRoot on layer 8 when shown and layer 11 when hidden.
            UIDepthUnit.SetLayer(ObjectRoot, isShow ? 8 : 11);
        }
    }

    protected override void RegistAllObjectEvent() {
        this.RegistObjectEvent<UnitEffectEvent>(this.ObjectEvent_UnitEffectEvent);
        this.RegistObjectEvent<SpellLockTargetEvent>(this.ObjectEvent_SpellLockTargetEvent);
    }

    protected virtual void ObjectEvent_UnitEffectEvent(UnitEffectEvent ev) {
        if (ObjectRoot != null) {
            // The effect position is taken from zone coordinates before SyncState moves the model.
            Vector2 charPos = new Vector2(ZSpell.X, ZSpell.Y);
            SyncState();
            BattleScene.playEffect(ev.effect, this, charPos, false);
        }
    }

    protected virtual void ObjectEvent_SpellLockTargetEvent(SpellLockTargetEvent ev) {
        this.TargetUnit = BattleScene.GetBattleObject(ev.target_obj_id) as TianyuAICell;
    }
    #endregion

    /// <summary>
    /// The start point is the spell position snapped to the nav ground, raised by the launch
    /// height. With a target unit, its chest node transform is also passed, so the helper can
    /// follow a moving target instead of the fixed DefaultTargetPos.
    /// </summary>
    private void InitMissileMoveHelper() {
        Vector3 pos = BattleScene.ZonePos2NavPos(ZSpell.X, ZSpell.Y, ZSpell.Z);
        pos = pos.NavRayHit();
        pos.y += ZSpell.LaunchHeight;

        mMoveHelper = new MoveHelper();
        if (TargetUnit == null) {
            mMoveHelper.Init(pos, this.DefaultTargetPos, null, ZSpell.Info.MSpeedSEC);
        }
        else {
            Transform targetTrans = TargetUnit.GetDummyNode("chest_buff").transform;
            mMoveHelper.Init(pos, targetTrans.transform.position, targetTrans, ZSpell.Info.MSpeedSEC);
        }
    }

    private void lineToTargetUpdate() {
        // The render unit is hidden while either end is missing or disposed. SyncState calls this
        // again each time, so the line reappears if both ends become valid.
        if ((LauncherUnit == null) || (TargetUnit == null) || LauncherUnit.IsDisposed || TargetUnit.IsDisposed) {
            RUnit.activeSelf = false;
            return;
        }

        Transform launcherNode = LauncherUnit.GetDummyNode("chest_buff").transform;
        Transform targetNode = TargetUnit.GetDummyNode("chest_buff").transform;
        // The line is drawn only by a DampingJoint found in the model; IsLineToTargetOver is
        // cleared only when one exists.
        DampingJoint dj = ObjectRoot.transform.GetComponentInChildren<DampingJoint>();
        if (dj != null) {
            dj.Hook(launcherNode, targetNode);
            RUnit.activeSelf = true;
            IsLineToTargetOver = false;
        }

        RUnit.activeSelf = true;
    }

    protected override void SyncState() {
        // Before the model loads, or after disposal, there is nothing to move.
        if (IsDisposed || ObjectRoot == null) {
            return;
        }

        if (this.ZSpell.Info.BodyShape == CommonAI.Zone.SpellTemplate.Shape.Line) {
            lineToTargetUpdate();
        }
        Vector3 pos = Position;
        Vector3 newPos = BattleScene.ZonePos2NavPos(ZSpell.X, ZSpell.Y, ZSpell.Z);

        // Hidden missile: x and z are copied into OrgPos while y keeps OrgPos.y. UpdateMissilePos
        // with seeking on moves OrgPos.y, and the final position is OrgPos. The value it returns
        // is not used.
        if (ZSpell.Info.MType == CommonAI.Zone.SpellTemplate.MotionType.HiddenMissile) {
            newPos = newPos.NavRayHit();

            OrgPos.x = newPos.x;
            newPos.y = OrgPos.y;
            OrgPos.z = newPos.z;

            UpdateMissilePos(newPos, true);
            SetDirection(Quaternion.Euler(0, ((ZoneObject)ZSpell).Direction * Mathf.Rad2Deg + 90, (OrgPos.y - newPos.y) * Mathf.Rad2Deg));
            pos = OrgPos;
        }
        else {
            newPos = newPos.NavRayHit();
            newPos.y += ZSpell.LaunchHeight;
            pos = newPos;

            SetDirection(Quaternion.Euler(0, ((ZoneObject)ZSpell).Direction * Mathf.Rad2Deg + 90, 0));

            // Cannons replace y with the arc height; missiles position themselves and return
            // early, skipping the SetPosition below.
            switch (ZSpell.Info.MType) {
                case CommonAI.Zone.SpellTemplate.MotionType.Cannon:
                    pos.y = UpdateCannonPos(newPos);
                    break;
                case CommonAI.Zone.SpellTemplate.MotionType.Missile:
                    UpdateMissilePos2(newPos);
                    return;
                case CommonAI.Zone.SpellTemplate.MotionType.HiddenMissile:
                    break;
            }
        }
        SetPosition(pos, 0);
    }

    protected override void OnDispose() {
        LauncherUnit = null;
        TargetUnit = null;

        base.OnDispose();
    }

    /// <summary>
    /// The missile takes x and z from the zone position and only y from the MoveHelper. It turns to
    /// face the target transform when it is tracking a unit.
    /// </summary>
    private void UpdateMissilePos2(Vector3 pos) {
        if (mMoveHelper == null) {
            InitMissileMoveHelper();
        }
        if (mMoveHelper != null) {
            pos.y = mMoveHelper.Update().y;
            SetPosition(pos, 0);
            if (mMoveHelper.EndTrans != null) {
                ObjectRoot.LookAt(mMoveHelper.EndTrans);
            }
        }
    }

    /// <summary>
    /// 更新抛物线法术的Y坐标
    /// </summary>
    /// <returns></returns>
    private float UpdateMissilePos(Vector3 curPos, bool isSeek = false) {
        // The target is chosen in this order: a live target unit, then the missile's own position
        // when there is no ground target, then the ground target.
        if (TargetUnit != null && !TargetUnit.IsDisposed) {
            TargetPos = TargetUnit.Position;
        }
        else if (DefaultTargetPos == Vector3.zero) {
            TargetPos = OrgPos;
        }
        else {
            TargetPos = DefaultTargetPos;
        }

        float dist = 0f;
        if (LauncherUnit != null && !LauncherUnit.IsDisposed) {
            dist = Vector3.Distance(LauncherUnit.Position, TargetPos);
            LauncherUnitPos = LauncherUnit.Position;
        }
        else {
            dist = Vector3.Distance(LauncherUnitPos, TargetPos);
        }

        // When the launcher and target are at the same point, the current height is returned,
        // which avoids dividing by zero below.
        if (dist == 0) {
            return curPos.y;
        }

        float travelled = 0f;
        if (LauncherUnit != null && !LauncherUnit.IsDisposed) {
            travelled = Vector3.Distance(LauncherUnit.Position, curPos);
            LauncherUnitPos = LauncherUnit.Position;
        }
        else {
            travelled = Vector3.Distance(LauncherUnitPos, curPos);
        }
        // v is the share of the path still to go: 1 at the launcher and 0 at the target. For
        // example, dist 10 and travelled 4 give v = 0.6.
        float v = Mathf.Clamp01(1 - travelled / dist);
        float ty = 0;
        if (TargetUnit != null && !TargetUnit.IsDisposed) {
            ty = curPos.y;

            GameObject gTargetNode = TargetUnit.GetDummyNode("chest_buff").gameObject;
            if (gTargetNode != null && isSeek) {
                ty = gTargetNode.transform.position.y;
            }
        }
        else {
            ty = TargetPos.y + ZSpell.LaunchHeight;
        }

        // Seeking with a ground target moves OrgPos.y toward the target height by MSpeedSEC *
        // deltaTime per call without passing it. Values are rounded to two decimals. For example,
        // OrgPos.y 1.00, target 1.50, speed 10 and delta 0.02 give 1.20.
        if (isSeek && DefaultTargetPos != Vector3.zero)
        {
            TargetPos.y = ty;
            TargetPos.y = (float)Math.Round(TargetPos.y, 2);
            OrgPos.y = (float)Math.Round(OrgPos.y, 2);

            if (TargetPos.y - OrgPos.y > 0)
            {
                OrgPos.y += Time.deltaTime * ZSpell.Info.MSpeedSEC;
                if(TargetPos.y - OrgPos.y < 0)
                {
                    OrgPos.y = TargetPos.y;
                }
            }
            else if (TargetPos.y - OrgPos.y < 0)
            {
                OrgPos.y -= Time.deltaTime * ZSpell.Info.MSpeedSEC;
                if (TargetPos.y - OrgPos.y > 0)
                {
                    OrgPos.y = TargetPos.y;
                }
            }
            OrgPos.y = (float)Math.Round(OrgPos.y, 2);

            return OrgPos.y;
        }

        // sin((1 - v)π) is 0 at both ends and 1 halfway. For example, LaunchHeight 1,
        // ParabolaHeight 2, v 0.5, AddHeight 0 and ty 0 give 0.5 + 2 = 2.5.
        if (ZSpell.Info.ParabolaHeight != 0) {
            float qx = Mathf.Sin((1 - v) * Mathf.PI);
            return ZSpell.LaunchHeight * v + qx * ZSpell.Info.ParabolaHeight + AddHeight + ty;
        }
        else {
            return ty;
        }
    }

    /// <summary>
    /// 更新炮弹型SPELL的Y坐标
    /// </summary>
    /// <param name="curPos"></param>
    /// <returns></returns>
    private float UpdateCannonPos(Vector3 curPos) {
        // Cannons aim only at the ground target. Without a launcher, the spell keeps its current
        // height.
        TargetPos = DefaultTargetPos;
        if (LauncherUnit != null) {
        }
        else {
            return curPos.y;
        }

        float dist = 0f;
        // A disposed launcher leaves dist at 0, so the current height is returned.
        if (LauncherUnit != null && !LauncherUnit.IsDisposed) {
            dist = Vector3.Distance(LauncherUnit.Position, TargetPos);
        }

        if (dist == 0) {
            return curPos.y;
        }

        float travelled = Vector3.Distance(LauncherUnit.Position, curPos);
        float v = Mathf.Clamp01(1 - travelled / dist);
        // The same arc as missiles but with no target height added. Without ParabolaHeight, the
        // height drops linearly from LaunchHeight to 0; for example, LaunchHeight 2 and v 0.25
        // give 0.5 + AddHeight.
        if (ZSpell.Info.ParabolaHeight != 0) {
            float qx = Mathf.Sin((1 - v) * Mathf.PI);
            return ZSpell.LaunchHeight * v + qx * ZSpell.Info.ParabolaHeight + AddHeight;
        }
        else {
            return ZSpell.LaunchHeight * v + AddHeight;
        }
    }

    public override void UpdateDebugBody() {
        if (RUnit != null && this.ObjectRoot != null) {
            GLGizmos.DrawSphere(this.Position, ZSpell.Info.BodySize, Color.white);
        }
    }
}
