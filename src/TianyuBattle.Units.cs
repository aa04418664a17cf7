using System;
using System.Collections.Generic;
using UnityEngine;
using CommonAI.Zone;
using CommonAI.Zone.ZoneEditor;
using CommonAI.ZoneClient;
using CommonAIClient.Client;
using CommonLang;
using TianyuCommon.Plugins;
using Assets.Scripts.Setting;

public partial class TianyuBattle
{
    #region battle and scene

    public static TianyuBattle Instance
    {
        get { return gInstance; }
    }

    /// <summary>Whether a seek may start (GameSceneMgr stops seeks while a scene changes).</summary>
    public static bool CanSeek = true;

    public TianyuAIActor Actor
    {
        get { return mActor; }
    }

    public TianyuAIActor GetActor()
    {
        return mActor;
    }

    /// <summary>The battle that feeds the layer, while it lives.</summary>
    public AbstractBattle Battle
    {
        get { return mBattle != null && !mBattle.IsDisposed ? mBattle : null; }
    }

    public AbstractBattle GetClient()
    {
        return Battle;
    }

    public BattleLoader BattleLoader
    {
        get { return mBattleLoader; }
    }

    public SceneData SceneData
    {
        get { return mSceneData; }
    }

    public ZoneInfo Terrain
    {
        get { return mTerrain; }
    }

    /// <summary>The height the zone's y is measured from in the 3D scene (Unity z = TotalHeight - y).</summary>
    public float TotalHeight
    {
        get { return mTerrain != null ? mTerrain.TotalHeight : 0f; }
    }

    public bool IsDisposed
    {
        get { return mDisposed; }
    }

    /// <summary>A recorded battle played back.</summary>
    public bool IsReplay { get; set; }
    /// <summary>Watching another player's battle.</summary>
    public bool IsSee { get; set; }
    public ACTIONMODE ActorMode { get; set; }
    public SpeedUpType IsSpeedUp { get; set; }
    /// <summary>The unit the hero panel shows in a replay or while watching.</summary>
    public TianyuAIUnit ViewUnitLeft { get; set; }

    /// <summary>Debug drawing of the units' guard areas, body sizes and attack ranges.</summary>
    public bool ShowGuard { get; set; }
    public bool ShowAttack { get; set; }
    public bool ShowBodySize { get; set; }

    /// <summary>The layer is in and the actor has come (a replay has none).</summary>
    public bool IsReady()
    {
        return !mDisposed && mLayerInited && (mActor != null || IsReplay);
    }

    public TianyuSceneProperties.SceneType GetSceneType()
    {
        TianyuSceneProperties prop = mSceneData != null ? mSceneData.Properties as TianyuSceneProperties : null;
        return prop != null ? prop.mSceneType : TianyuSceneProperties.SceneType.Normal;
    }

    public Vector3 ZonePos2NavPos(float x, float y, float z)
    {
        return CommonAIClient.Unity.Utils.Extensions.ZonePos2NavPos(TotalHeight, x, y, z);
    }

    /// <summary>Starts or stops the travel speed-up of the next seeks.</summary>
    public void SetSpeedUp(bool speedUp)
    {
        IsSpeedUp = speedUp ? SpeedUpType.BEGIN : SpeedUpType.NONE;
        // The boost starts a tenth of the task distance away from where the seek began and ends as
        // near to the seek point.
        TianyuConfig cfg = TianyuBattleSystem.Instance.Templates.Templates.ExtConfig as TianyuConfig;
        float dis = cfg != null ? cfg.SPEEDUP_TASKDISTANCE / 10f : 3f;
        SpeedUpDis = dis;
        SpeedDownDis = dis;
    }

    /// <summary>The layer's events come to the battle's handlers.</summary>
    private void InitHandle()
    {
        ZoneLayer layer = mBattle.Layer;
        layer.LayerInit += Layer_LayerInit;
        layer.ObjectEnter += OnObjectEnter;
        layer.ObjectLeave += OnObjectLeave;
        layer.MessageReceived += Layer_MessageReceived;
        layer.LayerOver += OnLayerOver;
        layer.DecorationChanged += Layer_DecorationChanged;
    }

