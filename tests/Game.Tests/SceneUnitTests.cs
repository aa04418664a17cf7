using System.Collections.Generic;
using Assets.Scripts.Setting;
using CommonAI.Zone;
using CommonAI.Zone.Instance;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using StandIns;
using TianyuCommon.Plugins;
using TianyuCommon.PlayerVisibleData;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>The views of the zone's objects (group F), put into the city a new warrior enters
/// (actor at 100,40) the way the game server's zone sends them.</summary>
public class SceneUnitTests : WorldTest
{
    readonly TianyuBattle mCity;

    public SceneUnitTests()
    {
        mCity = TestWorld.City();
    }

    public override void Dispose()
    {
        ProjectSetting.SetGameSetting(7, 0);
        base.Dispose();
    }

    /// <summary>A unit the server's zone places and sends the client.</summary>
    static InstanceUnit AddUnit(int template, float x, float y, string player = null, object look = null)
    {
        InstanceUnit unit = GameServer.Zone().AddUnit(new AddUnit { info = GameServer.Running.ZoneData.Templates.getUnit(template), force = 1, pos = new CommonLang.Vector.Vector2(x, y), player_uuid = player, visible_info = look });
        GameServer.PushZone();
        Frames(1);
        return unit;
    }

    static void Push(CommonLang.Protocol.IMessage msg)
    {
        GameServer.Zone().Post(msg);
        GameServer.PushZone();
        Frames(1);
    }

    static PlayerVisibleDataB2C Look(string master, params string[] parts)
    {
        PlayerVisibleDataB2C look = new PlayerVisibleDataB2C();
        look.BaseInfo.MasterUUId = master;
        TianyuAvatarInfo.TianyuAvatar[] tags = { TianyuAvatarInfo.TianyuAvatar.Clothes, TianyuAvatarInfo.TianyuAvatar.Head, TianyuAvatarInfo.TianyuAvatar.Weapon };
        for (int i = 0; i < parts.Length; i++)
        {
            look.AvatarList.Add(new TianyuAvatarInfo { PartTag = tags[i], FileName = "/res/unit/" + parts[i] + ".assetbundles" });
        }
        return look;
    }

    static bool Exists(string name)
    {
        return GameObject.Find(name) != null;
    }

    // A unit's view stands where the zone has it, with its model; a position that is not a
    // number is ignored.
    [Fact]
    public void UnitViewStandsWhereTheZoneHasIt()
    {
        TianyuAICell wolf = mCity.GetBattleObject(AddUnit(20101, 110, 50).ID);
        TestWorld.Until(() => wolf.IsModelInited());
        Assert.True(Exists("monster_wolf(Clone)"));
        Assert.Equal(mCity.ZonePos2NavPos(110, 50, 0), wolf.Position);
        wolf.SetPosition(new Vector3(float.NaN, 0, 0));
        Assert.Equal(mCity.ZonePos2NavPos(110, 50, 0), wolf.Position);
    }

    // A unit gone before its model came loads none; a dead one's body stays a while.
    [Fact]
    public void ViewsGoAsTheyShould()
    {
        InstanceUnit early = GameServer.Zone().AddUnit(new AddUnit { info = GameServer.Running.ZoneData.Templates.getUnit(20102), pos = new CommonLang.Vector.Vector2(110, 50) });
        GameServer.Zone().RemoveUnit(early.ID);
        GameServer.PushZone();
        Frames(5);
        Assert.False(Exists("monster_wolfking(Clone)"));

        InstanceUnit wolf = AddUnit(20101, 110, 50);
        Frames(2);
        string body = "UNIT_Wolf(" + wolf.ID + ")";
        Push(new UnitDeadEvent { object_id = wolf.ID });
        GameServer.Zone().RemoveUnit(wolf.ID);
        GameServer.PushZone();
        Frames(30);
        Assert.Null(mCity.GetBattleObject(wolf.ID));
        Assert.True(Exists(body));
        Frames(40);
        Assert.False(Exists(body));
    }

