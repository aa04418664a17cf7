/*
 * Handles the player's path seeking and its on-screen tip, story and guide scripts, tracking of
 * nearby NPCs, switching the HUD between city and battle, and cleanup after a fight ends.
 * StartSeek asks mMoveAgent for a path, measures it in nav space and drops speed-up for short
 * trips, while StopSeek and SpeedUpover end the seek and the speed-up. Script names reach
 * DoScriptEvent, which sends guide scripts to Lua, holds '@' scripts in mCacheLuaList until
 * DoCacheScript marks the battle ready, and otherwise starts a BattleLuaStory whose onStory_event
 * pauses and resumes play. NearNpc fills mNearNpcList, which the GetNearestNpc methods search and
 * ClearNearNpc empties. Many paths return early or skip Lua calls when
 * ProjectSetting.IsStartWithBattleRun is set.
 */
using UnityEngine;
using CommonAIClient.Client;
using TianyuCommon.Message;
using CommonAIClient.Unity;
using System.Collections.Generic;
using System;
using TianyuCommon.Plugins;
using CommonAI.Zone;
using CommonLang;
using CommonAI.ZoneClient;
using Assets.Scripts.Setting;
using CommonAIClient.Unity.Utils;
using CommonAIClient;
using Assets.Scripts.Game.Story;

public partial class TianyuBattle 
{
    /// <summary>
    /// Plans a path from the actor's current position to zone point (x, y). It enters SEEKMODE only
    /// when a non-empty path comes back. A null or empty path only resets IsSpeedUp. showSeekAnim
    /// is passed on to ShowSeekAnim.
    /// </summary>
    public void StartSeek(
        float x,
        float y,
        bool showSeekAnim = true)
    {
        // While the main menu reports isFlyIcon, the request turns into a StopSeek and no new path
        // is planned.
        if (HudManager.Instance.MainMenuInfo != null && HudManager.Instance.MainMenuInfo.isFlyIcon)
        {
            StopSeek();
            return;
        }

        if (this.Actor == null)
        {
            return;
        }

        var pathList = mMoveAgent.StartSeek(this.Actor.X, this.Actor.Y, x, y, this.Actor.MoveSpeedSEC);

        if (pathList != null && pathList.Count > 0)
        {
            if (!ProjectSetting.IsStartWithBattleRun)
            {
                MapUI.GetInstance().DrawSeekLine(pathList);
            }

            if (mMoveAgent.isClickPos)
            {
                ShowClickTerrain(true);
            }

            // Path length is summed over each pair of neighbouring points after both are converted
            // to nav space with TotalHeight, so it is in scene units. For example, segments of 3
            // and 4 units give 7. A one-point path gives 0.
            float len = 0.0f;
            for (var i = 0; i < pathList.Count - 1; i++)
            {
                var start = CommonAIClient.Unity.Utils.Extensions.ZonePos2NavPos(TotalHeight, pathList[i].x, pathList[i].y);
                var end = CommonAIClient.Unity.Utils.Extensions.ZonePos2NavPos(TotalHeight, pathList[i + 1].x, pathList[i + 1].y);
                len += Vector3.Distance(start, end);
            }

            var extCfg = TianyuBattleSystem.Instance.Templates.Templates.ExtConfig as TianyuConfig;
            if (extCfg != null)
            {
                // A trip no longer than SPEEDUP_TASKDISTANCE cancels speed-up. If the actor has
                // buff 81010, SpeedUpover first sends the end action. IsSpeedUp is reset either
                // way.
                if (len <= extCfg.SPEEDUP_TASKDISTANCE)
                {
                    if (this.Battle != null && this.Battle.Actor.GetBuff(81010) != null)
                    {
                        SpeedUpover();
                    }
                    IsSpeedUp = SpeedUpType.NONE;
                }
            }
            // While speed-up is still on, the target and the actor's starting point are saved. A
            // target of exactly (0, 0) leaves the earlier saved points unchanged.
            if (IsSpeedUp != SpeedUpType.NONE)
            {
                if (x != 0 || y != 0)
                {
                    SeekPoint.x = x;
                    SeekPoint.y = y;
                    SeekOrgPoint.x = Actor.X;
                    SeekOrgPoint.y = Actor.Y;
                }
            }

            ShowSeekAnim(showSeekAnim);

            // The mode is set only after the seek line, click marker and tip have been updated for
            // the new path.
            ActorMode = ACTIONMODE.SEEKMODE;
        }
        else
        {
            IsSpeedUp = SpeedUpType.NONE;
        }
    }

    /// <summary>
    /// JudgeDis(true) runs on every call, even when nothing is moving. The agent is stopped only if
    /// it is active. Speed-up ends only in the city, only when isRemoveSpeedUp is true, and only
    /// when Battle.Actor exists.
    /// </summary>
    public void StopSeek(bool stopAutoSeek = true, bool isRemoveSpeedUp = true)
    {
        DataMgr.Instance.RegionManager.JudgeDis(true);
        if (mMoveAgent != null && mMoveAgent.IsActive)
        {
            mMoveAgent.StopSeek(stopAutoSeek);
        }

        if (IsSpeedUp != SpeedUpType.NONE && isRemoveSpeedUp && IsCity)
        {
            if (this.Battle != null && this.Battle.Actor != null)
            {
                SpeedUpover();
            }
        }
    }