    private void RemoveHandle()
    {
        ZoneLayer layer = mBattle.Layer;
        layer.LayerInit -= Layer_LayerInit;
        layer.ObjectEnter -= OnObjectEnter;
        layer.ObjectLeave -= OnObjectLeave;
        layer.MessageReceived -= Layer_MessageReceived;
        layer.LayerOver -= OnLayerOver;
        layer.DecorationChanged -= Layer_DecorationChanged;
    }

    public void Dispose()
    {
        if (!mDisposed)
        {
            mDisposed = true;
            s_active_object_count.AddAndGet(-1);
            OnDispose();
        }
    }

    /// <summary>Takes every view out of the scene; the battle itself is the client's to dispose.</summary>
    protected virtual void OnDispose()
    {
        RemoveHandle();
        if (sceneTouchHandler != null)
        {
            sceneTouchHandler.OnUnitSelected -= OnUnitSelected;
            sceneTouchHandler.OnMapTouch -= OnMapTouch;
            sceneTouchHandler.OnPinchMoveEvent -= OnPinchMoveEvent;
            sceneTouchHandler.OnPinchEndEvent -= OnPinchEndEvent;
        }
        ClearTargetInfo();
        foreach (TianyuAICell cell in mBattleObjects.Values)
        {
            cell.Dispose();
        }
        mBattleObjects.Clear();
        foreach (CGUnit cg in mCGUnits.Values)
        {
            cg.Dispose();
        }
        mCGUnits.Clear();
        foreach (RemovedObject ro in mRemovedObjects)
        {
            ro.removedObject.Dispose();
        }
        mRemovedObjects.Clear();
        mActor = null;
        mNearNpcList.Clear();
        ShowSkillBuffUnit.Clear();
        ClearAllEditorUIEff();
        isLoadingClickEff = false;
        if (mClickTerrainEff != null)
        {
            ResourceManager.ResourceMgr.Instance.CollectUnitInstance(mClickTerrainEff);
            mClickTerrainEff = null;
        }
        DisposeEvent();
        if (gInstance == this)
        {
            gInstance = null;
        }
    }

    #endregion

    #region units

    /// <summary>
    /// Makes the view of a zone object that entered: the actor for the client's own unit, the
    /// unit's kind for the other units, and the views of items and spells.
    /// </summary>
    public void AddObject(ZoneObject obj)
    {
        TianyuAICell cell = null;
        if (obj is ZoneActor)
        {
            mActor = new TianyuAIActor(this, obj as ZoneActor);
            cell = mActor;
        }
        else if (obj is ZoneUnit)
        {
            ZoneUnit unit = obj as ZoneUnit;
            switch (unit.Info.UType)
            {
                case UnitInfo.UnitType.ACTOR:
                case UnitInfo.UnitType.Playable:
                    cell = new TianyuAIPlayer(this, unit);
                    break;
                case UnitInfo.UnitType.NPC:
                    cell = new TianyuAINPC(this, unit);
                    break;
                case UnitInfo.UnitType.Pet:
                    cell = new TianyuAIPet(this, unit);
                    break;
                case UnitInfo.UnitType.Summon:
                    cell = new TianyuAISummon(this, unit);
                    break;
                case UnitInfo.UnitType.Trigger:
                    cell = new TianyuAITrigger(this, unit);
                    break;
                case UnitInfo.UnitType.Building:
                    cell = new TianyuAIBuilding(this, unit);
                    break;
                default:
                    cell = new TianyuAIMonster(this, unit);
                    break;
            }
        }
        else if (obj is ZoneItem)
        {
            cell = new TianyuAIItem(this, obj as ZoneItem, OnItemFlyOver);
        }
        else if (obj is ZoneSpell)
        {
            cell = new TianyuAISpell(this, obj as ZoneSpell);
        }
        if (cell == null)
        {
            return;
        }
        // A unit entering again (the actor's unit once it is locked) replaces its old view.
        if (mBattleObjects.ContainsKey(obj.ObjectID))
        {
            RemoveBattleObject(obj.ObjectID);
        }
        mBattleObjects.Add(obj.ObjectID, cell);
        cell.OnCreate();

        TianyuAIUnit u = cell as TianyuAIUnit;
        if (u == null)
        {
            return;
        }
        if (u == mActor)
        {
            InitActorHud();
            DataMgr.Instance.RegionManager.BindActor(obj);
        }
        else if (u is TianyuAIPlayer && u.isMineTeamer)
        {
            u.OnHPChangetoLua += UpdateBlood;
            u.OnMPChangeLua += updatePVPmp;
        }
        if (IsCity && (u is TianyuAIActor || u is TianyuAINPC || u is TianyuAIPlayer))
        {
            MapUI.GetInstance().AddUnit(u);
        }
        DoAddUnit(u);
    }

