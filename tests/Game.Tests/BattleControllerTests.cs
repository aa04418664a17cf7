using System;
using System.Collections.Generic;
using CommonAI.Zone;
using CommonAI.Zone.Instance;
using Assets.Scripts.Setting;
using CommonLang.Protocol;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using StandIns;
using TianyuCommon.Plugins;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The battle controller (group E) in the city a new warrior enters (scene 10001, actor at
/// 100,40; the elder at 95,60) and in the dungeon 20001 (offline, actor at 20,20).</summary>
public class BattleControllerTests : WorldTest
{
    readonly TianyuBattle mCity;

    public BattleControllerTests()
    {
        mCity = TestWorld.City();
    }

    public override void Dispose()
    {
        Time.timeScale = 1;
        ProjectSetting.SetGameSetting(14, 0);
        base.Dispose();
    }

    static void Push(IMessage msg)
    {
        GameServer.Zone().Post(msg);
        GameServer.PushZone();
        Frames(1);
    }

    static bool Shown(string node)
    {
        return UIHost.Find(node) != null;
    }

    static List<T> Actions<T>(InstanceZone zone) where T : class
    {
        List<T> list = new List<T>();
        foreach (object action in zone.ReceivedActions)
        {
            if (action is T)
            {
                list.Add((T)action);
            }
        }
        return list;
    }

    static CommonAI.Zone.ZoneEditor.EditorScene LocalZone(TianyuBattle battle)
    {
        return ((BattleLocal)battle.Battle).Zone;
    }

    // The Lua side's "Event.SeekPoint" walks the actor to the named point of the scene.
    [Fact]
    public void SeekPointEventWalksThere()
    {
        EventManager.Fire("Event.SeekPoint", "market");
        TestWorld.Until(() => Vector2.Distance(mCity.Actor.ZonePos, new Vector2(60, 90)) < 1);
    }

    // A dungeon's layer takes the drop settings of its scene type.
    [Fact]
    public void LayerInitTakesTheDropSettings()
    {
        ItemDropUnitManager.Instance.SceneMoneyDropDuration = 9;
        ItemDropUnitManager.Instance.SceneItemAdsorptionDistance = 9;
        TestWorld.Dungeon();
        Assert.Equal(0.8f, ItemDropUnitManager.Instance.SceneMoneyDropDuration);
        Assert.Equal(3f, ItemDropUnitManager.Instance.SceneItemAdsorptionDistance);
    }

    // A decoration the zone switches on shows, and turns on the regions of its kind.
    [Fact]
    public void DecorationSwitchesItsRegions()
    {
        GameServer.Zone().SetDecoration("north_gate_wall", true);
        GameServer.PushZone();
        Frames(1);
        Assert.True(GameObject.Find("Decoration_north_gate_wall").activeSelf);
        Assert.True(DataMgr.Instance.RegionManager.AllRegions().Find(r => r.Name == "monster_area").Enable);
    }

    // Units entering and leaving the zone get and lose their views.
    [Fact]
    public void UnitsEnterAndLeave()
    {
        InstanceUnit wolf = GameServer.Zone().AddUnit(new AddUnit { info = GameServer.Running.ZoneData.Templates.getUnit(20101), force = 1, pos = new CommonLang.Vector.Vector2(110, 50) });
        GameServer.PushZone();
        Frames(1);
        Assert.IsType<TianyuAIMonster>(mCity.GetBattleObject(wolf.ID));
        GameServer.Zone().RemoveUnit(wolf.ID);
        GameServer.PushZone();
        Frames(1);
        Assert.Null(mCity.GetBattleObject(wolf.ID));
    }

    // The zone's alert shows; a chat goes only to whom it is for; after the battle's end,
    // messages are dropped.
    [Theory]
    [InlineData(ChatMessageType.SCENE, "", 5, true)]
    [InlineData(ChatMessageType.P2P, "me", 0, true)]
    [InlineData(ChatMessageType.P2P, "4711", 0, false)]
    [InlineData(ChatMessageType.COUNTRY, "", 0, true)]
    [InlineData(ChatMessageType.COUNTRY, "", 1, false)]
    public void ChatGoesToWhomItIsFor(ChatMessageType to, string uuid, byte force, bool shown)
    {
        string text = "Chat " + to + uuid + force;
        Push(new SceneChatSystemEvent { To = to, ToPlayerUUID = uuid == "me" ? mCity.Actor.PlayerUUID : uuid, Force = force, Message = text });
        Assert.Equal(shown, UIHost.ListScreen().Contains(text));
    }

    [Fact]
    public void MessagesAfterTheEndAreDropped()
    {
        Push(new SceneAlertEvent { Message = "The gate opens" });
        Assert.Contains("The gate opens", UIHost.ListScreen());
        Push(new ChangeTimeScaleEvent { TimeScalePct = 50 });
        Assert.Equal(0.5f, Time.timeScale);
        Push(new GameOverB2C { WinForce = 0 });
        Push(new ChangeTimeScaleEvent { TimeScalePct = 200 });
        Assert.Equal(0.5f, Time.timeScale);
    }

    // Script commands from the zone: a tip, and skill buttons shown or hidden by the story.
    [Fact]
    public void ScriptCommandsFromTheZone()
    {
        Push(new ScriptCommandEvent { message = "@showtip:Follow the road" });
        Assert.Equal("Follow the road", Text("lb_notify"));
        Push(new ChatEvent { Message = "@showtip:Mind the wolves" });
        Assert.Equal("Mind the wolves", Text("lb_notify"));

        TianyuBattle dungeon = TestWorld.Dungeon();
        Assert.True(Shown("skill1"));
        LocalZone(dungeon).Post(new ScriptCommandEvent { message = "showskill1:false" });
        Frames(1);
        Assert.False(Shown("skill1"));
    }

    // The dungeon's time left runs down on the overlay from its 300 seconds.
    [Fact]
    public void DungeonClockRunsDown()
    {
        TianyuBattle dungeon = TestWorld.Dungeon();
        Frames(30 * 5);
        int passed = LocalZone(dungeon).PassTimeMS / 1000;
        string left = TimeSpan.FromSeconds(300 - passed).ToString(@"mm\:ss");
        Assert.Equal(left, Text("sjs"));
    }

    // A long seek asks the zone to speed the actor up once it is under way, and to end it near
    // the end.
    [Fact]
    public void LongSeekSpeedsUp()
    {
        mCity.StartSeek(100, 180);
        TestWorld.Until(() => mCity.Actor.Y > 179);
        List<AutoMoveSpeedUp> speed = Actions<AutoMoveSpeedUp>(GameServer.Zone());
        Assert.Equal(new[] { AutoMoveSpeedUp.MoveSpeedState.Up, AutoMoveSpeedUp.MoveSpeedState.End }, speed.ConvertAll(s => s.State));
    }

    // The stick walks the actor, the skill keys cast, a skill costing more anger than the actor
    // has is grayed.
    [Fact]
    public void ActorControl()
    {
        TianyuBattle dungeon = TestWorld.Dungeon();
        UnityHost.SetAxis("Horizontal", 1);
        Frames(30);
        UnityHost.SetAxis("Horizontal", 0);
        Frames(2);
        Assert.True(dungeon.Actor.X > 22);
        Assert.NotEmpty(Actions<UnitStopMoveAction>(LocalZone(dungeon)));

        UnityHost.PressKey(KeyCode.K);
        Frames(1);
        UnityHost.ReleaseKey(KeyCode.K);
        Assert.Contains(Actions<UnitLaunchSkillAction>(LocalZone(dungeon)), a => a.SkillID == 1002);

        LocalZone(dungeon).Post(new UnitValuesB2C { ObjectID = dungeon.Actor.ObjectID, HP = 1000, MaxHP = 1000, MP = 5, MaxMP = 100 });
        Frames(2);
        Assert.True(((UETextButton)UIHost.Find("skill1")).IsGray);
    }

    // A seek ends at its point; a stopped seek stops the actor where it is.
    [Fact]
    public void SeekEndsOrStops()
    {
        mCity.StartSeek(100, 60);
        Frames(30);
        mCity.StopSeek();
        Frames(5);
        float y = mCity.Actor.Y;
        Frames(30);
        Assert.Equal(y, mCity.Actor.Y);
        Assert.True(y < 60);

        mCity.StartSeek(100, 60);
        TestWorld.Until(() => mCity.ActorMode == ACTIONMODE.NORMALMODE);
        Assert.Equal(60, mCity.Actor.Y, 0);
    }

    // A local fight starts auto battle when the setting asks for it (never in the city), for
    // a role of the level that unlocks it.
    [Theory]
    [InlineData(1, true)]
    [InlineData(0, false)]
    public void LocalFightAutoBattles(int setting, bool guard)
    {
        DataMgr.Instance.UserData.SetAttribute(UserDatas.NotiFyStatus.LEVEL, 18, false);
        ProjectSetting.SetGameSetting(14, 1);
        Assert.False(mCity.canAutoBattle());
        ProjectSetting.SetGameSetting(14, setting);
        TianyuBattle dungeon = TestWorld.Dungeon();
        Assert.Equal(guard, Actions<UnitGuardAction>(LocalZone(dungeon)).Exists(a => a.guard));
    }

    // The zone's script names: a guide for this player goes to the Lua side, one for another
    // player does not; an end of guide ends it.
    [Theory]
    [InlineData("guide@me@guide12", "DoBattleNoviceGuide 12")]
    [InlineData("guide@4711@guide12", null)]
    [InlineData("endguide@12", "EndCurNoviceGuide")]
    public void GuideScripts(string script, string call)
    {
        TestWorld.LuaRecord("DoBattleNoviceGuide", "EndCurNoviceGuide");
        Push(new DoScriptEvent { ScriptFileName = script.Replace("me", mCity.Actor.PlayerUUID) });
        Assert.Equal(call == null ? new string[0] : new[] { call }, TestWorld.LuaCalls());
    }

    // Walking up to an NPC tells the Lua side and shows the talk button; the button talks.
    [Fact]
    public void NearNpcOffersTalk()
    {
        TestWorld.LuaRecord("AddNearNpc", "RefreshNpcTalk");
        TianyuAIUnit elder = mCity.GetFirstBattleUnitByTemplate(10101);
        mCity.StartSeek(96, 57);
        TestWorld.Until(() => Shown("bt_talk"));
        Assert.Contains("AddNearNpc Elder 10101 " + elder.ObjectID, TestWorld.LuaCalls());
        mCity.NpcTalkNew(elder);
        Assert.Contains("RefreshNpcTalk Elder 10101 1400", TestWorld.LuaCalls());
        Assert.False(Shown("bt_bag"));
        mCity.ExitNpcTalkNew();
        TestWorld.Until(() => Shown("bt_bag"));
    }

    // A tap on an NPC far away walks to it and, with the Lua side's leave, opens its panel; a
    // tap on the ground walks there.
    [Fact]
    public void TapOnAnNpcWalksToItAndTalks()
    {
        TestWorld.Lua("function GetIsAutoOpenMenu() return true end function GetIsAutoOpenUI() return true end");
        TestWorld.LuaRecord("OpenCommonMall");
        InstanceUnit merchant = GameServer.Zone().AddUnit(new AddUnit { info = GameServer.Running.ZoneData.Templates.getUnit(10102), pos = new CommonLang.Vector.Vector2(100, 28) });
        GameServer.PushZone();
        Frames(1);
        Tap(mCity.GetBattleObject(merchant.ID).Position);
        TestWorld.Until(() => TestWorld.LuaCalls().Contains("OpenCommonMall mall/commonMallMain 3201"));
        Assert.InRange(mCity.Actor.Y, 28, 32);
    }

    [Fact]
    public void TapOnTheGroundWalksThere()
    {
        Tap(mCity.ZonePos2NavPos(120, 50, 0));
        TestWorld.Until(() => Vector2.Distance(mCity.Actor.ZonePos, new Vector2(120, 50)) < 1);
    }

    static void Tap(Vector3 world)
    {
        Vector3 screen = GameSceneMgr.Instance.SceneCamera.WorldToScreenPoint(world);
        GameGlobal.Instance.FGCtrl.FingerDown(0, screen);
        GameGlobal.Instance.FGCtrl.FingerUp(0, screen, 0.1f);
        Frames(1);
    }

    // A ladder target is of a force below 10, neither the actor's nor the actor's less 10.
    [Theory]
    [InlineData(3, true)]
    [InlineData(0, false)]
    [InlineData(10, false)]
    public void LadderTargetByForce(int force, bool target)
    {
        InstanceUnit rival = GameServer.Zone().AddUnit(new AddUnit { info = GameServer.Running.ZoneData.Templates.getUnit(2), force = force, player_uuid = "2002", pos = new CommonLang.Vector.Vector2(104, 44) });
        GameServer.PushZone();
        Frames(1);
        mCity.AddTiantiTarget();
        Assert.Equal(target ? rival.ID : 0, mCity.Actor.Target.TargetId);
    }

    // Watching another player's battle shows that player on the hero panel.
    [Fact]
    public void WatchingShowsTheWatchedPlayer()
    {
        GameServer.Push("onSeePush", new pomelo.area.SeePush { playerId = 2002 });
        Frames(1);
        TianyuCommon.PlayerVisibleData.PlayerVisibleDataB2C look = new TianyuCommon.PlayerVisibleData.PlayerVisibleDataB2C();
        look.AvatarList.Add(new TianyuAvatarInfo { PartTag = TianyuAvatarInfo.TianyuAvatar.Clothes, FileName = "/res/unit/role_0_2_2_1.assetbundles" });
        GameServer.Zone().AddUnit(new AddUnit { info = GameServer.Running.ZoneData.Templates.getUnit(2), player_uuid = "2002", pos = new CommonLang.Vector.Vector2(104, 44), visible_info = look });
        GameServer.PushZone();
        TestWorld.Until(() => Text("xzmn1") == "Blademaster");
    }

    // The city shows the menu and the small map, a battle the skills; a win clears the
    // monsters and keeps the time at normal speed, a loss opens the loss panel.
    [Fact]
    public void CityAndBattleHuds()
    {
        Assert.True(Shown("bt_bag"));
        Assert.False(Shown("skill0"));
        TestWorld.LuaRecord("OpenUI");
        TianyuBattle dungeon = TestWorld.Dungeon();
        Assert.False(Shown("bt_bag"));
        Assert.False(Shown("lb_line"));
        Assert.True(Shown("skill0"));

        Time.timeScale = 0.5f;
        GateMgr.Instance.DoWin(true, 0);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(dungeon.GetFirstBattleUnitByTemplate(20101));
        dungeon.DoLose();
        Assert.Contains("OpenUI " + UITAG.GetTag("GateResult_Lose") + " 0", TestWorld.LuaCalls());
    }

    // The map's first dream camera takes the view at once, with its caption; at the end of its
    // run the HUD comes back and the Lua side's novice guide goes on.
    [Fact]
    public void DreamCameraRunsItsPath()
    {
        TestWorld.LuaRecord("AddNoveceGuide");
        GameObject camera = new GameObject("Camera01", typeof(Camera));
        cameraPath path = camera.AddComponent<cameraPath>();
        path.runTime = 3;
        path.movePath = new[] { new GameObject("from").transform, new GameObject("to").transform };
        path.lookPath = path.movePath;
        path.lookTarget = new GameObject("look").transform;
        camera.SetActive(false);
        camera.transform.SetParent(GameObject.Find("MapNode").transform);

        GameSceneMgr.Instance.DreamOperate();
        Assert.True(camera.activeSelf);
        Frames(45);
        Assert.Contains("A voice calls your name in the dark.", UIHost.ListScreen());
        Assert.False(Shown("yaogan"));
        TestWorld.Until(() => !camera.activeSelf);
        Assert.True(Shown("yaogan"));
        Assert.Equal(new[] { "AddNoveceGuide 100001" }, TestWorld.LuaCalls());
        // Nothing on the C# side leaves the dream scene; later battles of the run are no dreams.
        GameSceneMgr.Instance.isDreamScene = false;
    }

    // The weapons of a sex and weapon type: a bow in the left hand, others in the right, none
    // unarmed.
    [Theory]
    [InlineData(TianyuUnitBaseInfo.SexType.Female, TianyuUnitData.WeaponType.Bow, "lhand_buff /res/unit/weapon/female_bow.assetbundles")]
    [InlineData(TianyuUnitBaseInfo.SexType.Male, TianyuUnitData.WeaponType.Sword, "rhand_buff /res/unit/weapon/male_sword.assetbundles")]
    [InlineData(TianyuUnitBaseInfo.SexType.Male, TianyuUnitData.WeaponType.Unarmed, "")]
    public void WeaponResources(TianyuUnitBaseInfo.SexType sex, TianyuUnitData.WeaponType type, string weapons)
    {
        List<WeaponChangeList> list = TianyuBattle.getWeaponResourceList(sex, type);
        Assert.Equal(weapons, string.Join(",", list.ConvertAll(w => w.BindPartName + " " + w.weaponAssetFileName)));
    }
}