    //加速
    void SpeedUpover()
    {
        // Clears the saved origin and sends an AutoMoveSpeedUp End action for the actor when a
        // battle exists. It then resets IsSpeedUp, so later StartSeek or StopSeek calls see no
        // speed-up.
        SeekOrgPoint = Vector2.zero;
        if (Battle != null)
        {
            Battle.Actor.SendAction(new AutoMoveSpeedUp(Actor.ObjectID, AutoMoveSpeedUp.MoveSpeedState.End));
        }
        IsSpeedUp = SpeedUpType.NONE;
    }
    
    /// <summary>
    /// Creates the tip only once. Later calls with a different height change nothing.
    /// </summary>
    public void InitSeekTip(float height)
    {
        if (mSeekTip == null)
        {
            mSeekTip = new SeekTip();
            mSeekTip.SetTipHeight(height);
        }
    }

    /// <summary>
    /// A wedding seek always hides the tip. Showing it also needs an active move agent and no
    /// bubble talk playing on the actor; otherwise it is hidden. Nothing happens while mSeekTip is
    /// null.
    /// </summary>
    public void ShowSeekAnim(bool isShow)
    {
        if (DataMgr.Instance.UserData.isWeddingSeek && mSeekTip != null)
        {
            mSeekTip.Show(false);
            return;
        }
        if (mSeekTip != null)
        {
            if (isShow)
            {
                if (mMoveAgent != null && Actor != null && mMoveAgent.IsActive)
                {
                    if (Actor.GetBubbleTalkInfo() != null && Actor.GetBubbleTalkInfo().isPlaying)
                    {
                        mSeekTip.Show(isShow: false);
                    }
                    else
                    {
                        mSeekTip.Show(isShow);
                    }
                }
                else
                {
                    mSeekTip.Show(false);
                }
            }
            else
            {
                mSeekTip.Show(isShow);
            }
        }
    }

    public void ShowSeekGenAnim(bool isShow)
    {
        // The follow check reads the actor of the static Instance, not this object's Actor.
        if (mSeekTip != null && Instance.Actor.isFollow)
        {
            mSeekTip.ShowGen(isShow);
        }
    }

    public void ShowGenAnim(int rid, bool isShow)
    {
        // rid is compared as a decimal string with the actor's PlayerUUID. The tip is shown only
        // in the city.
        if (mSeekTip != null && rid.ToString() == Actor.PlayerUUID && IsCity)
        {
            mSeekTip.ShowGen(isShow);
        }
    }
	
	public void AddBubbleTalk(BubbleTalkEvent.TalkInfo info)
	{
		TianyuAICell aicell = null;
		// The entry is used only when it is a TianyuAIUnit whose ObjectID equals the talk unit id
		// that served as its key.
		if (GetAllUnits().TryGetValue(info.TalkUnit, out aicell) && aicell is TianyuAIUnit && info.TalkUnit == aicell.ObjectID) 
		{
			(aicell as TianyuAIUnit ).AddBubbleTalkInfo(info.TalkContent, 
				info.TalkActionType,
				info.TalkDelayTimeMS,
				info.TalkKeepTimeMS);
		}
	}

    private void GetItem(UnitGotInstanceItemEvent e)
    {
        TianyuAICell itemUnit;
        mBattleObjects.TryGetValue(e.ItemObjectID, out itemUnit);
        TianyuAICell actorUnit;
        mBattleObjects.TryGetValue(e.ObjectID, out actorUnit);
        // Both the picked-up item and the collecting unit must still be in mBattleObjects; the
        // item then flies toward the unit.
        if (itemUnit != null && actorUnit != null)
        {
            (itemUnit as TianyuAIItem).DoFly((actorUnit as TianyuAIUnit));
        }
    }

  
    public void playEffect(LaunchEffect effect, AssetCellUnit renderunit, Vector2 vec2, bool randompos = false)
    {
        // Converts the zone 2D position to nav space using the current layer's terrain height.
        // PlayEffectByDirection uses TotalHeight instead.
        Vector3 localPos = vec2.ZonePos2NavPos((float)mBattle.Layer.Terrain.TotalHeight);
        EffectPlayer.PlayEffect(effect, renderunit, localPos, randompos);
    }

    public void PlayEffectByDirection(LaunchEffect effect, Vector2 vec2, float direction)
    {
        Vector3 localPos = vec2.ZonePos2NavPos((float)TotalHeight);
        // direction is in radians and becomes a yaw around Y with a +90 degree offset. Direction 0
        // gives 90°, and π/2 gives 180°.
        Vector3 rotationAngle = new Vector3(0, direction * Mathf.Rad2Deg + 90, 0);
        EffectPlayer.PlayEffect(effect, null, localPos, rotationAngle);
    }

