/*
 * Runs a battle simulated on the client. The zone is updated locally each frame, and the player
 * unit is created in the editor scene's start region and announced through a LockActorEvent. Unit
 * deaths produce local drops of gold, AP, goods and dark matter. Layer init sets up the actor, the
 * dark-matter template and the drop tables, while layer over and actor death lead to the win or
 * lose UI. When ProjectSetting.IsStartWithBattleRun is off, a ping goes to the game server every
 * 1000 network updates and several extra steps run.
 */
using UnityEngine;
using CommonAI;
using CommonAIClient.Unity.Battle;
using CommonAI.ZoneClient;
using CommonLang;
using CommonAI.Zone;
using CommonAI.Zone.Instance;
using CommonAIClient.Client;
using TianyuCommon.Plugins;
using System.Collections.Generic;
using Pomelo.DotNetClient;
using pomelo.connector;
using Assets.Scripts.Setting;

public class BattleClientLocal : TianyuBattle
{
    private const string UNIT_ACTOR_NAME = "ACTOR";//编辑器中的玩家对象ID
    private readonly BattleClientLocalDrop _battleClientLocalDrop = new BattleClientLocalDrop();
    /// <summary>
    /// 暗物质专用模板id
    /// </summary>
    private uint mDarkMatterTempleteId;
    /// <summary>
    /// Unit that receives dark-matter drops; it is looked up on first need and cached after that.
    /// </summary>
    private TianyuAIUnit mErodedUnit;

    /// <summary>
    /// Counts NetUpdate calls between two pings.
    /// </summary>
    private int mTimeNum = 0;

    public BattleClientLocal(AbstractBattle client)
        : base(client)
    {
        // The actor follows server-forced sync, and the attack, body-size and guard overlays are
        // turned off.
        Battle.Layer.ActorSyncMode = SyncMode.ForceByServer;
        ShowAttack = false;
        ShowBodySize = false;
        ShowGuard = false;
        BattleClientTarget.Instance.Init();
    }

    private void InitActor()
    {
        // Region 0 of the editor scene supplies the spawn position; without it no actor is
        // created.
        ZoneRegion reg = (Battle as BattleLocal).Zone.GetEditStartRegion(0);
        if (reg != null)
        {
            Debugger.Log("初始化单机模式玩家模块");
            UnitInfo actor = InitUnit();
            if(actor!=null)
            {
                // Each time buff gets a very large LeftTime so that it does not run out during
                // local play.
                List<TianyuTimeBuffTemplate> timeBuffs = (actor.Properties as TianyuUnitProperties).ServerData.TimeBuffList;
                if(timeBuffs!=null)
                {
                    foreach (var item in timeBuffs)
                    {
                        item.LeftTime = 999999999;
                    }
                }

                CommonAI.Zone.ZoneEditor.EditorScene zones = ((Battle as BattleLocal).Zone as CommonAI.Zone.ZoneEditor.EditorScene);
                AddUnit info = new AddUnit();
                info.info = actor;
                info.editor_name = UNIT_ACTOR_NAME;
                info.force = 0;
                info.level = 0;
                // The actor is added with force 0 at the region's x and y, under the editor name
                // "ACTOR".
                info.pos = new CommonLang.Vector.Vector2(reg.Pos.x, reg.Pos.y);
                InstanceUnit u = zones.AddUnit(info);
                LockActorEvent e = new LockActorEvent();
                e.GameServerProp = CUtils.TryClone(u.Info.Properties) as IUnitProperties;//保存一份给游戏服务器端使用的数据
                e.UnitData = u.GenSyncUnitInfo(false);
                ((e.UnitData.VisibleInfo as TianyuCommon.PlayerVisibleData.PlayerVisibleDataB2C).BaseInfo.name) = (actor.Properties as TianyuUnitProperties).ServerData.BaseInfo.name;
                if (ProjectSetting.IsStartWithBattleRun)
                {
                    e.Skills = u.GetSkillEvent();//初始化技能，由于单机下没有报文同步数据，只能这样中和处理
                }
                (Battle as BattleLocal).onEventHandler(e);
                Debugger.Log("初始化单机模式玩家模块完成");
            }
        }
        else
        {
            Debugger.Log("初始化单机模式玩家模块失败，无法找到出生阵营");
        }
    }