    // An avatar put on a unit shows instead of its model, the first one on top unless a
    // comparer sorts them; taking it off shows the next, then the model again.
    [Fact]
    public void AvatarStack()
    {
        AssetUnit unit = new AssetUnit(mCity, "Hero");
        AssetUnit.Avatar wolf = unit.AddAvatar("/res/unit/monster_wolf.assetbundles", "monster_wolf");
        AssetUnit.Avatar king = unit.AddAvatar("/res/unit/monster_wolfking.assetbundles", "monster_wolfking");
        Assert.Null(unit.AddAvatar(string.Empty, "x"));
        Frames(2);
        Assert.True(Exists("monster_wolf(Clone)"));
        Assert.False(Exists("monster_wolfking(Clone)"));

        unit.RemoveAvatar(wolf);
        Frames(1);
        Assert.False(Exists("monster_wolf(Clone)"));
        Assert.True(Exists("monster_wolfking(Clone)"));
        unit.RemoveAvatar(king);
        unit.RemoveAvatar(king);
        Frames(1);
        Assert.False(Exists("monster_wolfking(Clone)"));

        // The top one taken off while the next still loads: the next shows once it has loaded.
        wolf = unit.AddAvatar("/res/unit/monster_wolf.assetbundles", "monster_wolf");
        king = unit.AddAvatar("/res/unit/monster_wolfking.assetbundles", "monster_wolfking");
        unit.RemoveAvatar(wolf);
        Frames(2);
        Assert.True(Exists("monster_wolfking(Clone)"));
        unit.RemoveAvatar(king);

        // A comparer may sort a newer avatar on top: the one shown before hides under it.
        unit.AvatarComparer = Comparer<AssetUnit.Avatar>.Create((a, b) => (a.Tag == null ? 0 : 1) - (b.Tag == null ? 0 : 1));
        wolf = unit.AddAvatar("/res/unit/monster_wolf.assetbundles", "monster_wolf");
        wolf.Tag = 1;
        Frames(2);
        unit.AddAvatar("/res/unit/monster_wolfking.assetbundles", "monster_wolfking");
        Frames(2);
        Assert.True(Exists("monster_wolfking(Clone)"));
        Assert.False(Exists("monster_wolf(Clone)"));
        unit.Dispose();
    }

    // The view follows the zone object's moves each frame; a hit-stop holds offline only.
    [Fact]
    public void ViewFollowsItsZoneObject()
    {
        InstanceUnit wolf = AddUnit(20101, 110, 50);
        TianyuAICell view = mCity.GetBattleObject(wolf.ID);
        Push(new ObjectPositionB2C { ObjectID = wolf.ID, X = 112, Y = 54, Direction = 1.5f, IsMoving = true });
        Frames(1);
        Assert.Equal(new Vector2(112, 54), view.ZonePos);
        Assert.Equal(mCity.ZonePos2NavPos(112, 54, 0).x, view.Position.x);

        view.stopFrameMs(500, "500");
        Assert.Equal(0, view.m_currentStopFrameMs);
        TianyuBattle dungeon = TestWorld.Dungeon();
        TianyuAICell wolfOffline = dungeon.GetFirstBattleUnitByTemplate(20101);
        wolfOffline.stopFrameMs(500, "500");
        Assert.Equal(500, wolfOffline.m_currentStopFrameMs);
    }

    // A dropped item shows its pick ring while the actor stands on it; picked, it flies to the
    // actor and goes.
    [Fact]
    public void DroppedItemIsPickedUp()
    {
        Push(new AddItemB2C { Info = new SyncItemInfo { ObjectID = 900, TemplateID = 1, X = 100, Y = 40.5f } });
        TestWorld.Until(() => Exists("ef_marquee_blue(Clone)"));
        mCity.StartSeek(100, 50);
        TestWorld.Until(() => !Exists("ef_marquee_blue(Clone)"));

        Push(new UnitGotInstanceItemEvent { object_id = mCity.Actor.ObjectID, ItemObjectID = 900 });
        TestWorld.Until(() => mCity.GetBattleObject(900) == null);
    }

    // The monster the target panel shows casts: its cast bar shows the skill's name and time,
    // and goes when the cast is over.
    [Fact]
    public void MonsterCastShowsOnTheTargetPanel()
    {
        TianyuBattle dungeon = TestWorld.Dungeon();
        TianyuAIUnit wolf = dungeon.GetFirstBattleUnitByTemplate(20101);
        dungeon.ShowTargetInfoUI(wolf);
        ((BattleLocal)dungeon.Battle).Zone.Post(new UnitLaunchSkillEvent { object_id = wolf.ObjectID, SkillID = 5001 });
        Frames(2);
        Assert.Equal("Bite", ((UEGauge)UIHost.Find("xxa2")).Text);
        Assert.True(UIHost.Find("xxtk") != null);
        Frames(20);
        Assert.Null(UIHost.Find("xxtk"));
    }

    // Talking to an NPC opens what its function is (the task board after the talk camera, the
    // mall, the auction house).
    [Theory]
    [InlineData(10101, "OpenUI task/RewardTask")]
    [InlineData(10102, "OpenCommonMall mall/commonMallMain 3201")]
    [InlineData(10103, "openSecondUi auctionHouseMain")]
    public void NpcOpensItsFunction(int template, string call)
    {
        TestWorld.LuaRecord("OpenUI", "OpenCommonMall", "openSecondUi");
        mCity.NpcTalkNew(mCity.GetFirstBattleUnitByTemplate((uint)template), true);
        TestWorld.Until(() => TestWorld.LuaCalls().Contains(call));
        mCity.ExitNpcTalkNew();
        TestWorld.Until(() => UIHost.Find("bt_bag") != null);
    }