    private void DoDecorationChanged(ZoneEditorDecoration ed)
    {
        DataMgr.Instance.RegionManager.OnDecorationChanged(ed);

        mDecoMgr.OnStateChange(ed);
    }

    public void DoScriptEvent(string scriptName)
    {
        // In battle-run or replay mode no story is played. A FinishStoryC2B is sent at once
        // through the static Instance's actor.
        if (ProjectSetting.IsStartWithBattleRun || IsReplay)
        {
            if (Instance != null && Instance.Actor != null)
            {
                FinishStoryC2B action = new FinishStoryC2B();
                Instance.Actor.SendAction(action);
            }
            return;
        }

        // The guide check runs before the '@' caching, so a guide name containing '@' is never
        // cached.
        if (scriptName.Contains("guide"))
        {
            DoBattleNoviceGuide(scriptName);
            return;
        }
        // Scripts with '@' that arrive before DoCacheScript sets mBattleInitd are queued, and
        // DoCacheScript replays them later.
        if (!mBattleInitd && scriptName.IndexOf("@") >= 0)
        {
            mCacheLuaList.Add(scriptName);
            return;
        }
        // Only one battle story runs at a time. Events that arrive while mBattleStory is set are
        // dropped. "start@" is removed, so "start@intro" becomes "intro". A name StoryPlayer is
        // already playing is also skipped.
        if (mBattleStory == null)
        {
            if (scriptName.Contains("start@"))
            {
                scriptName = scriptName.Replace("start@", string.Empty);
            }
            if (!StoryPlayer.GetInstance().isDoingStory(scriptName))
            {
                mBattleStory = new BattleLuaStory(scriptName);
                mBattleStory.onStory_event = onStory_event;
                mBattleStory.StartStory();
            }
        }

    }

    /// <summary>
    /// Called when a story is entered (true) or left (false). Entering hides the player, stops auto
    /// battle, clears kept skills, sends BreakActionC2B to interrupt casting, goes idle, clears
    /// effects, pauses battle and hides drops. Leaving undoes these steps, disposes mBattleStory so
    /// DoScriptEvent can start another, and turns auto battle back on outside battle-run mode.
    /// </summary>
    void onStory_event(bool entered)
    {
        if (Actor != null)
        {
            Actor.PlayerShow(!entered);
        }

        if (entered)
        {
            if (canAutoBattle())
            { 
                AutoBattle(false);
            }
            if (HudManager.Instance.SkillBar != null)
            {
                HudManager.Instance.SkillBar.ClearKeep();
            }
      
            //停止释放技能
            if (Battle != null)
            {
                Battle.Actor.SendAction(new BreakActionC2B(Actor.ObjectID));
            }
            PlayIdle();

            Actor.ClearEf();
            // _battlePause stays true until the exit branch runs, either from the story itself or
            // from CleanStory.
            _battlePause = true;

            ItemDropUnitManager.Instance.DropItemVisible(false);
        }
        else
        {
            ItemDropUnitManager.Instance.DropItemVisible(true);

            _battlePause = false;

            if (mBattleStory != null)
            {
                mBattleStory.Dispose();
                mBattleStory = null;
            }

            if (!ProjectSetting.IsStartWithBattleRun)
            {
                if(canAutoBattle())
                {
                    AutoBattle(true);
                }
            }
        }


    }

    public void DoBattleNoviceGuide(string fileName)
    {
        // "endguide@" is checked first because it also contains "guide@" and would otherwise be
        // parsed as a player guide.
        if (fileName.Contains("endguide@"))
        {
            string[] strlist = fileName.Split('@');
            string showname = strlist[1];
            luaFunction.Instance.doLuaFunction("EndCurNoviceGuide");
            return;
        }
        string processName = fileName;
        // In the form "guide@<player>@<process>", only the player whose PlayerUUID matches runs
        // it, using the third part.
        if (fileName.Contains("guide@"))
        {
            string[] strlist = fileName.Split('@');
            string playername = strlist[1];
            if (!Actor.PlayerUUID.Equals(playername))
                return;
            processName = strlist[2];
        }
        // The first five characters are dropped to get the id. "guide42" becomes "42", so
        // "guide@p1@guide42" sends "42" for player p1. A name shorter than five characters throws
        // here.
        string processid = processName.Substring(5);
        luaFunction.Instance.doLuaFunction("DoBattleNoviceGuide", processid);

    }

    /*
     *  关掉故事
     */
    public virtual void CleanStory()
    {
        // Disposes the StoryPlayer, then runs the exit branch of onStory_event, which unpauses,
        // shows drops and disposes mBattleStory.
        StoryPlayer.GetInstance().Dispose();
        onStory_event(false);
    }

