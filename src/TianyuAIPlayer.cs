/*
 * Client-side player unit for other players, or for a story actor. The constructor keeps
 * animations running off-screen, clones the actor's properties for story actors, adds combat bars
 * outside city scenes and works out the team state. Load builds the model from avatar parts in the
 * same way as the NPC: the body and head are queued together, then the equipment loads one part at
 * a time, and mounts are set up after the body. ShowPlayer applies visibility by scene type, the
 * player is hidden during the NPC talk camera, and the SOS button can send a help-revive request
 * for a dead teammate.
 */
using System;
using System.IO;
using System.Collections.Generic;
using CommonAIClient.Unity.Utils;
using CommonAIClient.Unity.Battle;
using CommonAI.Zone.Helper;
using UnityEngine;
using TianyuCommon.Plugins;
using TianyuCommon.Message;
using TianyuCommon.PlayerVisibleData;
using Pomelo.DotNetClient;
using Debuger;
using Assets.Scripts.Game.Story;
using Assets.Scripts.Setting;

/// <summary>
/// Player
/// </summary>
public class TianyuAIPlayer : TianyuAIUnit
{
    List<AttachLoadInfo> mEquipLoads = new List<AttachLoadInfo>();
    int mEquipLoadIndex = 0;

    public TianyuAIPlayer(TianyuBattle battleScene, CommonAI.ZoneClient.ZoneUnit unit,
        OnMapPointCallBack MapPointCallBack = null)
        : base(battleScene, unit, MapPointCallBack)
    {
        // AlwaysAnimate keeps the animation running even when the renderer is off-screen.
        RUnit.SetAnimationCullingType(AnimationCullingType.AlwaysAnimate);

        if (BattleStoryManager.GetInstance().isStoryActor(ObjectID))
        {
            // 此处要加一个克隆，否则该类型对象使用的数据结构就是OBJECTUNIT_TYPE_ACTOR的数据结构
            ZUnit.Info.Properties = (Actor.Info.Properties as TianyuUnitProperties).Clone() as TianyuUnitProperties;
        }
        TianyuUnitProperties properties = ZUnit.Info.Properties as TianyuUnitProperties;



        // The SOS bar, foot circle and number bar are added only outside city scenes.
        if (!TianyuBattle.IsCity)
        {
            AddSOSBar(ObjectRoot);
            FootCircle();
            AddNumberBar();
        }

        SelectCircleForceEffect();

        // 队伍
        ShowPlayer();
        TianyuAIActor main = Actor;
        if (main != null)
        {
            // The team state comes from the local actor's team info for this player's UUID.
            TeamState = main.getTeamInfo(PlayerUUID);
        }

        if (TeamState == TeamStateType.NoTeam)
        {
            // With no team, the player counts as captain when an entry in its own team list has
            // TeamIndex 0 and its UUID; a null or empty list leaves NoTeam.
            List<TianyuTeamList> teamList = VisibleInfo.Teamlist;
            if (teamList != null && teamList.Count > 0)
            {
                foreach (TianyuTeamList teamer in teamList)
                {
                    if (teamer.TeamIndex == 0 && teamer.TeamUUId == PlayerUUID)
                    {
                        TeamState = TeamStateType.CaptainTeam;
                        break;
                    }
                }
            }
        }
        else
        {
            // Any other team state marks this player as a teammate of the local player.
            isMineTeamer = true;
        }

        AddInfoBar();

        BattleStoryManager.GetInstance().AddStroyObjectCallBack(this);
    }

    public override void OnRemoved()
    {
        DisposeDelayMS = 0;
        base.OnRemoved();
    }