    /// <summary>The hero panel follows the actor's values and buffs (teammates get them in Lua).</summary>
    private void InitActorHud()
    {
        HeroInfoHud hero = HudManager.Instance != null ? HudManager.Instance.HeroInfo : null;
        if (hero != null)
        {
            hero.InitUserInfo(mActor.HP, mActor.MaxHP, mActor.MP, mActor.MaxMP);
            mActor.OnHPChange += hero.SetUserHP;
            mActor.OnMPChange += hero.SetUserAnger;
            mActor.OnBuffAdd += hero.BuffAdd;
            mActor.OnBuffRemove += hero.BuffRemove;
        }
        mActor.OnHPChangetoLua += UpdateBlood;
        mActor.OnMPChangeLua += updatePVPmp;
    }

    /// <summary>A picked item has flown to its picker: its view goes.</summary>
    private void OnItemFlyOver(uint id)
    {
        RemoveBattleObject(id);
    }

    /// <summary>
    /// Takes a view out of the battle: a unit that must stay a while (a body) is kept among the
    /// removed objects until its delay is over.
    /// </summary>
    public void RemoveBattleObject(uint id)
    {
        TianyuAICell cell;
        if (!mBattleObjects.TryGetValue(id, out cell))
        {
            return;
        }
        mBattleObjects.RemoveByKey(id);
        if (cell == mActor)
        {
            mActor = null;
        }
        TianyuAIUnit unit = cell as TianyuAIUnit;
        if (unit != null)
        {
            if (unit == lastShowInfounit)
            {
                RemoveTargetInfo(unit);
            }
            if (mNearNpcList.Contains(unit))
            {
                NearNpc(unit, false);
            }
            if (ShowSkillBuffUnit.ContainsKey(id))
            {
                ShowSkillBuffUnit.RemoveByKey(id);
            }
            if (unit == mLastViewUnit)
            {
                mLastViewUnit = null;
            }
            if (unit == ViewUnitLeft)
            {
                ViewUnitLeft = null;
            }
        }
        MapUI.GetInstance().RemoveUnit(id);
        cell.OnRemoved();
        float delay = cell.DisposeDelayMS / 1000f;
        if (delay > 0)
        {
            mRemovedObjects.Add(new RemovedObject(cell, delay));
        }
        else
        {
            cell.Dispose();
        }
    }

    public TianyuAICell GetBattleObject(uint id)
    {
        TianyuAICell cell;
        mBattleObjects.TryGetValue(id, out cell);
        return cell;
    }

    /// <summary>Calls action on every view (on a copy, so it may remove them) until it returns false.</summary>
    public void LoopBattleObject(Func<TianyuAICell, bool> action)
    {
        foreach (TianyuAICell cell in new List<TianyuAICell>(mBattleObjects.Values))
        {
            if (!action(cell))
            {
                break;
            }
        }
    }

    /// <summary>The actor or the player with that id (a player's id is its PlayerUUID).</summary>
    public TianyuAIUnit GetPlayerOrActorByPlayerUUID(int playerId)
    {
        string uuid = playerId.ToString();
        foreach (TianyuAICell cell in mBattleObjects.Values)
        {
            if ((cell is TianyuAIPlayer || cell is TianyuAIActor) && (cell as TianyuAIUnit).PlayerUUID == uuid)
            {
                return cell as TianyuAIUnit;
            }
        }
        return null;
    }

    public TianyuAIUnit GetFirstBattleUnitByPlayerUUID(string uuid)
    {
        if (string.IsNullOrEmpty(uuid))
        {
            return null;
        }
        foreach (TianyuAICell cell in mBattleObjects.Values)
        {
            TianyuAIUnit unit = cell as TianyuAIUnit;
            if (unit != null && unit.PlayerUUID == uuid)
            {
                return unit;
            }
        }
        return null;
    }

    public TianyuAIUnit GetFirstBattleUnitByTemplate(uint templateId)
    {
        foreach (TianyuAICell cell in mBattleObjects.Values)
        {
            TianyuAIUnit unit = cell as TianyuAIUnit;
            if (unit != null && unit.TemplateID == templateId)
            {
                return unit;
            }
        }
        return null;
    }