    private UnitInfo InitUnit()
    {
        // Returns null when the template is missing. A stored actor prop, if present, replaces the
        // template. Otherwise the template is marked ACTOR before cloning, so the template object
        // itself keeps that type afterwards.
        UnitInfo data = TianyuBattleSystem.Instance.Templates.Templates.GetUnit(UserDatas.ActorTemplateID);
        if (data != null)
        {
            if (UserDatas.GetActorProp() != null)
            {
                data = UserDatas.GetActorProp().Clone() as UnitInfo;
            }
            else
            {
                data.UType = UnitInfo.UnitType.ACTOR;
                data = data.Clone() as UnitInfo;
            }
        }
        return data;
    }

    protected override void OnObjectLeave(ZoneLayer layer, ZoneObject obj)
    {
        base.OnObjectLeave(layer, obj);
        if (obj is ZoneUnit)
        {
            // Every ZoneUnit leaving the layer is reported to the target tracker by its template
            // id.
            BattleClientTarget.Instance.DoKill((obj as ZoneUnit).Info.TemplateID);
        }
    }

    public override void NetUpdate()
    {
        SendPing();
    }

    void SendPing()
    {
        // Pings are sent only in normal play. The counter resets at 1000 whether or not the socket
        // was connected, so one ping attempt is made per 1000 NetUpdate calls.
        if (ProjectSetting.IsStartWithBattleRun == false)
        {
            mTimeNum++;
            if (mTimeNum >= 1000)
            {
                if (TianyuNetManage.Instance.NetClient.GameSocket.NetWorkState == NetWorkState.CONNECTED)
                {
                    TianyuNetManage.Instance.NetClient.GameSocket.entryHandler.pingRequest(
                    delegate(PomeloException e, PingResponse resp)
                    {

                    }, new TianyuNetManage.PackExtData());
                }
                mTimeNum = 0;
            }
        }
    }

    protected override void OnUpdate(int delta)
    {
        // The network client gets the frame delta before the base update runs.
        if (TianyuNetManage.Instance.NetClient != null)
        {
            TianyuNetManage.Instance.NetClient.UpdateBattleClient(delta);
        }
        base.OnUpdate(delta);
    }

    protected override void UpdateClient(int delta)
    {
        // Tips keep updating while the battle is paused, but nothing below this line does.
        ShowTip(delta, false);
        if (_battlePause)
        {
            return;
        }
        base.UpdateClient(delta);
        if (Battle != null)
        {
            // The battle layer is updated first, then the local zone simulation advances by the
            // same delta, and the target tracker gets the zone's elapsed seconds.
            Battle.BeginUpdate(delta);
            Battle.Update();
            BattleLocal localBattle = Battle as BattleLocal;
            if (localBattle != null && localBattle.Zone != null)
            {
                localBattle.Zone.Update(delta);
                BattleClientTarget.Instance.DoTime(localBattle.Zone.PassTimeSEC);
            }
        }
    }

