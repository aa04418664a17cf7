/*
 * Drives the client side of a zone battle. Layer callbacks cache the terrain and scene data, then
 * build the loader, decorations, move agent and drop settings, and clear HUD state when the layer
 * ends. Incoming layer messages go either to a zone-event handler looked up by message type or to
 * the battle object named in an object event, and are dropped once the battle is over or disposed.
 * Update turns seconds into milliseconds and runs client, actor, unit, HUD tweening, combo and
 * skill-bar work in a fixed order; PauseUpdate keeps units ticking while paused. Battle objects,
 * CG units and a delayed-removal list are shared by both paths, and skill-bar helpers map skill
 * template IDs to HUD slots for the player or an observed unit.
 */
using System.Collections.Generic;
using TianyuCommon;
using TianyuCommon.Message;
using System;
using CommonAI;
using CommonAIClient.Client;
using CommonAIClient.Unity.Utils;
using CommonAI.Zone;
using CommonAI.Zone.ZoneEditor;
using CommonAI.ZoneClient;
using CommonLang.Protocol;
using CommonLang;
using UnityEngine;
using UnityEngine.UI;
using CommonUnity3D.MFUnity.LoadUtil;
using CommonUnity3D.MFUnity;
using ObjectEvent = CommonAI.Zone.ObjectEvent;
using Object = UnityEngine.Object;
using TianyuCommon.Plugins;
using Assets.Scripts.Setting;

public partial class TianyuBattle
{
    #region battle

    #region inner methods

    /// <summary>
    /// Caches the layer's terrain and scene data first, because the region manager, the
    /// BattleLoader and OnLayerInit all read mSceneData. The loader is given OnMapInited so that
    /// units and decorations can be snapped to the map once loading finishes.
    /// </summary>
    private void Layer_LayerInit(CommonAI.ZoneClient.ZoneLayer layer)
    {
        mLayerInited = true;
        mTerrain = layer.Terrain;
        mSceneData = layer.Data;
        //logic dateManager
        DataMgr.Instance.RegionManager.Init(mSceneData);
        mBattleLoader = new BattleLoader(UserDatas.SceneID, UserDatas.ActorTemplateID, mSceneData);
        mBattleLoader.OnMapInited = OnMapInited;
        OnLayerInit(layer);
    }

    /// <summary>
    /// Called through BattleLoader.OnMapInited once the map is loaded, and does nothing if the
    /// battle was disposed in the meantime. It re-snaps every CG unit and the decorations onto the
    /// loaded terrain, then asks the asset-bundle manager to unload unused assets.
    /// </summary>
    protected virtual void OnMapInited()
    {
        if (!IsDisposed)
        {
            foreach (var kv in mCGUnits)
            {
                kv.Value.CorrectPosition();
            }
            if (mDecoMgr != null) mDecoMgr.CorrectPos();
            MFUnityAssetBundleManager.GetInstance().UnloadUnusedAssets();
        }
    }


    /// <summary>
    /// Builds the per-layer helpers in order. It creates the decoration manager, reads the
    /// hit-count flag from the scene properties and sets up the small map and full map only in city
    /// scenes. It then creates the move agent, resets the over state, applies the drop settings
    /// that match this scene type, and finally checks the first countdown.
    /// </summary>
    protected virtual void OnLayerInit(CommonAI.ZoneClient.ZoneLayer layer)
    {
        mDecoMgr = new DecorationMgr(mBattle.Layer.Data);
        var sceneProp = mSceneData.Properties as TianyuSceneProperties;
        ShowHitCount = sceneProp.ShowHitCount;
        Debugger.Log("[OnLayerInit]");
        if (IsCity)
        {
            float r = Time.realtimeSinceStartup;
            HudManager.Instance.SmallMap.InitSmallMap(mSceneData, DataMgr.Instance.RegionManager);
            MapUI.GetInstance().InitMap(mSceneData, DataMgr.Instance.RegionManager);
        }
        // The move agent is keyed by the scene template ID and reports positions back through
        // EndActorPosition.
        mMoveAgent = new MoveAgent(mSceneData.TemplateID, new MoveAgent.UpdateAction(EndActorPosition));
        // OverBattle is called with false here and with true in OnLayerOver, so it brackets the
        // start and end of each layer.
        OverBattle(false);
        var c = TianyuBattleSystem.Instance.Templates.Templates.ExtConfig as TianyuConfig;
        // The loop does not stop at the first match, so if several drop configs share this scene
        // type, the last one in the list sets the durations and adsorption distances.
        if (sceneProp != null && c.SceneDropConfigList != null)
        {
            foreach (var scd in c.SceneDropConfigList)
            {
                if (sceneProp.mSceneType == scd.mSceneType)
                {
                    ItemDropUnitManager.Instance.SceneItemDropDuration = scd.mSceneItemDropDuration;
                    ItemDropUnitManager.Instance.SceneMoneyDropDuration = scd.mSceneMoneyDropDuration;
                    ItemDropUnitManager.Instance.SceneItemAdsorptionDistance = scd.mSceneItemAdsorptionDistance;
                    ItemDropUnitManager.Instance.SceneMoneyAdsorptionDistance = scd.mSceneMoneyAdsorptionDistance;
                }
            }
        }
        DoJudgeFirstCountDown();
    }