    /// <summary>Units the game places itself (scene events); one with the same id is replaced.</summary>
    public void AddCGUnit(uint id, UnitInfo info, string name, float x, float y, float direction, byte force, bool showSpawnEffect)
    {
        RemoveCGUnit(id, false);
        CGUnit unit = new CGUnit(this, id, info, name, x, y, direction, force);
        mCGUnits.Add(id, unit);
        unit.OnCreate();
        if (showSpawnEffect && info.SpawnEffect != null)
        {
            unit.PlayEffect(info.SpawnEffect);
        }
    }

    public void RemoveCGUnit(uint id, bool showSpawnEffect)
    {
        CGUnit unit;
        if (mCGUnits.TryGetValue(id, out unit))
        {
            mCGUnits.RemoveByKey(id);
            if (mClickUnit == unit)
            {
                mClickUnit = null;
            }
            if (showSpawnEffect && unit.Info.SpawnEffect != null)
            {
                PlayEffectByDirection(unit.Info.SpawnEffect, new Vector2(unit.X, unit.Y), 0);
            }
            unit.Dispose();
        }
    }

    public CGUnit GetCGUnit(uint id)
    {
        CGUnit unit;
        mCGUnits.TryGetValue(id, out unit);
        return unit;
    }

    public void SetPetTalk(string content)
    {
        LoopBattleObject(delegate (TianyuAICell obj)
        {
            TianyuAIPet pet = obj as TianyuAIPet;
            if (pet != null && pet.IsSelfPet())
            {
                pet.AddBubbleTalkInfo(content, "0", 0, 3000, true);
                return false;
            }
            return true;
        });
    }

    public void SetPlayerTalk(int playerId, string content)
    {
        TianyuAIUnit unit = GetPlayerOrActorByPlayerUUID(playerId);
        if (unit != null)
        {
            unit.AddBubbleTalkInfo(content, "0", 0, 3000, true);
        }
    }

    public void SetAllPetVisible(bool show)
    {
        LoopBattleObject(delegate (TianyuAICell obj)
        {
            TianyuAIPet pet = obj as TianyuAIPet;
            if (pet != null)
            {
                pet.ShowUnit(show);
            }
            return true;
        });
    }

    /// <summary>Shows or hides the other players and their pets.</summary>
    public void HideIther(bool show)
    {
        ShowAllPlayer(show);
        LoopBattleObject(delegate (TianyuAICell obj)
        {
            TianyuAIPet pet = obj as TianyuAIPet;
            if (pet != null && !pet.IsSelfPet())
            {
                pet.ShowUnit(show);
            }
            return true;
        });
    }

    /// <summary>The unit the hero panel's camera follows while watching (its moves move the camera).</summary>
    public void SetUnitPositionChange(TianyuAIUnit unit)
    {
        if (unit == null)
        {
            return;
        }
        mLastViewUnit = unit;
        unit.OnPositonChange = OnViewUnitMove;
    }

    private void OnViewUnitMove(TianyuAIUnit unit)
    {
        CameraManager.Instance.CameraFocusUnit(unit);
    }

    /// <summary>Tells the watched unit's follower when it has moved (views update before this).</summary>
    private void UpdateChange()
    {
        TianyuAIUnit unit = mLastViewUnit as TianyuAIUnit;
        if (unit != null && !unit.IsDisposed && unit.OnPositonChange != null)
        {
            Vector2 pos = unit.ZonePos;
            if (pos != mLastViewUnitPos)
            {
                mLastViewUnitPos = pos;
                unit.OnPositonChange(unit);
            }
        }
    }

    private Vector2 mLastViewUnitPos;

    #endregion

    #region target panel

