/*
 * Client-side NPC unit. Its model is built from avatar parts when the synced visible data lists
 * any, and otherwise by the base load. After the body model loads, the equipment parts load one at
 * a time, each attach callback starting the next. Then the info bars, facing and idle animation
 * are set up and the NPC is registered with the story manager. Each update tracks whether the
 * local actor is within the NPC's near range, reports changes to the battle scene, and counts down
 * to a periodic show animation. DoEvent routes a player interaction by NPC id to a Lua UI screen,
 * the talk UI or the gameplay manager, with an optional talk camera.
 */
using System;
using System.Collections.Generic;
using CommonAIClient.Unity.Battle;
using CommonAI.Zone.Helper;
using UnityEngine;
using CommonAIClient.Unity.Utils;
using TianyuCommon.Plugins;
using TianyuCommon.Message;
using TianyuCommon.PlayerVisibleData;
using System.IO;
using Debuger;
using Assets.Scripts.Game.Story;

/// <summary>
/// AINPC(闲置动作 任务NPC)
/// </summary>
public class TianyuAINPC : TianyuAIUnit
{
    /// <summary>
    /// Set true once the body model has loaded; SetNpcNear needs it before it may report that an
    /// NPC with mInsideGo false is no longer near.
    /// </summary>
    private bool mLoadOK = false;
    /// <summary>
    /// Equipment parts still to load after the head part is taken out; mEquipLoadIndex is the
    /// position of the part now loading.
    /// </summary>
    List<AttachLoadInfo> mEquipLoads = new List<AttachLoadInfo>();
    int mEquipLoadIndex = 0;
    /// <summary>
    /// Stays zero until the model has loaded, and while it is zero ActorInNpc always returns false.
    /// </summary>
    float mNpcRange = 0;  //npc 近距离范围
    /// <summary>
    /// Holds the last near state sent to BattleScene.NearNpc, so a report goes out only when the
    /// state changes.
    /// </summary>
    private bool mNoticeNear = false; // 发送NPC 附近 消息标记
    /// <summary>
    /// When false, a report that the actor has left is held back until the model and the scene have
    /// both finished loading.
    /// </summary>
    private bool mInsideGo = true;
    public bool isShowKeepClickFresnel;
    /// <summary>
    /// Milliseconds left before the next show animation; PlayNpcShowAnim resets it to 10000 each
    /// time it starts.
    /// </summary>
    private int mNpcShowTime = 10 * 1000;
    /// <summary>
    /// While true, the countdown is paused and PlayNpcShowAnim will not start another sequence.
    /// </summary>
    private bool isPlayingShowAnim = false;

    public TianyuAINPC(TianyuBattle battleScene, CommonAI.ZoneClient.ZoneUnit unit)
        : base(battleScene, unit, null)
    {
        TianyuUnitProperties properties = ZUnit.Info.Properties as TianyuUnitProperties;
        // These four ids start out as near, so the first update with the actor out of range sends
        // one 'not near' report, but only after loading is complete.
        if (properties.NPC == 60003 || properties.NPC == 50003 || properties.NPC == 60004 || properties.NPC == 70000)
        {
            mInsideGo = false;
            mLoadOK = false;
            mNoticeNear = true;
        }
    }