    /// <summary>
    /// Clears the HUD tips and pet display and turns off the actor's guard before OverBattle(true)
    /// marks the battle as finished.
    /// </summary>
    protected virtual void OnLayerOver(CommonAI.ZoneClient.ZoneLayer layer, bool win, string msg)
    {
        Debugger.Log("[OnLayerOver]");
        BattleHongPingMgr.Instance.Clear();
        HudManager.Instance.CloseHud.ClearTip();
        ShowAllPet(false);
        if (Actor != null) Actor.SendUnitGuard(false);
        OverBattle(true);
    }

    /// <summary>
    /// Objects that enter after the battle is over are ignored, so no new cells are created during
    /// teardown.
    /// </summary>
    protected virtual void OnObjectEnter(CommonAI.ZoneClient.ZoneLayer layer, CommonAI.ZoneClient.ZoneObject obj)
    {
        if (!mIsOver)
            AddObject(obj);
    }

    /// <summary>
    /// Leaving objects are removed by ID whether or not the battle is over, so cleanup still
    /// happens after OnLayerOver.
    /// </summary>
    protected virtual void OnObjectLeave(CommonAI.ZoneClient.ZoneLayer layer, CommonAI.ZoneClient.ZoneObject obj)
    {
        RemoveBattleObject(obj.ObjectID);
    }

    /// <summary>
    /// Messages are discarded with an error log if the battle is disposed, and silently if the
    /// battle is over. Messages that are not zone or object events are ignored.
    /// </summary>
    protected virtual void Layer_MessageReceived(CommonAI.ZoneClient.ZoneLayer layer, IMessage msg)
    {
        if (mBattle.IsDisposed)
        {
            Debug.LogError("mBattle.IsDisposed!");
            return;
        }

        if (mIsOver)
        {
            return;
        }
        if (msg is CommonAI.Zone.Event)
        {
            if (msg is CommonAI.Zone.ZoneEvent)
            {
                Action<ZoneEvent> handler;
                // The lookup uses the exact runtime type, so a subclass of a registered event type
                // finds no handler unless it is registered itself.
                if (mZoneEvens.TryGetValue(msg.GetType(), out handler))
                {
                    handler(msg as ZoneEvent);
                }
            }
            else if (msg is CommonAI.Zone.ObjectEvent)
            {
                ObjectEvent evt = msg as ObjectEvent;
                // Every object event goes to the unit-independent handler first; the owning cell
                // only receives it if its object ID is still in mBattleObjects.
                DoObjectEvent_unitary(evt);
                TianyuAICell cell;
                if (mBattleObjects.TryGetValue(evt.object_id, out cell))
                {
                    cell.DoObjectEvent(evt);
                }
            }
        }
    }

    protected void Layer_DecorationChanged(CommonAI.ZoneClient.ZoneLayer layer, CommonAI.ZoneClient.ZoneEditorDecoration ed)
    {
        DoDecorationChanged(ed);
        Debugger.Log("Layer_DecorationChanged");
    }

    #endregion

    /// <summary>
    /// Empty hooks for subclasses to override; the base ClearUI only hides the countdown.
    /// </summary>
    public virtual void InitUI() { }
    public virtual void HideUI(bool hide) { }
    public virtual void ClearUI() { CountDownMgr.Instance.HideCountDown(); }

    public virtual void RequestScore(bool over = false, int winforce = 0) { }
    public virtual void Rebirth(int type) { }

    public virtual void NetUpdate() { }

    #endregion

    /// <summary>
    /// Entry point for paused frames. It refuses to run after disposal and passes the frame time in
    /// seconds.
    /// </summary>
    public void PauseUpdate(float deltaTime)
    {
        if (mDisposed)
        {
            Debug.LogError("this.Disposed!");
            return;
        }

        OnPauseUpdate(deltaTime);
    }

    /// <summary>
    /// Paused frames still call PauseUpdate on every battle cell and CG unit, and still age the
    /// delayed-removal list, so removed objects finish and are disposed during a pause.
    /// </summary>
    protected virtual void OnPauseUpdate(float deltaTime)
    {
        foreach (var cell in mBattleObjects)
        {
            cell.Value.PauseUpdate(deltaTime);
        }
        foreach (var cgunit in mCGUnits)
        {
            cgunit.Value.PauseUpdate(deltaTime);
        }
        // The list is walked backwards so that RemoveAt(i) does not shift entries that have not
        // been visited yet. An entry is disposed on the frame its delayTime, after this frame's
        // delta is subtracted, reaches zero or below.
        for (int i = mRemovedObjects.Count - 1; i >= 0; i--)
        {
            var ro = mRemovedObjects[i];
            ro.removedObject.Update(deltaTime);
            ro.delayTime -= deltaTime;
            ro.removedObject.Update(deltaTime);
            if (ro.delayTime <= 0)
            {
                mRemovedObjects.RemoveAt(i);
                ro.removedObject.Dispose();
            }
        }
    }