    /// <summary>The target panel shows the unit and follows its values and buffs.</summary>
    public void ShowTargetInfoUI(TianyuAIUnit unit)
    {
        if (unit == null || unit.IsDisposed || HudManager.Instance == null || HudManager.Instance.TargetInfo == null)
        {
            return;
        }
        if (unit == lastShowInfounit)
        {
            return;
        }
        RemoveTargetInfo(lastShowInfounit);
        lastShowInfounit = unit;
        TargetInfoHud info = HudManager.Instance.TargetInfo;
        string head = unit.VisibleInfo != null && !string.IsNullOrEmpty(unit.VisibleInfo.BaseInfo.HeadIcon)
            ? unit.VisibleInfo.BaseInfo.HeadIcon : (unit.Properties != null ? unit.Properties.HeadIcon : null);
        info.ChangeTarget(head, unit.ObjectName, unit.SyncInfo.Level, unit.HP, unit.MaxHP, unit.MP, unit.MaxMP, unit.Info.UType);
        unit.OnHPChange += info.SetHP;
        unit.OnMPChange += info.SetAnger;
        unit.OnBuffAdd += info.BuffAdd;
        unit.OnBuffRemove += info.BuffRemove;
        List<ZoneUnit.BuffState> buffs = new List<ZoneUnit.BuffState>();
        unit.GetBuffStatus(buffs);
        foreach (ZoneUnit.BuffState state in buffs)
        {
            if (state.Data != null)
            {
                info.BuffAdd(state.Data);
            }
        }
    }

    public void RemoveTargetInfo(TianyuAIUnit unit)
    {
        if (unit == null || unit != lastShowInfounit)
        {
            return;
        }
        lastShowInfounit = null;
        if (HudManager.Instance != null && HudManager.Instance.TargetInfo != null)
        {
            TargetInfoHud info = HudManager.Instance.TargetInfo;
            unit.OnHPChange -= info.SetHP;
            unit.OnMPChange -= info.SetAnger;
            unit.OnBuffAdd -= info.BuffAdd;
            unit.OnBuffRemove -= info.BuffRemove;
            info.RemoveTarget();
        }
    }

    public void ClearTargetInfo()
    {
        RemoveTargetInfo(lastShowInfounit);
    }

    public bool isTargetUnit(TianyuAIUnit unit)
    {
        return unit != null && unit == lastShowInfounit;
    }

    #endregion

    #region actor

    /// <summary>Whether the target stands within the skill's attack range (body to body).</summary>
    public bool InSkillRange(int skillId, TianyuAIUnit target)
    {
        if (mActor == null || target == null || Battle == null)
        {
            return false;
        }
        SkillTemplate skill = Battle.Templates.getSkill(skillId);
        if (skill == null)
        {
            return false;
        }
        float distance = Vector2.Distance(mActor.ZonePos, target.ZonePos) - mActor.Info.BodySize - target.Info.BodySize;
        return distance <= skill.AttackRange;
    }

    /// <summary>Launches a skill of the actor at its target (the skill asked for is then done).</summary>
    public void DoSkill(int skillId)
    {
        if (mActor == null || Battle == null)
        {
            return;
        }
        UnitLaunchSkillAction action = new UnitLaunchSkillAction(mActor.ObjectID, skillId, true, mActor.Target.TargetId, null);
        mActor.SendUnitLaunchSkill(action);
        mActor.CacheSkillID = -1;
    }

    /// <summary>
    /// A skill key: 0 the base attack, 1-4 the skill slots, 5 the roll skill. A skill for a target
    /// out of range makes the actor walk to it first (attack mode), the base attack goes on by
    /// itself.
    /// </summary>
    public void OnSkillKeyTouch(int index)
    {
        if (mActor == null || mActor.IsDead || !GetCanOperate())
        {
            return;
        }
        int skillId = -1;
        List<ZoneUnit.SkillState> states = new List<ZoneUnit.SkillState>();
        mActor.GetSkillStatus(states);
        foreach (ZoneUnit.SkillState state in states)
        {
            TianyuSkillProperties prop = state.Data.Properties as TianyuSkillProperties;
            bool roll = prop != null && prop.SkillType == GameSkill.TianyuSkillType.TST_ROLL;
            if (index == 5 ? roll : (!roll && getGuanZhanSkillIndex(mActor, state.Data.TemplateID) == index))
            {
                skillId = state.Data.TemplateID;
                break;
            }
        }
        if (skillId == -1)
        {
            return;
        }
        TianyuAIUnit target = mActor.Target.HasTarget() ? mActor.Target.Unit : null;
        if (index == 0)
        {
            mAutoSkillId = skillId;
        }
        if (target != null && index != 5 && !InSkillRange(skillId, target))
        {
            mActor.CacheSkillID = skillId;
            ActorMode = ACTIONMODE.ATTACKMODE;
            mAtkModeState = ATKMODESTATE.MOVE;
            return;
        }
        StopSeek();
        DoSkill(skillId);
    }

