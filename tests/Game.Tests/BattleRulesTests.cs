using System.Collections.Generic;
using CommonAI.Zone;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using StandIns;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>Rules of the battle in the city a new warrior enters (scene 10001, actor at 100,40).</summary>
public class BattleRulesTests : WorldTest
{
    readonly TianyuBattle mBattle;

    public BattleRulesTests()
    {
        mBattle = TestWorld.City();
        RecordRequests();
    }

    List<string> BarTexts(string label, int hp, int mp, int frames)
    {
        GameServer.Zone().Post(new UnitValuesB2C { ObjectID = mBattle.Actor.ObjectID, HP = hp, MaxHP = 1000, MP = mp, MaxMP = 100 });
        GameServer.PushZone();
        List<string> texts = new List<string>();
        for (int i = 0; i < frames; i++)
        {
            UnityHost.Frame();
            texts.Add(((TYLabel)UIHost.Find(label)).Text);
        }
        return texts;
    }

    // The hero's bar closes a fifth of the gap to the real HP each frame.
    [Fact]
    public void HeroBarEasesToTheRealHp()
    {
        Assert.Equal(new[] { "980/1000", "964/1000", "952/1000", "942/1000", "932/1000", "922/1000", "912/1000", "902/1000", "900/1000", "900/1000" },
            BarTexts("gvd1", 900, 100, 10));
    }

    // A step is at least 10 HP or 1 anger, and never past the real value.
    [Theory]
    [InlineData("gvd1", 988, 100, new[] { "990/1000", "988/1000", "988/1000" })]
    [InlineData("gvd2", 1000, 97, new[] { "99/100", "98/100", "97/100", "97/100" })]
    public void BarStepsHaveAMinimum(string label, int hp, int mp, string[] texts)
    {
        Assert.Equal(texts, BarTexts(label, hp, mp, texts.Length));
    }

    // The combo ends once no hit came for the fault time; the best combo is kept.
    [Fact]
    public void ComboEndsAfterTheFaultTime()
    {
        UserDatas.Combo = 0;
        UserDatas.MaxCombo = 0;
        for (int i = 0; i < 3; i++)
        {
            ComboInfo.getInstance().AddHit();
        }

        Frames(85);
        Assert.Equal(3, UserDatas.Combo);
        Frames(10);
        Assert.Equal(0, UserDatas.Combo);
        Assert.Equal(3, UserDatas.MaxCombo);
    }

    // A skill's slot is the server's index, else its place among the launch skills; none -1.
    [Theory]
    [InlineData(1001, 0)]
    [InlineData(1002, 1)]
    [InlineData(9001, 2)]
    [InlineData(4711, -1)]
    public void SkillSlots(int skill, int slot)
    {
        Assert.Equal(slot, mBattle.getSkillIndex(skill));
        Assert.Equal(slot, mBattle.getGuanZhanSkillIndex(mBattle.Actor, skill));
    }

    // Leaving a battle asks the server to leave it the way its battle type needs.
    [Theory]
    [InlineData(PublicConst.SceneType.Dungeon_Team, "area.teamDungeonHandler.leaveDungeon")]
    [InlineData(PublicConst.SceneType.MoKu, "area.mokuDungeonHandler.leaveDungeon")]
    [InlineData(PublicConst.SceneType.GUILD_Anquan, "area.playerHandler.changeCity")]
    [InlineData(PublicConst.SceneType.Fam_Local, "area.exploreHandler.closeExplore")]
    [InlineData(PublicConst.SceneType.Dungeon, "area.dungeonHandler.leaveSingleDungeon")]
    public void LeavingGoesBackToTheCity(PublicConst.SceneType scene, string route)
    {
        DataMgr.Instance.UserData.mSceneType = scene;
        BattleClientData.Instance.InitBattleType();
        TianyuNetManage.Instance.IsNet = false;

        GateMgr.Instance.EnterCity();

        Assert.Equal(new[] { route }, mRoutes);
        Assert.True(TianyuNetManage.Instance.IsNet);
    }

