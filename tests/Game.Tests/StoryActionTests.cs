using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Story;
using Assets.Scripts.Game.Story.Action;
using CommonUnity3D.UGUI;
using CommonUnity3D.UGUIEditor.UI;
using StandIns;
using TianyuCommon.Plugins;
using UnityEngine;
using Xunit;
using static TestWorld;

/// <summary>
/// Story steps in the city, played as a story plays: the zone's script event starts the battle's
/// story, whose Lua side (PlayStory) adds the steps to the story player at once; the battle scene
/// ticks the player every frame.
/// </summary>
public class StoryActionTests : WorldTest
{
    readonly TianyuBattle mBattle;

    public StoryActionTests()
    {
        mBattle = TestWorld.City();
    }

    static StoryPlayer Player
    {
        get { return StoryPlayer.GetInstance(); }
    }

    /// <summary>A story of these steps, started as the battle starts one.</summary>
    void Play(params StoryAction[] steps)
    {
        mBattle.DoScriptEvent("story_test");
        foreach (StoryAction step in steps)
        {
            Player.AddAction(step);
        }
    }

    static T Step<T>(Action<T> set = null) where T : StoryAction, new()
    {
        T step = StoryAction.PopStoryAction<T>();
        if (set != null)
        {
            set(step);
        }
        return step;
    }

    static DisplayNode Panel(StoryEngineBase.Style style)
    {
        return NewUGuiManger.Instance.GetUIByName(style.ToString());
    }

    // A dialogue takes the scene over (script mode, the actor stops) until it ends; the talk
    // waits for its Lua side and hides the bottom border meanwhile; the UI step brings it back.
    [Fact]
    public void DialogueTakesTheSceneOverUntilItEnds()
    {
        Talk talk = Step<Talk>(t => { t.name = "<name>"; t.content = "Wake up."; });
        Play(Step<ShowBlackFrameImmediate>(), Step<TalkStart>(), talk, new Wait(0, talk, false), Step<UIAction>(), Step<TalkEnd>());

        Frames(2);
        Assert.True(Player.GetStoryIsRunnting1());
        Assert.Contains(GameServer.Zone().ReceivedActions, a => a is BreakActionC2B);
        Assert.Equal("Aldren", talk.name);
        DisplayNode bottomBar = Panel(StoryEngineBase.Style.BlackBorderAnimationUI).AllChildren[1];
        Assert.False(bottomBar.Visible);

        talk.SetComplete();
        Frames(2);

        Assert.True(bottomBar.Visible);
        Assert.False(Player.GetStoryIsRunnting());
    }

    // The actor's animation, a keyed effect for a time, a voice line and a story object's
    // walk; the walk ends the story when the object is there.
    [Fact]
    public void ActorEffectVoiceAndWalkSteps()
    {
        BattleStoryManager.GetInstance().AddStoryObject(10102, new Vector2(60, 95), 0, 901, null);
        Play(Step<ActorPlayAnimation>(s => s.animName = "n_attack"),
            Step<PlayEffect>(s => { s.key = 3; s.pos = new Vector2(100, 60); s.name = "h4_glow"; s.time = 1; }),
            Step<PlaySound>(s => s.name = "/res/sound/voice/h4_line.assetBundles"),
            Step<UnitMoveToPos>(s => { s.unitId = 901; s.target = new Vector3(60, 90, 0); s.act = "n_run"; s.speed = 10; }));

        Frames(2);
        CGUnit walker = mBattle.GetCGUnit(901);
        Assert.True(mBattle.Actor.IsAnimPlaying("n_attack"));
        Assert.NotNull(GameObject.Find("h4_glow"));
        Assert.Equal("h4_line", GameObject.Find("Voice_Source").GetComponent<AudioSource>().clip.name);
        Assert.True(walker.IsAnimPlaying("n_run"));
        Frames(15);
        Assert.Equal(BattleCamera.ZoneToWorld(60, 90), walker.Position);
        Assert.True(walker.IsAnimPlaying("n_idle"));
        Assert.False(Player.GetStoryIsRunnting());
        Frames(15);
        Assert.Null(GameObject.Find("h4_glow"));
    }

    // A story object's animation starts once its model is in and the step ends when it has
    // played once (1 s); a removed key takes its effect away.
    [Fact]
    public void AnimationWaitsForTheModelAndEndsWithIt()
    {
        BattleStoryManager.GetInstance().AddStoryObject(10102, new Vector2(70, 60), 0, 900, null);
        PlayAnimation bow = Step<PlayAnimation>(s => { s.unitId = 900; s.AnimtionName = "n_bow"; s.mode = "Once"; });
        Play(bow, Step<PlayEffect>(s => { s.key = 4; s.name = "h4_mark"; }), Step<RemoveEffectByKey>(s => s.key = 4));

        TestWorld.Until(() => mBattle.GetCGUnit(900).IsAnimPlaying("n_bow"));
        Assert.Null(GameObject.Find("h4_mark"));
        Frames(25);
        Assert.True(Player.GetStoryIsRunnting());
        Frames(10);
        Assert.False(Player.GetStoryIsRunnting());
    }