    private int drop_seed_index = 0;
    /// <summary>
    /// All prefixes share one counter, so ids stay distinct within the client: "Gold1", "AP2",
    /// "Goods3".
    /// </summary>
    protected string CreateDropUnitId(string prefix)
    {
        ++drop_seed_index;
        return prefix + drop_seed_index;
    }
    protected override void OnUnitDead(UnitDeadEvent e)
    {
        // Units not found on the layer or absent from the unit table drop nothing.
        ZoneUnit deader = Battle.Layer.GetUnit(e.ObjectID);
        if (deader == null)
        {
            return;
        }
        TianyuUnitProperties deaderProp = deader.Info.Properties as TianyuUnitProperties;
        if (!TianyuBattle.GetAllUnits().ContainsKey(e.ObjectID))
        {
            return;
        }
        TianyuAICell carrier = TianyuBattle.GetAllUnits()[e.ObjectID] as TianyuAICell;
        // NPC and AGENT units, and units without Tianyu properties, drop nothing.
        if (null == deaderProp || deader.Info.UType == UnitInfo.UnitType.NPC || deader.Info.UType == UnitInfo.UnitType.AGENT)
        {
            return;
        }
        BattleClientLocalDrop.MonsterDropData data = _battleClientLocalDrop.GetDropItem(deaderProp.UMonsterType);
        //虚拟物品掉落效果      
        var drops = new List<DropUnitItem>();
        if (carrier != null)
        {
            if (data != null)
            {
                string moneyStr = luaFunction.Instance.getLuaString("textConfig/AllText", "MONEY");
                string dropStr = luaFunction.Instance.getLuaString("textConfig/AllText", "BATTLE_DROP_MONEY");
                string dropGood = luaFunction.Instance.getLuaString("textConfig/AllText", "BATTLE_DROP_GOODS");
                string dropAP = luaFunction.Instance.getLuaString("textConfig/AllText", "BATTLE_DROP_AP");
                if (data != null)
                {
                    if (data.RewardData.Gold != 0)
                    {
                        //产生随机金币
                        int heap = data.RewardData.Heap;
                        // Gold is split into heap piles; each pile becomes one drop labelled with
                        // its own amount.
                        int[] goldRandomHeapArr = _battleClientLocalDrop.GetRandomHeap(data.RewardData.Gold, heap);
                        for (int i = 0; i < heap; ++i)
                        {
                            var item = new TianyuCommon.Message.DropItem() { FileName = "/res/effect/ui/ef_ui_gold.assetbundles", ObjID = CreateDropUnitId("Gold"), Name = goldRandomHeapArr[i] + moneyStr, Qty = 0, Quality = 1 };
                            var dropItem = new DropUnitItem(carrier.Position.x, carrier.Position.z, carrier.Position.y, deader.BodySize, item, goldRandomHeapArr[i].ToString());
                            dropItem.ownerID = Actor.ObjectID;
                            drops.Add(dropItem);
                        }
                    }

                    //产生体力掉落
                    GameObject attachPoint = carrier.FindAttach("chest_buff");
                    if (null != attachPoint && data.RewardData.AP != 0)
                    {
                        string apPath = string.Empty; //物品资源 
                        int amount = 0;               //多物品数量 
                        int battleGetAP = 0;

                        // Under 100 AP, one small drop carries the whole amount. From 100 up, each
                        // large drop shows 500 and the last one shows the remainder. Example: AP
                        // 1200 gives 2.4, so amount is 2; the first drop shows 500 and the second
                        // shows 1200 % 500 = 200.
                        if (data.RewardData.AP < 100)
                        {
                            amount = (int)Mathf.Max(data.RewardData.AP / 100f, 1);
                            apPath = "/res/effect/item/ef_item_ap_small.assetbundles";
                            battleGetAP = data.RewardData.AP;
                        }
                        else
                        {
                            amount = (int)Mathf.Max(data.RewardData.AP / 500f, 1);
                            apPath = "/res/effect/item/ef_item_ap_large.assetbundles";
                            battleGetAP = 500;
                        }
                        for (int j = 0; j < amount; ++j)
                        {
                            var item = new TianyuCommon.Message.DropItem() { FileName = apPath, ObjID = CreateDropUnitId("AP"), Qty = 1, Quality = 1 };
                            if (amount > 1 && data.RewardData.AP % battleGetAP != 0 && amount == j + 1)//多个 且 不能 能整除 battleGetAP， 且到了最后一个时 
                            {
                                battleGetAP = data.RewardData.AP % battleGetAP;
                            }
                            var dropItem = new DropUnitItem(attachPoint.transform.position.x, attachPoint.transform.position.z, attachPoint.transform.position.y, deader.BodySize, item, string.Format(dropAP, battleGetAP));
                            dropItem.ownerID = Actor.ObjectID;
                            drops.Add(dropItem);
                        }
                    }

                    // Each goods entry becomes one drop, and its effect bundle is chosen by
                    // GetItemResourceName.
                    if (data.RewardData.goodsList.Count != 0)
                    {
                        foreach (pomelo.item.ItemDetailInfoNew itemInfo in data.RewardData.goodsList)
                        {
                            var item = new TianyuCommon.Message.DropItem()
                            {
                                FileName = "/res/effect/item/" + GetItemResourceName(itemInfo) + ".assetbundles",
                                ObjID = CreateDropUnitId("Goods"),
                                Name = itemInfo.name,
                                Qty = 2,
                                Quality = itemInfo.quality,
                            };

                            var dropItem = new DropUnitItem(carrier.Position.x, carrier.Position.z, carrier.Position.y, deader.BodySize, item, string.Format(dropGood, itemInfo.name));
                            dropItem.ownerID = Actor.ObjectID;
                            dropItem.goods = itemInfo;
                            drops.Add(dropItem);
                        }
                    }
                }
            }
            // Dark matter applies only when a template id was loaded; it stays 0 in battle-run
            // mode, where OnLayerInit skips the lookup.
            if (carrier != null && mDarkMatterTempleteId != 0)
            {
                if (mErodedUnit == null)
                {
                    mErodedUnit = GetFirstBattleUnitByTemplate(mDarkMatterTempleteId);
                    if (mErodedUnit == null)
                    {
                        // Returning here skips DropItems, so none of the drops built above are
                        // shown.
                        Debugger.LogError("can't find unit " + mDarkMatterTempleteId);
                        return;
                    }
                }
                if (carrier != null)
                {
                    if (carrier is TianyuAIMonster)
                    {
                        // Only monsters drop dark matter. The drop is owned by the eroded unit
                        // rather than the actor, and it is added only while that unit is not
                        // disposed.
                        var item = new TianyuCommon.Message.DropItem() { FileName = "/res/effect/ef_plot_darkmatter_bullet.assetbundles", ObjID = CreateDropUnitId("darkmatter"), Qty = 3 };
                        var dropItem = new DropUnitItem(carrier.Position.x, carrier.Position.z, carrier.Position.y, deader.BodySize, item, null);
                        if (!mErodedUnit.IsDisposed)
                        {
                            dropItem.ownerID = mErodedUnit.ObjectID;
                            drops.Add(dropItem);
                        }
                    }
                }
            }

        }
        // All drops are handed over in one call, even when the list is empty.
        ItemDropUnitManager.Instance.DropItems(drops);
    }

