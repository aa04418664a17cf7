using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CommonAI.Zone;
using CommonAI.ZoneClient;
using CommonAIClient.Unity.Battle;
using CommonLang.Protocol;
using TianyuCommon.Plugins;

/// <summary>
/// The player's own unit: the view of the zone's actor. Its moves, skills and other actions go to
/// the zone through the ZoneActor.
/// </summary>
public class TianyuAIActor : TianyuAIUnit
{
    /// <summary>The unit the actor aims at.</summary>
    public class ActorTarget
    {
        public uint TargetId { get; private set; }
        public TianyuAIUnit Unit { get; private set; }

        public bool HasTarget()
        {
            return TargetId != 0 && Unit != null && !Unit.IsDisposed && !Unit.IsDead;
        }

        public void SetTarget(uint id, TianyuAIUnit unit)
        {
            TargetId = id;
            Unit = unit;
        }

        public void Clear()
        {
            TargetId = 0;
            Unit = null;
        }
    }

    private const string TOWARD_EFFECT = "/res/effect/ef_actor_toward.assetbundles";

    /// <summary>A skill asked for while the actor could not cast it yet (-1: none).</summary>
    public int CacheSkillID = -1;

    private readonly ActorTarget mTarget = new ActorTarget();
    private readonly List<string> mWeaponParts = new List<string>();
    private int mTowardEffect = -1;

    public TianyuAIActor(TianyuBattle battleScene, ZoneActor actor)
        : base(battleScene, actor)
    {
    }

    protected ZoneActor ZActor
    {
        get { return ZObj as ZoneActor; }
    }

    public ActorTarget Target
    {
        get { return mTarget; }
    }

    public int BaseSkillId
    {
        get { return Info.BaseSkillID != null ? Info.BaseSkillID.SkillID : 0; }
    }

    /// <summary>Whether a buff forbids the actor's skills.</summary>
    public bool isSlient
    {
        get { return HasBuff(p => p.IsSilent); }
    }

    /// <summary>Whether the actor follows its team's captain (then it does not walk by itself).</summary>
    public bool isFollow
    {
        get
        {
            return !Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun && ImportLuaFunction.GetInstance().isFollow();
        }
    }

    /// <summary>How a player stands to the actor's team (by the actor's team list).</summary>
    public TeamStateType getTeamInfo(string playerUUID)
    {
        if (VisibleInfo != null && VisibleInfo.Teamlist != null && !string.IsNullOrEmpty(playerUUID))
        {
            foreach (TianyuTeamList teamer in VisibleInfo.Teamlist)
            {
                if (teamer.TeamUUId == playerUUID)
                {
                    return teamer.TeamIndex == 0 ? TeamStateType.CaptainTeam : TeamStateType.MemberTeam;
                }
            }
        }
        return TeamStateType.NoTeam;
    }

    #region actions to the zone

    public void SendAction(IMessage action)
    {
        ObjectAction oa = action as ObjectAction;
        if (ZActor != null && oa != null)
        {
            ZActor.SendAction(oa);
        }
    }

    /// <summary>Whether the actor walks where the game leads it (a seek), not where the player steers.</summary>
    public bool IsAutoMoving { get; private set; }

    /// <summary>Walks along (dx, dy); auto tells a walk the game drives (a seek) from the player's stick.</summary>
    public void SendUnitAxis(float dx, float dy, bool auto)
    {
        IsAutoMoving = auto;
        SendAction(new UnitAxisAction(ObjectID, dx, dy));
    }

    public void SendUnitStopMove()
    {
        IsAutoMoving = false;
        SendAction(new UnitStopMoveAction(ObjectID));
    }

    public void SendUnitGuard(bool guard)
    {
        SendAction(new UnitGuardAction(ObjectID, guard));
    }

    public void SendUnitLaunchSkill(UnitLaunchSkillAction action)
    {
        SendAction(action);
    }

    /// <summary>Picks up a dropped item.</summary>
    public void UnitPickObject(uint itemObjectId)
    {
        SendAction(new UnitPickObjectAction(ObjectID, itemObjectId));
    }

    #endregion

    /// <summary>The actor's skills (as the lock gave them) go on the skill bar.</summary>
    public void initSkillbar(UnitSkillsInfo skills)
    {
        if (BattleScene != null && Properties != null && HudManager.Instance.SkillBar != null)
        {
            BattleScene.InitSkillBar(Properties, this);
        }
    }

    /// <summary>Walks the actor along the way to the seek point and tells the way finder where it stands.</summary>
    public void updateTransport(int delta)
    {
        if (BattleScene != null)
        {
            BattleScene.UpdateSeekWalk(this);
        }
    }

    #region weapons and marks

    /// <summary>Hangs the weapons on their bind parts (callback gets each weapon part's object).</summary>
    public void changeWeapon(List<WeaponChangeList> weapons, Action<GameObject> callback)
    {
        HideWeapon();
        foreach (WeaponChangeList weapon in weapons)
        {
            RenderUnit part = ReplacePart(weapon.weaponAssetFileName, Path.GetFileNameWithoutExtension(weapon.weaponAssetFileName), weapon.BindPartName);
            if (part != null)
            {
                mWeaponParts.Add(weapon.BindPartName);
                if (callback != null)
                {
                    callback(part.ObjectRoot);
                }
            }
        }
    }

    public void HideWeapon()
    {
        foreach (string partName in mWeaponParts)
        {
            RUnit.DetachPart(partName);
        }
        mWeaponParts.Clear();
    }

    /// <summary>The mark that shows which way the actor faces (off while it fights by itself).</summary>
    public void ShowActorTowardEff(bool isShow)
    {
        ShowBodyMark(TOWARD_EFFECT, isShow, ref mTowardEffect);
    }

    #endregion

    protected override void OnDead(UnitDeadEvent me)
    {
        base.OnDead(me);
        mTarget.Clear();
        CacheSkillID = -1;
        if (BattleScene != null)
        {
            BattleScene.StopSeek();
            BattleScene.ActorDeadRequest();
        }
    }
}