    private static readonly KeyCode[] gSkillKeys = { KeyCode.J, KeyCode.K, KeyCode.L, KeyCode.Semicolon, KeyCode.H, KeyCode.Tab, KeyCode.F };

    /// <summary>The keyboard's keys that went down this frame go to the key handler (J K L ; H the
    /// skill slots, F the roll).</summary>
    public void UpdateKeyboard()
    {
        foreach (KeyCode key in gSkillKeys)
        {
            if (Input.GetKeyDown(key))
            {
                OnKeyboardEvent(key);
            }
        }
    }

    /// <summary>The way finder tells that the actor's seek is over (arrived, or stopped).</summary>
    public void EndActorPosition(bool arrived)
    {
        if (ActorMode == ACTIONMODE.SEEKMODE)
        {
            ActorMode = ACTIONMODE.NORMALMODE;
        }
        // The walk stops only if the seek led it: a stick that stopped the seek goes on steering.
        if (mActor != null && mActor.IsAutoMoving)
        {
            mActor.SendUnitStopMove();
        }
        ShowSeekAnim(false);
        ShowClickTerrain(false);
        if (IsSpeedUp == SpeedUpType.UP)
        {
            SpeedUpover();
        }
        if (arrived)
        {
            CheckClickPos();
            SetClickPos(false);
            mSeekNpcId = 0;
        }
    }

    /// <summary>While the actor seeks, it walks toward the way finder's point, which tells when it is there.</summary>
    public void UpdateSeekWalk(TianyuAIActor actor)
    {
        if (ActorMode != ACTIONMODE.SEEKMODE || mMoveAgent == null || !mMoveAgent.IsActive || !CanSeek)
        {
            return;
        }
        Vector2 offset = mMoveAgent.Target - actor.ZonePos;
        if (offset != Vector2.zero)
        {
            actor.SendUnitAxis(offset.x, offset.y, true);
        }
        mMoveAgent.Update(actor.X, actor.Y);
    }