    /// <summary>
    /// Marks the battle ready, then scans the cache for entries that contain prefix. The last match
    /// wins. It runs with the prefix removed and is taken out of the cache, so only one script runs
    /// per call. The return value tells whether one ran. Because mBattleInitd is set first, the
    /// replayed script is not cached again.
    /// </summary>
    public virtual bool DoCacheScript(string prefix)
    {
        bool have = false;
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            mBattleInitd = true;
            string doScript = string.Empty;
            for (int i = 0; i < mCacheLuaList.Count; i++)
            {
                int k = mCacheLuaList[i].IndexOf(prefix);
                {
                    if (k >= 0)
                    {
                        doScript = mCacheLuaList[i];
                    }
                }
            }
            if (!string.IsNullOrEmpty(doScript))
            {
                have = true;
                DoScriptEvent(doScript.Replace(prefix, string.Empty));
                mCacheLuaList.Remove(doScript);
            }
            // In the city, cached item and achievement notices are flushed through Lua after any
            // replayed script.
            if (IsCity)
            {
                luaFunction.Instance.doLuaFunction("ShowItemNoticeCache");
                luaFunction.Instance.doLuaFunction("ShowAchieveComplateCache");
            }
        }
        return have;
    }

    protected void CloneTianyuUnitProperity(TianyuUnitProperties props)
    {
        // Name and level come from server data in battle-run mode and from local user data
        // otherwise. HP and MP always come from the server properties.
        if (ProjectSetting.IsStartWithBattleRun)
        {
            Actor.SyncInfo.Name = props.ServerData.BaseInfo.name;
            Actor.SyncInfo.Level = props.ServerData.BaseInfo.UnitLv;
        }
        else
        {            
            Actor.SyncInfo.Name = DataMgr.Instance.UserData.Name;
            Actor.SyncInfo.Level = (int)DataMgr.Instance.UserData.GetAttribute(UserDatas.NotiFyStatus.LEVEL);
        }

        long notifyStatus = 0;

        // MP is filled from the anger values. Each SetAttribute result is OR-ed into one mask, so
        // a single Notify covers all four changes.
        notifyStatus |= DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.HP, props.ServerData.Prop.mCurHp, false);
        notifyStatus |= DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.MAXHP, props.ServerData.Prop.mMaxHp, false);
        notifyStatus |= DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.MP, props.ServerData.Prop.mCurAnger, false);
        notifyStatus |= DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.MAXMP, props.ServerData.Prop.mMaxAnger, false);

        DataMgr.Instance.UserData.Notify(notifyStatus);

    }

    protected void CloneTianyuUnitProperity(ZoneUnit u)
    {
    }

    /// <summary>
    /// The panel is shown and the server properties are attached to the actor before they are
    /// copied into user data. The skill bar is built last.
    /// </summary>
    protected void OnLockActorEvent(LockActorEvent evt)
    {
        ShowPanel(true);
        Actor.Info.Properties = evt.GameServerProp;
        TianyuUnitProperties props = evt.GameServerProp as TianyuUnitProperties;

        CloneTianyuUnitProperity(props);

        Actor.initSkillbar(evt.Skills);

    }

    protected virtual void OnUnitDead(UnitDeadEvent e)
    {

    }

    /// <summary>
    /// Static; always reads the battle objects of the static Instance.
    /// </summary>
    public static HashMap<uint, TianyuAICell> GetAllUnits()
    {
        return Instance.mBattleObjects;
    }

    void OnKeyboardEvent(KeyCode key)
    {
        // J, K, L and ; map to skill slots 0 to 3, H to 4 and F to 5. Tab and every other key do
        // nothing.
        switch (key)
        {
            case KeyCode.J:
                OnSkillKeyTouch(0);
                break;
            case KeyCode.K:
                OnSkillKeyTouch(1);
                break;
            case KeyCode.L:
                OnSkillKeyTouch(2);
                break;
            case KeyCode.Semicolon:
                OnSkillKeyTouch(3);
                break;
            case KeyCode.H:
                OnSkillKeyTouch(4);
                break;
            case KeyCode.Tab:
                break;
            case KeyCode.F:
                OnSkillKeyTouch(5);
                break;
            default: break;
        }
    }

    protected void CheckDropItem(int delta)
    {
        if (Actor != null)
        {
            ItemDropUnitManager.Instance.CheckDropItem(delta);
        }
    }


    public static List<WeaponChangeList> getWeaponResourceList(TianyuUnitBaseInfo.SexType sex, TianyuUnitData.WeaponType weaponType)
    {
        List<WeaponChangeList> weaponList = null;
        // Every sex other than Female uses the male table. A missing weapon type logs an error and
        // returns null.
        if (sex == TianyuUnitBaseInfo.SexType.Female)
        {
            if (FemaleWeaponList.TryGetValue(weaponType, out weaponList) == false)
            {
                Debugger.Log("Error:FemaleWeaponListInitData is Error");
            }

        }
        else
        {
            if (MaleWeaponList.TryGetValue(weaponType, out weaponList) == false)
            {
                Debugger.Log("Error:MaleWeaponList is Error");
            }
        }

        return weaponList;
    }

    public void ChangeCityOrBattle()
    {
        if (HudManager.Instance.HeroInfo != null)
        {
            HudManager.Instance.HeroInfo.ChangeHeadCanvas(IsCity);
        }

        
        if (HudManager.Instance.expManager)
        {
            // The experience bar is hidden in PVP, arena, trying and league match scenes and in
            // battle-run mode, and shown everywhere else.
            if (DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.PVP || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.ARENA_BATTLE
                || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.TRYING || DataMgr.Instance.UserData.mSceneType == PublicConst.SceneType.LEAGON_MATCH
                || ProjectSetting.IsStartWithBattleRun)
            {
                HudManager.Instance.expManager.Visible = false;
            }
            else
            {
                HudManager.Instance.expManager.Visible = true;
            }
            HudManager.Instance.expManager.deleteUpAction(IsCity);

        }

        // Skill bar, target switch and roll skill are visible only outside the city.
        if (HudManager.Instance.SkillBar)
        {
            HudManager.Instance.SkillBar.Visible = !IsCity;
        }

        if (HudManager.Instance.ChangeTarget)
        {
            HudManager.Instance.ChangeTarget.Visible = !IsCity;
        }

        if (HudManager.Instance.RollSkill)
        {
            bool showroll = !IsCity || GetSceneType() == TianyuSceneProperties.SceneType.BF;
            HudManager.Instance.RollSkill.Visible = !IsCity;
        }

        if (HudManager.Instance.MainMenuInfo != null)
        {
            // The main menu shows only in a city scene that is not BF, and never for
            // Net_GongHui_AnQuan battles.
            bool showshortcut = IsCity && !(GetSceneType() == TianyuSceneProperties.SceneType.BF);
            HudManager.Instance.MainMenuInfo.Visible = showshortcut;
            if (BattleClientData.Instance.BattleType == BattleClientType.Net_GongHui_AnQuan)
            {
                HudManager.Instance.MainMenuInfo.Visible = false;
            }
                
        }

        if (!ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("ChangeCityOrBattle", IsCity);
        }

        // The small map is visible only in the city.
        if (HudManager.Instance.SmallMap != null)
        {
            HudManager.Instance.SmallMap.Visible = IsCity;
        }
    }

    public virtual void DoWin(bool win, int unit)
    {
    }

    public virtual void DoLose()
    {
        WinClear();
    }

    public static void ShowPanel(bool isShow)
    {
        if (mPanel != null)
        {
            mPanel.SetActive(isShow);
        }
    }

    public void WinClear()
    {
        // Restores normal time scale, hides the battle panel and HUD, and clears drops, alerts,
        // combo display and effects.
        Time.timeScale = 1;

        ShowPanel(false);
        
        HudManager.Instance.SingTimeHud.Visible = false;
        if (ItemDropUnitManager.Instance != null)
        {
            ItemDropUnitManager.Instance.Clear();
        }

        BattleAlertManager.Instance.Dispose();

        HudManager.Instance.SmallMap.Visible = false;
        HudManager.Instance.HideAllHud(true);
        ComboInfo.getInstance().ShowCombo(false);

        if (Actor != null)
        {
            Actor.ClearBuffEffect();
            Actor.ClearCustormEf();
            Actor.ClearEf();
        }

        EffectPlayer.ClearEffect();
        EffectPlayer.ClearBuffEffect();

        // Removes monsters, spells, buildings and triggers, and keeps every other battle object
        // such as NPCs.
        LoopBattleObject((obj) =>
        {
            //删掉怪物效果，保留npc
            if (obj is TianyuAIMonster || obj is TianyuAISpell ||
                obj is TianyuAIBuilding || obj is TianyuAITrigger)
                RemoveBattleObject(obj.ObjectID);
            return true;
        });
    }

    public virtual void Clear()
    {
        
    }

    /// <summary>
    /// Ignored in battle-run mode. On entering range, the NPC animation plays on every call, but
    /// the rest runs only the first time the unit is added to mNearNpcList. Leaving range hides the
    /// talk button only when no remaining undisposed unit in the list can talk.
    /// </summary>
    public void NearNpc(IUnit npcUnit, bool isNear)
    {
        if (ProjectSetting.IsStartWithBattleRun)
        {
            return;
        }
        if (isNear)
        {
            if (npcUnit is TianyuAINPC)
            {
                (npcUnit as TianyuAINPC).PlayNpcShowAnim();
            }
            if (!mNearNpcList.Contains(npcUnit))
            {
                luaFunction.Instance.doLuaFunction("AddNearNpc", npcUnit.Info.Name, npcUnit.Info.TemplateID, npcUnit.ObjectID);
                mNearNpcList.Add(npcUnit);

                if (!CheckNoTalkNpc(npcUnit.Info.TemplateID))
                {
                    HudManager.Instance.MainMenuInfo.ShowNPCTalkBtn(true);
                }

                // Once loading has finished, a pending NPC story takes priority over auto-opening
                // the NPC UI. The task delivery check in Lua runs in both cases.
                if (GameSceneMgr.Instance.isLoadingComplate)
                {
                    if (CheckNpcTalk(npcUnit.Info.ID.ToString()))
                    {
                        ShowStory(npcUnit.Info.ID.ToString());
                    }
                    else if (CheckNeedAutoOpenUI(npcUnit))
                    {
                        // Seeking is stopped before the NPC talk UI opens.
                        bool isAutoOpenUI = Convert.ToBoolean(luaFunction.Instance.doLuaFunction("GetIsAutoOpenUI"));
                        StopSeek();
                        NpcTalkNew(npcUnit, isAutoOpenUI);
                    }

                    luaFunction.Instance.doLuaFunction("NearNpcDeliverTask", npcUnit.Info.Name, npcUnit.Info.TemplateID.ToString());

                }
            }
        }
        else
        {
            if (mNearNpcList.Contains(npcUnit))
            {
                mNearNpcList.Remove(npcUnit);
                bool hasTalkNpc = false;
                foreach (var v in mNearNpcList)
                {
                    var unit = v as TianyuAIUnit;
                    if (unit != null && !unit.IsDisposed 
                        && !CheckNoTalkNpc(v.Info.TemplateID))
                    {
                        hasTalkNpc = true;
                        break;
                    }
                }
                if (!hasTalkNpc)
                {
                    HudManager.Instance.MainMenuInfo.ShowNPCTalkBtn(false);
                }
                // Pending gameplay events for the NPC are dropped and Lua is told the NPC left.
                GamePlayMgr.Instance.RemoveEvent(npcUnit);
                luaFunction.Instance.doLuaFunction("RemoveNearNpc", npcUnit.ObjectID);
            }
        }
    }

    public void ClearNearNpc()
    {
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("ClearNearNpc");
        }
        // Resets NoticeNear on every tracked unit before the list is emptied and the talk button
        // is hidden.
        foreach (var v in mNearNpcList)
        {
            v.NoticeNear = false;
        }
        mNearNpcList.Clear();
        HudManager.Instance.MainMenuInfo.ShowNPCTalkBtn(false);
    }

    /// <summary>
    /// Searches mBattleObjects and mCGUnits separately, and only the first template match in each
    /// is marked. NoticeNear is reset before SetNpcNear is called.
    /// </summary>
    public void SetNpcToNearByTempId(int tempId)
    {
        foreach (var npc in mBattleObjects.Values)
        {
            if (npc is TianyuAINPC)
            {
                TianyuAINPC unit = npc as TianyuAINPC;
                if (unit.TemplateID == tempId)
                {
                    unit.NoticeNear = false;
                    unit.SetNpcNear();
                    break;
                }
            }
        }
        foreach (var npc in mCGUnits.Values)
        {

            if (npc.Info.TemplateID == tempId)
            {
                npc.NoticeNear = false;
                npc.SetNpcNear();
                break;
            }
        }

    }
    /// <summary>
    /// Same as SetNpcToNearByTempId, but it matches by ObjectID.
    /// </summary>
    public void SetNpcToNear(uint objectId)
    {
        foreach (var npc in mBattleObjects.Values)
        {
            if (npc is TianyuAINPC)
            {
                TianyuAINPC unit = npc as TianyuAINPC;
                if (unit.ObjectID == objectId)
                {
                    unit.NoticeNear = false;
                    unit.SetNpcNear();
                    break;
                }
            }
        }
        foreach (var npc in mCGUnits.Values)
        {
            if (npc.ObjectID == objectId)
            {
                npc.NoticeNear = false;
                npc.SetNpcNear();
                break;
            }
        }
        
    }

    /// <summary>
    /// JudgeQuick returning true decides the result at once. Otherwise the NPC must match
    /// mSeekNpcId by template, or mTaskUnitId by object or template id, and Lua's GetIsAutoOpenMenu
    /// must also be true. In battle-run mode that flag stays false.
    /// </summary>
    public bool CheckNeedAutoOpenUI(IUnit npcUnit) 
    {
        if (GamePlayMgr.Instance.JudgeQuick(npcUnit))
        {
            return true;
        }
       bool isContains = false;
       if (mSeekNpcId != 0)
       {
           TianyuUnitProperties props = npcUnit.Info.Properties as TianyuUnitProperties;
           if (npcUnit.Info.TemplateID == mSeekNpcId)
           {
               isContains = true;
           }
       }

       if (DataMgr.Instance.UserData.mTaskUnitId != 0)
       {
           if (npcUnit.ObjectID == DataMgr.Instance.UserData.mTaskUnitId || npcUnit.Info.TemplateID == DataMgr.Instance.UserData.mTaskUnitId)
           {
               isContains = true;
               // A task unit match uses up mTaskUnitId, so the next NPC with the same id does not
               // auto-open.
               DataMgr.Instance.UserData.mTaskUnitId = 0;
           }
       }
       bool isMenuOpenTask = false;
       if (!ProjectSetting.IsStartWithBattleRun)
       {
           isMenuOpenTask = Convert.ToBoolean(luaFunction.Instance.doLuaFunction("GetIsAutoOpenMenu"));
       }

       return isContains && isMenuOpenTask;
    }

    public void ShowStory(string NpcName)
    {
        if (ProjectSetting.IsStartWithBattleRun)
        {
            return;
        }
        // Seeking stops before the story starts, so the actor does not keep walking during it.
        StopSeek();
        DoShowStory(NpcName);
    }

    public bool CheckNpcTalk(string NpcId)
    {
        if (ProjectSetting.IsStartWithBattleRun)
        {
            return false;
        }

        return Convert.ToBoolean(luaFunction.Instance.doLuaFunction("CheckNpcTalk", NpcId));
    }

    public void DoShowStory(string NpcId)
    {
        // Lua returns a pair [storyName, taskId]. NpcId must parse as an int so the nearby NPC can
        // be looked up by template id.
        object[] o = (object[])luaFunction.Instance.doLuaFunction("GetStoryNpc", NpcId);
        string storyName = o[0].ToString();
        int taskId = Convert.ToInt32(o[1]);
        // An empty name or a story that is already playing does nothing.
        if (storyName != string.Empty && !ImportLuaFunction.GetInstance().isDoingStory(storyName))
        {
            luaFunction.Instance.doLuaFunction("ShowHUD", false);
            TaskLuaStory taskLuaStory = new TaskLuaStory(storyName);
            IUnit u = GetNearestNpcByTempId(int.Parse(NpcId));
            if (u != null && u is TianyuAIUnit)
            {
                TianyuAIUnit npc = u as TianyuAIUnit;
                UnitFaceToActor(npc);
                ActorFaceToUnit(npc);
            }
            // Entering the story does nothing here. On exit the task is delivered, the HUD is
            // shown again, story mode is turned off and the NPC's facing sync is restored.
            taskLuaStory.onStory_event = delegate(bool flag)
            {
                if (flag)
                {
                }
                else
                {
                    luaFunction.Instance.doLuaFunction("DeliverTaskById", taskId);
                    luaFunction.Instance.doLuaFunction("ShowHUD", true);
                    luaFunction.Instance.doLuaFunction("SetIsStoryMode", false);
                    ClearFaceUnit();
                }
            };
            taskLuaStory.StartStory();

        }
    }

    /// <summary>
    /// Bosses and units that cannot turn keep their direction. Only one unit is held in mFaceUnit
    /// at a time, and the previous one gets its direction sync back before the new one is turned
    /// toward the actor on the flat plane.
    /// </summary>
    public void UnitFaceToActor(TianyuAIUnit unit)
    {
        if (unit == null)
        {
            return;
        }
        TianyuUnitProperties props = unit.Properties;
        if (props.UMonsterType == TianyuUnitProperties.MonsterType.Boss || unit.Info.IsTurnable == false)
        {
            return;
        }
        else
        {
            if (mFaceUnit != null)
            {
                mFaceUnit.isSyncDirection = true;
            }
            mFaceUnit = unit;
            unit.isSyncDirection = false;
            Vector3 forward = Actor.Position - unit.Position;
            forward.y = 0;
            unit.Forward = forward;
        }
    }

    public void ClearFaceUnit()
    {
        if (mFaceUnit != null)
        {
            mFaceUnit.isSyncDirection = true;
            mFaceUnit = null;
        }
    }

    public void ActorFaceToUnit(TianyuAIUnit unit)
    {
        if (unit == null)
        {
            return;
        }
        // The Y offset is inverted, and Atan gives -90..90 degrees, so 180 is added for negative x
        // to cover the full circle. With x = 0, the angle is +90 for positive y and -90 otherwise,
        // including 0. Example: unit 1 right and 1 higher gives (1, -1), so -45°, and SetDirection
        // receives +π/4.
        Vector2 offset = new Vector2(unit.X - Actor.X, Actor.Y - unit.Y);
        float angle = 0f;
        if (offset.x != 0f)
        {
            angle = Mathf.Atan(offset.y / offset.x);
            angle *= Mathf.Rad2Deg;
            if (offset.x < 0)
            {
                angle += 180.0f;
            }

        }
        else
        {
            if (offset.y > 0f)
            {
                angle = 90.0f;
            }
            else
            {
                angle = -90.0f;
            }
        }
        angle *= Mathf.Deg2Rad;
        Actor.SetDirection(-angle, false);
    }


    public void CloseUIDoStory()
    {
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            luaFunction.Instance.doLuaFunction("CloseUIDoStory");
        }
    }

    /// <summary>
    /// Builds the UI once. Local non-Moba battles outside the city and outside WeiMian also turn on
    /// auto battle when allowed. Every path enables operation.
    /// </summary>
    public void FBStart()
    {
        if (mIsUIInit == false)
        {
            InitUI();
            mIsUIInit = true;
        }

        if (!IsCity && (this is BattleClientLocal) && ! (this is BattleClientLocal_Moba)&& !GameSceneMgr.Instance.isWeiMian)
        {
            SetCanOperate(true);

            if (canAutoBattle())
            {
                AutoBattle(true);
            }
        }
        else
        {
            SetCanOperate(true);
        }
    }


    public void PlayEffectAnimation(string res, Action<AnimationInfo> callback, bool body = false, string str = "foot_buff")
    {
        // Builds an effect bound to the given part ("foot_buff" by default) and plays it on the
        // actor.
        LaunchEffect effect = new LaunchEffect();
        effect.Name = res;
        effect.BindBody = body;
        effect.BindPartName = str;
        Actor.PlayCustomEffect(effect);
    }

    public int PlayEffectAnimation(string res,TianyuAIUnit unit, Action<AnimationInfo> callback, bool body = false, string str = "foot_buff")
    {
        int handle = 0;
        LaunchEffect effect = new LaunchEffect();
        effect.Name = res;
        effect.BindBody = body;
        effect.BindPartName = str;
        // Returns the unit's effect id, or 0 when no unit is given.
        if (unit != null)
        {
            handle= unit.PlayCustomEffectReturnId(effect);
        }
        else
        {
            handle = 0;
        }
        
        return handle;
    }

    public void PlayIdle()
    {
        if (Actor != null && Actor.IsDead == false)
        {
            Actor.PlayIdle();
        }
    }

    public void SetCanOperate(bool can)
    {
        mCanOperate = can;
        // Disabling operation also clears any kept skill on the skill bar.
        if (!can && HudManager.Instance != null && HudManager.Instance.SkillBar != null)
        {
            HudManager.Instance.SkillBar.ClearKeep();
        }
    }

    public bool GetCanOperate()
    {
        // Replays are never operable. Otherwise both IsReady and the flag from SetCanOperate are
        // needed.
        if (IsReplay)
        {
            return false;
        }
        return IsReady() && mCanOperate;
    }

    public virtual bool GetCanAuto()
    {
        return true;
    }

    public virtual string GetAutoTip()
    {
        return string.Empty;
    }

    public void SetInterruptUnitSynchronization(bool v)
    {
        mInterruptUnitSynchronization = v;
    }

    public bool GetInterruptUnitSynchronization()
    {
        return mInterruptUnitSynchronization;
    }


    public void ShowAllBar(bool isShow)
    {
        ShowAllUnitInfoBar(isShow);
    }

    private void UpdateTalkBtnClickTime(int delta)
    {
        // While the talk button is locked, delta accumulates until it reaches mCacheSkillTimeMax,
        // then the button unlocks and the timer resets. With a limit of 500 and deltas of 200, it
        // unlocks on the third call.
        if (mCanClickTalkBtn == false)
        {
            mTalkBtnClickTime += delta;
            if (mTalkBtnClickTime >= mCacheSkillTimeMax)
            {
                mTalkBtnClickTime = 0;
                mCanClickTalkBtn = true;
            }
        }
    }

    public IUnit GetNearestNpc()
    {
        // Distance is measured edge to edge: center distance minus both body sizes, and it must be
        // at most 2. A center distance of 3 with sizes 0.5 and 0.7 gives 1.8, which is accepted.
        // Because of <=, a tie goes to the later entry.
        float dis = 2f;
        Vector2 actorP = new Vector2(Actor.X, Actor.Y);
        Vector2 p = Vector2.zero;
        IUnit nearestUnit = null;
        foreach (IUnit near in mNearNpcList)
        {
            if (CheckNoTalkNpc(near.Info.TemplateID))
            {
                continue;
            }
            p.Set(near.X, near.Y);
            float tdis = Vector2.Distance(actorP, p) - (Actor.Info.BodySize + near.Info.BodySize);
            if (tdis <= dis)
            {
                nearestUnit = near;
                dis = tdis;
            }
        }
        return nearestUnit;
    }

    public IUnit GetNearestNpcByTempId(int templateId)
    {
        // Same edge-to-edge search as GetNearestNpc, but only over units with the given template
        // id and with a limit of 9999.
        float dis = 9999f;
        Vector2 actorP = new Vector2(Actor.X, Actor.Y);
        Vector2 p = Vector2.zero;
        IUnit nearestUnit = null;
        foreach (IUnit near in mNearNpcList)
        {
            if (near.Info.TemplateID != templateId)
            {
                continue;
            }
            if (CheckNoTalkNpc(near.Info.TemplateID))
            {
                continue;
            }
            p.Set(near.X, near.Y);
            float tdis = Vector2.Distance(actorP, p) - (Actor.Info.BodySize + near.Info.BodySize);
            if (tdis <= dis)
            {
                nearestUnit = near;
                dis = tdis;
            }
        }
        return nearestUnit;
    }

    public IUnit GetNearestNpcByObjId(uint objId)
    {
        // Same search, filtered by object id, so it returns at most that one unit if it can talk.
        float dis = 9999f;
        Vector2 actorP = new Vector2(Actor.X, Actor.Y);
        Vector2 p = Vector2.zero;
        IUnit nearestUnit = null;
        foreach (IUnit near in mNearNpcList)
        {
            if (near.ObjectID != objId)
            {
                continue;
            }
            if (CheckNoTalkNpc(near.Info.TemplateID))
            {
                continue;
            }
            p.Set(near.X, near.Y);
            float tdis = Vector2.Distance(actorP, p) - (Actor.Info.BodySize + near.Info.BodySize);
            if (tdis <= dis)
            {
                nearestUnit = near;
                dis = tdis;
            }
        }
        return nearestUnit;
    }
}