    protected override void OnLayerInit(ZoneLayer layer)
    {
        // The actor is created before the base layer init runs.
        InitActor();
        base.OnLayerInit(layer);
        if (!ProjectSetting.IsStartWithBattleRun)
        {
            // Lua returns the id as a string, and uint.Parse throws if that string is not a
            // number.
            mDarkMatterTempleteId = uint.Parse(luaFunction.Instance.doLuaFunction("LoadConfig", "GetDarkMatterTempleteId", layer.SceneID) as string);

        }
        // Without reward data no drop tables are prepared and DisposeDropData is not called.
        if (BattleClientData.Instance.rewardData == null)
            return;
        //单机层掉落数据比
        _battleClientLocalDrop.rewardData = BattleClientData.Instance.rewardData;

        if (BattleClientData.Instance.BattleType != BattleClientType.Local_Boss)
        {
            TianyuSceneProperties prop = (SceneData.Properties as TianyuSceneProperties);
            if (prop != null)
            {
                // Drop probabilities come from the scene's monster list, except in Local_Boss
                // battles.
                _battleClientLocalDrop.CalculProbability(prop.MonsterList);
            }
        }
        else
        {
        }
        //释放单机层掉落
        BattleClientData.Instance.DisposeDropData();
    }

    protected override void OnDispose()
    {
        // In battle-run mode, neither the base disposal nor the battle disposal happens here.
        if (!ProjectSetting.IsStartWithBattleRun)
        {
          HudManager.Instance.TargetHud.Clear();
          HudManager.Instance.CloseHud.Clear();

            Debugger.Log("[BattleClientLocal Destroy");
            base.OnDispose();
            mBattle.Dispose();
        }
    }

