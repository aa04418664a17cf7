/*
 * Connects server scene-event pushes and NPC interactions to the battle scene and to
 * event-activity server requests. Init attaches three push handlers: two add or remove CG units,
 * and one shows or hides buffs on units. DoCGNPCEvent and DoNPCEvent store the target unit and
 * event id in shared fields, then either open the NPC talk UI through Lua or start a JinDu
 * countdown. RequestJinDuCD asks the server for a countdown. A positive cd_sec shows the JinDu
 * HUD, whose OK callback runs DoPlayEventAfterCD; otherwise that method runs at once and sends the
 * fight, treasure or single-dungeon request chosen by the stored event id. Each new request
 * overwrites the shared fields mRequestUnitId, mRequestEventId, mRequestBuffId and mCancelJinDu.
 */
using UnityEngine;
using Pomelo.DotNetClient;
using TianyuCommon.Plugins;
using pomelo.area;
using CommonAI.Zone;
using CommonAIClient.Unity.Battle;
using Assets.Scripts.Game.GameMenu;

/// <summary>
/// 场景玩法管理.
/// </summary>
public class GamePlayMgr
{
    /// <summary>
    /// Created on the first read of Instance; nothing in this class resets it.
    /// </summary>
    private static GamePlayMgr mInstance;

    public static GamePlayMgr Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new GamePlayMgr();
            }
            return mInstance;
        }
    }

    public void Init()
    {
        // Push handlers are attached only here, so Init must run before scene-event pushes arrive,
        // and it attaches nothing when IsStartWithBattleRun is set.
        if (!Assets.Scripts.Setting.ProjectSetting.IsStartWithBattleRun)
        {
            TianyuNetManage.Instance.NetClient.GameSocket.onSceneEventPush(OnGamePlayAddNotify);
            TianyuNetManage.Instance.NetClient.GameSocket.onRemoveSceneEventPush(OnGamePlayRemoveNotify);
            TianyuNetManage.Instance.NetClient.GameSocket.onChangeUnitBuffPush(OnChangeBuffNotify);
        }
    }

    public void Clear()
    {

    }

    //玩法事件
    public void AddEvent(int id, int templateID, string name, byte force, int level, float x, float y, float direction)
    {
        // The as-cast yields null if the clone is not a UnitInfo, and the following check then
        // skips the add.
        UnitInfo tempUnit = TianyuBattleManager.Templates.getUnit(templateID).Clone() as UnitInfo;
        if (tempUnit != null && TianyuBattle.Instance != null && TianyuBattle.Instance.GetClient() != null)
        {
            // level is not forwarded; the int id is reinterpreted as uint, so for example -1
            // becomes 4294967295.
            TianyuBattle.Instance.AddCGUnit((uint)id, tempUnit, name, x, y, direction, force, false);
        }
        
    }

    public void RemoveEvent(int id)
    {
        // As in AddEvent, a push that arrives while no battle scene exists is dropped.
        if (TianyuBattle.Instance != null)
        {
            TianyuBattle.Instance.RemoveCGUnit((uint)id,false);
        }
    }

    private void OnGamePlayAddNotify(SceneEventPush msg)
    {
        // The byte cast keeps only the low 8 bits in the default unchecked context, so a force of
        // 257 arrives as 1.
        AddEvent(msg.id, msg.templateId, msg.name, (byte)msg.force, msg.level, msg.x, msg.y, msg.direction);
    }
    private void OnGamePlayRemoveNotify(RemoveSceneEventPush msg)
    {

        RemoveEvent(msg.id);
    }
    /// <summary>
    /// Unit targeted by the current event; sent as the id in the CD, start-CD, fight, treasure,
    /// dungeon and cancel requests.
    /// </summary>
    private uint mRequestUnitId = 0;
    /// <summary>
    /// Read when the countdown ends (DoJinDuTiao, JinDuOkBack) to choose the branch in
    /// DoPlayEventAfterCD.
    /// </summary>
    private int mRequestEventId = 0;
    /// <summary>
    /// Set from the CD reply's action when a countdown is shown; a positive value makes CloseJinDu
    /// send a cancel request and remove that buff.
    /// </summary>
    private int mRequestBuffId = 0;

    /// <summary>
    /// 执行NPC事件.
    /// </summary>
    /// <param name="cgUnit">Cg unit.</param>
    /// <param name="eventId">Event identifier.</param>
    public void DoCGNPCEvent(CGUnit cgUnit, int eventId)
    {
        // Halts pathing and movement before the event, so the actor does not keep walking while
        // the talk UI or countdown runs.
        TianyuBattle.Instance.StopSeek(true, true);
        TianyuBattle.Instance.StopMove(0, 0);

        // Stored before branching because RequestJinDuCD and the countdown callbacks read these
        // fields later, asynchronously; an id that matches no branch still overwrites them.
        mRequestUnitId = cgUnit.ObjectID;
        mRequestEventId = eventId;
        if (eventId == 50001 || eventId == 50002 || eventId == 60001)
        {
            RequestJinDuCD();
        }     
        else if (eventId == 50010 || eventId == 50020 || eventId == 60002)
        {
            GotoUI.GotoUiWithTag(UITAG.GetTag("GameUINpcTalk"), 0);

            luaFunction.Instance.doLuaFunction("RefreshNpcTalk", cgUnit.Info.Name, cgUnit.Info.ID,eventId);
        }
        else if (eventId == 60003 || eventId == 50003)
        {
            RequestJinDuCD();
        }
        else if (eventId == 60004)
        {

            // This branch shows a local countdown equal to the animation length instead of asking
            // the server; its OK callback then runs DoPlayEventAfterCD(60004), which sends the
            // single-dungeon request.
            RequestJinDuCD(JinDuTiao.JinDuType.Kong,TianyuBattle.Instance.Actor.GetAnimLength("f_change01"));
            TianyuBattle.Instance.Actor.ShowFindActor(true);
            SeqAnimExt seq = SeqAnimExt.CreateSeqAnim();
            AnimDataExt data = SeqAnimExt.CreateAnimData();
            data.name = "f_change01";
            data.duration = TianyuBattle.Instance.Actor.GetAnimLength("f_change01");
            data.crossFade = true;
            data.wrapMode = WrapMode.Once;
            data.speed = 1f;
            seq.AddAnim(data);
            // Re-checks Instance and Actor because the battle may be gone by the time the
            // animation finishes.
            seq.OnFinish = delegate(bool suc)
                {
                    if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
                    {
                        TianyuBattle.Instance.Actor.UnLockAnim();
                    }
                };
            TianyuBattle.Instance.Actor.PlaySeqAnim(seq, true);
        }
    }

    public void DoNPCEvent(uint objectID, int eventId)
    {
        // The as-cast gives null for a missing object or one that is not a TianyuAIUnit; the
        // method then returns before touching the shared fields.
        TianyuAIUnit npc = TianyuBattle.Instance.GetBattleObject(objectID) as TianyuAIUnit;

        if (npc == null)
        {
            return;
        }

        mRequestUnitId = npc.ObjectID;
        mRequestEventId = eventId;

        // Unlike DoCGNPCEvent, this path does not stop seeking or movement, but it leaves the NPC
        // talk state first (ExitNpcTalkComplate for this group, ExitNpcTalkNew for the later
        // ones).
        if (eventId == 50001 || eventId == 50002 || eventId == 60001)
        {
            TianyuBattle.Instance.ExitNpcTalkComplate(null);

            RequestJinDuCD();
        }          
        else if (eventId == 50010 || eventId == 50020 || eventId == 60002)
        {
            GotoUI.GotoUiWithTag(UITAG.GetTag("GameUINpcTalk"), 0);

            luaFunction.Instance.doLuaFunction("RefreshNpcTalk", npc.Info.Name, npc.Info.ID, eventId);
        }
        else if (eventId == 60003 || eventId == 50003)
        {
            TianyuBattle.Instance.ExitNpcTalkNew(null);
            RequestJinDuCD();
        }
        else if (eventId == 60004)
        {
            TianyuBattle.Instance.ExitNpcTalkNew(null);
            // A fixed 0.7 here, where the CG path uses the animation length; CD is in seconds,
            // matching cd_sec in DoJinDuTiao.
            RequestJinDuCD(JinDuTiao.JinDuType.Kong,0.7f);
            if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
            {
                TianyuBattle.Instance.Actor.ShowFindActor(true);
                TianyuBattle.Instance.Actor.PlayAnim("f_change01",false,WrapMode.Once);
            }
        }
        else if (eventId == 70000)
        {
            // JudgeQuick handles the same id by showing the Caiji HUD instead. DoPlayEventAfterCD
            // has no branch for 70000, so finishing this countdown sends no enter request.
            TianyuBattle.Instance.ExitNpcTalkNew(null);
            RequestJinDuCD();
        }
        
    }

    public void DoPlayEvent(int eventId)
    {
        // Uses the unit and event id stored by an earlier NPC event call.
        RequestJinDuCD();
    }

    /// <summary>
    /// Dispatches by event id. Talk-group ids and direct ids lead to the same requests, for example
    /// 50010 and 50001 both send the enter-fight request, and an id in no group sends nothing.
    /// </summary>
    void DoPlayEventAfterCD(int eventId)
    {
        if (eventId == 50010 || eventId == 50001 || eventId == 50003)
        {
            Debugger.Log("申请进入副本2");

            // Only an exception is acted on, by logging it; any s2c_code leaves the client
            // unchanged here.
            TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onEnterFightRequest((int)mRequestUnitId, delegate(PomeloException ex, eventEnterFightResponse responce)
            {
                if (ex != null)
                {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
                else if (responce != null)
                {
                    if (responce.s2c_code == 200)
                    {

                    }
                    else
                    { }
                }
            });
        }
        else if (eventId == 50020 || eventId == 50002)
        {
            Debugger.Log("申请进入探宝");
            TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onTreasureEventRequest((int)mRequestUnitId, delegate(PomeloException ex, eventTreasureGetResponse responce)
            {
                if (ex != null)
                {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
                else if (responce != null)
                {
                    if (responce.s2c_code == 200)
                    {

                    }
                    else
                    { }
                }
            });
        }
        else if (eventId == 60002 || eventId == 60001 || eventId == 60003 || eventId == 60004)
        {
            TianyuBattle.Instance.StopSeek(true, true);
            Debugger.Log("申请进入单人副本1");
            // The unit id is sent with an empty item uid and dungeon 0; DoItemEvent and
            // EntryDungeonById call the same request with unit 0 and set the item uid or the
            // dungeon id instead.
            TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onEnterSingleDungeonRequest((int)mRequestUnitId, string.Empty, 0, delegate(PomeloException ex, EventSingleDungeonEnterResponse responce)
                {
                    if (ex != null)
                    {
                        Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                    }
                    // An exception is logged above and, because the response is then checked
                    // separately, still falls into the failure branch.
                    if (responce != null && responce.s2c_code == 200)
                    {
                        // Stores the response data before starting the scene change to
                        // s2c_enter_id.
                        BattleClientData.Instance.InitData(responce);
                        GameSceneMgr.Instance.ChangeSceneById(responce.s2c_enter_id, responce.scene_type,false);
                    }
                    else
                    {
                        // Closes the loading view on any failure. The tip and the idle animation
                        // follow only when an exception carries a message, so a non-200 code alone
                        // shows nothing.
                        GameSceneMgr.Instance.CloseLoading();
                        if (ex != null && !string.IsNullOrEmpty(ex.Message))
                        {
                            FloatingTipsU.Instance.ShowFloatingTips(ex.Message);
                            TianyuBattle.Instance.PlayIdle();
                        }
                    }

                }, new TianyuNetManage.PackExtData(false, false));
        }
    }

    public void DoItemEvent(string itemUid)
    {
        TianyuBattle.Instance.StopSeek(true, true);
        Debugger.Log("申请进入物品关联地图？");
        // Targets the map linked to the item uid, with unit 0 and dungeon 0; failure only closes
        // the loading view.
        TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onEnterSingleDungeonRequest(0, itemUid, 0, delegate(PomeloException ex, EventSingleDungeonEnterResponse responce)
        {
            if (ex != null)
            {
                Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            if (responce != null && responce.s2c_code == 200)
            {
                BattleClientData.Instance.InitData(responce);
                GameSceneMgr.Instance.ChangeSceneById(responce.s2c_enter_id, responce.scene_type,false);
            }
            else
            {
                GameSceneMgr.Instance.CloseLoading();
            }

        });
    }
    public void EntryDungeonById(int dungeonId)
    {
        TianyuBattle.Instance.StopSeek(true, true);
        Debugger.Log("申请进入单人副本dungeonId="+dungeonId);
        // Enters by dungeon id alone and does not use the stored unit.
        TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onEnterSingleDungeonRequest(0, string.Empty, dungeonId, delegate(PomeloException ex, EventSingleDungeonEnterResponse responce)
        {
            if (ex != null)
            {
                Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            if (responce != null && responce.s2c_code == 200)
            {
                BattleClientData.Instance.InitData(responce);
                GameSceneMgr.Instance.ChangeSceneById(responce.s2c_enter_id, responce.scene_type, false);
            }
            else
            {
                GameSceneMgr.Instance.CloseLoading();
            }

        });
    }

    private void DoJinDuTiao(eventTreasureCDResponse re)
    {
        // A cd_sec of 3 shows a 3-second bar, and its OK callback runs the event. A cd_sec of 0 or
        // less skips the bar and runs the stored event now.
        if (re.cd_sec > 0)
        {
            JinDuTiao.JinDuInfo jinduinfo = new JinDuTiao.JinDuInfo();
            jinduinfo.CD = re.cd_sec;
            jinduinfo.Desc = re.cd_desc;
            jinduinfo.JCancel = JinDuCancelBack;
            jinduinfo.JOk = JinDuOkBack;
            // Saved for CloseJinDu, which cancels the server-side event and removes this buff when
            // the bar is closed.
            mRequestBuffId = re.action;
            HudManager.Instance.JinDuHud.Show(jinduinfo);
            // CanelJinDu may have run while the CD reply was pending; the bar is then cleared
            // right after it is shown, so a late reply leaves nothing on screen.
            if (mCancelJinDu)
            {
                HudManager.Instance.JinDuHud.Clear(false);
            }
        }
        else
        {
            mRequestBuffId = 0;
            DoPlayEventAfterCD(mRequestEventId);
        }
    }

    bool mCancelJinDu = false;

    /// <summary>
    /// 请求进度条CD.
    /// </summary>
    public void RequestJinDuCD()
    {
        // Reset on each request so an earlier cancel does not suppress this countdown.
        mCancelJinDu = false;
        TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onTreasureCDRequest((int)mRequestUnitId, delegate(PomeloException ex, eventTreasureCDResponse re)
        {
            if (ex != null)
            {
                Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            else if (re != null)
            {
                // Three outcomes: a non-empty pop_desc asks for confirmation and then sends a
                // start-CD request; need_item 1 asks Lua to request the cost item; anything else
                // goes straight to DoJinDuTiao.
                if (!string.IsNullOrEmpty(re.pop_desc))
                {
                    PopupBox.Instance.ShowConfirmAlert("<size=22><color=white>" + re.pop_desc + "</color></size>",delegate()
                        {
                            

                        // The reply's exception is not inspected. A null reply or code 500 ends
                        // the flow, and success passes the original CD reply re, not re1, to
                        // DoJinDuTiao, so its cd_sec and action are used.
                        TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onEventStartCDRequest((int)mRequestUnitId, delegate(PomeloException ex1, eventStartCDResponse re1)
                        {
                            if (re1 != null && re1.s2c_code != 500)
                            {
                                if (re1.need_item == 1)
                                {
                                    int id = 0;
                                    int num = 0;
                                    int type = 0;
                                    // Only the first entry of each list is read, and money
                                    // overrides item when both are present. Item 1001 x2 plus
                                    // money 2 x500 of type 1 sends (2, 500, 1) to Lua, and an id
                                    // of 0 sends nothing.
                                    if (re1.cost_list != null)
                                    {
                                        if (re1.cost_list.itemList != null && re1.cost_list.itemList.Count > 0)
                                        {
                                            id = re1.cost_list.itemList[0].templateId;
                                            num = re1.cost_list.itemList[0].curStackNum;
                                        }
                                        if (re1.cost_list.moneyList != null && re1.cost_list.moneyList.Count > 0)
                                        {
                                            id = re1.cost_list.moneyList[0].moneyBasicInfo.templateId;
                                            num = re1.cost_list.moneyList[0].moneyBasicInfo.curStackNum;
                                            type = re1.cost_list.moneyList[0].type;
                                        }
                                        if (id > 0)
                                        {
                                            luaFunction.Instance.doLuaFunction("requestNeedItem", id, num, type);
                                        }
                                    }
                                }
                                else
                                {
                                    DoJinDuTiao(re);

                                }
                            }
                        });
                        },delegate()
                        { },TextAnchor.MiddleCenter);
                }
                else if (re.need_item == 1)
                {
                    int id = 0;
                    int num = 0;
                    int type = 0;
                    // Same cost selection as in the confirm path: first entries only, money over
                    // item, and nothing when the id stays 0.
                    if (re.cost_list != null)
                    {
                        if (re.cost_list.itemList != null && re.cost_list.itemList.Count > 0)
                        {
                            id = re.cost_list.itemList[0].templateId;
                            num = re.cost_list.itemList[0].curStackNum;
                        }
                        if (re.cost_list.moneyList != null && re.cost_list.moneyList.Count > 0)
                        {
                            id = re.cost_list.moneyList[0].moneyBasicInfo.templateId;
                            num = re.cost_list.moneyList[0].moneyBasicInfo.curStackNum;
                            type = re.cost_list.moneyList[0].type;
                        }
                        if (id > 0)
                        {
                            luaFunction.Instance.doLuaFunction("requestNeedItem", id, num, type);
                        }
                    }
                }
                else
                {
                    DoJinDuTiao(re);
                }                
            }
        });
    }

    /// <summary>
    /// A client-only countdown that leaves mRequestBuffId as it was, so CloseJinDu still acts on
    /// any buff id stored by an earlier CD reply.
    /// </summary>
    public void RequestJinDuCD(JinDuTiao.JinDuType ty,float cd)
    {
        JinDuTiao.JinDuInfo jinduinfo = new JinDuTiao.JinDuInfo();
        jinduinfo.CD = cd;
        jinduinfo.JCancel = JinDuCancelBack;
        jinduinfo.JOk = JinDuOkBack;
        jinduinfo.ShowType = ty;
        HudManager.Instance.JinDuHud.Show(jinduinfo);
    }

    /// <summary>
    /// The jin du cancel back.
    /// </summary>
    public void JinDuCancelBack()
    {
        CloseJinDu();
    }
    /// <summary>
    /// The jin du ok back.
    /// </summary>
    public void JinDuOkBack()
    {
        // Closes first, so the cancel request for any shown buff goes out before the event request
        // for mRequestEventId.
        CloseJinDu();

        DoPlayEventAfterCD(mRequestEventId);
    }

    /// <summary>
    /// The flag covers a CD reply that is still pending, and the clear covers a bar already shown;
    /// RequestJinDuCD resets the flag.
    /// </summary>
    public void CanelJinDu()
    {
        mCancelJinDu = true;
        if (HudManager.Instance.JinDuHud != null)
        {
            HudManager.Instance.JinDuHud.Clear(false);
        }        
    }

    public void CloseJinDu()
    {
        // mRequestBuffId is cleared only in the reply, so two calls before the reply send two
        // cancel requests, and the reply removes whatever buff id is stored at that moment.
        if (mRequestBuffId > 0)
        {
            TianyuNetManage.Instance.NetClient.GameSocket.eventActivityHandler.onCancelTaskEventRequest((int)mRequestUnitId, delegate(PomeloException ex, CancelTaskEventResponse responce)
            {
                if (ex != null)
                {
                    Debugger.LogError(ex.Message + "\n" + ex.StackTrace);
                }
                else
                {
                    if (TianyuBattle.Instance != null && TianyuBattle.Instance.Actor != null)
                    {
                        TianyuBattle.Instance.Actor.RemoveShowBuff(mRequestBuffId);
                    }
                    
                    mRequestBuffId = 0;
                }
            });
        }
    }
    

    /// <summary>
    /// 执行采集事件(快速完成).
    /// </summary>
    /// <param name="npcUnit">Npc unit.</param>
    public bool JudgeQuick(IUnit npcUnit)
    {
        // Returns true only for NPC values 60003, 50003 and 60004. For 70000 it shows the Caiji
        // HUD and returns false, and any other value returns false. npcProperty is used without a
        // null check after the as-cast.
        TianyuUnitProperties npcProperty = npcUnit.Info.Properties as TianyuUnitProperties;
        if (npcProperty.NPC == 60003 || npcProperty.NPC == 50003 || npcProperty.NPC == 60004)
        {
            return true;
        }
        else if (npcProperty.NPC == 70000)
        {
            DoCaiJi(npcUnit.ObjectID, npcUnit.Info);
            return false;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike RemoveEvent(int), this overload leaves CG units alone and only hides the Caiji HUD
    /// for the unit.
    /// </summary>
    public void RemoveEvent(IUnit npcUnit)
    {

        CancelCaiJi(npcUnit.ObjectID);
    }

    private void OnChangeBuffNotify(ChangeUnitBuffPush msg)
    {
        if (TianyuBattle.Instance == null)
        {
            return;
        }
        // The same unit id is looked up both as a battle object and as a CG unit, and the buff
        // change is applied to each one found.
        TianyuAICell tempTarg = TianyuBattle.Instance.GetBattleObject((uint)msg.unit_id);
        if (tempTarg != null && tempTarg is TianyuAIUnit)
        {
            // enable values other than 0 or 1 change nothing.
            if (msg.enable==1)
            {
                (tempTarg as TianyuAIUnit).AddShowBuff(msg.buff_id);
            }
            else if (msg.enable == 0)
            {
                (tempTarg as TianyuAIUnit).RemoveShowBuff(msg.buff_id);
            }
            
        }
        CGUnit cgUnit = TianyuBattle.Instance.GetCGUnit((uint)msg.unit_id);
        if (cgUnit!=null)
        {
            if (msg.enable == 1)
            {
                cgUnit.AddShowBuff(msg.buff_id);
            }
            else if (msg.enable == 0)
            {
                cgUnit.RemoveShowBuff(msg.buff_id);
            }
        }
    }

    void DoCaiJi(uint oid, UnitInfo info)
    {
        TianyuUnitProperties tupro = info.Properties as TianyuUnitProperties;
        // Shows the HUD with the unit's HeadIcon; CancelCaiJi calls the same Lua function with
        // false and no icon.
        luaFunction.Instance.doLuaFunction("Caiji_ShowHud", true, oid, tupro.HeadIcon);
    }

    void CancelCaiJi(uint oid)
    {
        luaFunction.Instance.doLuaFunction("Caiji_ShowHud", false, oid);
    }
}
