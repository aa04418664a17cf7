using System.Collections.Generic;
using Assets.Scripts.Game.Story;
using Assets.Scripts.Game.Story.Action;
using Xunit;

public class StoryTests
{
    public StoryTests()
    {
        TestWorld.Fresh();
        TestWorld.UiRoot();
        StoryPlayer.GetInstance().Release();
        DataMgr.Instance.Clear();
    }

    // A story's steps run in turn until each ends; the story is over when none is left.
    [Fact]
    public void StoryRunsItsStepsAndEnds()
    {
        List<bool> events = new List<bool>();
        BattleLuaStory story = new BattleLuaStory("story_test");
        story.onStory_event = events.Add;
        story.StartStory();
        StoryPlayer player = StoryPlayer.GetInstance();
        player.AddAction(StoryAction.PopStoryAction<TalkStart>());
        Talk talk = StoryAction.PopStoryAction<Talk>();
        talk.name = "npc";
        talk.content = "hello";
        player.AddAction(talk);

        player.Update();
        player.Update();
        Assert.Equal(new[] { true }, events);
        Assert.True(player.GetStoryIsRunnting1());

        talk.SetComplete();
        player.Update();
        Assert.Equal(new[] { true, false }, events);
        Assert.False(player.GetStoryIsRunnting());
    }

    // Each step type has its own pool; a step taken again starts not ended.
    [Fact]
    public void PoolsArePerTypeAndResetTheEnd()
    {
        StoryAction used = StoryAction.PopStoryAction<RemoveAllEffect>();
        StoryAction kept = used;
        used.SetComplete();
        StoryAction.PushStroyAction(ref used);

        Assert.Null(used);
        Assert.NotSame(kept, StoryAction.PopStoryAction<RemoveEffectByKey>());
        RemoveAllEffect again = StoryAction.PopStoryAction<RemoveAllEffect>();
        Assert.Same(kept, again);
        Assert.False(again.IsEnd());
    }

    // Names filled in, image and expression tags rewritten, other tags (a colour among them)
    // kept, the text wrapped in its font size.
    [Fact]
    public void TalkRewritesItsText()
    {
        DataMgr.Instance.UserData.Name = "Hero";
        DataMgr.Instance.UserData.StoryPetName = "Cat";
        Talk talk = StoryAction.PopStoryAction<Talk>();
        talk.name = "<name>";
        talk.content = "hi<#abc_12> <@face_3><b><color=#f00>";
        talk.fontSize = 20;

        talk.OnStart(StoryPlayer.GetInstance());

        Assert.Equal("Hero", talk.name);
        Assert.Equal("<font size='20'>hi<h img=\"#abc/output/abc.xml,abc,12\">T</h> "
            + "<h spr=\"static/dynamic_expression/face/effect.xml,face,3\">H</h><b><color=#f00></font>", talk.content);

        Talk pet = StoryAction.PopStoryAction<Talk>();
        pet.name = "my <pet>";
        pet.content = string.Empty;
        pet.PreText();
        Assert.Equal("my Cat", pet.name);
    }

    // A timed wait counts its milliseconds down as frames at 30 a second, with the NPC dialog
    // locked until it ends.
    [Theory]
    [InlineData(500f, 16)]
    [InlineData(100f, 4)]
    public void TimedWaitCountsFrames(float ms, int updates)
    {
        NewUGui npc = NewUGui.CreateCS("kung_fox/ui_npc.gui.xml", NewUGui.UILayer.UI, 0);
        StoryPlayer player = StoryPlayer.GetInstance();
        Wait wait = StoryAction.PopStoryAction<Wait>();
        wait.init(ms, null, false);

        wait.OnStart(player);
        Assert.False(npc.IsInteractive);
        for (int i = 1; i < updates; i++)
        {
            wait.OnUpdate(player);
        }
        Assert.False(wait.IsEnd());
        wait.OnUpdate(player);
        Assert.True(wait.IsEnd());
        Assert.True(npc.IsInteractive);
    }

    // Under one frame the wait is for another step, or else for every running step.
    [Fact]
    public void ShortWaitWaitsForAStepOrForAll()
    {
        StoryPlayer player = StoryPlayer.GetInstance();
        player.PlayStory("story_test", null);
        Talk talk = StoryAction.PopStoryAction<Talk>();
        talk.name = "npc";
        talk.content = "hello";
        player.AddAction(talk);
        player.Update();

        Wait forStep = new Wait(20f, talk, true);
        Wait forAll = new Wait(0f, null, true);
        forStep.OnUpdate(player);
        forAll.OnUpdate(player);
        Assert.False(forStep.IsEnd());
        Assert.False(forAll.IsEnd());

        talk.SetComplete();
        player.Update();
        forStep.OnUpdate(player);
        forAll.OnUpdate(player);
        Assert.True(forStep.IsEnd());
        Assert.True(forAll.IsEnd());
    }
}