    protected override void Load()
    {
        mEquipLoads.Clear();
        mEquipLoadIndex = 0;
        string fileName = string.Empty;
        string color = string.Empty;
        // This assumes the visible info is PlayerVisibleDataB2C. For any other type the as cast
        // gives null and reading AvatarList throws a NullReferenceException.
        List<TianyuAvatarInfo> avatarList = (SyncInfo.VisibleInfo as PlayerVisibleDataB2C).AvatarList;

        InitAvatarList(avatarList);

        AvatarHelp.InitParts(avatarList, ref fileName, ref color, ref mEquipLoads);
        if (!string.IsNullOrEmpty(fileName))
        {
            LoadTask queueLoadTask = AddQueueLoad(false);
            queueLoadTask.AddLoad(fileName, Path.GetFileNameWithoutExtension(fileName), (succ, aoe) => OnQueueLoadFinish(succ, aoe));

            RUnit.SetMatColor(color);

            AttachLoadInfo headInfo = null;
            AvatarHelp.PopHeadAvatar(mEquipLoads, out headInfo);
            if (headInfo != null)
            {

                RenderUnit displayCell = RUnit.AttachPart(headInfo.dummy, headInfo.dummy) as RenderUnit;
                queueLoadTask.AddLoad(headInfo.fileName, Path.GetFileNameWithoutExtension(headInfo.fileName),
                    (succ, aoe) =>
                    {
                        // A slot disposed before loading finished gets its asset unloaded, not
                        // attached.
                        if (displayCell.IsDisposed)
                        {
                            BattleFactory.Instance.GameObjectAdapter.Unload(ref aoe);
                            return;
                        }

                        if (succ)
                        {
                            displayCell.SetModel(aoe);
                        }
                    });

                displayCell.SetMatColor(headInfo.fileColor);
            }

        }
        else
        {
            // Without an avatar body file, the unit's own FileName loads only when
            // IsStartWithBattleRun is set; otherwise nothing loads here.
            if (ProjectSetting.IsStartWithBattleRun)
            {
                fileName = ZUnit.Info.FileName;
                LoadModel(fileName, Path.GetFileNameWithoutExtension(fileName));
            }
        }
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            // The equipment chain and the mounts start only after the body model loaded
            // successfully.
            LoadEquip(mEquipLoadIndex);
            InitMounts();
        }
    }

    void LoadEquip(int index)
    {
        // Ends the chain when the index reaches the count; an empty list ends it at once.
        if (index == mEquipLoads.Count)
        {
            mEquipLoads.Clear();
            return;
        }

        string name = Path.GetFileNameWithoutExtension(mEquipLoads[index].fileName);
        string color = mEquipLoads[index].fileColor;
        RenderUnit unit = ReplacePart(mEquipLoads[index].fileName, name, mEquipLoads[index].dummy);
        unit.SetMatColor(color);
    }

    protected override void OnLoadAttachFinish(RenderUnit displayCell, bool succ, AssetObjectExt aoe)
    {
        base.OnLoadAttachFinish(displayCell, succ, aoe);
        // Each finished attach loads the next part in order.
        LoadEquip(++mEquipLoadIndex);
    }

    public void LoadWeaponCallBack(GameObject obj)
    {
        // Visibility is applied again after a weapon loads, so the new part follows the current
        // show state.
        ShowPlayer();
    }

    private void ChangeActorShader(GameObject obj, byte force)
    {
    }

    protected override void OnUpdate(float deltaTime)
    {
        // While the NPC talk camera is active, a visible player is hidden on each update; nothing
        // in this method shows it again.
        if (CameraManager.Instance.isInNpcTalkCamera && IsShow)
        {
            ShowUnit(false);
        }
        base.OnUpdate(deltaTime);
    }

    public void ShowPlayer()
    {
        if (RUnit == null)
        {
            return;
        }

        // Same scene list as for pets plus JiangShi; in those scenes the player is always shown
        // and rendering is enabled.
        if (DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.LADDER
             && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Local_Replay
             && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Local_TeamReplay
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.PVP
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.ARENA_BATTLE
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.Dungeon_Team
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.JiangShi
            && DataMgr.Instance.UserData.mSceneType != PublicConst.SceneType.LEAGON_MATCH
            )
        {
            if (isSpecialSceneState())
            {
                setIsShow(false);
                PlayerShow(false);
                ShowUnit(false);
            }
            else
            {
                ShowUnit(true);
                setIsShow(true);
                ActionChange(ZUnit, ZUnit.CurrentState, null);
                PlayerShow(true);
            }
        }
        else
        {
            setIsShow(true);
            RUnit.EnableRender(true);
            PlayerShow(true);
        }
    }

    /// <summary>Whether the player wears the groom's (bride's) wedding buff.</summary>
    public bool isWeddingMainBuff
    {
        get { return HasBuff(p => p.IsWeddingMain); }
    }

    public bool isWeddingWifeBuff
    {
        // True when any buff has the IsWeddingWife flag.
        get { return HasBuff(p => p.IsWeddingWife); }
    }

    public void ChangeAnimation()
    {
    }

    public override void SOSButtonClickDown()
    {
        base.SOSButtonClickDown();
        // The request is sent only when the local actor is alive, this player is dead and no
        // teammate revive is already in progress. The UUID is read with int.Parse, and
        // DoReliveTeamer runs only when the response has no exception.
        if (!Actor.IsDead && IsDead && !TianyuBattle.Instance.isReliveTeamer)
        {
            TianyuNetManage.Instance.NetClient.GameSocket.battleHandler.processHelpReliveRequest(int.Parse(ZUnit.PlayerUUID), (exception, response) =>
            {
                if (exception == null)
                {
                    BattleScene.DoReliveTeamer(this);
                }
            });
        }
    }

}