    protected override void Load()
    {
        // A non-empty avatar list means the model is assembled from parts; a null or empty list
        // falls through to base.Load.
        List<TianyuAvatarInfo> avatarList = (SyncInfo.VisibleInfo as PlayerVisibleDataB2C).AvatarList;
        if (avatarList != null && avatarList.Count > 0)
        {
            mEquipLoads.Clear();
            mEquipLoadIndex = 0;
            string fileName = string.Empty;
            string color = string.Empty;

            InitAvatarList(avatarList);

            // InitParts fills the body file name, its color and the list of remaining parts; an
            // empty file name means nothing is queued here.
            AvatarHelp.InitParts(avatarList, ref fileName, ref color, ref mEquipLoads);
            if (!string.IsNullOrEmpty(fileName))
            {
                // The body load and the head load share one queue task; OnQueueLoadFinish handles
                // the body result.
                LoadTask queueLoadTask = AddQueueLoad(false);
                queueLoadTask.AddLoad(fileName, Path.GetFileNameWithoutExtension(fileName), (succ, aoe) => OnQueueLoadFinish(succ, aoe));

                RUnit.SetMatColor(color);

                AttachLoadInfo headInfo = null;
                // A head part returned here loads through the queue task with its own callback,
                // not through the LoadEquip chain.
                AvatarHelp.PopHeadAvatar(mEquipLoads, out headInfo);
                if (headInfo != null)
                {

                    // The attach slot is created before its model arrives, so its material color
                    // can be set straight away.
                    RenderUnit displayCell = RUnit.AttachPart(headInfo.dummy, headInfo.dummy) as RenderUnit;
                    queueLoadTask.AddLoad(headInfo.fileName, Path.GetFileNameWithoutExtension(headInfo.fileName),
                        (succ, aoe) =>
                        {
                            // If the slot was disposed before the load finished, the asset is
                            // unloaded and not attached to the removed part.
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
        }
        else
        {
            base.Load();
        }
    }

    void LoadEquip(int index)
    {
        // Ends the chain. With three parts, LoadEquip(0) runs after the body loads and each attach
        // callback raises the index to 1, 2 and then 3, which clears the list. With no parts,
        // LoadEquip(0) clears at once.
        if (index == mEquipLoads.Count)
        {
            mEquipLoads.Clear();
            return;
        }

        string name = Path.GetFileNameWithoutExtension(mEquipLoads[index].fileName);
        string color = mEquipLoads[index].fileColor;
        // ReplacePart starts an attach load whose completion reaches OnLoadAttachFinish, and that
        // starts the next index.
        RenderUnit unit = ReplacePart(mEquipLoads[index].fileName, name, mEquipLoads[index].dummy);
        unit.SetMatColor(color);
    }

    protected override void OnLoadAttachFinish(RenderUnit displayCell, bool succ, AssetObjectExt aoe)
    {
        base.OnLoadAttachFinish(displayCell, succ, aoe);
        // Pre-increment, so the part after the one that just finished is loaded.
        LoadEquip(++mEquipLoadIndex);
    }

    protected override void OnLoadModelFinish(bool success, AssetObjectExt aoe)
    {
        base.OnLoadModelFinish(success, aoe);
        if (success)
        {
            // Equipment loading starts only after the body has loaded, so the parts have a model
            // to attach to.
            LoadEquip(mEquipLoadIndex);
            mLoadOK = true;

            ChangeActorShader(aoe.gameObject, Force);
            TianyuUnitProperties properties = ZUnit.Info.Properties as TianyuUnitProperties;
            AddInfoBar();
            // Number bars are added only outside city scenes.
            if (!TianyuBattle.IsCity)   
            {
                AddNumberBar();
            }

            // The same id range that DoEvent sends to the client-side talk UI (below 50001) gets a
            // talk info bar.
            if (properties.NPC <= 50000 && properties.NPC > 0)
            {
                AddTalkInfoBar(ObjectRoot, properties.NPC);
            }


            // From here on ActorInNpc can return true.
            mNpcRange = properties.NpcNearRange;    //range 范围
            // Direction is in radians; 57.29578 (180/π) converts it to degrees, and the model's
            // yaw is offset by 90.
            SetDirection(Quaternion.Euler(0, Direction * 57.29578f + 90, 0));

            BattleStoryManager.GetInstance().AddStroyObjectCallBack(this);

            if (ObjectRoot != null && ZUnit.CurrentState == UnitActionStatus.Idle)
            {
                Animation anim = ObjectRoot.GetComponentInChildren<Animation>();
                // A looping f_idle starts only when the Animation component has no clip and the
                // unit is idle.
                if (anim != null && anim.clip == null)
                {
                    InnerPlayAnim("f_idle", true, WrapMode.Loop, 1f);
                }
            }
            SelectCircleForceEffect();
        }
    }

    private void ChangeActorShader(GameObject obj, byte force)
    {
    }

    public bool ActorInNpc()
    {
        TianyuAIActor actor = Actor;
        // Distance is 2D on X and Y. The check is skipped while the actor is following. With the
        // NPC at (0,0), the actor at (3,4) and a range of 5, the distance is 5, which counts as
        // near.
        if (actor != null && mNpcRange != 0f && !actor.isFollow)
        {
            float d = Vector2.Distance(new Vector2(X, Y), new Vector2(actor.X, actor.Y));
            if (d <= mNpcRange)
            {
                return true;
            }
        }
        return false;
    }
    public override bool NoticeNear
    {
        get
        {
            return mNoticeNear;
        }
        set
        {
            mNoticeNear = value;
        }
    }

    public override void SetNpcNear()
    {
        if (ActorInNpc())
        {
            if (!mNoticeNear)
            {
                mNoticeNear = true;
                BattleScene.NearNpc(this, mNoticeNear);
            }
        }
        else
        {
            // Leaving: NPCs with mInsideGo false keep mNoticeNear true and retry on each update
            // until mLoadOK and the scene load are both done.
            if (mNoticeNear)
            {
                if (!mInsideGo)
                {
                    if (mLoadOK && GameSceneMgr.Instance.isLoadingComplate)
                    {
                        mNoticeNear = false;
                        BattleScene.NearNpc(this, mNoticeNear);
                    }
                }
                else
                {
                    mNoticeNear = false;
                    BattleScene.NearNpc(this, mNoticeNear);
                }
            }
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        // The near check runs before the show countdown, and the base update runs last.
        SetNpcNear();
        PlayShowCountDown(deltaTime);
        base.OnUpdate(deltaTime);
    }

    public void DoEvent(bool autoOpen)
    {
        if (ZUnit.Info != null)
        {
            TianyuUnitProperties prop = ZUnit.Info.Properties as TianyuUnitProperties;
            int r = UnityEngine.Random.Range(0, 100);
            int c = 1;
            if (r < 50)
            {
                c = 2;
            }
            string url = string.Format("/res/sound/units/npc/{0}_{1}.assetbundles", ZUnit.Info.ID, c);
            // Becomes true only when a talk camera is used; it is passed to StartNpcTalkNew.
            bool needTalk = false;
            // Ids below 50001 are handled by the client UI; any higher id goes to
            // GamePlayMgr.DoNPCEvent with talk started as false.
            if (prop.NPC < 50001)
            {
                if (autoOpen)
                {
                    // For these specific ids with autoOpen, any screen opens in the talk camera
                    // callback when a camera is needed, and straight away otherwise.
                    if (prop.NPC == 1400)
                    {
                        if (prop.isNeedTalkCamera)
                        {
                            needTalk = true;
                            CameraManager.Instance.NPCTalkCamera(ObjectID, false, () => { luaFunction.Instance.doLuaFunction("OpenUI", "task/RewardTask"); });
                        }
                        else
                        {
                            luaFunction.Instance.doLuaFunction("OpenUI", "task/RewardTask");
                        }
                    }
                    else if (prop.NPC == 800)
                    {
                        if (prop.isNeedTalkCamera)
                        {
                            needTalk = true;
                            CameraManager.Instance.NPCTalkCamera(ObjectID, false, () => { luaFunction.Instance.doLuaFunction("openSecondUi", "auctionHouseMain"); });
                        }
                        else
                        {
                            luaFunction.Instance.doLuaFunction("openSecondUi", "auctionHouseMain");
                        }
                    }
                    else if (prop.NPC == 1500)
                    {
                        if (prop.isNeedTalkCamera)
                        {
                            needTalk = true;
                            CameraManager.Instance.NPCTalkCamera(ObjectID, false, () => { luaFunction.Instance.doLuaFunction("openSecondUi", "equip/Smithy"); });
                        }
                        else
                        {
                            luaFunction.Instance.doLuaFunction("openSecondUi", "equip/Smithy");
                        }
                    }
                    else if (prop.NPC == 3201 || prop.NPC == 3202 || prop.NPC == 3203 || prop.NPC == 3204 || prop.NPC == 3205 || prop.NPC == 3206 || prop.NPC == 3207)
                    {
                        if (prop.isNeedTalkCamera)
                        {
                            needTalk = true;
                            CameraManager.Instance.NPCTalkCamera(ObjectID, false, () => { luaFunction.Instance.doLuaFunction("OpenCommonMall", "mall/commonMallMain", prop.NPC); });
                        }
                        else
                        {
                            luaFunction.Instance.doLuaFunction("OpenCommonMall", "mall/commonMallMain", prop.NPC);
                        }
                    }
                    
                    else
                    {
                        // Any other id opens the generic NPC talk UI and refreshes it with the
                        // unit's name, id and NPC id.
                        if (prop.isNeedTalkCamera)
                        {
                            needTalk = true;
                            CameraManager.Instance.NPCTalkCamera(ObjectID, true);
                        }
                        GotoUI.GotoUiWithTag(UITAG.GetTag("GameUINpcTalk"));
                        luaFunction.Instance.doLuaFunction("RefreshNpcTalk", ZUnit.Info.Name, ZUnit.Info.ID, prop.NPC);
                    }
                }
                else
                {
                    // Without autoOpen, every id gets the generic talk UI; 1400 differs only in
                    // the flag passed to the talk camera.
                    if (prop.NPC == 1400)
                    {
                        if (prop.isNeedTalkCamera)
                        {
                            needTalk = true;
                            CameraManager.Instance.NPCTalkCamera(ObjectID, false);
                        }
                    }
                    else
                    {
                        if (prop.isNeedTalkCamera)
                        {
                            needTalk = true;
                            CameraManager.Instance.NPCTalkCamera(ObjectID, true);
                        }
                    }
                    GotoUI.GotoUiWithTag(UITAG.GetTag("GameUINpcTalk"));
                    luaFunction.Instance.doLuaFunction("RefreshNpcTalk", ZUnit.Info.Name, ZUnit.Info.ID, prop.NPC);
                }
                BattleScene.StartNpcTalkNew(needTalk);
            }
            else
            {
                BattleScene.StartNpcTalkNew(false);
                GamePlayMgr.Instance.DoNPCEvent(ObjectID, prop.NPC);
            }
        }
    }

    public void ClickDown()
    {
        // The flag pairs each ClickDownNPC with one ClickUpNPC; repeated downs or ups are ignored.
        if (!isShowKeepClickFresnel)
        {
            RUnit.ClickDownNPC();
            isShowKeepClickFresnel = true;
        }
    }

    public void ClickUp()
    {
        if (isShowKeepClickFresnel)
        {
            isShowKeepClickFresnel = false;
            RUnit.ClickUpNPC();
        }
    }

    private void PlayShowCountDown(float deltaTime)
    {
        if (!isPlayingShowAnim)
        {
            // deltaTime is in seconds and is truncated to whole milliseconds; at 0.016 s per
            // frame, 16 ms comes off the 10000 each frame.
            mNpcShowTime -= (int)(deltaTime * 1000);
            if (mNpcShowTime <= 0)
            {
                PlayNpcShowAnim();
            }
        }
    }

    public void PlayNpcShowAnim()
    {
        // May also be called directly; dead units never start the sequence.
        if (!isPlayingShowAnim && ZUnit.CurrentState != UnitActionStatus.Dead)
        {
            isPlayingShowAnim = true;
            mNpcShowTime = 10 * 1000;
            SeqAnimExt seqAnim = SeqAnimExt.CreateSeqAnim();
            AnimDataExt animData = SeqAnimExt.CreateAnimData();
            animData.name = SHOW_ANIM;
            // The step lasts exactly the length of SHOW_ANIM.
            animData.duration = GetAnimLength(animData.name);
            seqAnim.AddAnim(animData);
            seqAnim.OnFinish = new Action<bool>((isFinish) =>
            {
                // Only a sequence that reports it finished clears the flag and returns the NPC to
                // a looping n_idle.
                if (isFinish)
                {
                    isPlayingShowAnim = false;
                    PlayAnim("n_idle", true, WrapMode.Loop, 1f);
                }
            });
            PlaySeqAnim(seqAnim);
        }
    }
}