    // A camera move ends when the camera gets there; a shake does not hold the story; a scene
    // effect of the map shows for its time; a story key is kept with the player and moves its props.
    [Fact]
    public void CameraAndSceneSteps()
    {
        GameObject map = GameObject.Find(BattleLoader.MAP_NODE);
        GameObject gate = new GameObject("fx_gate");
        gate.transform.SetParent(map.transform);
        gate.SetActive(false);
        GameObject props = new GameObject("story_props");
        props.transform.SetParent(map.transform);
        new GameObject("gate_closed").transform.SetParent(props.transform);
        CameraMove move = Step<CameraMove>(s => { s.target = new Vector2(120, 60); s.moveTime = 1; });
        PlaySceneEffect effect = Step<PlaySceneEffect>(s => { s.key = "fx_gate"; s.duration = 0.5f; });
        Play(Step<CameraShake>(s => { s.rate = 1; s.time = 2; }), move, effect, Step<SaveSceneEffect>(s => s.key = "10001_1"));

        Frames(2);
        Assert.True(gate.activeSelf);
        Assert.Contains("10001_1", DataMgr.Instance.UserData.mStoryList);
        Assert.Same(map.transform, GameObject.Find("gate_closed").transform.parent);
        Frames(20);
        Assert.True(effect.IsEnd());
        Assert.False(move.IsEnd());
        Frames(12);
        Assert.False(Player.GetStoryIsRunnting());
    }

    // A scene camera waits for the map to have it, then is looked through for its time; the
    // reset step gives the battle camera back.
    [Fact]
    public void SceneCameraWaitsForTheMap()
    {
        PlaySceneCamera look = Step<PlaySceneCamera>(s => { s.key = "cam_intro"; s.duration = 0.5f; });
        Play(look, new Wait(0, look, false), Step<ResetSceneCamera>());
        Frames(3);
        Assert.True(Player.GetStoryIsRunnting());

        GameObject sceneCamera = new GameObject("cam_intro", typeof(Camera));
        sceneCamera.transform.SetParent(GameObject.Find(BattleLoader.MAP_NODE).transform);
        sceneCamera.SetActive(false);
        Frames(1);
        Assert.True(sceneCamera.activeSelf);
        Assert.False(CameraManager.Instance.BattleCamera.gameObject.activeSelf);
        Frames(17);

        Assert.False(Player.GetStoryIsRunnting());
        Assert.False(sceneCamera.activeSelf);
        Assert.True(CameraManager.Instance.BattleCamera.gameObject.activeSelf);
    }

    // The black bars slide 60 px in from the screen's edges in 0.5 s, which ends the step, and
    // slide out again; one border at a time; hiding none tells the designers and goes on.
    [Fact]
    public void BlackBordersSlideInAndOut()
    {
        ShowBlackBorderAnimationAction show = Step<ShowBlackBorderAnimationAction>();
        Play(show);
        Frames(1);
        DisplayNode border = Panel(StoryEngineBase.Style.BlackBorderAnimationUI);
        DisplayNode top = border.AllChildren[0];
        DisplayNode bottom = border.AllChildren[1];
        Assert.True(top.Y < 0);
        Frames(16);
        Assert.Equal(new[] { 0f, 580f }, new[] { top.Y, bottom.Y });
        Assert.False(Player.GetStoryIsRunnting());

        HideBlackBorderAnimationAction hide = Step<HideBlackBorderAnimationAction>();
        Play(hide);
        Frames(17);
        Assert.True(hide.IsEnd());
        Assert.Null(Panel(StoryEngineBase.Style.BlackBorderAnimationUI));

        Play(Step<HideBlackBorderAnimationAction>());
        Frames(1);
        Assert.False(Player.GetStoryIsRunnting());
        Assert.True(PopupBox.Instance.IsShow);
    }

    // The black screen fades in over 0.5 s, which ends the step, and out again; a second one
    // takes the first one's place.
    [Fact]
    public void BlackScreenFadesInAndOut()
    {
        ShowBlackScreenAnimationAction first = Step<ShowBlackScreenAnimationAction>();
        Play(first, Step<ShowBlackScreenAnimationAction>());
        Frames(2);
        Assert.True(first.IsEnd());
        DisplayNode black = Panel(StoryEngineBase.Style.BlackScreenAnimationUI).AllChildren[0];
        Assert.InRange(black.Alpha, 0.01f, 0.2f);
        Frames(15);
        Assert.Equal(1f, black.Alpha);
        Assert.False(Player.GetStoryIsRunnting());

        Play(Step<HideBlackScreenAnimationAction>());
        Frames(8);
        Assert.InRange(black.Alpha, 0.4f, 0.6f);
        Frames(9);
        Assert.Null(Panel(StoryEngineBase.Style.BlackScreenAnimationUI));
    }