    // The actor entering a transport region, within (W+H)/4 of its centre, asks to go. Wolf
    // Valley is a dungeon by its scene data: the server runs it as one, under the battle HUD (skills,
    // no city menu), and leaving it goes back to the city.
    [Fact]
    public void TransportRegionSendsTheActorOn()
    {
        DataMgr.Instance.UserData.Seek(10001, 103.5f, 185);
        Frames(900);
        Assert.Equal(185, mBattle.Actor.Y, 0);
        Assert.DoesNotContain("area.playerHandler.changeArea", mRoutes);

        DataMgr.Instance.UserData.Seek(10001, 96f, 185);
        TestWorld.Until(() => mRoutes.Contains("area.playerHandler.changeArea"));
        TestWorld.Until(() => InScene(20001));
        Assert.Equal(PublicConst.SceneType.Dungeon, DataMgr.Instance.UserData.mSceneType);
        Assert.Equal(BattleClientType.Local, BattleClientData.Instance.BattleType);
        Assert.True(UIHost.IsShown(UIHost.Find("skill0")));
        Assert.Null(UIHost.Find("bt_bag"));

        GateMgr.Instance.EnterCity();
        TestWorld.Until(() => InScene(10001));
        Assert.Equal(PublicConst.SceneType.MainCity, DataMgr.Instance.UserData.mSceneType);
        Assert.NotNull(UIHost.Find("bt_bag"));
    }

    static bool InScene(int scene)
    {
        return TianyuBattle.Instance != null && TianyuBattle.Instance.SceneData != null && TianyuBattle.Instance.SceneData.ID == scene
            && TianyuBattle.Instance.Actor != null && GameSceneMgr.Instance.isLoadingComplate;
    }

    // A red point shows on its menu button; cleaning a child zeroes it and hides the dot.
    [Fact]
    public void CleanedRedPointHidesTheMenuDot()
    {
        int bag = UITAG.GetTag("GameUIBagPack");
        UIRedPointManager redPoints = DataMgr.Instance.RedPointManager;
        redPoints.UpdateUITag(bag, 7, 2);
        Assert.True(UIHost.IsShown(UIHost.Find("bt_bag/hd")));
        Assert.True(UIHost.IsShown(UIHost.Find("hd_top")));

        redPoints.CleanRedPoint(bag, 7);

        Assert.Null(UIHost.Find("bt_bag/hd"));
        Assert.Null(UIHost.Find("hd_top"));
        Assert.Equal(0, redPoints.GetRedPoint(bag, 7));
        Assert.Equal("7,", redPoints.GetAllRedPoint(bag));
    }

    // A locked sequence plays its clips in turn, on time or at a clip's end, then reports done.
    [Fact]
    public void AnimationSequencePlaysInTurn()
    {
        TianyuAIActor actor = mBattle.Actor;
        List<bool> finished = new List<bool>();
        SeqAnimExt seq = SeqAnimExt.CreateSeqAnim();
        AnimDataExt show = SeqAnimExt.CreateAnimData();
        show.name = "n_show";
        show.duration = 0.5f;
        seq.AddAnim(show);
        AnimDataExt attack = SeqAnimExt.CreateAnimData();
        attack.name = "n_attack";
        attack.duration = 5f;
        attack.wrapMode = WrapMode.Once;
        seq.AddAnim(attack);
        seq.OnFinish = done =>
        {
            finished.Add(done);
            actor.UnLockAnim();
        };

        actor.PlaySeqAnim(seq, true);
        Assert.True(actor.IsAnimPlaying("n_show"));
        Assert.False(actor.PlayAnim("n_run", true));
        Frames(18);
        Assert.True(actor.IsAnimPlaying("n_attack"));
        Frames(33);
        Assert.Equal(new[] { true }, finished);
        Assert.True(actor.PlayAnim("n_run", true));
    }

    // A sequence replaced before its end reports that it did not finish.
    [Fact]
    public void ReplacedSequenceReportsNotDone()
    {
        List<bool> finished = new List<bool>();
        SeqAnimExt first = SeqAnimExt.CreateSeqAnim();
        AnimDataExt clip = SeqAnimExt.CreateAnimData();
        clip.name = "n_show";
        clip.duration = 2f;
        first.AddAnim(clip);
        AnimDataExt more = SeqAnimExt.CreateAnimData();
        more.name = "n_idle";
        more.duration = 2f;
        first.AddAnim(more);
        first.OnFinish = finished.Add;
        mBattle.Actor.PlaySeqAnim(first, true);

        mBattle.Actor.PlaySeqAnim(SeqAnimExt.CreateSeqAnim(), true);

        Assert.Equal(new[] { false }, finished);
    }
}