    /// <summary>The base request after the actor died: the dead panel, where the player chooses.</summary>
    public virtual void ActorDeadRequest()
    {
        StopSeek();
        if (HudManager.Instance != null && HudManager.Instance.SkillBar != null)
        {
            HudManager.Instance.SkillBar.ClearKeep();
        }
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            GotoUI.GotoUiWithTag(UITAG.GetTag("GameUiCommonDead"));
        }
    }

    public void HideDead()
    {
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("CloseUiByTag", UITAG.GetTag("GameUiCommonDead"));
        }
    }

    public virtual void GoMainCity()
    {
        GateMgr.Instance.EnterCity();
    }

    /// <summary>The dungeon's result: the result panel, and the kill camera on the unit that decided it.</summary>
    protected void FBWin(bool win, int unit)
    {
        HudManager.Instance.CloseHud.ShowResult(win);
        if (win && unit != 0)
        {
            CameraManager.Instance.BossKillCamera((uint)unit);
        }
    }

    #endregion

    #region rescue of teammates

    /// <summary>A teammate died and calls for help: its rescue button shows.</summary>
    public void NoticeDeadUnit(int playerId)
    {
        TianyuAIUnit unit = GetPlayerOrActorByPlayerUUID(playerId);
        if (unit != null && unit != mActor)
        {
            unit.ShowSOSButton(true);
        }
    }

    public void CancelAllSOS()
    {
        LoopBattleObject(delegate (TianyuAICell obj)
        {
            TianyuAIUnit unit = obj as TianyuAIUnit;
            if (unit != null)
            {
                unit.ShowSOSButton(false);
            }
            return true;
        });
    }

    /// <summary>The server accepted the actor's help: the actor rescues the teammate for a while.</summary>
    public void DoReliveTeamer(TianyuAIUnit unit)
    {
        isReliveTeamer = true;
        mReliveTeamerUnit = unit;
        mReliveTeamerTime = 0;
        StopSeek();
    }

    /// <summary>A rescue of that player was called off.</summary>
    public void ResetCacelRecusing(int playerId)
    {
        if (mReliveTeamerUnit != null && mReliveTeamerUnit.PlayerUUID == playerId.ToString())
        {
            isReliveTeamer = false;
            mReliveTeamerUnit = null;
        }
        TianyuAIUnit unit = GetPlayerOrActorByPlayerUUID(playerId);
        if (unit != null && mRescueEffectId != -1)
        {
            unit.StopEffectById(mRescueEffectId);
            mRescueEffectId = -1;
        }
    }

    public void UpdateReliveTime(int delta)
    {
        if (isReliveTeamer)
        {
            mReliveTeamerTime += delta / 1000f;
            if (mReliveTeamerTime >= mReliveTeamerTotalTime || mReliveTeamerUnit == null || mReliveTeamerUnit.IsDisposed)
            {
                isReliveTeamer = false;
                mReliveTeamerUnit = null;
                mReliveTeamerTime = 0;
            }
        }
    }

    #endregion

    #region quit, tips and countdowns

    /// <summary>The battle will be left in seconds (the tip tells the time left: {0} in text).</summary>
    public void InitQuit(string text, int seconds)
    {
        mQuitString = text;
        mQuitIndex = seconds;
        mQuitTimer = new TimeExpire<int>(seconds * 1000);
        ShowTip(0, true);
    }

    /// <summary>Counts the quit time down, tells the seconds left, and leaves the battle at the end.</summary>
    protected void ShowTip(int delta, bool refresh)
    {
        if (mQuitTimer == null)
        {
            return;
        }
        if (mQuitTimer.Update(delta))
        {
            mQuitTimer = null;
            HudManager.Instance.CloseHud.ShowCaiHongTip(null);
            if (DoQuit)
            {
                GateMgr.Instance.EnterCity();
            }
            return;
        }
        mQuitPassMS += delta;
        int left = mQuitIndex - mQuitPassMS / 1000;
        if (refresh || left != mQuitShown)
        {
            mQuitShown = left;
            HudManager.Instance.CloseHud.ShowCaiHongTip(string.Format(mQuitString, left));
        }
    }

    private int mQuitPassMS;
    private int mQuitShown = -1;

    /// <summary>
    /// A team tip of a script ("@teamtip:line:force:text"): line 1 is the upper tip, 2 the lower;
    /// force 0 tells everyone, else only that force. It fades in, stays and fades out.
    /// </summary>
    private void AddTeamTip(int line, int force, string text)
    {
        if (force != 0 && force != ActorForce())
        {
            return;
        }
        if (line == 1)
        {
            HudManager.Instance.CloseHud.ShowTeamTip_Up(text);
            showTip_Up = true;
            showTipStep_Up = 0;
        }
        else
        {
            HudManager.Instance.CloseHud.ShowTeamTip_Down(text);
            showTip_Down = true;
            showTipStep_Down = 0;
        }
    }

    /// <summary>The alpha of a tip shown for step seconds: fades in to TipSetp1, stays to TipSetp2, fades out to TipSetp3.</summary>
    private static float TeamTipAlpha(float step)
    {
        if (step < TipSetp1)
        {
            return step / TipSetp1;
        }
        if (step < TipSetp2)
        {
            return 1f;
        }
        return Mathf.Max(0f, (TipSetp3 - step) / (TipSetp3 - TipSetp2));
    }

    private void UpdateTeamTip_Up()
    {
        if (showTip_Up)
        {
            showTipStep_Up += Time.deltaTime;
            HudManager.Instance.CloseHud.ShowTeamTipAlpha_Up(TeamTipAlpha(showTipStep_Up));
            if (showTipStep_Up >= TipSetp3)
            {
                showTip_Up = false;
                HudManager.Instance.CloseHud.ShowTeamTip_Up(null);
            }
        }
    }

    private void UpdateTeamTip_Down()
    {
        if (showTip_Down)
        {
            showTipStep_Down += Time.deltaTime;
            HudManager.Instance.CloseHud.ShowTeamTipAlpha_Down(TeamTipAlpha(showTipStep_Down));
            if (showTipStep_Down >= TipSetp3)
            {
                showTip_Down = false;
                HudManager.Instance.CloseHud.ShowTeamTip_Down(null);
            }
        }
    }

    /// <summary>A team boss's time (milliseconds) runs down on the battle panel.</summary>
    private void ShowTeamTime(int timeMS)
    {
        TeamBossTime = timeMS;
        HudManager.Instance.CloseHud.ShowBossTime(timeMS);
    }

    private void UpdateTeamTime()
    {
        if (TeamBossTime > 0)
        {
            TeamBossTime = Mathf.Max(0, TeamBossTime - Time.deltaTime * 1000);
            HudManager.Instance.CloseHud.ShowBossTime((int)TeamBossTime);
        }
    }

    /// <summary>
    /// The scene's first countdown: the points named "countdowntime" (its first attribute the
    /// seconds) and "countdowntip" (its first attribute the text), counted from the zone's start.
    /// </summary>
    private void JudgeFirstCountDown(ZoneLayer layer)
    {
        if (mSceneData == null || !GameSceneMgr.Instance.isLoadingComplate)
        {
            return;
        }
        mIsJudgeFirstCountDown = false;
        int seconds = 0;
        string tip = string.Empty;
        foreach (PointData p in mSceneData.Points)
        {
            string value = p.Attributes != null && p.Attributes.Length > 0 ? p.Attributes[0] : null;
            if (p.Name == CountDownTime_String && value != null)
            {
                int.TryParse(value, out seconds);
            }
            else if (p.Name == CountDownTip_String && value != null)
            {
                tip = value;
            }
        }
        int left = seconds - TimeCount / 1000;
        if (seconds > 0 && left > 0)
        {
            CountDownMgr.Instance.ShowCountDown(tip, left);
        }
    }

    /// <summary>The zone sends the player to another scene (an offline zone: the game changes it here).</summary>
    private void ChangeScene(ChangeSceneEvent ev)
    {
        mChangeScene = ev;
        if (!TianyuNetManage.Instance.IsNet)
        {
            GameSceneMgr.Instance.ChangeSceneById(ev.SceneID, (int)DataMgr.Instance.UserData.mSceneType);
        }
    }

    /// <summary>Lua asks to walk to a point of the scene by its name (an NPC already near is talked to).</summary>
    private void OnRecvSeekPoint(string eventName, object[] args)
    {
        if (args == null || args.Length == 0 || args[0] == null || !mLayerInited)
        {
            return;
        }
        string pointName = args[0].ToString().Trim();
        if (IsNearNpcBySeekPoint(pointName))
        {
            IUnit npc = GetNearestNpcBySeekPoint(pointName);
            if (npc != null)
            {
                NpcTalkNew(npc, true);
                return;
            }
        }
        foreach (PointData p in mSceneData.Points)
        {
            if (p.Name.Trim() == pointName)
            {
                StartSeek(p.X, p.Y);
                return;
            }
        }
    }

    #endregion

    #region weapons

    /// <summary>
    /// The weapons of each weapon type and sex (once for all battles): the model of the type,
    /// bound to the right hand, a bow to the left.
    /// </summary>
    private static void WeaponDataInited()
    {
        if (gWeaponDataInited)
        {
            return;
        }
        gWeaponDataInited = true;
        foreach (TianyuUnitData.WeaponType type in Enum.GetValues(typeof(TianyuUnitData.WeaponType)))
        {
            FemaleWeaponList[type] = WeaponsOf("female", type);
            MaleWeaponList[type] = WeaponsOf("male", type);
        }
    }

    private static List<WeaponChangeList> WeaponsOf(string sex, TianyuUnitData.WeaponType type)
    {
        List<WeaponChangeList> list = new List<WeaponChangeList>();
        if (type != TianyuUnitData.WeaponType.Unarmed)
        {
            string bind = type == TianyuUnitData.WeaponType.Bow ? "lhand_buff" : "rhand_buff";
            list.Add(new WeaponChangeList(bind, "/res/unit/weapon/" + sex + "_" + type.ToString().ToLower() + ".assetbundles"));
        }
        return list;
    }

    #endregion

    public partial class ScriptCommand
    {
        /// <summary>
        /// Reads a script command "@method:arg:arg..." (numbers go to Parameter, the rest to
        /// Parameter_String); false for any other message.
        /// </summary>
        public bool InitMessage(string message)
        {
            if (string.IsNullOrEmpty(message) || !message.StartsWith(METHOD))
            {
                return false;
            }
            Clear();
            string[] parts = message.Substring(METHOD.Length).Split(':');
            Method = parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                int value;
                if (int.TryParse(parts[i], out value))
                {
                    Parameter.Add(value);
                }
                else
                {
                    Parameter_String.Add(parts[i]);
                }
            }
            return true;
        }

        public void Clear()
        {
            Method = null;
            Parameter.Clear();
            Parameter_String.Clear();
        }
    }
}