    // The scene's caption lines fade in one after another (1.5 s each), stay 1 s and fade out
    // with the whole caption; the step ends then.
    [Fact]
    public void CaptionLinesFadeInInTurn()
    {
        mBattle.ShowScreenMiddleText();
        DisplayNode caption = Panel(StoryEngineBase.Style.ScreenTextAnimationUI);
        TYLabel first = (TYLabel)caption.AllChildren[0];
        TYLabel second = (TYLabel)caption.AllChildren[1];
        Assert.Equal("The city gates stand open at dawn.", first.Text);
        Assert.Equal(28, first.FontSize);
        Assert.Equal(12, second.Y - first.Y);

        Frames(46);
        Assert.Equal(1f, first.Alpha);
        Assert.InRange(second.Alpha, 0f, 0.1f);
        Frames(45 + 30 + 20);
        Assert.Equal(1f, second.Alpha);
        Assert.InRange(caption.Alpha, 0.5f, 0.7f);
        Frames(30);
        Assert.Null(Panel(StoryEngineBase.Style.ScreenTextAnimationUI));
    }

    // As a step, the lines of the step and their sizes (34 and 40 when not given).
    [Fact]
    public void CaptionStepEndsWhenTheCaptionGoes()
    {
        ShowScreenTextAnimationAction caption = Step<ShowScreenTextAnimationAction>(s => s.textList = new List<string> { "One", "Two", "Three" });
        Play(caption);
        Frames(1);
        DisplayNode panel = Panel(StoryEngineBase.Style.ScreenTextAnimationUI);
        Assert.Equal(new[] { -40f, 0f, 40f }, panel.AllChildren.Select(line => line.Y));
        Assert.Equal(34, ((TYLabel)panel.AllChildren[0]).FontSize);

        Frames(3 * 45 + 30 + 40);
        Assert.False(caption.IsEnd());
        Frames(10);
        Assert.True(caption.IsEnd());
    }

    // The border talk shows its text near the bottom with a blinking skip caption; a click ends
    // the step and closes it.
    [Fact]
    public void BorderTalkEndsOnAClick()
    {
        ShowBlackBorderTalkAction talk = Step<ShowBlackBorderTalkAction>(s => { s.text = "Who goes there?"; s.showAlert = true; s.delayCloseTime = 0; });
        Play(talk);
        Frames(1);
        DisplayNode panel = Panel(StoryEngineBase.Style.BlackBorderTalk);
        Assert.Same(panel, NewUGuiManger.Instance.GetTipLayer().AllChildren[0]);
        UELabel skip = (UELabel)panel.AllChildren[0].AllChildren.First(n => n is UELabel);
        Assert.Equal("Tap to skip", skip.Text);
        Frames(12);
        Assert.Equal(1f, skip.Alpha);
        Frames(45 + 6);
        Assert.InRange(skip.Alpha, 0.3f, 0.7f);
        Assert.False(talk.IsEnd());

        Assert.True(UIHost.Click(panel.AllChildren[0], Vector2.zero));

        Assert.True(talk.IsEnd());
        Assert.Null(Panel(StoryEngineBase.Style.BlackBorderTalk));
    }

    // With a close delay the story goes on at once, and a click closes the talk only once the
    // delay is over; the close step closes it any time.
    [Fact]
    public void BorderTalkWithADelay()
    {
        ShowBlackBorderTalkAction talk = Step<ShowBlackBorderTalkAction>(s => { s.text = "Run!"; s.delayCloseTime = 1000; });
        Play(talk);
        Frames(1);
        Assert.False(Player.GetStoryIsRunnting());
        DisplayNode panel = Panel(StoryEngineBase.Style.BlackBorderTalk);

        UIHost.Click(panel.AllChildren[0], Vector2.zero);
        Assert.NotNull(Panel(StoryEngineBase.Style.BlackBorderTalk));
        Frames(31);
        UIHost.Click(panel.AllChildren[0], Vector2.zero);
        Assert.Null(Panel(StoryEngineBase.Style.BlackBorderTalk));

        Play(Step<ShowBlackBorderTalkAction>(s => { s.text = "Again"; s.delayCloseTime = 1000; }), Step<CloseBlackBorderTalkAction>());
        Frames(1);
        Assert.Null(Panel(StoryEngineBase.Style.BlackBorderTalk));
    }
}