    /// <summary>
    /// Converts seconds to whole milliseconds by truncation, for example 0.0167 s becomes 16 ms, so
    /// OnUpdate's later divisions by 1000 work on the truncated value.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (mDisposed)
        {
            Debug.LogError("this.Disposed!");
            return;
        }
        OnUpdate((int)(deltaTime * 1000f));
    }

    /// <summary>
    /// Runs one frame in a fixed order. Observer and target searches run only after scene loading
    /// completes, and observer mode updates the client and the observed skill cooldowns before
    /// anything else. The speed-up state machine runs next, then a paused frame returns early;
    /// otherwise units, regions, drops and HUD panels are updated.
    /// </summary>
    protected virtual void OnUpdate(int delta)
    {
        float seconds = delta / 1000f;
        if (GameSceneMgr.Instance.isLoadingComplate && doSearchObserver)
        {
            SetObserverView();
        }
        if (GameSceneMgr.Instance.isLoadingComplate && doSerchTagert)
        {
            // TagertId works as a switch: -1 calls AddTiantiTarget, -2 skips the search, and any
            // other value is searched together with TagertId2.
            if (TagertId == -1)
            {
                AddTiantiTarget();
            }
            else if (TagertId != -2)
            {
                serchTarget(TagertId, TagertId2);
            }
        }
        if (doObserver)
        {
            UpdateClient(delta);
            updateGuanZhanSkillCd();
        }
        // The speed-up moves from BEGIN to UP once the actor is at least SpeedUpDis from
        // SeekOrgPoint. With SpeedUpDis 5 and an origin of (10,10), an actor at (13,14) is exactly
        // 5 away and triggers the AutoMoveSpeedUp action. A zero origin disables the check.
        if (IsSpeedUp == SpeedUpType.BEGIN && Battle != null && Actor != null)
        {
            Vector2 temp = new Vector2(Actor.X, Actor.Y);
            if (SeekOrgPoint != Vector2.zero && Vector2.Distance(temp, SeekOrgPoint) >= SpeedUpDis)
            {
                Debugger.Log("AutoMoveSpeedUp");
                Battle.Actor.SendAction(new AutoMoveSpeedUp(Actor.ObjectID, AutoMoveSpeedUp.MoveSpeedState.Up));
                IsSpeedUp = SpeedUpType.UP;
            }
        }
        // While in UP, reaching within SpeedDownDis of a non-zero SeekPoint ends the speed-up
        // through SpeedUpover.
        if (IsSpeedUp == SpeedUpType.UP && Battle != null && Battle.Actor != null)
        {
            Vector2 temp = new Vector2(Actor.X, Actor.Y);
            if (SeekPoint != Vector2.zero && Vector2.Distance(temp, SeekPoint) <= SpeedDownDis)
            {
                SpeedUpover();
            }
        }
        // While paused only the local actor is advanced, in seconds; client, units and all HUD
        // updates below are skipped.
        if (mIsPause)
        {
            if (Actor != null)
                Actor.Update(seconds);
            return;
        }
        // In observer mode the client was already updated above, so it is not repeated here, and
        // the local actor logic is skipped.
        if (!doObserver)
        {
            UpdateClient(delta);
            UpdateActor(delta);
        }
        UpdateUnits(seconds);

        // Units still update without a Battle, but the region manager, drops and HUD refreshes
        // below need one.
        if (Battle == null)
            return;
        DataMgr.Instance.RegionManager.Update();
        CheckDropItem(delta);

        if (HudManager.Instance.SkillBar != null)
            HudManager.Instance.SkillBar.keepClick();
        if (!ProjectSetting.IsStartWithBattleRun && HudManager.Instance.JinDuHud != null)
        {
            HudManager.Instance.JinDuHud.Update(delta);
        }
        UpdateHP(delta);
        UpdateCombo(delta);
        UpdateReliveTime(delta);
        // During replay the hero panel shows buffs of ViewUnitLeft instead of the player's actor.
        if (IsReplay && ViewUnitLeft != null)
        {
            if (HudManager.Instance.HeroInfo != null)
                HudManager.Instance.HeroInfo.BuffUpdate(ViewUnitLeft);
        }
        else
        {
            if (HudManager.Instance.HeroInfo != null)
                HudManager.Instance.HeroInfo.BuffUpdate(Actor);
        }
        if (HudManager.Instance.HeroInfo != null)
            HudManager.Instance.HeroInfo.Update(delta / 1000f);
        if (HudManager.Instance.MainMenuInfo != null)
            HudManager.Instance.MainMenuInfo.Update(delta / 1000f);
        if (HudManager.Instance.TargetInfo != null)
        {
            HudManager.Instance.TargetInfo.BuffUpdate(lastShowInfounit);
            HudManager.Instance.TargetInfo.UpdateHpEff(delta);
        }
        if (IsCity)
        {
            if (HudManager.Instance.SmallMap != null)
                HudManager.Instance.SmallMap.Update(delta / 1000f);
            MapUI.GetInstance().Update(delta / 1000f);
        }
        updateDream(delta / 1000f);

        UpdateFirstEntrySceneCamera(delta / 1000f);
        UpdateTalkBtnClickTime(delta);
        UpdateDelayRocker(delta);
        UpdateChange();
        UpdateEditorUIEff(delta);
    }
    /// <summary>
    /// While mComboTime has not passed mComboFaultTime, each frame fades the combo display, adds
    /// the frame's milliseconds and pushes the counts. On the frame the time crosses the limit, for
    /// example 2990 + 16 = 3006 against 3000, MaxCombo keeps the larger of itself and Combo and
    /// Combo is reset to 0. After that the block is skipped until mComboTime is lowered again.
    /// </summary>
    public void UpdateCombo(int delta)
    {
        if (ComboInfo.mComboTime <= ComboInfo.mComboFaultTime)
        {
            ComboInfo.instance.UpdateAlpha(delta);
            ComboInfo.mComboTime += delta;
            BattleClientTarget.Instance.DoComb(UserDatas.Combo, UserDatas.MaxCombo);
            if (ComboInfo.mComboTime > ComboInfo.mComboFaultTime)
            {
                UserDatas.MaxCombo = Mathf.Max(UserDatas.MaxCombo, UserDatas.Combo);
                UserDatas.Combo = 0;
            }
        }
    }

    /// <summary>
    /// Tweens the displayed HP and anger of the hero and target panels. targetHP and targetAnger
    /// hold the signed amount still to apply; each frame moves roughly a fifth of it into mNewHP or
    /// mNewAnger and subtracts it from the pending amount.
    /// </summary>
    public void UpdateHP(int delta)
    {
        if (HudManager.Instance.HeroInfo == null)
        {
            return;
        }
        int v = delta;
        //血量改为缓慢改变
        if (HudManager.Instance.HeroInfo.targetHP != 0)
        {
            int startHp = HudManager.Instance.HeroInfo.targetHP;
            if (startHp < 0)
            {
                // HP steps are at least 10 in size and never overshoot the pending amount. For
                // example, -100 pending gives a step of min(-20, -10) = -20, leaving -80. With -7
                // pending, -7/5 truncates to -1, the minimum makes it -10, and the clamp cuts it
                // back to -7, so the amount lands on 0.
                v = Mathf.Min(startHp / 5, -10);
                if (v < HudManager.Instance.HeroInfo.targetHP)
                {
                    v = HudManager.Instance.HeroInfo.targetHP;
                }
            }
            else if (startHp > 0)
            {
                v = Mathf.Max(startHp / 5, 10);
                if (v > HudManager.Instance.HeroInfo.targetHP)
                {
                    v = HudManager.Instance.HeroInfo.targetHP;
                }
            }
            HudManager.Instance.HeroInfo.targetHP -= v;
            HudManager.Instance.HeroInfo.mNewHP += v;
            int n = Mathf.Abs(startHp + HudManager.Instance.HeroInfo.targetHP);
            if (Mathf.Abs(startHp) > n && -Mathf.Abs(startHp) < n)
            {
                HudManager.Instance.HeroInfo.targetHP = 0;
            }
            HudManager.Instance.HeroInfo.SetHP(HudManager.Instance.HeroInfo.mNewHP, HudManager.Instance.HeroInfo.mMaxHP);
        }
        if (HudManager.Instance.HeroInfo.targetAnger != 0)
        {
            int startAnger = HudManager.Instance.HeroInfo.targetAnger;
            if (startAnger < 0)
            {
                // Anger uses a minimum step of 1 and no clamp. Since |start/5| and 1 never exceed
                // a non-zero pending amount, anger still reaches exactly 0; for example, 3 pending
                // moves by 1 per frame.
                v = Mathf.Min(startAnger / 5, -1);
            }
            else if (startAnger > 0)
            {
                v = Mathf.Max(startAnger / 5, 1);
            }

            HudManager.Instance.HeroInfo.targetAnger -= v;
            HudManager.Instance.HeroInfo.mNewAnger += v;
            int n = Mathf.Abs(startAnger + HudManager.Instance.HeroInfo.targetAnger);
            if (Mathf.Abs(startAnger) > n && -Mathf.Abs(startAnger) < n)
            {
                HudManager.Instance.HeroInfo.targetAnger = 0;
            }
            HudManager.Instance.HeroInfo.SetAnger(HudManager.Instance.HeroInfo.mNewAnger, HudManager.Instance.HeroInfo.mMaxAnger);
        }

        // Same tween for the target panel, which is read without the null check done for the hero
        // panel above.
        if (HudManager.Instance.TargetInfo.targetHP != 0)
        {
            int startHp = HudManager.Instance.TargetInfo.targetHP;
            if (startHp < 0)
            {
                v = Mathf.Min(startHp / 5, -10);
                if (v < HudManager.Instance.TargetInfo.targetHP)
                {
                    v = HudManager.Instance.TargetInfo.targetHP;
                }
            }
            else if (startHp > 0)
            {
                v = Mathf.Max(startHp / 5, 10);
                if (v > HudManager.Instance.TargetInfo.targetHP)
                {
                    v = HudManager.Instance.TargetInfo.targetHP;
                }
            }
            HudManager.Instance.TargetInfo.targetHP -= v;
            HudManager.Instance.TargetInfo.mNewHP += v;
            int n = Mathf.Abs(startHp + HudManager.Instance.TargetInfo.targetHP);
            if (Mathf.Abs(startHp) > n && -Mathf.Abs(startHp) < n)
            {
                HudManager.Instance.TargetInfo.targetHP = 0;
            }
            HudManager.Instance.TargetInfo.SetTargetHP(HudManager.Instance.TargetInfo.mNewHP, HudManager.Instance.TargetInfo.mMaxHP);
        }
        if (HudManager.Instance.TargetInfo.targetAnger != 0)
        {
            int startAnger = HudManager.Instance.TargetInfo.targetAnger;
            if (startAnger < 0)
            {
                v = Mathf.Min(startAnger / 5, -1);
            }
            else if (startAnger > 0)
            {
                v = Mathf.Max(startAnger / 5, 1);
            }

            HudManager.Instance.TargetInfo.targetAnger -= v;
            HudManager.Instance.TargetInfo.mNewAnger += v;
            int n = Mathf.Abs(startAnger + HudManager.Instance.TargetInfo.targetAnger);
            if (Mathf.Abs(startAnger) > n && -Mathf.Abs(startAnger) < n)
            {
                HudManager.Instance.TargetInfo.targetAnger = 0;
            }
            HudManager.Instance.TargetInfo.SetTargetAnger(HudManager.Instance.TargetInfo.mNewAnger, HudManager.Instance.TargetInfo.mMaxAnger);
        }
    }
    /// <summary>
    /// Records the current ping and advances the layer environment by the frame's milliseconds; it
    /// does nothing without a Battle.
    /// </summary>
    protected virtual void UpdateClient(int delta)
    {
        if (Battle != null)
        {
            CurPingValue = Battle.CurrentPing;
            EnvironmentUpDateLayer(Battle.Layer, delta);
        }
    }
    /// <summary>
    /// Drives attack mode as a state machine while the actor has a target. MOVE steers toward the
    /// target until it is within range of the chosen skill, then stops and switches to ATTACK.
    /// ATTACK fires a cached skill first, and otherwise fires the auto skill only when the actor is
    /// idle. Losing the target returns to normal mode. Outside cities it also refreshes
    /// skill-button enablement and cooldowns.
    /// </summary>
    private void UpdateActor(int delta)
    {
        if (Actor == null)
        {
            return;
        }
        if (ActorMode == ACTIONMODE.ATTACKMODE)
        {
            if (this.Actor.Target.HasTarget())
            {
                switch (mAtkModeState)
                {
                    case ATKMODESTATE.IDLE:
                        break;
                    case ATKMODESTATE.MOVE:
                        var targetunit = this.GetBattleObject(this.Actor.Target.TargetId);
                        if (targetunit != null && Battle != null)
                        {
                            // A mAutoSkillId of -1 means no auto skill is set, so the range check
                            // falls back to the actor's base skill.
                            var sid = mAutoSkillId != -1 ? mAutoSkillId : this.Battle.Actor.Info.BaseSkillID.SkillID;
                            if (this.InSkillRange(sid, targetunit as TianyuAIUnit))
                            {
                                StopMove(0, 0);
                                mAtkModeState = ATKMODESTATE.ATTACK;
                            }
                            else
                            {
                                // The raw zone-space offset to the target is sent as the axis,
                                // without the screen-based conversion and clamping that DoAxis
                                // applies through GetYaoGanPos.
                                var dx = targetunit.X - this.Actor.X;
                                var dy = targetunit.Y - this.Actor.Y;
                                if (mActor != null)
                                {
                                    mActor.SendUnitAxis(dx, dy, false);
                                }
                            }
                        }
                        break;
                    case ATKMODESTATE.ATTACK:
                        if (this.Actor.CacheSkillID != -1)
                        {
                            DoSkill(this.Actor.CacheSkillID);
                        }
                        else if (this.Actor.UnitState == CommonAI.Zone.Helper.UnitActionStatus.Idle && mAutoSkillId != -1)
                        {
                            DoSkill(mAutoSkillId);
                        }
                        break;
                }
            }
            else
            {
                ActorMode = ACTIONMODE.NORMALMODE;
            }
        }
        if (!IsCity)
        {
            //沉默量
            if (Actor.isSlient)
            {
                HudManager.Instance.SkillBar.ClearKeep();
                HudManager.Instance.SkillBar.OnEnableSkill(0, false);
            }
            else
            {
                HudManager.Instance.SkillBar.OnEnableSkill(0, true);
            }
            List<ZoneUnit.SkillState> s_states = new List<ZoneUnit.SkillState>();
            if (Battle != null)
            {
                Battle.Actor.GetSkillStatus(s_states);
            }
            if (s_states.Count > 0)
            {
                foreach (ZoneUnit.SkillState s_state in s_states)
                {
                    // Roll skills drive the separate roll button, and only when
                    // IsCoolDownWithAction is false. Other skills are mapped to a bar slot through
                    // getSkillIndex. A skill is disabled while silenced or when its MP cost
                    // exceeds current MP, for example a cost of 30 with 25 MP.
                    if ((s_state.Data.Properties as TianyuSkillProperties).SkillType == GameSkill.TianyuSkillType.TST_ROLL)
                    {
                        if (!s_state.Data.IsCoolDownWithAction)
                        {
                            if (Actor.isSlient || s_state.Data.CostMP > Actor.MP)
                            {
                                HudManager.Instance.RollSkill.OnEnableSkill(false);
                            }
                            else
                            {
                                HudManager.Instance.RollSkill.OnEnableSkill(true);
                            }
                            if (s_state.IsCD)
                                HudManager.Instance.RollSkill.UpdateCD(s_state.FullCDTimeMS, (float)s_state.CDPercent);
                            else
                                HudManager.Instance.RollSkill.ClearCD();
                        }
                    }
                    else
                    {
                        if (Actor.isSlient || s_state.Data.CostMP > Actor.MP)
                        {
                            HudManager.Instance.SkillBar.OnEnableSkill(getSkillIndex(s_state.Data.TemplateID), false);
                        }
                        else
                        {
                            HudManager.Instance.SkillBar.OnEnableSkill(getSkillIndex(s_state.Data.TemplateID), true);
                        }
                        if (s_state.IsCD)
                            HudManager.Instance.SkillBar.UpdateCD(getSkillIndex(s_state.Data.TemplateID),
                                s_state.FullCDTimeMS, (float)s_state.CDPercent);
                        else
                            HudManager.Instance.SkillBar.ClearCD(getSkillIndex(s_state.Data.TemplateID));
                    }
                }
            }
        }
        Actor.updateTransport(delta);
    }

    /// <summary>
    /// Units are not updated without a local actor except during replay, or while unit
    /// synchronization is interrupted. The delayed-removal handling matches OnPauseUpdate.
    /// </summary>
    private void UpdateUnits(float deltaTime)
    {
        if ((!IsReplay && Actor == null) || GetInterruptUnitSynchronization())
            return;
        foreach (var cell in mBattleObjects.Values)
        {
            cell.Update(deltaTime);
        }
        foreach (var cgunit in mCGUnits.Values)
        {
            cgunit.Update(deltaTime);
        }
        for (int i = mRemovedObjects.Count - 1; i >= 0; i--)
        {
            var ro = mRemovedObjects[i];
            ro.removedObject.Update(deltaTime);
            ro.delayTime -= deltaTime;
            ro.removedObject.Update(deltaTime);
            if (ro.delayTime <= 0)
            {
                mRemovedObjects.RemoveAt(i);
                ro.removedObject.Dispose();
            }
        }
    }
    /// <summary>
    /// A non-zero joystick input is turned into a zone-space direction first, and (0,0) is sent
    /// unchanged. Sending the axis also breaks any transport mode other than eTransPortMode.Count,
    /// calls two Lua functions outside battle-run start, and stops seeking. Attack mode is reset to
    /// normal whenever a Battle exists.
    /// </summary>
    public void DoAxis(float dx, float dy)
    {
        if (Battle != null)
        {
            if (dx != 0 || dy != 0)
            {
                GetYaoGanPos(ref dx, ref dy);
            }

            if (mActor != null)
            {
                mActor.SendUnitAxis(dx, dy, false);

                if (UserDatas.TransPortMode != eTransPortMode.Count)
                {
                    UserDatas.breakTransPort();
                }
                if (!ProjectSetting.IsStartWithBattleRun)
                {
                    luaFunction.Instance.doLuaFunction("SetOpenDungeonId", 0);
                    luaFunction.Instance.doLuaFunction("CloseEventItemNotice");
                }
                StopSeek(true, true);
            }
            ActorMode = ACTIONMODE.NORMALMODE;
        }
    }

    /// <summary>
    /// Both arguments are ignored; it only sends a stop-move for the local actor.
    /// </summary>
    public void StopMove(float dx, float dy)
    {
        if (Battle != null)
        {
            if (mActor != null)
            {
                mActor.SendUnitStopMove();
            }
        }
    }

    /// <summary>
    /// Projects the actor to screen space and offsets that point by the joystick vector times 1000
    /// pixels. The point is mapped back to the world at the actor's screen depth, and both
    /// positions are converted to zone coordinates using TotalHeight. Their difference is the
    /// direction. If the larger component exceeds 1, both are divided by it, so (3,-1.5) becomes
    /// (1,-0.5); smaller vectors pass through. Without a main camera or actor, x and y are left
    /// unchanged.
    /// </summary>
    public void GetYaoGanPos(ref float x, ref float y)
    {
        if (Camera.main != null && this.Actor != null)
        {
            var pos1 = this.Actor.Position;
            var pos2 = Camera.main.WorldToScreenPoint(pos1);
            var rockarea = pos2 + new Vector3(x, y, 0) * 1000;
            var pos3 = Camera.main.ScreenToWorldPoint(rockarea);

            var oldpos_zone = CommonAIClient.Unity.Utils.Extensions.UnityPos2ZonePos(this.TotalHeight, pos1);
            var newpos_zone = CommonAIClient.Unity.Utils.Extensions.UnityPos2ZonePos(this.TotalHeight, pos3);
            x = newpos_zone.x - oldpos_zone.x;
            y = newpos_zone.y - oldpos_zone.y;
            var v = Mathf.Max(Mathf.Abs(x), Mathf.Abs(y));
            if (v > 1)
            {
                x = x / v;
                y = y / v;
            }
        }
    }

    /// <summary>
    /// Refreshes cooldowns for the observed player. Every roll skill enables the roll button; other
    /// skills use slot i, where i counts every listed skill in order, roll skills included.
    /// </summary>
    public void updateGuanZhanSkillCd()
    {
        var actor = GetObserver(mObserverPlayerId);
        if (actor != null)
        {
            var skillInfo = new List<ZoneUnit.SkillState>();
            actor.GetSkillStatus(skillInfo);
            if (skillInfo.Count > 0 && skillInfo != null)
            {
                int i = 0;
                foreach (var skillState in skillInfo)
                {
                    var skillProp = skillState.Data.Properties as TianyuSkillProperties;
                    if (skillProp.SkillType == GameSkill.TianyuSkillType.TST_ROLL)
                    {
                        HudManager.Instance.RollSkill.OnEnableSkill(true);
                        if (skillState.IsCD)
                            HudManager.Instance.RollSkill.UpdateCD(skillState.FullCDTimeMS, (float)skillState.CDPercent);
                        else
                            HudManager.Instance.RollSkill.ClearCD();
                    }
                    else
                    {
                        HudManager.Instance.SkillBar.OnEnableSkill(i, true);
                        if (skillState.IsCD)
                            HudManager.Instance.SkillBar.UpdateCD(i, skillState.FullCDTimeMS, (float)skillState.CDPercent);
                        else
                            HudManager.Instance.SkillBar.ClearCD(i);
                    }
                    ++i;
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds the observer skill bar only when observing and the changed unit is the one
    /// currently viewed.
    /// </summary>
    public void RefreshGuanzhanSkill(TianyuAIUnit actor)
    {
        if (doObserver)
        {
            if (mLastViewUnit != null && actor.ObjectID == mLastViewUnit.ObjectID)
            {
                initGuanzhanSkill(actor);
            }
        }
    }
    /// <summary>
    /// Hides the bar and roll button, then places each skill. Roll skills go to the roll button,
    /// and viewed actors use getGuanZhanSkillIndex. Other units get consecutive slots that skip 5:
    /// when i++ yields 5, it is taken again, giving 6 and leaving i at 7.
    /// </summary>
    public void initGuanzhanSkill(TianyuAIUnit actor = null)
    {
        HudManager.Instance.SkillBar.HideSkills();
        List<ZoneUnit.SkillState> s_states = new List<ZoneUnit.SkillState>();
        actor.GetSkillStatus(s_states);
        //滚动技能的处理
        HudManager.Instance.RollSkill.hideRollSkillBtn();
        if (s_states.Count > 0)
        {
            int i = 0;
            foreach (var state in s_states)
            {
                var prop = state.Data.Properties as TianyuSkillProperties;
                if (state != null)
                {
                    if (prop.SkillType == GameSkill.TianyuSkillType.TST_ROLL)
                    {
                        HudManager.Instance.RollSkill.initRollSkillBtn(state.Data.TemplateID, prop.AtlasId);
                    }
                    else if (actor is TianyuAIActor)
                    {
                        HudManager.Instance.SkillBar.InitSkill(getGuanZhanSkillIndex(actor as TianyuAIActor, state.Data.TemplateID), state.Data.TemplateID, prop.AtlasId);
                    }
                    else if (state.Data.TemplateID == 31001)
                    {
                        HudManager.Instance.SkillBar.InitSkill(5, state.Data.TemplateID, prop.AtlasId);//5是原本boss的技能位置
                    }
                    else
                    {
                        var iindex = i++;
                        if (iindex == 5)
                        {
                            iindex = i++;
                        }
                        HudManager.Instance.SkillBar.InitSkill(iindex, state.Data.TemplateID, prop.AtlasId);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Returns the slot stored in the unit's server skill list if the skill is there. Otherwise it
    /// walks the launch skills with an index starting at 1 that advances only past TST_NORMAL
    /// skills. For launch skills [A normal, B roll, C normal], A maps to 1 and both B and C map to
    /// 2. The base skill maps to 0, and anything else gives -1. A null or empty server list returns
    /// -1 at once, so the fallback is reached only when that list has entries but none match.
    /// </summary>
    public int getGuanZhanSkillIndex(TianyuAIActor viewed, int skillid)
    {
        var tianyuUnitSkillInfo = viewed.Properties.ServerData.Skills;
        if (tianyuUnitSkillInfo == null || tianyuUnitSkillInfo.UnitSkills.Count == 0)
            return -1;
        var sks = tianyuUnitSkillInfo.UnitSkills;

        foreach (var sk in sks)
        {
            if (sk.SkillID == skillid)
                return sk.SkillIndex;
        }
        var launchSkill = viewed.Info.Skills;
        int index = 1;
        foreach (var lsk in launchSkill)
        {
            var template = viewed.Templates.getSkill(lsk.SkillID); ;
            if (lsk.SkillID == skillid)
                return index;
            if ((template.Properties as TianyuSkillProperties).SkillType == GameSkill.TianyuSkillType.TST_NORMAL)
            {
                index++;
            }
        }
        if (viewed.BaseSkillId == skillid)
        {
            return 0;
        }
        return -1;
    }
    /// <summary>
    /// Same lookup as getGuanZhanSkillIndex but for the local actor, and without the base-skill
    /// fallback to 0.
    /// </summary>
    public int getSkillIndex(int skillid)
    {
        var tianyuUnitSkillInfo = Actor.Properties.ServerData.Skills;
        if (tianyuUnitSkillInfo == null || tianyuUnitSkillInfo.UnitSkills.Count == 0)
            return -1;
        var sks = tianyuUnitSkillInfo.UnitSkills;

        foreach (var sk in sks)
        {
            if (sk.SkillID == skillid)
                return sk.SkillIndex;
        }
        var launchSkill = Actor.Info.Skills;
        int index = 1;
        foreach (var lsk in launchSkill)
        {
            var template = Actor.Templates.getSkill(lsk.SkillID); ;
            if (lsk.SkillID == skillid)
                return index;
            if ((template.Properties as TianyuSkillProperties).SkillType == GameSkill.TianyuSkillType.TST_NORMAL)
            {
                index++;
            }
        }
        return -1;
    }
    /// <summary>
    /// Hides everything first, so a missing server skill list or a city scene leaves the bar and
    /// roll button hidden. Roll skills go to the roll button and TST_YINGLING skills are skipped.
    /// Slot indices come from getSkillIndex, which reads this.Actor's skill data even when a
    /// different unit's skill states are listed.
    /// </summary>
    public void InitSkillBar(TianyuUnitProperties props, TianyuAIUnit actor = null)
    {
        HudManager.Instance.SkillBar.HideSkills();
        HudManager.Instance.RollSkill.hideRollSkillBtn();
        if (props.ServerData.Skills == null || props.ServerData.Skills.WeaponSkills == null || IsCity)
            return;
        int sc = props.ServerData.Skills.WeaponSkills.Count;
        var unit = actor;
        if (unit == null) unit = this.Actor;
        List<ZoneUnit.SkillState> s_states = new List<ZoneUnit.SkillState>();
        unit.GetSkillStatus(s_states);

        foreach (var state in s_states)
        {
            var prop = state.Data.Properties as TianyuSkillProperties;
            if (prop.SkillType == GameSkill.TianyuSkillType.TST_ROLL)
            {
                HudManager.Instance.RollSkill.initRollSkillBtn(state.Data.TemplateID, prop.AtlasId);
            }
            else if (prop.SkillType != GameSkill.TianyuSkillType.TST_YINGLING)
            {
                HudManager.Instance.SkillBar.InitSkill(getSkillIndex(state.Data.TemplateID), state.Data.TemplateID, prop.AtlasId);
            }
        }
    }

    /// <summary>
    /// Follows the user's show-weapon setting: it attaches weaponList with LoadWeaponCallBack when
    /// both it and the actor exist, and otherwise hides the actor's weapon.
    /// </summary>
    public void ShowWeapon()
    {
        if (DataMgr.Instance.UserData.IsShowWeapon)
        {
            if (weaponList != null && Actor != null)
            {
                Actor.changeWeapon(weaponList, LoadWeaponCallBack);
            }
        }
        else
        {
            if (Actor != null)
                Actor.HideWeapon();
        }
    }

    /// <summary>
    /// After the weapon loads, the actor's rendering is switched on only during the
    /// first-entry-scene flow.
    /// </summary>
    public void LoadWeaponCallBack(GameObject obj)
    {
        if (isDoFirstEntryScene())
        {
            Actor.EnableRender(true);
        }
    }


    #region roll技能
    /// <summary>
    /// Sends a launch-skill action for the local actor's object ID through mActor.
    /// </summary>
    private void DoRollSkill(int skillId)
    {
        UnitLaunchSkillAction lsa = new UnitLaunchSkillAction(Actor.ObjectID, skillId, false, 0, null);
        mActor.SendUnitLaunchSkill(lsa);
    }
    #endregion
}