    // Another player is built from his avatar parts; another's pet shows only when the setting
    // shows other players, one's own always.
    [Fact]
    public void OtherPlayerWearsHisLook()
    {
        TianyuAICell rival = mCity.GetBattleObject(AddUnit(2, 104, 44, "2002", Look(null, "rival_body", "rival_head")).ID);
        TestWorld.Until(() => rival.IsModelInited());
        Frames(2);
        Assert.True(Exists("rival_body(Clone)"));
        Assert.True(Exists("rival_head(Clone)"));
    }

    [Theory]
    [InlineData(true, 0, true)]
    [InlineData(false, 0, false)]
    [InlineData(false, 1, true)]
    public void PetShowsByTheSetting(bool own, int setting, bool shown)
    {
        ProjectSetting.SetGameSetting(7, setting);
        TianyuAIUnit pet = (TianyuAIUnit)mCity.GetBattleObject(AddUnit(30101, 102, 42, null, Look(own ? mCity.Actor.PlayerUUID : "2002")).ID);
        TestWorld.Until(() => pet.IsModelInited());
        Frames(1);
        Assert.Equal(shown, pet.IsShow);
    }

    // A cannon ball flies its arc: LaunchHeight·v + sin((1−v)π)·ParabolaHeight high, v the part
    // of the way still to go.
    [Theory]
    [InlineData(50, 4.5)]
    [InlineData(60, 0)]
    public void CannonBallArc(float y, double height)
    {
        Push(new AddSpellB2C { Info = new SyncSpellInfo { ObjectID = 800, TemplateID = 2, X = 100, Y = y, SenderID = mCity.Actor.ObjectID, TargetPos = new ZonePoint { x = 100, y = 60 }, LaunchHeight = 1 } });
        TianyuAICell ball = mCity.GetBattleObject(800);
        TestWorld.Until(() => ball.IsModelInited());
        Frames(1);
        Assert.Equal(height, ball.Position.y, 1);
    }

    // A summon is built body first, then its head, then each equipment part; a story trigger
    // serves the story once its model is in.
    [Fact]
    public void SummonAndTrigger()
    {
        TianyuAICell summon = mCity.GetBattleObject(AddUnit(30201, 104, 44, null, Look(null, "spirit_body", "spirit_head", "spirit_staff")).ID);
        TestWorld.Until(() => Exists("spirit_staff(Clone)"));
        Assert.True(Exists("spirit_body(Clone)"));
        Assert.True(Exists("spirit_head(Clone)"));

        InstanceUnit trigger = GameServer.Zone().AddUnit(new AddUnit { info = GameServer.Running.ZoneData.Templates.getUnit(30301), pos = new CommonLang.Vector.Vector2(106, 44) });
        GameServer.PushZone();
        Assert.False(BattleStoryManager.GetInstance().PlayAnimation(trigger.ID, "n_show", null, 0, WrapMode.Once));
        Frames(3);
        Assert.True(BattleStoryManager.GetInstance().PlayAnimation(trigger.ID, "n_show", null, 0, WrapMode.Once));
    }

    // A pooled effect plays for its particles' time (or the lifetime it is given), then calls
    // back and goes back to the pool.
    [Theory]
    [InlineData(0f, 1.5f)]
    [InlineData(0.2f, 1.2f)]
    public void PooledEffectEndsAfterItsParticles(float last, float seconds)
    {
        GameObject effect = null;
        new AssetBoundleLoader().Load("/res/effect/ef_hit.assetbundles", "ef_hit", (obj, data) => effect = obj, null, false, false);
        GameObject sparks = new GameObject("sparks");
        sparks.transform.SetParent(effect.transform);
        ParticleSystem particles = sparks.AddComponent<ParticleSystem>();
        particles.duration = 1;
        particles.startLifetime = 0.5f;
        UnitEffectMono mono = effect.AddComponent<UnitEffectMono>();
        List<GameObject> ended = new List<GameObject>();

        mono.TryToPlay(last, ended.Add);
        Frames((int)(seconds * 30) - 4);
        Assert.Empty(ended);
        Frames(8);
        Assert.Equal(new[] { effect }, ended);
        Assert.False(effect.activeSelf);
        Assert.Equal("AssetBoundleLoaderPool", effect.transform.parent.name);
    }
}
