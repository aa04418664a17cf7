using System;
using Assets.Scripts.Game.Story;

/// <summary>
/// A story of a Lua script (the zone's script event starts one in battle). onStory_event(true)
/// tells that the story has taken the scene over, onStory_event(false) that it is over; the end
/// is told once.
/// </summary>
public class BattleLuaStory : IStoryManager
{
    private bool mOver;

    public string ScriptName { get; private set; }

    public Action<bool> onStory_event;

    public BattleLuaStory(string scriptName)
    {
        ScriptName = scriptName;
    }

    public void StartStory()
    {
        StoryPlayer.GetInstance().PlayStory(ScriptName, this);
    }

    public void EnterStory()
    {
        if (!mOver && onStory_event != null)
        {
            onStory_event(true);
        }
    }

    public void ExitStory()
    {
        if (mOver)
        {
            return;
        }
        mOver = true;
        if (onStory_event != null)
        {
            onStory_event(false);
        }
    }

    /// <summary>The story is no longer listened to; steps still to come play out by themselves.</summary>
    public void Dispose()
    {
        mOver = true;
        onStory_event = null;
    }
}
