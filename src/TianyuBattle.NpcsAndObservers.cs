/*
 * Handles the player's dealings with scene units: NPC lookup by seek point, NPC talk, tap
 * handling, PvP target choice, scene and click effects, skill-button animations driven by buffs,
 * and the observer view. A tap on a unit goes through OnUnitSelected into DoNpcFunc, which either
 * opens talk through NpcTalkNew, when the NPC is in mNearNpcList, or starts a seek toward it.
 * StartNpcTalkNew hides the HUD and other units and blocks operation, and ExitNpcTalkNew later
 * undoes this through ExitNpcTalkComplate, sometimes after a camera exit. For observing,
 * WitnessABattle sets doObserver, doSearchObserver and mObserverPlayerId, and SetObserverView then
 * rewires HeroInfo and the camera to the watched unit once it is ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CommonAIClient.Client;
using CommonAIClient.Unity;
using CommonAIClient.Unity.Utils;
using CommonAIClient.Unity.Battle;
using CommonAI;
using CommonAI.Zone;
using CommonAI.ZoneClient;
using CommonAI.Zone.ZoneEditor;
using CommonLang;
using TianyuCommon.Plugins;

public partial class TianyuBattle
{
	#region 寻NPC路逻辑
	/// <summary>
	/// Finds the first scene point whose trimmed name equals pointName and whose first attribute
	/// parses as an int, and treats that int as an NPC template id. The result is true if any unit
	/// in mNearNpcList has that template. For example, a point named "npc_a" with Attributes
	/// ["1002"] gives tempId 1002. If nothing matches, tempId stays 0, so the result is true only
	/// if a near NPC has template id 0.
	/// </summary>
	public bool IsNearNpcBySeekPoint(string pointName)
	{
		// Both guards log and bail out before mSceneData is read.
		if (this.IsDisposed)
		{
			UnityEngine.Debug.LogError("this.IsDisposed");
			return false;
		}

		if (!this.mLayerInited)
		{
			UnityEngine.Debug.LogError("!this.mLayerInited");
			return false;
		}

		List<PointData> datas = this.mSceneData.Points;
		int tempId = 0;
		foreach (var n in datas)
		{
			// Only the stored name is trimmed, so pointName must be passed without surrounding
			// whitespace.
			if (n.Name.Trim() == pointName)
			{
				string[] attributes = n.Attributes;
				if (attributes != null && !attributes[0].Equals(string.Empty))
				{
					int num;
					// A matching point whose first attribute is not numeric is skipped, and the
					// search goes on to later points.
					if (int.TryParse(attributes[0], out num))
					{
						tempId = num;
						break;
					}
				}
			}
		}

		foreach(var n in this.mNearNpcList)
		{
			if (n.Info.TemplateID == tempId)
			{
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Does the same point lookup as IsNearNpcBySeekPoint, then asks GetNearestNpcByTempId for a
	/// unit with that template.
	/// </summary>
	public IUnit GetNearestNpcBySeekPoint(string pointName)
	{
		if (this.IsDisposed)
		{
			UnityEngine.Debug.LogError("this.IsDisposed");
			return null;
		}

		if (!this.mLayerInited)
		{
			UnityEngine.Debug.LogError("!this.mLayerInited");
			return null;
		}

		List<PointData> datas = this.mSceneData.Points;
		int tempId = 0;
		foreach (var n in datas)
		{
			if (n.Name.Trim() == pointName)
			{
				string[] attributes = n.Attributes;
				if (attributes != null && !attributes[0].Equals(string.Empty))
				{
					int num;
					if (int.TryParse(attributes[0], out num))
					{
						tempId = num;
						break;
					}
				}
			}
		}
		
		// A template id of 0 means no point matched or parsed, so null comes back without a
		// lookup.
		if (tempId != 0)
		{
			return GetNearestNpcByTempId(tempId);
		}
		else
		{
			return null;
		}
	}
	
	#endregion

	#region npc对话
	/// <summary>
	/// True when the template id is in BattleRun.noTalkNPCList. DoNpcFunc uses this to walk the
	/// player toward such an NPC without ever opening talk.
	/// </summary>
	public bool CheckNoTalkNpc(int tempId)
	{
		if (BattleRun.noTalkNPCList.Contains(tempId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 开始与npc对话
	/// </summary>
	public void StartNpcTalkNew(bool hidePlayer = true)
	{
		// Stops any seek and resets the rocker first, so the player does not keep moving once talk
		// begins.
		StopSeek(true, true);
		HudManager.Instance.Rocker.Reset(true);
		HudManager.Instance.MainMenuInfo.Visible = false;
		HudManager.Instance.expManager.Visible = false;

        //驼背，停驼背的姿势
        HudManager.Instance.expManager.deleteUpAction(IsCity);

        luaFunction.Instance.doLuaFunction("ShowHUD", false);
		if (hidePlayer)
		{
			this.ShowAllBar(false);
			Actor.ShowUnit(false);
			this.ShowAllPlayer(false);
			this.ShowAllPet(false);
		}
		this.SetCanOperate(false);		
        // m_iUpdateActionObj holds an effect id on the actor, with -1 meaning none. The effect is
        // stopped and the field reset to -1, so it is not stopped twice.
        int effectId = HudManager.Instance.expManager.m_iUpdateActionObj;
        if (effectId != -1) {
            Actor.StopEffectById(effectId);
            HudManager.Instance.expManager.m_iUpdateActionObj = -1;
        }
	}

	/// <summary>
	/// mCanClickTalkBtn is cleared at entry, so repeated calls do nothing until the flag is set
	/// true again.
	/// </summary>
	public virtual void NpcTalkNew(IUnit unit, bool autoOpen = false)
	{
		if (!mCanClickTalkBtn)
		{
			return;
		}
		mCanClickTalkBtn = false;

		// When not started with battle run, Lua is told not to auto-open its menu. DoNpcFunc sets
		// it to true when it starts walking to an NPC instead.
		if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
		{
			luaFunction.Instance.doLuaFunction("SetIsAutoOpenMenu", false);
		}
		// Rocker touch stays off for the whole talk. ExitNpcTalkComplate turns it back on.
		RockerHud.mCanTouchRocker = false;
		if (unit is TianyuAINPC)
		{
			TianyuAINPC npc = unit as TianyuAINPC;

			// Builds a two-step sequence: "n_talk" for its own length, then the NPC's previous
			// animation with its earlier cross-fade, wrap mode and speed, so the NPC goes back to
			// what it was playing.
			SeqAnimExt seqAnim = SeqAnimExt.CreateSeqAnim();
            AnimDataExt data = SeqAnimExt.CreateAnimData();
			data.name = "n_talk";
			data.duration = npc.GetAnimLength("n_talk");
			seqAnim.AddAnim(data);
			
			data = SeqAnimExt.CreateAnimData();
			data.name = npc.LastAnimName;
			data.duration = npc.GetAnimLength(npc.LastAnimName);
			data.crossFade = npc.LastCrossFade;
			data.wrapMode = npc.LastWrapMode;
			data.speed = npc.LastSpeed;
			seqAnim.AddAnim(data);
			
			npc.PlaySeqAnim(seqAnim, false);
			// Remembered so ExitNpcTalkNew can read this NPC's properties when talk ends.
			mTalkNpcUint = npc;
			// The NPC's event runs only when the camera is not already in an NPC-talk sequence.
			if (npc != null && !CameraManager.Instance.mDoNpcTalk)
			{
				npc.DoEvent(autoOpen);
			}
		}
		else if (unit is CGUnit)
		{
			CGUnit npc = unit as CGUnit;
			TianyuUnitProperties properties = npc.Info.Properties as TianyuUnitProperties;

			// CG units skip the animation and hand their NPC data to GamePlayMgr.
			GamePlayMgr.Instance.DoCGNPCEvent(npc, properties.NPC);
		}
	}

	/// <summary>
	/// 退出npc对话
	/// </summary>
	public void ExitNpcTalkNew(Action callback = null)
	{
		luaFunction.Instance.doLuaFunction("ChangeCityOrBattle", TianyuBattle.IsCity);

		// Properties are read only from an undisposed talk NPC, and the reference is cleared
		// either way, so stale NPCs fall through to the plain path.
		TianyuUnitProperties properties = null;
		if (mTalkNpcUint != null && !mTalkNpcUint.IsDisposed)
		{
			properties = mTalkNpcUint.Properties;
			mTalkNpcUint = null;
		}

		// NPCs that use a talk camera first run the camera's exit, and only then complete.
		// Otherwise the talk-camera flag is cleared by hand and completion runs at once.
		if (properties != null && properties.isNeedTalkCamera)
		{
			CameraManager.Instance.ExitNpcTalk(() => ExitNpcTalkComplate(callback));
		}
		else
		{
            CameraManager.Instance.isInNpcTalkCamera = false;
            ExitNpcTalkComplate(callback);
		}
	}

	public void ExitNpcTalkComplate(Action callback = null)
	{
        // Reverses StartNpcTalkNew: the camera is reset, the exp UI and rocker come back, and
        // operation and the hidden units are restored.
        CameraManager.Instance.ResetCamera(true);

        HudManager.Instance.expManager.Visible = true;
		RockerHud.mCanTouchRocker = true;
		// Outside city, or in Net_GongHui_AnQuan, the main menu and HUD stay hidden and callback
		// is not invoked at all.
		if (IsCity && BattleClientData.Instance.BattleType != BattleClientType.Net_GongHui_AnQuan)
		{//战斗中被npc对话打断，战斗结束需要等主界面ui出来才能显示战场，不再这里特出显示战场
			HudManager.Instance.MainMenuInfo.Visible = true;
			luaFunction.Instance.doLuaFunction("ShowHUD", true);
			if (callback != null)
			{
				callback();
			}
		}
		this.SetCanOperate(true);
		this.ShowAllBar(true);
		// Actor is null-checked here, unlike in StartNpcTalkNew, so exit can run after the actor
		// is gone.
		if (Actor != null)
			Actor.ShowUnit(true);
		this.ShowAllPlayer(true);
		this.ShowAllPet(true);
		if (Actor != null)
			Actor.PlayCurrentStateAnim();

		// Fired last, after all visibility and control state is restored.
		EventManager.Fire("Event.NPCTalk.Exit", new object[0]);
	}
	#endregion

	#region 场景点击特效
	public void ClickTerrainEffect()
	{
		// The marker loads asynchronously. isLoadingClickEff stays true until
		// LoadClickTerrainEffect receives the object.
		string url = "/res/effect/ui/ef_ui_maparrow_01.assetbundles";
		isLoadingClickEff = true;
		ResourceManager.ResourceMgr.Instance.RequestUnitInstance(url, LoadClickTerrainEffect, null);
	}

	private void LoadClickTerrainEffect(string url, GameObject obj, object userdata)
	{
		// If the flag was already cleared when the load finished, the object is first handed to
		// AssetBoundleLoader.RemoveObject.
		if (obj != null)
		{
			if(!isLoadingClickEff)
				AssetBoundleLoader.RemoveObject(obj);
			
			mClickTerrainEff = obj;
			if (mClickTerrainEff != null)
			{
				// GetComponentsInChildren includes the root, so every object in the marker goes on
				// layer 8.
				Transform[] childs = mClickTerrainEff.GetComponentsInChildren<Transform>();
				foreach (Transform childtrans in childs)
				{
					childtrans.gameObject.layer = 8;
				}
				isLoadingClickEff = false;
				// The marker starts hidden with zeroed local rotation and position.
				// SetClickTerrainPos and ShowClickTerrain place and reveal it later.
				ShowClickTerrain(false);
				mClickTerrainEff.transform.localEulerAngles = Vector3.zero;
				mClickTerrainEff.transform.localPosition = Vector3.zero;
			}
		}
	}

	public void SetClickTerrainPos(Vector3 pos)
	{
		if (mClickTerrainEff != null)
		{
			// The tap point goes through NavRayHit before the marker is placed there.
			pos = pos.NavRayHit();
			mClickTerrainEff.transform.position = pos;
		}
	}
	public void ShowClickTerrain(bool isShow)
	{
		if (mClickTerrainEff != null)
		{
			mClickTerrainEff.SetActive(isShow);
		}
	}
	#endregion
	
	#region 点击人或者npc

	public void SetCanTouchUnit(bool can)
	{
		sceneTouchHandler.CanTouchUnit = can;
	}

	/// <summary>
	/// Looks the id up among battle objects and also in mCGUnits. An id found in both is handled
	/// twice.
	/// </summary>
	public void OnUnitSelected(uint id)
	{
		TianyuAICell unit = GetBattleObject(id);
		
		if (unit != null)
		{
			if (unit is TianyuAINPC)
			{
				if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
				{
					luaFunction.Instance.doLuaFunction("CloseEventItemNotice");
				}
				//锁定时不接取任务
				if (ImportLuaFunction.GetInstance().isFollow())
				{
					return;
				}

				TianyuAINPC npc = unit as TianyuAINPC;
				mClickUnit = npc;
				
				// ClickDown and ClickUp wrap DoNpcFunc, so the pressed state lasts only for that
				// call.
				npc.ClickDown();
				// The selection circle is not shown in Net_GongHui_AnQuan battles.
				if (BattleClientData.Instance.BattleType != BattleClientType.Net_GongHui_AnQuan)
					npc.ShowSelectCircle(true);

				DoNpcFunc(npc);
                npc.ClickUp();
            }
			else if (unit is TianyuAIPlayer)
			{
				TianyuAIPlayer player = unit as TianyuAIPlayer;
				mClickUnit = player;
				if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
				{
					luaFunction.Instance.doLuaFunction("CloseEventItemNotice");
				}
				if (BattleClientData.Instance.BattleType != BattleClientType.Net_GongHui_AnQuan)
					player.ShowSelectCircle(true);

				LookPlayerInfo(player);
			}
		}

		//dicCGUnit 程故事第一集的npc
		CGUnit unit_cg = null;
		if (mCGUnits.TryGetValue(id, out unit_cg))
		{
			//锁定时不接取任务
			if (ImportLuaFunction.GetInstance().isFollow())
			{
				return;
			}

			// For CG units, the circle is shown after DoNpcFunc and regardless of battle type.
			mClickUnit = unit_cg;
			DoNpcFunc(unit_cg);
			mClickUnit.ShowSelectCircle(true);
        }
	}

	public void OnMapTouch(Vector3 pos)
	{
		#region no battle run
		if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
		{
			luaFunction.Instance.doLuaFunction("CloseEventItemNotice");
		}
		#endregion
		// Map taps do nothing while following, outside city, in Local_Fam battles or during a
		// wedding.
		if (ImportLuaFunction.GetInstance().isFollow()||!IsCity||BattleClientData.Instance.BattleType==BattleClientType.Local_Fam||ImportLuaFunction.GetInstance().IsWedding())
		{
            return;
		}
		// The rocker is delayed by 200 and the current seek is stopped before the new target is
		// set.
		DoDelayRocker(200);
		StopSeek(true, true);
		
		SetClickTerrainPos(pos);
		// The height is dropped to 0 before converting to zone coordinates with TotalHeight.
		Vector2 seekPos = CommonAIClient.Unity.Utils.Extensions.UnityPos2ZonePos(this.TotalHeight, new Vector3(pos.x, 0f, pos.z));

		// Flags the move agent as a click move before seeking, so CheckClickPos can tell this move
		// from others.
		SetClickPos(true);
		StartSeek(seekPos.x, seekPos.y, false);
	}

	public void OnPinchMoveEvent(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{

	}

	public void OnPinchEndEvent(Vector2 fingerPos1, Vector2 fingerPos2)
	{

	}

	public void SetClickPos(bool isClick)
	{
		if (mMoveAgent != null)
		{
			mMoveAgent.isClickPos = isClick;
		}
	}

	/// <summary>
	/// When the current move came from a tap, clears the seek stored in UserData.
	/// </summary>
	public void CheckClickPos()
	{
		if (mMoveAgent != null)
		{
			if (mMoveAgent.isClickPos)
			{
				DataMgr.Instance.UserData.ClearSeek();
			}
		}
	}

	public virtual void LookPlayerInfo(TianyuAIPlayer player)
	{
		DoLookPlayerInfo(player);
	}

	/// <summary>
	/// Undoes the selection: releases an NPC's pressed state, hides the circle and forgets the
	/// unit.
	/// </summary>
	public void ClearClickUnit()
	{
		if (mClickUnit != null)
		{
			if (mClickUnit is TianyuAINPC)
			{
				(mClickUnit as TianyuAINPC).ClickUp();
			}
			mClickUnit.ShowSelectCircle(false);
			mClickUnit = null;
		}
	}

	/// <summary>
	/// Works only when not started with battle run, and skips players with either wedding buff.
	/// </summary>
	public void DoLookPlayerInfo(TianyuAIPlayer player)
	{
		if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
		{
			if (player != null)
			{
				if (player.isWeddingMainBuff || player.isWeddingWifeBuff)
				{
					return;
				}
				// PlayerUUID must be numeric, because int.Parse throws otherwise.
				luaFunction.Instance.doLuaFunction("LookPlayerInfo", int.Parse(player.PlayerUUID));
			}
		}
	}

    /// <summary>
    /// NPCs in CheckNoTalkNpc's list are only walked to. For example, a talkable NPC whose ObjectID
    /// is in mNearNpcList opens talk at once and returns. A farther one gets the auto-open menu
    /// flag and mTaskUnitId set, then a click-flagged seek to its position.
    /// </summary>
    public virtual void DoNpcFunc(IUnit npc)
	{
		if (npc != null)
		{
			//敢死队寻npc路逻辑
			TianyuUnitProperties npcProperties = npc.Info.Properties as TianyuUnitProperties;

			bool outcircle = CheckNoTalkNpc(npc.Info.TemplateID);
			foreach (IUnit unit in this.mNearNpcList)
			{
				if (unit != null && unit.ObjectID == npc.ObjectID && !outcircle)
				{
					bool autoOpen = false;
					NpcTalkNew(npc, autoOpen);
					return;
				}
			}
			if (!outcircle)
			{
				#region no battle run
				if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
				{
					luaFunction.Instance.doLuaFunction("SetIsAutoOpenMenu", true);
				}
				#endregion

				//敢死队寻npc路逻辑
				DataMgr.Instance.UserData.mTaskUnitId = (int)npc.ObjectID;
			}

			SetClickPos(true);
			StartSeek(npc.X, npc.Y, false);
        }
    }
	#endregion
    #region 车战


	/// <summary>
	/// 轮询战斗创建的Player，设置天梯目标
	/// </summary>
	public void AddTiantiTarget()
	{
		foreach (TianyuAICell unit in this.mBattleObjects.Values)
		{
			if (unit is TianyuAIPlayer)
			{
				TianyuAIPlayer player = unit as TianyuAIPlayer;
				if (AddTiantiUnit(player))
				{
					TagertId = 0;
					TagertId2 = 0;
					doSerchTagert = false;
					break;
				}
			}
		}
	}
	/// <summary>
	/// Only stores the two role ids and raises doSerchTagert. serchTarget does the matching.
	/// </summary>
	public void addPvPTarget(int rid, int rid2)
	{
		doSerchTagert = true;
		TagertId = rid;
		TagertId2 = rid2;
	}
	public void UpdateBlood(int rid, int oldHP, int newHP, int maxHP)
	{
		luaFunction.Instance.doLuaFunction("UpdateTeamHp", rid, oldHP, newHP, maxHP);
	}

    public void updataGuardStatusChange(int rid, bool IsGuard)
    {
        luaFunction.Instance.doLuaFunction("UpdateGuardStatusChange", rid, IsGuard);
    }
	public void updatePVPmp(int rid, int oldMP, int newMP, int maxMP)
	{
		luaFunction.Instance.doLuaFunction("UpdateTeamMp", rid, oldMP, newMP, maxMP);
	}
	/// <summary>
	/// Walks a copy of mBattleObjects.Values and accepts only players whose PlayerUUID equals one
	/// of the ids as a string. The first one AddTiantiUnit accepts clears the search state.
	/// </summary>
	public void serchTarget(int rid, int rid2)
	{
		Debugger.LogError("rid=" + rid + " rid2=" + rid2);
		List<TianyuAICell> lis = new List<TianyuAICell>(this.mBattleObjects.Values);
		foreach (TianyuAICell unit in lis)
		{

			if (unit is TianyuAIPlayer)
			{
				TianyuAIPlayer player = unit as TianyuAIPlayer;
				if (player.PlayerUUID == rid.ToString() || player.PlayerUUID == rid2.ToString())
				{
					if (AddTiantiUnit(player))
					{
						TagertId = 0;
						TagertId2 = 0;
						doSerchTagert = false;
						break;
					}
				}
			}
		}
	}
	#endregion
	#region 其他

	/// <summary>
	/// These four move hooks do nothing here and are virtual for overriding.
	/// </summary>
	public virtual void SetActorLocalMove(Vector2 pos, float angle)
	{

	}

	public virtual void SetActorMove(Vector2 pos, float angle)
	{

	}

	public virtual void SetActorGrid(Vector2 pos, float angle, bool force)
	{

	}

	public virtual void AddActorMoveList(int id, Vector2 pos, Action cb)
	{
		
	}

	/// <summary>
	/// A unit qualifies when its Force is below 10 and differs from both the actor's Force and the
	/// actor's Force minus 10. For example, with actor Force 12, Forces 12 and 2 are rejected,
	/// Force 3 is accepted and Force 15 fails the below-10 test.
	/// </summary>
	public bool AddTiantiUnit(TianyuAIUnit unit)
	{
		Debugger.LogError("unit.force1=" + unit.Force + " unit.Object=" + unit.ObjectID + " unitUUid=" + unit.PlayerUUID);
		if (unit.Force < 10 && unit.Force != this.Actor.Force && unit.Force != this.Actor.Force - 10)
		{
			this.Actor.Target.SetTarget(unit.ObjectID, unit);
			Debugger.LogError("unit.force2=" + unit.Force + " unit.Object=" + unit.ObjectID + " unitUUid=" + unit.PlayerUUID);
			ShowTargetInfoUI(unit);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Loads the effect named by the scene's mSceneEffect as
	/// "/res/effect/&lt;name&gt;.assetbundles". Nothing is requested when the name is empty.
	/// </summary>
	public void SceneEffect()
	{
		if (this.IsDisposed)
		{
			UnityEngine.Debug.LogError("this.IsDisposed");
			return;
		}
		if (!this.mLayerInited)
		{
			UnityEngine.Debug.LogError("!this.mLayerInited");
			return;
		}
		TianyuSceneProperties properties = mSceneData.Properties as TianyuSceneProperties;
		
		if(properties.mSceneEffect != string.Empty)
		{
			string url = "/res/effect/" + properties.mSceneEffect + ".assetbundles";
			ResourceManager.ResourceMgr.Instance.RequestUnitInstance(url, LoadSceneEffect, null);
		}
	}

	private void LoadSceneEffect(string url, GameObject obj, object userdate)
	{
		if (this == null)
			return;
		// The effect is parented to the main camera with zeroed local transform. Without a main
		// camera it is stored but left unparented.
		mSceceEffect = obj;
		if (Camera.main != null)
		{
			mSceceEffect.transform.SetParent (Camera.main.transform);
			mSceceEffect.transform.localEulerAngles = Vector3.zero;
			mSceceEffect.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Runs only while an effect is held. It then also collects every child of the battle camera,
	/// not just the stored effect.
	/// </summary>
	public void ClearSceceEffect()
	{
		if (mSceceEffect != null) {
			ResourceManager.ResourceMgr.Instance.CollectUnitInstance (mSceceEffect);
			mSceceEffect = null;
			Camera cam = CameraManager.Instance.BattleCamera.camera;
			if (cam != null) {
				// The child count is read once before the loop.
				int count = cam.transform.childCount;
				for (int i = 0; i < count; i++) {
					ResourceManager.ResourceMgr.Instance.CollectUnitInstance (cam.transform.GetChild (i).gameObject);
				}
			}
		}
	}

    public bool CheckNeedShowSkillAnimationBuff(int buffId) {
        foreach (int buff in ShowSkillAnimBuffList) {
            if (buff == buffId) {
                return true;
            }
        }

        return false;
    }

    public void AddShowSkillAnimationUnit(TianyuAIUnit unit) {
        // Keyed by ObjectID, so adding a unit twice keeps the first entry.
        if (!ShowSkillBuffUnit.ContainsKey(unit.ObjectID)) {
            ShowSkillBuffUnit.Add(unit.ObjectID, unit); 
        }
    }

    public void RemoveShowSkillAnimationUnit(TianyuAIUnit unit) {
        if (ShowSkillBuffUnit.ContainsKey(unit.ObjectID)) {
            ShowSkillBuffUnit.RemoveByKey(unit.ObjectID);
        }
    }

    /// <summary>
    /// Returns during replay or without a Battle. Every weapon skill whose template lists buffId
    /// turns on the animation at its SkillIndex, so several buttons can light for one buff.
    /// </summary>
    public void ShowSkillAnimation(int buffId) {

        if (IsReplay) {//回放不需要显示技能动画
            return;
        }

        if (Battle == null) {
            return;
        }
        TianyuUnitProperties uprop = Battle.Actor.Info.Properties as TianyuUnitProperties;
        
        List<GameSkill> skillsList = uprop.ServerData.Skills.WeaponSkills;
        for (int i = 0; i < skillsList.Count; i++) {
            GameSkill skill = skillsList[i];
            SkillTemplate skillTemplate = TianyuBattleManager.Templates.getSkill(skill.SkillID);
            if (skillTemplate != null) {

                TianyuSkillProperties tp = (skillTemplate.Properties as TianyuSkillProperties);
                if (tp != null && tp.TianyuBuffTemplateIDList != null && tp.TianyuBuffTemplateIDList.Count > 0) {

                    foreach (TianyuBuffTemplateList data in tp.TianyuBuffTemplateIDList) {
                        if (data.BuffTemplateID == buffId) {
                            HudManager.Instance.SkillBar.ShowSkillAnimation(skill.SkillIndex, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// True if any registered unit currently has a buff with this template id. A fresh list is
    /// filled for each unit.
    /// </summary>
    public bool CheckOtherUnitBuff(int buffId) {
        foreach (TianyuAIUnit u in ShowSkillBuffUnit.Values) {
            List<ZoneUnit.BuffState> bufflist = new List<ZoneUnit.BuffState>();

            u.GetBuffStatus(bufflist);
            foreach (ZoneUnit.BuffState state in bufflist) {
                if (state.Data.TemplateID == buffId) {
                    return true;
                }
            }
        }

        return false;
    }

    public void HideSkillAnimation(int buffId) {
        // Mirrors ShowSkillAnimation but turns the animations off, and also returns when the
        // weapon skill list is null.
        if (Battle == null || IsReplay) {
            return;
        }
        TianyuUnitProperties uprop = Battle.Actor.Info.Properties as TianyuUnitProperties;
        List<GameSkill> skillsList = uprop.ServerData.Skills.WeaponSkills;
        if (skillsList == null) {
            return;
        }
        for (int i = 0; i < skillsList.Count; i++) {
            GameSkill skill = skillsList[i];
            SkillTemplate skillTemplate = TianyuBattleManager.Templates.getSkill(skill.SkillID);
            if (skillTemplate != null) {

                TianyuSkillProperties tp = (skillTemplate.Properties as TianyuSkillProperties);
                if (tp != null && tp.TianyuBuffTemplateIDList != null && tp.TianyuBuffTemplateIDList.Count > 0) {

                    foreach (TianyuBuffTemplateList data in tp.TianyuBuffTemplateIDList) {
                        if (data.BuffTemplateID == buffId) {
                            HudManager.Instance.SkillBar.ShowSkillAnimation(skill.SkillIndex, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears every skill-bar animation plus the weapon-change and roll animations, whatever buffs
    /// are active.
    /// </summary>
    public void HideAllSkillAnimation() {
        HudManager.Instance.SkillBar.HideAllSkillAnimation();
        HudManager.Instance.ChangeTarget.ShowChangeWeaponAnim(false);
        HudManager.Instance.RollSkill.ShowRollSkillAnim(false);
    }





    /****************************观战**********/
    public string ObServerPlayerID
    {
        get { return mObserverPlayerId; }
    }

    /// <summary>
    /// 清楚进入战斗中的游戏观战者信息
    /// </summary>
    public void ClearObserver()
    {
        // Resets all three observer fields, so SetObserverView and the view setters stop acting.
        doObserver = false;
        mObserverPlayerId = string.Empty;
        doSearchObserver = false;
    }

    /// <summary>
    /// 开始复活动画
    /// </summary>
    /// <param name="playerId"></param>
    public void ProcessReliveAni(int playerId)
    {
        TianyuAIUnit unit = GetPlayerOrActorByPlayerUUID(playerId);
        if (unit != null)
        {
            // The id is kept so ReliveAni can stop this rescue effect before playing the revive
            // one.
            mRescueEffectId = PlayEffectAnimation("/res/effect/ui/ef_ui_rescue.assetbundles", unit, (AnimationInfo sender) =>
            {
                return;
            }, true, "foot_buff");
        }
    }

    /// <summary>
    /// 播放复活动画
    /// </summary>
    /// <param name="playerId"></param>
    public void ReliveAni(int playerId)
    {
        // When the revived player is the local actor, the dead UI is closed first, unless started
        // with battle run.
        if (Actor.PlayerUUID == playerId.ToString())
        {
            // 播放过death动画之后，会自动播放到剧情
            if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
            {
                luaFunction.Instance.doLuaFunction("CloseUiByTag", UITAG.GetTag("GameUiCommonDead"));
            }
        }
        TianyuAIUnit unit = GetPlayerOrActorByPlayerUUID(playerId);
        if (unit != null)
        {
            // mRescueEffectId is reset to -1 so a later revive does not stop an unrelated effect.
            if (mRescueEffectId != -1)
            {
                unit.StopEffectById(mRescueEffectId);
                mRescueEffectId = -1;
            }
            PlayEffectAnimation("/res/effect/ui/ef_ui_revive.assetbundles", unit, (AnimationInfo sender) =>
            {
                return;
            }, true, "foot_buff");
        }
    }

    /// <summary>
    /// 某玩家进入了游戏战斗中的观战，我们等待其出现在场景中
    /// </summary>
    /// <param name="playerId"></param>
    public void WitnessABattle(int playerId)
    {
        Debugger.LogError("=====WitnessABattle==="+playerId);
        // GuanID is stored before the self check, so it stays set even when observing is cleared.
        DataMgr.Instance.UserData.GuanID = playerId;

        //看到是自己观战自己： 清空观战的信息
        if (this.Actor != null && this.Actor.PlayerUUID.Equals(playerId.ToString()))
        {
            ClearObserver();
            return;
        }

        //只在收到观战者的观战消息之后志道被观者出现在战斗中了，UI才会能根据需求切换视察和激活主角信息的显示
        doObserver = true;//是否处于观战状态?
        doSearchObserver = true;//是否开始接受观战目标?
        //由于是进入了别人的观战之中，所以需要保存下别人的playerId, 当有人在战斗中加入之后，并且名称与这个ID相同，则激活之
        this.mObserverPlayerId = playerId.ToString();
    }

    public void SetCameraByUUId(string uuid)
    {
        // Does nothing when no unit has this UUID. Otherwise it also replaces mObserverPlayerId.
        TianyuAIUnit unit = GetFirstBattleUnitByPlayerUUID(uuid);
        if (unit != null)
        {
            mObserverPlayerId = uuid;
            this.SetCameraByUUId(unit);
        }
    }

    public void SetCameraByUUId(TianyuAIUnit unit)
    {
        // Order matters: position handlers are cleared from other units before the watched one is
        // hooked and its skills are set up.
        ClearPositionChange();
        SetUnitPositionChange(unit);
        initGuanzhanSkill(unit);
    }

    public void SetObserverViewByUnit(TianyuAIUnit unit)
    {
        // Acts only while observing and searching, and only for the unit whose UUID matches
        // mObserverPlayerId.
        if (this.doObserver && this.doSearchObserver && unit != null && unit.PlayerUUID == this.mObserverPlayerId)
        {
            Debugger.Log("===get unit id === " + unit.PlayerUUID);

            HudManager.Instance.HeroInfo.InitUserInfo(unit.HP, unit.MaxHP, unit.MP, unit.MaxMP);
            HudManager.Instance.HeroInfo.setNowName(unit.ObjectName);

            TianyuUnitProperties _properties = unit.Properties;
            //改为读取数据库表
            HudManager.Instance.HeroInfo.SetHeadIcon(_properties.HeadIcon);

            //观看者已经添加信息了进HeroInfo之中，在此先移除，然后再添加，如此可以简化
            if (!IsReplay)//重连观战模式不移除
            {
                // Outside replay, the actor's handlers are detached from HeroInfo so the actor's
                // changes do not overwrite the watched unit's values.
                this.Actor.OnHPChangetoLua -= new TianyuAIUnit.OnHPChangeHandletoLua(this.UpdateBlood);
                this.Actor.OnMPChangeLua -= new TianyuAIUnit.OnMPChangeHandleLua(this.updatePVPmp);
                this.Actor.OnHPChange -= new TianyuAIUnit.OnHPChangeHandle(HudManager.Instance.HeroInfo.SetUserHP);
                this.Actor.OnMPChange -= new TianyuAIUnit.OnMPChangeHandle(HudManager.Instance.HeroInfo.SetUserAnger);
                this.Actor.OnBuffAdd -= new TianyuAIUnit.OnBuffAddHandle(HudManager.Instance.HeroInfo.BuffAdd);

                this.Actor.OnBuffRemove -= new TianyuAIUnit.OnBuffRemoveHandle(HudManager.Instance.HeroInfo.BuffRemove);
            }

            unit.OnHPChange += new TianyuAIUnit.OnHPChangeHandle(HudManager.Instance.HeroInfo.SetUserHP);
            unit.OnMPChange += new TianyuAIUnit.OnMPChangeHandle(HudManager.Instance.HeroInfo.SetUserAnger);
            unit.OnBuffAdd += new TianyuAIUnit.OnBuffAddHandle(HudManager.Instance.HeroInfo.BuffAdd);
            unit.OnBuffRemove += new TianyuAIUnit.OnBuffRemoveHandle(HudManager.Instance.HeroInfo.BuffRemove);
            // Buffs the unit already has are pushed into HeroInfo, since the new handlers only see
            // later changes. The pooled list is released at the end of the using block.
            using (var bufflist = ListObjectPool<ZoneUnit.BuffState>.AllocAutoRelease())
            {
                unit.GetBuffStatus(bufflist);
                //显示buff图标
                foreach (ZoneUnit.BuffState state in bufflist)
                {
                    if (HudManager.Instance != null && HudManager.Instance.HeroInfo != null)
                    {
                        HudManager.Instance.HeroInfo.BuffAdd(state.Data);
                    }
                }
            }

            ViewUnitLeft = unit;
            HudManager.Instance.HeroInfo.ViewPlayerUUID = unit.PlayerUUID;

            // Clearing the search flag makes this setup run once per WitnessABattle.
            this.doSearchObserver = false;//是否开始接受观战目标?

            SetCameraByUUId(unit);
        }
    }

    public void SetDeathObserverViewByUnit(TianyuAIUnit unit)
    {
        // The death-camera variant only switches the camera and leaves HeroInfo alone.
        if (this.doObserver && this.doSearchObserver && unit != null && unit.PlayerUUID == this.mObserverPlayerId)
        {
            Debugger.LogError("===SetDeathObserverViewByUnit unit id === " + unit.PlayerUUID);

            this.doSearchObserver = false;//是否开始接受观战目标?
            SetCameraByUUId(unit);
        }
    }

    public void DelegateHeroInfo(IUnit unit)
    {
        #region 处理上次观战的主角移除
        // The previous unit's HeroInfo handlers are removed first, unless that unit is the actor.
        // mLastViewUnit itself is not updated here.
        if (mLastViewUnit != null && mLastViewUnit != this.Actor && mLastViewUnit is TianyuAIUnit)
        {
            TianyuAIUnit u = mLastViewUnit as TianyuAIUnit;
            u.OnHPChange -= new TianyuAIUnit.OnHPChangeHandle(HudManager.Instance.HeroInfo.SetUserHP);
            u.OnMPChange -= new TianyuAIUnit.OnMPChangeHandle(HudManager.Instance.HeroInfo.SetUserAnger);
            u.OnBuffAdd -= new TianyuAIUnit.OnBuffAddHandle(HudManager.Instance.HeroInfo.BuffAdd);

            u.OnBuffRemove -= new TianyuAIUnit.OnBuffRemoveHandle(HudManager.Instance.HeroInfo.BuffRemove);
        }
        #endregion
        //观看者已经添加信息了进HeroInfo之中，在此先移除，然后再添加，如此可以简化
        if (unit != null && unit != this.Actor && unit is TianyuAIUnit)
        {
            TianyuAIUnit u = unit as TianyuAIUnit;
            HudManager.Instance.HeroInfo.InitUserInfo(u.HP, u.MaxHP, u.MP, u.MaxMP);
            HudManager.Instance.HeroInfo.setNowName(u.ObjectName);
            TianyuUnitProperties _properties = u.Properties;
            //改为读取数据库表
            HudManager.Instance.HeroInfo.SetHeadIcon(u.VisibleInfo.BaseInfo.HeadIcon);

            u.OnHPChange += new TianyuAIUnit.OnHPChangeHandle(HudManager.Instance.HeroInfo.SetUserHP);
            u.OnMPChange += new TianyuAIUnit.OnMPChangeHandle(HudManager.Instance.HeroInfo.SetUserAnger);
            u.OnBuffAdd += new TianyuAIUnit.OnBuffAddHandle(HudManager.Instance.HeroInfo.BuffAdd);
            u.OnBuffRemove += new TianyuAIUnit.OnBuffRemoveHandle(HudManager.Instance.HeroInfo.BuffRemove);
        }
    }

    /// <summary>
    /// Acts only once the watched unit exists, its model is ready and mIsUIInit is set. It then
    /// picks the death or normal view by UserData.hasDeathCamera.
    /// </summary>
    public void SetObserverView()
    {
        if (this.doObserver && this.doSearchObserver)
        {
            TianyuAIUnit unit = this.GetObserver(this.mObserverPlayerId);
            if (unit != null && unit.IsModelInited() && mIsUIInit)
            {
                if (DataMgr.Instance.UserData.hasDeathCamera)
                {
                    SetDeathObserverViewByUnit(unit);
                }
                else
                {
                    SetObserverViewByUnit(unit);
                }
            }
        }
    }

    public TianyuAIUnit GetObserver(string playerId)
    {
        return GetFirstBattleUnitByPlayerUUID(playerId);
    }

    //清除位置变化事件
    public void ClearPositionChange()
    {
        //不是自己 清理委托
        foreach (TianyuAICell unit in this.mBattleObjects.Values)
        {
            // The actor's own position handler is left attached. mLastViewUnit is forgotten only
            // if it was one of the cleared units.
            if (unit is TianyuAIUnit && !(unit is TianyuAIActor))
            {
                TianyuAIUnit u = unit as TianyuAIUnit;
                if (u.OnPositonChange != null)
                {
                    u.OnPositonChange = null;
                    if (mLastViewUnit != null && mLastViewUnit == u)
                        mLastViewUnit = null;
                }
            }
        }

    }
    #endregion
} 