    public override void InitUI()
    {
        // The target HUD is used only for PuTong_Boss gates; HideUI applies the same rule.
        if (BattleClientData.Instance.LocalGateType == GateType.PuTong_Boss)
        {
          HudManager.Instance.TargetHud.Show();//副本目标信息初始化
        }
        if (!ProjectSetting.IsStartWithBattleRun)
        {
          HudManager.Instance.CloseHud.Show();
            luaFunction.Instance.doLuaFunction("SetQuestTraceDock", true);
        }
    }

    public override void HideUI(bool hide)
    {
        if (hide)
        {
            HudManager.Instance.CloseHud.Clear();
        }
        else
        {
            HudManager.Instance.CloseHud.Show();
        }
        if (BattleClientData.Instance.LocalGateType == GateType.PuTong_Boss)
        {
          HudManager.Instance.TargetHud.Hide(hide);  
        }
    }

    public override void Rebirth(int type)
    {
        base.Rebirth(type);
        // After the base rebirth, the actor's unit in the local zone is restarted.
        var unit = (Battle as BattleLocalPlay).Zone.getUnit(Actor.ObjectID);
        unit.startRebirth(0, 0);
    }

    public override void ActorDeadRequest()
    {
        if (ProjectSetting.IsStartWithBattleRun)
        {
            return;
        }
        // The red screen is cleared first. mReliveType is set to 99 just before the check, so this
        // path always ends in DoLose.
        BattleHongPingMgr.Instance.Clear();
        base.ActorDeadRequest();
        mReliveType = 99;
        if (mReliveType == 99)
        {
            DoLose();
        }
    }

    public override void GoMainCity()
    {
        base.GoMainCity();
    }
    protected override void OnLayerOver(ZoneLayer layer, bool win, string msg)
    {
        if(ProjectSetting.IsStartWithBattleRun)
        {
            return;
        }
        // A newbie player has the flag cleared and is sent to the city scene, with no result UI.
        if (DataMgr.Instance.UserData.isNwbee)
        {
            DataMgr.Instance.UserData.isNwbee = false;
            GameSceneMgr.Instance.ChangeSceneByTransport(DataMgr.Instance.UserData.mCityScence);
            return;
        }
        // isOver makes the result handling run once per battle. A win passes the target HUD's
        // result to RequestResult, which does nothing in this class.
        if (!isOver)
        {
            base.OnLayerOver(layer, win, msg);
            PauseBattle(true);
            isOver = true;
            if (win)
            {
                GateResultData data = HudManager.Instance.TargetHud.DoWin();
                RequestResult(data);
            }
            else
            {
                DoLose();
            }

        }
    }

    public void RequestStar()
    {
    }

    protected virtual void RequestResult(GateResultData data)
    {
    }

    public override void DoWin(bool win, int unit)
    {
        // The unit argument is not passed on; FBWin always receives 0.
        WinClear();
        FBWin(win, 0);
        TianyuSoundManager.GetTianyuInstance().PlaySound("/res/sound/static/uisound/outpost_win.assetBundles", false, false);
        PauseBattle(true);
    }

    public override void DoLose()
    {
        base.DoLose();
        //角色死亡，不想要界面上的因为移除而提示
        PauseBattle(true);
        GotoUI.GotoUiWithTag(UITAG.GetTag("GateResult_Lose"));
    }
}
